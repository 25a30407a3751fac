/*
 * Switches the secondary camera rig between three map modes: off, a minimap that follows the
 * player, and a map of the whole sector. Each mode is set by enabling cameras and UI objects found
 * under the main canvas. Start caches those objects, sizes the sector grid from the current sector
 * and applies the starting mode. After that, other code sets status and calls UpdateMap or Show to
 * apply it. Every UpdateMap call that passes its early returns raises OnMinimapChanges, which
 * label scripts use to rescale themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class MinimapControl : MonoBehaviour
{
	/// <summary>
	/// Only UpdateMap acts on this value, so assigning it changes nothing on screen until UpdateMap
	/// or Show runs; a value other than 0, 1 or 2 switches nothing but still raises the change
	/// event.
	/// </summary>
	[Tooltip("0 == Off, 1 == Minimap, 2 == Sector Map")]
	public int status = 1;
	public static MinimapControl instance;
	
	private Camera bigCam;
	private Camera minimapCam;
	private GameObject canvasTemp;
	private GameObject minimapTemp;
	private GameObject minimapCanvasObj;
	private GameObject sectorMapButtons;
	private Text sectorMapText;
	
	/// <summary>
	/// Starts with an empty handler, so raising it needs no null check even when nobody has
	/// subscribed.
	/// </summary>
	public event System.Action OnMinimapChanges = delegate { };
	private GameObject Player;
	private GameObject sectorText;
	private GameObject scannerText;
	private GameObject playerUI;
	public int minimapResolution = 512;
	private Camera mainCamera;
	private bool followPlayer;
	private bool nebula;
	private WaypointMasterControl waypointControl;

	void Start()
	{
		MinimapControl.instance = this;
		
		this.bigCam = GetComponent<Camera>();
		this.minimapCam = this.transform.GetChild(0).GetComponent<Camera>();
		
		// Every lookup below uses fixed child names under the object tagged MainCanvas, so
		// renaming any of those UI objects breaks Start.
		Transform canvasT = GameObject.FindGameObjectWithTag("MainCanvas").transform;
		this.canvasTemp = canvasT.Find("temp").gameObject;
		this.minimapTemp = canvasT.Find("MinimapTemp").gameObject;
		this.sectorMapButtons = minimapTemp.transform.Find("Buttons").gameObject;
		this.playerUI = canvasT.Find("PlayerUI").gameObject;
		this.sectorText = canvasT.Find("PlayerUI").Find("SectorText").gameObject;
		this.minimapCanvasObj = canvasT.Find("Scanner").Find("Images").gameObject;
		this.scannerText = canvasT.Find("Scanner").Find("ScannerText").gameObject;
		this.sectorMapText = canvasT.Find("Scanner").Find("SectorMapText").GetComponent<Text>();
		
		this.Player = GameObject.FindGameObjectWithTag("Player");
		this.mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		
		this.waypointControl = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("MinimapTemp").GetComponent<WaypointMasterControl>();

		this.gridTrans = this.transform.parent.Find("Grid");
		if(GameData.data != null)
		{
			TSector currSector = GameData.data.GetCurrentSector();
			if(currSector != null) {
				if(currSector.type == SectorType.Nebula) this.nebula = true;
			}
			SetGrid(currSector);
		}
		
		UpdateMap(true, false);
	}
	
	/// <summary>
	/// Sizes the grid from the sector size. For size 3, scaleX = Round(2.28) * 2 = 4 and scaleY =
	/// ((int)1.53 + 1) * 2 = 4, giving a local scale of (6, 1, 4).
	/// </summary>
	private void SetGrid(TSector sector)
	{
		if(this.gridTrans != null)
		{
			float scaleX = Mathf.Round(sector.size*0.76f)*2.0f;
			float scaleY = (((int)(sector.size*0.51f))+1)*2;
			Vector3 scale = new Vector3(scaleX+2.0f, 1, scaleY);
			this.gridTrans.localScale = scale;
			
			// Tiling uses the same numbers as the scale, so one texture repeat falls on each unit
			// of scale; sharedMaterial changes the material itself, so every renderer using it
			// tiles the same way.
			this.gridTrans.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.mainTextureScale = new Vector2(scaleX+2.0f, scaleY);
			
			this.ShowHide();
		}
	}
	
	public void ShowHide()
	{
		if(this.gridTrans != null)
		{
			// A missing key counts as shown; any stored value other than 1 hides the grid.
			int showHide = PlayerPrefs.GetInt("ShowSectorMapGrid", 1);
			if(showHide == 1)
				this.gridTrans.gameObject.SetActive(true);
			else
				this.gridTrans.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// LateUpdate runs after every Update of the frame, so the rig uses the player's position from
	/// this frame; the height stays fixed at 60.
	/// </summary>
	void LateUpdate ()
	{
		if (this.Player != null)
		{
			if(this.followPlayer)
			{
				this.pos = this.Player.transform.position;
				this.pos.y = 60.0f;
				this.transform.position = this.pos;
			}
		}		
	}
	
	private Vector3 pos;
	private Transform gridTrans;
	
	/// <summary>
	/// Turns off only the minimap camera and its UI and leaves status unchanged; Show then calls
	/// UpdateMap to rebuild whatever status says.
	/// </summary>
	public void Hide()
	{
		this.minimapCam.enabled = false;
		this.minimapTemp.SetActive(false);
		this.minimapCanvasObj.SetActive(false);
	}
	
	public void Show()
	{
		UpdateMap(true, false);
	}
	
	/// <summary>
	/// When ignoreBlockControl is true, the player's control lock is left untouched; Start and Show
	/// pass true. When updateOnlyIfVisible is true, the work is skipped if neither map camera is
	/// on, as in mode 0 or after Hide.
	/// </summary>
	public void UpdateMap(bool ignoreBlockControl, bool updateOnlyIfVisible = false)
	{
		if(this.Player == null)
			return;

		if(updateOnlyIfVisible && !this.bigCam.enabled && !this.minimapCam.enabled)
			return;
		
		float scannerPower;
		
		if(status == 0) // OFF
		{
			this.followPlayer = false;
			this.canvasTemp.SetActive(true);
			this.bigCam.enabled = false;
			this.minimapCam.enabled = false;
			this.minimapCanvasObj.SetActive(false);
			this.minimapTemp.transform.Find("CustomWaypointTrigger").GetComponent<Image>().enabled = false;
			this.sectorMapButtons.SetActive(false);
			this.mainCamera.enabled = true;
			this.sectorText.SetActive(false);
			this.sectorMapText.gameObject.SetActive(false);
			this.scannerText.SetActive(false);
			if(!ignoreBlockControl)
				this.Player.GetComponent<PlayerControl>().ReleaseControls(true);
			this.playerUI.SetActive(true);
			this.waypointControl.HidePanel();
			
			SideInfo.SetNormal();
			FleetControl.instance.VerifyOpen();
		}
		if(status == 1) // MINIMAP
		{
			this.followPlayer = true;
			this.canvasTemp.SetActive(true);
			this.minimapTemp.SetActive(true);
			this.minimapTemp.transform.Find("Objects").GetComponent<Image>().enabled = true;
			this.minimapTemp.transform.Find("CustomWaypointTrigger").GetComponent<Image>().enabled = false;
			this.sectorMapButtons.SetActive(false);
		
			// Scanner power below 100 is raised to 100, so the orthographic size never drops under
			// 112; for example, power 500 gives 560.
			scannerPower = this.Player.GetComponent<SpaceShip>().stats.scannerPower;
			if(scannerPower < 100.0f)
				scannerPower = 100.0f;
			
			this.minimapCanvasObj.SetActive(true);
			
			this.minimapCam.enabled = true;
			this.minimapCam.orthographicSize = scannerPower * 1.12f;

			this.mainCamera.enabled = true;
			this.bigCam.enabled = false;
			
			this.sectorText.SetActive(false);
			this.sectorMapText.gameObject.SetActive(false);
			if(this.nebula)
			{
				this.scannerText.GetComponent<Text>().text = ColorSys.infoNeg + Lang.Get(0, 138) + "</color>";
				this.scannerText.SetActive(true);
			}else{
				this.scannerText.SetActive(false);
			}
			
			this.Player.GetComponent<SpaceShip>().AdjustMinimapIcon(1.0f);
			
			if(!ignoreBlockControl)
			{
				this.Player.GetComponent<PlayerControl>().ReleaseControls(true);
				SideInfo.SetNormal();
			}
			this.Player.transform.Find("Minimap Icon Player").GetComponentInChildren<LightBlink>().Stop();
			this.playerUI.SetActive(true);
			this.waypointControl.ShowPanel();
			
			FleetControl.instance.VerifyOpen();
		}
		if(status == 2) // SECTOR MAP
		{
			this.followPlayer = false;
			this.minimapTemp.SetActive(true);
			this.minimapTemp.transform.Find("Objects").GetComponent<Image>().enabled = false;
			this.minimapTemp.transform.Find("CustomWaypointTrigger").GetComponent<Image>().enabled = true;
			this.sectorMapButtons.SetActive(true);

			// The sector map is centred on the world origin at the minimap's height, wherever the
			// player is.
			Vector3 pos = this.transform.position;
			pos.Set(0, 60.0f, 0);
			this.transform.position = pos;
			
			this.canvasTemp.SetActive(false);
			
			this.minimapCam.enabled = false;
			this.minimapCanvasObj.SetActive(false);
			// View size grows by 550 per unit of sector size, with a floor of 800: size 1 gives
			// 650, which is raised to 800, and size 3 gives 1750.
			this.bigCam.orthographicSize =  100 + (GameData.data.GetCurrentSector().size * 550);
			if(this.bigCam.orthographicSize < 800) 
				this.bigCam.orthographicSize = 800;
			this.bigCam.enabled = true;
			
			this.mainCamera.enabled = false;

			this.scannerText.SetActive(false);
			this.sectorMapText.gameObject.SetActive(true);
            this.sectorMapText.text = GalaxyMap.instance.GetSectorInfo(GameData.data.GetCurrentSector(), 2);
			
			this.sectorText.GetComponent<Text>().text = GameData.data.GetCurrentSectorString();
			if(this.nebula)
			{
				this.sectorText.GetComponent<Text>().text += " - " + ColorSys.infoNeg + Lang.Get(0, 138) + "</color>";
			}
			this.sectorText.SetActive(true);
			this.Player.GetComponent<SpaceShip>().AdjustMinimapIcon(2.0f);

			// Unless ignoreBlockControl is set, controls are blocked here; modes 0 and 1 release
			// them again.
			if(!ignoreBlockControl) this.Player.GetComponent<PlayerControl>().BlockControls(false);
			this.Player.transform.Find("Minimap Icon Player").GetComponentInChildren<LightBlink>().Play();
			
			
			PChar.ShowTutorial(4, false);
			
			this.playerUI.SetActive(false);
			this.waypointControl.HidePanel();
			SideInfo.Hide();

			FleetControl.instance.Close(true);
			
			BuffIcons.CloseAll();
		}
		
		this.OnMinimapChanges();
	}
}
