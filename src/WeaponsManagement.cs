/*
 * Shows every predefined weapon from GameManager.predefinitions as a UI row under ssPanel, sorted
 * by item level, tech level and price, rebuilding the whole list every updateTime seconds. Rows
 * are matched to the sorted list by index, and each row's WeaponManagementSlot receives its weapon
 * so a click can reach ShowWeaponStats.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class WeaponsManagement : MonoBehaviour {

	public float updateTime = 0.5f;

	public Transform ssPanel;

	public GameObject weapManagementSlot;

	List<TWeapon> weapons;

	float count;

	// Use this for initialization
	void Start () 
	{
		
		PChar.Char = new PlayerCharacter("No one");

		LoadWeapons();
	}

	
	// Update is called once per frame
	void Update () {
	// count starts at 0, so the list loads again on the first frame and then every updateTime
	// seconds.
	count -= Time.deltaTime;
		if (count <= 0)
		{
			LoadWeapons();
			count = updateTime;
		}
	}

	public void LoadWeapons()
	{
		int tempNum = GameManager.predefinitions.weapons.Length;

		UpdateSlotsNumber(tempNum);			

		
		Predefinitions pred = GameManager.predefinitions;

		weapons = new List<TWeapon>(); 

		for (int i = 0; i < pred.weapons.Length; i++) 
		{
			weapons.Add (pred.weapons[i]);
		}

		SortWeaponsByIL();


		// This height of 18 per row plus 5 replaces the 20 per row set inside UpdateSlotsNumber;
		// 30 weapons give 545.
		Vector2 sizePanel = new Vector2(ssPanel.GetComponent<RectTransform>().sizeDelta.x, weapons.Count* 18 + 5);
		ssPanel.GetComponent<RectTransform>().sizeDelta = sizePanel;
            
            
        for (int i = 0; i < weapons.Count; i++)
		{
            TWeapon tempWeapon = weapons[i];
            // Weapons with techLevel 99 get a row showing only "-" and no weapon reference, so
            // clicking that row passes null.
            if (weapons[i].techLevel == 99)
			{
                ssPanel.GetChild(i).GetComponent<WeaponManagementSlot>().weapon = null;
                ssPanel.GetChild(i).Find("TextIL").GetComponent<Text>().text = "";
                ssPanel.GetChild(i).Find("TextTL").GetComponent<Text>().text = "";
                ssPanel.GetChild(i).Find("TextName").GetComponent<Text>().text = "-";
                ssPanel.GetChild(i).Find("TextDmg").GetComponent<Text>().text = "";
                ssPanel.GetChild(i).Find("TextDPS").GetComponent<Text>().text = "";
                ssPanel.GetChild(i).Find("TextPrice").GetComponent<Text>().text = "";
            }
			else
			{
                ssPanel.GetChild(i).GetComponent<WeaponManagementSlot>().weapon = tempWeapon;
                ssPanel.GetChild(i).Find("TextIL").GetComponent<Text>().text = tempWeapon.itemLevel.ToString();
                ssPanel.GetChild(i).Find("TextTL").GetComponent<Text>().text = tempWeapon.techLevel.ToString();
                ssPanel.GetChild(i).Find("TextName").GetComponent<Text>().text = "[" + tempWeapon.index + "] " + tempWeapon.GetNameModified(1, 2);
                ssPanel.GetChild(i).Find("TextDmg").GetComponent<Text>().text = tempWeapon.damage.ToString("0.0");

                // The <b> tags bold the value through the Text component's rich text.
                ssPanel.GetChild(i).Find("TextDPS").GetComponent<Text>().text = "<b>" + tempWeapon.DPS(1, true, null, 0f, 0f).ToString("0.0") + "</b>";
                ssPanel.GetChild(i).Find("TextPrice").GetComponent<Text>().text =  MarketSystem.GetSimplePriceString(tempWeapon.price(1), true);
            }
		}
	}

	public void ShowWeaponStats(TWeapon weap)
	{
	}

	/// <summary>
	/// Exchange sort ascending by itemLevel, then techLevel, then price(1); each later check sees
	/// the pair after any earlier swap, and a swap on itemLevel leaves the levels unequal, so the
	/// tie checks are skipped.
	/// </summary>
	void SortWeaponsByIL()
	{
		TWeapon tmp = new TWeapon();
		for (int w = 0; w < weapons.Count-1; w++)
		{
			for (int u = w+1; u < weapons.Count; u++)
			{
				if (weapons[w].itemLevel > weapons[u].itemLevel)
				{
					tmp = weapons[w];
					weapons[w] = weapons[u];
					weapons[u] = tmp;
				}

				if (weapons[w].itemLevel == weapons[u].itemLevel)
				{
					if (weapons[w].techLevel > weapons[u].techLevel)
					{
						tmp = weapons[w];
						weapons[w] = weapons[u];
						weapons[u] = tmp;
					}

					if (weapons[w].techLevel == weapons[u].techLevel)
					{
						if (weapons[w].price(1) > weapons[u].price(1))
						{
							tmp = weapons[w];
							weapons[w] = weapons[u];
							weapons[u] = tmp;
						}
					}
				}
			}			
		}
	}

	void UpdateSlotsNumber(int totalItems)
	{
		// Surplus rows give a positive count and are destroyed from the end; a shortage gives a
		// negative count, which is negated below to create that many rows, so 8 rows for 11
		// weapons creates 3.
		int currentItemsNum = ssPanel.childCount - totalItems;

		// destroy objects
		for (int i = 0; i < currentItemsNum; i++)
		{                               
			// Destroy is deferred, so childCount stays stable during the loop.
			Destroy(ssPanel.GetChild(ssPanel.childCount - i - 1).gameObject);
		}

		currentItemsNum *= -1;

		// create new objects
		for (int i = 0; i < currentItemsNum; i++)
		{
			Instantiate(this.weapManagementSlot).transform.SetParent(ssPanel, false);
		}
        
		Vector2 sizePanel = new Vector2(ssPanel.GetComponent<RectTransform>().sizeDelta.x, totalItems* 20 + 2);
		ssPanel.GetComponent<RectTransform>().sizeDelta = sizePanel;
	}
}
