/*
 * Represents one galaxy-map sector. UpdateTile runs on every character change and whenever else it
 * is called. It decides visibility from sensor range and reputation, then sets the label, contour
 * material and faction glow. It also manages lazily created overlay icons for stored cargo, notes
 * and war. Those icons live in the map's shared Canvas/Temp and are anchored to marker children of
 * the tile.
 */
using UnityEngine;
using UnityEngine.UI;

public class SectorTile : MonoBehaviour{
	public TSector sector;
	GameObject labelBar;
	GameObject boxIcon;
	GameObject warFX;
	GameObject noteIcon;
	Text labelBarText;

	GalaxyMap galaxyMap;
	MeshRenderer meshRender;
	MeshRenderer factionGlowMR;
	Transform factionGlowTrans;

	void Start()
	{
		Setup();
	}

	/// <summary>
	/// Runs once, because galaxyMap doubles as the done flag, so UpdateTile can call it before
	/// Start does. The tile must sit three levels below the GalaxyMap.
	/// </summary>
	void Setup()
	{
		if(galaxyMap!=null) return;
		
		galaxyMap = transform.parent.parent.parent.GetComponent<GalaxyMap>();
		meshRender = transform.GetChild(0).Find("Contour").GetComponent<MeshRenderer>();
		factionGlowTrans = transform.GetChild(0).Find("FactionGlow");
		factionGlowMR = factionGlowTrans.GetComponent<MeshRenderer>();
		factionGlowTrans.gameObject.SetActive(false);
		// Paired with the unsubscribe in OnDestroy, so a destroyed tile is no longer updated.
		galaxyMap.OnCharChanges += UpdateTile;

		playerCargo = GameObject.FindGameObjectWithTag("Player").GetComponent<CargoSystem>();
		ss = playerCargo.GetComponent<SpaceShip>();
	}

	public void ShowHideSector(bool mode)
	{
		transform.GetChild(0).gameObject.SetActive(mode);
		// Disabling the collider also stops the mouse handlers below for hidden tiles.
		GetComponent<BoxCollider>().enabled = mode;
	}

	public void UpdateTile(){
		//if user char has changed reset the behaviour of the sector
		if(galaxyMap==null) Setup();
		bool spotted = sector.IsInSensorRange(ss.stats.sensorPower);
		int repRank = PChar.GetRepRank(sector.factionControl);
		
		// Reputation rank 3 with the controlling faction reveals the sector outright.
		if(repRank==3 && !sector.discovered){
			sector.discovered = true;
			sector.spotted = true;
		}
		
		// PitchBlack sectors stay hidden until in sensor range. The first spotting posts a message
		// and grants explorer progress of level minus 2 (level 5 gives 3). After that they stay
		// visible even out of range.
		if(sector.type==SectorType.PitchBlack){
			if(spotted){
				if(!sector.spotted){
					SideInfo.AddMsg(Lang.Get(6, 78, "("+sector.x+","+sector.y+")"));
					Debug.Log(Lang.Get(6, 78, "("+sector.x+","+sector.y+")"));
					PChar.ExplorerUp(sector.level-2, 0, 0f);
				}
				sector.spotted=true;
			} 
			if(sector.spotted) ShowHideSector(true);
			else ShowHideSector(false);
		}else{
			ShowHideSector(true);
		}

		// The label and contour are shown when the sector is discovered or currently in sensor
		// range.
		if(sector.discovered | spotted){
			
			ShowLabelBar();
			AdjustLabelColor();
			AdjustContourColor(repRank);
		}else{
			HideLabelBar();
		}

		//check if cargo has item from in this sector
		CargoSystem cs = playerCargo;
		bool isInStorage =false;
		// Stops at the first cargo item stored at any of this sector's stations, and items with a
		// negative stockStationID are skipped.
		for(int j=0;j<cs.cargo.Count; j++){
			if(cs.cargo[j].stockStationID>=0){
				for(int i=0;i<sector.stationIDs.Count;i++){
					if(cs.cargo[j].stockStationID==sector.stationIDs[i]){
						isInStorage = true;
						break;
					}
				}
			}
			if(isInStorage) break;
		}

		if(isInStorage){
			UpdateBoxIcon();
		}else if(boxIcon!=null){
			boxIcon.SetActive(false);
		}

		UpdateNote();
		UpdateAttackers();
	}

	public void UpdateNote(){
		if(sector.userNote!=""){
			UpdateNoteIcon();
		}else if(noteIcon!=null){
			noteIcon.SetActive(false);
		}
	}

	public void UpdateAttackers(){
		// A null or empty attacker list hides the war effect. The effect is created once under the
		// tile's visual child and then reused.
		if(sector.attackers!=null && sector.attackers.Count>0){
			if(warFX==null){
				warFX = Instantiate(ObjManager.GetObj("Effects/SectorWarFX"), transform.GetChild(0));
			}
			warFX.SetActive(true);
		}else{
			if(warFX!=null) warFX.SetActive(false);
		}
	}

	void CreateLabelBar(){
		if(labelBar==null){
			labelBar = Instantiate(ObjManager.GetObj("GalaxyMapLabel"), GameObject.FindGameObjectWithTag("GalaxyMap").transform.Find("Canvas").Find("Temp"));
			labelBar.GetComponent<GalaxyMapLabel>().owner = transform.GetChild(0).Find("LabelPosition");
			labelBar.GetComponent<GalaxyMapLabel>().SetPosition();
			labelBarText = labelBar.transform.Find("TextName").GetComponent<Text>();
		}	
	}

	public void ShowLabelBar(){
		// A new label gets its visibility from AdjustLabelColor. A reused one is re-anchored and
		// shown, and the caller's AdjustLabelColor may hide it again.
		if(labelBar==null) {
			CreateLabelBar();
			AdjustLabelColor();
		}else{
			labelBar.GetComponent<GalaxyMapLabel>().owner = transform.GetChild(0).Find("LabelPosition");
			labelBar.GetComponent<GalaxyMapLabel>().SetPosition();	
			labelBar.SetActive(true);
		}
	}

	void AdjustLabelColor(){
		if(labelBar!=null){
			// A label such as "[5]" shows the level in difficulty colour, and only while
			// showSectorLevel is on.
			if(GalaxyMap.instance.showSectorLevel){
				string diffColor = PChar.Char.GetDifficultyColor(sector.level);
				labelBarText.text = "["+diffColor+sector.level+"</color>]";
				labelBar.SetActive(true);
			}else{
				labelBar.SetActive(false);
			}
		}	
	}

	/// <summary>
	/// Picks the contour material by index: 0 for undiscovered or neutral, 2 for
	/// faction-controlled, 1 for positive rank and 3 for negative rank. Rank overrides the faction
	/// index while the glow stays on, so faction 2 with rank -1 gives index 3 with glow. The glow
	/// is scaled 3 times factionInfluenceIntensity.
	/// </summary>
	void AdjustContourColor(int repRank){
		int mIndex = 0;
		bool glowActive = false;
		if(sector.discovered){
			if(sector.factionControl>0){
				mIndex = 2;
				factionGlowMR.material.color = FactionDB.GetFaction(sector.factionControl).GetFactionColorGlow();
				factionGlowTrans.localScale = Vector3.one*3f*GalaxyMap.instance.factionInfluenceIntensity;
				glowActive = true;
			}
			if(repRank>0){
				mIndex = 1;
			}
			if(repRank<0){
				mIndex = 3;
			}
		}
		factionGlowTrans.gameObject.SetActive(glowActive);
		meshRender.material = galaxyMap.materials[mIndex];
	}

	public void HideLabelBar(){
		if(labelBar!=null){
			labelBar.SetActive(false);
		}
	}

	/// <summary>
	/// Set in Setup from the object tagged Player.
	/// </summary>
	SpaceShip ss;
	CargoSystem playerCargo;
	/// <summary>
	/// Re-anchored and set up again on each call, so its tooltip reads the current cargo.
	/// </summary>
	public void UpdateBoxIcon()
	{
		if(boxIcon==null) {
			boxIcon = Instantiate(ObjManager.GetObj("ItemBoxIcon"), GameObject.FindGameObjectWithTag("GalaxyMap").transform.Find("Canvas").Find("Temp"));
		}
		boxIcon.GetComponent<GalaxyMapLabel>().owner = transform.GetChild(0).Find("BoxPosition");
		boxIcon.GetComponent<GalaxyMapLabel>().SetPosition();

		boxIcon.GetComponent<SectorItemsControl>().Setup(sector, playerCargo);
		boxIcon.SetActive(true);
	}

	public void UpdateNoteIcon()
	{
		if(noteIcon==null) {
			noteIcon = Instantiate(ObjManager.GetObj("NoteIcon"), GameObject.FindGameObjectWithTag("GalaxyMap").transform.Find("Canvas").Find("Temp"));
		}
		noteIcon.GetComponent<GalaxyMapLabel>().owner = transform.GetChild(0).Find("NotePosition");
		noteIcon.GetComponent<GalaxyMapLabel>().SetPosition();

		noteIcon.GetComponent<SectorNoteControl>().Setup(sector);
		noteIcon.SetActive(true);
	}

	public void HideBoxIcon()
	{
		if(boxIcon!=null){
			boxIcon.SetActive(false);
		}
	}

	void OnMouseEnter()
	{
		galaxyMap.EnterTile(sector);
	}

	void OnMouseOver()
	{
		galaxyMap.HoverTile(sector);
	}

	void OnMouseExit()
	{
		galaxyMap.LeaveTile();
	}

	void OnDestroy(){
		galaxyMap.OnCharChanges -= UpdateTile;
	}
}//end scriptClass
