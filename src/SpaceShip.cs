/*
 * Runs one ship or AI station in the scene: it picks a data source, builds the model, computes
 * stats, ticks energy, shields and heat, and routes incoming damage. Awake chooses between station
 * stats, the player's save data and an AI character's data. ValidateSpaceShipData must run before
 * GetShipModel, because GetShipModel reads shipData, resets stats and calls CalculateShipStats.
 * CalculateShipStats rebuilds every stat from the model, equipment, perks, crew and fleet bonuses.
 * Update ticks energy, shield, absorb, warp and roll timers on a throttled interval, while
 * FixedUpdate handles lean, speed caps, weapon slot heat and trails. Apply_Damage passes each hit
 * through crit, armor, level scaling, aggro, the barrier, absorb, shield and then hull.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpaceShip : Entity
{
    /// <summary>
    /// Only checked for null in ShowShieldFX; the effect actually spawned there is the pooled
    /// object chosen by shieldObjType.
    /// </summary>
    public GameObject shieldHitFX;
    /// <summary>
    /// Instantiated directly by ShowEnergyFX when a ShieldsOnly hit overflows the shield and drains
    /// energy instead of hull.
    /// </summary>
    public GameObject energyHitFX;
    public SpaceShipData shipData;                 //Stores SSD used when player board station, to use ECU and weapon crafting
    [HideInInspector]
    public GameObject spotlightObj;
    /// <summary>
    /// Filled by InstantiateDrones, each drone tied to the ActiveEquipment that made it;
    /// CalculateShipStats destroys and recreates this list and attackDrones whenever active
    /// equipment is rebuilt.
    /// </summary>
    public List<Drone> repairDrones;
    public List<Drone> attackDrones;

    [Header("Ship Stats")]
    public ShipStats stats;
    public bool speedBoosting = false;              // SpeedBoost on or off
    public bool allowStabilizer;
    /// <summary>
    /// Zero when not rolling; Roll stores the side passed in, and its sign sets the spin direction
    /// until the lean passes 360 degrees.
    /// </summary>
    public int rolling = 0;
    /// <summary>
    /// One heat value per weapon slot, resized from the model's slot count in GetShipModel (or from
    /// the station's slots in Awake), so every rebuild starts all slots cold.
    /// </summary>
    public float[] weaponSlotHeat;
    /// <summary>
    /// Filled in CalculateShipStats from the ship class definition; FixedUpdate overheats a slot
    /// once its heat reaches this cap minus one.
    /// </summary>
    public int[] slotHeatCap;
    public float towWarpCooldown = 0;                            // The cooldown for the warp
    public float towWarpTime;                         // The time pattern for the warp effects
    public List<ActiveEquipment> activeEquips;     // Stores ActiveEquipment for this ship
    public List<PassiveBuff> passiveBuffs;         // Stores PassiveBuffs for this ship
    public InfoPanelControl ipc;

    public float tempEnergyExpend;               //Temporarilly stores temporary energy expend that may be given by AE/PB
    public Status status;
    /// <summary>
    /// Additive damage bonus: CalculateShipStats sets it from the main weapon damage effect
    /// (divided by 100), and AI ships add 0.02 per gunner level.
    /// </summary>
    public float dmgBonus;
    public List<TempDmgBonus> tempDmgBonus;
    public int armor;                           //Armor is a percentage to reduce damage
    /// <summary>
    /// Applied once near the end of CalculateShipStats as armor = round(armor * (1 + armorMod)),
    /// e.g. armor 50 with armorMod 0.2 becomes 60.
    /// </summary>
    [Tooltip("Only used once every Ship Calculate Stats")]
    public float armorMod;                      //Armor mod is affected by Ship stats calculation, and will multiply a new value to armor (and reset itself by 0)


    /// <summary>
    /// Created with 0 in Awake; Apply_Damage sends every hit through it before shield absorb and
    /// shield points are touched.
    /// </summary>
    public BufferSystem damageBarrier;
    public Transform weaponSlots;
    public Transform weaponTrans;

    public ShipCrew crew;
    public bool changeActiveEquipment = false;
    public bool changePassiveBuffs = false;
    public CargoSystem cs;
    public List<SkillShipBonus> skillShipBonusList;

    public float savedChargeCount;
    public float savedChargedFireCount;
    public float savedCooldown;

    public List<Weapon> weapons;
    [Tooltip("Only the weapon turrets, without fixed ones")]
    public List<WeaponTurret> weaponTurrets;

    /// <summary>
    /// Its charge count drives two switches: with zero charges TotalArmor adds stats.noFlux_Armor,
    /// and with any charges GetFluxBonus returns the flux multipliers.
    /// </summary>
    public ChargeSystem fluxChargeSys;
    /// <summary>
    /// Snapshot of stats.turnSpeed taken at the end of CalculateShipStats, after all clamps and
    /// bonuses.
    /// </summary>
    public float baseTurnSpeed;
    public bool lootfilter;
    private PlayerUIControl playerUIControl;
    private PlayerControl pc;
    private AudioSource audioS;

    private Transform tf;
    private Transform shipModelGO;
    private Transform thrusters;
    private Vector3 thrusterScale;
    private float thrusterZScale;
    private GameObject minimapIcon;
    private GameObject trailBaseObj;
    private TrailRenderer[] trailObjs;
    private Color shieldFXcolor;
    private GameObject shipDmgGO;
    private AIControl aic;

    //Private var for timing
    private float tempTime;
    /// <summary>
    /// Counts FixedUpdate steps down; heat decay, overheat checks and the tilt reset run when it
    /// reaches zero, then it is set back to 2, so they run every second physics step.
    /// </summary>
    private float fixedTimeCount = 0;
    private float shieldCooldown = 0;                        // The cooldown before the shield start recharging
    private float shieldAbsorb;                     // The current shield absorb value
    private float rollCooldown = 0;                       // Cooldown to use roll again

    /// <summary>
    /// Current roll tilt of the model in degrees; strafing and yaw changes push it, FixedUpdate
    /// decays it toward zero, and Roll drives it to plus or minus 360.
    /// </summary>
    private float leanValue;
    /// <summary>
    /// Replaced in CalculateShipStats by the class definition value and forced to 0 above frigate
    /// class, which turns off strafe leaning.
    /// </summary>
    private float maxLeanValue = 30f;
    /// <summary>
    /// Lean decay rate in degrees per second: 50 up to frigate class and 500 above, so a 30 degree
    /// lean fades in 0.6 s on small ships.
    /// </summary>
    private float leanCorretion = 50f;
    private float lastYRotation;
    /// <summary>
    /// Set in Awake for nebula sectors; CalculateShipStats then divides scanner power by 3 and the
    /// player's loot detection range by 2.
    /// </summary>
    private bool nebula;
    /// <summary>
    /// Rebuilt from the model's Melee children in CalculateShipStats; VerifyMeleeDamage forwards
    /// each impact to every entry.
    /// </summary>
    private List<MeleeWeaponControl> meleeControls;
    /// <summary>
    /// Vertical offset added to shield hit points, with y set to the class FXScale in
    /// CalculateShipStats.
    /// </summary>
    private Vector3 fXUpVector;
    /// <summary>
    /// Picked from the first installed shield generator: a Venghi-faction shield selects the Venghi
    /// hit effect, any other shield the default.
    /// </summary>
    private ObjectType shieldObjType;

    public float warpCooldown = 10;                            // The cooldown for the warp
    /// <summary>
    /// Its level array is the same int[] as shipData.energyLevels (assigned by reference), so
    /// changing energy levels writes straight into the ship data; index 1 is read as shields and
    /// index 2 as engines, and -3 turns them off.
    /// </summary>
    public EnergyManagement energyMmt = new EnergyManagement();
    public int shipClass = 1;                      // The ship class
    /// <summary>
    /// Starts at 0.2 s, so the first energy and shield tick comes a little later than the regular
    /// interval.
    /// </summary>
    private float timeCount = 0.2f;                     // The counting for the update in seconds
    /// <summary>
    /// Interval of the throttled tick in Update; Awake lowers it to 0.01 s for the player ship, so
    /// player stats update about a hundred times a second.
    /// </summary>
    private float updateTime = 0.1f;                    // The counting for the update in seconds
    private float slowUpdateTime = 1f;                  // Time between updates like dmg fx
    /// <summary>
    /// Counts down to Per5SecondEffects, which handles HP regeneration, HP drain and the HP-based
    /// shield recharge.
    /// </summary>
    private float fiveSecCount = 5f;
    private int shipControlType = 1;                //0 = Player, 1 = AI, 2 = Static
    /// <summary>
    /// -1 means no shield colour has been chosen; values of 0 or more index ColorSys.colShieldFX.
    /// </summary>
    private int shieldMatType = -1;

    /// <summary>
    /// The size class that Entity sees is simply shipClass, which CalculateShipStats takes from the
    /// model for every ship except stations.
    /// </summary>
    public override int sizeClass => shipClass;

    public bool IsCloaked => status.Get(ShipStatusName.Cloaked);

    /// <summary>
    /// Outgoing damage multiplier: with dmgBonus 0.1 and a 0.05 temporary bonus for this type, it
    /// returns 1.15.
    /// </summary>
    public float DamageMod(int type)
    {
        return 1f + dmgBonus + TempDmgBonus.GetTempDmgBonus(type, tempDmgBonus);

    }


    /// <summary>
    /// Two-part armor curve: up to 400 armor each 100 points multiplies damage by 0.8, and above
    /// that a shifted 0.9 curve meets the first near 400 (400 gives 0.41, 401 gives about 0.41).
    /// Armor penetration scales the exponent, so 200 armor with 0.5 penetration acts like 100 and
    /// yields 0.8; negative armor gives a value above 1.
    /// </summary>
    public float DamageTakenMod(int additionalArmor, float armorPen)
    {
        int a = TotalArmor + additionalArmor;
        if (a <= 400)
        {
            return Mathf.Pow(0.8f, a * (1 - armorPen) / 100);
        }
        else
        {
            return Mathf.Pow(0.9f, (a + 447) * (1 - armorPen) / 100);
        }
    }

    /// <summary>
    /// Share of damage blocked: 100 total armor gives 1 - 0.8 = 0.2.
    /// </summary>
    public float DamageResist(int additionalArmor)
    {
        return 1f - DamageTakenMod(additionalArmor, 0);
    }

    public string DamageResistString(int additionalArmor)
    {
        // Formatted as a percentage with at most one decimal, e.g. 0.2 becomes "20" and 0.4096
        // becomes "41".
        return (DamageResist(additionalArmor) * 100f).ToString("0.#");
    }

    /// <summary>
    /// Flux charges and armor are linked: with no flux charges the ship gains stats.noFlux_Armor on
    /// top of its regular armor.
    /// </summary>
    public int TotalArmor => armor + (fluxChargeSys.charges == 0 ? stats.noFlux_Armor : 0);
    

    /// <summary>
    /// Chooses one of three setups: AI station (has AIStationControl), player ship (has
    /// PlayerControl), or AI ship; the flux system, damage barrier and saved equipment state are
    /// set up afterwards for ships and stations alike.
    /// </summary>
    private void Awake()
    {
        tf = transform;
        weaponTrans = tf.Find("Weapons");
        weaponSlots = tf.Find("WeaponSlots");
        cs = GetComponent<CargoSystem>();
        audioS = GetComponent<AudioSource>();
        if (GameData.data != null && GameData.data.GetCurrentSector() != null && GameData.data.GetCurrentSector().type == SectorType.Nebula)
        {
            nebula = true;
        }
        // Without game data the method stops here, before status, stats and the ship model exist,
        // so only the transform and component lookups above are done.
        if (GameData.data == null)
            return;

        shipModelGO = transform.Find("ShipModel");
        pc = transform.GetComponent<PlayerControl>();

        status = new Status(this);
        stats = new ShipStats(this);

        tempDmgBonus = new List<TempDmgBonus>();
        meleeControls = new List<MeleeWeaponControl>();

        trailBaseObj = ObjManager.GetObj("TrailFX");

        AIStationControl aisc = transform.GetComponent<AIStationControl>();
        aic = GetComponent<AIControl>();
        // Stations get their stats from StationSystem instead of a ship model, and their heat
        // arrays are sized from the WeaponSlots children already in the scene.
        if (aisc != null)
        {
            Station station = transform.Find("DockingControl").GetComponent<DockingControl>().station;
            weaponSlotHeat = new float[weaponSlots.childCount];
            slotHeatCap = new int[weaponSlots.childCount];

            stats = StationSystem.GetStationStats(station, this);
            baseHP = stats.baseHP;
            currHP = baseHP;
            aisc.InstallWeapons();
            loots = LootSystem.GenerateStationLoot(station);
            UpdateWeaponTurretStats();
            CacheWeaponObjects();
            shieldMatType = 0;
            shieldObjType = ObjectType.ShieldHitFX;
            ffSys = new FriendlyFireSystem(null, null, aisc);

        }
        else
        {
            if (pc != null)
            {
                // The player ship caches the info panel and player UI; Update refreshes the UI on
                // every throttled tick through playerUIControl.
                ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();
                playerUIControl = GameObject.FindGameObjectWithTag("PlayerUI").GetComponent<PlayerUIControl>();
                updateTime = 0.01f;

                ValidateSpaceShipData(1);
                // With no player ship data the method returns early, so the flux system, the
                // barrier and the saved equipment state are never created.
                if (shipData == null)
                    return;


                GetShipModel();

                cs.credits = GameData.data.credits;
                LoadAllWeapons(true);
                warpCooldown = stats.warpCooldownTime;
                UpdateWeaponTurretStats();

            }
            else
            {
                ValidateSpaceShipData(2);
                GetShipModel();
                LoadAllWeapons(false);
                // Player fleet members get their turret stats updated 0.01 s later and also cache
                // the info panel, which VerifyShipCargoAndEquipment uses to show warnings.
                if (aic.Char is PlayerFleetMember)
                {
                    Invoke("UpdateWeaponTurretStats", 0.01f);
                    ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();
                }
                else
                {
                    UpdateWeaponTurretStats();
                }
            }

            // One of aic and pc is normally null here, as each ship carries either player or AI
            // control.
            ffSys = new FriendlyFireSystem(aic, pc);
        }

        // Only stations set shieldMatType before this point; for ships, CalculateShipStats (run
        // inside GetShipModel) has already picked it from the installed shield.
        if (shieldMatType >= 0)
            shieldFXcolor = ColorSys.colShieldFX[shieldMatType];


        // Flux charge count comes from the ship data, or 0 for stations, which have no shipData.
        fluxChargeSys = new ChargeSystem(this, shipData != null ? shipData.powerChargeCount : 0, ChargeType.Flux);
        damageBarrier = new BufferSystem(this, 0);

        // Delayed 0.11 s so the active equipment list built during this Awake and the 0.01 s
        // deferred calls exist before saved states are restored.
        InvokeGetAESaveStates(0.11f);

    }


    /// <summary>
    /// Sets shipControlType (0 player, 1 AI ship, 2 static), creates the HP bar and minimap icon,
    /// and reloads every weapon under weaponTrans.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (transform.CompareTag("Player"))
        {
            // Returning here leaves shipControlType at its default and skips the minimap icon and
            // weapon reload for the player.
            if (GameData.data.GetCurrentSector() == null)
                return;

            if (playerUIControl != null)
                playerUIControl.UpdateUI();

            CreateHPBar();
            HPBar.transform.GetChild(0).Find("TextName").gameObject.SetActive(false);

            // Player: the bar's name text is hidden right after creation, and the thruster volume
            // is set.
            shipControlType = 0;

            AdjustSounds();
            // Delayed 0.1 s so that weapons and equipment installed during Awake are in place
            // before cargo and mounts are checked against the new ship's space.
            Invoke("VerifyShipCargoAndEquipment", 0.1f);

        }
        else
        {
            if (aic != null)
            {
                shipControlType = 1;
                if (HPBar == null)
                    CreateHPBar();

            }
            else
            {
                // Static means no AIControl; VerifyAggro and Die treat this type as a station.
                shipControlType = 2;
                if (HPBar == null)
                    CreateHPBar();

            }

            // Pitch black sectors switch spotlights on for every non-player ship;
            // TurnSpotlightsOnOff does nothing when no spotlight energy cost is set.
            if (GameData.data.GetCurrentSector() != null && GameData.data.GetCurrentSector().type == SectorType.PitchBlack)
            {
                TurnSpotlightsOnOff(1);
            }

            if (aic != null && aic.Char is PlayerFleetMember)
            {
                Invoke("VerifyShipCargoAndEquipment", 0.1f);
            }
        }

        if (minimapIcon == null)
            CreateMinimapIcon();

        // Every child of weaponTrans must carry a Weapon component, or this loop fails.
        for (int i = 0; i < weaponTrans.childCount; i++)
        {
            weaponTrans.GetChild(i).GetComponent<Weapon>().Load(false);
        }

        CallUpdateBar();
    }

    /// <summary>
    /// Only the player ship and mercenary AI characters restore saved active equipment states.
    /// </summary>
    public void InvokeGetAESaveStates(float time)
    {
        if(pc || (aic && aic.Char is AIMercenaryCharacter))
            Invoke("GetActiveEquipmentSavedStates", time);
    }


    /// <summary>
    /// For each inactive equipment with saveState whose activeEquipmentIndex is marked in shipData,
    /// calls ActivateDeactivate(false), so the saved on/off state carries over after a reload or
    /// rebuild.
    /// </summary>
    private void GetActiveEquipmentSavedStates()
    {
        if (activeEquips != null)
        {
            for (int i = 0; i < activeEquips.Count; i++)
            {
                Equipment equip = activeEquips[i].equipment;
                if (activeEquips[i].active == false && activeEquips[i].saveState && shipData.GetAEState(equip.activeEquipmentIndex))
                {
                    activeEquips[i].ActivateDeactivate(false);
                }
            }
        }
    }


    /// <summary>
    /// Stores remaining cooldowns in shipData for buff-based active equipment and for passive
    /// buffs; a saveCooldownID below zero means that item's cooldown is not saved.
    /// </summary>
    public void SaveActiveEquipmentCooldowns()
    {
        if (activeEquips != null)
        {
            for (int i = 0; i < activeEquips.Count; i++)
            {
                if (activeEquips[i] is AE_BuffBased && activeEquips[i].saveCooldownID >= 0)
                {
                    float val = (activeEquips[i] as AE_BuffBased).cooldownRemaining;
                    shipData.SaveAECooldown(activeEquips[i].saveCooldownID, val);
                }
            }
        }

        if (passiveBuffs != null)
        {
            for (int i = 0; i < passiveBuffs.Count; i++)
            {
                if (passiveBuffs[i].saveCooldownID >= 0)
                {
                    float val = passiveBuffs[i].cooldownRemaining;
                    shipData.SaveAECooldown(passiveBuffs[i].saveCooldownID, val);
                }
            }
        }
    }


    /// <summary>
    /// Invoked 0.01 s after CalculateShipStats adds passive buffs; a buff object is created only
    /// where none exists yet, so repeated calls don't make duplicates.
    /// </summary>
    public void InitializePassiveBuffs()
    {
        if (passiveBuffs != null)
        {
            for (int i = 0; i < passiveBuffs.Count; i++)
            {
                if (passiveBuffs[i].GetCurrBuffGO == null)
                    passiveBuffs[i].InstantiateBuffGO(transform);
            }
        }
    }


    /// <summary>
    /// Returns the first buff with that id, or null when none matches.
    /// </summary>
    public PassiveBuff GetPassiveBuff(int id)
    {
        return passiveBuffs.Find(pb => pb.id == id);
    }

    /// <summary>
    /// Reuses the existing friendly fire system when there is one and just re-points it at the
    /// current AI or player control.
    /// </summary>
    public void RefreshFriendlyFireSystem()
    {
        if (ffSys == null)
        {
            ffSys = new FriendlyFireSystem(aic, pc);
        }
        else
        {
            ffSys.Setup(aic, pc);
        }
    }


    /// <summary>
    /// Builds rich text for the info panel: base HP with its resist percentage, then shield and
    /// recharge, or a dash when the ship has no base shield.
    /// </summary>
    public string GetShipBaseStats()
    {
        string rt = "";

        rt += ColorSys.mediumGray + Lang.Get(0, 399) + ": </color><b>" + baseHP.ToString("0") + "</b>";
        rt += ColorSys.gray + " (" + Lang.Get(5, 237, DamageResistString(0)) + ")";

        if (stats.baseShield > 0)
        {
            rt += ColorSys.mediumGray + "\n" + Lang.Get(5, 13) + ": </color><b>" + ColorSys.infoText3 + stats.baseShield.ToString("0.#") + "</color></b>"
                   + " (" + ColorSys.infoText3 + "<b>+" + stats.shieldRecharge.ToString("0.#") + "</b> " + Lang.Get(5, 147) + "</color>)";

            // The absorb figure is the current absorb pool, not the maximum, so it only appears
            // while some absorb remains.
            if (shieldAbsorb > 0)
                rt += " (" + ColorSys.infoText3 + Lang.Get(5, 14) + " <b>" + shieldAbsorb.ToString("0.#") + "</b> " + Lang.Get(5, 158) + "</color>)";
        }
        else
            rt += ColorSys.mediumGray + "\n" + Lang.Get(5, 13) + ": </color> -";

        return rt;


    }

    /// <summary>
    /// Mode 1 loads the player's save data; any other mode uses the AI character's data, creating
    /// and storing a blank SpaceShipData on the character when it has none, so later calls find the
    /// same object.
    /// </summary>
    public void ValidateSpaceShipData(int mode)
    {
        if (mode == 1)    //Player
        {
            shipData = GameData.data.spaceShipData;
            if (shipData.energyLevels == null)
                shipData.energyLevels = new int[3];

            // energyMmt.level and shipData.energyLevels now refer to the same array.
            energyMmt.level = shipData.energyLevels;
            cs.cargo = shipData.cargo;
            shipData.VerifyWeaponSlots();
        }
        else
        {
            // Only existing AI data is checked for weapon slots and copied into cargo; a freshly
            // created SpaceShipData skips both.
            if (aic.Char.shipData != null)
            {
                shipData = aic.Char.shipData;
                cs.cargo = shipData.cargo;
                shipData.VerifyWeaponSlots();
            }
            else
            {
                shipData = new SpaceShipData();
                aic.Char.shipData = shipData;
            }

            if (shipData.energyLevels == null)
                shipData.energyLevels = new int[3];

            energyMmt.level = shipData.energyLevels;

            // ConfigureAI runs on every validation, including the rebuilds started by
            // UpdateShipForAI.
            aic.ConfigureAI();
            cs.credits = aic.Char.credits;
        }
    }


    /// <summary>
    /// Fully rebuilds the ship from shipData: stats reset, old colliders and model removed, new
    /// model instantiated, its collider copied onto the root, then CalculateShipStats recomputes
    /// everything.
    /// </summary>
    public void GetShipModel()
    {
        // A docked player ship gets its new collider disabled, based on the StationDocking UI's
        // playerDocked flag.
        bool enableCollider = true;
        if (pc)
            enableCollider = !(GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("StationDocking").GetComponent<DockingUI>().playerDocked);

        // Must run before CalculateShipStats, which adds equipment effects into stats rather than
        // assigning them.
        ResetBaseStatsValues();

        //Destroys all colliders
        foreach (Collider col in GetComponents<Collider>())
        {
            // Destroy takes effect at the end of the frame, and the collider copied from the new
            // model is added to this same object afterwards.
            Destroy(col);
        }

        int id = shipData.shipModelID;
        
        if (id <= 0)       //If this is a save from 0.3.0 form
            id = 1;

        //Clean ShipModel Object List
        for (int i = 0; i < shipModelGO.childCount; i++)
        {
            Destroy(shipModelGO.GetChild(i).gameObject);
        }

        //Clean visual damage
        if (shipDmgGO)
        {
            shipDmgGO.GetComponent<EffectBuff>().DestroyGOs();
            Destroy(shipDmgGO);
        }

        // The prefab name pads the id to two digits, e.g. id 3 loads "Ship Models/ShipModel03".
        GameObject newModel = Instantiate(ObjManager.GetShip("Ship Models/ShipModel" + id.ToString("D2")), shipModelGO) as GameObject;
        newModel.name = "ShipModel" + id.ToString("D2");
        newModel.transform.localScale = new Vector3(1f, 1f, 1f);
        newModel.transform.localEulerAngles = new Vector3(0f, 0f, 0f);

        //Thrusters
        thrusters = newModel.transform.Find("Thrusters");
        // The first thruster's scale becomes the template for ShowThrusterFX, which only changes
        // its z; models without thrusters use Vector3.one.
        thrusterScale = thrusters.childCount>0 ? thrusters.GetChild(0).localScale : Vector3.one;
        thrusterZScale = thrusterScale.z;

        // Resizing the heat arrays also resets every slot's heat to zero on each model change.
        int slots = newModel.transform.Find("WeaponSlots").childCount;
        weaponSlotHeat = new float[slots];
        slotHeatCap = new int[slots];

        // weaponTrans goes to FrontPos when the model has one, otherwise to the first weapon slot;
        // both are read before CalculateShipStats moves the slots out of the model.
        Transform tWeapon = newModel.transform.Find("FrontPos");
        if (tWeapon)
        {
            weaponTrans.localPosition = tWeapon.localPosition;
        }
        else
        {
            weaponTrans.localPosition = newModel.transform.Find("WeaponSlots").GetChild(0).localPosition;
        }


        // The model's collider is copied onto the root object and the model's own copy destroyed;
        // only mesh, capsule and box colliders are copied.
        Collider c = newModel.GetComponent<Collider>();

        if (c.GetType() == typeof(MeshCollider))
        {
            MeshCollider mc = gameObject.AddComponent<MeshCollider>();
            MeshCollider auxC = newModel.GetComponent<MeshCollider>();
            mc.convex = auxC.convex;
            mc.sharedMesh = auxC.sharedMesh;
            mc.enabled = enableCollider;
            Destroy(auxC);
        }

        if (c.GetType() == typeof(CapsuleCollider))
        {
            CapsuleCollider cc = gameObject.AddComponent<CapsuleCollider>();
            CapsuleCollider auxC = newModel.GetComponent<CapsuleCollider>();
            cc.center = auxC.center;
            cc.radius = auxC.radius;
            cc.height = auxC.height;
            cc.direction = auxC.direction;
            cc.enabled = enableCollider;
            Destroy(auxC);
        }

        if (c.GetType() == typeof(BoxCollider))
        {
            BoxCollider bc = gameObject.AddComponent<BoxCollider>();
            BoxCollider auxC = newModel.GetComponent<BoxCollider>();
            bc.center = auxC.center;
            bc.size = auxC.size;
            bc.enabled = enableCollider;
            Destroy(auxC);
        }

        // Also moves the model's WeaponSlots children under the ship's weaponSlots, which is why
        // the slot count and positions above are read first.
        CalculateShipStats(newModel.GetComponent<ShipModel>());

        CarrierControl carrier = transform.GetComponent<CarrierControl>();
        if(carrier && newModel.transform.Find("Hangar"))
        {
            carrier.hangar = newModel.transform.Find("Hangar");
        }

        // Rotation is zeroed while reading the collider bounds, because bounds are world
        // axis-aligned and a turned ship would report a wider x size.
        Vector3 lastEuler = transform.eulerAngles;
        transform.eulerAngles = new Vector3(0f, 0f, 0f);
        stats.modelWidth = c.bounds.size.x;
        transform.eulerAngles = lastEuler;
    }


    //Valid for stations only
    private void GetStationModelCollider()
    {
        //Destroy the original one
        Collider oc = transform.GetComponent<Collider>();
        if (oc != null)
            Destroy(oc);

        Collider c = tf.GetChild(2).GetChild(0).GetComponent<Collider>();

        //What type of collider? Add the same to the entity collider and disable
        if (c.GetType() == typeof(MeshCollider))
        {
            MeshCollider mc = gameObject.AddComponent<MeshCollider>();
            MeshCollider auxC = transform.GetChild(2).GetChild(0).GetComponent<MeshCollider>();
            mc.convex = auxC.convex;
            mc.sharedMesh = auxC.sharedMesh;

            Destroy(auxC);
        }
        if (c.GetType() == typeof(CapsuleCollider))
        {
            CapsuleCollider cc = gameObject.AddComponent<CapsuleCollider>();
            CapsuleCollider auxC = transform.GetChild(2).GetChild(0).GetComponent<CapsuleCollider>();
            cc.center = auxC.center;
            cc.radius = auxC.radius;
            cc.height = auxC.height;
            cc.direction = auxC.direction;

            Destroy(auxC);
        }
    }


    /// <summary>
    /// Returns the slot with the least used space that still fits spaceNeeded, has room under its
    /// turret's weapon limit, and passes the point-defense filter: -1 non-PD only, 0 any slot, 1 PD
    /// only. For used space 2, 1, 1 on fitting slots it returns index 1, since a later tie doesn't
    /// replace it.
    /// </summary>
    public sbyte GetLeastUsedWeaponSlot(float spaceNeeded, ShipModelData rawModelData, int pdTurretMode = 0)
    {
        Transform weaponSlotsGO = weaponSlots;
        if (rawModelData != null && rawModelData.weaponSlotsGO != null)
            weaponSlotsGO = rawModelData.weaponSlotsGO;

        sbyte slot = -1;
        // Starting at 100 means a slot already using 100 or more space is never chosen.
        float slotSpaceUsed = 100f;
        for (sbyte i = 0; i < weaponSlotsGO.childCount; i++)
        {
            float spaceUsed = shipData.GetSpaceUsedOnWeaponSlot(i);
            float maxSpace = rawModelData != null ? rawModelData.GetWeaponSlotSpace(i) : stats.modelData.GetWeaponSlotSpace(i);

            // A max space of 0 is treated as unlimited.
            if (maxSpace != 0 && maxSpace < spaceUsed + spaceNeeded)
                continue;

            WeaponTurret wt = weaponSlotsGO.GetChild(i).GetComponent<WeaponTurret>();

            bool isPDMount = wt && wt.IsPDTurret;

            if (wt != null)
            {
                if(wt.maxInstalledWeapons > 0)
                {
                    int equipmentOnMount = shipData.GetQntInstalledWeaponsOnSlot(i);
                    if (equipmentOnMount >= wt.maxInstalledWeapons)
                        continue;
                }
            }

            // Slots that fail the point-defense filter are skipped but can still count toward
            // nothing; only passing slots compete on space used.
            if((pdTurretMode == -1 && !isPDMount) || pdTurretMode == 0 || (pdTurretMode == 1 && isPDMount))
            {
                if (spaceUsed < slotSpaceUsed)
                {
                    slot = i;
                    slotSpaceUsed = spaceUsed;
                }
            }
        }
        // When no slot qualifies it returns 0, the same value as the first slot.
        if (slot == -1)
        {
            return 0;
        }

        return slot;
    }


    /// <summary>
    /// Relies on weaponTurrets having been filled by CacheWeaponObjects.
    /// </summary>
    public void UpdateWeaponTurretStats()
    {
        for(int i = 0; i < weaponTurrets.Count; i++)
        {
            weaponTurrets[i].UpdateWeaponStatsModifier();
        }
    }


    /// <summary>
    /// The player path installs through PlayerControl, the AI path looks up AIControl again rather
    /// than using the cached field.
    /// </summary>
    public void LoadAllWeapons(bool playerControlled = true)
    {
        if (playerControlled == true)
        {
            pc.InstallWeapons();
        }
        else
        {
            AIControl aic = transform.GetComponent<AIControl>();
            aic.InstallWeapons();
        }
    }


    /// <summary>
    /// Rebuilds both lists from the current children; weapon slots without a WeaponTurret component
    /// are left out of weaponTurrets.
    /// </summary>
    public void CacheWeaponObjects()
    {
        //Clear lists
        weapons = new List<Weapon>();

        for (int i = 0; i < weaponTrans.childCount; i++)
        {
            weapons.Add(weaponTrans.GetChild(i).GetComponent<Weapon>());
        }

        weaponTurrets = new List<WeaponTurret>();
        for (int i = 0; i < weaponSlots.childCount; i++)
        {
            WeaponTurret wt = weaponSlots.GetChild(i).GetComponent<WeaponTurret>();

            if (wt != null)
            {
                weaponTurrets.Add(wt);
            }
        }
    }


    private void VerifyAggro(Transform dmgDealer, float dmg)
    {
        // The AI retargets and alerts others only when aggro.Add reports true and the dealer is
        // not already its target.
        if(aic && aic.aggro.Add(dmgDealer, dmg) && aic.target != dmgDealer)
        {
            aic.SetNewTarget(dmgDealer);
            aic.BroadcastSignal("UnderAttack", dmgDealer);
        }


        // Stations keep their own aggro on AIStationControl and follow the same retarget rule.
        if (shipControlType == 2) //Station
        {
            AIStationControl aisc = GetComponent<AIStationControl>();

            if (aisc.aggro.Add(dmgDealer, dmg) && aisc.target != dmgDealer)
            {
                aisc.SetTarget(dmgDealer);
                aisc.BroadcastSignal("UnderAttack", dmgDealer);
            }
        }
    }


    

    /// <summary>
    /// Damage pipeline, in order: crit, mass modifier, armor (or repair cost), level scaling and
    /// aggro, barrier, shield absorb, shield points, then hull. Example: 100 damage crits at 1.5
    /// for 150, 100 armor makes it 120, 30 absorb leaves 90, and a 50 point shield sends 40 to
    /// hull.
    /// </summary>
    public override void Apply_Damage(float dmg, TDamage tDmg, DamageType dmgType, Vector3 point, Transform dmgDealer, WeaponImpact impact)
    {
        if (HPBar == null)
            CreateHPBar();

        dmgTextSize = 16;
        // Random.Range with ints excludes the upper bound, so the roll is 1 to 100 and a
        // critChance of 20 crits 20% of the time.
        if (tDmg.critChance > 0 && UnityEngine.Random.Range(1, 101) <= tDmg.critChance)
        {
            dmg *= tDmg.critDmgBonus;
            dmgTextSize = 26;
        }

        //Anti-Px Armor
        if(tDmg.massKiller || (stats.massSupremacy && !tDmg.pointDefense))
        {
            // Applies when the hit is a mass killer, or when this ship has mass supremacy and the
            // hit is not point defense; mass killers pass the larger factor.
            dmg *= MassDamageMod(tDmg.massKiller ? 0.055f : 0.03f);
        }

        // Repairs skip armor and are divided by repairCost, so a repair cost of 2 halves the
        // healing.
        if (dmgType != DamageType.Repair)
            dmg *= DamageTakenMod(0, tDmg.armorPen); 
        else
            dmg /= stats.repairCost;



        //Verify Aggro first
        if (dmgDealer != null && dmgType != DamageType.Repair && !transform.CompareTag("Player"))
        {

            // Player hits on AI at least level 10 that outlevels the player lose 1% per level,
            // capped at 80%: an AI at 30 against a player at 20 takes 90% damage.
            if (dmgDealer.CompareTag("Player") && aic)
            {
                var levelDiff = 0f;
                if (aic.Char.level >= 10 && aic.Char.level > PChar.Char.level)
                {
                    levelDiff = (aic.Char.level - PChar.Char.level) * 0.01f;
                    if (levelDiff > 0.8f)
                        levelDiff = 0.8f;
                }
                dmg *= 1f - levelDiff;
            }

            // Aggro uses the damage after armor and level scaling but before the barrier and
            // shields.
            VerifyAggro(dmgDealer, dmg);
        }


        //Absorb damage and get actual dmg applied to ship

        dmg = damageBarrier.Apply(dmg);

        // The barrier has already reduced the damage. The hit then goes straight to hull through
        // the base class for repairs, shield-ignoring hits, or ships with no shield left;
        // ShieldsOnly hits never take this path.
        if (((dmgType == DamageType.IgnoreShields || stats.currShield <= 0) && dmgType != DamageType.ShieldsOnly) || dmgType == DamageType.Repair)
        {
            base.Apply_Damage(dmg, TDamage.baseNone, dmgType, point, dmgDealer, impact);
            if (playerUIControl && dmgType != DamageType.Repair)    //Shake camera
                pc.ScreenShake(dmg);

            return;
        }

        if (stats.currShield > 0)
        {
            // The shield hit effect is spawned first; the base FX is added for direct energy and
            // particle modes, or when ShowShieldFX reports a sound turn.
            if (ShowShieldFX(point, impact.mode) || impact.mode <= (int)EnergyDamageType.DirectEnergy || impact.mode == (int)EnergyDamageType.Particle)
                ShowFX(point, impact.mode, false);


            // The absorb pool soaks damage before shield points: 30 absorb against a 20 hit leaves
            // 10 absorb and no damage, which then ends the method at the check below.
            if (shieldAbsorb > 0)
            {
                if (dmg >= shieldAbsorb)
                {
                    dmg -= shieldAbsorb;
                    shieldAbsorb = 0;
                }
                else
                {
                    shieldAbsorb -= dmg;
                    dmg = 0;
                }
            }

        }

        // Fully absorbed hits stop here, with no floating text, no bar update and no player damage
        // credit.
        if (dmg <= 0)
            return;

        // Damage counts toward dmgByPlayer when dealt by the player or by a mercenary guarding the
        // player; Die uses that total for rewards.
        if (dmgDealer != null)
        {
            if (dmgType != DamageType.Repair)
            {
                if (dmgDealer.GetComponent<AIMercenary>() != null)
                {
                    AIMercenary tAI = dmgDealer.GetComponent<AIMercenary>();
                    if (tAI.guardTarget != null)
                    {
                        if (tAI.guardTarget.CompareTag("Player"))
                        {
                            dmgByPlayer += dmg;
                        }

                    }
                }
                else if (dmgDealer.CompareTag("Player"))
                {
                    dmgByPlayer += dmg;
                }
            }


        }

        if (playerUIControl && dmgType != DamageType.Repair)    //Shake camera
            pc.ScreenShake(dmg);

        // Floating text uses one decimal for small hits and whole numbers from 5 upward.
        string decPoints = "#.#";
        float dmgToHp = 0;

        // If the shield covers the whole hit, only shield points drop; otherwise the rest goes
        // past it, the shield is emptied and its regen waits 5 seconds.
        if (dmg <= stats.currShield)    //shield absorbs hit
        {
            stats.currShield -= dmg;
            if (dmg >= 5)
                decPoints = "0";

            if (hpBarControl != null)
            {
                if (impact.textMode == 2)
                {
                    hpBarControl.ShowPersistFloatingText(dmg, 2, dmgDealer, dmgTextSize);
                }
                else
                {
                    hpBarControl.ShowFloatingText("<size=" + dmgTextSize + ">" + dmg.ToString(decPoints) + "</size>", 2);
                }
            }
        }
        else    //No more shields
        {
            if (stats.currShield > 0 && hpBarControl != null)
            {
                if (impact.textMode == 2)
                {
                    hpBarControl.ShowPersistFloatingText(dmg, 2, dmgDealer, dmgTextSize);
                }
                else
                {
                    // In the breaking case the text shows the shield points that were left, not
                    // the whole hit.
                    hpBarControl.ShowFloatingText("<size=" + dmgTextSize + ">" + stats.currShield.ToString(".#") + "</size>", 2);
                }
            }
            dmgToHp = dmg - stats.currShield;
            stats.currShield = 0;
            shieldCooldown = 5f;
        }

        // Overflow reaches the hull unless the hit is ShieldsOnly.
        if (dmgToHp > 0 && dmgType != DamageType.ShieldsOnly)
        {
            base.Apply_Damage(dmgToHp, TDamage.baseNone, dmgType, point, dmgDealer, impact);
            return;
        }

        // A ShieldsOnly hit drains energy by its overflow instead: a 50 hit on a 20 point shield
        // leaves the shield at 0 and drains 30 energy, while a hit the shield holds drains 0.
        if (dmgType == DamageType.ShieldsOnly)
        {
            decPoints = "#.#";
            if (dmgToHp >= 2)
                decPoints = "0";

            // Energy cannot go below zero from this drain.
            stats.currEnergy -= dmgToHp;
            if (stats.currEnergy < 0)
                stats.currEnergy = 0;

            if (hpBarControl != null)
            {
                if (impact.textMode == 2)
                    hpBarControl.ShowPersistFloatingText(dmgToHp, 8, dmgDealer, dmgTextSize);
                else
                    hpBarControl.ShowFloatingText("<size=" + dmgTextSize + ">" + dmgToHp.ToString(decPoints) + "</size>", 8);
            }

            ShowEnergyFX(point);
        }

        // Bars refresh only after shield-side damage; the hull paths above return through the base
        // class instead.
        CallUpdateBar();

    }


    /// <summary>
    /// Each melee control decides for itself whether this impact counts as its attack.
    /// </summary>
    protected override void VerifyMeleeDamage(Entity target, Vector3 point, float impactForce)
    {
        for(int i = 0; i < meleeControls.Count; i++)
        {
            meleeControls[i].VerifyImpactAttack(target, point, impactForce);
        }
    }


    /// <summary>
    /// Any impact damage dealt by this ship drops its cloak.
    /// </summary>
    public override void AfterDealingImpactDamage()
    {
        RemoveCloak();
    }


    //Ship behaviour
    void Update()
    {
        //Recharge shield
        if (shieldCooldown > 0)
        {
            // The shield regen delay counts down every frame, outside the throttled tick below.
            shieldCooldown -= Time.deltaTime;
        }

        timeCount -= Time.deltaTime;


        // The throttled tick runs at updateTime intervals, with tempTime covering the real elapsed
        // time.
        if (timeCount <= 0)
        {
            // Adds the overshoot back in: with updateTime 0.1 and timeCount at -0.02, the tick
            // accounts for 0.12 s.
            tempTime = updateTime + (timeCount * -1);       //tempTime calculation to be more accurate

            //Speed boost consumes energy
            if (speedBoosting)
            {
                // Boosting needs strictly more energy than this tick's cost; otherwise boost
                // switches off without spending anything.
                if (stats.currEnergy > energyMmt.SpeedBoosterCost(stats) * tempTime)
                {
                    stats.currEnergy -= energyMmt.SpeedBoosterCost(stats) * tempTime;
                }
                else
                {
                    //Turn off speed boost
                    speedBoosting = false;
                }
            }


            // EnergyBalance is per second, so multiplying by tempTime integrates it; the result is
            // then clamped between 0 and baseEnergy.
            stats.currEnergy += EnergyBalance() * tempTime;
            if (stats.currEnergy > stats.baseEnergy)
                stats.currEnergy = stats.baseEnergy;
            if (stats.currEnergy < 0)
                stats.currEnergy = 0;



            //Regen shield
            float currBaseShield = stats.baseShield * energyMmt.valueMod(1);
            // The shield cap scales with the shield energy level, and regen only runs after the
            // post-break delay has ended.
            if (stats.shieldRecharge > 0 && stats.currShield < currBaseShield && shieldCooldown <= 0)
            {
                stats.currShield += stats.shieldRecharge * energyMmt.valueMod(1) * tempTime;
                CallUpdateBar();
            }


            // The clamp runs even when regen didn't, so lowering shield energy trims the current
            // shield to the new cap at once.
            if (stats.currShield > currBaseShield)
                stats.currShield = currBaseShield;

            if (stats.currShield < 0)
                stats.currShield = 0;

            //Regen shield absorb
            if (stats.shieldAbsorb > 0 && shieldAbsorb < stats.shieldAbsorb*energyMmt.valueMod(1))
            {
                // The absorb pool refills at its full cap per second, so an empty pool is full
                // again after about one second.
                shieldAbsorb += stats.shieldAbsorb * energyMmt.valueMod(1) * tempTime;
                if (shieldAbsorb > stats.shieldAbsorb * energyMmt.valueMod(1))
                    shieldAbsorb = stats.shieldAbsorb * energyMmt.valueMod(1);
            }



            //Warp Cooldown
            if (warpCooldown > 0 || towWarpCooldown > 0)
            {
                // Warp and tow-warp cooldowns both tick in this block, and the ready warning needs
                // both at zero or below.
                if (warpCooldown > 0)
                {
                    warpCooldown -= tempTime;
                }

                if (towWarpCooldown > 0)
                {
                    towWarpCooldown -= tempTime;
                }


                // Shown once, on the tick both cooldowns cross zero, since the block is skipped
                // afterwards; only the player with warp equipment sees it.
                if (pc && warpCooldown <= 0 && towWarpCooldown <= 0 && stats.warpDistance>0)
                {
                    string txt = Lang.Get(0, 139) + " " + Lang.Get(0, 141) + "!";
                    ipc.ShowWarning(txt, 5, true);
                }

            }


            //Roll cooldown
            if (rollCooldown > 0)
            {
                rollCooldown -= tempTime;
            }

            //Updates UI
            if (playerUIControl)
            {
                playerUIControl.UpdateUI();
            }
            // Resets to the plain interval; the next overshoot is added back on the following
            // tick.
            timeCount = updateTime;
        }


        //Slow Update
        slowUpdateTime -= Time.deltaTime;
        // Runs every 0.33 s after the first 1 s: pins the ship to y = 0 and updates the damage
        // visuals.
        if (slowUpdateTime <= 0)
        {
            if (tf.position.y != 0)
            {
                Vector3 position = tf.position;
                position.y = 0;
                tf.position = position;
            }



            // Below 40% HP the damage effect intensity is 1 - hp / 0.4: 20% HP gives 0.5 and 0 HP
            // gives 1.
            float hp = currHP/ baseHP;
            if (hp <= 0.4f)
            {
                if (shipDmgGO == null)
                    shipDmgGO = Instantiate(ObjManager.GetObj("Buffs/ShipDamage"), transform) as GameObject;

                shipDmgGO.GetComponent<EffectBuff>().Set(1 - (hp / 0.4f));
            }
            else if (shipDmgGO != null)
            {
                // Above 40% End is called on every slow tick while the effect object exists;
                // shipDmgGO itself is kept.
                shipDmgGO.GetComponent<EffectBuff>().End();
            }

            slowUpdateTime = 0.33f;
        }



        fiveSecCount -= Time.deltaTime;
        // Per5SecondEffects runs every 5 s, counted from the object's creation.
        if (fiveSecCount <= 0)
        {
            Per5SecondEffects();
            fiveSecCount = 5;

        }


        // A roll in progress advances every frame; Roll(0) never starts a new one.
        if (rolling != 0)
        {
            Roll(0);
        }


        // Also pins y to zero every frame, on top of the slow-tick check.
        transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
    } //Update Ends

    /// <summary>
    /// Physics step work: sideways damping, model lean, heat and tilt upkeep every other step,
    /// speed caps, and fading boost trails.
    /// </summary>
    void FixedUpdate()
    {
        // Stabilization keeps forward velocity and scales sideways velocity by 1 - stabilization *
        // 0.25 each step; since stabilization is capped at 2, at least half the sideways speed is
        // kept per step.
        if(stats.stabilization > 0 && allowStabilizer && rolling == 0)
            rb.velocity = ForwardVelocity() + RightVelocity() * (1 - stats.stabilization * 0.25f);

        //Lean behaviour
        if (rolling == 0  && shipModelGO != null)
        {
            //Turning
            if (tf.eulerAngles.y != lastYRotation)
            {
                // Yaw changes under 10 degrees add twice the change to the lean; larger jumps,
                // such as the wrap from 359 to 0, are ignored.
                float diff = (lastYRotation - tf.eulerAngles.y);
                if (diff < 10 && diff > -10)
                {
                    if (diff > 1)
                        diff = 1;
                    leanValue += 2f * (lastYRotation - tf.eulerAngles.y);
                }

                if (leanValue > maxLeanValue)
                    leanValue = maxLeanValue;

                if (leanValue < -maxLeanValue)
                    leanValue = -maxLeanValue;
            }
            // Stored every step so the next step compares against this one.
            lastYRotation = tf.eulerAngles.y;

            // Lean decays toward zero at leanCorretion degrees per second from either side and is
            // written to the model's z angle.
            if (leanValue > 0)
            {
                leanValue -= Time.deltaTime * leanCorretion;
                Vector3 model = shipModelGO.eulerAngles;
                model.z = leanValue;
                shipModelGO.eulerAngles = model;
            }

            if (leanValue < 0)
            {
                leanValue += Time.deltaTime * leanCorretion;
                Vector3 mod = shipModelGO.eulerAngles;
                mod.z = leanValue;
                shipModelGO.eulerAngles = mod;
            }
        }

        // Weapon slots copy the model's rotation, so turrets tilt with the visible ship.
        if (shipModelGO != null)
            weaponSlots.eulerAngles = shipModelGO.eulerAngles;

        //Keep ship on forward angle


        fixedTimeCount--;
        // Every other physics step: overheat check, heat decay and tilt reset.
        if (fixedTimeCount <= 0)
        {
            for (int i = 0; i < weaponSlotHeat.Length; i++)
            {
                // A slot overheats at its cap minus one, e.g. heat 9 with a cap of 10; it keeps
                // being reported each check until decay brings it back under.
                if (weaponSlotHeat[i] >= (slotHeatCap[i] - 1))
                {
                    WeaponSlotOverheat(i);
                }
                if (weaponSlotHeat[i] > 0)
                {
                    // Heat drops by weaponCooling * 0.04 per check, i.e. every second physics
                    // step.
                    weaponSlotHeat[i] -= (stats.weaponCooling * 0.04f);
                }
                if (weaponSlotHeat[i] < 0)
                {
                    weaponSlotHeat[i] = 0;
                }
            }

            // Clears any pitch or roll on the root so only yaw remains; the visible lean lives on
            // the model child.
            tf.eulerAngles = new Vector3(0f, tf.eulerAngles.y, 0f);

            fixedTimeCount = 2;
        }




        // Top speed is scaled by the engine energy factor and flux bonus; if that falls below the
        // base speed, the base speed is kept and boost is disabled, so low engine energy removes
        // boost rather than slowing cruising.
        float maxSpeed = (stats.maxSpeed * energyMmt.valueMod(2)) * GetFluxBonus(0);
        float sBoostFloat = stats.speedBoost * GetFluxBonus(1);

        if (maxSpeed < stats.maxSpeed)
        {
            maxSpeed = stats.maxSpeed;
            sBoostFloat = 0;
        }

        // AI ships with no target cruise at their character's travelSpeed fraction.
        if (aic && aic.target == null)
            maxSpeed *= aic.Char.travelSpeed;

        // Boosting caps speed at maxSpeed * (1 + boost); rolling allows 1.3 times the normal cap.
        if (speedBoosting)
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxSpeed * (1f + sBoostFloat));
        else
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxSpeed * (rolling != 0 ? 1.3f : 1));

        //Turn off mesh trail if not speed boosting
        if (!speedBoosting && trailObjs != null && trailObjs.Length > 0 && trailObjs[0] != null)
        {
            // Trails shorten by 0.01 s per physics step once boost ends and stop emitting at 0.02
            // s or below.
            for (int i = 0; i < trailObjs.Length; i++)
            {
                trailObjs[i].time -= 0.01f;

                if (trailObjs[i].time <= 0.02f)
                {
                    trailObjs[i].emitting = false;
                }
            }
        }
    }

    /// <summary>
    /// Players docked in a station are spared negative current-HP regen; all other effects run as
    /// usual.
    /// </summary>
    private void Per5SecondEffects()
    {
        bool inStation = false;

        if (pc != null && Inventory.instance.inStation)
            inStation = true;
       
        // Flat regen is a share of max HP divided by repair cost: 1000 HP with 0.02 regen and cost
        // 1 heals 20 every 5 s.
        if(currHP < baseHP && stats.hpRegen != 0)
        {
            float regenVal = baseHP * stats.hpRegen / stats.repairCost;
            currHP += regenVal;
            if (currHP > baseHP)
                currHP = baseHP;

            if (hpBarControl != null)
            {
                hpBarControl.ShowFloatingText("<size=" + 16 + ">" + regenVal.ToString("0") + "</size>", 4);
                CallUpdateBar();
            }
        }

        // The current-HP effect scales with remaining HP and is cast to int: 500 HP at -0.01 loses
        // 5, while a value that truncates to 0 does nothing.
        if (stats.hpRegenCurrentBased > 0 || (!inStation && stats.hpRegenCurrentBased < 0))
        {
            float regenVal = (int)(currHP * stats.hpRegenCurrentBased / stats.repairCost);
            if (regenVal != 0)
            {
                currHP += regenVal;
                if (currHP > baseHP)
                    currHP = baseHP;

                // Floating text type 4 marks a heal and type 1 a loss; losses are shown as
                // positive numbers.
                int type = 4;
                if(stats.hpRegenCurrentBased < 0)
                {
                    type = 1;
                    regenVal *= -1f;
                }

                if (hpBarControl != null)
                {
                    hpBarControl.ShowFloatingText("<size=" + 16 + ">" + regenVal.ToString("0") + "</size>", type);
                    CallUpdateBar();
                }
            }
        }

        // This shield recharge is based on current HP, e.g. 800 HP at 0.01 adds 8 shield every 5
        // s, and waits out the same post-break delay as normal regen.
        if (stats.shieldRechargeHPBased != 0 && shieldCooldown <= 0)
        {
            float maxShield = stats.baseShield * energyMmt.valueMod(1);
            if (stats.currShield < maxShield)
            {
                float regenVal = currHP * stats.shieldRechargeHPBased;
                stats.currShield += regenVal;
                if (stats.currShield > maxShield)
                    stats.currShield = maxShield;

                if (hpBarControl != null)
                {
                    hpBarControl.ShowFloatingText("<size=" + 16 + ">" + regenVal.ToString("0") + "</size>", 2);
                    CallUpdateBar();
                }
            }
        }

    }

    /// <summary>
    /// Overheat lasts 3 on every weapon mounted on the slot; the player also gets a blinking heat
    /// slot, a tutorial and a cursor locked for 3 s.
    /// </summary>
    private void WeaponSlotOverheat(int slotIndex)
    {
        for (int i = 0; i < weapons.Count; i++)
        {
            if (weapons[i].weaponSlotIndex == slotIndex)
            {
                weapons[i].Overheat(3);
            }
        }
        if (playerUIControl)
        {
            playerUIControl.BlinkHeatSlot(slotIndex, 3f);
            PChar.ShowTutorial(14);
        }
        if (pc)
        {
            pc.SetCursor(5);
            pc.lockCursorTime = 3f;
        }
    }

    /// <summary>
    /// Part of the velocity along the ship's facing; FixedUpdate keeps it when damping sideways
    /// drift.
    /// </summary>
    public Vector3 ForwardVelocity()
    {
        return tf.forward * Vector3.Dot(rb.velocity, tf.forward);
    }

    /// <summary>
    /// Sideways part of the velocity, the part stabilization reduces.
    /// </summary>
    public Vector3 RightVelocity()
    {
        return tf.right * Vector3.Dot(rb.velocity, tf.right);
    }


    /// <summary>
    /// Positive mode pushes forward, negative pushes back at a fifth of the force; forward thrust
    /// releases brake drag, and a strong reverse (below -0.9) while still moving forward faster
    /// than 1 applies brake drag.
    /// </summary>
    public void Accelerate(float mode)
    {

        if (rb == null)
        {
            return;
        }

        float accel = stats.acceleration * energyMmt.valueMod(2);
        // Engine-scaled acceleration never drops below 1.5, e.g. 1.0 is raised to 1.5.
        if (accel <= 1 + 0.5f)
        {
            accel = (1 + 0.5f);
        }

        if (mode < 0)
        {
            accel = accel / 5f;
        }

        if (speedBoosting)
        {
            rb.AddForce(mode * tf.forward * accel * (1f + stats.speedBoost), ForceMode.Force);
        }
        else
        {
            rb.AddForce(mode * tf.forward * accel, ForceMode.Force);
        }

        //Break until go forward
        if (mode > 0)
            Break(0);

        //Break to turn to oposing direction
        if (mode < -0.9f)
        {

            // Local z velocity above 1 means the ship is still moving forward, so brake drag is
            // applied until it slows.
            if (tf.InverseTransformDirection(rb.velocity).z > 1)
            {
                Break(1);
            }
            else
            {
                Break(0);
            }
        }
    }

    /// <summary>
    /// Mode 1 sets drag to breakDragValue (2 to 4) scaled by engine energy; any other mode sets
    /// drag to 0.
    /// </summary>
    public void Break(int mode)
    {
        if (rb == null)
        {
            return;
        }

        //Drag to break
        if (mode == 1)
        {
            // Drag follows the engine energy level, so weaker engine energy brakes more gently.
            SetDrag(stats.breakDragValue * energyMmt.valueMod(2));
        }
        else //Drag to release
        {
            SetDrag(0);
        }
    }

    public void Strafe(float mode)
    {
        // During a roll, strafe force is tripled and lean isn't touched, since Roll controls the
        // lean then.
        if (rolling != 0)
        {
            rb.AddForce(tf.right * stats.strafeSpeed * 3f * mode * energyMmt.valueMod(2), ForceMode.Force);
            return;
        }

        //Strafe is not possible when engine energy is at its minimum
        if (energyMmt.level[2] > -3)
        {
            // Strafe pushes sideways and leans the model against the push direction, clamped to
            // maxLeanValue; big ships with maxLeanValue 0 don't lean.
            rb.AddForce(tf.right * stats.strafeSpeed * mode * energyMmt.valueMod(2), ForceMode.Force);

            if (maxLeanValue > 0)
            {
                leanValue += Time.deltaTime * 10 * stats.strafeSpeed * energyMmt.valueMod(2) * (-mode);

                //Ship Model Rotation
                if (leanValue > maxLeanValue)
                    leanValue = maxLeanValue;

                if (leanValue < -maxLeanValue)
                    leanValue = -maxLeanValue;
            }

        }
    }

    public void Turn(Quaternion targetRotation)
    {
        // Turn step in degrees is deltaTime * turnSpeed * 5 * crew efficiency, e.g. turnSpeed 3 at
        // full efficiency turns 15 degrees per second.
        float angleStep = Time.deltaTime * stats.turnSpeed  * 5f * crew.efficiency[1];
        // Turning never goes below 2 degrees per second, however low the stats or crew efficiency.
        if (angleStep < Time.deltaTime * 2f)
        {
            angleStep = Time.deltaTime * 2f;
        }
        tf.rotation = Quaternion.RotateTowards(tf.rotation, targetRotation, angleStep);
    }

    /// <summary>
    /// Called with a side to start a roll and with 0 every frame to continue it; starting needs
    /// canRoll, no roll in progress, engines above minimum, more than 8 energy and no cooldown.
    /// </summary>
    public void Roll(int side = 1)
    {
        if (stats.canRoll == false)
            return;
        //A evasion side (left or right) must be identified
        if (side != 0 && rolling == 0 && energyMmt.level[2] > -3)
        {
            //Spend energy
            if (stats.currEnergy > 8 && rollCooldown <= 0)
            {
                // Starting costs 8 energy and sets a 1.5 s cooldown.
                rolling = side;
                stats.currEnergy -= 8;
                rollCooldown = 1.5f;
            }
            else
                return;
        }

        // With side 1 or -1 the spin begins at 850 degrees per second and slows as the lean grows,
        // reaching 130 degrees per second at 360.
        leanValue += rolling * (850f - leanValue * rolling * 2f) * Time.deltaTime;
        Vector3 model = shipModelGO.eulerAngles;
        model.z = leanValue;
        shipModelGO.eulerAngles = model;

        // After a full turn in the rolling direction, rolling and lean reset to zero.
        if ((rolling > 0 && leanValue > 360) || (rolling < 0 && leanValue < -360))
        {
            rolling = 0;
            leanValue = 0;
        }
    }


    /// <summary>
    /// Spawns a pooled shield hit at the point plus fXUpVector, facing the ship. Direct energy and
    /// particle hits always play sound at 0.6 alpha; other hits flip playSoundCont each time, so
    /// sound plays on every second hit, at 0.16 alpha.
    /// </summary>
    private bool ShowShieldFX(Vector3 point, int soundMode)
    {
        if (shieldHitFX != null)
        {
            bool showSound;
            switch (soundMode)
            {
                case (int)EnergyDamageType.DirectEnergy:
                case (int)EnergyDamageType.Particle:
                    showSound = true;
                    break;
                default:
                    showSound = playSoundCont == 1;
                    break;
            }
            // Sound for non-energy hits depends on the value of playSoundCont before it is flipped
            // below.
            Transform newFX = GameManager.instance.SpawnFX(shieldObjType, point + fXUpVector, showSound);
            newFX.LookAt(transform);
            if (soundMode == (int)EnergyDamageType.DirectEnergy || soundMode == (int)EnergyDamageType.Particle)
            {
                shieldFXcolor.a = 0.6f;
            }
            else
            { // Play sound
                playSoundCont *= -1;
                shieldFXcolor.a = 0.16f;
            }

            var main = newFX.GetComponent<ParticleSystem>().main;
            main.startSize = 1.6f + stats.modelData.sizeScale;
            main.startColor = shieldFXcolor;

            // Reports the turn value after any flip; Apply_Damage uses it to decide whether to
            // also spawn the base FX.
            return playSoundCont == 1;

        }

        return false;

    }

    /// <summary>
    /// The spark is parented to the ship, pushed one unit along its local z, and sized 2 plus the
    /// model's size scale.
    /// </summary>
    private void ShowEnergyFX(Vector3 point)
    {
        if (energyHitFX != null)
        {
            GameObject newFX = Instantiate(energyHitFX, point, new Quaternion(0, 0, 0, 0)) as GameObject;
            newFX.transform.SetParent(tf);
            newFX.transform.Translate(0, 0, 1);
            var main = newFX.GetComponent<ParticleSystem>().main;
            main.startSize = 2 + stats.modelData.sizeScale;
        }

    }

    protected override void CreateHPBar()
    {
        base.CreateHPBar();
        // AI ships get their name set and, for rank above 0, a rank badge.
        if (aic)
        {
            int rank = aic.Char.rank;
            if (hpBarControl != null)
            {
                hpBarControl.SetName();
                if (rank > 0)
                {
                    hpBarControl.ShowRank(rank);
                }
            }
        }
    }

    //Refresh the HP and Shield Bars
    public override void CallUpdateBar()
    {
        // Creates the bar on first use, so damage or regen before Start still gets a bar.
        if (hpBarControl == null)
            CreateHPBar();

        if (hpBarControl != null)
        {
            // The bar hides at full HP and a shield within 0.01 of its energy-scaled cap.
            if (currHP >= baseHP && stats.currShield >= (stats.baseShield * energyMmt.valueMod(1)) - 0.01f)
            {
                hpBarControl.TurnOn(false);
            }
            else
            {
                hpBarControl.TurnOn(true);
                // The shield part shows 0 when the shield is empty or shield energy is at -3.
                if (stats.currShield == 0 || energyMmt.level[1] == -3)
                    hpBarControl.UpdateBar(currHP / baseHP, 0);
                else
                    hpBarControl.UpdateBar(currHP / baseHP, stats.currShield / (stats.baseShield * energyMmt.valueMod(1)));
            }

            if (pc == null)
                hpBarControl.SetName();
        }
    }


    //Minimap icon
    private void CreateMinimapIcon()
    {
        //For AIStation
        if (shipControlType == 2)
            return;

        // Only the player's icon starts active; AI icons are created hidden and need
        // ShowHideMinimapIcon to appear.
        bool visible = false;

        string objString = "Icons/MinimapIconShip";
        string imgName = "Minimap Icon AI";
        Color iconColor = Color.yellow;
        Vector3 iconTransform = new Vector3(30f, 30f, 1f);

        // Looks AIControl up here because Start can call this before Awake cached it when no game
        // data was present.
        if (aic == null)
            aic = GetComponent<AIControl>();

        if (aic)
        {
            iconColor = aic.GetRelationColor();

            // AI type 4 gets the boss icon in red at a larger size, and type 5 is red with the
            // normal icon.
            if (aic.Char.AIType == 4)
            {
                objString = "Icons/MinimapIconBoss";
                iconColor = Color.red;
                iconTransform = new Vector3(50f, 50f, 1f);
            }

            if (aic.Char.AIType == 5)
            {
                iconColor = Color.red;
            }
        }

        if (transform.CompareTag("Player"))
        {
            objString = "Icons/MinimapIconPlayer";
            visible = true;
            imgName = "Minimap Icon Player";
            iconColor = Color.white;
            iconTransform = new Vector3(50f, 50f, 1f);
        }



        // Parented to the ship, so its world size is set through AdjustMinimapIcon rather than
        // here.
        minimapIcon = Instantiate(ObjManager.GetObj(objString), transform.position, transform.rotation) as GameObject;
        minimapIcon.transform.SetParent(transform);
        minimapIcon.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_TintColor", iconColor);
        minimapIcon.transform.GetChild(0).localScale = iconTransform;
        minimapIcon.name = imgName;

        AdjustMinimapIcon(1f);
        minimapIcon.SetActive(visible);
    }


    //Size = 1 for ship transform parent
    public void AdjustMinimapIcon(float scale)
    {
        // Creates the icon first when it's missing; stations return from creation, so the null
        // check below ends the call for them.
        if (minimapIcon == null && gameObject!=null)
            CreateMinimapIcon();

        if (minimapIcon == null)
            return;

        // Colour is refreshed from the AI's current relation, since relations can change after
        // creation.
        Color iconColor = Color.yellow;
        if(aic)
        {
            iconColor = aic.GetRelationColor();
        }
        minimapIcon.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_TintColor", iconColor);

        if (hpBarControl != null)
            hpBarControl.SetName();

        // Non-player icons scale with the class icon size from GameDefinitions.
        if (pc == null)
            scale *= GameDefinitions.shipClassDef[shipClass - 1].iconScale;

        //Adjust aspect
        Vector3 s = new Vector3(scale, scale, scale);
        // Dividing by the ship's local scale cancels its size, e.g. a size scale of 2 and
        // requested scale 1 gives 0.5 locally and 1 in the world.
        s.x /= transform.localScale.x;
        s.y /= transform.localScale.y;
        s.z /= transform.localScale.z;

        minimapIcon.transform.localScale = s;
    }


    public void ShowHideMinimapIcon(bool visible)
    {
        if (minimapIcon != null)
            minimapIcon.SetActive(visible);
    }


    //3x Sounds and FX
    public void SetThrusters(int mode)
    {
        // Mode 0 is idle at half flame, mode 1 at 0.9 and mode 2 at full; with engine energy at -3
        // the flame is 0 and the audio is left unchanged.
        if (thrusters != null)
        {
            //Particles
            float sizeMod = 0.5f;


            //Set a new pitch to the audio clip
            if (energyMmt.level[2] == -3)
            {
                sizeMod = 0;
            }
            else
            {
                float pitch = 0.8f + energyMmt.soundMod();
                //Stop
                if (mode == 1)
                {
                    sizeMod = 0.9f;

                    if (energyMmt.level[2] > -3)
                    {
                        // Pitch rises with speed relative to the engine-scaled top speed: at half
                        // speed it is 1.1 plus soundMod.
                        pitch = 0.8f + (0.6f * (rb.velocity.magnitude / (stats.maxSpeed * energyMmt.valueMod(2)))) + energyMmt.soundMod();
                    }
                    else
                    {
                        pitch = 0;
                    }
                }
                //Burst
                else if (mode == 2)
                {
                    sizeMod = 1;

                    if (energyMmt.level[2] > -3)
                    {
                        // The boost range uses the boosted top speed and a wider 1.0 swing.
                        pitch = 0.8f + (1f * (rb.velocity.magnitude / ((stats.maxSpeed * (1 + stats.speedBoost)) * energyMmt.valueMod(2)))) + energyMmt.soundMod();
                    }
                    else
                    {
                        pitch = 0;
                    }
                }

                //Set pitch
                if (pitch > 0 && stats.acceleration > 0)
                {
                    // Sound plays only for a positive pitch on ships with acceleration; otherwise
                    // it is muted.
                    thrusters.GetComponentInChildren<AudioSource>().pitch = pitch;
                    thrusters.GetComponentInChildren<AudioSource>().volume = SoundSys.SFXvolume;
                }
                else
                    thrusters.GetComponentInChildren<AudioSource>().volume = 0;

            }

            ShowThrusterFX(sizeMod);
        }
    }


    /// <summary>
    /// Only the z scale of each thruster changes, from the template read in GetShipModel.
    /// </summary>
    public void ShowThrusterFX(float scale)
    {
        if (thrusters != null)
        {
            for (int a = 0; a < thrusters.childCount; a++)
            {
                thrusterScale.z = thrusterZScale * scale;
                thrusters.GetChild(a).localScale = thrusterScale;
            }
        }
    }


    /// <summary>
    /// Requires a thruster AudioSource; CalculateShipStats destroys it on AI ships.
    /// </summary>
    public void AdjustSounds()
    {
        thrusters.GetComponentInChildren<AudioSource>().volume = SoundSys.SFXvolume * 0.8f;
    }


    public void InstantiateTrails()
    {
        // When trails exist they are reused: their length is reset to (1 + boost) * 0.4 s and
        // emission restarts.
        if (trailObjs != null && trailObjs.Length > 0 && trailObjs[0] != null)
        {
            for (int a = 0; a < trailObjs.Length; a++)
            {
                trailObjs[a].time = (1 + stats.speedBoost) * 0.4f;

                trailObjs[a].emitting = true;
            }
            return;
        }

        // First creation: one trail per thruster, starting at (1 + boost) * 0.2 s and widened by
        // half the ship's scale, e.g. scale 2 gives width 1.6.
        trailObjs = new TrailRenderer[thrusters.childCount];
        int i = 0;
        for (int a = 0; a < thrusters.childCount; a++)
        {
            Transform T = thrusters.GetChild(a);
            GameObject trailObj = Instantiate(trailBaseObj, T.position, T.rotation) as GameObject;
            trailObj.transform.SetParent(T);
            trailObj.name = trailBaseObj.name;

            trailObj.GetComponent<TrailRenderer>().time = (1 + stats.speedBoost) * 0.2f;
            trailObj.GetComponent<TrailRenderer>().widthMultiplier = 0.6f + (base.transform.localScale.x / 2); 

            trailObjs[i] = trailObj.GetComponent<TrailRenderer>();

            // Venghi and Tecnomancers models use thruster material 1, all others material 0.
            if(stats.modelData.manufacturer == TFaction.Venghi || stats.modelData.manufacturer==TFaction.Tecnomancers)
                trailObj.GetComponent<TrailRenderer>().material = EquipmentDB.GetThrusterMat(1);
            else
                trailObj.GetComponent<TrailRenderer>().material = EquipmentDB.GetThrusterMat(0);

            i++;
        }
    }



    /// <summary>
    /// Caps a value at its class maximum without raising it; types other than 2, 3, 4 and 7 pass
    /// through unchanged.
    /// </summary>
    private float ClampValue(float value, int type)
    {
        //Type 2 = Acceleration
        //Type 3 = Max Velocity
        //Type 4 = Strafe
        //Type 7 = Turn Speed

        float max = value;
        int sc = this.shipClass - 1;
        if (type == 2)
        {
            // Acceleration and strafe caps scale with the class base mass, e.g. max 10 with base
            // mass 200 gives 20.
            max = GameDefinitions.shipClassDef[sc].maxAcceleration * (GameDefinitions.shipClassDef[sc].baseMass/100f);
        }
        if (type == 3)
        {
            max = GameDefinitions.shipClassDef[sc].maxVelocity;
        }
        if (type == 4)
        {
            max = GameDefinitions.shipClassDef[sc].maxStrafe * (GameDefinitions.shipClassDef[sc].baseMass / 100f);
        }
        if(type == 7)
        {
            max = GameDefinitions.shipClassDef[sc].maxTurnSpeed;
        }

        if (value > max)
            value = max;

        return value;
    }


    private void InstantiateSpotlight(int rarity)
    {
        // This local weaponSlots holds weaponTrans, not the weapon slot field.
        Transform weaponSlots = weaponTrans;
        // Any earlier spotlight is removed before the new one is made.
        Destroy(spotlightObj);

        spotlightObj = Instantiate(ObjManager.GetObj("Effects/Spotlight"), tf, false);

        spotlightObj.transform.localPosition = weaponSlots.localPosition;
        spotlightObj.transform.localEulerAngles = new Vector3(0f, 0f, 0f);

        // Size grows with rarity through ItemDB, then is divided by the model's size scale so the
        // world size doesn't depend on the ship's scale.
        float val = ItemDB.GetRarityMod(rarity, 1.8f);
        Vector3 sObjScale = new Vector3(val, val, val);



        //Adjust to ship size
        sObjScale.x /= stats.modelData.sizeScale;
        sObjScale.y /= stats.modelData.sizeScale;
        sObjScale.z /= stats.modelData.sizeScale;

        spotlightObj.transform.localScale = sObjScale;

        val = ItemDB.GetRarityMod(rarity, 1.2f);
        // The main light's range is 140 and the point light's 50, both times a rarity factor.
        spotlightObj.transform.GetChild(0).GetComponent<Light>().range = 140 * val;

        spotlightObj.transform.GetChild(0).Find("PointLight").GetComponent<Light>().range = 50 * val;
    }


    //Turn on or off the ship spotlights and point light
    //Modes: 0 = OFF, 1 = ON, below 0 = inverted.
    public void TurnSpotlightsOnOff(int mode)
    {
        // Ships without spotlight energy cost have no spotlight to switch, so the call does
        // nothing.
        if (stats.spotlightEnergyCost == 0)
            return;

        bool lightStatus = false;

        if (mode == 1)
            lightStatus = true;

        // A negative mode toggles the current state of the light child.
        if (mode < 0)
            lightStatus = !spotlightObj.transform.GetChild(0).gameObject.activeSelf;

        spotlightObj.transform.GetChild(0).gameObject.SetActive(lightStatus);

        // Recalculated because a lit spotlight adds its cost to energy expense.
        CalculateEnergy();

        // The player's saved lights flag is set from whether mode was 1.
        if (pc)
            GameData.data.lightsOn = (mode == 1);
    }


    public void ShowHideTurretModels(bool mode)
    {
        for (int i = 0; i < weaponSlots.childCount; i++)
        {
            for (int a = 0; a < weaponSlots.GetChild(i).childCount; a++)
            {
                // The turret's active flag is set inside the child loop, so slots without children
                // keep their current flag.
                if (weaponSlots.GetChild(i).GetComponent<WeaponTurret>())
                    weaponSlots.GetChild(i).GetComponent<WeaponTurret>().active = mode;

                weaponSlots.GetChild(i).GetChild(a).gameObject.SetActive(mode);
            }
        }
    }


    public void HideShip()
    {
        // The ship's third child is hidden along with turrets and colliders, and enemies drop the
        // player as a target.
        transform.GetChild(2).gameObject.SetActive(false);
        ShowHideTurretModels(false);

        foreach (Collider c in GetComponents<Collider>())
        {
            c.enabled = false;
        }
        GameManager.instance.EnemiesForgetPlayer();
    }


    public void ShowShip(bool ignoreStationCollision)
    {
        // Outside tournaments the player leaves any station range and its position is adjusted
        // around its scale; AI ships are moved to the position GameManager returns.
        if (GameData.data.gameMode != (int)GameMode.Tournament)
        {
            if (pc && pc.dockingUI != null && pc.dockingUI.station != null)
            {
                pc.dockingUI.station.dockingControl.LeaveStationRange(pc.dockingUI.station);
            }

            if (pc)
            {
                GameManager.MakeSafePosition(transform.position, 4f * transform.localScale.x);
            }
            else
            {
                transform.position = GameManager.GetSafePosition(transform.position, 3f * transform.localScale.x, ignoreStationCollision);
            }
        }

        // Turrets, the third child and colliders come back in every game mode.
        ShowHideTurretModels(true);
        transform.GetChild(2).gameObject.SetActive(true);

        foreach (Collider c in GetComponents<Collider>())
        {
            c.enabled = true;
        }
    }

    public override bool CanDie()
    {
        // Mercenaries survive while emergency warping, or when an emergency warp fires now;
        // EmergencyWarp is called last, so it only runs once the other conditions hold.
        if (aic != null && aic is AIMercenary)
        {
            AIMercenary merc = aic as AIMercenary;

            if (merc.eWarping)
                return false;

            if(stats.warpDistance > 0 && merc.aiMercChar.emergencyWarpReady && merc.guardTarget != null && merc.guardTarget.CompareTag("Player") && merc.EmergencyWarp())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Player death is handed to PlayerControl; for others, rewards depend on how much of the max
    /// HP the player dealt, then the explosion and base death run.
    /// </summary>
    public override void Die()
    {
        if (transform.CompareTag("Player"))
        {
            pc.Die();
        }
        else
        {
            //Check damageByPlayer to determine player hability to earn rep, te before destroying the object
            AIStationControl aisc = GetComponent<AIStationControl>();

            // Share of max HP dealt by the player, capped at 1: 300 of 1000 gives 0.3.
            float tempNum = dmgByPlayer / baseHP;
            if (tempNum > 1)
                tempNum = 1;


            //AI Behaviour only
            if (aic)
                aic.Die(tempNum);


            //DMG by Player was 20% of HP
            if (dmgByPlayer > 10 && tempNum >= 0.2f)
            {
                //Give rep to the PLayer for destroying an AI Ship
                if (aic != null && aic.target != null && aic.Char.behavior.role != 1)
                {
                    // The AI being fought is the current target, or the previous one when the
                    // current has no AIControl.
                    AIControl targetAIC = aic.target.GetComponent<AIControl>();
                    if (targetAIC == null && aic.prevTarget != null)
                        targetAIC = aic.prevTarget.GetComponent<AIControl>();

                    // Saving a non-fleet AI grants half of this ship's reputation value to the
                    // saved ship's faction.
                    if (targetAIC != null && !targetAIC.isPlayerFleet)
                    {
                        int repToEarn = aic.GetReputation();
                        PChar.AddRep(targetAIC.Char.factionIndex, (repToEarn / 2));

                        if (targetAIC.Char.factionIndex <= 2 && targetAIC.Char.AIType == 0)
                            GameData.data.AddDeed("SavedIndSyndPMCShip");
                    }
                }

                //Lose rep to faction with AI destroyed
                if (aic)
                {
                    bool playerTargeted = false;
                    if (aic.mainTarget != null)
                        playerTargeted = aic.mainTarget.CompareTag("Player");

                    // Reputation with the destroyed ship's faction is lost when the player was its
                    // main target, when it didn't start the fight, or when it is a fleet member;
                    // faction 0 is exempt.
                    if (((!aic.aiStartedFight || aic is AIFleetMember) || playerTargeted) &&
                        aic.Char.factionIndex > 0)
                    {
                        int repToLose = aic.GetReputation();
                        PChar.AddRep(aic.Char.factionIndex, -(repToLose));
                    }
                }

                //if not Player
                if (shipControlType == 1)
                {
                    //Achievement for destroyed ships from pirates
                    if (tempNum >= 0.5f)
                    {
                        //PCharacter(Not a fleet ship and not fighting).AICharacter(Pirates, No Player Aggro, PMC Use ony).
                        if (aic.Char.factionIndex <= 2 && !aic.aiStartedFight)
                        {
                            // AI types 0 and 3 in factions up to 2 that didn't start the fight
                            // count toward the deed, and only at 50% player damage or more.
                            if (aic.Char.AIType == 0 || aic.Char.AIType == 3)
                                GameData.data.AddDeed("DestroyedIndSyndPMCShip");
                        }

                        PChar.VerifyCombatKnowledgeUp(aic.Char);
                    }

                    //New method to determine XP earned from destroying enemy ship
                    float xp = tempNum * aic.GetXPValue();
                    if (aic.Char.rank > 0) 
                    {
                        // XP is the player's share times the ship's XP value, boosted 50% per
                        // rank: 0.3 * 200 = 60, and rank 2 makes it 120.
                        xp = Mathf.RoundToInt(xp * (1f + ( aic.Char.rank * 0.5f)));
                    }
                    PChar.EarnXP(xp, 1, aic.Char.level + aic.Char.rank);

                    //New Loot to drop cargo only
                    if (!transform.CompareTag("Player"))
                    {
                        // AI ships drop their cargo here when the player earned the reward.
                        cs.DropCargo(true);
                    }
                }

                //If Station
                if (shipControlType == 2)
                {
                    //World Defense Perk Missions
                    if (aisc.station.factionIndex <= 2)
                    {
                        // Factions up to 2 grant perk 300 on the first station kill; later kills
                        // cost 3000 reputation with factions 1 and 2.
                        if (!PChar.HasPerk(300))
                            PerkDB.AcquirePerk(300);
                        else
                        {
                            PChar.AddRep(1, -3000);
                            PChar.AddRep(2, -3000);
                        }
                    }
                    if (aisc.station.factionIndex == 3)
                    {
                        PChar.AddRep(3, -2000);
                    }

                    if (aisc.station.factionIndex == 4)
                    {
                        if (!PChar.HasPerk(302))
                            PerkDB.AcquirePerk(302);
                        else
                            PChar.AddRep(4, -3000);
                    }
                    if (aisc.station.factionIndex == 5)
                    {
                        if (!PChar.HasPerk(303))
                            PerkDB.AcquirePerk(303);
                        else
                            PChar.AddRep(5, -3000);
                    }


                    // A fleet target station at or above the player's level also grants perk 313.
                    if (GameManager.instance.StationIsFleetTarget(aisc.station) && aisc.station.level >= PChar.Char.level)
                    {
                        PerkDB.AcquirePerk(313);
                    }


                    //Achievement for destroying All Space Stations
                    GameData.data.AddDeed("DestroyedSpaceStation");

                    //New method to determine XP rewarded from destroying Space Station
                    int effClass = aisc.station.level + (aisc.station.militaryLevel * 2);
                    // Station XP is 1500 + 150 per level + 500 per military level, e.g. level 10
                    // and military 2 give 4000, with level + 2 * military as the effective class.
                    PChar.EarnXP(1500 + (aisc.station.level * 150) + (aisc.station.militaryLevel * 500), 1, effClass);


                }
            }

            //Destroys the AI or removes it from the scene
            if (aisc)
            {
                // Stations are removed through GameManager by id, whether or not the player earned
                // any reward.
                GameManager.instance.DestroyStation(aisc.station.id);
            }
        }

        if (destroyFX != null)
        {

            // The explosion size follows the class FXScale, spawned 2 units above the ship, and
            // its light grows with the same scale.
            float sizeScale = GameDefinitions.shipClassDef[shipClass - 1].FXScale;

            Vector3 ePos = transform.position + new Vector3(0, 2, 0);

            Transform expTransform = GameManager.instance.SpawnFX(ObjectType.ExplodeLargeFX, ePos, true);

            expTransform.localScale = new Vector3(1f, 1f, 1f) * sizeScale;

            //Config Expl Light
            if (expTransform.GetComponent<ExplodingLight>())
                expTransform.GetComponent<ExplodingLight>().Setup(3 + sizeScale);
        }


        // The base death runs last, after rewards that read this ship's state.
        base.Die();
    }


    //Repair Drone
    public void InstantiateDrones(int droneType, int qnt, int droneVar, float energyCost, KeyCode key, ActiveEquipment ae)
    {
        // Only the Repair and Attack drone types create anything; other values are ignored.
        if (qnt == 0)
            return;

        GameManager gc = GameManager.instance;

        // The manufacturer enum value indexes the drone prefab arrays, so every manufacturer needs
        // an entry there.
        int manufacturer = (int)stats.modelData.manufacturer;

        if (droneType == (int)DroneType.Repair)
        {
            for (int i = 0; i < qnt; i++)
            {
                GameObject newDrone = Instantiate(gc.repairDroneBaseObj[manufacturer], tf.position, tf.rotation) as GameObject;
                newDrone.transform.SetParent(gc.GetDronesGroup());
                newDrone.name = tf.name + "'s Repair Drone";
                Drone dC = newDrone.GetComponent<Drone>();
                dC.owner = tf;
                dC.ownerSS = this;
                dC.droneType = (int)DroneType.Repair;
                dC.droneVar = droneVar;
                dC.energyCost = energyCost;

                dC.ae = ae;
                dC.key = key;

                // Drones start inactive in the shared drone group; CalculateEnergy counts only
                // active drones, so idle ones cost no energy.
                newDrone.SetActive(false);
                repairDrones.Add(dC);
            }
        }

        if (droneType == (int)DroneType.Attack)
        {
            for (int i = 0; i < qnt; i++)
            {
                GameObject newDrone = Instantiate(gc.attackDroneBaseObj[manufacturer], tf.position, tf.rotation) as GameObject;
                newDrone.transform.SetParent(gc.GetDronesGroup());
                newDrone.name = tf.name + "'s Attack Drone";
                Drone dC = newDrone.GetComponent<Drone>();
                dC.owner = tf;
                dC.ownerSS = this;
                dC.droneType = (int)DroneType.Attack;
                dC.droneVar = droneVar;
                dC.energyCost = energyCost;

                dC.ae = ae;
                dC.key = key;

                newDrone.SetActive(false);
                attackDrones.Add(dC);
            }
        }
    }


    /// <summary>
    /// Docks every drone outside the hangar; CalculateShipStats calls this before destroying drones
    /// on a rebuild.
    /// </summary>
    public void ForceRecallDrones()
    {
        for (int i = 0; i < repairDrones.Count; i++)
        {
            if (repairDrones[i].inHangar == false)
                repairDrones[i].Dock(false);
        }
        for (int i = 0; i < attackDrones.Count; i++)
        {
            if (attackDrones[i].inHangar == false)
                attackDrones[i].Dock(false);
        }
    }

    public bool GetDroneStatus(int droneType, ActiveEquipment ae)
    {
        if (droneType == (int)DroneType.Repair)
        {
            for (int i = 0; i < repairDrones.Count; i++)
            {
                if (repairDrones[i].ae == ae)
                {
                    // The first drone of this equipment decides: deployed means out of the hangar
                    // and not returning.
                    return !repairDrones[i].inHangar && !repairDrones[i].returning;
                }
            }
        }

        if (droneType == (int)DroneType.Attack)
        {
            for (int i = 0; i < attackDrones.Count; i++)
            {
                if (attackDrones[i].ae == ae)
                {
                    return !attackDrones[i].inHangar && !attackDrones[i].returning;
                }
            }
        }


        // When no drone matches, the error is logged and the status reads as not deployed.
        Debug.Log("ERROR: No drones for ActiveEquipment " + ae + " and type " + droneType + " found. Repair drones: " 
            + repairDrones.Count +"   Attack drones: " + attackDrones.Count);

        return false;
    }


    public void RemoveCloak()
    {
        // Cloaking device equipment and the debris camouflage buff are switched off only while the
        // cloaked status is set.
        if (IsCloaked)
        {
            for (int i = 0; i < activeEquips.Count; i++)
            {
                if ((activeEquips[i] is AE_CloakingDevice) && activeEquips[i].active)
                    activeEquips[i].ActivateDeactivate(false);
            }

            //Remove PassiveBuff DCamo if active
            for (int i = 0; i < passiveBuffs.Count; i++)
            {
                if ((passiveBuffs[i] is PB_DebrisCamouflage) && passiveBuffs[i].active)
                    passiveBuffs[i].ActivateDeactivate(false);
            }
        }
    }

    public void DeployRecallDrones(int droneType, bool selftarget, ActiveEquipment ae)
    {
        // The target comes from player control when present, otherwise from the AI's target.
        Transform target;
        
        //Use pc of aic target
        if (pc != null)
            target = pc.target;
        else
            target = aic.target;

        // Read once, so every drone of this equipment either launches or is recalled together.
        bool status = GetDroneStatus(droneType, ae);

        if (droneType == (int)DroneType.Repair)
        {
            // Repair drones fall back to the ship itself when there is no target or selftarget is
            // set.
            if (target == null || selftarget)
                target = transform;

            for (int i = 0; i < repairDrones.Count; i++)
            {
                if (repairDrones[i].ae == ae)
                {
                    if (status == false)
                    {
                        // The first failed launch stops the loop, recalculates energy and returns;
                        // drones launched before it stay out.
                        if (repairDrones[i].Launch(target) == false)
                        {
                            CalculateEnergy();
                            return; //Found no drones to launch
                        }
                    }
                    else
                    {
                        repairDrones[i].Recall();
                    }
                }

            }
        }

        if (droneType == (int)DroneType.Attack)
        {
            for (int i = 0; i < attackDrones.Count; i++)
            {
                if (attackDrones[i].ae == ae)
                {
                    if (status == false)
                    {
                        // Attack drones need a target; without one nothing launches.
                        if (target == null || attackDrones[i].Launch(target) == false)
                        {
                            CalculateEnergy();
                            return; //Found no drones to launch
                        }
                    }
                    else
                    {
                        attackDrones[i].Recall();
                    }
                }
            }
        }

        // Energy is recalculated because active drones add their cost to energy expense.
        CalculateEnergy();
    }


    /// <summary>
    /// Replaces stats with a fresh object but carries over current energy and shield, so a rebuild
    /// doesn't refill them.
    /// </summary>
    private void ResetBaseStatsValues()
    {
        //Save a few values
        float energy = stats.currEnergy;
        float shield = stats.currShield;

        stats = new ShipStats(this);

        //Reinstate old values
        stats.currEnergy = energy;
        stats.currShield = shield;

        // Armor, impact values and the loot filter return to zero and false here so
        // CalculateShipStats can add into them from scratch.
        impactOffense = 0;
        impactDefense = 0;

        armor = 0;
        armorMod = 0;
        lootfilter = false;
        // Cargo extra item space is cleared; CalculateShipStats re-adds it from equipment.
        cs.extraItemSpace = new List<ExtraItemCargoSpace>();
    }


    public void Repair(float amount)
    {
        currHP += amount;

        if (currHP > baseHP)
            currHP = baseHP;

        // Repairs reset the player damage credit, so a later kill only counts damage dealt after
        // the repair.
        dmgByPlayer = 0;

        PlaySoundOnShip(ObjManager.GetAudio("Audio/repair"));

        CallUpdateBar();
    }


    /// <summary>
    /// Plays at the global SFX volume on this ship's AudioSource.
    /// </summary>
    public void PlaySoundOnShip(AudioClip audio)
    {
        audioS.PlayOneShot(audio, SoundSys.SFXvolume);
    }


    /// <summary>
    /// Refills energy and the energy-scaled shield, clears player damage credit, and refills HP
    /// only when asked.
    /// </summary>
    public void Regenerate(bool fullHealth)
    {
        stats.currEnergy = stats.baseEnergy;
        stats.currShield = stats.baseShield * energyMmt.valueMod(1);
        dmgByPlayer = 0;

        if (fullHealth)
            currHP = baseHP;

        CallUpdateBar();
    }


    /// <summary>
    /// Deferred 0.1 s so changes made in the same frame are in place first.
    /// </summary>
    public void CalculateEnergyASAP()
    {
        Invoke("CalculateEnergy", 0.1f);
    }

    /// <summary>
    /// Recomputes energy income and expense from installed equipment, active drones and a lit
    /// spotlight; it overwrites the expense summed in CalculateShipStats's equipment loop, since
    /// that method calls this afterwards.
    /// </summary>
    public void CalculateEnergy()
    {
        //Only counts energy from generators from installed equip list, and not from built-in/active ones.
        stats.energyGenerated = EquipmentDB.GetEffect(shipData.equipments, (int)EquipType.EnergyGenerator);
        // Order matters: the flat bonus is added before the percentage, then crew and the
        // multiplier apply, e.g. 10 + 2 = 12, times 1.25 is 15, times 0.8 crew efficiency is 12.
        stats.energyGenerated += stats.rawFlatEnergyBonus;
        stats.energyGenerated *= 1 + stats.rawEnergyBonus;
        stats.energyGenerated *= crew.efficiency[0];
        stats.energyGenerated *= stats.energyGenerationMultiplier;

        stats.energyExpend = EquipmentDB.GetEnergyExpend(shipData.equipments,-1,false);

        //Add Active equipment that are continuous AND ON (Repair and Attack drones for example)
        for (int i = 0; i < repairDrones.Count; i++)
        {
            // Only active (launched) drones add their cost.
            if (repairDrones[i].gameObject.activeSelf == true)
            {
                stats.energyExpend += repairDrones[i].energyCost;
            }
        }
        for (int i = 0; i < attackDrones.Count; i++)
        {
            if (attackDrones[i].gameObject.activeSelf == true)
            {
                stats.energyExpend += attackDrones[i].energyCost;
            }
        }

        if (spotlightObj != null && spotlightObj.transform.GetChild(0).gameObject.activeSelf)
            stats.energyExpend += stats.spotlightEnergyCost;
    }


    /// <summary>
    /// Net energy per second: income minus equipment expense and the impulse, shield and strafe
    /// costs from the energy levels.
    /// </summary>
    public float EnergyBalance()
    {
        float balance = stats.energyGenerated - stats.energyExpend - energyMmt.ImpulseCost(stats) - energyMmt.ShieldCost(stats) - energyMmt.StrafeCost(stats);


        return balance;
    }


    //Check ship if cargo and mounted equipment are consistent with the new ship configuration. If not, cargo/mounts are dropped and stored to completing space
    public void VerifyShipCargoAndEquipment()
    {
        //Equipment mounted
        bool checkList = false;
        // Removes the newest weapons first, storing each in cargo, until weapon space fits; the
        // condition is checked again after each removal.
        float spaceAvailable = shipData.weaponSpace;

        for (int i = shipData.weapons.Count - 1; shipData.CheckWeaponSpaceOcupied() > spaceAvailable && i >= 0; i--)
        {
            EquipedWeapon iEq = shipData.weapons[i];

            cs.StoreItem((int)CargoItemType.Weapon, iEq.weaponIndex, iEq.rarity, 1);
            shipData.weapons.RemoveAt(i);

            checkList = true;
        }

        // Player weapons are reinstalled so the removed ones disappear from the ship.
        if (checkList && pc)
            pc.InstallWeapons();


        //Equipments
        for (int i = 0; i < shipData.equipments.Count; i++)
        {
            InstalledEquipment iEq = shipData.equipments[i];
            Equipment equip = EquipmentDB.GetEquipment(iEq.equipmentID);

            // Equipment above the ship's class is stored with its full quantity.
            if (shipClass < (int)equip.minShipClass)
            {
                cs.StoreItem((int)CargoItemType.Equipment, iEq.equipmentID, iEq.rarity, iEq.qnt);
                shipData.equipments.RemoveAt(i);
                checkList = true;
                // Stepping back after RemoveAt keeps the loop on the item that moved into this
                // index.
                i--;
            }

        }

        spaceAvailable = shipData.equipmentSpace;

        int index = shipData.equipments.Count - 1;
        // Then equipment is stored one unit at a time from the end until equipment space fits;
        // zero-space items are skipped since removing them frees nothing.
        while (shipData.CheckEquipmentSpaceOcupied(stats.modelData) > spaceAvailable && index >= 0)
        {
            InstalledEquipment iEq = shipData.equipments[index];
            if (EquipmentDB.GetEquipment(iEq.equipmentID).space == 0)
            {
                index--;
                continue;
            }
            cs.StoreItem((int)CargoItemType.Equipment, iEq.equipmentID, iEq.rarity, 1);

            // Stacks lose one unit per pass and stay at this index until empty, then the index
            // moves on.
            if (iEq.qnt > 1)
            {
                iEq.qnt--;
            }
            else
            {
                shipData.equipments.RemoveAt(index);
                index--;
            }

            checkList = true;
        }

        //Cargo
        spaceAvailable = cs.cargoSpace;

        index = cs.cargo.Count - 1;
        // Finally cargo is airlocked from the end until it fits, skipping zero-space items and
        // items stocked at a station.
        while (cs.GetUsedCargoSpace() > spaceAvailable && index >= 0)
        {
            CargoItem cIt = cs.cargo[index];
            GenericCargoItem gItem = new GenericCargoItem(cIt.itemType, cIt.itemID, cIt.rarity, null, null, null, cIt.extraData);
            if (gItem.space == 0 || cIt.stockStationID != -1)
            {
                index--;
                continue;
            }

            // Each pass airlocks about one space unit, at least one item: space 0.25 airlocks 4,
            // space 2 airlocks 1.
            int qntToAirlock = (int)(1 / gItem.space);
            qntToAirlock = Mathf.Clamp(qntToAirlock, 1, cIt.qnt);
            Debug.Log("Airlocking: " + gItem.name + " x " + qntToAirlock);
            cs.AirlockItem(cIt.itemType, cIt.itemID, cIt.rarity, qntToAirlock, cIt.pricePaid, 40, cIt.shipLoadoutID, cIt.extraData);

            cIt.qnt -= qntToAirlock;
            if (cIt.qnt <= 0)
            {
                cs.cargo.RemoveAt(index);
                index--;
            }

            checkList = true;
        }

        // A single warning covers any weapon, equipment or cargo removal.
        if (checkList && ipc)
        {
            ipc.ShowWarning(Lang.Get(6, 49), 2, true);
        }
    }




    /// <summary>
    /// Adds one equipment effect into stats; most types add value * rarity factor * quantity, while
    /// scanner power and the impact values overwrite, and repair cost multiplies.
    /// </summary>
    private void GetEffect(Effect effect, int rarity, int qnt, Equipment equip, KeyCode key)
    {
        // Rarity scaling comes from ItemDB using the equipment's rarity mod and the effect's own
        // mod.
        float effectValue = ItemDB.GetRarityMod(rarity, equip.rarityMod, effect.mod);

        //Assings default key for Equipment that has one (Active Equipment) and was not defined
        if (key == KeyCode.None && equip.defaultKey != KeyCode.None)
            key = equip.defaultKey;

        int effectType = effect.type;
        switch (effectType)
        {
            case 0:
                stats.energyGenerated += effect.value * effectValue * qnt;
                break;
            case 1:
                stats.baseEnergy += effect.value * effectValue * qnt;
                break;
            case 2:     //Armor
                stats.armorName = equip.GetNameModified(rarity, 1);
                break;
            case 3:     //Impulse
                stats.acceleration += effect.value * effectValue * qnt;
                break;
            case 4:     //Max Speed
                stats.maxSpeed += effect.value * effectValue * qnt;
                break;
            case 6:     //Warp Equip
                stats.warpDistance += effect.value * effectValue * qnt;
                // Warp cost per sector is (class + 1) squared over 10, e.g. class 2 gives 0.9.
                stats.warpCostPerSector = Mathf.Pow((float) (((int)stats.modelData.shipClass) + 1),2)/10f;
                break;
            case 8:     //Shield
                stats.baseShield += effect.value * effectValue * qnt;
                break;
            case 9:     //Shield Recharge
                stats.shieldRecharge += effect.value * effectValue * qnt;
                break;
            case 10:    //Shield Absorb
                stats.shieldAbsorb += effect.value * effectValue * qnt;
                // The current absorb pool is filled at once to the new maximum.
                shieldAbsorb = stats.shieldAbsorb;
                break;
            case 11:    //Scanner
                stats.scannerPower = (int)(effect.value * effectValue);
                break;
            case 15:    //Aim Object
                stats.hasAimObj = true;
                break;
            case 20:    //Experimental Impact Shield
                // Impact values are stored as fractions, e.g. 15 becomes 0.15.
                impactDefense = effect.value * effectValue * qnt / 100;
                break;
            case 21:    //Experimental Shield Drain Impact
                impactOffense = effect.value * effectValue * qnt / 100;
                break;
            case 58:     //Loot Radar
                stats.lootDetectionRange += (int)(effect.value * effectValue * qnt);
                break;
            case 59:     //Audio Range
                stats.AddVarStat(VariableStatType.LootSoundWarning, 1f);
                break;
            case 60:    //Loot filter
                lootfilter = true;
                break;
            case 61:    //Repair Cost
                // Repair cost compounds per unit: 0.9 with quantity 2 gives 0.81 times the cost.
                stats.repairCost *= Mathf.Pow(effect.value * effectValue, qnt);
                break;
            case 63:    //Self Destruct
                // Drone mods are prepared before the first drone effect is written.
                stats.ValidateDroneMods();
                stats.droneMods.explodeOnDestroyMod += effect.value * effectValue * qnt;
                break;
            case 64:    //Asteroid Analyzer
                break;
            case 65:    //Drone Damage Mod
                stats.ValidateDroneMods();
                stats.droneMods.dmgMod += effect.value * effectValue * qnt;
                break;
            case 66:    //Drone HP Bonus
                stats.ValidateDroneMods();
                stats.droneMods.HPbonus += effect.value * effectValue * qnt;
                break;
            case 67:    //Drone Auto Targeting
                stats.ValidateDroneMods();
                stats.droneMods.autoTargeting = true;
                break;
            case 68:    //Drone Parts Recovery
                stats.ValidateDroneMods();
                stats.droneMods.partsRecovery = true;
                break;
            default:
                break;
        }
    } //GetEffect


    /// <summary>
    /// Rebuilds an AI ship after its data changes: drones are docked first, then data is validated
    /// and the model rebuilt.
    /// </summary>
    public void UpdateShipForAI()
    {
        ForceRecallDrones();

        ValidateSpaceShipData(2);

        GetShipModel();
    }


    /// <summary>
    /// Rebuilds every derived stat after the model is instantiated and stats reset. Order: move
    /// weapon slots, rebuild crew, apply pre-ship and character bonuses, install equipment effects,
    /// derive movement, warp, boost and cargo values, then player or AI bonuses, crew efficiency
    /// last, and final clamps.
    /// </summary>
    private void CalculateShipStats(ShipModel shipModel)
    {

        //Clean WeaponSlots, if any
        int weaponsChilds = weaponSlots.childCount;

        // Destroy is deferred until the end of the frame, so each slot is also detached right
        // away; otherwise GetChild(0) would keep returning the same destroyed child.
        for (int i = 0; i < weaponsChilds; i++)
        {
            Destroy(weaponSlots.GetChild(0).gameObject);
            // Detaching also drops weaponSlots.childCount, keeping the next GetChild(0) on the
            // next old slot.
            weaponSlots.GetChild(0).SetParent(null);
        }
        // Temporary damage bonuses are cleared on every rebuild.
        tempDmgBonus = new List<TempDmgBonus>();


        //Check for playerControl parameter before reseting SSTempDefBonus and TempWepBonus
        bool playerShip = shipData.isPlayerCharacter;

        //Get the new WeaponSlots transform and transfer its children (It will keep refering to this Weapon Slot transform after)
        int slotChilds = shipModel.transform.Find("WeaponSlots").childCount;
        // Always child 0, because each move shifts the remaining slots down; weaponSlots keeps
        // pointing at the ship's own transform afterwards.
        for (int i = 0; i < slotChilds; i++)
        {
            shipModel.transform.Find("WeaponSlots").GetChild(0).SetParent(weaponSlots, false);
        }

        // modelData is set before the bonus calls below, which read its role, manufacturer and
        // model bonuses.
        stats.modelData = shipModel.data;

        //Crew statuses and efficiency
        crew = new ShipCrew(this, shipData.members);
        // The crew may adjust the member list, and the result is written back into shipData.
        shipData.members = crew.members;

        List<InstalledEquipment> auxList = shipData.equipments;

        //Melee
        Transform meleeWeaponsGO = shipModel.transform.Find("Melee");
        // Melee controls come from the new model, replacing any from the previous one.
        meleeControls = new List<MeleeWeaponControl>();

        if(meleeWeaponsGO)
        {
            for(int i = 0; i < meleeWeaponsGO.childCount; i++)
            {
                meleeControls.Add(meleeWeaponsGO.GetChild(i).GetComponent<MeleeWeaponControl>());
            }
        }


        // Crew skill bonuses are read once and applied in two phases: to the character here and to
        // the ship near the end.
        skillShipBonusList = crew.GetCrewSkillShipBonusList();

        List<int> builtInEquipmentList;
        List<int> passiveBuffList;

        // Character values are reset, then pre-ship bonuses and character perks (mode 2) applied,
        // before crew bonuses and the ship's character bonuses.
        if (pc != null)
        {
            PChar.Char.ResetCharacterBaseValues();
            ApplyPreShipBonus(auxList, PChar.Char);
            ApplyPerks(2);
            // The player's energy generation bonus from the Engineer2 skill is added at this
            // point.
            stats.rawEnergyBonus += PChar.SKMod(SK.Engineer2);

            //Apply crew skill bonus
            crew.ApplyCharacterBonuses(skillShipBonusList, PChar.Char);
            ApplyCharacterShipBonus(PChar.Char);
            builtInEquipmentList = PChar.Char.builtInEquipment;
            passiveBuffList = PChar.Char.passiveBuff;
        }
        else
        {
            aic.Char.ResetCharacterBaseValues();
            ApplyPreShipBonus(auxList, aic.Char);
            ApplyPerks(2);
            crew.ApplyCharacterBonuses(skillShipBonusList, aic.Char);
            ApplyCharacterShipBonus(aic.Char);
            builtInEquipmentList = aic.Char.builtInEquipment;
            passiveBuffList = aic.Char.passiveBuff;
        }

        // Stations keep the class set by StationSystem; ships take it from the model.
        if (shipControlType != 2)
        {
            shipClass = (int)shipModel.data.shipClass;
        }

        // Ships above frigate class recover from lean ten times faster.
        if (shipClass > (int)ShipClassLevel.Frigate)
        {
            leanCorretion = 500;
        }
        else
        {
            leanCorretion = 50;
        }

        //For the stats change below
        float ag = shipModel.data.agility / 10f;
        // Agility and speed factors are model values over 10 plus character values over 10: model
        // agility 12 with character agility 1 gives 1.3.
        float sp = shipModel.data.speed / 10f;

        bool isAIFleet = false;

        // Players with Engineer10 on their own ship gain 0.1 on both factors, and a mercenary
        // guarding a player with Saboteur5 gains 0.1 agility.
        if (pc != null)
        {
            //Apply model bonus
            if (PChar.Char.SK[(int)SK.Engineer10] == 1 && playerShip == true)
            {
                ag = ag + 0.1f;
                sp = sp + 0.1f;
            }
            ag = ag + (PChar.Char.agility / 10f);
            sp = sp + (PChar.Char.speed / 10f);
        }
        else
        {
            ag = ag + (aic.Char.agility / 10f);
            sp = sp + (aic.Char.speed / 10f);

            AIMercenary merc = aic as AIMercenary;
            if (merc && merc.guardTarget != null && merc.guardTarget.CompareTag("Player"))
            {
                isAIFleet = true;
            }
            if (isAIFleet && PChar.Char.SK[(int)SK.Saboteur5] == 1)
            {
                ag = ag + 0.1f;
            }
        }

        // Warp cooldown grows with class: class 3 gives 23 s before later perk reductions.
        stats.warpCooldownTime = 5 + shipClass * 6;

        // Becomes true when any installed equipment has an armor-type effect, which switches base
        // HP to the armor formula.
        bool custom = false;



        //Get Stats
        stats.hasAimObj = false;
        // Active equipment is rebuilt when flagged, on first build, or while the player is docked:
        // old entries are uninstalled, drones recalled and destroyed, and both lists emptied.
        if (changeActiveEquipment || activeEquips == null || (pc != null && pc.dockingUI.playerDocked))
        {
            changeActiveEquipment = true;

            if (activeEquips != null)
            {
                for (int i = 0; i < activeEquips.Count; i++)
                {
                    activeEquips[i].Uninstall();
                }
            }

            activeEquips = new List<ActiveEquipment>();
            tempEnergyExpend = 0;

            //Also recall drones
            ForceRecallDrones();

            if (repairDrones != null)
            {
                for (int i = 0; i < repairDrones.Count; i++)
                {
                    Destroy(repairDrones[i].gameObject);
                }
            }
            if (attackDrones != null)
            {
                for (int i = 0; i < attackDrones.Count; i++)
                {
                    Destroy(attackDrones[i].gameObject);
                }
            }

            repairDrones = new List<Drone>();
            attackDrones = new List<Drone>();

        }


        // Passive buffs follow the same rebuild rule as active equipment.
        if (changePassiveBuffs || passiveBuffs == null || (pc != null && pc.dockingUI.playerDocked))
        {
            changePassiveBuffs = true;

            if (passiveBuffs != null)
            {
                for (int i = 0; i < passiveBuffs.Count; i++)
                {
                    passiveBuffs[i].Uninstall();
                }
            }

            passiveBuffs = new List<PassiveBuff>();
            tempEnergyExpend = 0;
        }

        // Base energy restarts at 5 before equipment adds to it.
        stats.baseEnergy = 5f;  //New base energy from 0.5.0 (5 empty, 10 recharged)

        // Mass restarts from the model, then gains flat equipment mass and a percentage below.
        stats.mass = shipModel.data.mass;

        // Shield visuals reset; the first shield generator found below sets them again.
        shieldMatType = -1;
        shieldObjType = ObjectType.ShieldHitFX;

        //Installed Equipments - Effects
        for (int i = 0; i < auxList.Count; i++)
        {

            Equipment ieq = EquipmentDB.GetEquipment(auxList[i].equipmentID);
            // The first effect's type classifies the equipment for energy cost and visuals; all
            // its effects are still applied below.
            int effectType = ieq.effects[0].type;


            for (int j = 0; j < ieq.effects.Count; j++)
            {

                GetEffect(ieq.effects[j], auxList[i].rarity, auxList[i].qnt, ieq, auxList[i].buttonCode);

                if(ieq.effects[j].type == 2)
                {
                    custom = true;
                }
            }

            // Passive equipment outside impulse, speed, shield and strafe adds to general energy
            // expense; those categories are charged through their own cost fields.
            if (ieq.activated == false && effectType != (int)EquipType.Impulse && effectType != (int)EquipType.MaxSpeed &&
               effectType != (int)EquipType.Shield && effectType != (int)EquipType.ShieldRecharge &&
               effectType != (int)EquipType.ShieldAbsorb && effectType != (int)EquipType.Strafe)
            {
                stats.energyExpend += ieq.EnergyCost(shipClass, auxList[i].rarity) * auxList[i].qnt;
            }

            //Special FX bonus
            if (effectType == (int)EquipType.Impulse)
            {
                // Impulse cost is assigned, not summed, so the last impulse item in the list sets
                // it.
                stats.impulseEnergyCost = ieq.EnergyCost(shipClass, auxList[i].rarity);
            }
            if (effectType == (int)EquipType.Strafe)
            {
                stats.strafeEnergyCost += ieq.EnergyCost(shipClass, auxList[i].rarity) * auxList[i].qnt;
            }
            // This range check assumes Shield through ShieldAbsorb are consecutive enum values.
            if (effectType >= (int)EquipType.Shield && effectType <= (int)EquipType.ShieldAbsorb)
            {
                stats.shieldEnergyCost += ieq.EnergyCost(shipClass, auxList[i].rarity) * auxList[i].qnt;

                // Only the first shield generator picks the hit visuals: Venghi faction shields
                // use the Venghi effect and colour 1, others colour 0.
                if (shieldMatType < 0 && effectType == (int)EquipType.Shield)
                {
                    if (ieq.repReq.factionIndex == (int)TFaction.Venghi)
                    {
                        shieldMatType = 1;
                        shieldObjType = ObjectType.VenghiShieldHitFX;
                    }
                    else
                    {
                        shieldMatType = 0;
                        shieldObjType = ObjectType.ShieldHitFX;
                    }
                }
            }

            // Active equipment is added only during a rebuild and only for items with a valid
            // active index.
            if (changeActiveEquipment && ieq.activated == true && ieq.activeEquipmentIndex >= 0)
            {

                ActiveEquipment.AddActivatedEquipment(ieq, this, auxList[i].buttonCode, auxList[i].rarity, auxList[i].qnt);
            }


            // Equipment may enlarge cargo space for the item it requires, per unit installed.
            if (ieq.addCargoSpaceForReqItem != 0 && ieq.requiredItemID != -1)
            {
                cs.AddExtraCargoSpace(ieq.requiredItemID, ieq.addCargoSpaceForReqItem * auxList[i].qnt);
            }

            if (ieq.massFlat != 0)
            {
                stats.mass += ieq.MassFlat(auxList[i].rarity) * auxList[i].qnt;
            }
        }

        //Mass
        stats.mass = stats.mass * (1f + EquipmentDB.GetMass(auxList) * 0.01f);
        // Mass then gains the equipment mass percentage, e.g. 200 with 10% is 220, and players
        // shrink it by their Engineer10 modifier.
        if (pc != null)
        {
            stats.mass = stats.mass * (1f - PChar.SKMod(SK.Engineer10));
        }


        // Mass over 100 forms a ratio, never below 1, that scales boost and minimum acceleration.
        float massRatio = (stats.mass / 100f);
        if (massRatio < 1)
            massRatio = 1;


        // Built-in equipment is added during rebuilds unless a matching unique item is installed,
        // which takes its place.
        if (changeActiveEquipment && builtInEquipmentList.Count > 0)
        {
            for(int i = 0; i < builtInEquipmentList.Count; i++)
            {
                //Get AE Data (to get the index and install the correct actEquip)
                BuiltInEquipmentData beData = shipData.GetBuiltInEquipmentData(builtInEquipmentList[i]);
                Equipment ieq = EquipmentDB.GetEquipment(builtInEquipmentList[i]);

                //Make AE overrul built in equipment
                if (shipData.GetUniqueEquipmentInstalled(ieq, true) == null)
                {
                    ActiveEquipment.AddActivatedEquipment(ieq, this, beData.key, beData.rarity, 1);
                }
                

            }
        }

        // Without a rebuild, existing active equipment only gets told the ship changed.
        if (!changeActiveEquipment)
        {
            for (int j = 0; j < activeEquips.Count; j++)
            {
                activeEquips[j].AfterShipUpdate();
            }
        }
        changeActiveEquipment = false;


        // New passive buffs get their objects 0.01 s later through InitializePassiveBuffs.
        if (changePassiveBuffs && passiveBuffList.Count > 0)
        {
            for (int i = 0; i < passiveBuffList.Count; i++)
            {
                PassiveBuff.AddPassiveBuff(passiveBuffList[i], this, 1);

            }

            Invoke("InitializePassiveBuffs", 0.01f);

        }

        if (!changePassiveBuffs)
        {
            for (int j = 0; j < passiveBuffs.Count; j++)
            {
                passiveBuffs[j].AfterShipUpdate();
            }
        }
        changePassiveBuffs = false;




        // Without armor equipment base HP equals hull points; with it, the armor effect multiplies
        // them, e.g. 1.5 on 1000 hull gives 1500.
        if (!custom)
        {
            stats.baseHP = stats.modelData.hullPoints;
        }
        else
        {
            float ba = EquipmentDB.GetEffect(auxList, (int)EquipType.Armor);
            stats.baseHP = ba * stats.modelData.hullPoints;
        }

        // Flat hull point equipment adds on top in both cases.
        stats.baseHP += EquipmentDB.GetEffect(auxList, (int)EquipType.HullPoint);       //Custom hull effect

        // Armor bonus equipment adds rounded armor points after the reset to 0.
        armor += Mathf.RoundToInt(EquipmentDB.GetEffect(auxList, (int)EquipType.ArmorBonus));


        // Acceleration is scaled by the average of agility and speed factors: 1.2 and 1.0 give
        // 1.1.
        if (stats.acceleration > 0)
            stats.acceleration *= (ag + sp) / 2;

        stats.acceleration = ClampValue(stats.acceleration, 2);
        // Brake drag is a tenth of acceleration, clamped between 2 and 4.
        stats.breakDragValue = (stats.acceleration / 10f);
        stats.breakDragValue = Mathf.Clamp(stats.breakDragValue, 2, 4);

        if (stats.maxSpeed > 0)
            stats.maxSpeed *= sp;            //Apply modifier

        // Equipment-based top speed is scaled by the speed factor and then capped by class.
        stats.maxSpeed = ClampValue(stats.maxSpeed, 3);

        //Strafe Speed
        stats.strafeSpeed = 1 + (ag * EquipmentDB.GetEffect(auxList, (int)EquipType.Strafe));      //Apply modifier
        // Strafe is 1 plus agility times strafe equipment, capped by class.
        stats.strafeSpeed = ClampValue(stats.strafeSpeed, 4);
        // Rolling needs strafe equipment and a class below corvette.
        if (EquipmentDB.GetQuantity(auxList, (int)EquipType.Strafe) > 0 && shipClass < (int)ShipClassLevel.Corvette)
            stats.canRoll = true;

        //Turn Speed
        stats.turnSpeed = (3.0f + (ag * EquipmentDB.GetEffect(auxList, (int)EquipType.Rotation))) / (stats.mass/100f);    //Ship will turn 3 @ Class 1 and 15 @ Class 7
        // Turn speed divides by mass over 100, e.g. (3 + 1 * 2) / 2 = 2.5 for mass 200, then is
        // capped by class.
        stats.turnSpeed = ClampValue(stats.turnSpeed, 7);

        float auxVal;

        //Warp Equipment
        if (stats.warpDistance > 0)
        {
            // Extra reach and the multiplier apply only when warp equipment set a base distance.
            stats.warpDistance += EquipmentDB.GetEffect(auxList, (int)EquipType.WarpReach);

            auxVal = EquipmentDB.GetEffect(auxList, (int)EquipType.L3Effect);

            if (auxVal != 0)
                stats.warpDistance *= auxVal;
        }

        //Tow Capacity
        stats.warpTowageCapacity += (int)EquipmentDB.GetEffect(auxList, (int)EquipType.WarpTowageCapacity); 



        //Energy cost reduction
        auxVal = EquipmentDB.GetEffect(auxList, (int)EquipType.WarpFuelSave) / 100f;
        // Fuel saving is capped at 95%, so warp cost never reaches zero.
        if (auxVal > 0.95f)
            auxVal = 0.95f;
        if (auxVal != 0)
            stats.warpCostPerSector *= (1f - auxVal);

        //Reduce JG time with better scanners (Levels 1-3)
        stats.scannerJumpGateBonus = (int)EquipmentDB.GetEffect(auxList, (int)EquipType.L1Effect);


        //Speed Boost
        float maxBoost = GameDefinitions.shipClassDef[shipClass - 1].diminishReturns;
        //Half diminish return for Solo Flying perk
        auxVal = 0;
        // Boost has diminishing returns up to the class cap; the Engineer10 skill halves the cap
        // for the player.
        if (pc != null && PChar.Char.SK[(int)SK.Engineer10] == 1) 
        {
            auxVal = EquipmentDB.GetDiminishingEffect(auxList, (int)EquipType.Boost, maxBoost/2);
        }
        else
        {
            auxVal = EquipmentDB.GetDiminishingEffect(auxList, (int)EquipType.Boost, maxBoost);
        }
        // Boost share shrinks with mass and top speed: 30 boost, mass ratio 1 and top speed 20
        // give 30 / 30 * 0.9 = 0.9.
        stats.speedBoost = (auxVal / massRatio) / (stats.maxSpeed + 10) * 0.9f;      //Getting maxBoost bonus on speed5 module with full speed, from 3 to maxBoost bonus
        // Boost cost is the active energy cost raised by the boost percentage and truncated to
        // int, e.g. 10 with 30 boost gives 13.
        stats.speedBoostCost = (int)(EquipmentDB.GetActiveEnergyCost(auxList,(int)EquipType.Boost, shipClass) * (1f + auxVal/100f));
        //Boost cost reduction
        if (pc != null && PChar.Char.SK[(int)SK.Pilot1] == 1 && playerShip == true)
        {
            // Players with Pilot1 on their own ship pay 20% less boost energy.
            stats.speedBoostCost = stats.speedBoostCost * 0.8f;
        }


        //Stabilization
        auxVal = stats.mass / 80f;
        if (auxVal < 1)
            auxVal = 1;
        // Stabilization is the class base plus roll balance, in percent, divided by mass over 80
        // (never below 1): 50 + 30 with mass 160 gives 0.8 / 2 = 0.4.
        stats.stabilization = ((GameDefinitions.shipClassDef[shipClass-1].baseStabilization + EquipmentDB.GetEffect(auxList, (int)EquipType.RollBalance)) / 100f)/auxVal;

        // Capped at 2, so FixedUpdate never scales sideways velocity below half per step.
        if (stats.stabilization > 2)
            stats.stabilization = 2;

        //Scanner
        if (nebula)
        {
            // In nebulae scanner power drops to a third, partly restored for players by
            // Specialist2.
            stats.scannerPower /= 3;
            if (pc != null)
            {
                stats.scannerPower = (int)(stats.scannerPower * (1 + PChar.SKMod(SK.Specialist2)));
            }
        }
        // Sensor power is 1 plus a diminishing bonus capped at 0.2, later scaled by detection
        // efficiency.
        stats.sensorPower = 1f + EquipmentDB.GetDiminishingEffect(auxList, (int)EquipType.SensorPower, 0.2f);

        //Verify Spotlights
        InstalledEquipment iEq = GetInstalledEquipment((int)EquipmentID.Spotlights);
        if (iEq != null)
        {
            // A spotlight is created only when the spotlight equipment is installed; without it,
            // any old spotlight is destroyed.
            InstantiateSpotlight(iEq.rarity);
            stats.spotlightEnergyCost = EquipmentDB.GetEnergyExpend(auxList, (int)EquipType.Spotlight, true);
            // The player's saved lights-on preference is restored on each rebuild.
            if (pc && GameData.data.lightsOn == true)
                TurnSpotlightsOnOff(1);
        }
        else
        {
            stats.spotlightEnergyCost = 0;
            if (spotlightObj != null)
                Destroy(spotlightObj);
        }

        // Base cooling comes from the class; the overheat protection bonus is applied after crew
        // and perks.
        stats.weaponCooling = GameDefinitions.shipClassDef[shipClass - 1].baseWeaponCooling;          //Apply modifier

        auxVal = EquipmentDB.GetEffect(auxList, (int)EquipType.OverheatProtection) / 100f;



        for (int i = 0; i < slotHeatCap.Length; i++)
        {
            // Every slot gets the class heat cap, with no per-slot differences.
            slotHeatCap[i] = GameDefinitions.shipClassDef[shipClass - 1].weaponSlotHeat;
        }

        // Main weapon damage has a class-based cap: class 3 allows 0.10 before dividing by 100.
        maxBoost = 0.04f + (shipClass * 0.02f);
        dmgBonus = EquipmentDB.GetDiminishingEffect(auxList, (int)EquipType.MainWeaponDmg, maxBoost)/100f;

        // Flux charge capacity is rounded to whole charges.
        stats.maxFluxCharges = Mathf.RoundToInt(EquipmentDB.GetEffect(auxList, (int)EquipType.FluxChargeSpace));
        stats.miningSpeedBonus = EquipmentDB.GetEffect(auxList, (int)EquipType.MiningSpeed) / 100f;
        stats.miningLootBonus = EquipmentDB.GetEffect(auxList, (int)EquipType.MiningLoot) / 100f;
        stats.scavengeLootBonus = EquipmentDB.GetEffect(auxList, (int)EquipType.ScavengeLoot) / 100f;
        stats.scavengeTLBonus = (int)EquipmentDB.GetEffect(auxList, (int)EquipType.ScavengeTL);

        //Cargo Space
        shipData.weaponSpace = shipModel.data.weaponSpace;
        shipData.equipmentSpace = shipModel.data.equipSpace;
        cs.cargoSpace = shipModel.data.cargoSpace;
        // Cargo space gains the equipment percentage and is rounded, e.g. 100 with 20% gives 120.
        cs.cargoSpace = Mathf.RoundToInt(cs.cargoSpace * (1f + (EquipmentDB.GetEffect(auxList, (int)EquipType.CargoSpace) / 100f)));
        cs.passengerSpace = shipModel.data.passengers;

        if (pc != null)
        {
            if (shipData.isPlayerCharacter == true)
            {
                shipData.equipmentSpace = Mathf.CeilToInt(shipData.equipmentSpace * (1 + PChar.SKMod(SK.Engineer7)));
                // The player's own ship multiplies cargo by 3 plus the Specialist4 modifier, and
                // difficulty -1 multiplies it again by 4.5.
                cs.cargoSpace = Mathf.CeilToInt(cs.cargoSpace * (3 + PChar.SKMod(SK.Specialist4)));
            }

            if (GameData.data.difficulty == -1)
                cs.cargoSpace = Mathf.CeilToInt(cs.cargoSpace * 4.5f);
        }

        //Ship transform scale
        tf.localScale = new Vector3(shipModel.data.sizeScale, shipModel.data.sizeScale, shipModel.data.sizeScale);
        // Rigidbody mass is stats.mass over 100, matching the mass ratio used for boost and
        // acceleration.
        GetComponent<Rigidbody>().mass = stats.mass/100f;


        // Checked before baseHP is replaced, so a ship at full HP stays full after the rebuild.
        bool initialHPfull = false;
        if (currHP == baseHP)
            initialHPfull = true;

        // The shield hit offset follows the class effect scale.
        fXUpVector = new Vector3(0f, GameDefinitions.shipClassDef[(shipClass - 1)].FXScale, 0f);


        if (pc != null)
        {

            // Players gain class-based weapon space with Engineer9 and one extra space with perk
            // 309 up to corvette class.
            if (shipData.weaponSpace > 0 && playerShip == true)
            {
                if (PChar.Char.SK[(int)SK.Engineer9] == 1)
                {
                    shipData.weaponSpace += shipClass;
                }

                if(shipClass <= (int) ShipClassLevel.Corvette && PChar.HasPerk(309))
                {
                    shipData.weaponSpace += 1f;
                }
            }

            //Trade codex knowledge
            PChar.Char.SetTradeCodex((int)EquipmentDB.GetEffectRaw(auxList, (int)EquipType.TradeCodex));
            PChar.Char.asteroidAnalyzer = (int)EquipmentDB.GetEffectRaw(auxList, (int)EquipType.AsteroidAnalyzer);

            // Ship bonuses, character stats, ship perks (mode 1) and fleet bonuses are applied in
            // that order.
            ApplyShipBonus();
            stats.ApplyCharacter();
            ApplyPerks(1);
            ApplyFleetBonuses();

            // The camera adjusts its framing to the new class.
            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraControl>().AdjustCamera(shipClass);


            //Make shield 0 and deassign shield ECU to prevent shield activation if the player have shield but not the shield generators
            if (stats.baseShield <= 0)
            {
                stats.currShield = 0;
                energyMmt.level[(int)SSEnergy.Shield] = -3;
            }

            // Too little base energy or no energy generation also cut shield and life support to
            // -3.
            if (stats.baseEnergy < 1)
            {
                stats.currShield = 0;
                energyMmt.level[(int)SSEnergy.Shield] = -3;
                energyMmt.level[(int)SSEnergy.LifeSupport] = -3;
            }

            if (stats.energyGenerated <= 0)
            {
                stats.currShield = 0;
                energyMmt.level[(int)SSEnergy.Shield] = -3;
                energyMmt.level[(int)SSEnergy.LifeSupport] = -3;
            }


            pc.GetMainWeaponSpeed();
            AdjustSounds();
            SetThrusters(0);

            // Outside tournaments the model is unlocked in general data, and permadeath saves
            // flush temporary data.
            if(GameData.data.gameMode != (int)GameMode.Tournament)
            {
                GenData.UnlockShip(stats.modelData.id);

                if (GameData.data.permadeath)
                    GenData.FlushTempStuff();
            }

            // A change in sensor power refreshes the galaxy map and jump gates; the stored value
            // avoids refreshing on every rebuild.
            if(pc.lastSensorPower != stats.sensorPower)
            {
                if (GalaxyMap.instance != null)
                    GalaxyMap.instance.ApplyCharacterChanges();

                GameManager.instance.UpdateJumpgates();
            }
            pc.lastSensorPower = stats.sensorPower;


            // Engineer8 on the player's own ship adds 5% global efficiency.
            if (PChar.Char.SK[(int)SK.Engineer8] == 1 && playerShip == true)
            {
                stats.globalEfficiencyBonus += 0.05f;
            }

        }//If player
        else
        {
            int eqLevel = aic.Char.level;

            ApplyShipBonus();
            ApplyPerks(1);
            ApplyFleetBonuses();

            // Player fleet members receive their crew member's ship bonuses; other AI get
            // character bonuses plus HP scaling.
            if (aic.Char is PlayerFleetMember)
            {
                CrewMember cm = CrewDB.GetCrewMember((aic.Char as PlayerFleetMember).crewMemberID);
                if (cm != null)
                {
                    crew.ApplyShipBonuses(cm.GetAllSkillShipBonus(), this);
                }
            }
            else
            {
                //Stats are already applied for player fleet (At EF.GenRandomPlayerFleetMember)
                stats.ApplyAIBonus(aic.Char);
                //Min values
                float minHP = stats.baseHP * (0.26f + (0.04f * shipClass));
                //NERF
                if (stats.modelData.level > aic.Char.level)
                {
                    // AI flying models above their level lose HP in proportion, e.g. model level
                    // 20 at character level 10 halves it.
                    stats.baseHP = stats.baseHP * eqLevel / stats.modelData.level;
                }

                // HP never drops below 0.26 + 0.04 per class of the hull, e.g. 38% for class 3.
                if (stats.baseHP < minHP)
                    stats.baseHP = minHP;

                // AI baseHP is set here and set again from stats later in the method.
                baseHP = stats.baseHP;
            }



            //NERF
            dmgBonus += aic.Char.gunnerLevel * 0.02f;

            // Mercenaries guarding the player get 30% more acceleration and boost and 20 more top
            // speed.
            if (aic is AIMercenary)
            {
                AIMercenary aimerc = (aic as AIMercenary);
                if(aimerc.guardTarget != null && aimerc.guardTarget.CompareTag("Player"))
                {
                    stats.acceleration *= 1.3f;
                    stats.maxSpeed += 20;
                    stats.speedBoost *= 1.3f;
                }
            }

            // AI ships lose their thruster AudioSource here, so thruster audio calls are for the
            // player ship only.
            Destroy(thrusters.GetComponentInChildren<AudioSource>());
            // Tactics and travel speed are refreshed for the new class and stats.
            aic.Char.DefineTactics(stats.modelData.shipClass, this);
            aic.GetTravelSpeed();


            // The aggro system is created once and survives rebuilds.
            if (aic.aggro == null)
                aic.aggro = new AggroSystem(this, aic.Char.factionIndex);


            // AI drone equipment lists are rebuilt from each equipment's first effect type.
            if (activeEquips.Count > 0)
            {
                //For the repair and attack drones
                aic.repairDronesAE = new List<ActiveEquipment>();
                aic.attackDronesAE = new List<ActiveEquipment>();
                for (int i = 0; i < activeEquips.Count; i++)
                {
                    if (activeEquips[i].equipment.effects[0].type == (int)EquipType.RepairDrone)
                        aic.repairDronesAE.Add(activeEquips[i]);
                    if (activeEquips[i].equipment.effects[0].type == (int)EquipType.AttackDrone)
                        aic.attackDronesAE.Add(activeEquips[i]);
                }
            }


            // Engineer8 also grants 5% global efficiency to the player's guarded fleet ships.
            if (isAIFleet && PChar.Char.SK[(int)SK.Engineer8] == 1)
            {
                stats.globalEfficiencyBonus += 0.05f;
            }
        }//If not Player


        // Crew skill bonuses reach the ship after all other bonus sources.
        crew.ApplyShipBonuses(skillShipBonusList, this);

        BaseCharacter crewOwner;
        if (pc != null)
            crewOwner = PChar.Char;
        else
            crewOwner = aic.Char;

        // Crew trait bonuses use the ship's owner character.
        crew.ApplyTraitShipBonuses(this, aic, crewOwner);

        if (pc != null)
        {
            PChar.ApplySoloFlyingBonuses();
        }

        //Tec Drives
        if (shipData.gearChargeCount > 0)
        {
            // Each gear charge adds 0.4% global efficiency.
            stats.globalEfficiencyBonus += 0.004f * shipData.gearChargeCount;
        }


        // Efficiency is recomputed after all bonuses so the multipliers below use final values.
        crew.UpdateEfficiency();

        // Overheat protection raises cooling last, e.g. 20% turns 1.0 cooling into 1.2.
        stats.weaponCooling *= (1 + auxVal);

        SetCarrierControl(stats.modelData);

        // Energy modifiers are set after every stat is final, and the player's energy panel is
        // refreshed.
        energyMmt.SetModifier(this);

        if (pc != null)
        {
            playerUIControl.UpdateEnergyPanel();
        }

        //Last Call - Apply bonus from crew
        stats.baseEnergy *= crew.efficiency[(int)CrewStatus.Engineering];       //Power
        // Detection efficiency scales scanner power (never below 100), sensor power, warp distance
        // and warp cost.
        stats.scannerPower = (int)(stats.scannerPower * crew.efficiency[(int)CrewStatus.Detection]);
        if (stats.scannerPower < 100)
            stats.scannerPower = 100;
        stats.sensorPower *= crew.efficiency[(int)CrewStatus.Detection];  
        if (stats.sensorPower < 0)
            stats.sensorPower = 0;
        stats.warpDistance *= crew.efficiency[(int)CrewStatus.Detection];
        stats.warpCostPerSector /= crew.efficiency[(int)CrewStatus.Detection];
        // This deflection efficiency scales mining, scavenging and trade values directly.
        float crewEffLess75 = crew.efficiency[(int)CrewStatus.Deflection];
        stats.miningSpeedBonus *= crewEffLess75;
        stats.miningLootBonus *= crewEffLess75;
        stats.scavengeLootBonus *= crewEffLess75;
        stats.tradeMod *= crewEffLess75;

        // For cargo only, the factor is floored at 0.75: an efficiency of 0.6 still keeps 75% of
        // cargo space.
        if (crewEffLess75 < 0.75f)
            crewEffLess75 = 0.75f;
        cs.cargoSpace = Mathf.RoundToInt(cs.cargoSpace * crewEffLess75);


        //Health
        baseHP = stats.baseHP;

        // Ships full before the rebuild are refilled to the new maximum; others are only clamped.
        if (initialHPfull)
            currHP = baseHP;

        //Clamp values
        if (stats.currEnergy > stats.baseEnergy)
            stats.currEnergy = stats.baseEnergy;

        // Shield is clamped to the energy-scaled cap, and HP to the new max.
        if (stats.currShield > stats.baseShield * energyMmt.valueMod(1))
            stats.currShield = stats.baseShield * energyMmt.valueMod(1);

        if (currHP > baseHP)
            currHP = baseHP;

        // The armor multiplier is applied once, after all armor additions.
        armor = Mathf.RoundToInt(armor * (1 + armorMod));

        //Lean Value Max - In degrees (25 for smalls, 20 for mids, 12 for big freigthers and 0 for big)
        maxLeanValue = GameDefinitions.shipClassDef[shipClass - 1].maxLeanValue;

        //Alert: Forcing Zero for Class 5+
        if (shipClass > (int)ShipClassLevel.Frigate && maxLeanValue > 0)
        {
            // Frigates and below keep the class lean; larger classes get no lean at all.
            maxLeanValue = 0;
        }


        // Energy is recalculated now that crew efficiency and drones are final.
        CalculateEnergy();

        //Base minimal acceleration
        if (stats.acceleration <= 3)
            stats.acceleration = 3 * massRatio;

        // Minimum movement: acceleration of 3 or less becomes 3 times the mass ratio (9 for mass
        // 300), and top speed at most 4 becomes 4.
        if (stats.maxSpeed <= 4)
            stats.maxSpeed = 4;

        baseTurnSpeed = stats.turnSpeed;


        // The minimap icon is resized for the new class.
        AdjustMinimapIcon(1f);

        if (pc != null && playerShip == true)
        {
            // Player loot range grows with the Explorer level and Specialist2, and is halved in
            // nebulae.
            stats.lootDetectionRange += Mathf.RoundToInt(PChar.Explorer(true) * 10f * (1 + PChar.SKMod(SK.Specialist2) * 2f));

            if (nebula)
                stats.lootDetectionRange /= 2;

            //Perk Bonuses
            if (stats.warpCooldownTime != 0)
                stats.warpCooldownTime *= 1 - (PChar.Explorer(true) * 0.0075f);      //.75% faster warp per level

            // Warp cost falls 0.5% per Explorer level, e.g. level 20 gives 0.9 times the cost.
            stats.warpCostPerSector *= 1 - (PChar.Explorer(true) * 0.005f);

        }

        //NEw Sensor Update - Called every ship change after all job is done
        if (pc != null)
            pc.AdjustScannerRadius(stats.scannerPower);

        // Saved active equipment states are restored after the rebuild, once the new equipment
        // list exists.
        InvokeGetAESaveStates(0.11f);
    }


    /// <summary>
    /// The parameter named shipData here holds model data, not the ship's save data.
    /// </summary>
    private void SetCarrierControl(ShipModelData shipData)
    {
        CarrierControl cc;
        // Models with hangar space get a carrier control, created when missing; models without one
        // lose it.
        if (shipData.hangarShipSpace > 0)
        {
            cc = transform.GetComponent<CarrierControl>();
            bool addedCC = false;

            if (cc == null)
            {
                cc = gameObject.AddComponent<CarrierControl>();
                addedCC = true;
            }
            // Setup is told whether the component was just added.
            cc.Setup(this, shipData, addedCC);
        }
        else
        {
            cc = transform.GetComponent<CarrierControl>();

            if (cc != null)
                Destroy(cc);
        }
    }


    private void ApplyFleetBonuses()
    {
        // Mercenaries guarding someone inherit the guarded ship's model bonuses, enhancements,
        // role and crew bonuses.
        if (aic != null)
        {
            if (aic is AIMercenary && (aic as AIMercenary).guardTarget != null)
            {
                SpaceShip guardTargetSS = (aic as AIMercenary).guardTarget.GetComponent<SpaceShip>();
                ShipModelData shipModelData = guardTargetSS.stats.modelData;
                for (int i = 0; i < shipModelData.modelBonus.Length; i++)
                {
                    shipModelData.modelBonus[i].ApplyFleetShipBonus(this, 1);
                }

                if (guardTargetSS.shipData.enhancements != null)
                {
                    for (int i = 0; i < guardTargetSS.shipData.enhancements.Count; i++)
                    {
                        ShipBonusDB.Get(guardTargetSS.shipData.enhancements[i]).ApplyFleetShipBonus(this, 1);
                    }
                }

                GameDefinitions.shipRoleDef[(int)shipModelData.shipRole].ApplyFleetShipBonuses(this);

                if (guardTargetSS.skillShipBonusList != null)
                    guardTargetSS.crew.ApplyFleetShipBonuses(guardTargetSS.skillShipBonusList, this);

                guardTargetSS.crew.ApplyTraitFleetShipBonuses(this);

                // When the guarded ship is the player's, Saboteur5 adds 90 armor and player perks
                // apply fleet effects.
                if (guardTargetSS.pc != null)
                {
                    //Allied SPerk
                    if (PChar.Char.SK[(int)SK.Saboteur5] == 1)
                        armor += 90;

                    //New perks
                    for (int i = 0; i < PChar.Char.perks.Count; i++)
                    {
                        // Each perk's fleet effect is applied at level 1 and full strength.
                        PerkDB.Get(PChar.Char.perks[i].perkID).ApplyFleetEffects(this, 1, 1f);
                    }
                }
            }
        }
        else if(!shipData.isPlayerCharacter)
        {
            //Allied SPerk
            if (PChar.Char.SK[(int)SK.Saboteur5] == 1)
                armor += 90;

            //New perks
            for (int i = 0; i < PChar.Char.perks.Count; i++)
            {
                // Player-controlled ships that aren't the player character get the same player
                // fleet bonuses.
                PerkDB.Get(PChar.Char.perks[i].perkID).ApplyFleetEffects(this, 1, 1f);
            }
        }
    }


    /// <summary>
    /// Returns the first installed entry with this id, or null.
    /// </summary>
    InstalledEquipment GetInstalledEquipment(int equipmentID)
    {
        List<InstalledEquipment> auxList = shipData.equipments;
        for (int i = 0; i < auxList.Count; i++)
        {
            if (auxList[i].equipmentID == equipmentID)
            {
                return auxList[i];
            }
        }
        return null;
    }

    public void EWarpRepair()
    {
        // The heal is rounded to whole HP, e.g. 1000 HP with 0.25 gives 250, and clamped at max.
        currHP += Mathf.RoundToInt(baseHP * stats.eWarpRepair);

        if (currHP > baseHP)
            currHP = baseHP;
    }

    /// <summary>
    /// Pre-ship bonuses run in order: role, manufacturer faction, model, enhancements, then perk
    /// pre-effects; the enhancement boost total is summed last for the later bonus calls.
    /// </summary>
    public void ApplyPreShipBonus(List<InstalledEquipment> equips, BaseCharacter character)
    {
        GameDefinitions.shipRoleDef[(int)stats.modelData.shipRole].ApplyPreShipBonuses(this);
        ShipBonus[] bonus = FactionDB.GetFaction((int)stats.modelData.manufacturer).shipBonuses;

        if (bonus != null)
        {
            for (int i = 0; i < bonus.Length; i++)
            {
                bonus[i].ApplyPreBonus(this, 1, 1f);
            }
        }

        bonus = stats.modelData.modelBonus;
        if (bonus != null)
        {

            for (int i = 0; i < bonus.Length; i++)
            {
                bonus[i].ApplyPreBonus(this, 1, 1f);
            }
        }

        if (shipData.enhancements != null)
        {
            for (int i = 0; i < shipData.enhancements.Count; i++)
            {
                ShipBonusDB.Get(shipData.enhancements[i]).ApplyPreBonus(this, 1, 1f);
            }
        }


        //New Perks
        List<CharPerk> perks = character.perks;
        if (perks != null)
        {
            for (int i = 0; i < perks.Count; i++)
            {
                PerkDB.Get(perks[i].perkID).ApplyPreEffects(this, perks[i].level, 1f);
            }
        }

        // ApplyCharacterShipBonus and ApplyShipBonus scale enhancements by 1 plus this value.
        stats.enhancementModBonus += EquipmentDB.GetEffect(equips, (int)EquipType.EnhancementBoost);
    }

    /// <summary>
    /// Applies the same bonus sources as ApplyShipBonus to the character instead of the ship.
    /// </summary>
    public void ApplyCharacterShipBonus(BaseCharacter baseCharacter)
    {
        GameDefinitions.shipRoleDef[(int)stats.modelData.shipRole].ApplyCharacterBonuses(baseCharacter);
        ShipBonus[] bonus = FactionDB.GetFaction((int)stats.modelData.manufacturer).shipBonuses;

        if (bonus != null)
        {
            for (int i = 0; i < bonus.Length; i++)
            {
                bonus[i].ApplyBonus(baseCharacter, 1, 1f);
            }
        }

        bonus = stats.modelData.modelBonus;
        if (bonus != null)
        {

            for (int i = 0; i < bonus.Length; i++)
            {
                bonus[i].ApplyBonus(baseCharacter, 1, 1f);
            }
        }

        if (shipData.enhancements != null)
        {
            for (int i = 0; i < shipData.enhancements.Count; i++)
            {
                //Apply AFTER enhancement mod is defined.
                ShipBonusDB.Get(shipData.enhancements[i]).ApplyBonus(baseCharacter, 1, 1f + stats.enhancementModBonus);
            }
        }
    }

    /// <summary>
    /// Enhancements are scaled by 1 plus the enhancement boost, e.g. 0.2 boost gives 1.2 strength.
    /// </summary>
    public void ApplyShipBonus()
    {
        GameDefinitions.shipRoleDef[(int)stats.modelData.shipRole].ApplyShipBonuses(this);
        ShipBonus[] bonus = FactionDB.GetFaction((int)stats.modelData.manufacturer).shipBonuses;

        if (bonus != null)
        {
            for (int i = 0; i < bonus.Length; i++)
            {
                bonus[i].ApplyBonus(this, 1, 1f);
            }
        }

        bonus = stats.modelData.modelBonus;
        if (bonus != null)
        {

            for (int i = 0; i < bonus.Length; i++)
            {
                bonus[i].ApplyBonus(this, 1, 1f);
            }
        }

        if (shipData.enhancements != null)
        {
            for (int i = 0; i < shipData.enhancements.Count; i++)
            {
                //Apply AFTER enhancement mod is defined.
                ShipBonusDB.Get(shipData.enhancements[i]).ApplyBonus(this, 1, 1f + stats.enhancementModBonus);
            }
        }
    }

    /// <summary>
    /// Mode 1 applies ship perk effects and mode 2 character perk effects; other modes do nothing.
    /// </summary>
    public void ApplyPerks(int mode)
    {
        float multiplier = 1;

        List<CharPerk> perks = null;

        if (pc)
        {
            // A player-controlled ship that isn't the player character gets no perks here.
            if (!shipData.isPlayerCharacter)
                return;

            // Story mode applies player perks at 60% strength.
            perks = PChar.Char.perks;

            //Alert: Character Stat Debuff for newGames
            if (GameData.data.gameMode == (int)GameMode.Story)
                multiplier = 0.6f;
        }

        // When AI control is present its character's perks are used.
        if (aic)
        {
            perks = aic.Char.perks;
        }

        // Without perks there is nothing to apply.
        if (perks == null || perks.Count == 0)
            return;

        //Ship Effects Sum it to the main values
        if (mode == 1)
        {
            for (int i = 0; i < perks.Count; i++)
            {
                PerkDB.Get(perks[i].perkID).ApplyEffects(this, perks[i].level, multiplier);
            }
        }

        //Character Effects - Overrride if any
        if (mode == 2)
        {
            for (int i = 0; i < perks.Count; i++)
            {
                Perk prk = PerkDB.Get(perks[i].perkID);

                if (pc)
                {
                    prk.ApplyCharEffects(PChar.Char, multiplier);
                }
                else
                {
                    prk.ApplyCharEffects(aic.Char, multiplier);
                }
            }
        }
    }

    /// <summary>
    /// Only mercenary AI checks collisions for docking.
    /// </summary>
    public override void VerifyShipCollision(Entity otherEntity)
    {
        if(aic && aic is AIMercenary)
        {
            (aic as AIMercenary).VerifyDockingCollision(otherEntity);
        }
    }

    /// <summary>
    /// Mode 0 is top speed, 1 boost, 2 crit chance and 3 crit damage; with no charges, or any other
    /// mode, it returns 1. For example a 0.15 top speed bonus returns 1.15.
    /// </summary>
    public float GetFluxBonus(int mode)
    {
        if(fluxChargeSys.charges <= 0)
        {
            return 1;
        }

        float bonus = 1;

        //Separated Channels
        if (mode == 0)
        {
            bonus += stats.flux_maxSpeedBonus;
        }
        if (mode == 1)
        {
            bonus += stats.flux_speedBoostBonus;
        }
        if (mode == 2)
        {
            bonus += stats.flux_critChanceBonus;
        }
        if (mode == 3)
        {
            bonus += stats.flux_critDamageBonus;
        }

        return bonus;
    }
}
