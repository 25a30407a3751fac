/*
 * Runs the in-game galaxy map: it builds one tile and one star particle per sector from GameData,
 * lets the player pan, drag and zoom a separate orthographic camera, and shows tooltips and a
 * selection panel with warp costs, jump-gate status and per-sector notes. ShowHideGalaxyMap is the
 * entry point; on first open it calls GenerateMap, which sets loaded, and most refresh paths do
 * nothing until then. Hover and click callbacks (EnterTile, HoverTile, LeaveTile) lead into
 * ShowTooltip and SelectSector, which store selSector. Warp, GetValidDestination and the note
 * methods all act on that stored selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;


public class GalaxyMap: MonoBehaviour
{
	/// <summary>
	/// Both events start with an empty handler, so invoking them with no subscribers does not throw
	/// a null reference.
	/// </summary>
	public event Action OnSectorSelect = ()=>{};
	public event Action OnCharChanges = ()=>{};

	public PostProcessingProfile galaxyMapPPP;

    public GameObject sectorTile;
	public GameObject selectedTile;
	public GameObject hoveredTile;
	public GameObject hoveredTile2;
	public GameObject playerTile;
	public GameObject warpTile;
	public GameObject asteroidTile;
	public GameObject nebulaTile;
	public GameObject boxIcon;
	public GameObject shipGraveyardTile;
	public Material[] materials = new Material[2];

	public Color[] colors;

	public GameObject selCanvas;
	public bool active = false;
	/// <summary>
	/// Static request flag; Update consumes it each frame and fires OnCharChanges once the map is
	/// loaded.
	/// </summary>
	public static bool refreshMapTiles = false;
	public static GalaxyMap instance;
	public float maxZoomLevel = 150f;
	/// <summary>
	/// Current orthographic size of the map camera; Update clamps it to the range 3 to
	/// maxZoomLevel.
	/// </summary>
	public float currZoom = 6.5f;
	public float maxIntensity = 15f;
	public float minThreshold = 0.15f;
	/// <summary>
	/// Zoom level at or above which the tile graphics under Temp are hidden and eye adaptation is
	/// switched on.
	/// </summary>
	public float hideGraphicDistance = 80f;

	private GameObject mainObjects;
	private GameObject mainCanvas;
	private GameObject Player;
	private GameObject BtnWarp;
	private GameObject sensorRange;
	private GameObject jumpRange;
	private GameObject playerTileGO;
	private GameObject notePanel;

	private Text tittleText;
	private Text mainText;
	private Text jumpText;
	private Text driveText;
	private Text ttText1;
	private Text ttText2;
	private Text ttLevelText;
	private Text ttCoordsText;
	private Text factionInfluenceText;
	private Transform sectorInfo;
	private Transform bgImage;
	private Transform tempObjects;
	private Camera mainCamera;
	private Camera galaxyMapCamera;
	private Vector3 lastMousePos = Vector3.zero;
	private bool loaded;
	/// <summary>
	/// Set on mouse-down and cleared on mouse-up; while set, Update pans the camera with the mouse.
	/// </summary>
	private bool dragging;
	/// <summary>
	/// Stays true for a press that has not moved the camera more than 0.1 units, so HoverTile
	/// treats the release as a click instead of a drag.
	/// </summary>
	private bool selecting;
	/// <summary>
	/// Sector chosen in the panel; Warp, notes and GetValidDestination read it, and it is null
	/// until the first SelectSector call.
	/// </summary>
	private TSector selSector = null;
	private TSector currSector = null;
	private List<GameObject> possibleWarps;
	private float totalDragged;
	private MinimapControl mmc;
	private GameObject tooltipGO;
	private GameObject mainTooltipGO;
	private InfoPanelControl ipc;
	private SpaceShip ss;
	private PlayerControl pc;
	/// <summary>
	/// One particle per entry of GameData.data.sectors, in the same order; it is built in
	/// GenerateMap and applied again each time the map opens.
	/// </summary>
	private ParticleSystem.Particle[] starParticles;
	private ParticleSystem starParticleSystem;
	/// <summary>
	/// Copies of the profile settings; SetGalaxyMapffects edits them and assigns them back to
	/// galaxyMapPPP for the change to take effect.
	/// </summary>
	private BloomModel.Settings galaxyBloom;
	private EyeAdaptationModel.Settings galaxyEyeAdapt;
	private Rewired.Player player;
	public bool showSectorLevel = true;
	public int factionInfluenceIntensity = 1;
	private Toggle toggleShowSectorLevel;
	private Slider sliderFactionInfluence;

	/// <summary>
	/// Hex colour (no leading #) chosen in the note panel; it is only written to the sector by
	/// SaveSectorNote.
	/// </summary>
	private string tempNoteColor;

	private bool mapMovementBlocked;

    /// <summary>
    /// Caches scene references by fixed child names and tags, so renaming any of those objects
    /// breaks this lookup. The map objects, map camera and canvas start hidden, and both display
    /// options are read from PlayerPrefs with a default of 1.
    /// </summary>
    void Awake()
    {
		instance = this;
		player = Rewired.ReInput.players.GetPlayer(0);
		galaxyBloom = galaxyMapPPP.bloom.settings;
		galaxyEyeAdapt = galaxyMapPPP.eyeAdaptation.settings;

		tempObjects = transform.Find("Objects").Find("Temp");
		mainObjects = transform.Find("Objects").gameObject;
		notePanel = transform.Find("Canvas").Find("NotePanel").gameObject;
		mainObjects.SetActive(false);
		sensorRange = mainObjects.transform.Find("SensorRange").gameObject;
		jumpRange = mainObjects.transform.Find("JumpRange").gameObject;
		starParticleSystem = mainObjects.transform.Find("Stars").GetComponent<ParticleSystem>();

		galaxyMapCamera = transform.Find("Camera").GetComponent<Camera>();
		galaxyMapCamera.enabled = false;
		mainCanvas = GameObject.FindGameObjectWithTag("MainCanvas").gameObject;
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

		selCanvas = transform.Find("Canvas").gameObject;
		selCanvas.SetActive(false);
		sectorInfo = selCanvas.transform.Find("SectorInfo");

		tittleText = selCanvas.transform.Find("SectorInfo").Find("TittleText").GetComponent<Text>();
		jumpText = selCanvas.transform.Find("JumpPanel").Find("JumpText").GetComponentInChildren<Text>();
		driveText = selCanvas.transform.Find("JumpPanel").Find("NoDriveText").GetComponentInChildren<Text>();
		mainText = selCanvas.transform.Find("SectorInfo").Find("MainText").GetComponent<Text>();
		BtnWarp = selCanvas.transform.Find("JumpPanel").Find("BtnWarp").gameObject;
		BtnWarp.SetActive(false);

		bgImage = transform.Find("Camera").Find("BG");
		
		mainTooltipGO = mainCanvas.transform.Find("Tooltip").gameObject;
		tooltipGO = transform.Find("Canvas").Find("Tooltip").gameObject;
		ttText1 = tooltipGO.transform.Find("Text1").GetComponent<Text>();
		ttText2 = tooltipGO.transform.Find("Text2").GetComponent<Text>();
		ttLevelText = tooltipGO.transform.Find("LevelText").GetComponentInChildren<Text>();
		ttCoordsText = tooltipGO.transform.Find("CoordsText").GetComponentInChildren<Text>();

		mmc = GameObject.FindGameObjectWithTag("SecondaryCamera").GetComponent<MinimapControl>();
		ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();

		if(GameData.data != null)
		{
			currSector = GameData.data.GetCurrentSector();
		}

		Player = GameObject.FindGameObjectWithTag("Player");
		ss = Player.GetComponent<SpaceShip>();
		pc = Player.GetComponent<PlayerControl>();

		toggleShowSectorLevel = selCanvas.transform.Find("ToggleShowSectorLevel").GetComponent<Toggle>();
        showSectorLevel = PlayerPrefs.GetInt("GalaxyMap_ShowSectorLevel", 1) == 1;
        toggleShowSectorLevel.isOn = showSectorLevel;

		factionInfluenceText = selCanvas.transform.Find("FactionInfluenceText").GetComponent<Text>();
        sliderFactionInfluence = selCanvas.transform.Find("SliderFactionInfluence").GetComponent<Slider>();
        factionInfluenceIntensity = PlayerPrefs.GetInt("GalaxyMap_FactionInfluenceIntensity", 1);
        sliderFactionInfluence.value = factionInfluenceIntensity;
		factionInfluenceText.text = Lang.Get(5, 388) + ": <b>" + factionInfluenceIntensity + "</b>";

		// SetGalaxyMapffects, called below, sets the background scale again from currZoom.
		AdjustBGImage();

		selCanvas.transform.Find("JumpPanel").gameObject.SetActive(false);
		SetGalaxyMapffects();

		notePanel.SetActive(false);
	}

	/// <summary>
	/// Stores the option as 1 or 0 in PlayerPrefs; OnCharChanges fires only after GenerateMap,
	/// because the tiles do not exist before then.
	/// </summary>
	public void SetShowSectorLevel(bool mode)
	{
		showSectorLevel = mode;

        toggleShowSectorLevel.isOn = showSectorLevel;
		PlayerPrefs.SetInt("GalaxyMap_ShowSectorLevel", mode ? 1 : 0);

		if(loaded)
		{
			OnCharChanges();
		}
	}

	/// <summary>
	/// The slider value is cast to int, so 2.7 becomes 2 before it is shown, stored and applied.
	/// </summary>
	public void SetFactionInfluenceIntensity(float intensity)
	{
		factionInfluenceIntensity = (int)intensity;	

        sliderFactionInfluence.value = factionInfluenceIntensity;
		factionInfluenceText.text = Lang.Get(5, 388) + ": <b>" + factionInfluenceIntensity + "</b>";
		PlayerPrefs.SetInt("GalaxyMap_FactionInfluenceIntensity", factionInfluenceIntensity);

		if(loaded)
		{
			OnCharChanges();
		}
	}

	public void BlockMapMovement(bool mode)
	{
		mapMovementBlocked = mode; 
	}
	
	/// <summary>
	/// Toggles the map on and off. Player UI, main camera, minimap and ship controls are switched
	/// opposite to the map. The camera is centred on the current sector each time.
	/// </summary>
	public void ShowHideGalaxyMap()
	{
		if(Player == null)
		{
			return;
		}
		active = !active;
		mainCanvas.transform.Find("PlayerUI").gameObject.SetActive(!active);
		mainCanvas.transform.Find("PlayerUI").GetComponent<PlayerUIControl>().SetShortCutPanel(-1);
		mainCanvas.transform.Find("temp").gameObject.SetActive(!active);
		ipc.HideText(false);
		mainCamera.enabled = !active;
		galaxyMapCamera.transform.localPosition = new Vector3(currSector.x, 10f , currSector.y);

		//Adjusts the Sensor Range size
		float sensorSize = ss.stats.sensorPower;
		if(sensorSize < 0) 
		{
			sensorSize = 0;
		}
		sensorRange.transform.localPosition = new Vector3(currSector.realX, 0, currSector.realY);
		sensorRange.transform.localScale = new Vector3(sensorSize * 2.05f, sensorSize * 2.05f, 1f);		

		if(ss.stats.warpDistance > 0)
		{
			jumpRange.transform.localPosition = new Vector3(currSector.realX, 0, currSector.realY);
			jumpRange.transform.localScale = new Vector3(ss.stats.warpDistance * 2, ss.stats.warpDistance * 2, 1f);		
			jumpRange.SetActive(true);
		}
		else
		{
			jumpRange.SetActive(false);
		}

		// GenerateMap runs only on the first open; later opens reuse the tiles and refresh them
		// through OnCharChanges.
		if(!loaded)
		{
			GenerateMap();
		}

		mainObjects.SetActive(active);
		galaxyMapCamera.enabled = active;
		selCanvas.SetActive(active);
		sectorInfo.gameObject.SetActive(false);
		if(Player.GetComponent<SpaceShip>().stats.warpDistance == 0)
		{
			driveText.text = ColorSys.mediumGray + Lang.Get(0, 121) + "</color>";
		}
		else
		{
			driveText.text = "";
		}

		if(active)
		{
			Player.GetComponent<PlayerControl>().BlockControls(false);
			SideInfo.Hide();
			LeaveTile();
			mmc.Hide();
			// Runs SelectSector again on the previously selected sector, so the panel shows
			// current costs and notes after time has passed.
			ReselectSector();
			PChar.ShowTutorial(5, false);

			// starParticles is filled by GenerateMap, which the block above runs first, so the
			// array is never null here.
			starParticleSystem.SetParticles(starParticles, starParticles.Length);
			FleetControl.instance.Close(true);

			BuffIcons.CloseAll();
		}
		else
		{
			mmc.Show();
			mainTooltipGO.SetActive(false);
			BtnWarp.SetActive(false);
			Player.GetComponent<PlayerControl>().ReleaseControls(true);
			SideInfo.SetNormal();
			notePanel.SetActive(false);
			FleetControl.instance.VerifyOpen();
		}
		tooltipGO.SetActive(false);
		mainTooltipGO.SetActive(false);

		// Each toggle clears the movement block set by BlockMapMovement.
		mapMovementBlocked = false;
	}

	/// <summary>
	/// The camera keeps a fixed height of 10. A PitchBlack sector is selected only once it is
	/// spotted, discovered or inside sensor range.
	/// </summary>
	public void MoveCameraTo(TSector sector, bool selectSector)
	{
		galaxyMapCamera.transform.localPosition = new Vector3(sector.x, 10f , sector.y);
		if(selectSector)
		{
			if(sector.type != SectorType.PitchBlack || sector.spotted || sector.discovered || sector.IsInSensorRange(ss.stats.sensorPower))
			{
				SelectSector(sector);
			}
		}
	}

	public void ApplyCharacterChanges()
	{
		if(loaded)
		{
			OnCharChanges();		
		}
	}

	/// <summary>
	/// Movement input is read only while the map is open and neither the keyboard nor the map is
	/// blocked. The refresh flag and the warp button text are updated every frame either way.
	/// </summary>
	void Update()
	{
		if(active && !pc.blockKeyboard && !mapMovementBlocked)
		{
			// Gives 20 world units per second at full axis deflection.
			float mod = Time.deltaTime * 20;

			float thV = player.GetAxis("Thruster Vertical");
			if(thV != 0.0f)
			{
				galaxyMapCamera.transform.Translate(0, thV * mod, 0);
			}

			float thH = player.GetAxis("Thruster Horizontal");
			if(thH != 0.0f)
			{
				galaxyMapCamera.transform.Translate(thH * mod, 0, 0);
			}
	
			if(dragging)
			{
				// Moving the mouse moves the camera the other way, scaled by zoom. At currZoom
				// 6.5, a 100-pixel drag gives 100 × 0.015 × 0.975 ≈ 1.46 units.
				float dX = (lastMousePos.x - Input.mousePosition.x) * 0.015f * (currZoom * 0.15f);
				float dY = (lastMousePos.y - Input.mousePosition.y) * 0.015f * (currZoom * 0.15f);

				galaxyMapCamera.transform.Translate(dX, dY, 0);
				totalDragged += Mathf.Abs(dX) + Mathf.Abs(dY);

				if(lastMousePos != Input.mousePosition && totalDragged > 0.1f)
				{
					selecting = false;
				}
				
				lastMousePos = Input.mousePosition;
			}
	
			if(Input.GetMouseButtonDown(0))
			{
				dragging = true;
				totalDragged = 0;
				selecting = true;
				lastMousePos = Input.mousePosition;
			}
			if(Input.GetMouseButtonUp(0))
			{
				dragging = false;
				selecting = false;
			}
	       	
			float newZoom = player.GetAxis("Zoom");
			if(newZoom != 0.0f)
			{
				// Each zoom step multiplies the size by 1 − 0.15 × axis. Going from 6.5 with axis
				// 1 gives 5.525, and with axis −1 gives 7.475.
				currZoom = currZoom * (1f - (newZoom * 0.15f));

				if(currZoom < 3)
				{
					currZoom = 3;
				}
				
				if(currZoom > maxZoomLevel)
				{
					currZoom = maxZoomLevel;
				}

				galaxyMapCamera.orthographicSize = currZoom;
				SetGalaxyMapffects();
				tempObjects.gameObject.SetActive(currZoom < hideGraphicDistance);

				// Lerp clamps t, so the player marker scales from 0.35 at zoom 3 up to about 1.97
				// at zoom 150.
				float sz = Mathf.Lerp(0.35f, 2f, (currZoom - 3f) / maxZoomLevel);
				playerTileGO.transform.GetChild(0).transform.localScale = new Vector3(sz,sz,1);
			}
		}

		if(refreshMapTiles)
		{
			ApplyCharacterChanges();
			refreshMapTiles = false;
		}

		UpdateWarpButton();
	}

	/// <summary>
	/// All values follow from currZoom. Bloom intensity stays at 0.75 up to zoom 100, then rises
	/// toward maxIntensity; with the defaults, zoom 125 gives 7.875. Threshold falls from 0.7
	/// toward minThreshold as zoom nears maxZoomLevel.
	/// </summary>
	private void SetGalaxyMapffects()
	{
		galaxyBloom.bloom.intensity = Mathf.Lerp(0.75f, maxIntensity, (currZoom - 100f) / (maxZoomLevel - 100f));
		galaxyBloom.bloom.threshold = Mathf.Lerp(0.7f, minThreshold, currZoom / maxZoomLevel);
		galaxyMapPPP.bloom.settings = galaxyBloom;
		// minLuminance goes from −4.6 at hideGraphicDistance to −5.3 at maxZoomLevel; with the
		// defaults, zoom 115 gives −4.95.
		galaxyEyeAdapt.minLuminance = Mathf.Lerp(-4.6f, -5.3f, (currZoom - hideGraphicDistance) / (maxZoomLevel - hideGraphicDistance));
		galaxyMapPPP.eyeAdaptation.settings = galaxyEyeAdapt;
		galaxyMapPPP.eyeAdaptation.enabled = currZoom >= hideGraphicDistance;

		bgImage.transform.localScale = new Vector3(currZoom * 4.6f, currZoom * 4.6f, 1f);
		if(currZoom < 40)
		{
			bgImage.GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white);
		}
		else
		{
			// The background fades out linearly above zoom 40: zoom 80 gives 0.5 brightness, and
			// zoom 120 or more gives 0.
			float v = 1 - ((currZoom - 40) / 80);
			if(v < 0)
			{
				v = 0;
			}
			bgImage.GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white * v);
		}
	}

	public void RevealConnectedSectors()
	{

	}

	private void UpdateSector(TSector sector)
	{
		Debug.Log("FOI -> UpdateSector()");

		// Tiles are found by the name GenerateMap gives them: sector (3, 12) is "SectorTile3x12".
		Transform sTile = tempObjects.Find("SectorTile" + sector.x + "x" + sector.y);
		sTile.Find("Contour").GetComponent<MeshRenderer>().material = materials [0];
		sTile.Find("Contour").gameObject.SetActive(true);

		if(sector.type == SectorType.AsteroidRush)
		{
			Instantiate(asteroidTile, tempObjects, false).transform.localPosition = new Vector3(sector.realX, 0, sector.realY);
		}
		if(sector.type == SectorType.Nebula)
		{
			Instantiate(nebulaTile, tempObjects, false).transform.localPosition = new Vector3(sector.realX, 0, sector.realY);
		}
		if(sector.type == SectorType.ShipGraveyard)
		{
			Instantiate(shipGraveyardTile, tempObjects, false).transform.localPosition = new Vector3(sector.realX, 0, sector.realY);
		}
	}
	
	public void UpdateSectorTile(TSector sector)
	{
		// A non-empty Temp container means GenerateMap has already built the tiles.
		if(transform.Find("Objects").Find("Temp").childCount > 0)
		{
			transform.Find("Objects").Find("Temp").Find("SectorTile" + sector.x + "x" + sector.y).GetComponent<SectorTile>().UpdateTile();
		}
	}

	public void RefreshCurrentSectorItemControl()
	{
		if(!loaded)
		{
			return;
		}

		// Reads the current sector fresh from GameData instead of the cached currSector.
		TSector cs = GameData.data.GetCurrentSector();
		tempObjects.Find("SectorTile" + cs.x + "x" + cs.y).GetComponent<SectorTile>().UpdateTile();
	}


	/// <summary>
	/// The scale grows from 30×20 at size 3 to 150×100 at size 30. An orthographic size of 16.5
	/// gives t = 0.5 and a scale of 90×60.
	/// </summary>
	private void AdjustBGImage()
	{
		int xSize = 150;
		int ySize = 100;
		float cZ = galaxyMapCamera.orthographicSize - 3.0f;
		float fX = Mathf.Lerp(30f, xSize, cZ / 27.0f);
		float fY = Mathf.Lerp(20f, ySize, cZ / 27.0f);
		bgImage.transform.localScale = new Vector3(fX, fY, 1);
	}

	/// <summary>
	/// With detailed set, the text starts with "(x, y) ". Undiscovered sectors get a grey label
	/// that depends on whether they are in sensor range.
	/// </summary>
	private string SectorTitle(TSector sector, bool detailed, bool inSensorRange)
	{
		string si = "";
		if(detailed)
		{
			si = si + "(" + sector.x + ", " + sector.y + ") ";
		}
		if(sector.discovered)
		{
			si = si + sector.GetTypeString();
		}
		else
		{
			if(inSensorRange)
			{
				si = si + ColorSys.mediumGray + Lang.Get(5, 98) + "</color>";
			}
			else
			{
				si = si + ColorSys.mediumGray + Lang.Get(5, 99) + "</color>";
			}
		}
		return si;
	}

	public string GetSectorInfo(TSector sector, int type) //type = 1: Tooltip, type = 2: SectorInfo
	{
		// Being in sensor range unlocks the same basic figures as discovery; faction and explored
		// totals still need discovery.
		bool sensorExplored = sector.IsInSensorRange(ss.stats.sensorPower);
		string name = "";
		string info = "";
		string infoCoords = "";
		string features = "";
		// Fallback text for sectors with a negative factionControl. Faction 0 shows its name
		// without reputation colouring; higher ids are coloured by the player's reputation.
		string faction = ColorSys.darkGray + Lang.Get(0, 122) + "</color>";

		if(sector.factionControl >= 0)
		{
			faction = FactionDB.GetFaction(sector.factionControl).factionControlName;

			if(sector.factionControl > 0)
			{
				faction = FactionDB.GetRelationColor(PChar.GetRep(sector.factionControl)) + faction + "</color>";
			}
		}

		if(type == 1)
		{
			if(sector.discovered || sensorExplored)
			{
				// The size label is the localization entry at 211 plus sector.size.
				info = Lang.Get(0, 164, "<b>" + Lang.Get(0,211 + sector.size)) + "</b>\n";
				if(sector.discovered)
				{
					info += Lang.Get(0 , 123) + ": <b>" + faction + "</b>\n";
				}
				info += Lang.Get(0 , 124) + ": <b>" + sector.GetPopulationRank() + "</b>\n";
				info += Lang.Get(0 , 125) + ": <b>" + sector.GetMineralString(sensorExplored) + "</b>\n";
				if(sector.discovered)
				{
					info += sector.GetTotalExplored() + "\n";
				}
			}
			if(sector == currSector)
			{
				infoCoords = ColorSys.infoPos + Lang.Get(0 , 126) + "</color>";
			}
			else
			{
				// Distance is measured between real positions. It is grey when beyond warpDistance
				// and in the positive colour when within it; "0.#" shows 12.34 as "12.3" and 5 as
				// "5".
				float dist = Vector2.Distance(new Vector2(currSector.realX, currSector.realY), new Vector2(sector.realX, sector.realY));
				if(dist > Player.GetComponent<SpaceShip>().stats.warpDistance)
				{
					infoCoords = ColorSys.mediumGray + Lang.Get(0, 127, dist.ToString("0.#")) + " </color>";
				}
				else
				{
					infoCoords = ColorSys.infoPos + Lang.Get(0, 127, dist.ToString("0.#")) + " </color>";
				}
			}
			features += QuestDB.GetQuestsInSector(sector, Player.transform);
		}
		if(type == 2)
		{
			name = "<b>" + SectorTitle(sector, true, sensorExplored) + "</b>";
			if(sector.discovered || sensorExplored)
			{
				info += "\n" + Lang.Get(0 , 128) + ": <b>" + sector.level + "</b>\n";
				info += Lang.Get(0, 164, "<b>" + Lang.Get(0,211 + sector.size)) + "</b>\n";
				if(sector.discovered)
				{
					info += Lang.Get(0 , 123) + ": <b>" + faction + "</b>\n";
				}
				info += Lang.Get(0 , 124) + ": <b>" + sector.GetPopulationRank() + "</b>\n";
				info += Lang.Get(0 , 125) + ": <b>" + sector.GetMineralString(sensorExplored) + "</b>\n";
				if(sector.discovered)
				{
					info += sector.GetTotalExplored() + "\n";
				}
			}
			else
			{
				info += "\n";
			}
			Quadrant q = sector.bg.quadrant;
			features += Lang.Get(0, 129) + " " + q.x + ", " + q.y;
		}
		// Parts not used by the requested type stay empty, so the same concatenation serves both
		// layouts.
		return name + info + infoCoords + features;
	}

	public void EnterTile(TSector sector)
	{
		hoveredTile.transform.localPosition = new Vector3(sector.realX, 0, sector.realY);
		hoveredTile.gameObject.SetActive(true);
		
		ShowTooltip(sector);
	}

	public void HoverTile(TSector sector)
	{
		if(EventSystem.current.IsPointerOverGameObject())
		{
			return;
		}

		// The sector is selected only on mouse release, and only if the press was not turned into
		// a drag and the pointer is not over UI.
		if(Input.GetMouseButtonUp(0) && selecting)
		{
			SelectSector(sector);
		}
	}

	private void ReselectSector()
	{
		if(selSector != null)
			SelectSector(selSector);
	}

	/// <summary>
	/// Energy grows linearly with the warp cost: a cost of 2.4 gives 50 + 120 = 170.
	/// </summary>
	private int GetWarpEnergyCost(float warpCost)
	{
		return Mathf.RoundToInt(50 + (warpCost * 50));
	}

	public TSector GetSelectedSector()
	{
		return selSector;
	}

	/// <summary>
	/// The jump panel is shown only for sectors other than the current one. A CheckWarpTo result
	/// below 1 is treated like the current sector: the warp button is hidden.
	/// </summary>
	public void SelectSector(TSector sector)
	{
		if(sector == currSector)
		{
			selCanvas.transform.Find("JumpPanel").gameObject.SetActive(false);
		}
		else
		{
			selCanvas.transform.Find("JumpPanel").gameObject.SetActive(true);
		}

		tittleText.text = GetSectorInfo(sector, 2);
		if(sector.discovered)
		{
			mainText.text = sector.GetInfoString(Player.transform);	
		}
		else
		{
			mainText.text = QuestDB.GetQuestsInSector(sector, Player.transform);
		}
		selectedTile.transform.localPosition = new Vector3(sector.realX, 0, sector.realY);
		selSector = sector;
		float warpCost = Player.GetComponent<PlayerControl>().CheckWarpTo(sector.realX, sector.realY);
		
		if(selSector == GameData.data.GetCurrentSector() || warpCost < 1)
		{
			BtnWarp.SetActive(false);
			if(Player.GetComponent<SpaceShip>().stats.warpDistance == 0)
			{
				driveText.text = ColorSys.mediumGray + Lang.Get(0, 130) + "</color>";
			}
			else
			{
				 driveText.text = ColorSys.mediumGray + Lang.Get(0, 131) + "</color>";
			}
		}
		else
		{
			int eCost = GetWarpEnergyCost(warpCost);
			
			// Both costs are reduced by the SKMod factor. With SKMod(10) = 0.2, energy 170 becomes
			// 136 and cost 2.4 becomes round(1.92) = 2; the cost is then raised to at least 1.
			if(PChar.Char.SK[10] > 0)
			{
				eCost = Mathf.RoundToInt((float)eCost * (1f - PChar.SKMod(10)));
				warpCost = Mathf.RoundToInt((float)warpCost * (1f - PChar.SKMod(10)));
			}

			if(warpCost < 1)
			{
				warpCost = 1;
			}

			// Each cost is shown in the negative colour when the player cannot pay it. The cargo
			// check uses the same item ids that Warp consumes.
			string cargoCost = ColorSys.infoNeg;
			if(Player.GetComponent<CargoSystem>().CheckCargoItemQuantity(3, 18, -1, false) >= Mathf.RoundToInt(warpCost))
			{
				cargoCost = ColorSys.silver;
			}
			string energyCost = ColorSys.infoNeg;
			if(eCost <= Mathf.RoundToInt(Player.GetComponent<SpaceShip>().stats.currEnergy))
			{
				energyCost = ColorSys.silver;
			}

			string costStr = cargoCost + Mathf.RoundToInt(warpCost) + " " + Lang.Get(0, 132, energyCost + eCost) + " </color>";
			BtnWarp.transform.Find("Cost").Find("Text").GetComponent<Text>().text = costStr;
			BtnWarp.SetActive(true);
			driveText.text = "";
		}
		// The gate text checks whether the selected sector has a gate that connects to the current
		// sector.
		if(sector.jumpGates.Count > 0)
		{
			if(sector.GetJumpGateConnection(currSector))
			{
				jumpText.text = ColorSys.infoPos + Lang.Get(0, 133) + "</color>\n" + Lang.Get(0, 134);
			}
			else
			{
				jumpText.text = ColorSys.mediumGray + Lang.Get(0, 135) + "</color>";
			}
		}
		else
		{
			jumpText.text = ColorSys.mediumGray + Lang.Get(0, 135) + "</color>";
		}

		UpdateSectorNotesButton();
		sectorInfo.gameObject.SetActive(true);

		notePanel.SetActive(false);
		OnSectorSelect();
	}

	/// <summary>
	/// Needs selSector to be set; the label depends on whether the note is an empty string.
	/// </summary>
	private void UpdateSectorNotesButton()
	{
		if(selSector.userNote == "")
		{
			sectorInfo.Find("Note").Find("Text").GetComponent<Text>().text = Lang.Get(0, 328);
		}
		else
		{
			sectorInfo.Find("Note").Find("Text").GetComponent<Text>().text = Lang.Get(0, 329);
		}
	}

	/// <summary>
	/// Recomputes the cost on its own instead of reading the button text. Energy is spent when it
	/// covers the cost; otherwise cargo items are consumed, and if neither can pay, a warning is
	/// shown and nothing changes.
	/// </summary>
	public void Warp()
	{
		SpaceShip sShip = Player.GetComponent<SpaceShip>();
		if(sShip.warpCooldown > 0 || sShip.towWarpCooldown > 0)
		{	
			ipc.ShowWarning(Lang.Get(6, 11), 1, true);
			return;	
		}

		float warpCost = Player.GetComponent<PlayerControl>().CheckWarpTo(selSector.realX, selSector.realY);
		int eCost = GetWarpEnergyCost(warpCost);

		if(PChar.Char.SK[10] > 0)
		{
			eCost = Mathf.RoundToInt((float)eCost * (1f - PChar.SKMod(10)));
			warpCost = Mathf.RoundToInt((float)warpCost * (1f - PChar.SKMod(10)));
		}

		if(warpCost < 1)
		{
			warpCost = 1;
		}

		CargoSystem cs = Player.GetComponent<CargoSystem>();

		if(eCost <= Mathf.RoundToInt(sShip.stats.currEnergy))
		{
			sShip.stats.currEnergy -= eCost;
		}
		else
		{
			if(!cs.ConsumeItemVerified(3, 18, Mathf.RoundToInt(warpCost), -1))
			{
				ipc.ShowWarning(Lang.Get(6, 12), 1, true);
				return;
			}
		}

		// With the map open, this toggle closes it and releases ship controls before the warp
		// coroutine starts.
		ShowHideGalaxyMap();
		StartCoroutine(Player.GetComponent<PlayerControl>().WarpToSector(selSector, false));
	}

	public void UpdateWarpButton()
	{
		// While either cooldown runs, the button shows the remaining time in place of its normal
		// label.
		if(ss.warpCooldown > 0 || ss.towWarpCooldown > 0)
		{
			string cdString = PlayerUIControl.GetWarpCooldownString(ss, ColorSys.gray, false);
			BtnWarp.transform.GetChild(0).GetComponent<Text>().text = cdString;
		}
		else
		{
			BtnWarp.transform.GetChild(0).GetComponent<Text>().text = Lang.Get(0, 137);
		}
	}

	public void LeaveTile()
	{
		hoveredTile.gameObject.SetActive(false);
		tooltipGO.SetActive(false);
	}

	/// <summary>
	/// Returns a destination only when a sector other than the current one is selected and the
	/// current sector has a jump-gate connection to it; otherwise null.
	/// </summary>
	public TSector GetValidDestination()
	{
		if(selSector == currSector || selSector == null)
		{
			return null;
		}
		else if(currSector.GetJumpGateConnection(selSector))
		{
			return selSector;
		}
		return null;
	}

	/// <summary>
	/// Loads the sector's note and colour into the panel. Edits stay in the input field and
	/// tempNoteColor until SaveSectorNote, so closing the panel another way leaves the sector
	/// unchanged.
	/// </summary>
	public void EditSectorNote(bool selectAll)
	{
		if(selSector != null)
		{
			selecting = false;
			dragging = false;
			notePanel.transform.Find("InputField").GetComponent<InputField>().text = selSector.userNote;
			Color col;
			// The colour is stored as hex without "#", so the prefix is added before parsing.
			ColorUtility.TryParseHtmlString("#" + selSector.noteColor, out col);
			notePanel.transform.Find("ColorIcon").GetComponent<Image>().color = col;

			tempNoteColor = selSector.noteColor;
			notePanel.SetActive(true);

			if(selectAll)
			{
				notePanel.transform.Find("InputField").GetComponent<InputField>().Select();
			}
		}
	}

	public void SaveSectorNote()
	{
		if(selSector != null)
		{
			selecting = false;
			dragging = false;
			selSector.userNote = notePanel.transform.Find("InputField").GetComponent<InputField>().text;
			selSector.noteColor = tempNoteColor;
			notePanel.SetActive(false);

			UpdateSectorNotesButton();
			// Refreshes the tile so the map marker shows the new note at once.
			tempObjects.Find("SectorTile" + selSector.x + "x" + selSector.y).GetComponent<SectorTile>().UpdateTile();
			SoundSys.PlaySound(8, true);
		}
	}

	public void SetSectorNoteColor(Color color)
	{
		if(selSector != null)
		{
			// ToHtmlStringRGB drops alpha, so the saved colour is always opaque.
			tempNoteColor = ColorUtility.ToHtmlStringRGB(color);
			Color col;
			ColorUtility.TryParseHtmlString("#" + tempNoteColor, out col);
			notePanel.transform.Find("ColorIcon").GetComponent<Image>().color = col;
			SoundSys.PlaySound(8, true);
		}
	}

	public void EnterSectorNoteInput()
	{
		// Setting blockKeyboard also stops map panning and zooming in Update while the player
		// types.
		pc.blockKeyboard = true;
		pc.BlockControls(false);
	}

	public void ExitSectorNoteInput()
	{
		pc.blockKeyboard = false;
		pc.ReleaseControls(true);
	}

	/// <summary>
	/// The level badge appears only when the sector is discovered or in sensor range. The boss
	/// marker appears only for a discovered sector with a living boss.
	/// </summary>
	public void ShowTooltip(TSector sector)
	{
		if(tooltipGO != null)
		{
			tooltipGO.SetActive(true);
			bool sensorExplored = sector.IsInSensorRange(ss.stats.sensorPower);
			ttText1.text = SectorTitle(sector, false, sensorExplored);
			ttText2.text = GetSectorInfo(sector, 1);

			if(sensorExplored || sector.discovered)
			{
				ttLevelText.transform.parent.gameObject.SetActive(true);
				ttLevelText.text = PChar.Char.GetDifficultyColor(sector.level) + (sector.level + "</color>");
			}
			else
			{
				ttLevelText.transform.parent.gameObject.SetActive(false);
			}

			if(sector.discovered && sector.boss != null && sector.boss.alive)
			{
				tooltipGO.transform.Find("ImgBotRight").gameObject.SetActive(true);
			}
			else
			{
				tooltipGO.transform.Find("ImgBotRight").gameObject.SetActive(false);
			}
			
			ttCoordsText.text = "(" + sector.x + ", " + sector.y + ")";
			
			// Places the tooltip 100 pixels above the sector's screen position, with z cleared for
			// the UI.
			Vector3 screenPos = galaxyMapCamera.WorldToScreenPoint(new Vector3(sector.realX, 0, sector.realY));
			screenPos.z = 0;
			screenPos.y += 100;
			tooltipGO.transform.position = screenPos;
		}
	}

	/// <summary>
	/// Creates one tile per sector under Temp and fills the star particle at the same index, so
	/// particle j always belongs to sector j.
	/// </summary>
	public void GenerateMap() 
	{
		int i = 0;
		GameObject destTile = null;
		
		//SectorTile
		starParticles = new ParticleSystem.Particle[GameData.data.sectors.Count];
		for(int j = 0; j < GameData.data.sectors.Count; j++)
		{
			TSector sector = GameData.data.sectors[j];
			destTile = Instantiate (sectorTile, tempObjects, false);
		
			destTile.transform.localPosition = new Vector3(sector.realX, 0, sector.realY);
			destTile.GetComponent<SectorTile>().sector = sector;
			destTile.name = "SectorTile" + sector.x + "x" + sector.y;
			
			if(sector.type == SectorType.PitchBlack)
			{
				if(sector.IsInSensorRange(ss.stats.sensorPower))
				{
					// The spotted flag makes the message and ExplorerUp reward happen only once
					// per PitchBlack sector, whenever it first falls inside sensor range.
					if(!sector.spotted)
					{
						SideInfo.AddMsg(Lang.Get(6, 78, "(" + sector.x + "," + sector.y + ")"));	
						Debug.Log(Lang.Get(6, 78, "(" + sector.x + "," + sector.y + ")"));	
						PChar.ExplorerUp(sector.level - 2, 0, 0);
					}

					sector.spotted = true;
				}
			}

			if(sector != null)
			{	
				InstantiateSectorDetails(sector.x, sector.y, destTile, sector);
			}

			if(sector == currSector)
			{
				if(playerTileGO == null)
				{
					// The player marker is created once and only moved on later calls.
					playerTileGO = Instantiate (playerTile, mainObjects.transform, false);
				}
				playerTileGO.transform.localPosition = new Vector3(sector.realX, 0, sector.realY);
			}

			destTile.SetActive(true);
			i++;

			if(sector.type == SectorType.PitchBlack)
			{
				// PitchBlack stars get size 0 so they stay invisible. All stars sit at height
				// 1000, above the tiles.
				starParticles[j].startSize = 0.0f;
			}
			else
			{
				starParticles[j].startSize = sector.bg.sunColor.sunSize * 2.5f;
			}
			starParticles[j].position = new Vector3(sector.realX, 1000.0f, sector.realY);
			starParticles[j].startColor = sector.bg.sunColor.GetSaturatedColor();
		}
		starParticleSystem.SetParticles(starParticles, starParticles.Length);
		loaded = true;
	}

	/// <summary>
	/// Brings one tile in line with its sector: background quadrant, jump-gate lines, type icons,
	/// contour and visibility. It is safe to call again on an existing tile because gate lines are
	/// reused and icons are created only when missing.
	/// </summary>
	public void InstantiateSectorDetails(int x, int y, GameObject tile, TSector sector)
	{
		bool sensorExplored = sector.IsInSensorRange(ss.stats.sensorPower);

		// An image set index of 4 hides the quadrant image instead of loading one.
		if(sector.bg.imageSetIndex != 4)
		{
			Texture quad = ImageSetDB.GetImage(sector.bg.imageSetIndex, 0);
			tile.transform.GetChild(0).Find("Quadrant").GetComponent<MeshRenderer>().material.mainTexture = quad;
			tile.transform.GetChild(0).Find("Quadrant").GetComponent<MeshRenderer>().material.color = sector.bg.bgColor.GetQuadrantColor();
			tile.transform.GetChild(0).Find("Quadrant").transform.localEulerAngles = new Vector3(90, 0, sector.bg.bgAngle);
			tile.transform.GetChild(0).Find("Quadrant").gameObject.SetActive(true);
		}
		else
		{
			tile.transform.GetChild(0).Find("Quadrant").gameObject.SetActive(false);
		}

		Transform gates = tile.transform.GetChild(0).Find("Gates");
		if(sector.jumpGates.Count > 0)
		{
			TSector conTSector = null;
			Vector3 bpos;
			GameObject conGO = null;
			int z = 0;
			for(int x2 = 0; x2 < sector.jumpGates.Count; x2++)
			{
				// connectedSector is used as an index into GameData.data.sectors.
				conTSector = GameData.data.sectors[sector.jumpGates[x2].connectedSector];
				bpos = new Vector3(conTSector.realX, 1000, conTSector.realY);
				// Reuses existing gate children in order and creates a new one only when they run
				// out; extras beyond the gate count are disabled below.
				if(z >= gates.childCount)
				{
					conGO = Instantiate(ObjManager.GetObj("Effects/GateConnection"), tile.transform.position, tile.transform.rotation);
					conGO.transform.SetParent(gates);
				}
				else
				{
					conGO = gates.GetChild(z).gameObject;
				}
				conGO.GetComponent<LineRenderer>().SetPosition(0, tile.transform.position);
				conGO.GetComponent<LineRenderer>().SetPosition(1, bpos);
				// Gates of the current sector are drawn wider (0.4 against 0.2) and with
				// colors[1], so colors needs at least two entries.
				if(sector == currSector)
				{
					conGO.GetComponent<LineRenderer>().startWidth = 0.4f;
					conGO.GetComponent<LineRenderer>().endWidth = 0.4f;
					conGO.GetComponent<LineRenderer>().material.SetColor("_TintColor", colors[1]);
				}
				else
				{
					conGO.GetComponent<LineRenderer>().startWidth = 0.2f;
					conGO.GetComponent<LineRenderer>().endWidth = 0.2f;
					conGO.GetComponent<LineRenderer>().material.SetColor("_TintColor", colors[0]);
				}
				z++;
			}
			for(;z < gates.childCount; z++)
			{
				gates.GetChild(z).gameObject.SetActive(false);
			}
		}
		else
		{
			for(int z2 = 0; z2 < gates.childCount; z2++)
			{
				gates.GetChild(z2).gameObject.SetActive(false);
			}
		}

		SectorTile st = tile.GetComponent<SectorTile>();
		if(sector.discovered)
		{
			st.UpdateTile();

			if(sector.type == SectorType.AsteroidRush && tile.transform.GetChild(0).Find("AsteroidRushIcon") == null)
			{
				Instantiate (asteroidTile, tile.transform.GetChild(0), false).name = "AsteroidRushIcon";
			}

			if(sector.type == SectorType.Nebula && tile.transform.GetChild(0).Find("NebulaIcon") == null)
			{
				Instantiate (nebulaTile, tile.transform.GetChild(0), false).name = "NebulaIcon";
			}

			if(sector.type == SectorType.ShipGraveyard && tile.transform.GetChild(0).Find("ShipGraveyardIcon") == null)
			{
				GameObject graveyard = Instantiate(shipGraveyardTile, tile.transform.GetChild(0), false);
				graveyard.name = "ShipGraveyardIcon";
				// Random.Range with int arguments excludes the maximum, so the yaw falls between 1
				// and 358.
				graveyard.transform.localEulerAngles = new Vector3(90, UnityEngine.Random.Range(1,359), 0);
			}

			tile.transform.GetChild(0).Find("Contour").gameObject.SetActive(true);
		}
		else
		{
			// Undiscovered tiles are refreshed only when in sensor range. A PitchBlack tile keeps
			// its contour but stays hidden until spotted, while other types lose the contour.
			if(sensorExplored)
			{
				st.UpdateTile();
			}
			
			if(sector.type == SectorType.PitchBlack)
			{
				tile.transform.GetChild(0).Find("Contour").GetComponent<MeshRenderer>().material = materials [0];
				if(!sector.spotted)
					st.ShowHideSector(false);
			}
			else
			{
				tile.transform.GetChild(0).Find("Contour").gameObject.SetActive(false);
			}
			st.HideBoxIcon();
		}

		st.UpdateAttackers();
		st.UpdateNote();
	}
}
