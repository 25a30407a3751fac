/*
 * Drives a computer-controlled ship: it generates the ship's weapons, equipment and loot, and then
 * each frame it travels, flees, strafes, makes hit-and-run passes, mines or repairs. Update runs
 * three staggered timers. A reaction-time tick calls SetActions to pick targets and destinations,
 * a half-second tick scans nearby objects and toggles active equipment, and a third-of-a-second
 * tick handles minimap visibility, repair drones and aim drift. Movement routines only store a
 * throttle request in acceleration, which FixedUpdate applies once. Obstacle checks set a detour
 * wayPoint that every movement routine serves before its own goal. InstallWeapons builds weapon
 * objects from the weapon list that ConfigureAI fills.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIControl : MonoBehaviour
{
    /// <summary>
    /// Character record that supplies level, rank, faction, role and saved ship data. Awake tests
    /// its runtime type to set isPlayerFleet, and SaveCharData writes the ship's live state back
    /// into it.
    /// </summary>
    public AICharacter Char = new AICharacter();
    /// <summary>
    /// Seconds between SetActions ticks in Update. Start draws the first tick between 0.1 and this
    /// value, which staggers ships that spawn together.
    /// </summary>
    public float reactionTime = 2f;
    /// <summary>
    /// Preferred engagement range, recomputed from weapon ranges by InstallWeapons and
    /// SetDesiredDistance; the tactics chase above it and back off well below it. currWeaponSpeed
    /// is the projectile speed of the first regular weapon, or -1 when there is none.
    /// </summary>
    public float desiredDistance = 20f, currWeaponSpeed;
    /// <summary>
    /// target is the transform being attacked, repaired or mined, and null means the ship is
    /// travelling. prevTarget keeps whatever SetNewTarget last replaced.
    /// </summary>
    public Transform target, prevTarget;
    public Entity targetEntity;
    /// <summary>
    /// Re-acquired by SetActions whenever the ship has no target and this one is not cloaked. It is
    /// also exempt from the 500-unit give-up distance and the safe-zone check.
    /// </summary>
    public Transform mainTarget;
    public ShipType shipType = new ShipType();
    /// <summary>
    /// Travel goal used while no target is held. Vector3.zero marks "no destination" everywhere in
    /// this class.
    /// </summary>
    public Vector3 destination;
    protected int nextEvade = 1;
    [SerializeField]
    protected Vector3 wayPoint = Vector3.zero;    
    /// <summary>
    /// Built in Start from the ship and faction. SetNewTarget adds to it, ForgetTarget removes from
    /// it, and BroadcastSignal uses the result of Add to decide whether an ally joins in.
    /// </summary>
    public AggroSystem aggro;
    public ScanSystem objectsScan;
    /// <summary>
    /// Active-equipment entries that launch drones. Drone status is read from index 0 only, and all
    /// entries are deployed or recalled together.
    /// </summary>
    public List<ActiveEquipment> repairDronesAE = new List<ActiveEquipment>();
    public List<ActiveEquipment> attackDronesAE = new List<ActiveEquipment>(); 
    public bool aiStartedFight, debug, hasBothWeaponTypes;
    /// <summary>
    /// Number of SetActions ticks during which a held target may not be swapped. SetNewTarget sets
    /// it to 2 after a switch.
    /// </summary>
    public int changeTargetTime;
    public bool repairingTarget, mining, canRepair, canDealDmg;
    public bool isPlayerFleet, holdingFire;
    /// <summary>
    /// Reaction ticks left during which SetNewTarget refuses any new target. ReduceNotAttackingTime
    /// counts it down once per SetActions tick.
    /// </summary>
    protected int notAttackingTime;
    public virtual int NotAttackingTime
    {
        get
        {
            // While holdingFire is set, the getter reports 99 whatever the stored count is, so
            // SetNewTarget keeps refusing targets until the flag clears.
            return !holdingFire ? notAttackingTime : 99;
        }
        set
        {
            notAttackingTime = value;
        }
    }
    protected void ReduceNotAttackingTime()
    {
        // Stops at zero, so extra ticks never push the counter negative.
        if (notAttackingTime > 0) { notAttackingTime--; }
    }
    protected virtual float destCheckRange
    {
        get
        {
            // Arrival radius for TravelToDestination, which grows with ship class: class 3 gives
            // 30 + 3 * 5 = 45 units.
            return 30 + ss.shipClass * 5;
        }
    }
    /// <summary>
    /// Countdown in seconds to the next SetActions tick. count2 and countScan drive the two faster
    /// periodic ticks in Update.
    /// </summary>
    protected float count = 0.1f;
    protected Transform tf;
    /// <summary>
    /// Scene object placed at the target plus aim error and lead. The ship turns toward its
    /// position, GetAimPoint reports it, and Die destroys it.
    /// </summary>
    protected GameObject aimTarget;
    /// <summary>
    /// Escape point for the hit-and-run tactic. It is created lazily on first use and destroyed in
    /// Die.
    /// </summary>
    protected GameObject moveTarget;
    protected GameObject Player;
    protected SpaceShip ss;
    protected GameManager gameManager;
    Transform weaponsTransform, weaponSlotsTransform, hitTrans;
    Rigidbody rb;
    PlayerControl pc;
    RaycastHit hit, hit2;
    protected Quaternion targetRotation;
    protected CargoSystem cs;
    float evadeTime;
    float aimErrorX, aimErrorZ;
    float lastTargetDistance;
   
    /// <summary>
    /// evade is the current strafe direction (-1, 0 or 1). obstacleEvade is the side, +1 or -1, on
    /// which detour waypoints are placed; ChangeObstacleEvade flips it every five seconds.
    /// </summary>
    int evade = 0, obstacleEvade = 1;
    bool tacticFired = false;
    bool hasTurrets = false;
    bool standBy = true;
    int aimErrorXPlus, aimErrorZPlus;
    /// <summary>
    /// Hit-and-run phase: 1 attacks head on, 2 breaks away toward moveTarget.
    /// </summary>
    int tacticPhase = 1;
    /// <summary>
    /// SetActions ticks left before SetDesiredDistance runs again. It resets to 3, so the distance
    /// is refreshed every third tick.
    /// </summary>
    int delayedActionsCountdown = 3;
    /// <summary>
    /// verifyObstacleRange is the look-ahead length of obstacle casts, obstacleVerifyTime the
    /// seconds between casts, getObstacleCount the countdown to the next cast, and rayCastCount the
    /// thin rays cast since the last sphere cast.
    /// </summary>
    float verifyObstacleRange = 0, obstacleVerifyTime = 0.1f, getObstacleCount = 0, rayCastCount = 0;
    float shipWidth = 0;
    float noBoostTime = 0;
    protected bool avoidPlayer;
    protected bool hailing = false;
    protected float count2 = 0, countScan = 0;
    /// <summary>
    /// Hit distance below which a fresh detour obstacle counts as touching. In that case
    /// VerifyObstacle does not clear the waypoint it just set.
    /// </summary>
    float touchingRange;
    protected float broadcastRange;
    /// <summary>
    /// Weapon and equipment budget that did not fit the hull. GetOverpoint spends it as extra
    /// rarity on the items being installed.
    /// </summary>
    int overPoints = 0;
    /// <summary>
    /// Obstacle hit distance under which VerifyObstacle brakes a moving ship.
    /// </summary>
    protected float breakRange;
    protected bool fireTriggerReady = true;
    protected bool canBroadcast = true;
    /// <summary>
    /// Number of SetNewDestination calls to skip after arriving, which keeps the ship parked for a
    /// few reaction ticks.
    /// </summary>
    protected int stayAtDestinationTurns = 0;
    protected Entity hitEntity;
    protected bool firingBeamWeapon = false;
    /// <summary>
    /// Throttle request for the next physics step, from -1 to 1. FixedUpdate applies it once and
    /// zeroes it, so a routine must set it again every frame it wants thrust.
    /// </summary>
    float acceleration = 0;
    /// <summary>
    /// Extra sideways offset added to each new detour, so repeated hits push waypoints further out.
    /// It grows by 5 per waypoint and decays on each reaction tick.
    /// </summary>
    float sidePlus = 0;
   

    private void Awake()
    {
        // Caches components before Start runs, so Start and ConfigureAI find ss, cs and rb
        // assigned. ConfigureAI still falls back to GetComponent if ss is missing.
        tf = transform;
        rb = GetComponent<Rigidbody>();
        ss = GetComponent<SpaceShip>();
        cs = GetComponent<CargoSystem>();
        if (Char is PlayerFleetMember) { isPlayerFleet = true; } else { isPlayerFleet = false; }
    }

    protected virtual void Start()
    {
        // Player and pc stay null when no object is tagged Player. The distance checks in Update,
        // SetActions and Die are skipped in that case.
        Player = GameObject.FindGameObjectWithTag("Player");
        if (Player != null) { pc = Player.GetComponent<PlayerControl>(); }
        weaponSlotsTransform = tf.Find("WeaponSlots");
        aggro = new AggroSystem(ss, Char.factionIndex);
        objectsScan = new ScanSystem(transform, this, Char.factionIndex);
        // Random first delays desynchronise the reaction tick and the misc tick across ships
        // spawned in the same frame.
        count = Random.Range(0.1f, reactionTime);
        count2 = Random.Range(0.1f, 0.3f);
        weaponsTransform = tf.Find("Weapons");
        // Pilots of level 4 or lower permanently lose half their strafe speed on this ship.
        if (Char.pilotLevel <= 4) { ss.stats.strafeSpeed = ss.stats.strafeSpeed / 2; }
        // Look-ahead grows with class and top speed and is capped at 150. For example, class 2
        // with max speed 60 gives 2 * 20 + 60 = 100.
        verifyObstacleRange = ss.shipClass * 20 + ss.stats.maxSpeed;
        if (verifyObstacleRange > 150) { verifyObstacleRange = 150; }
        breakRange = 20 + ss.shipClass * 5;
        // Faction 3 gets a negative brake range, so VerifyObstacle's hit.distance < breakRange
        // test never brakes it.
        if (Char.factionIndex == 3) { breakRange = -10; }
        // A scale of 1 gives 2 + 4 = 6 units.
        touchingRange = 2 + 4 * transform.localScale.x;
        getObstacleCount = Random.Range(0, obstacleVerifyTime);
        rayCastCount = Random.Range(0f, 4f);
        broadcastRange = ss.stats.scannerPower;
        if (aimTarget == null) { aimTarget = new GameObject(); }
        // Parents the aim object under TempObjects/DummyTargets. FindGameObjectWithTag returns
        // null when no such tagged object exists, and this line then throws.
        aimTarget.transform.SetParent(GameObject.FindGameObjectWithTag("TempObjects").transform.Find("DummyTargets"));
        aimTarget.name = "AI aim target";
        // Random starting directions for the two aim-error axes; CalculateAimError reverses them
        // at the noise bounds.
        aimErrorXPlus = -1;
        if (Random.Range(0, 2) == 1) { aimErrorXPlus = 1; }
        aimErrorZPlus = -1;
        if (Random.Range(0, 2) == 1) { aimErrorZPlus = 1; }
        gameManager = GameManager.instance;
        // A target assigned before Start is kept only if ShouldEngageEnemy approves, judged on the
        // target's level (the player's character level or the other AI's level, default 1) and
        // ship class. A refused target is cleared. The minimap icon is refreshed for a kept player
        // target and for any refused one.
        if (target != null)
        {
            SpaceShip targetShip = targetEntity as SpaceShip;
            int targetLevel = 1;
            bool isPlayer = target.CompareTag("Player");
            if (isPlayer) { targetLevel = PChar.Char.level; }
            else if (target.GetComponent<AIControl>()) { targetLevel = target.GetComponent<AIControl>().Char.level; }
            if (ShouldEngageEnemy(targetLevel, (int)targetShip.stats.modelData.shipClass, isPlayer))
            {
                if (isPlayer) { ss.AdjustMinimapIcon(1); }
            }
            else { target = null; targetEntity = null; ss.AdjustMinimapIcon(1); }
        }
        // An HPstatus of -1 means no saved state, so the ship starts full, with the shield scaled
        // by energy management. Otherwise the saved values are restored and each is clamped to its
        // base maximum.
        if (Char.shipData.HPstatus == -1)
        {
            ss.currHP = ss.stats.baseHP;
            ss.stats.currEnergy = ss.stats.baseEnergy;
            ss.stats.currShield = ss.stats.baseShield * ss.energyMmt.valueMod(1);
        }
        else
        {
            ss.currHP = Char.shipData.HPstatus;
            ss.stats.currEnergy = Char.shipData.energyStatus;
            ss.stats.currShield = Char.shipData.shieldStatus;
            if (ss.currHP > ss.baseHP) { ss.currHP = ss.baseHP; }
            if (ss.stats.currEnergy > ss.stats.baseEnergy) { ss.stats.currEnergy = ss.stats.baseEnergy; }
            if (ss.stats.currShield > ss.stats.baseShield) { ss.stats.currShield = ss.stats.baseShield; }
        }
        // A travel speed of 0 means none has been assigned yet, so one is derived from the ship
        // class.
        if (Char.travelSpeed == 0) { Char.DefineTravelSpeed(ss.shipClass); }
        // Flips the detour side every five seconds, so a ship stuck on one obstacle eventually
        // tries the other side.
        InvokeRepeating("ChangeObstacleEvade", 5f, 5f);
    }

    protected void ChangeObstacleEvade()
    {
        obstacleEvade *= -1;
    }

    protected int GetOverpoint()
    {
        // Spends at most 2 + rank points per call. With 7 stored and rank 1, the call returns 3
        // and leaves 4 for later items.
        int ret = overPoints;
        if (ret > 2 + Char.rank) { ret = 2 + Char.rank; }
        overPoints -= ret;
        return ret;
    }

    /// <summary>
    /// Scans at most the first 50 equipped weapons. Beam presence, regular presence and the first
    /// regular projectile speed decide hasBothWeaponTypes, firingBeamWeapon and the lead speed used
    /// by AimAtTarget.
    /// </summary>
    private void GetWeaponSpeedAndTypes()
    {
        List<EquipedWeapon> wList = ss.shipData.weapons;
        List<TWeapon> weaponList = GameData.data.weaponList;
        currWeaponSpeed = -1;
        int i;
        bool hasBeamWeapon = false;
        bool hasRegularWeapon = false;
        for (i = 0; i < wList.Count && i < 50; i++)
        {
            if (weaponList[wList[i].weaponIndex].compType == WeaponCompType.BeamWeaponObject) { hasBeamWeapon = true; }
            if (weaponList[wList[i].weaponIndex].compType == WeaponCompType.WeaponObject)
            {
                hasRegularWeapon = true;
                if (currWeaponSpeed == -1) { currWeaponSpeed = weaponList[wList[i].weaponIndex].speed; }
            }
        }
        // Ships with both kinds alternate between them through Update and CanFireWeaponType.
        // Beam-only ships fire beams permanently.
        if (hasBeamWeapon & hasRegularWeapon) { hasBothWeaponTypes = true; } else { hasBothWeaponTypes = false; }
        if (hasBeamWeapon && !hasRegularWeapon) { firingBeamWeapon = true; } else { firingBeamWeapon = false; }
    }

    public SpaceShip GetSS()
    {
        return ss;
    }

    /// <summary>
    /// Builds the loadout. It rolls missing skill levels, grants perks to ranked characters and
    /// picks a hull. It then generates weapons and equipment unless the character already carries
    /// them (fleet members always keep theirs), and sizes loot from level, class, rank and combat
    /// power. Budget that overflows the hull becomes overPoints, which raises item rarity through
    /// GetOverpoint. Weapons come before equipment because overPoints carries over between them.
    /// </summary>
    public virtual void ConfigureAI()
    {
        if (ss == null) { ss = transform.GetComponent<SpaceShip>(); }
        bool hasMissiles = false, enhancedJamming = false, repair = false;
        float equipPoints = 0;
        // A negative level means "not set yet". For example, level 30 at full combat power draws
        // from 4 up to 11, truncated and clamped to 1..20. Ranked characters are forced to full
        // combat power first, which also affects the later weapon, loot and audacity maths.
        if (Char.pilotLevel < 0)
        {
            if (Char.rank > 0) { shipType.combatPower = 1f; }
            float minVal = 1;
            if (shipType.combatPower >= 0.8f) { minVal = Char.level / 10 + 1; }
            float randVal = Random.Range(minVal, Char.level / 3 + 1) * shipType.combatPower;
            Char.pilotLevel = Mathf.Clamp((int)randVal, 1, 20);
        }
        if (Char.gunnerLevel < 0)
        {
            float minVal = 1;
            if (shipType.combatPower >= 0.8f) { minVal = Char.level / 10 + 1; }
            float randVal = Random.Range(minVal, Char.level / 3 + 1) * shipType.combatPower;
            Char.gunnerLevel = Mathf.Clamp((int)randVal, 1, 20);
        }
        // Perks are granted only when the character has none and SteamStats.active is set. Rank 1
        // and above get a base set, rank 2 adds more, and levels 50 and 55 unlock further perks
        // within each rank.
        if (Char.perks == null && SteamStats.active)
        {
            if (Char.perks == null) { Char.perks = new List<CharPerk>(); }
            if (Char.rank > 0)
            {
                Char.perks.Add(new CharPerk(120));
                if (Char.level >= 50)
                {
                    Char.perks.Add(new CharPerk(312));
                    Char.perks.Add(new CharPerk(313));
                    if (Char.level >= 55)
                    {
                        Char.perks.Add(new CharPerk(130));
                        Char.perks.Add(new CharPerk(201));
                    }
                }
            }
            if (Char.rank > 1)
            {
                Char.perks.Add(new CharPerk(101));
                Char.perks.Add(new CharPerk(141));
                if (Char.level >= 50)
                {
                    Char.perks.Add(new CharPerk(140));
                    Char.perks.Add(new CharPerk(311));
                    if (Char.level >= 55) { Char.perks.Add(new CharPerk(200)); }
                }
            }
        }
        ShipModelData shipModelData;
        // A negative model ID means the hull is chosen from shipType. A preset hull of cruiser
        // class or larger also ignores asteroid obstacles in VerifyObstacle.
        if (Char.shipData.shipModelID < 0)
        {
            shipModelData = Char.DefineShipModel(shipType);
        }
        else
        {
            shipModelData = ShipDB.GetModel(Char.shipData.shipModelID);
            Char.shipData.shipModelID = shipModelData.id;
            if ((int)shipModelData.shipClass >= (int)ShipClassLevel.Cruiser) { Char.ignoreAsteroidObstacles = true; }
        }
        ss.shipData.shipModelID = shipModelData.id;
        ShipClassLevel shipClass = shipModelData.shipClass;
        int minDamage = 1, maxDamage = 2;
        // Non-fleet hulls above cruiser with no weapons may copy a faction dreadnought build. Only
        // the non-empty parts of the build are taken, and copied cargo also replaces the cargo
        // system's list.
        if (!isPlayerFleet && (int)shipModelData.shipClass > (int)ShipClassLevel.Cruiser && Char.shipData.weapons.Count == 0)
        {
            Faction faction = FactionDB.GetFaction(Char.factionIndex);
            if(shipModelData.shipClass == ShipClassLevel.Dreadnought && faction.dreadnoughtBuilds.Length > 0)
            {
                int decidedIndex = Random.Range(0, faction.dreadnoughtBuilds.Length);
                if (faction.dreadnoughtBuilds[decidedIndex].weapons.Count > 0) { Char.shipData.weapons = faction.dreadnoughtBuilds[decidedIndex].weapons; }
                if (faction.dreadnoughtBuilds[decidedIndex].equipments.Count > 0) { Char.shipData.equipments = faction.dreadnoughtBuilds[decidedIndex].equipments; }
                if (faction.dreadnoughtBuilds[decidedIndex].cargo.Count > 0) { Char.shipData.cargo = faction.dreadnoughtBuilds[decidedIndex].cargo; cs.cargo = Char.shipData.cargo; }
            }
        }
        if (isPlayerFleet || Char.shipData.weapons.Count > 0) { ss.shipData.weapons = Char.shipData.weapons; }
        else
        {
            // Example at level 20 and combat power 1: minDamage = 5, and maxDamage = 5 + 1 + 20 /
            // 3 = 12 with integer division.
            minDamage = (int)((Char.level / 5 + 1) * shipType.combatPower);
            minDamage = Mathf.Clamp(minDamage, 1, 10);
            maxDamage = minDamage + 1 + Char.level / 3;
            // Example at level 20, class 2, rank 0: 20 / 4 * 1.2 + 2 - 1 = 7. Because that is not
            // below 4, rank would multiply it by 1 + 0.3 * rank instead of adding to it.
            // Difficulty is added next.
            float airPoints = (float)Char.level / 4 * (0.8f + (int)shipClass * 0.2f) + (int)shipClass - 1;
            if (airPoints < 4) { airPoints += Char.rank; } else { airPoints = airPoints * (1f + 0.3f * Char.rank); }
            airPoints += GameData.data.difficulty; // difficulty factor
            if ((int)shipClass >= (int)ShipClassLevel.Frigate && airPoints < (int)shipClass * 1.5f) { airPoints = (int)shipClass * 1.5f; } // Helps AI ships with overweapon potential, such as Frigates and Dreadnoughts
            airPoints = airPoints * shipType.combatPower;
            // Points beyond the hull's weapon space are banked as overPoints. For example, 7
            // points with 5 space banks 2 and clamps the budget to 5; a hull with no weapon space
            // gets no budget at all.
            if (airPoints > shipModelData.weaponSpace) { overPoints = (int)(airPoints - shipModelData.weaponSpace); }
            airPoints = Mathf.Clamp(airPoints, 1, shipModelData.weaponSpace);
            if (shipModelData.weaponSpace == 0) { airPoints = 0; }
            TWeapon weap;
            // Corvettes and smaller hulls ask GetRandomWeaponForAI for the big weapon with this
            // size restriction.
            bool fewSizes = ((int)shipClass <= (int)ShipClassLevel.Corvette);
            // Each bonus stacks. A rank-2 character at level 50 or above with maxDamage 12 goes 12
            // -> 15 -> 20 -> 24. Characters of level 6 or below are then capped at 4 if they
            // reached 5.
            if (Random.Range(1, 11) <= 3 || Char.rank > 0) { maxDamage = Mathf.RoundToInt(maxDamage * 1.2f) + 1; }
            if (Char.rank == 2) { maxDamage = Mathf.RoundToInt(maxDamage * 1.2f) + 2; }
            if (Char.rank > 0 && Char.level >= 50) { maxDamage = Mathf.RoundToInt(maxDamage * 1.2f); }
            if (Char.level <= 6 && maxDamage >= 5) { maxDamage = 4; }
            // Roles:
            // 0 = combat | 1 = repair | 2 = asteroid miner

            // Splitting weapon points beetween categories
            // Repair has priority, followed by PD
            float repWeaponPts = 0;
            TWeapon repairWeapon = null;
            float pdWeaponPts = 0;
            TWeapon pdWeapon = null;
            TWeapon specialWeapon = null;
            float combatWeaponPts = 0;
            int spinalMounts = 0;
            TWeapon spinalWeapon = null;
            // Below level 11 every point goes to combat weapons. Above it, corvettes and larger
            // hulls reserve point-defence points (at most 40% of the budget), and repair-role
            // ships reserve 1 to 6 repair points before the rest goes to point defence.
            if (Char.level > 10)
            {
                if ((int)shipModelData.shipClass >= (int)ShipClassLevel.Corvette)
                {
                    pdWeaponPts = Mathf.Clamp(shipModelData.GetPDTurretCount(), 0, airPoints * 0.4f);
                    if (Char.behavior.role == 1)
                    {
                        repWeaponPts = Mathf.Clamp(airPoints * 0.4f, 1, 6); // Find a repair weapon up to 6 space to install at least one
                        pdWeaponPts = airPoints - repWeaponPts;
                        if (pdWeaponPts > shipModelData.GetPDTurretSpace()) { pdWeaponPts = shipModelData.GetPDTurretSpace(); } // So that there's no extra space to be wasted
                    }
                    else
                    {
                        combatWeaponPts = airPoints - pdWeaponPts;
                        // Three times in ten, combat ships fold the point-defence share back into
                        // combat weapons and install no point defence.
                        if (Random.Range(1, 11) <= 3)
                        {
                            combatWeaponPts += pdWeaponPts;
                            pdWeaponPts = 0;
                        }
                    }
                    // Combat frigates and larger hulls whose first weapon slot is a spinal mount
                    // get a faction spinal weapon; a second spinal slot at index 1 gets a copy.
                    if (Char.behavior.role == 0 && (int)shipModelData.shipClass >= (int)ShipClassLevel.Frigate && shipModelData.weaponSpace > 0)
                    {
                        WeaponTurret tur = shipModelData.weaponSlotsGO.GetChild(0).GetComponent<WeaponTurret>();
                        if (tur && tur.spinalMount)
                        {
                            spinalMounts = 1;
                            spinalWeapon = FactionDB.GetFaction(Char.factionIndex).GetSpinalMountWeapon(maxDamage);
                            tur = shipModelData.weaponSlotsGO.GetChild(1)?.GetComponent<WeaponTurret>();
                            if (tur && tur.spinalMount) { spinalMounts = 2; }
                        }
                    }
                }
                else
                {
                    if (Char.behavior.role == 1) { repWeaponPts = airPoints; }
                    else { combatWeaponPts = airPoints; }
                }
                if (repWeaponPts >= 1) { repairWeapon = GameData.data.GetRandomRepairWeapon(maxDamage); }
                if (pdWeaponPts >= 1)
                {
                    pdWeapon = GameData.data.GetRandomPDWeapon(pdWeaponPts, maxDamage, Char.factionIndex);
                    // When the chosen point-defence weapon needs more than one space, a one-space
                    // fallback is drawn for slots too small for it.
                    if (pdWeapon.space > 1) { specialWeapon = GameData.data.GetRandomPDWeapon(1, maxDamage, Char.factionIndex); }
                    else { specialWeapon = pdWeapon; }
                }
            }
            else { combatWeaponPts = airPoints; }
            // Regular weapons
            TWeapon bigWeapon = GameData.data.GetRandomWeaponForAI(combatWeaponPts, minDamage, maxDamage, false, false, false, false, true, fewSizes, Char.factionIndex);
            TWeapon medWeapon;
            // A missile big weapon doubles as the medium weapon. Otherwise a second weapon is
            // drawn with half the points and half the damage range.
            if (bigWeapon.type == WeaponType.Missile)
            {
                medWeapon = bigWeapon;
            }
            else
            {
                medWeapon = GameData.data.GetRandomWeaponForAI(combatWeaponPts / 2, minDamage / 2, maxDamage / 2, false, true, false, false, true, false, Char.factionIndex);
            }
            bool done = false;
            bool installedFirstCombatWeapon = false;
            if (spinalMounts > 0)
            {
                InstallWeapon(spinalWeapon, 0, GetOverpoint(), 0, shipModelData, 0);
                if (spinalMounts == 2) { InstallWeapon(spinalWeapon, 1, GetOverpoint(), 0, shipModelData, 0); }
                installedFirstCombatWeapon = true;
                if (spinalWeapon.ammo.itemID >= 0)
                {
                    // Stores enough ammunition to weigh about 3 units. Ammo weighing 0.25 per unit
                    // gives 12 rounds.
                    int q = (int)(3 / ItemDB.GetItem(spinalWeapon.ammo.itemID).weight);
                    cs.StoreItem(3, spinalWeapon.ammo.itemID, 1, q, 0, -1, -1);
                }
            }
            int failsafesCount = 0;
            // Each pass spends points in priority order (repair, then point defence, then combat)
            // until all three fall below 1. The 40-pass cap bounds the loop when installs keep
            // failing.
            while (!done && failsafesCount < 40)
            {
                weap = null;
                sbyte weapMountingPoint = -1;
                if (repWeaponPts >= 1)
                {
                    weap = repairWeapon;
                    repWeaponPts -= weap.space;
                    InstallWeapon(weap, -1, GetOverpoint(), 0, shipModelData, -1);
                }
                else if (pdWeaponPts >= 1)
                {
                    int overPoint = GetOverpoint();
                    // When the full point-defence weapon finds no slot, the one-space fallback is
                    // installed on the same overpoint. Its space is deducted whether or not that
                    // install succeeds.
                    if (InstallWeapon(pdWeapon, -1, overPoint, 0, shipModelData, 1)) { pdWeaponPts -= pdWeapon.space; weap = pdWeapon; }
                    else { InstallWeapon(specialWeapon, -1, overPoint, 0, shipModelData, 1); pdWeaponPts -= specialWeapon.space; weap = specialWeapon; }
                }
                else if (combatWeaponPts >= 1)
                {
                    // The first combat weapon is always the big one and goes to slot 0. Later
                    // picks are big six times in ten and medium otherwise.
                    if (!installedFirstCombatWeapon || Random.Range(1, 11) <= 6)
                    {
                        weap = bigWeapon;
                        if (!installedFirstCombatWeapon) { weapMountingPoint = 0; }
                        installedFirstCombatWeapon = true;
                    }
                    else { weap = medWeapon; }

                    // Half the time, a slow-firing weapon that fits twice is mounted as a pair on
                    // slots 1 and 2. Non-beam pairs fire half a second apart. Together with the
                    // deduction below, the pair costs twice its space.
                    if (Random.Range(1, 11) <= 5 && weap.space * 2 <= combatWeaponPts && weap.rateOfFire < 0.8f && spinalMounts == 0)
                    {
                        float timeOffset = 0;
                        if (weap.compType == WeaponCompType.BeamWeaponObject) { timeOffset = 0; } else { timeOffset = 0.5f; }
                        InstallWeapon(weap, 1, GetOverpoint(), 0, shipModelData, -1);
                        InstallWeapon(weap, 2, GetOverpoint(), timeOffset, shipModelData, -1);
                        combatWeaponPts -= weap.space;
                    }
                    else
                    {
                        InstallWeapon(weap, weapMountingPoint, GetOverpoint(), 0, shipModelData, 0);
                    }
                    combatWeaponPts -= weap.space;
                }
                else { done = true; }
                if (weap != null && weap.ammo.itemID >= 0)
                {
                    int q = (int)(3 / ItemDB.GetItem(weap.ammo.itemID).weight);
                    cs.StoreItem(3, weap.ammo.itemID, 1, q, 0, -1, -1);
                }
                failsafesCount++;
            }
            if (failsafesCount > 30) { Debug.Log(failsafesCount + " passes on " + Char.Name()); }

            // Sorted only when weapons were generated. Predefined lists keep their stored order.
            EquipedWeapon.SortWeaponList(ss.shipData.weapons, this);
        }

        // Runs for generated and predefined weapons alike, so the lead speed and beam switching
        // always reflect the final list.
        GetWeaponSpeedAndTypes();
        // Equipments


        if (isPlayerFleet || Char.shipData.equipments.Count > 0) { ss.shipData.equipments = Char.shipData.equipments; }
        else
        {
            // The impulse engine, reactors and deflector each gain a rarity step on difficulty 1
            // and another at the maximum player level.
            int rchance = 0;
            if (GameData.data.difficulty == 1) { rchance++; }
            if (Char.level >= PChar.maxLevel) { rchance++; }
            // Example at level 20, class 2: 44 * 1.2 = 52.8 points. Rank 1 makes that round(68.64)
            // = 69, and anything above equipSpace is banked as overPoints.
            equipPoints = (Char.level * 2 + 4) * (0.8f + (int)shipClass * 0.2f);
            if (Char.rank > 0) { equipPoints = Mathf.RoundToInt(equipPoints * (1f + 0.3f * Char.rank)); }
            if (equipPoints > shipModelData.equipSpace) { overPoints += (int)(equipPoints - shipModelData.equipSpace); }
            equipPoints = Mathf.Clamp(equipPoints, 1, shipModelData.equipSpace);
            // Each size band gets a fixed base kit and pays a flat cost for it: 3 (plus 1 for the
            // second generator) below corvette, 10 up to cruiser, 14 from cruiser upward.
            if ((int)shipClass < (int)ShipClassLevel.Corvette)
            {
                InstallEquipment((int)EquipmentID.AstrogationComputer, 1 + Char.rank, 1, ss.shipData.equipments, KeyCode.None);
                InstallEquipment((int)EquipmentID.BasicPrimaryGeneratorEnhanced, Char.rank);
                if (shipClass == ShipClassLevel.Yacht || Char.rank > 0) // Give a second Primary Weapon Gen for Enhanced pirates, Yachts and Privateers
                {
                    InstallEquipment((int)EquipmentID.BasicPrimaryGeneratorEnhanced, Char.rank);
                    equipPoints -= 1f;
                }
                equipPoints -= 3;
            }
            if ((int)shipClass >= (int)ShipClassLevel.Corvette && (int)shipClass < (int)ShipClassLevel.Cruiser)
            {
                InstallEquipment((int)EquipmentID.MinorOptimizer, 1 + Char.rank, 1, ss.shipData.equipments, KeyCode.None); // Minor Optimizer
                InstallEquipment((int)EquipmentID.AdvancedPrimaryGeneratorEnhanced, Char.rank); // Advanced Weapon Generator
                equipPoints -= 10f;
            }
            if ((int)shipClass >= (int)ShipClassLevel.Cruiser)
            {
                InstallEquipment((int)EquipmentID.MajorOptimizer, 1 + Char.rank, 1, ss.shipData.equipments, KeyCode.None); // Major Optimizer
                InstallEquipment((int)EquipmentID.AdvancedPrimaryGeneratorEnhanced, Char.rank); // Advanced Weapon Generator
                InstallEquipment((int)EquipmentID.AdvancedPrimaryGeneratorEnhanced, Char.rank); // Advanced Weapon Generator                     
                equipPoints -= 14f;
            }
            // The impulseEngine variable is reused for every lookup below. Only the first lookup
            // is logged when it returns null.
            Equipment impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipType.Impulse, shipClass, Char);
            if (impulseEngine == null) { Debug.Log("ERROR: No Impulse drive for shipClass " + shipClass); }
            InstallEquipment(impulseEngine.id, Char.rank + rchance);
            equipPoints -= impulseEngine.space;
            float energyCost = impulseEngine.EnergyCost((int)shipClass, 1);

            // Non-fleet mercenaries always receive equipment 13 at base rarity.
            if (this is AIMercenary && (!(Char is PlayerFleetMember)))
            {
                InstallEquipment(13, 0); // Power Components: Exploit Shield Depletion
                equipPoints -= 1;
            }
            if (Char.level > 5) // Installs reactors
            {
                impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipType.Shield, shipClass, Char);
                InstallEquipment(impulseEngine.id, Char.rank + rchance + 1);
                equipPoints -= impulseEngine.space;
                if (shipClass == ShipClassLevel.Frigate || shipClass == ShipClassLevel.Dreadnought) // Give a second reactor to Frigates and Dreadnoughts
                {
                    InstallEquipment(impulseEngine.id, Char.rank + rchance + 1);
                    equipPoints -= impulseEngine.space;
                }
            }
            impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipType.Armor, shipClass, Char);
            InstallEquipment(impulseEngine.id, Char.rank);
            equipPoints -= impulseEngine.space;
            InstallEquipment((int)EquipmentID.CargoBayUpgrade, 0);
            equipPoints -= 1; // CargoBay upgrade                    

            // Only corvettes and smaller hulls with pilot level 4 or more get the juking system
            // here.
            if (Char.pilotLevel >= 4 && (int)shipClass <= (int)ShipClassLevel.Corvette)
            {
                InstallEquipment((int)EquipmentID.JukingSystem, Char.rank);
                equipPoints -= 1; // Juking System
            }
            if (Char.level >= 5 || (int)shipClass > (int)ShipClassLevel.Corvette)
            {
                if (Random.Range(0, 2) == 0) { InstallEquipment((int)EquipmentID.Deflector, Char.rank + rchance + 1); equipPoints -= 2; }
            }
            if (Random.Range(1, 11) <= 6) { InstallEquipment((int)EquipmentID.WeaponHeatSink, 0); }
            // Four in ten characters of level 12 or more set the repair flag. That flag gates the
            // CIWS and intensifier picks and lowers the jamming chance from 8 in 10 to 6 in 10.
            if (Char.level >= 12 && Random.Range(1, 11) <= 4)
            {
                repair = true;
            }
            if (Random.Range(1, 11) <= 6 + (repair ? 0 : 2))
            {
                enhancedJamming = true;
            }
            // Armor is drawn within a level window of plus or minus 5, widened to 12 with a drop
            // chance of 5 for factions 4 and 5 at level 20 or on difficulty 1.
            if (Char.level >= 8 || Char.factionIndex == 4 || Char.rank > 0) // Armor and Damage Control Installing
            {
                if (Char.rank > 0 || Random.Range(1, 11) <= 8)
                {
                    int dropChance = 0, drop = 5;
                    if (Char.factionIndex == 4 || Char.factionIndex == 5)
                    {
                        if (Char.level >= 20 || GameData.data.difficulty == 1) { dropChance = 5; drop = 12; }
                    }
                    impulseEngine = EquipmentDB.GetRandomArmor(Char.level - drop, Char.level + drop, Char.factionIndex, (DropLevel)Char.rank, dropChance, new System.Random());
                    InstallEquipment(impulseEngine.id, GetOverpoint());
                }
            }
            if (Char.rank > 0) // DC only in good ships
            {
                impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipType.DamageControl, shipClass, Char);
                InstallEquipment(impulseEngine.id, GetOverpoint());
            }
            // Misc Installing
            impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipType.MiscEquip, shipClass, Char); // Find Misc Equip
            // Draws 1..14 until fewer than 1 point remains. Draws whose conditions fail, or whose
            // item needs a larger class, install nothing and cost nothing. Each accepted item adds
            // its energy cost to the reactor requirement below.
            while (equipPoints >= 1) // Install Misc Equip
            {
                int eqChance = Random.Range(1, 15);
                impulseEngine = null;
                switch (eqChance)
                {
                    case 1:
                        impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipType.Armor, shipClass, Char);
                        break;
                    case 2: // Shields
                    case 3:
                    case 4:
                        if (enhancedJamming)
                        {
                            if (equipPoints >= 2 && Char.level >= 4)
                            {
                                impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipType.MissileDefence, shipClass, Char);
                                hasMissiles = true;
                            }
                        }
                        else
                        {
                            impulseEngine = EquipmentDB.GetEquipmentByType(80, shipClass, Char);
                        }
                        break;
                    case 5: // Missile Tractor
                    case 6:
                        if (hasMissiles)
                        {
                            impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipType.MissileTractor, shipClass, Char);
                        }
                        else if (Char.level >= 15)
                        {
                            impulseEngine = EquipmentDB.GetEquipmentByType(81, shipClass, Char);
                        }
                        else
                        {
                            impulseEngine = EquipmentDB.GetEquipmentByType(80, shipClass, Char);
                        }
                        break;
                    case 7: // Missile Scrambler
                        if (hasMissiles && equipPoints >= 4 && Char.level >= 15)
                        {
                            impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipType.MissileScrambler, shipClass, Char);
                        }
                        break;
                    case 8:
                        if (equipPoints >= 2)
                        {
                            impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipmentID.Deflector, shipClass, Char);
                        }
                        break;
                    case 9: // Primary Weapon gen
                        impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipmentID.BasicPrimaryGeneratorEnhanced, shipClass, Char);
                        break;
                    case 10:// Juking System
                        if (Char.level >= 10)
                        {
                            impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipmentID.JukingSystem, shipClass, Char);
                        }
                        break;
                    case 11: // Missile Ciws                            
                    case 12:
                        if (repair && equipPoints >= 2 && shipType.combatPower >= 0.8f)
                        {
                            impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipmentID.MissileCIWSSpeedLoader, shipClass, Char);
                        }
                        break;
                    case 13: // Enhanced Signal Intensifier                         
                        if (repair && equipPoints >= 2 && shipType.combatPower >= 0.8f)
                        {
                            impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipmentID.EnhancedSignalIntensifier, shipClass, Char);
                        }
                        break;
                    case 14: //Autostabilizer
                        if (equipPoints >= 2 && Char.level >= 6 && shipType.combatPower >= 0.8f)
                        {
                            impulseEngine = EquipmentDB.GetEquipmentByType((int)EquipmentID.Autostabilizer, shipClass, Char);
                        }
                        break;
                }
                if (impulseEngine != null && (int)impulseEngine.minShipClass <= (int)shipClass)
                {
                    equipPoints -= impulseEngine.space;
                    energyCost += impulseEngine.EnergyCost((int)shipClass, 1);
                    InstallEquipment(impulseEngine, GetOverpoint());
                    // Only draws 12 and 13 store the starting items, so a CIWS picked on a draw of
                    // 11 gets none.
                    if (eqChance == 12 || eqChance == 13) // If got Missile CIWS Speed Loader or Enhanced Signal Intensifier, give some starting items
                    {
                        cs.StoreItem(3, 23, 1, 3, 0, -1, -1);
                    }
                }
            }
            // Keeps adding generator equipment until reactor output covers equipment cost plus a
            // regen margin. Class 2 at level 10 needs 2 * 6 + 10 * 2 = 32 points above the
            // installed equipment cost.
            float energyRegenPoints = (int)shipClass * 6 + Char.level * 2;
            float energyFromReactors = EquipmentDB.GetEffect(ss.shipData.equipments, (int)EquipType.EnergyGenerator);
            while (energyFromReactors < (energyCost + energyRegenPoints))
            {
                if ((int)shipClass <= (int)ShipClassLevel.Corvette)
                {
                    InstallEquipment((int)EquipmentID.AstrogationComputer, 1, 1, ss.shipData.equipments, KeyCode.None);
                }
                else
                {
                    InstallEquipment((int)EquipmentID.MinorOptimizer, 1, 1, ss.shipData.equipments, KeyCode.None);
                }
                energyFromReactors = EquipmentDB.GetEffect(ss.shipData.equipments, (int)EquipType.EnergyGenerator);
            }
        }
        // Loot        
        ss.loots.Clear();
        // Slot 0 of loots is the credit entry that PayCost and DropExtortLoot reduce. Level 10,
        // class 2 gives 50 + 30 + 80 = 160, scaled by combat power and by 1.6 in game mode 2.
        LootStruct ls = new LootStruct();
        ls.lootWeight = 50 + 3 * Char.level + 4 * Char.level * (int)shipModelData.shipClass;
        ls.lootWeight = (int)(ls.lootWeight * shipType.combatPower);
        if (GameData.data.gameMode == 2) { ls.lootWeight = (int)(ls.lootWeight * 1.6f); }
        ss.loots.Add(ls);
        // Item drop level is level + 2 * class - 2, for example 10 + 4 - 2 = 12. The base drop
        // chance comes from the class definition table.
        int itemDropLevel = Char.level + (int)shipModelData.shipClass * 2 - 2, itemDropRarity = 0, itemDropChance = GameManager.predefinitions.shipClassDefinitions[(int)shipModelData.shipClass - 1].baseItemDropChance;
        bool isBoss = (Char is AIBossCharacter);
        int itemDropCount = 1;
        DropLevel itemDropType = DropLevel.Normal;
        // Rank 1 adds 20% drop chance and rarity 60. Rank 2 adds 30% and rarity 140, with 100 more
        // for bosses. The drop count equals the rank, and the chance is capped at 100.
        if (Char.rank > 0)
        {
            if (Char.rank == 1) { itemDropChance += 20; itemDropRarity = 60; }
            if (Char.rank == 2) { itemDropChance += 30; itemDropRarity = 140; if (isBoss) { itemDropRarity += 100; } }
            itemDropCount = Char.rank;
            itemDropType = (DropLevel)((int)itemDropType + Char.rank);
            if (itemDropChance > 100) { itemDropChance = 100; }
        }
        for (int lc = 0; lc < itemDropCount; lc++)
        {
            // The second drop and every boss drop always succeed.
            if (lc == 1 || isBoss) { itemDropChance = 100; }            
            if (Random.Range(1, 101) <= itemDropChance)
            {
                int fi = Char.factionIndex;
                // Six times in ten, and always on the second drop, a general loot item is
                // generated. Otherwise an enemy item with rarity capped at 3 is generated.
                if (Random.Range(1, 11) <= 6 || lc == 1) { ls = LootSystem.GenerateLootItem(itemDropLevel, itemDropRarity, Char.rank == 0, fi, itemDropType, 0); }
                else
                {
                    int rar = ItemDB.RandomizeRarity(itemDropRarity, true);
                    if (rar > 3) { rar = 3; }
                    ls = LootSystem.instance.GenerateEnemyItemLoot(itemDropLevel, rar, Char.factionIndex);
                }
                // When rarity applies, bosses gain one step and ranked characters get at least
                // rank + 1. Every item is capped at 5.
                if (ls.rarityEnabled)
                {
                    if (isBoss) { ls.rarity++; }
                    if (Char.rank > 0 && ls.rarity < (Char.rank + 1)) { ls.rarity = Char.rank + 1; }
                }
                if (ls.rarity > 5) { ls.rarity = 5; }
                ss.loots.Add(ls);
            }
        }
        if (isBoss)
        {
            ls = new LootStruct() { itemType = (int)ItemType.Ammunition, itemID = 24, lootWeight = 100 };
            ss.loots.Add(ls);
        }
        // Credits and loot weight are tied 4:1. Preset credits set the weight, or the weight sets
        // the credits, before the rank multipliers of 1.6 or 3 apply.
        if (Char.credits > 0) { ss.loots[0].lootWeight = (int)(Char.credits / 4); } else { Char.credits = ss.loots[0].lootWeight * 4; }
        if (Char.rank == 1) { ss.loots[0].lootWeight = (int)(ss.loots[0].lootWeight * 1.6f); }
        if (Char.rank == 2) { ss.loots[0].lootWeight = ss.loots[0].lootWeight * 3; }
    }

    public Vector3 GetAimPoint()
    {
        return aimTarget.transform.position;
    }

    /// <summary>
    /// Flushes ammo buffers to cargo first, so the saved cargo matches what the ship actually
    /// holds, then copies health, energy, shield, energy levels, flux charges and equipment
    /// cooldowns into Char.
    /// </summary>
    public void SaveCharData()
    {
        cs.UpdateAmmoBuffers();
        ss.shipData.cargo = cs.cargo;
        Char.credits = cs.credits;
        Char.shipData = ss.shipData;
        Char.shipData.HPstatus = ss.currHP;
        Char.shipData.HPbase = ss.baseHP;
        Char.shipData.energyStatus = ss.stats.currEnergy;
        Char.shipData.energyBase = ss.stats.baseEnergy;
        Char.shipData.shieldStatus = ss.stats.currShield;
        Char.shipData.shieldBase = ss.stats.baseShield;
        Char.shipData.energyLevels = ss.energyMmt.level;
        if (ss.fluxChargeSys != null) { Char.shipData.powerChargeCount = ss.fluxChargeSys.GetCharges(); }
        ss.SaveActiveEquipmentCooldowns();
    }

    public void SaveCharPositions()
    {
        Char.posX = this.transform.position.x;
        Char.posZ = this.transform.position.z;
    }

    public void ResetCharPositions()
    {
        // -1 is written to both coordinates instead of a saved position.
        Char.posX = -1;
        Char.posZ = -1;
    }

    /// <summary>
    /// Merges with an existing entry of the same ID and rarity by raising its quantity. Otherwise
    /// it appends a new entry bound to the given key.
    /// </summary>
    public void InstallEquipment(int id, int rarity, int qnt, List<InstalledEquipment> equips, KeyCode key)
    {
        bool found = false;
        for (int i = 0; i < equips.Count && !found; i++)
        {
            if (equips[i].equipmentID == id && equips[i].rarity == rarity)
            {
                equips[i].qnt += qnt;
                found = true;
            }
        }
        if (!found)
        {
            InstalledEquipment eq = new InstalledEquipment();
            eq.equipmentID = id;
            eq.rarity = rarity;
            eq.qnt = qnt;
            eq.buttonCode = key;
            equips.Add(eq);
        }
    }

    public void InstallEquipment(int id, int extraRarity)
    {
        // Rarity is 1 + extraRarity capped at 5; an extra of 6 becomes rarity 5.
        if (1 + extraRarity > 5) { extraRarity = 4; }
        InstallEquipment(id, 1 + extraRarity, 1, ss.shipData.equipments, KeyCode.None);
    }

    public void InstallEquipment(Equipment equip, int extraRarity)
    {
        if (1 + extraRarity > 5) { extraRarity = 4; }
        // Same as the ID overload, but the entry takes the equipment's default key binding.
        InstallEquipment(equip.id, 1 + extraRarity, 1, ss.shipData.equipments, equip.defaultKey);
    }

    /// <summary>
    /// Returns false if there is no space
    /// </summary>
    /// <param name="weap"></param>
    /// <param name="slotIndex"></param>
    /// <param name="extraRarity"></param>
    /// <param name="delayTime"></param>
    /// <returns></returns>
    public bool InstallWeapon(TWeapon weap, sbyte slotIndex, int extraRarity, float delayTime, ShipModelData rawModelData, int pdTurretMode)
    {
        // A requested slot that does not exist or lacks room falls back to -1, which means "pick
        // automatically".
        if (slotIndex >= 0)
        {
            if (slotIndex >= rawModelData.weaponSlotsGO.childCount || ss.shipData.GetFreeSpaceOnWeaponsOnSlot(slotIndex) < weap.space)
            {
                slotIndex = -1;
            }
        }
        if (slotIndex == -1)
        {
            slotIndex = ss.GetLeastUsedWeaponSlot(weap.space, rawModelData, pdTurretMode);
            // The automatic picker reports slot 0 when nothing fits elsewhere. Failure is reported
            // only when slot 0 also lacks room.
            if (slotIndex == 0 && ss.shipData.GetFreeSpaceOnWeaponsOnSlot(slotIndex) < weap.space)
            {
                return false;
            }
        }
        EquipedWeapon eqWeapon = new EquipedWeapon();
        eqWeapon.weaponIndex = weap.index;
        eqWeapon.slotIndex = slotIndex;
        // The stored rarity is 1 + extraRarity with no cap, unlike the equipment overloads.
        eqWeapon.rarity = 1 + extraRarity;
        eqWeapon.delayTime = delayTime;
        ss.shipData.weapons.Add(eqWeapon);
        return true;
    }

    public void InstallWeapons()
    {
        if (ss.weaponSlots.childCount == 0) { return; } // If ship has no weaponslots (asteroids and stations), skip
        // When the weapons container is not cached yet, Start runs early to find it, along with
        // all its other setup.
        if (weaponsTransform == null) { Start(); }
        float longestRange = 0;

        //Destroy weapons existant on the ship
        TWeapon weap;
        int i;
        // Destroy is deferred until the end of the frame, so childCount stays fixed and each
        // reverse index stays valid during the loop.
        for (i = 0; i < weaponsTransform.childCount; i++)
        {
            Destroy(weaponsTransform.GetChild(weaponsTransform.childCount - i - 1).gameObject);
        }

        // The class-wide range bonus is added to every weapon range, which makes desiredDistance
        // larger than the raw weapon range.
        float turretMinRangeBonus = GameDefinitions.shipClassDef[ss.shipClass - 1].weaponRangeBonus;
        hasTurrets = false;
        float delayTime;
        // Turrets are reset to point-defence mode. Any turret marks the ship as having turrets,
        // which SetNewTarget and SearchForAsteroids use to hand them targets.
        for (i = 0; i < ss.weaponTurrets.Count; i++)
        {
            ss.weaponTurrets[i].turretMode = WeaponTurret.TurretMode.PointDefence;
            hasTurrets = true;
        }
        canRepair = false;
        canDealDmg = false;
        bool hasMissiles = false;
        bool hasRepair = false;
        for (i = 0; i < ss.shipData.weapons.Count; i++)
        {
            weap = GameData.data.weaponList[ss.shipData.weapons[i].weaponIndex];
            // Out-of-range slot indices are rewritten to 0 in the saved data itself.
            if (ss.shipData.weapons[i].slotIndex >= weaponSlotsTransform.childCount) { ss.shipData.weapons[i].slotIndex = 0; } // Checar se o weaponSlotIndex e menor que o qnt de weapon slots            
            // The first weapon seeds the longest range even if it is a missile. Later missiles
            // never raise it.
            if (longestRange == 0) { longestRange = weap.range + turretMinRangeBonus; }
            if (weap.type != WeaponType.Missile && weap.range + turretMinRangeBonus > longestRange) { longestRange = weap.range + turretMinRangeBonus; }
            if (weap.damageType == DamageType.Repair) { canRepair = true; hasRepair = true; } else { canDealDmg = true; }
            if (weap.type == WeaponType.Torpedo) { hasMissiles = true; }
            delayTime = ss.shipData.weapons[i].delayTime;
            WeaponCrafting.AddWeaponToShip(weap, ss.shipData.weapons[i].slotIndex, ss.shipData.weapons[i].rarity, KeyCode.None, transform, i, false, delayTime, ss);
        }
        // Example: longest range 100 gives 90, or 70 with a repair weapon. Torpedoes raise
        // anything under 40 to 40, and drones give 60 when no weapon set a range.
        desiredDistance = longestRange * 0.9f;
        if (hasRepair) { desiredDistance = longestRange * 0.7f; }
        if (hasMissiles && desiredDistance < 40) { desiredDistance = 40; }
        if (ss.repairDrones.Count > 0)
        {
            canRepair = true;
            if (desiredDistance == 0) { desiredDistance = 60; }
        }
        ss.CacheWeaponObjects();
    }

    /// <summary>
    /// Like InstallWeapons' range pass, but only weapons with ammunition in cargo count, and a
    /// weapon's booster range modifier below 1 shrinks its class bonus. Ammo buffers are refreshed
    /// first so the check sees current stock.
    /// </summary>
    protected virtual void SetDesiredDistance()
    {
        float longestRange = 0;
        bool hasRepair = false;
        bool hasMissiles = false;
        bool hasSpecialWeapon = false;
        float asteroidWeapRange = 9999;
        cs.UpdateAmmoBuffers();
        float wRange;
        float turretMinRangeBonus = GameDefinitions.shipClassDef[ss.shipClass - 1].weaponRangeBonus;
        float currBonus = turretMinRangeBonus;
        canRepair = ss.repairDrones.Count > 0;
        canDealDmg = false;
        TWeapon weap;
        for (int i = 0; i < ss.shipData.weapons.Count; i++)
        {
            if (ss.shipData.weapons[i].weaponIndex > GameData.data.weaponList.Count)
            {
                Debug.Log("ERROR: weapon index: " + ss.shipData.weapons[i].weaponIndex + " from " + GameData.data.weaponList.Count + "      Changing it...");
            }
            weap = GameData.data.weaponList[ss.shipData.weapons[i].weaponIndex];
            if (cs.IsThereAmmo(weap.ammo))
            {
                currBonus = turretMinRangeBonus * (weap.boosterRangeMod < 1 ? weap.boosterRangeMod : 1);
                wRange = weap.range + currBonus;
                if (longestRange == 0) { longestRange = wRange; }
                if (weap.type != WeaponType.Missile && wRange > longestRange) { longestRange = wRange; }
                if (weap.damageType == DamageType.Repair) { canRepair = true; hasRepair = true; } else { canDealDmg = true; }
                if (weap.type == WeaponType.Torpedo) { hasMissiles = true; }
                if (weap.damageType == DamageType.AsteroidBonus && Char.behavior.role == 2)
                {
                    hasSpecialWeapon = true; hasRepair = true; if (asteroidWeapRange > wRange) { asteroidWeapRange = wRange; }
                }
            }
        }
        // With no usable weapon and no repair ability, the character is forced to tactic 0, which
        // makes Update run Flee.
        if (!canDealDmg && !canRepair)
        {
            Char.currTactic = 0;
            Char.maxTactic = 0;
        }
        desiredDistance = longestRange * 0.9f;
        if (hasRepair) { desiredDistance = longestRange * 0.7f; }
        if (hasMissiles && desiredDistance < 40) { desiredDistance = 40; }
        if (ss.repairDrones.Count > 0)
        {
            canRepair = true;
            if (desiredDistance == 0) { desiredDistance = 60; }
        }
        // Miners stop at 80% of their shortest asteroid-weapon range so every mining weapon
        // reaches.
        if (Char.behavior.role == 2 & hasSpecialWeapon)
        {
            if (desiredDistance > asteroidWeapRange * 0.8f) { desiredDistance = asteroidWeapRange * 0.8f; }
            if (ss.shipData.shipModelID == 84) { desiredDistance = 5; } // Temporary hack to fix PYM-45 (deprecated ID 84)
        }

    }

    protected virtual void ShowHideMinimapIcon(bool condition)
    {
        ss.ShowHideMinimapIcon(condition);
    }

    private void ScanNearbyObjects()
    {
        // Recreates the scan system if something cleared it, then refreshes nearby objects against
        // the aggro list.
        if (objectsScan == null) { objectsScan = new ScanSystem(transform, this, Char.factionIndex); }
        objectsScan.UpdateNearbyObjects(aggro);
    }

    private void UseActivatedEquipment()
    {
        if (ss.activeEquips != null)
        {
            bool shouldBeActivated;
            for (int i = 0; i < ss.activeEquips.Count; i++)
            {
                shouldBeActivated = ss.activeEquips[i].ShouldBeActivated(this);
                // ActivateDeactivate toggles, so it is called only when the current state differs
                // from the wanted one.
                if (ss.activeEquips[i].active != shouldBeActivated) { ss.activeEquips[i].ActivateDeactivate(false); }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Actions updater
        count -= Time.deltaTime;
        // Reaction tick: decide actions, maybe switch weapon type, start battle music against a
        // player of similar level, refresh the desired distance every third tick, and decay
        // sidePlus.
        if (count <= 0)
        {
            SetActions();
            // When both weapon kinds are fitted, the beam/regular selection flips whenever
            // Random.Range(0, 4) returns 1, 2 or 3. Switching to regular weapons releases any held
            // beam triggers.
            if (hasBothWeaponTypes && Random.Range(0, 4) > 0) //25% chance of a double dps burst only in dual types AI ships
            {
                firingBeamWeapon = !firingBeamWeapon;
                if (!firingBeamWeapon) { HoldAllWeapons(); }
            }
            if (target != null && !repairingTarget && target.CompareTag("Player") && Char.level >= PChar.Char.level - 1)
            {
                Music.PlayBattleMusic();
            }
            delayedActionsCountdown--;
            if (delayedActionsCountdown <= 0)
            {
                SetDesiredDistance();
                delayedActionsCountdown = 3;
            }
            // Below half health the travel speed is set to 1.2 and stays there.
            if (ss.currHP < ss.baseHP / 2) { Char.travelSpeed = 1.2f; } // If ship health is too low, it becomes more prioritary to get away faster
            objectsScan.UpdateSystem();
            // Decays the detour offset: 15 becomes 15 - (5 + 4.5) = 5.5, and anything that would
            // go negative becomes 0.
            sidePlus -= 5 + sidePlus * 0.3f;
            if (sidePlus < 0) { sidePlus = 0; }
            count = reactionTime;
        }

        // Slowly scan to the surrounding targets and other entities in the area
        countScan -= Time.deltaTime;
        // Half-second tick that refreshes nearby objects and toggles active equipment.
        if (countScan <= 0)
        {
            ScanNearbyObjects();
            UseActivatedEquipment();
            countScan = 0.5f;
        }

        // Misc functions executed every once in a while
        count2 -= Time.deltaTime;
        if (count2 <= 0)
        {
            if (pc != null)
            {
                float dist = Vector3.Distance(pc.transform.position, tf.position);
                // Non-boss ships hide their minimap icon beyond the player's scanner power.
                if (Char.AIType != (int)AIType.Boss && pc.GetSpaceShip.stats.scannerPower * 1f < dist) { ShowHideMinimapIcon(false); }
                else { ShowHideMinimapIcon(true); }
            }
            if (ss.repairDrones.Count > 0 && repairDronesAE.Count > 0)
            {
                // Repair drones go out when the ship itself is damaged, or, while repairing, when
                // the target is. They are recalled once there is nothing to heal. The deploy flag
                // is true only for self-repair.
                if ((!repairingTarget && ss.currHP < ss.baseHP) || (repairingTarget && targetEntity != null && targetEntity.currHP < targetEntity.baseHP))
                {
                    if (!ss.GetDroneStatus(DroneType.Repair, repairDronesAE[0]))
                    {
                        for (int i = 0; i < repairDronesAE.Count; i++) { ss.DeployRecallDrones((int)DroneType.Repair, !repairingTarget, repairDronesAE[i]); }
                    }
                }
                else if (!repairingTarget || (targetEntity != null && targetEntity.currHP >= targetEntity.baseHP))
                {
                    if (ss.GetDroneStatus(DroneType.Repair, repairDronesAE[0]))
                    {
                        for (int i = 0; i < repairDronesAE.Count; i++) { ss.DeployRecallDrones((int)DroneType.Repair, false, repairDronesAE[i]); }
                    }
                }
            }
            if (target != null)
            {
                // Each tick has a 10% chance per axis to reverse aim drift early, which adds
                // randomness to the aim.
                if (Random.Range(1, 11) <= 1) { aimErrorXPlus *= -1; }
                if (Random.Range(1, 11) <= 1) { aimErrorZPlus *= -1; }
            }
            ss.ShowThrusterFX((acceleration > 0) ? 1 : 0.5f);
            if (ss.speedBoosting)
            {
                if (ss.ForwardVelocity().magnitude > 20)
                {
                    ss.InstantiateTrails();
                }
            }
            count2 = 0.33f;
        }


        // Only do combat related stuff when there's a target
        if (target != null)
        {
            // Boosting is cleared every frame with a target. The tactic routines below switch it
            // back on only while they still allow it.
            ss.speedBoosting = false;
            CalculateAimError();
            if (!mining)
            {
                if (repairingTarget)
                {
                    TacticStrafeFire();
                }
                else
                {
                    // Tactic 0 flees, 1 strafes and 2 runs hit-and-run. Repairing always strafes,
                    // and mining overrides all of them.
                    switch (Char.currTactic)
                    {
                        case 0:
                            Flee();
                            break;
                        case 1:
                            TacticStrafeFire();
                            break;
                        case 2:
                            TacticHitAndRun();
                            break;
                    }
                }
            }
            else { Mine(); }
            if (!repairingTarget) //can attack ships, so deploys attack drones, if any
            {
                if (ss.attackDrones.Count > 0 && attackDronesAE.Count > 0)
                {
                    if (!ss.GetDroneStatus(DroneType.Attack, attackDronesAE[0]))
                    {
                        for (int i = 0; i < attackDronesAE.Count; i++) { ss.DeployRecallDrones((int)DroneType.Attack, false, attackDronesAE[i]); }
                    }
                }
            }
        }
        else
        {
            // With no target, weapons are released once on leaving combat, then the ship follows
            // its detour waypoint and its destination.
            if (!standBy) { HoldAllWeapons(); standBy = true; }
            VerifyObstacle(true, destination);
            if (wayPoint != Vector3.zero)
            {
                HoldAllWeapons();
                TravelToDestination(1);
            }
            if (destination != Vector3.zero) { TravelToDestination(Char.travelSpeed); }
        }
        if (noBoostTime > 0) { noBoostTime -= Time.deltaTime; }
        // Running out of energy blocks boosting for 1.5 seconds. The timer is re-armed every frame
        // while energy stays below 1.
        if (ss.stats.currEnergy < 1) { noBoostTime = 1.5f; } // energy reached zero, wait then to boost again
    }

    void FixedUpdate()
    {
        // Applies the throttle for one physics step and clears it.
        if (acceleration != 0) { ss.Accelerate(acceleration); acceleration = 0; }
    }

    public float GetTravelSpeed()
    {
        if (Char.travelSpeed == 0) { Char.DefineTravelSpeed(ss.shipClass); }
        return Char.travelSpeed;
    }

    protected virtual void SetNewDestination()
    {
        // Parked ships burn one turn here before a new destination is chosen.
        if (stayAtDestinationTurns > 0) { stayAtDestinationTurns--; return; }
        TSector sector = GameData.data.GetCurrentSector();
        // 1-30 picks a faction station and stays 3 to 6 turns. 31-50 picks a debris field and
        // stays 2 or 3. Above 50, or when no destination was found, the ship leaves the sector.
        int decisionResult = Random.Range(1, 101);
        if (decisionResult <= 30) { destination = sector.GetDestination_Station(Char.factionIndex); stayAtDestinationTurns = Random.Range(3, 7); }
        if (decisionResult >= 31 && decisionResult <= 50) { destination = sector.GetDestination_DebrisField(); stayAtDestinationTurns = Random.Range(2, 4); }
        if (decisionResult > 50 || destination == Vector3.zero) { destination = sector.GetDestination_LeavingSector(tf.position); stayAtDestinationTurns = 0; }
    }

    protected virtual void TravelToDestination(float maxSpeed)
    {
        ss.allowStabilizer = true;
        // Distance is measured from the weapons transform, not the ship's origin.
        float travelDist = Vector3.Distance(weaponsTransform.position, destination);
        // A waypoint within 25 units counts as reached, and steering switches back to the
        // destination.
        if (wayPoint != Vector3.zero) // If there is a waypoint, head there first
        {
            if (Vector3.Distance(weaponsTransform.position, wayPoint) < 25)
            {
                wayPoint = Vector3.zero;
                targetRotation = Quaternion.LookRotation(destination - tf.position);
            }
            else
            {
                targetRotation = Quaternion.LookRotation(wayPoint - tf.position);
            }
            if (destination != tf.position)
            {
                transform.rotation = Quaternion.RotateTowards(tf.rotation, targetRotation, Time.deltaTime * ss.stats.turnSpeed * 5);
            }
        }
        else if (travelDist > 15 && destination != Vector3.zero && destination != tf.position)
        {
            targetRotation = Quaternion.LookRotation(destination - tf.position); transform.rotation = Quaternion.RotateTowards(tf.rotation, targetRotation, Time.deltaTime * ss.stats.turnSpeed * 5);
        }
        // Inside the arrival radius, the waypoint and destination are both cleared and the brakes
        // engage.
        if (travelDist < destCheckRange)
        {
            wayPoint = Vector3.zero;
            ForgetDestination();
            ss.Break(1);
        }
        else
        {
            ss.Break(0);
            // Thrust is applied only once the nose is within 10 degrees of the heading.
            if (Quaternion.Angle(tf.rotation, targetRotation) < 10)
            {
                float reqSpeed = maxSpeed;
                // Under 80 units, speed scales down and boosting stops: 40 units at max speed 1
                // requests 0.5.
                if (travelDist < 80)
                {
                    ss.speedBoosting = false;
                    reqSpeed = (travelDist / 80) * maxSpeed;
                }
                else { ss.speedBoosting = true; }
                acceleration = reqSpeed;
            }
        }
    }

    protected virtual void ForgetDestination()
    {
        destination = Vector3.zero;
    }

    /// <summary>
    /// Casts repeatedly, stepping past the ship's own colliders and past hits with no entity, until
    /// it reaches another entity, misses, or runs out of range. The hitEntity field is set as a
    /// side effect, and VerifyObstacle reads it afterwards.
    /// </summary>
    protected virtual RaycastHit GetRaycastIgnoringOwnColliders(bool sphere, Vector3 pos, Vector3 dir, float range, float rayThickness, int layerMask)
    {
        RaycastHit hit;
        float thisRange = range;
        hitEntity = null;
        if (dir == Vector3.zero) { Debug.Log("Invalid Raycast direction. Returning false."); return default(RaycastHit); }
        bool result = false;
        do
        {
            if (sphere) { result = Physics.SphereCast(pos, rayThickness, dir * range, out hit, thisRange, layerMask, QueryTriggerInteraction.Ignore); }
            else { result = Physics.Raycast(pos, dir * range, out hit, thisRange, layerMask, QueryTriggerInteraction.Ignore); }
            if (hit.transform != null)
            {
                if (hit.transform.CompareTag("Collider")) { hitEntity = hit.transform.GetComponent<ColliderControl>().ownerEntity; }
                else { hitEntity = hit.transform.GetComponent<Entity>(); }
            }
            // Hits on this ship, or on the entity an override chooses to ignore, are treated as
            // empty space so the loop keeps going.
            if (hitEntity == ss) { hitEntity = null; }
            if (hitEntity == IgnoreEntityAsObstacle()) { hitEntity = null; }
            if (result)
            {
                // Range is consumed by at least 0.01 per step, so zero-distance hits cannot stall
                // the loop.
                thisRange -= hit.distance > 0.01f ? hit.distance : 0.01f;
                pos = hit.point + dir * 0.01f; // Advances a tiny bit forward for the next raycast check
            }
        } while (result && thisRange > 1 && hitEntity == null && dir != Vector3.zero);
        return hit;
    }

    protected virtual Entity IgnoreEntityAsObstacle()
    {
        // The base class ignores nothing; overrides can name one entity to skip.
        return null;
    }

    protected virtual bool IgnoreSpaceshipObstacles()
    {
        return Char.ignoreSpaceshipObstacles;
    }

    /// <summary>
    /// Checks if there is a nearby obstacle and returns the hit.distance to it (else returns zero)
    /// </summary>
    /// <param name="allowIgnoreShipObstacles"></param>
    /// <param name="objectivePosition"></param>
    /// <returns></returns>
    protected virtual float VerifyObstacle(bool allowIgnoreShipObstacles, Vector3 objectivePosition)
    {
        // Aims at the waypoint when there is one, otherwise at the objective. It returns 0 at once
        // when the objective is the current position.
        Vector3 dirToCheck;
        if (wayPoint != Vector3.zero) { dirToCheck = wayPoint - tf.position; }
        else
        {
            dirToCheck = objectivePosition - tf.position;
            if (dirToCheck == Vector3.zero) { return 0; }
        }
        float thickness = ss.stats.modelWidth * 0.4f;
        int dlayerMask = 8448; // all objects, except vision blockers
        if (!(IgnoreSpaceshipObstacles() && allowIgnoreShipObstacles)) { dlayerMask += 512; } // include other AIs
        if (mining || !Char.ignoreAsteroidObstacles) { dlayerMask += 1024; } // include asteroid obstacles
        // Casts only every obstacleVerifyTime seconds and returns 0 in the frames between.
        getObstacleCount -= Time.deltaTime;
        if (getObstacleCount <= 0)
        {
            Vector3 origin;
            bool sphere = false;
            if (rayCastCount >= 4) { sphere = true; rayCastCount = 0; origin = weaponsTransform.position - transform.forward * thickness; } //Every 5 checks, do a sphere check                
            else
            {
                origin = weaponsTransform.position - transform.forward * thickness;
                rayCastCount++;
            }
            hit = GetRaycastIgnoringOwnColliders(sphere, origin, dirToCheck, verifyObstacleRange, thickness, dlayerMask);
            bool hitAutoWayPoint = false;
            // Any entity other than the target becomes an obstacle and gets a detour waypoint.
            if (hitEntity != null && hitEntity.transform != target)
            {
                SetWaypoint(hit);
                hitAutoWayPoint = hit.distance < touchingRange;
            }
            // An existing waypoint is dropped once a sphere cast reaches the target directly, or,
            // when there is only a destination, once the path toward it is empty.
            if (wayPoint != Vector3.zero && !hitAutoWayPoint)
            {
                if (target != null)
                {
                    hit2 = GetRaycastIgnoringOwnColliders(true, transform.position, target.position - tf.position, verifyObstacleRange, thickness, dlayerMask);
                    if (hit2.transform == target) { wayPoint = Vector3.zero; }
                }
                else if (destination != Vector3.zero)
                {
                    hit2 = GetRaycastIgnoringOwnColliders(true, transform.position, destination - tf.position, verifyObstacleRange, thickness, dlayerMask);
                    if (hit2.transform == null) { wayPoint = Vector3.zero; }
                }
            }
            if (hit.distance < breakRange)
            {
                if (rb.velocity.magnitude > 5) { acceleration = -1; }
            }
            getObstacleCount = obstacleVerifyTime;
            // Callers get a distance only when the first entity hit is the target. Otherwise they
            // fall back to straight-line distance.
            if (hit.transform == target) { return hit.distance; } else { return 0; }
        }
        else { return 0; }
    }

    private void SetWaypoint(RaycastHit hit)
    {
        // Example with hit distance 20 and look-ahead 100: travel 50 forward, side max(10 +
        // sidePlus, 25) = 25 on the obstacleEvade side, then sidePlus grows by 5.
        float travelDist = hit.distance + 30;
        if (travelDist + hit.distance > verifyObstacleRange) { travelDist = verifyObstacleRange - hit.distance; }
        float sideDist = hit.distance / 2f + sidePlus;
        if (sideDist < travelDist / 2) { sideDist = travelDist / 2; }
        sidePlus += 5;
        wayPoint = hit.point + tf.forward * travelDist + tf.right * sideDist * obstacleEvade;
        if (debug)
        {
            Instantiate(Resources.Load("Sphere_Test_2"), hit.point, new Quaternion(0, 0, 0, 0));
            Instantiate(Resources.Load("Sphere_Test"), wayPoint, new Quaternion(0, 0, 0, 0));
            Debug.Log("Distance to waypoint: " + Vector3.Distance(tf.position, wayPoint) + ". Verify range: " + verifyObstacleRange);
        }
    }

    //TACTICS        

    private void Flee()
    {
        // Parking is cancelled so the ship keeps moving. It heads for its destination at full
        // speed, and its weapons are held only while detouring.
        stayAtDestinationTurns = 0;
        VerifyObstacle(false, destination);
        if (wayPoint != Vector3.zero)
        {
            HoldAllWeapons();
            TravelToDestination(1);
        }
        if (destination != Vector3.zero) { TravelToDestination(1); }
    }

    /// <summary>
    /// Alternates attack passes and break-aways. A detour waypoint resets it to phase 1 so the next
    /// approach starts fresh.
    /// </summary>
    private void TacticHitAndRun()
    {
        ss.allowStabilizer = true;
        if (standBy) { standBy = false; }
        float distToObstacle = VerifyObstacle(false, target.position);
        if (wayPoint != Vector3.zero)
        {
            HoldAllWeapons();
            TravelToDestination(1);
            tacticPhase = 1;
        }
        else
        {
            if (moveTarget == null)
            {
                moveTarget = new GameObject();
                moveTarget.transform.SetParent(GameObject.FindGameObjectWithTag("TempObjects").transform.Find("DummyTargets"));
                moveTarget.name = "AI tactic move target";
            }
            // Without a direct hit, distance is measured to the target's centre minus five times
            // its scale.
            if (distToObstacle <= 0) { distToObstacle = Vector3.Distance(target.position, tf.position) - target.localScale.x * 5; }
            if (tacticPhase == 1) // Run straight for the target
            {
                // Faction 3 ships are not marked as having fired when they shoot. They complete a
                // pass only under 3 units, while others complete one under 25 or after firing.
                if (AimAtTarget()) { FireAllWeapons(distToObstacle); if (Char.factionIndex != 3) { tacticFired = true; } }
                else { HoldAllWeapons(); }
                // Full thrust above 40 units, with boosting above 80 when allowed.
                if (distToObstacle > 40) { acceleration = 1; if (CanBoost() && distToObstacle > 80) { ss.speedBoosting = true; } else { ss.speedBoosting = false; } }
                if (distToObstacle < 25) { if (Char.factionIndex != 3) { tacticFired = true; } else { if (distToObstacle < 3) { tacticFired = true; } } }
                if (distToObstacle <= 40 && tacticFired == true)
                {
                    tacticPhase = 2;
                    moveTarget.transform.position = tf.position;
                    int plusMinus = 1; if (UnityEngine.Random.Range(0, 2) == 0) { plusMinus *= -1; }
                    // The break-away point lies to a random side, 40 + max speed units out, and
                    // half the time the ship also rolls that way.
                    moveTarget.transform.Translate(plusMinus * tf.right * (40 + ss.stats.maxSpeed));
                    if (UnityEngine.Random.Range(0, 2) == 1) { ss.Roll(plusMinus); }
                }
            }
            if (tacticPhase == 2) // Get away somewhere else fast
            {
                HoldAllWeapons();
                targetRotation = Quaternion.LookRotation(moveTarget.transform.position - tf.position);
                transform.rotation = Quaternion.RotateTowards(tf.rotation, targetRotation, Time.deltaTime * ss.stats.turnSpeed * 5);
                ss.speedBoosting = false;
                acceleration = 1;
                // The next pass starts on reaching the break-away point or once more than 60 units
                // from the target.
                if (Vector3.Distance(moveTarget.transform.position, tf.position) < 5 || distToObstacle > 60)
                {
                    tacticPhase = 1; tacticFired = false;
                }
            }
            lastTargetDistance = distToObstacle;
        }
    }

    private void TacticStrafeFire()
    {
        if (standBy) { standBy = false; }
        // Fires whenever aimed, chases above the desired distance, and strafes inside it. A detour
        // waypoint takes over entirely for that frame.
        float distToObstacle = VerifyObstacle(false, target.position);
        if (wayPoint != Vector3.zero)
        {
            ss.allowStabilizer = true;
            HoldAllWeapons();
            TravelToDestination(1);
            return;
        }
        if (distToObstacle <= 0) { distToObstacle = Vector3.Distance(target.position, tf.position); }
        if (AimAtTarget()) { FireAllWeapons(distToObstacle); } else { HoldAllWeapons(); }
        if (distToObstacle > desiredDistance) // Chase the target if too distant            
        {
            if (Quaternion.Angle(tf.rotation, targetRotation) < 5)
            {
                if (CanBoost()) { ss.speedBoosting = true; } else { ss.speedBoosting = false; }
                acceleration = 1;
            }
            // In the last 20 units of the approach the ship starts strafing in a random direction.
            if (distToObstacle < desiredDistance + 20) // Evade
            {
                evade = 1;
                if (UnityEngine.Random.Range(0, 2) == 1) { evade = -evade; }
            }
            else { evade = 0; }
        }
        else if (!repairingTarget)
        {
            // Pilots of level 4 or more strafe when in range. Pilots of level 7 or more also back
            // off under half the desired distance, and every pilot backs off under 15 units.
            if (evade == 0 && Char.pilotLevel >= 4) { evade = 1; if (UnityEngine.Random.Range(0, 2) == 1) { evade = -evade; } evadeTime = 0.5f; }
            if ((distToObstacle < desiredDistance / 2 && Char.pilotLevel >= 7) || distToObstacle < 15) { acceleration = -1; }
        }
        // The stabilizer is disabled while strafing, otherwise it would cancel the sideways
        // motion.
        if (evade != 0 && Char.pilotLevel >= 4) { ss.allowStabilizer = false; Evade(); } else { ss.allowStabilizer = true; }
        lastTargetDistance = distToObstacle;
    }

    private void Mine()
    {
        if (standBy) { standBy = false; }
        float distToObstacle = VerifyObstacle(false, target.position);
        if (wayPoint != Vector3.zero)
        {
            ss.allowStabilizer = true;
            HoldAllWeapons();
            TravelToDestination(1);
            return;
        }
        if (distToObstacle <= 0) { distToObstacle = Vector3.Distance(target.position, tf.position); }
        if (AimAtTarget()) { FireAllWeapons(distToObstacle); } else { HoldAllWeapons(); }
        if (distToObstacle > desiredDistance) // Chase the target if too distant            
        {
            if (Quaternion.Angle(tf.rotation, targetRotation) < 5)
            {
                ss.speedBoosting = false;
                // Approach speed scales with distance below 100: 50 units requests 0.5 throttle.
                if (distToObstacle > 100) { acceleration = 1; } else { acceleration = distToObstacle / 100; }
            }
        }
        else if (distToObstacle < desiredDistance / 2 || distToObstacle < 5)
        {
            // Reverses when closer than half the desired distance or under 5 units.
            acceleration = -1;
        }
        lastTargetDistance = distToObstacle;
    }

    bool CanBoost()
    {
        if (noBoostTime > 0) { return false; }
        return true;
    }

    protected virtual bool CanFireWeaponType(TWeapon weap)
    {        
        // Ships without both kinds may fire anything. Otherwise only the kind selected by
        // firingBeamWeapon fires.
        if (!hasBothWeaponTypes) { return true; }
        if (firingBeamWeapon) { return weap.compType == WeaponCompType.BeamWeaponObject; }
        return weap.compType != WeaponCompType.BeamWeaponObject;
    }

    private void FireAllWeapons(float targetDistance)
    {
        Weapon weap;
        bool firedAny = false;
        for (int i = 0; i < ss.weapons.Count; i++)
        {
            weap = ss.weapons[i];
            // Turret-mounted weapons are skipped; the turrets aim and fire on their own.
            if (weap.turretMounted < 0 && CanFireWeaponType(weap.wRef))
            {
                if (targetDistance <= weap.range2)
                {
                    // The trigger flag is true only on the first call after HoldAllWeapons, so
                    // weapons see a fresh press once per burst.
                    weap.Fire(target, fireTriggerReady);
                    firedAny = true;
                }
                else { weap.HoldFire(); }
            }
        }
        fireTriggerReady = false;
        // Firing at least one weapon drops the cloak.
        if (firedAny) { ss.RemoveCloak(); }
    }

    private void HoldAllWeapons()
    {
        for (int i = 0; i < ss.weapons.Count; i++)
        {
            if (ss.weapons[i].turretMounted < 0)
            {
                ss.weapons[i].HoldFire();
            }
        }
        // Re-arms the fresh-press flag for the next FireAllWeapons call.
        fireTriggerReady = true;
    }

    private void CalculateAimError()
    {
        // Noise grows with the last distance and shrinks with gunner skill. Gunner 5 at 95 units
        // gives 95 / 95 * 20 + 3 - 5 = 18, clamped to 0.1..20 and cut to 40% while mining or
        // repairing. Each axis then drifts between plus and minus the noise.
        float aimNoise = lastTargetDistance / (70 + Char.gunnerLevel * 5) * 20 + 3 - Char.gunnerLevel;
        aimNoise = Mathf.Clamp(aimNoise, 0.1f, 20);
        if (mining || repairingTarget) { aimNoise *= 0.4f; }
        aimErrorX += Time.deltaTime * aimErrorXPlus * aimNoise;
        if (aimErrorX < -aimNoise) { aimErrorXPlus = 1; }
        if (aimErrorX > aimNoise) { aimErrorXPlus = -1; }
        aimErrorX = Mathf.Clamp(aimErrorX, -aimNoise, aimNoise);
        aimErrorZ += Time.deltaTime * aimErrorZPlus * aimNoise;
        if (aimErrorZ < -aimNoise) { aimErrorZPlus = 1; }
        if (aimErrorZ > aimNoise) { aimErrorZPlus = -1; }
        aimErrorZ = Mathf.Clamp(aimErrorZ, -aimNoise, aimNoise);

    }

    private bool AimAtTarget()
    {
        if (target == null || aimTarget == null) { return false; }
        if (target.position - tf.position == Vector3.zero) { return true; }
        aimTarget.transform.position = target.position;
        Vector3 aimError = new Vector3(aimErrorX, 0, aimErrorZ);
        if (targetEntity == null) { Debug.Log("TargetEntity NULL!"); }
        else if (targetEntity.rb == null) { Debug.Log("TargetEntity RIGIDBODY NULL!"); }
        // Regular projectiles of speed 40 or more get lead. At 100 units and speed 50 the flight
        // time is 2 seconds, so a relative velocity of 10 shifts the aim by 20.
        if (!firingBeamWeapon && currWeaponSpeed >= 40)
        {
            float timeToTarget = Vector3.Distance(target.position, tf.position) / currWeaponSpeed;
            aimError += timeToTarget * (targetEntity.rb.velocity - rb.velocity);
        }
        aimTarget.transform.Translate(aimError);
        targetRotation = Quaternion.LookRotation(aimTarget.transform.position - tf.position);
        ss.Turn(targetRotation);
        float angleDiff = Quaternion.Angle(tf.rotation, targetRotation);
        // Above 20 degrees off, the ship does not fire. From 10 to 20 degrees it fires only when
        // the target itself is first on the line of fire. Closer than that, an empty line also
        // counts.
        if (angleDiff > 20) { return false; } else { return ClearLOF(angleDiff > 10); }
    }

    private bool ClearLOF(bool toTargetOnly)
    {
        //Check if path to target is clear of obstacles
        Vector3 origin = weaponsTransform.position;
        // Casts from the weapons transform along the nose for the desired distance, extended by
        // forward speed during hit-and-run with regular weapons. The cast skips layer 14.
        Vector3 dir = tf.forward;
        float dist = desiredDistance;
        if (debug) { Debug.Log("desiredDistance: " + desiredDistance); }
        if (Char.currTactic == 2 && !firingBeamWeapon) { dist += ss.ForwardVelocity().magnitude; }
        Debug.DrawRay(origin, dir, Color.green);
        Transform foundObject = null;
        bool foundResults = false;
        do
        {
            RaycastHit hitt;
            if (Physics.Raycast(origin, dir * dist, out hitt, dist, ~(1 << 14), QueryTriggerInteraction.Ignore))
            {
                foundObject = hitt.transform;
                if (foundObject.CompareTag("Collider")) { foundObject = foundObject.GetComponent<ColliderControl>().ownerEntity.transform; }
                // Hits on the ship's own colliders shorten the ray and restart it just past the
                // hit point.
                if (foundObject == tf)
                {
                    origin = hitt.point + dir * 0.01f;
                    dist -= hitt.distance;
                    foundObject = null;
                }
                else { foundResults = true; }
            }
            else { foundResults = true; }
        } while (!foundResults);
        // Clear means the target is the first thing hit, or, when allowed, that nothing was hit.
        return (foundObject == target || ((!toTargetOnly) && foundObject == null));
    }

    private void Evade()
    {
        evadeTime -= Time.deltaTime;
        if (evadeTime <= 0)
        {
            // Strafe direction flips after 0.5 seconds up to 1 + mass seconds, with a one-in-five
            // roll on each flip.
            evade = -evade;
            evadeTime = UnityEngine.Random.Range(0.5f, 1f + rb.mass);
            if (UnityEngine.Random.Range(0, 5) == 0) { ss.Roll(evade); }
        }
        ss.Strafe(evade);
    }

    protected virtual void VerifyTargetStatus()
    {
        // Combat ships drop cloaked ships and remember their last position. Repair ships drop
        // fully healed ones. Miners switch mining on only for asteroids.
        if (target == null) { return; }
        int role = Char.behavior.role;
        SpaceShip ss = targetEntity as SpaceShip;
        if (ss)
        {
            if (role == 0 && ss.IsCloaked) { ForgetTarget(true); }
            if (role == 1 && ss.currHP >= ss.baseHP) { target = null; targetEntity = null; repairingTarget = false; }
        }
        else
        {
            if (role == 2 && target.CompareTag("Asteroid")) { mining = true; } else { mining = false; }
        }
    }

    protected virtual void SetActions()
    {
        if (changeTargetTime > 0) { changeTargetTime--; }
        ReduceNotAttackingTime();
        // Re-allows one distress broadcast per reaction tick.
        canBroadcast = true;
        if (target == null)
        {
            if (destination == Vector3.zero) { SetNewDestination(); }
            if (UnityEngine.Random.Range(1, 11) <= 1) { nextEvade *= -1; }
            if (mainTarget != null)
            {
                SpaceShip pss = mainTarget.GetComponent<SpaceShip>();
                if (pss != null && !pss.IsCloaked)
                {
                    SetNewTarget(mainTarget, true);
                }
            }
        }
        else
        {
            VerifyTargetStatus();
            if (target != null)
            {
                float dist = Vector3.Distance(target.position, transform.position);
                // Non-main targets are abandoned beyond 500 units. Attacking ships within their
                // desired distance drop their cloak.
                if (target != mainTarget && dist > 500) { ForgetTarget(false); }
                if (target != null && Char.currTactic != 0 && dist <= desiredDistance) { ss.RemoveCloak(); }
            }
        }
        if (Player != null)
        {
            float PlDist = Vector3.Distance(tf.position, Player.transform.position);
            if (Char.AIType == (int)AIType.Neutral)
            {
                // Neutral ships warp out beyond 1500 units from the player, or when PosChange
                // reports a non-zero value. The warp effect is shown only near the player's
                // scanner range.
                if (PlDist > 1500) { WarpDisappear(false); return; }
                if (GameData.data.GetCurrentSector().PosChange(tf.position, 400) != Vector2.zero)
                {
                    WarpDisappear(PlDist <= (pc.GetSpaceShip.stats.scannerPower + 100)); // Show effect only if close to scannerPower distance
                }
            }
            // Beyond the player's scanner range plus 100, the rest of the tick, including target
            // searches, is skipped.
            if (pc.GetSpaceShip != null && PlDist > pc.GetSpaceShip.stats.scannerPower + 100) { return; } // Should not come here if there is no player in scanner's range
        }
        if (Char.behavior.role == 2 && canDealDmg)
        {
            SearchForAsteroids(ss.stats.scannerPower);
        }
        if (target == null)
        {
            if (canDealDmg) { SearchForEnemies(); }
            else if (Char.behavior.role == 1 && canRepair) { SearchForRepairTargets(); }
        }
        else
        {
            // Targets inside the faction's safe zone are dropped unless they are the main target
            // or the ship is repairing.
            if (target != mainTarget && !repairingTarget && gameManager.TargetInSafeZone(target, Char.factionIndex)) { ForgetTarget(false); return; }
            // Ships below corvette class call ChangeTactic(20) on every tick while they hold a
            // target.
            if (ss.shipClass < (int)ShipClassLevel.Corvette) { Char.ChangeTactic(20); }
        }
    }

    public virtual void SetRepairTarget(Transform newTarget)
    {
        // Combat-role ships and ships that cannot repair ignore this. Compound colliders are
        // resolved to their owning entity.
        if (newTarget == tf || !canRepair || Char.behavior.role == 0) { return; }
        if (newTarget.CompareTag("Collider"))
        {
            targetEntity = newTarget.GetComponent<ColliderControl>().ownerEntity;
            newTarget = targetEntity.transform;
        }
        else { targetEntity = newTarget.GetComponent<Entity>(); }
        target = newTarget;
        repairingTarget = true;
    }

    public virtual void SetNewTarget(Transform newTarget, bool startedFight = false)
    {
        // The checks run in order: no self or repeat targets, none while holding fire, only
        // damage-capable non-repair ships, only Player, NPC or Station tags, and no swap while the
        // change lock runs.
        if (newTarget == null || newTarget == tf) { return; }
        if (newTarget == target) { return; }
        if (NotAttackingTime > 0) { return; }
        if (!canDealDmg || Char.behavior.role == 1) { return; }
        Entity tEntity;
        if (newTarget.CompareTag("Collider"))
        {
            tEntity = newTarget.GetComponent<ColliderControl>().ownerEntity;
            newTarget = tEntity.transform;
        }
        else { tEntity = newTarget.GetComponent<Entity>(); }
        if (!newTarget.CompareTag("Player") && !newTarget.CompareTag("NPC") && !newTarget.CompareTag("Station")) { return; } // If not player nor NPC
        if (target != null && changeTargetTime > 0) { return; }
        // A drone that has an owner is replaced by that owner, but the entity stored below is
        // still the drone's.
        if (tEntity is Drone && (tEntity as Drone).owner != null) { newTarget = (tEntity as Drone).owner; } // If it's own ship drone, attack ship
        // Faction characters skip ships and stations of their own faction. Faction 0 skips nobody.
        if (Char.factionIndex > 0) // If it's a faction character
        {
            AIControl ai = newTarget.GetComponent<AIControl>();
            if (ai != null)
            {
                if (ai.Char.factionIndex == Char.factionIndex) { return; } // If it's a friendly character, skip
            }
            else
            {
                AIStationControl aiSt = newTarget.GetComponent<AIStationControl>();
                if (aiSt != null)
                {
                    if (aiSt.station.factionIndex == Char.factionIndex) { return; } // If it's a friendly station, skip
                }
            }
        }
        if (target != null)
        {
            // A held target is swapped only for a closer one, and the swap locks target changes
            // for two ticks.
            if (Vector3.Distance(tf.position, newTarget.position) > Vector3.Distance(tf.position, target.position)) { return; }
            changeTargetTime = 2;
        }
        prevTarget = target;
        target = newTarget;
        targetEntity = tEntity;
        aggro.Add(newTarget, 400);
        // Idle turrets are released from any hold and offered the new target.
        if (hasTurrets)
        {
            for (int i = 0; i < ss.weaponTurrets.Count; i++)
            {
                if (ss.weaponTurrets[i].target == null) { ss.weaponTurrets[i].NotAttackingTime = 0; ss.weaponTurrets[i].SetTargetIfAble(newTarget); }
            }
        }
        wayPoint = Vector3.zero;
        // Attacking the player flags the ship hostile and records whether this AI started the
        // fight. It plays battle music for same-level-or-higher characters and bosses.
        if (target.CompareTag("Player") && !repairingTarget)
        {
            ss.ffSys.FlagHostileToPlayer(true);
            aiStartedFight = startedFight;
            ss.AdjustMinimapIcon(1);
            if (Char.level >= PChar.Char.level || Char.AIType == (int)AIType.Boss) { Music.PlayBattleMusic(); }
        }
    }

    public virtual void ForgetTarget(bool checkTargetLastPosition)
    {
        // Drops the target from aggro. Losing a player target may award a deed, resets player
        // damage beyond 400 units, and can send the ship to the player's last position. Turrets
        // forget their targets, and deployed attack drones are recalled.
        aggro.Remove(target);
        if (target != null)
        {
            if (target.CompareTag("Player"))
            {
                if (aiStartedFight && Char.factionIndex <= 2 && ss.dmgByPlayer == 0 && Char.AIType == 0 && (!(this is AIFleetMember))) { GameData.data.AddDeed("AvoidedIndSyndPMCShip"); }
                if (Vector3.Distance(target.position, transform.position) > 400 && Char.AIType < 3)
                {
                    ss.dmgByPlayer = 0; // If target gets too far away, resets dmg by player
                }
                if (checkTargetLastPosition) { destination = target.transform.position; wayPoint = destination; stayAtDestinationTurns = 1; }// Go to where player is last seen
                target = null;
                targetEntity = null;
                if (ss != null) { ss.AdjustMinimapIcon(1); ss.CallUpdateBar(); }
                aiStartedFight = false;
            }
            else
            {
                target = null;
                targetEntity = null;
            }
            for (int i = 0; i < ss.weaponTurrets.Count; i++)
            {
                ss.weaponTurrets[i].ForgetTarget();
            }
        }
        if (ss.attackDrones.Count > 0 && attackDronesAE.Count > 0) // If has attack drones and deployed ones, recall
        {
            if (ss.GetDroneStatus(DroneType.Attack, attackDronesAE[0]))
            {
                for (int i = 0; i < attackDronesAE.Count; i++) { ss.DeployRecallDrones((int)DroneType.Attack, false, attackDronesAE[i]); }
            }
        }
    }

    public void HoldFire(int holdFireTime)
    {
        // Clears the main target too, so SetActions does not re-acquire it during the hold.
        mainTarget = null;
        ForgetTarget(false);
        NotAttackingTime = holdFireTime;
        for (int i = 0; i < ss.weaponTurrets.Count; i++) { ss.weaponTurrets[i].HoldFire(holdFireTime); }
    }

    //SERVICES
    public void StationAIServices(Station station)
    {
        // Refuels while idle at a station: energy and shields are topped up free, hull is repaired
        // in tenths, ammo is restocked to half of a target level, and drone parts are restocked.
        // Each purchase goes through PayCost.
        if (target != null) { return; }
        ss.stats.currEnergy = ss.stats.baseEnergy;
        ss.stats.currShield = ss.stats.baseShield * ss.energyMmt.valueMod(1);
        Item wItem;
        if ((int)ss.currHP < (int)ss.baseHP)
        {
            float repairPrice = station.GetRepairPrice(false, ss);
            int qnt = (int)(CheckCredits() / repairPrice);
            // Example with 500 credits at price 100: qnt = 5. At 40/100 HP, qnt2 = 1 + 6 = 7, so 5
            // tenths are bought. The minimum of 1 still fails inside PayCost when credits are
            // short.
            int qnt2 = 1 + (int)((ss.baseHP - ss.currHP) / ss.baseHP * 10);
            if (qnt > 10) { qnt = 10; }
            qnt = Mathf.Clamp(qnt, 1, qnt2);
            if (PayCost(repairPrice * qnt, PaymentType.Repair)) { ss.Repair(qnt * (ss.baseHP / 10)); }
        }
        bool soldAmmo = false;
        for (int i = 0; i < cs.ammoBuffers.Count; i++)
        {
            int id = cs.ammoBuffers[i].itemID;
            wItem = ItemDB.GetItem(id);
            // Target stock weighs 3 times the class, capped at 80% of cargo space. Class 2 with
            // weight 0.5 targets 12 rounds and buys only below 6.
            int goodQnt = (int)(3 * ss.shipClass / wItem.weight);
            if (goodQnt > (int)(cs.cargoSpace * 0.8f / wItem.weight)) { goodQnt = (int)(cs.cargoSpace * 0.8f / wItem.weight); }
            if (cs.ammoBuffers[i].qnt < goodQnt / 2)
            {
                float itemPrice = MarketSystem.GetMarketPriceByStation(wItem, station);
                if (itemPrice > -1 && CheckCredits() >= itemPrice)
                {
                    int boughtQnt = goodQnt - cs.ammoBuffers[i].qnt;
                    if (boughtQnt * wItem.weight > cs.FreeSpace(false, (int)ItemType.Ammunition, id))
                    {
                        // soldAmmo marks a purchase cut short by free space and triggers the
                        // message at the end.
                        soldAmmo = true;
                        boughtQnt = (int)(cs.FreeSpace(false, (int)ItemType.Ammunition, id) / wItem.weight);
                    }
                    if (boughtQnt > 0)
                    {
                        if ((CheckCredits() / itemPrice) < boughtQnt) { boughtQnt = (int)(CheckCredits() / itemPrice); }
                        if (PayCost(boughtQnt * itemPrice, PaymentType.RestockAmmo))
                        {
                            cs.StoreItem(3, id, 1, boughtQnt, 0, -1, -1);
                            ss.PlaySoundOnShip(ObjManager.GetAudio("Audio/gun_load"));
                        }
                    }
                }
            }
        }
        if (ss.attackDrones.Count > 0 || ss.repairDrones.Count > 0)
        {
            wItem = ItemDB.GetItem(23);
            int currQnt = cs.CheckCargoItemQuantity(3, 23, -1);
            // Each drone calls for stock weighing 2 units, under the same 80% cargo cap.
            int goodQnt = (int)((ss.attackDrones.Count + ss.repairDrones.Count) * (2f / wItem.weight));
            if (goodQnt > (int)(cs.cargoSpace * 0.8f / wItem.weight)) { goodQnt = (int)(cs.cargoSpace * 0.8f / wItem.weight); }
            if (currQnt < goodQnt)
            {
                float itemPrice = MarketSystem.GetMarketPriceByStation(wItem, station);
                if (itemPrice > -1 && CheckCredits() >= itemPrice)
                {
                    int boughtQnt = goodQnt - currQnt;
                    if (boughtQnt * wItem.weight > cs.FreeSpace(false, (int)ItemType.Ammunition, 23))
                    {
                        soldAmmo = true;
                        boughtQnt = (int)(cs.FreeSpace(false, (int)ItemType.Ammunition, 23) / wItem.weight);
                    }
                    if (boughtQnt > 0)
                    {
                        if ((CheckCredits() / itemPrice) < boughtQnt) { boughtQnt = (int)(CheckCredits() / itemPrice); }
                        if (PayCost(boughtQnt * itemPrice, PaymentType.RestockDrones))
                        {
                            cs.StoreItem(3, 23, 1, boughtQnt, 0, -1, -1);
                            ss.PlaySoundOnShip(ObjManager.GetAudio("Audio/gun_load"));
                        }
                    }
                }
            }
        }
        if (soldAmmo) { SideInfo.AddMsg(Lang.Get(6, 96, Char.Name())); }
        cs.UpdateAmmoBuffers();
    }

    public enum PaymentType { None, Repair, RestockAmmo, RestockDrones }

    public virtual float CheckCredits()
    {
        return cs.credits;
    }

    /// <summary>
    /// Payment fails when credits are short. A successful one lowers the credit loot by a quarter
    /// of the cost, floored at 5: paying 100 removes 25.
    /// </summary>
    public virtual bool PayCost(float value, PaymentType paymentType)
    {
        if (!cs.PayCreditCost(value)) { return false; }
        ss.loots[0].lootWeight -= (int)(value / 4); // Loses loot value to avoid abuse, costs equal to 1/4 of loot value
        if (ss.loots[0].lootWeight < 5) { ss.loots[0].lootWeight = 5; }
        return true;
    }
    public Color GetRelationColor()
    {
        return GetRelationColor(out _);
    }

    /// <summary>
    /// relMode 0 is friendly (green, or blue for the player's guard mercenary), 1 is neutral yellow
    /// and 2 is hostile red. Targeting the player, reputation of -1000 or less, or targeting
    /// anything flagged as the player marks hostile. Reputation of 1000 or more marks friendly.
    /// </summary>
    public Color GetRelationColor(out int relMode)
    {
        bool enemied = false;
        bool friended = false;
        bool friendPlayer = false;
        if (Player != null && target == Player.transform && !repairingTarget)
        {
            enemied = true;
        }
        else
        {
            if (Char.factionIndex > 0)
            {
                if (PChar.GetRep(Char.factionIndex) <= -1000) { enemied = true; }
                if (PChar.GetRep(Char.factionIndex) >= 1000) { friended = true; }
            }
            else if (Player != null)
            {
                if (this is AIMercenary && ((AIMercenary)this).guardTarget == Player.transform) { friended = true; friendPlayer = true; }
            }
            if (target != null && !target.CompareTag("Asteroid"))
            {
                if (targetEntity.ffSys.isPlayer && !repairingTarget) { enemied = true; friended = false; }
            }
        }
        Color tColor = Color.yellow;
        relMode = 1;
        if (enemied) { tColor = Color.red; relMode = 2; }
        if (friended)
        {
            if (friendPlayer) { tColor = new Color(.1f, .55f, 1); }
            else { tColor = new Color(0f, .75f, 0); }
            relMode = 0;
        }
        return tColor;
    }

    protected virtual void SearchForEnemies()
    {
        if (!canDealDmg || Char.behavior.role != 0) { return; }
        // Stops at the first collider, in OverlapSphere order, that qualifies, not the nearest.
        // NPCs must also pass ShouldEngageEnemy, stations are attacked only by fleet members, and
        // the player is attacked only outside safe zones and while not docked.
        int layerMask = 8704;
        Collider[] colliders = Physics.OverlapSphere(tf.position, (float)ss.stats.scannerPower, layerMask);
        Transform potentialTarget;
        SpaceShip tship;
        bool protectedZone;
        bool isFleetMember = this is AIFleetMember;
        AIControl taicontrol;
        for (int i = 0; i < colliders.Length && target == null; i++)
        {
            potentialTarget = colliders[i].transform;
            if (potentialTarget.CompareTag("Collider")) { potentialTarget = potentialTarget.GetComponent<ColliderControl>().ownerEntity.transform; }
            tship = potentialTarget.GetComponent<SpaceShip>();
            if (tship && tship != ss && ss.ffSys.TargetIsEnemy(tship.ffSys) && !tship.IsCloaked)
            {
                // Fleet members ignore safe zones.
                protectedZone = !isFleetMember && gameManager.TargetInSafeZone(potentialTarget, Char.factionIndex);
                if (potentialTarget.CompareTag("NPC") && !protectedZone)
                {
                    taicontrol = potentialTarget.GetComponent<AIControl>();
                    if (ShouldEngageEnemy(taicontrol.Char.level, (int)tship.shipClass, false)) { SetNewTarget(potentialTarget, true); break; }
                }
                if (potentialTarget.CompareTag("Station") && isFleetMember) { SetNewTarget(potentialTarget, true); break; }
                if (potentialTarget.CompareTag("Player") && !protectedZone && !Inventory.instance.inStation)
                {
                    SetNewTarget(potentialTarget, true);
                    if (PChar.Char.level < 20) { gameManager.ExtendSpawnEnemyTime(); }
                    PChar.ShowTutorial(Tutorial.combat);
                    break;
                }
            }
        }
        if (target != null) { mining = false; }
    }

    public virtual void SearchForRepairTargets()
    {
        if (objectsScan.friendlyObjects == null) { return; }
        List<ScanObject> possible = objectsScan.friendlyObjects;
        SpaceShip friendly;
        Transform potentialTarget = null;
        float hurtRate;
        float bestHurtRate = 0;
        // Only every second entry of the friendly list is checked.
        for (int i = 0; i < possible.Count; i += 2)
        {
            if (possible[i] != null && possible[i].trans != null && possible[i].trans != transform)
            {
                friendly = possible[i].trans.GetComponent<SpaceShip>();
                // Picks the friendly with the largest missing-health fraction: 30/100 HP gives
                // 0.7. Undamaged ships are never chosen.
                hurtRate = 1 - friendly.currHP / friendly.baseHP;
                if (hurtRate > 0 && hurtRate > bestHurtRate) { bestHurtRate = hurtRate; potentialTarget = possible[i].trans; }
            }
        }
        if (potentialTarget != null) { SetRepairTarget(potentialTarget); mining = false; }
    }

    public virtual void SearchForAsteroids(float radius)
    {
        if (!canDealDmg || Char.behavior.role != 2) { return; }
        // Class 3 and smaller hulls keep their current asteroid. Larger ones re-pick the nearest
        // asteroid on every tick.
        if (ss.shipClass <= 3 && target != null && target.CompareTag("Asteroid")) { return; }
        int layerMask = 1024;
        Collider[] colliders = Physics.OverlapSphere(tf.position, radius, layerMask);
        Transform potentialTarget;
        float newDistance;
        float closestDistance = 9999;
        int closestTargetIndex = -1;

        for (int i = 0; i < colliders.Length; i++)
        {
            potentialTarget = colliders[i].transform;
            newDistance = Vector3.Distance(tf.position, potentialTarget.position);
            if (newDistance < closestDistance) { closestDistance = newDistance; closestTargetIndex = i; }
        }
        if (closestTargetIndex >= 0)
        {
            mining = true;
            target = colliders[closestTargetIndex].transform;
            targetEntity = target.GetComponent<Entity>();
            if (hasTurrets)
            {
                for (int i = 0; i < ss.weaponTurrets.Count; i++)
                {
                    // Turrets that are idle or already mining switch to this asteroid; turrets
                    // fighting ships keep their targets.
                    if (ss.weaponTurrets[i].target == null || ss.weaponTurrets[i].target.CompareTag("Asteroid"))
                    {
                        ss.weaponTurrets[i].NotAttackingTime = 0;
                        ss.weaponTurrets[i].SetMiningTarget(target); // If the turret is not busy, it will face the asteroid
                    }
                }
            }
        }
    }

    public bool RequestDialog(Transform requester)
    {
        // Returns false only while a request is pending. Otherwise it returns true, and the answer
        // arrives later through Invoke.
        if (hailing) { return false; } // only one dialog at a time
        bool accept = true;
        if (target == requester) { accept = false; } // Won't talk with something atacking it
        // Each past extortion adds a 40% refusal chance: one gives 39 in 100, three always refuse.
        if (UnityEngine.Random.Range(1, 101) < (Char.timesExtorted * 40)) { accept = false; } // Won't talk with a ship the player repeatedly extortted
        float delay = 1.2f; // Non-responsive AI forces the player to wait            
        if (accept)
        {
            delay = UnityEngine.Random.Range(0.3f, 1.2f); // Responsive AI allows player to open dialog with only a small delay
            Invoke("AcceptDialogRequest", delay);
        }
        else { Invoke("IgnoreDialogRequest", delay); }
        hailing = true;
        return true;
    }

    private void AcceptDialogRequest()
    {
        hailing = false;
        GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Dialog").GetComponent<NPCDialog>().Open(this);
        GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>().HideText(false);
    }

    private void IgnoreDialogRequest()
    {
        hailing = false;
        GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>().ShowWarning("No response.");
    }

    public void DropExtortLoot()
    {
        ss.loots[0].lootWeight /= 2; // Probably paid half, low value items only
        LootStruct ls = ss.loots[0];
        // Halving is permanent on slot 0. The dropped copy is then scaled by the player's credit
        // loot modifier: 160 becomes 80, then 100 with a 0.25 modifier.
        ls.lootWeight = Mathf.RoundToInt(ls.lootWeight * (1f + PChar.Char.creditLootMod));
        gameManager.GetComponent<LootSystem>().DropLoot(transform.position, ls);
        SoundSys.PlaySound(11, true);
    }

    public virtual void BroadcastSignal(string msg, Transform attacker)
    {
        // Rallies same-faction non-repair AIs within broadcast range that newly add the attacker
        // to their aggro. Faction 0 never rallies, and only one broadcast per reaction tick goes
        // out.
        if (canBroadcast == false || attacker == null) { return; }
        int layerMask = 512;
        Collider[] colliders = Physics.OverlapSphere(tf.position, broadcastRange, layerMask);
        Transform potentialAlly;
        AIControl tAIcontrol;
        foreach (Collider pot in colliders)
        {
            potentialAlly = pot.transform;
            if (potentialAlly.CompareTag("Collider")) { potentialAlly = potentialAlly.GetComponent<ColliderControl>().ownerEntity.transform; }
            tAIcontrol = potentialAlly.GetComponent<AIControl>();
            if (potentialAlly != transform && tAIcontrol && msg == "UnderAttack" && tAIcontrol.Char.behavior.role != 1 && Char.factionIndex > 0 && Char.factionIndex == tAIcontrol.Char.factionIndex)
            {
                if (tAIcontrol.aggro.Add(attacker, 300))
                {
                    tAIcontrol.SetNewTarget(attacker, true);
                }
            }
        }
        canBroadcast = false;
    }

    public void WarpDisappear(bool nearPlayer)
    {

        if (nearPlayer) { Instantiate(ObjManager.GetObj("Effects/WarpEffect"), tf.position, tf.rotation).GetComponent<AudioSource>().volume = SoundSys.SFXvolume / 2; }
        Destroy(gameObject);
    }

    public void WarpDisappear()
    {
        WarpDisappear(true);
    }

    public void WarpDisappearInvoked(float maxDelay)
    {
        // Disappears after a random delay, at most maxDelay, always with the warp effect.
        Invoke("WarpDisappear", UnityEngine.Random.Range(0.01f, maxDelay));
    }

    public virtual void Vanish()
    {
        Destroy(gameObject);
    }

    public void VanishInvoked(float maxDelay)
    {
        Invoke("Vanish", UnityEngine.Random.Range(0.01f, maxDelay));
    }

    public int GetReputation()
    {
        // Class 3 at rank 1 gives 60 * 1.5 = 90, and fleet members double it to 180.
        int reputation = (int)((30 + ss.shipClass * 10) * (1 + Char.rank * 0.5f));
        if(this is AIFleetMember) { reputation *= 2; }
        return reputation;
    }

    public virtual void Die(float playerDmgPerc)
    {
        // Shakes the player's screen within 120 units, more strongly when close: scale 2 at 20
        // units gives 0.2 + 1 * 1.0 = 1.2. Scripted characters update quests and the universe
        // roster, and large player damage shares award deeds and perks.
        if (pc != null)
        {
            float PlDist = Vector3.Distance(pc.transform.position, tf.position);
            if (PlDist < 120)
            {
                float shakeBase = transform.localScale.x / 2;
                if (shakeBase < 0.8f) { shakeBase = 0.8f; }
                pc.ScreenShakeBig(0.2f + shakeBase * ((120 - PlDist) / 100), false);
            }
            if (Char.AIType >= (int)AIType.MainCampaignScripted)
            {
                Char.alive = false;
                if (PChar.Char.AddKillCountToDefeatNPCGroupQuest(Char))
                {
                    QuestControl.instance.VerifyQuestsByType(QuestObjectiveType.DefeatNPC);
                }

                GameManager.instance.CheckCharacterDeath(this, playerDmgPerc);
                if (playerDmgPerc > 0.5f) { QuestControl.instance.VerifyClearEliminateQuests(pc.transform); } else { if (QuestControl.instance.CancelEliminateNPCQuests(Char)) { InfoPanelControl.inst.ShowWarning(Lang.Get(6, 89), 4); } }
                QuestControl.instance.VerifyQuestsByType(QuestObjectiveType.DefeatNPC);
                if (Char.Ind >= 0) // If NPC came from Universe array
                {
                    LootSystem.instance.DropSpecialCharacterLoot(Char, transform.position);
                    GameData.data.GetCurrentSector().RemoveNPC(Char);
                }
            }
            if (playerDmgPerc > 0.5f) { GameData.data.AddDeed("DestroyedShip"); } // New Deeds
            if (playerDmgPerc > 0.8f)
            {
                SpaceShip plShip = pc.GetSpaceShip;
                ShipClassLevel plShipClass = plShip.stats.modelData.shipClass;
                if (Char.AIType == (int)AIType.Boss)
                {
                    if (PChar.Char.level < 10) { PerkDB.AcquirePerk((int)PerkID.TheBull); }
                    if (Char.level > PChar.Char.level) { GameData.data.AddDeed("DefeatedHigherLevelBoss"); }
                    if (Char.level >= PChar.Char.level && pc != null && plShip.shipClass <= (int)ShipClassLevel.Yacht) { GameData.data.AddDeed("DefeatedBossWithYachtOrShuttle"); }
                }
                else if (Char.level > PChar.Char.level) { GameData.data.AddDeed("DefeatedHigherLevelEnemy"); }
                if (Char.rank == 1 && Char.level > (PChar.Char.level + 1) && (int)ss.stats.modelData.shipClass > ((int)plShipClass + 1) && pc.mercenaries.Count == 0) { PerkDB.AcquirePerk((int)PerkID.CorsairsHubris); }
                if (playerDmgPerc > 0.95f && Char.level > PChar.Char.level && (int)ss.stats.modelData.shipClass > (int)plShipClass && plShip.status.Get(ShipStatusName.Ambushing) != null) { GameData.data.AddDeed("AmbushAttack"); }
                if (Char.level >= PChar.Char.level && (int)plShipClass <= (int)ShipClassLevel.Corvette && (int)ss.stats.modelData.shipClass <= (int)ShipClassLevel.Corvette) { GameData.data.AddDeed("DogfightWin"); }
            }
        }
        if (aimTarget != null) { Destroy(aimTarget); }
        if (moveTarget != null) { Destroy(moveTarget); }
    }

    public float GetXPValue()
    {
        // Level 10 at class 2 is worth 80 + 10 * 35 = 430.
        return 80 + (Char.level * (5 + ss.shipClass * 15));
    }

    public int Audacity(int targetlevel, int targetShipClass, bool isPlayer)
    {
        // Full combat power gives 30, with 5 per level of advantage and 10 per class of advantage:
        // 2 levels below but 1 class above gives 30 - 10 + 10 = 30.
        int charAudacity = (int)(30 * shipType.combatPower);
        int levelAudacity = Char.level - targetlevel;
        int shipClassAudacity = (int)ss.stats.modelData.shipClass - targetShipClass;
        return charAudacity + levelAudacity * 5 + shipClassAudacity * 10;
    }

    public bool ShouldEngageEnemy(int targetlevel, int targetShipClass, bool isPlayer)
    {
        // Fleet members always engage. For the player, the skill modifier lowers audacity and
        // bounty raises it. Non-positive audacity still engages 10% of the time. A negative result
        // against the player sets avoidPlayer, and from then on this ship always declines the
        // player.
        if (this is AIFleetMember) { return true; }
        if (isPlayer && avoidPlayer) { return false; }
        int audacity = Audacity(targetlevel, targetShipClass, isPlayer);
        if (isPlayer)
        {
            audacity -= (int)(PChar.SKMod(16) * 5);
            audacity += ss.stats.bounty * 2;
        }
        if (audacity <= 0 && Random.Range(1, 101) <= 10) { audacity = 1; }
        if (isPlayer && audacity < 0) { avoidPlayer = true; }
        return audacity > 0;
    }

}
