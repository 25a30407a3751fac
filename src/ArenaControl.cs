/*
 * Runs the arena game mode (gameMode 1) as a loop of waves: a preparation phase (currPhase 1),
 * then a combat phase (currPhase 2) that StarWave starts, then a short gap (currPhase 0).
 * GenerateWave turns the wave number into spawn settings held in fields (shipsToSpawn, shipsPower,
 * sizes, faction, spawnDelay, bonusTimer). Update reads those fields to spawn the remaining ships
 * over time and to detect when the Spaceships container is empty. EndCombatPhase then pays the
 * prize, advances arenaData.waveNumber, adds mercenaries and returns to preparation after 0.5 s.
 * In any other mode the station is hidden and the arena logic stays idle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArenaControl : MonoBehaviour
{
    /// <summary>
    /// Stays -1 when GameData.data is null; only the value 1 enables the arena logic in Awake,
    /// Start and Update.
    /// </summary>
    private int gameMode;
    private ArenaPlayerData arenaData;
    private GameObject stationObj;
    private GameObject forceField;
    private Transform playerTrans;
    private Transform shipsTransform;
    private Transform mercsTrans;
    private GameManager gameManager;
    private PlayerUIControl puc;
    private DockingControl dockingControl;
    private MenuControl menuControl;
    private Text topText;
    private Text timeText;
    private GameObject btnStartWave;
    private SpaceShip playerSS;
    private InfoPanelControl ipc;
    /// <summary>
    /// Throttle for the slower checks in Update, which run once every 0.2 s rather than every
    /// frame.
    /// </summary>
    private float count;
    /// <summary>
    /// Countdown to the next enemy spawn; it is reset to spawnDelay whenever it runs out.
    /// </summary>
    private float spawnCount;
    /// <summary>
    /// 1 is preparation, 2 is combat, and 0 is the gap between the end of combat and the delayed
    /// BeginPreparationPhase.
    /// </summary>
    public int currPhase;
    /// <summary>
    /// Seconds left to earn the speed bonus; DropPrize pays it only if this is still above zero.
    /// </summary>
    private float bonusTimer;
    /// <summary>
    /// Value 0 to 6 set by SetWaveType; GetWaveString also uses it as an offset into the wave-name
    /// text indices.
    /// </summary>
    private int waveType;
    private int totalShips;
    private int shipsToSpawn;
    private int shipsRank;
    private int shipsPower = 1;
    public float spawnDelay = 30f;
    private int shipsMinSize;
    private int shipsMaxSize;
    private int shipsFaction;
    private bool onlyAttackPlayer;
    [HideInInspector]
    public bool autoSaved;
    /// <summary>
    /// Static flag cleared at the start of each combat phase; DropPrize pays the no-damage bonus
    /// only while it is still false.
    /// </summary>
    public static bool playerTookDamage;

    private void Awake()
    {
        this.stationObj = base.transform.Find("Station").gameObject;
        this.dockingControl = this.stationObj.GetComponent<DockingControl>();
        this.forceField = base.transform.Find("Arena").Find("ForceField").gameObject;
        this.topText = base.transform.Find("Canvas").Find("topText").GetComponent<Text>();
        this.timeText = base.transform.Find("Canvas").Find("timeText").GetComponent<Text>();
        this.btnStartWave = base.transform.Find("Canvas").Find("BtnStartWave").gameObject;
        this.shipsTransform = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Spaceships");
        this.gameManager = GameManager.instance;
        this.playerTrans = GameObject.FindGameObjectWithTag("Player").transform;
        this.playerSS = this.playerTrans.GetComponent<SpaceShip>();
        this.mercsTrans = base.transform.Find("Mercenaries");
        this.ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();
        this.gameMode = -1;

        // Without loaded game data the mode stays -1, so the station is hidden and Update does
        // nothing.
        if (GameData.data != null)
        {
            this.gameMode = GameData.data.gameMode;
        }

        // The arena binds its docking control to the first station in the saved data and links the
        // station back to it. arenaData must be assigned before the preparation phase begins and
        // before the stored mercenaries are respawned.
        if (this.gameMode == 1)
        {
            this.stationObj.SetActive(true);
            this.dockingControl.station = GameData.data.stationList[0];
            this.dockingControl.station.dockingControl = this.dockingControl;
            this.puc = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("PlayerUI").GetComponent<PlayerUIControl>();
            this.menuControl = GameObject.FindGameObjectWithTag("EscMenu").GetComponent<MenuControl>();
            this.arenaData = GameData.data.arenaData;
            this.BeginPreparationPhase();
            this.SpawnMercenaries();
        }
        else
        {
            this.stationObj.SetActive(false);
        }

        this.topText.text = "";
        this.btnStartWave.SetActive(false);
    }

    private void Start()
    {
        if (this.gameMode == 1)
        {
            this.timeText.text = "";
            PChar.TechLevel();
        }
    }

    private void Update()
    {
        if (this.gameMode == 1)
        {
            this.count -= Time.deltaTime;
            if (this.count <= 0f)
            {
                // Combat ends only when no live ships remain and none are pending. Setting
                // currPhase to 0 stops this branch from running again during the 0.5 s before
                // EndCombatPhase runs.
                if (this.currPhase == 2 && this.shipsTransform.childCount == 0)
                {
                    if (this.shipsToSpawn > 0)
                    {
                        // If the field is already clear but ships are still queued, the wait is
                        // cut to at most 1 s. This keeps long delays, such as 30 or 40 s, from
                        // leaving the player idle.
                        if (this.spawnCount > 1f)
                        {
                            this.spawnCount = 1f;
                        }
                    }
                    else
                    {
                        this.currPhase = 0;
                        base.Invoke("EndCombatPhase", 0.5f);
                    }
                }
                this.VerifyTopUI();
                this.count = 0.2f;
            }
            // The countdown is shown only during combat while time remains. When it crosses zero
            // it is clamped to 0.0 and drawn in the negative color, and that text stays because
            // the condition then fails.
            if (this.currPhase == 2 && this.bonusTimer > 0f)
            {
                this.bonusTimer -= Time.deltaTime;
                string str = ColorSys.silver;
                if (this.bonusTimer <= 0f)
                {
                    this.bonusTimer = 0f;
                    str = ColorSys.infoNeg;
                }
                this.timeText.text = Lang.Get(0, 292) + "\n<b>" + str + this.bonusTimer.ToString("0.0") + "</color></b>";
            }
            // This timer runs in every phase, but a ship spawns only while shipsToSpawn is
            // positive, using the onlyAttackPlayer setting chosen by GenerateWave.
            this.spawnCount -= Time.deltaTime;
            if (this.spawnCount <= 0f)
            {
                if (this.shipsToSpawn > 0)
                {
                    this.SpawnShip(this.onlyAttackPlayer);
                }
                this.spawnCount = this.spawnDelay;
            }
        }
    }

    /// <summary>
    /// Maps the wave number to a type: multiples of 10 give 6; otherwise the last digit decides,
    /// with 2 or 6 giving 1, 4 giving 2, 5 giving 3, 8 giving 4, 9 giving 5, and 1, 3 or 7 giving
    /// 0. For example, wave 25 gives 3 and wave 40 gives 6.
    /// </summary>
    private void SetWaveType()
    {
        this.waveType = 0;
        int num = this.arenaData.waveNumber;
        if (num % 10 == 0)
        {
            this.waveType = 6;
        }
        else
        {
            num %= 10;
            if (num == 2 || num == 6)
            {
                this.waveType = 1;
            }
            if (num == 4)
            {
                this.waveType = 2;
            }
            if (num == 5)
            {
                this.waveType = 3;
            }
            if (num == 8)
            {
                this.waveType = 4;
            }
            if (num == 9)
            {
                this.waveType = 5;
            }
        }
    }

    private string GetWaveString()
    {
        // Recomputes waveType first so that the label matches the current wave even before
        // GenerateWave has run for it.
        this.SetWaveType();
        return Lang.Get(0, 282, this.arenaData.waveNumber) + ": <b>" + Lang.Get(0, 0x11b + this.waveType) + "</b>";
    }

    /// <summary>
    /// Sets the common defaults first: power is floor(wave*0.7), the ship count is power/3+1 capped
    /// at 10, and the faction is random per ship 30% of the time. Each wave type then overrides
    /// these values, spawns its first ship at once and chooses spawnDelay. For example, wave 7
    /// (type 0) gives power 4 and 2 ships; one spawns now, one after 30 s, and the bonus timer is
    /// 12 s.
    /// </summary>
    private void GenerateWave()
    {
        this.SetWaveType();
        int waveNumber = this.arenaData.waveNumber;
        this.shipsPower = (int)(waveNumber * 0.7f);
        this.shipsRank = 0;
        this.onlyAttackPlayer = true;
        this.shipsToSpawn = (this.shipsPower / 3) + 1;
        if (this.shipsToSpawn > 10)
        {
            this.shipsToSpawn = 10;
        }
        // totalShips is fixed before the first SpawnShip decrements shipsToSpawn, so the counter
        // shows live plus pending ships against the full wave size.
        this.totalShips = this.shipsToSpawn;
        this.bonusTimer = 5 + (this.shipsToSpawn * 3);
        this.shipsMinSize = 1;
        this.shipsMaxSize = 2;
        // A faction of -1 makes SpawnShip pick a new random faction for each ship.
        if (UnityEngine.Random.Range(1, 11) <= 3)
        {
            this.shipsFaction = -1;
        }
        else
        {
            this.shipsFaction = UnityEngine.Random.Range(0, 6);
        }
        if (this.waveType == 0)
        {
            this.shipsMaxSize = 2 + (waveNumber / 15);
            if (this.shipsMaxSize > 4)
            {
                this.shipsMaxSize = 4;
            }
            this.bonusTimer = this.shipsToSpawn * 6;
            this.SpawnShip(true);
            this.spawnDelay = 30f;
        }
        // Swarm wave: a fixed faction, 1.5 times as many weaker ships (at least 2), spawned every
        // 0.25 s. For example, wave 12 gives power 8 and 3 ships, which becomes int(4.5)=4 ships
        // of power 4 and a 19 s bonus timer.
        if (this.waveType == 1)
        {
            this.shipsFaction = UnityEngine.Random.Range(0, 6);
            this.shipsMaxSize = 2 + (waveNumber / 20);
            if (this.shipsMaxSize > 4)
            {
                this.shipsMaxSize = 4;
            }
            this.shipsToSpawn = (int)(this.shipsToSpawn * 1.5f);
            if (this.shipsToSpawn < 2)
            {
                this.shipsToSpawn = 2;
            }
            this.totalShips = this.shipsToSpawn;
            this.bonusTimer = 3 + (this.shipsToSpawn * 4);
            this.shipsPower = (int)(this.shipsPower * 0.5);
            if (this.shipsPower < 1)
            {
                this.shipsPower = 1;
            }
            this.SpawnShip(true);
            this.spawnDelay = 0.25f;
        }
        // Mixed-faction wave of at least size 2, with 3 extra ships that are not limited to
        // attacking the player (onlyAttackPlayer false), spawned every 0.1 s.
        if (this.waveType == 2)
        {
            this.shipsFaction = -1;
            this.shipsMinSize = 2;
            this.shipsMaxSize = 2 + (waveNumber / 15);
            if (this.shipsMaxSize > 5)
            {
                this.shipsMaxSize = 5;
            }
            this.shipsToSpawn = (int)((this.shipsToSpawn * 1.5f) + 3f);
            this.totalShips = this.shipsToSpawn;
            this.onlyAttackPlayer = false;
            this.bonusTimer = 10 + (this.shipsToSpawn * 3);
            this.shipsPower = (int)(this.shipsPower * 0.9f);
            this.SpawnShip(false);
            this.spawnDelay = 0.1f;
        }
        // Single large ship of size 4 to 6 with power at least 5. shipsToSpawn is forced to 0
        // after the spawn because the default count may have been above 1. For example, wave 5
        // gives power int(3*1.3)=3, which is raised to 5, and size 4.
        if (this.waveType == 3)
        {
            this.shipsMinSize = 4 + (waveNumber / 25);
            if (this.shipsMinSize > 6)
            {
                this.shipsMinSize = 6;
            }
            this.shipsMaxSize = this.shipsMinSize;
            this.totalShips = 1;
            this.shipsPower = (int)(this.shipsPower * 1.3);
            if (this.shipsPower < 5)
            {
                this.shipsPower = 5;
            }
            this.bonusTimer = 15f;
            this.SpawnShip(true);
            this.shipsToSpawn = 0;
            this.spawnDelay = 30f;
        }
        // Rank-1 wave with about a third of the normal count (at least 1), spawned 40 s apart;
        // DropPrize doubles the reward for this rank.
        if (this.waveType == 4)
        {
            this.shipsMinSize = 2;
            this.shipsMaxSize = 2 + (waveNumber / 20);
            if (this.shipsMaxSize > 5)
            {
                this.shipsMaxSize = 5;
            }
            this.shipsToSpawn = (int)(this.shipsToSpawn * 0.33f);
            if (this.shipsToSpawn < 1)
            {
                this.shipsToSpawn = 1;
            }
            this.totalShips = this.shipsToSpawn;
            this.bonusTimer = 6 + (this.shipsToSpawn * 3);
            this.shipsRank = 1;
            this.SpawnShip(true);
            this.spawnDelay = 40f;
        }
        // Size-1 ships only, three times the count at 30% power, every 0.5 s; this count is not
        // held to the cap of 10. For example, wave 9 gives 3*3=9 ships of power 1.
        if (this.waveType == 5)
        {
            this.shipsFaction = UnityEngine.Random.Range(0, 6);
            this.shipsMinSize = 1;
            this.shipsMaxSize = 1;
            this.shipsToSpawn *= 3;
            this.totalShips = this.shipsToSpawn;
            this.bonusTimer = 6 + (this.shipsToSpawn * 2);
            this.shipsPower = (int)(this.shipsPower * 0.3);
            if (this.shipsPower < 1)
            {
                this.shipsPower = 1;
            }
            this.SpawnShip(true);
            this.spawnDelay = 0.5f;
        }
        // Every tenth wave brings one rank-2 ship. For example, wave 30 gives power
        // int(21*0.9)=18, minimum size 3 and maximum size 4, with a 30 s bonus timer.
        if (this.waveType == 6)
        {
            this.shipsMinSize = 2 + (waveNumber / 30);
            if (this.shipsMinSize > 5)
            {
                this.shipsMinSize = 5;
            }
            this.shipsMaxSize = 2 + (waveNumber / 15);
            if (this.shipsMaxSize > 7)
            {
                this.shipsMaxSize = 7;
            }
            this.bonusTimer = 30f;
            this.shipsPower = (int)(this.shipsPower * 0.9);
            this.shipsRank = 2;
            this.totalShips = 1;
            this.SpawnShip(true);
            this.shipsToSpawn = 0;
            this.spawnDelay = 30f;
        }
        // Overrides the spawnCount that BeginCombatPhase set from the previous wave's delay.
        this.spawnCount = this.spawnDelay;
    }

    /// <summary>
    /// Builds the AI for one enemy with a level of at least 1 and the wave's rank. It resolves a
    /// faction of -1 to a random faction for this ship, picks a model within the size range and
    /// hands it to GameManager. Each call uses up one pending ship.
    /// </summary>
    private void SpawnShip(bool onlyAttackPlayer)
    {
        AICharacter aiChar = new AICharacter();
        aiChar.level = this.shipsPower;
        if (aiChar.level < 1)
        {
            aiChar.level = 1;
        }
        aiChar.rank = this.shipsRank;
        int num = this.shipsFaction;
        if (this.shipsFaction == -1)
        {
            num = UnityEngine.Random.Range(0, 6);
        }
        aiChar.factionIndex = num;
        int maxPower = this.shipsPower;
        // Non-zero factions and the single-ship boss types (3 and 6) pass a power argument 20
        // higher to GetRandomModel.
        if ((num > 0) || (this.waveType == 3) || (this.waveType == 6))
        {
            maxPower += 20;
        }
        ShipModelData randomModel = ShipDB.GetRandomModel(this.shipsMinSize, this.shipsMaxSize, num, maxPower, false, true, true);
        if (aiChar.shipData == null)
        {
            aiChar.shipData = new SpaceShipData();
        }
        aiChar.shipData.shipModelID = randomModel.id;
        this.shipsToSpawn--;
        this.gameManager.SpawnArenaShip(aiChar, onlyAttackPlayer);
    }

    /// <summary>
    /// Order matters: BeginCombatPhase switches phases and clears mercenaries, then GenerateWave
    /// sets the new spawn timing and spawns the first ship.
    /// </summary>
    public void StarWave()
    {
        this.BeginCombatPhase();
        this.puc.MouseLeave();
        this.GenerateWave();
    }

    public void MouseEnter()
    {
        this.puc.MouseEnter();
    }

    public void MouseLeave()
    {
        this.puc.MouseLeave();
    }

    /// <summary>
    /// The start button is offered only during preparation and while the player's z position is
    /// above -40. In combat both branches show live plus queued ships against totalShips.
    /// </summary>
    private void VerifyTopUI()
    {
        if (this.playerTrans != null)
        {
            if (this.playerTrans.position.z > -40f)
            {
                if (this.currPhase == 1)
                {
                    this.btnStartWave.SetActive(true);
                    this.topText.text = this.GetWaveString();
                }
                else
                {
                    this.btnStartWave.SetActive(false);
                    this.topText.text = Lang.Get(0, 290, (this.shipsTransform.childCount + this.shipsToSpawn) + "/" + this.totalShips);
                }
            }
            else
            {
                // When the player moves back past z -40 with the button shown, the button is
                // hidden and MouseLeave is sent so the player UI does not stay in its hover state.
                if (this.btnStartWave.activeSelf)
                {
                    this.btnStartWave.SetActive(false);
                    this.MouseLeave();
                }
                if (this.currPhase == 1)
                {
                    this.topText.text = this.GetWaveString() + "\n" + Lang.Get(6, 0x47, this.arenaData.waveNumber);
                }
                else
                {
                    this.topText.text = Lang.Get(0, 290, (this.shipsTransform.childCount + this.shipsToSpawn) + "/" + this.totalShips);
                }
            }
        }
    }

    /// <summary>
    /// Builds a mercenary near the player's level: the integer Random.Range excludes its upper
    /// bound, so the level is from level-2 to level+1, and never below 1. The maximum size is
    /// 2+level/10 capped at 4, so level 25 gives 4. Behaviour 1 has a 30% chance and rank 1 a 20%
    /// chance.
    /// </summary>
    private AIMercenaryCharacter CreateMercenary()
    {
        AIMercenaryCharacter mercenaryChar = new AIMercenaryCharacter();
        mercenaryChar.level = UnityEngine.Random.Range(PChar.Char.level - 2, PChar.Char.level + 2);
        mercenaryChar.leaveWhenNoBoss = false;
        if (mercenaryChar.level < 1)
        {
            mercenaryChar.level = 1;
        }
        mercenaryChar.name = HideoutType.Mercenary.ToString();
        mercenaryChar.AIType = 2;
        int maxPower = mercenaryChar.level;
        int maxSize = 2 + (mercenaryChar.level / 10);
        if (maxSize > 4)
        {
            maxSize = 4;
        }
        mercenaryChar.SetBehaviour((UnityEngine.Random.Range(1, 11) <= 3) ? 1 : 0, false);
        if (UnityEngine.Random.Range(1, 11) <= 2)
        {
            mercenaryChar.rank = 1;
        }
        ShipModelData randomModel = ShipDB.GetRandomModel(1, maxSize, -1, maxPower, false, mercenaryChar.behavior.role == 0, false);
        if (mercenaryChar.shipData == null)
        {
            mercenaryChar.shipData = new SpaceShipData();
        }
        mercenaryChar.shipData.shipModelID = randomModel.id;
        return mercenaryChar;
    }

    /// <summary>
    /// Empties the stored mercenary list and destroys the mercenaries that have no guard target.
    /// Object.Destroy takes effect at the end of the frame, so childCount and the indices stay
    /// stable while the loop runs.
    /// </summary>
    private void RemoveMercenaries()
    {
        this.arenaData.aiMercs = new List<AIMercenaryCharacter>();
        for (int i = 0; i < this.mercsTrans.childCount; i++)
        {
            if (this.mercsTrans.GetChild(i).GetComponent<AIMercenary>().guardTarget == null)
            {
                Object.Destroy(this.mercsTrans.GetChild(i).gameObject);
            }
        }
    }

    public void RemoveMercenary(AIMercenaryCharacter aiMerc)
    {
        this.arenaData.aiMercs.Remove(aiMerc);
    }

    /// <summary>
    /// Adds three new mercenaries to the stored list after each wave, then spawns every entry in
    /// that list.
    /// </summary>
    private void UpdateMercenaries()
    {
        for (int i = 0; i < 3; i++)
        {
            this.arenaData.aiMercs.Add(this.CreateMercenary());
        }
        this.SpawnMercenaries();
    }

    /// <summary>
    /// Does nothing on a null or empty list. Mercenaries are placed in a column at x 65, 25 units
    /// apart along z: -155, -180, -205 and so on.
    /// </summary>
    private void SpawnMercenaries()
    {
        if ((this.arenaData.aiMercs != null) && (this.arenaData.aiMercs.Count != 0))
        {
            float z = 0f;
            for (int i = 0; i < this.arenaData.aiMercs.Count; i++)
            {
                this.gameManager.SpawnArenaMercenary(new Vector3(65f, 0f, -155f + z), this.arenaData.aiMercs[i], this.mercsTrans, false);
                z -= 25f;
            }
        }
    }

    /// <summary>
    /// Also called by name through Invoke. Clearing autoSaved allows ArenaStationTrigger to
    /// autosave once more in this preparation phase.
    /// </summary>
    private void BeginPreparationPhase()
    {
        this.currPhase = 1;
        this.autoSaved = false;
        this.forceField.SetActive(false);
    }

    private void BeginCombatPhase()
    {
        this.currPhase = 2;
        this.forceField.SetActive(true);
        this.btnStartWave.SetActive(false);
        this.RemoveMercenaries();
        this.spawnCount = this.spawnDelay;
        playerTookDamage = false;
    }

    /// <summary>
    /// The base reward is 50 + 50*wave; wave 4 gives 250. Rank 1 doubles it and rank 2 quadruples
    /// it. The time bonus and the no-damage bonus each add one more base amount, so wave 10 (rank
    /// 2) pays 2200 and up to 6600 with both bonuses. This relies on waveType and shipsRank still
    /// holding the values from the finished wave.
    /// </summary>
    private void DropPrize()
    {
        Vector3 position = new Vector3(0f, 0f, -30f);
        int num = 50 + (this.arenaData.waveNumber * 50);
        if (this.waveType == 2)
        {
            // The item model grows by one every ten waves and is capped at 96; for example, wave
            // 24 gives 96.
            int itemModelID = 94 + (this.arenaData.waveNumber / 10);
            if (itemModelID > 96)
            {
                itemModelID = 96;
            }
            this.gameManager.GetComponent<LootSystem>().InstantiateDrop(2, itemModelID, 1, position, 1, -1f, 40f, -1);
        }
        if (this.shipsRank == 1)
        {
            num *= 2;
            this.gameManager.GetComponent<LootSystem>().InstantiateDrop(3, 0x18, 3, position, 1, -1f, 40f, -1);
        }
        if (this.shipsRank == 2)
        {
            num *= 4;
            this.gameManager.GetComponent<LootSystem>().InstantiateDrop(3, 0x18, 3, position, 1, -1f, 40f, -1);
        }
        string simplePriceString = MarketSystem.GetSimplePriceString((float)num, true);
        SideInfo.AddMsg(ColorSys.silver + Lang.Get(6, 0x48, this.arenaData.waveNumber) + " " + Lang.Get(0, 0x127) + ": </color><b>" + simplePriceString + "</b>");
        if (this.shipsRank == 2)
        {
            SoundSys.PlaySound(0x10, true);
        }
        else
        {
            SoundSys.PlaySound(0x11, true);
        }
        int credits = 0;
        string str2 = "";
        if (this.bonusTimer > 0f)
        {
            credits += num;
            str2 = MarketSystem.GetSimplePriceString((float)num, true);
            SideInfo.AddMsg(ColorSys.silver + Lang.Get(0, 0x125) + ": <b>" + str2 + "</b></color>");
            this.playerSS.hpBarControl.ShowFloatingText(Lang.Get(0, 0x125) + "!", 5, 2f);
        }
        if (!playerTookDamage)
        {
            credits += num;
            str2 = MarketSystem.GetSimplePriceString((float)num, true);
            SideInfo.AddMsg(ColorSys.silver + Lang.Get(0, 0x126) + ": <b>" + str2 + "</b></color>");
            this.playerSS.hpBarControl.ShowFloatingText(Lang.Get(0, 0x126) + "!", 6, 2f);
        }
        this.gameManager.GetComponent<LootSystem>().DropCredits(new Vector3(0f, 0f, -20f), num + credits);
    }

    /// <summary>
    /// Runs through Invoke by name. The prize is paid before waveNumber is incremented, so the
    /// reward and its message use the wave just cleared.
    /// </summary>
    private void EndCombatPhase()
    {
        this.DropPrize();
        this.arenaData.waveNumber++;
        this.UpdateMercenaries();
        this.timeText.text = "";
        base.Invoke("BeginPreparationPhase", 0.5f);
    }

    /// <summary>
    /// Saving is allowed only during preparation; in any other phase it shows a warning.
    /// </summary>
    public void CallSaveGame()
    {
        if (this.currPhase == 1)
        {
            this.menuControl.PrepareSaveGame(false);
        }
        else
        {
            this.ipc.ShowWarning(Lang.Get(6, 0x49), 1, true);
        }
    }

    /// <summary>
    /// The station level is int(wave*0.6) clamped to 5..50, so wave 12 gives 7. The market is
    /// regenerated on even waves not yet handled, or while the stored level is below 5, which is
    /// true for the default 0. lastMarketGeneration stops repeated trigger entries in the same wave
    /// from rerolling it.
    /// </summary>
    public void UpdateStation()
    {
        int currStationLevel = (int)(this.arenaData.waveNumber * 0.6f);
        currStationLevel = Mathf.Clamp(currStationLevel, 5, 50);
        if (((((this.arenaData.waveNumber % 2) == 0) && (this.arenaData.lastMarketGeneration != this.arenaData.waveNumber)) || (this.arenaData.currStationLevel < 5)))
        {
            this.arenaData.currMarket = MarketSystem.GenerateArenaMarket(currStationLevel, GameData.data.weaponList);
            this.dockingControl.station.market = this.arenaData.currMarket;
            this.dockingControl.station.level = currStationLevel;
            this.arenaData.currStationLevel = currStationLevel;
            this.arenaData.lastMarketGeneration = this.arenaData.waveNumber;
            // The crew generator needs the station's genRand, so a new one is created when it is
            // missing.
            if (this.dockingControl.station.genRand == null)
                this.dockingControl.station.genRand = new System.Random();
            this.dockingControl.station.GenerateCrewForHire();
        }
    }

    public string GetDeathFinalScore()
    {
        return Lang.Get(6, 0x4a, this.arenaData.waveNumber);
    }
}
