/*
 * Lists ship models from the "Ship Models" resources as UI rows under ssPanel, keeping only
 * classes inside a range saved in PlayerPrefs and ordering them by class then power; the list is
 * rebuilt every updateTime seconds, so range changes appear on the next rebuild. Picking a model
 * places a copy under the SnapCamera rig with markers for its weapon slots, and Save renders that
 * camera to a PNG named by the model id.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class SpaceShipsManagement : MonoBehaviour 
{
	public float updateTime = 0.5f;

	public Transform ssPanel;

	public GameObject SSManagementSlot;
	public GameObject slotObject;

	Transform shipModelTrans;
	Transform weaponSlots;

	Camera snapCamera;

	ShipModelData currModelData;

	GameObject savedMsgGO;

	int minShipClass;
	/// <summary>
	/// The initial 6 is replaced in Start; PlayerPrefs.GetInt returns 0 for a missing key, so with
	/// nothing saved the range is 0 to 0.
	/// </summary>
	int maxShipClass = 6;

	/// <summary>
	/// Starts at 0, so the first Update rebuilds the list at once.
	/// </summary>
	float count;

	// Use this for initialization
	void Start () 
	{
		minShipClass = PlayerPrefs.GetInt("minShipClass");
		maxShipClass = PlayerPrefs.GetInt("maxShipClass");

		GameObject snapCameraGO = GameObject.Find("SnapCamera");

		shipModelTrans = snapCameraGO.transform.Find("ShipModel");

		snapCamera = snapCameraGO.transform.Find("Camera").GetComponent<Camera>();

		weaponSlots = transform.Find("SnapPicture").Find("Slots");

		savedMsgGO = transform.Find("SnapPicture").Find("SavedText").gameObject;

		LoadSpaceShips();
		HideSavedMsg();
	}
	
	// Update is called once per frame
	void Update () 
	{
		count -= Time.deltaTime;
		if (count <= 0)
		{
			LoadSpaceShips();
			count = updateTime;
		}
	}

	public void LoadSpaceShips()
	{
		transform.Find("EdtMinClass").GetComponent<Text>().text = minShipClass.ToString();
		transform.Find("EdtMaxClass").GetComponent<Text>().text = maxShipClass.ToString();

		GameObject[] tempResources = Resources.LoadAll<GameObject>("Ship Models");

		List<ShipModelData> resources = GetResources(tempResources);

		
		int tempNum = resources.Count;

		UpdateSlotsNumber(tempNum);			

		// Each row takes 22 units of height plus 5 of padding; 10 models give 225.
		Vector2 sizePanel = new Vector2(ssPanel.GetComponent<RectTransform>().sizeDelta.x, tempNum * 22 + 5);
		ssPanel.GetComponent<RectTransform>().sizeDelta = sizePanel;

		foreach (var modelData in resources) 
		{
            // Row i shows list entry i; UpdateSlotsNumber removes only trailing rows, and Destroy
            // is deferred, so the first tempNum children are the kept ones.
            int index = resources.IndexOf(modelData);

            ssPanel.GetChild(index).GetComponent<SSManagementSlot>().modelData = modelData;
            ssPanel.GetChild(index).Find("TextClass").GetComponent<Text>().text = modelData.shipClass.ToString();
			ssPanel.GetChild(index).Find("TextName").GetComponent<Text>().text = "(" + modelData.id.ToString("00") + ") " + modelData.GetModelNameModified(0);
			ssPanel.GetChild(index).Find("TextPower").GetComponent<Text>().text = modelData.power.ToString("0.0");
			ssPanel.GetChild(index).Find("TextPrice").GetComponent<Text>().text =  MarketSystem.GetSimplePriceString(modelData.price, true);
		}
	}

	List<ShipModelData> GetResources(GameObject[] source)
	{
        List<ShipModelData> mList = new List<ShipModelData>();

        for (int i = 0; i < source.Length; i++)
        {
            var model = source[i].GetComponent<ShipModel>().data;
            // Ids are the 1-based position in the loaded array, set before filtering; model
            // loading and portrait file names rely on them.
            model.id = i+1;

            // Both bounds are inclusive; if minShipClass ends above maxShipClass no model passes.
            if ((int)model.shipClass >= minShipClass && (int)model.shipClass <= maxShipClass)
                mList.Add(model);
        }

        //bubble sort
        ShipModelData temp;
        // Exchange sort by shipClass ascending, then by power within a class; a class 2 model with
        // power 7.5 lands after class 2 power 5.0 and before any class 3.
        for (int i = 0; i < mList.Count - 1; i++)
        {
            for (int j = (i + 1); j < mList.Count; j++)
            {
                if (mList[i].shipClass > mList[j].shipClass)
                {
                    temp = mList[i];
                    mList[i] = mList[j];
                    mList[j] = temp;
                }
                if(mList[i].shipClass == mList[j].shipClass && mList[i].power > mList[j].power)
                {
                    temp = mList[i];
                    mList[i] = mList[j];
                    mList[j] = temp;
                }
            }
        }

        return mList;
	}

	public void GetShipModelImage(ShipModelData modelData)
	{
        currModelData = modelData;
        

		// Only one displayed model is kept; Destroy runs at frame end, so the old one lingers
		// until then.
		if (shipModelTrans.childCount > 0)
		{
			Destroy(shipModelTrans.GetChild(0).gameObject);
		}


		// Loads by two-digit id, so id 4 reads "Ship Models/ShipModel04".
		GameObject shipModel = Instantiate(Resources.Load("Ship Models/ShipModel" + modelData.id.ToString("00"))) as GameObject;

		shipModel.transform.SetParent(shipModelTrans);
		shipModel.transform.localPosition = Vector3.zero;

		//drawing slots
		for(int i=0;i<weaponSlots.childCount;i++)
		{
			Destroy (weaponSlots.GetChild(i).gameObject);
		}

		Transform innerSlots = shipModel.transform.Find("WeaponSlots");
		for(int i=0;i<innerSlots.childCount;i++)
		{
			WeaponTurret turret = innerSlots.GetChild(i).GetComponent<WeaponTurret>();
			Vector3 weapPos = innerSlots.GetChild(i).transform.localPosition;
			Vector2 iconTranslate = turret?turret.iconTranslate:Vector2.zero;

			GameObject slot = Instantiate(slotObject) as GameObject;
			slot.transform.SetParent(weaponSlots.transform, false);
			// The model is seen top-down, so slot x maps to marker x and slot z to marker y,
			// scaled by drawScale * 2; slot x 1.5 with drawScale 10 gives 30.
			slot.transform.localPosition = new Vector3((weapPos.x + iconTranslate.x) * modelData.drawScale * 2f, (weapPos.z + iconTranslate.y) * modelData.drawScale * 2f, 0);
		}

		snapCamera.orthographicSize = 6f;

		Destroy (shipModel.transform.Find("Thrusters").gameObject);
	}

	public void Zoom(int mode)
	{
		float speed = 0.5f;
		if (Input.GetKey(KeyCode.LeftShift))
			speed = 0.05f;

		// mode gives direction: 1 widens the orthographic view by 0.5, -1 narrows it; holding Left
		// Shift makes the step 0.05.
		snapCamera.orthographicSize += speed * mode;
	}
		
	public void ShowHideSlots()
	{
		bool isShow = weaponSlots.gameObject.activeSelf;
		weaponSlots.gameObject.SetActive(!isShow);
	}


	public void Save()
	{
		SaveShipPortrait();
	}

	void SaveShipPortrait()
	{
        // Saving before any model is picked only logs.
        if (currModelData == null)
        {
            Debug.Log("ERROR: No currModelData");
            return;
        }

		RenderTexture currentRT = RenderTexture.active;

		// ReadPixels copies from RenderTexture.active, so the camera target is made active for the
		// read and the previous one restored afterwards.
		RenderTexture.active = snapCamera.targetTexture; 
		snapCamera.Render(); 

		Texture2D image = new Texture2D(snapCamera.targetTexture.width, snapCamera.targetTexture.height);
		image.ReadPixels(new Rect(0, 0, snapCamera.targetTexture.width, snapCamera.targetTexture.height), 0,0);
		image.Apply();
		RenderTexture.active = currentRT;

		var bytes = image.EncodeToPNG();
		Destroy(image);

        // The file is named ship_ plus the two-digit id, matching the model naming.
        File.WriteAllBytes("D:/Star Valor/Space/Assets/Textures/ShipsPortraits/ship_" + currModelData.id.ToString("00") + ".png", bytes); 

		ShowSavedMsg();
		// Invoke finds HideSavedMsg by name, so renaming that method stops the two-second hide.
		Invoke("HideSavedMsg", 2);
	}


	void ShowSavedMsg()
	{
		savedMsgGO.SetActive(true);
	}

	void HideSavedMsg()
	{
		savedMsgGO.SetActive(false);
	}

	/// <summary>
	/// Clamped to 0..6 and saved at once; the shown value and filtered list change on the next
	/// periodic LoadSpaceShips.
	/// </summary>
	public void ChangeMinShipClass(int value)
	{
		minShipClass += value;
		if (minShipClass < 0)
			minShipClass = 0;
		if (minShipClass > 6)
			minShipClass = 6;

		PlayerPrefs.SetInt("minShipClass", minShipClass);
	}

	public void ChangeMaxShipClass(int value)
	{
		maxShipClass += value;
		if (maxShipClass < 0)
			maxShipClass = 0;
		if (maxShipClass > 6)
			maxShipClass = 6;

		PlayerPrefs.SetInt("maxShipClass", maxShipClass);
	}

	/// <summary>
	/// This function destroys or instantiates objects so that the total number of objects in the Objects panel
	/// equals the required value
	/// </summary>
	/// <param name="totalItems">quantity of item which should be in the Objects panel</param>
	void UpdateSlotsNumber(int totalItems)
	{
		// Positive means surplus rows, negative means missing ones: 12 children for 9 models
		// destroys the last 3; 5 children creates 4.
		int currentItemsNum = ssPanel.childCount - totalItems;

		// destroy objects
		for (int i = 0; i < currentItemsNum; i++)
		{                               
			// Destroy is deferred, so childCount stays fixed and the index steps down from the
			// last child.
			Destroy(ssPanel.GetChild(ssPanel.childCount - i - 1).gameObject);
		}

		currentItemsNum *= -1;

		// create new objects
		for (int i = 0; i < currentItemsNum; i++)
		{
			Instantiate(this.SSManagementSlot).transform.SetParent(ssPanel, false);
		}
	}
}
