using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;/*
	Each GeneralPOI object should be refered by a POIControl component, present at their
	respective 3d model prefabs, so the player can detect and eventually discover them by gettin close
*/
public class POIControl : MonoBehaviour
{
    /// <summary>
    /// Seconds between proximity checks.
    /// </summary>
    private float updateTime = 0.1f; //updates 10x per second

    public GeneralPOI poi;
    GameObject labelBar;

    SpaceShip playerSS;
    float timeCount;

    private void Awake()
    {
        Validate();
    }
    /// <summary>
    /// Called from Awake, Setup and Discover so the player reference exists whichever runs first.
    /// It requires an object tagged "Player" with a SpaceShip component, otherwise this throws.
    /// </summary>
    private void Validate()
    {
        if (playerSS == null)
        {
            playerSS = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
        }
    }
    public void Setup(GeneralPOI poi)
    { // called by the WorldControl when the model is created
        Validate();
        this.poi = poi;
        // Transform.Rotate is relative, so each Setup call adds the rotation again.
        transform.Rotate(0, poi.YRotation, 0); // which way the model points should be referred by the GeneralPOI object
        // Already discovered POIs get their label at once, without running the discovery again.
        if (poi.discovered)
            CreateLabelBar();
    }
    private void Update()
    {
        // Until Setup assigns a poi, the component does nothing.
        if (playerSS == null || poi == null)
            return;

        // timeCount starts at 0, so the first range check happens on the first frame.
        timeCount -= Time.deltaTime;
        if(timeCount <= 0f)
        {//each updateTime, detect if the player is close            
            // This keeps running after discovery. Discover then only re-shows the label and
            // returns before poi.Discover.
            if (Vector3.Distance(transform.position, playerSS.transform.position) < poi.DetectRange(playerSS))
            {
                Discover(true);
            }
            timeCount = updateTime;
        }
    }
    /// <summary>
    /// Only POIs with ShowNameLabel get a label, otherwise labelBar stays null. This needs a
    /// "MainCanvas" object with children MinimapTemp/Objects.
    /// </summary>
    void CreateLabelBar()
    {
        if (poi.ShowNameLabel)
        {//shows this POI's name at the minimap
            Transform MinimapObjects = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("MinimapTemp").Find("Objects");
            labelBar = Instantiate(ObjManager.GetObj("MinimapLabelBar"), MinimapObjects);
            // The label follows this transform, so it must be assigned before SetPosition is
            // called.
            labelBar.GetComponent<MinimapLabelControl>().owner = transform;
            labelBar.GetComponent<MinimapLabelControl>().SetPosition();

            labelBar.transform.GetChild(0).Find("TextName").GetComponent<Text>().text = poi.NameLabel;
        }
    }
    /// <summary>
    /// The label part runs on every call. The poi.Discover part runs only the first time, because
    /// of the discovered guard.
    /// </summary>
    public virtual void Discover( bool xpEnabled)
    {
        Validate();
        if (labelBar == null)
        {//create the label if it does not exist yet
            CreateLabelBar();
        }
        else
        {//if it already exists, do not re-create it
            labelBar.SetActive(true);
        }
        // This guard keeps the message and XP to a single time per POI.
        if (poi.discovered)
            return;
        poi.Discover(xpEnabled);
    }
}
[System.Serializable]
public class GeneralPOI{//Points Of Interests generated in planets, stations,sectors, etc
    public virtual string Name { get { return "Generic POI"; } }
    public virtual string DiscoverMsg { get { return Lang.Get(6, 4, Name); } } //Sample: 'The Ancient Ruin is yours to explore'
    public virtual int PrefabIndex { get { return 0; } }
    public virtual float YRotation { get { return 0; } }
    public virtual bool ShowNameLabel { get { return false; } }
    public virtual string NameLabel { get { return ColorSys.silver + Name + "</color>"; } }

    public int centerX, centerY;    //where the object is located in galactic coordinates
    public bool discovered; // If set to false, the player will be able to detect it from a certain distance and discover it first-hand

    /// <summary>
    /// Builds a new object from the int fields, so changing the result leaves centerX/centerY
    /// untouched.
    /// </summary>
    public Coordenates AsCoordenates { get { return new Coordenates(centerX, centerY); } }
    //converts its center coordinates to a galactic coordinates object

    public GeneralPOI(Coordenates crds)
    {//Sets the center coordinates
        centerX = crds.x;
        centerY = crds.y;
    }
    /// <summary>
    /// Example: scannerPower 100 with PChar.SKMod(9) at 0.2 gives a range of 120.
    /// </summary>
    public virtual float DetectRange(SpaceShip playerSS) { return playerSS.stats.scannerPower * (1 + PChar.SKMod(9)); }
    //How far from the map POI object the player can be in order to discover it (Considers the player's scanner power and officer skill 9)
    public virtual void Discover(bool xpEnabled)
    { //this method is automatically called when the player detects the POI. Here it can be told which events happen in the sector map
        // Read once so the warning and the side log show the same text.
        var s = DiscoverMsg;
        InfoPanelControl.inst.ShowWarning(s, 3, false);
        SideInfo.AddMsg(s);
        if (xpEnabled)
        { //Can earn XP if the argument is true. For example, this method being called when the player loads a game on a sector that contains the local POI should not give XP
            int lvl = GameData.data.GetCurrentSector().level;
            // Example: sector level 3 with exploreXP 2 gives 40 + 3 * 20 = 100 XP.
            PChar.EarnXP(40 + lvl * (GameManager.instance.exploreXP * 10), 2, lvl);
        }
        // Set after the message and XP have been handled.
        discovered = true;  //this tells the POIControl script that this object has already been discovered
    }
}
[System.Serializable]
public class AncientRuin : GeneralPOI
{//just a sample POI: When discovered, gives XP and plays a sound
    public override string Name { get { return Lang.Get(5, 437); } } //Ancient Ruins
    public override int PrefabIndex { get { return modelID; } } // Used when setting this object a model in the sector map
    public override float YRotation { get { return yRotation; } } //how much the model should rotate in Y axis when spawned in the sector map
    public override bool ShowNameLabel { get { return true; } } //Shows a label under the icon with the POI name

    public int modelID;
    float yRotation;
    public AncientRuin(Coordenates crds, int newModelID)
        : base(crds)
    {//Constructor: receives the precalculated coordinates from the galaxy generator, a model ID (-1 if random)
        // The int overload excludes the max, so a random model is 1 or 2.
        modelID = newModelID == -1 ? Random.Range(1, 3) : newModelID;
        yRotation = Random.Range(1, 360);
    }
    public override void Discover(bool xpEnabled)
    {
        base.Discover(xpEnabled);
        // The sound plays after the base message and XP.
        SoundSys.PlaySound(2, true);
    }
}
[System.Serializable]
public class DistressSignal : GeneralPOI {
    public override string Name { get { return Lang.Get(5, 405); } } //Distress Signal

    public override string DiscoverMsg { get { return Lang.Get(6, 102, Name); } } //Distress Signal

    [TooltipAttribute("0 == Debris Field, 1 == Escape Pod, 2 == Ship Derelict")]
    public int type;
    //Distress type affects quest results and traps: 0 == Debris Field Quest, 1 == Escape Pod Quest, 2 == Ship Derelict Quest
    public int rank;    //Quest difficulty for Debris Fields and Derelict Ships (0 == easy; 1 == normal)
    public bool isTrap; //Is the Distress Signal a trap? (spawns enemies)

	public DistressSignal(Coordenates crds, int type, TSector sector) : base(crds)
	{
		this.type = type == -1 ? Random.Range(0, 3) : type;	//0 == Debris Field, 1 == Escape Pod, 2 == Ship Derelict
		rank = 0;
		// Only these sector types can roll rank 1, with a 3 in 10 chance.
		if (sector.type == SectorType.AsteroidRush || sector.type == SectorType.ShipGraveyard)
			if (Random.Range(1, 11) <= 3)
				rank = 1;
		int trapChance = 2;	//20%
		if (this.type == 0)
			trapChance = 3;	//30%
		if (this.type == 2)
			trapChance = 5; //50%
		// Random.Range(1, 11) yields 1..10, so a trapChance of N means N in 10.
		isTrap = Random.Range(1, 11) <= trapChance;
    }
    //Distress Signals have a long detection range since they cannot be seen from far away
    public override float DetectRange(SpaceShip playerSS) { return PChar.LootScannerRange(true) + 200f; }
    //Creates a new quest with the appropriate results. special events might happen if the player falls into a "trap"
    public override void Discover(bool xpEnabled)
    {//Discover the distress and creates the quests
        // The base runs first so the message and XP come before the quest dialog.
        base.Discover(xpEnabled);
        // The spawned objects exist before the quest dialog opens.
        GenerateStuff();    //Creates things that are promised in the quest (debris fields, drifting ships, etc)
        Quest quest = QuestDB.GetQuestRef(14);
        TSector sector = GameData.data.GetCurrentSector();

        quest.rank = rank;
        quest.level = sector.level;

        quest.objectives[0].par1 = GameData.data.currentSectorIndex;
        quest.objectives[0].par2 = 150;     //where the object target should be placed in Unity's local position
        quest.objectives[0].par3 = centerX; //this is used to show a map when the player accepts the quest, indicating where the objective is at
        quest.objectives[0].par4 = centerY;

        // Replaces any previous follow-ups with a single entry. A type other than 0, 1 or 2 leaves
        // that entry at 0.
        quest.nextQuests = new int[1];      //Each distress type has a different quest idx, each quest is a continuation of 14 (the first one)
        if ( type == 0)
            quest.nextQuests[0] = 15;
        if ( type == 1)
            quest.nextQuests[0] = 16;
        if ( type == 2)
            quest.nextQuests[0] = 17;
        // AddTrapGameEvent reads quest.rank, so rank has to be assigned above first.
        if (isTrap)
            quest = AddTrapGameEvent(quest);

        QuestControl.instance.OpenQuestDialog(quest, 0, false);
        SoundSys.PlaySound(28, true);
    }
    Quest AddTrapGameEvent( Quest quest)
    {
        GameEvent ge;
        ge = new GameEvent();

        ge.type = GameEventType.SpawnEnemy;
        ge.par1 = -1;                   //-1 == random creature type
        ge.par2 = Random.Range( 1, 4);  //amount of enemies to be spawned: 1 to 3
        // Rank 1 traps always spawn exactly one enemy.
        if ( quest.rank > 0)
            ge.par2 = 1;                //Amount is set to 1 if quest's rank is higher than 0

        // Overwrites any events the quest already had.
        quest.generateEvents = new GameEvent[1];
        quest.generateEvents[0] = ge;

        return quest;
    }
    void GenerateStuff()
    {//Some types contain enemies, fields, objects, etc within them. This method generates those objects and adds them to the model and the current sectorTemp
        TSector sector = GameData.data.GetCurrentSector();
        Coordenates stuffCrd;
        int howMany = 1;

        if ( type == 0) {                       //Debris Field: Might spawn additional fields nearby
			if ( rank == 1)
				howMany = Random.Range(2,4);    //well, 1 or 2 more fields at most
            for (int i = 0; i < howMany; i++)
            {//commonly only spawns the current one, but fields spawned during a rank 1 event have a chance to also spawn additional fields
                // AsCoordenates returns a new object, so the offsets below don't move the signal
                // itself.
                stuffCrd = AsCoordenates; //where the new fields should be spawned, nearby the distress signal by default
                if (i == 1)
                {
                    // Example: a center x of 100 puts the second field at 130 and the third at 40.
                    stuffCrd.x += 30;
                    // The int overload gives -30..29.
                    stuffCrd.y += Random.Range(-30, 30);
                }
                if (i == 2)
                {
                    stuffCrd.x -= 60;
                    stuffCrd.y += Random.Range(-30, 30);
                }
                DebrisField df = new DebrisField(stuffCrd, sector.level, sector);
                df.type = 1;
				// Added both to the saved sector data and to the live scene.
				sector.debrisFields.Add(df);
                GameManager.instance.SpawnDebrisField(df);
            }
        }
        if (type == 1)
        {                       //Escape pod
            stuffCrd = AsCoordenates;
            int podLevel = Random.Range(1, sector.level);
            DriftingObject podDO = new DriftingObject(stuffCrd.x, stuffCrd.y, 5, -2, 1, 1);
            podDO.detected = true;
            podDO.hidden = true;         // the pod can't be lootable before the next sector map load
            // Sectors without drifting objects may still have a null list.
            if (sector.driftingObjects == null) sector.driftingObjects = new List<DriftingObject>();
            sector.driftingObjects.Add(podDO);
            GameManager.instance.SpawnDriftingObject(podDO);
        }
        if (type == 2)
        {                       //Derelict Ship
            stuffCrd = AsCoordenates;
            // Example: level 34 gives 3.4, rounded to 3, plus 1 = 4. Level 47 gives 6, before the
            // cap below.
            int tChance = Mathf.RoundToInt(sector.level / 10f) + 1; //higher chance of lower ships rarities
            // The cap applies only 6 in 10 times, so values of 5 or more can remain.
            if (tChance >= 5 && Random.Range(1, 11) <= 6)
                tChance = 4;                                        //capped at rarity type 4
            // Example: level 10 with rank 1 gives ships of level 14.
            int podLevel = sector.level + rank * 4;                 //ships are stronger for rank 1 quests
            ShipModelData derelictSMD = ShipDB.GetRandomModel(1, tChance, -1, podLevel, true, false, true);
            DriftingObject derelictDO = new DriftingObject(stuffCrd.x, stuffCrd.y, 4, derelictSMD.id, derelictSMD.rarity);
            derelictDO.detected = true;
            derelictDO.hidden = true;
            if (sector.driftingObjects == null) sector.driftingObjects = new List<DriftingObject>();
            sector.driftingObjects.Add(derelictDO);
            GameManager.instance.SpawnDriftingObject(derelictDO);
        }
    }
}
