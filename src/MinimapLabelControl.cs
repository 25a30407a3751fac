/*
 * Keeps a UI label over a world object on whichever map view is active. Setup caches the map
 * cameras, the map controller and the player ship. Each LateUpdate reads the controller's status,
 * projects the owner's position through the matching camera, and shows or hides the label.
 * MinimapAdjust rescales the label's text and sprite whenever the map mode changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinimapLabelControl : MonoBehaviour
{
	public Transform owner;
	[HideInInspector]
	public Transform panel;
	[HideInInspector]
	public float verticalSpace;
	
	private Camera minimapCamera;
	private Camera bigmapCamera;
	private MinimapControl minimapControl;
	private GameObject Player;
	private SpaceShip ss;
	private CanvasScaler canvasScaler;
	private Transform textTrans;
	private float currCanvasScale;
	private bool hasSprite;
	
	void Awake()
	{
		this.Setup();
		if(GameData.data.gameMode != 1) // NOT DEMO
		{
			MinimapControl.instance.OnMinimapChanges += new System.Action(this.MinimapAdjust);
			GalaxyMap.instance.OnSectorSelect += this.SetOverSpriteAnimation;
		}
	}
	
	private TSector jumpgateToSector;
	
	void Setup()
	{
		this.panel = this.transform.GetChild(0);
		this.textTrans = this.panel.Find("TextName");
		
		GameObject objCameras = GameObject.FindGameObjectWithTag("SecondaryCamera");
		
		this.bigmapCamera = objCameras.GetComponent<Camera>();
		this.minimapCamera = objCameras.transform.GetChild(0).GetComponent<Camera>();
		this.minimapControl = objCameras.GetComponent<MinimapControl>();
		this.Player = GameObject.FindGameObjectWithTag("Player");
		this.ss = this.Player.GetComponent<SpaceShip>();
		this.canvasScaler = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<CanvasScaler>();
		this.currCanvasScale = Screen.height / this.canvasScaler.referenceResolution.y;
		this.MinimapAdjust();
	}

	void MinimapAdjust()
	{
		if(this.minimapControl.status == 1) // MINIMAP, adjust icon size according to the scanner
		{
			// Stronger scanners widen the minimap view, so labels shrink: power 500 gives 0.7,
			// power 100 gives 1.1 clamped to 1, and power 1000 gives 0.2 clamped to 0.45.
			float value = (1200 - this.ss.stats.scannerPower) * 0.001f;
			value = Mathf.Clamp(value, 0.45f, 1);

			if(this.textTrans != null)
				this.textTrans.localScale = Vector3.one * value;
			
			if(this.hasSprite)
			{
				// Sprites are kept 0.2 larger than the text, within 0.5 to 1; for example, 0.7
				// becomes 0.9.
				value = Mathf.Clamp(value + 0.20f, 0.5f, 1f);
				this.panel.Find("Sprite").localScale = Vector3.one * value;
			}

		}else{ // SECTOR MAP
			
			if(this.textTrans != null)
				this.textTrans.localScale = Vector3.one;
			
			if(this.hasSprite)
				this.panel.Find("Sprite").localScale = Vector3.one;
		}
	}
	
	void LateUpdate ()
	{
		if(this.owner != null && this.Player != null)
		{
			// On the sector map every label is shown; on the minimap only labels within 1.2 times
			// the scanner power of the player are shown; in mode 0 all labels are hidden.
			if(this.minimapControl.status == 2)
			{
				this.SetPosition();
				this.Show();
				return;
			}
				

			// SHIP MINIMAP
			if(this.minimapControl.status == 1	&& 
				Vector3.Distance(this.owner.position, this.Player.transform.position) < this.ss.stats.scannerPower * 1.2f)
			{
				this.SetPosition();
				this.Show();
				return;				
			}
			
			this.Hide();
		}else{
			// Once the owner or the player is gone, the label removes itself after 0.8 seconds.
			Destroy(this.gameObject, 0.8f);
		}
	}
	
	public void SetPosition()
	{
		if(this.minimapCamera != null)
		{
			Vector3 ssPosOnScreen = Vector3.zero;
			if(this.minimapControl.status == 1)
			{
				// The point is divided by minimapResolution to get a fraction from 0 to 1, then
				// mapped onto 256 reference units and multiplied by the screen-to-reference height
				// ratio; with resolution 512, x = 256 becomes 128 times that ratio.
				ssPosOnScreen = this.minimapCamera.WorldToScreenPoint(this.owner.position);
				
				float x = ssPosOnScreen.x / this.minimapControl.minimapResolution;
				float z = ssPosOnScreen.y / this.minimapControl.minimapResolution;
				this.currCanvasScale = Screen.height / this.canvasScaler.referenceResolution.y;
				ssPosOnScreen = new Vector3(x*256.0f, z*256.0f, 0)*this.currCanvasScale;
			}else{
				ssPosOnScreen = this.bigmapCamera.WorldToScreenPoint(this.owner.position);
			}
			
			ssPosOnScreen.y -= this.verticalSpace;
			// Screens taller than 2000 pixels move the label a further 30 pixels down, on top of
			// verticalSpace.
			if(Screen.height > 2000) ssPosOnScreen.y -= 30;
			this.transform.position = ssPosOnScreen;
		}
	}
	
	public void ShowSprite(string spriteName, bool nativeSize = false)
	{
		// Runs Setup first when panel is still unset, so a sprite can be assigned before Setup has
		// run.
		if(!this.panel) this.Setup();
		
		this.panel.Find("Sprite").GetComponent<Image>().sprite = ObjManager.GetSprite("Sprites/" + spriteName);
		if(nativeSize) this.panel.Find("Sprite").GetComponent<Image>().SetNativeSize();
		this.panel.Find("Sprite").gameObject.SetActive(true);
		this.hasSprite = true;
	}
	
	public void HideSprite()
	{
		this.panel.Find("Sprite").gameObject.SetActive(false);
	}
	
	public void SetJumpgateTo(TSector sector)
	{
		this.jumpgateToSector = sector;
	}
	
	public void ShowOverSprite(string spriteName, float zRotation)
	{
		this.panel.Find("Sprite").Find("Sprite2").GetComponent<Image>().sprite = ObjManager.GetSprite("Sprites/" + spriteName);
		// Rotate adds to the current rotation, so calling this again turns the sprite further
		// instead of resetting it.
		this.panel.Find("Sprite").Find("Sprite2").Rotate(0, 0, -zRotation);
		this.panel.Find("Sprite").Find("Sprite2").gameObject.SetActive(true);
		
		this.SetOverSpriteAnimation();
	}
	
	public void SetOverSpriteAnimation()
	{
		if(this.panel != null)
			this.panel.Find("Sprite").Find("Sprite2").GetComponent<SizeVariation>().enabled = (this.jumpgateToSector != null && this.jumpgateToSector == GalaxyMap.instance.GetSelectedSector());
	}
	
	void Show()
	{
		this.panel.gameObject.SetActive(true);
	}
	
	void Hide()
	{
		this.panel.gameObject.SetActive(false);
	}
	
	void OnDestroy()
	{
		// A new delegate for the same instance and method compares equal to the one subscribed, so
		// this removes it.
		MinimapControl.instance.OnMinimapChanges -= new System.Action(this.MinimapAdjust);
		GalaxyMap.instance.OnSectorSelect -= this.SetOverSpriteAnimation;
	}
}
