/*
 * A Unity component that aims a ship or station turret and decides which of its mounted weapons
 * fire. Setup classifies the turret by what sits two levels up. An unmanned turret on a player
 * ship follows the mouse or crosshair each frame. Manned player turrets, AI ship turrets and
 * station turrets instead search scan lists on a timer, steer toward a jittered, lead-adjusted aim
 * point, raycast for line of fire, and call Fire or HoldFire on every ship weapon whose
 * turretMounted equals turretIndex. UpdateWeaponStatsModifier rebuilds weaponMods from
 * baseWeaponMods plus gunner bonuses. GetStats and GetFreeSpace serve equipment display and
 * fitting from game data.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponTurret : MonoBehaviour
{
    /// <summary>
    /// dorsalVentral turrets count as point defence, are never front firing and accept targets in
    /// any direction; limitedArch turrets are clamped each frame to archLimit either side of
    /// baseDegree.
    /// </summary>
    public WeaponTurretType type;
    public bool spinalMount;
    public bool manned;
    public bool hasSpecialStats;
    [Tooltip("0 == unlimited")]
    public float totalSpace; //0 == unlimited
    [Tooltip("0 == unlimited")]
    public int maxInstalledWeapons; //0 == unlimited
    public WeaponStatsModifier baseWeaponMods;

    [Header("Extra Barrels (gun tips)?")]
    [SerializeField]
    [Tooltip("Will fire from these barrels also")]
    public Transform[] extraBarrels;
    [Tooltip("Apply rotation to these objects as well")]
    public Transform[] turnAlong;
    [Tooltip("Alternate extra fire, when available?")]
    public bool alternateFire;

    [Space]
    [Tooltip("Show turret slot icon in a different location")]
    public Vector2 iconTranslate;

    public bool canRepair;
    public bool canDealDmg;
    public bool repairingTarget;
    public bool hasTorpedo;
    public bool frontFiring;
    public bool mining;
    /// <summary>
    /// Resting local yaw, folded into (-180, 180] by GetBaseAngles; Update uses it as the centre of
    /// a limitedArch turret's allowed swing.
    /// </summary>
    public float baseDegree;
    /// <summary>
    /// CanFireAgainst adds this to the ship's world yaw to get the arc centre in world space.
    /// </summary>
    public float baseDegreeRaw; // like above, but leave +/- 180

    [Tooltip("Has beam and normal weapons installed? for alternate firing")]
    public bool hasBothWeaponTypes;

    /// <summary>
    /// Patience counter: Update lowers it by one each second, and SetTarget refuses hostile targets
    /// while it is above zero.
    /// </summary>
    private int notAttackingTime;

    public bool active = true;
    public sbyte turretIndex = -1;
    [Tooltip("1 == Player ship, 2 == AI ship")]
    [HideInInspector]
    public int turretMode = 1;
    public static class TurretMode { public const int PointDefence = 2; }   // AI turrets aim and fire by themselves
    public string spriteName = "";
    /// <summary>
    /// Full arc width in degrees; archLimit is half of it, and 120 or more makes IsPDTurret true.
    /// </summary>
    public float degreesLimit = 10f;
    /// <summary>
    /// Turning step per frame is Time.deltaTime * 10 * turnSpeed, so the default 20 turns up to 200
    /// degrees per second.
    /// </summary>
    public float turnSpeed = 20f;
    public WeaponStatsModifier weaponMods = new WeaponStatsModifier();
    /// <summary>
    /// Projectile speed used for target lead; GetDesiredDistanceAndWeaponTypes takes it from the
    /// last non-beam weapon found, and lead is applied only at 40 or more.
    /// </summary>
    public float currWeaponSpeed = 60f;
    private float targetCheckTime = 0.33f; // Pt Def = 0.2f, else = 0.33f

    /// <summary>
    /// Helper object parented under DummyTargets whose position is the final aim point after error
    /// and lead; OnDestroy removes it.
    /// </summary>
    private GameObject aimTarget;

    private Transform tf;
    private Transform parentShipTrans;
    private Vector3 mousePosition;
    private PlayerControl pc;
    private AimControl aimControl;
    private AIControl aiControl;
    private AIStationControl aiStationControl;
    private Rigidbody rb;
    private SpaceShip ss;
    private Camera currCamera;
    /// <summary>
    /// Timer for the random flips of the aim-error directions, reset to 0.3 seconds.
    /// </summary>
    private float count;
    private float archLimit;
    /// <summary>
    /// Seconds until the next target search; Setup seeds it randomly so turrets do not all search
    /// on the same frame.
    /// </summary>
    private float checkCount;
    /// <summary>
    /// One-second timer that paces the notAttackingTime decrement.
    /// </summary>
    private float notAttackCount;
    /// <summary>
    /// True after HoldAllWeapons and cleared after a weapon fires, so Fire receives true only on
    /// the first call after a hold.
    /// </summary>
    private bool fireButtonDown = true;
    private int gunnerLevel;
    /// <summary>
    /// Signs (+1 or -1) giving the current drift direction of aimErrorX and aimErrorZ.
    /// </summary>
    private int aimErrorXPlus;
    private int aimErrorZPlus;

    /// <summary>
    /// Longest range among this turret's weapons plus adjustments; targets farther than this are
    /// dropped.
    /// </summary>
    private float desiredDistance;
    private float aimErrorX;
    private float aimErrorZ;
    private float lastTargetDistance;
    private bool firingBeamWeapon;
    private bool hasPointDefense;
    private bool playerFleetMember;
    private bool hasMissile;

    public int NotAttackingTime
    {
        // While the AI controller holds fire this reports 99, so SetTarget and SetTargetIfAble
        // reject hostile targets whatever the stored counter says.
        get { return aiControl != null && aiControl.holdingFire ? 99 : notAttackingTime; }
        set { notAttackingTime = value; }
    }
    public Transform target { get; private set; }
    public Entity targetEntity { get; private set; }
    public Transform focusTarget { get; private set; }
    public bool IsPDTurret
    {
        get { return type == WeaponTurretType.dorsalVentral || degreesLimit >= 120f; }
    }

    void Awake()
    {
        if(baseWeaponMods != null)
        {
            // Copies the spinal flag before any stats are read; GetStats uses spinalMounted to
            // choose its charge line count.
            baseWeaponMods.spinalMounted = spinalMount;
        }
    }

    void Start () {
        Setup();
    }

    public void GetBaseAngles()
    {
        // Example: a local yaw of 270 becomes -90, so the arc arithmetic in Update works with
        // signed angles.
        baseDegree = transform.localEulerAngles.y;
        if(baseDegree > 180)
        {
            baseDegree -= 360;
        }
        baseDegreeRaw = baseDegree;
    }

    public Vector3 GetAimPoint()
    {
        // aimTarget exists only after Setup has run for a manned, active turret.
        return aimTarget.transform.position;
    }

    public void Setup()
    {
        tf = transform;
        parentShipTrans = tf.parent.parent; //tf, ship turret, ship body, ship
        // Half the arc on each side; the default 10 degrees allows 5 either way.
        archLimit = degreesLimit / 2;

        // Front-firing turrets are the ones whose copilot can lend gunnery skill and whose
        // line-of-fire ray is lengthened by the ship's forward speed.
        frontFiring = (type != WeaponTurretType.dorsalVentral) && (transform.localEulerAngles.y > -30f && transform.localEulerAngles.y < 30f);

        string aimTName = "";

        ss = parentShipTrans.GetComponent<SpaceShip>();
        // Stays inactive unless the owner has a PlayerControl, AIControl or AIStationControl, and
        // Update does nothing for an inactive turret.
        active = false;
        if (parentShipTrans.GetComponent<PlayerControl>())
        {
            active = true;
            turretMode = 1;
            if (GameObject.FindGameObjectWithTag("Player"))
            {
                pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
            }
            currCamera = Camera.main;
            aimControl = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("AimControl").GetComponent<AimControl>();
            // Starts the player turret facing straight ahead in local space.
            tf.localEulerAngles = new Vector3(0, 0, 0);

            ShipCrew crew = ss.crew;
            if (crew != null)
            {
                AssignedCrewMember acm = crew.GetGunner(turretIndex);
                if (acm != null)
                {
                    CrewMember cm = acm.crewMember;
                    gunnerLevel = cm.GetSkillLevel(CrewPosition.Gunner, ss);
                    // A gunner with negative control leaves the turret unmanned, so it falls back
                    // to following the cursor.
                    manned = acm.control >= 0;
                    aimTName = "Player Turret Aim target";
                }
                else manned = false;
            }
            else manned = false;
        }
        else
        {
            // AI ships and stations are treated as manned; active is still set only when a
            // matching controller is found below.
            turretMode = 2;
            manned = true;
            aiControl = parentShipTrans.GetComponent<AIControl>();
            if (aiControl)
            {
                active = true;
                playerFleetMember = aiControl.Char is PlayerFleetMember;
                // pull gunner level from a crew member
                if (playerFleetMember) // do not use this portion for just normal NPC captained ships
                {
                    ShipCrew crew = ss.crew;
                    if (crew != null)
                    {
                        AssignedCrewMember acm = crew.GetGunner(turretIndex);
                        if (acm != null)
                        {
                            CrewMember cm = acm.crewMember;
                            gunnerLevel = cm.GetSkillLevel(CrewPosition.Gunner, ss);
                        }
                        else
                        {
                            // Example: a captain gunner level of 10 gives 4, a copilot level of 8
                            // gives RoundToInt(5.6) = 6, and the larger value, 6, is used.
                            int captainGunnerLevel = Mathf.RoundToInt(aiControl.Char.gunnerLevel * 0.4f);
                            int copilotGunnerLevel = 0;
                            if (ss.shipClass <= 3 && frontFiring && crew.GetCopilot() != null) // ShipClass Fighter/Frigate/Destroyer/HeavyDestroyer
                            {
                                CrewMember cp = crew.GetCopilot();
                                copilotGunnerLevel = Mathf.RoundToInt(cp.GetSkillLevel(CrewPosition.Gunner, ss) * 0.7f); // copilot skill is reduced by 30%
                            }
                            gunnerLevel = captainGunnerLevel > copilotGunnerLevel ? captainGunnerLevel : copilotGunnerLevel;
                        }
                    }
                }
                else gunnerLevel = aiControl.Char.gunnerLevel;

                aimTName = "Turret Aim target";
                tf.localEulerAngles = new Vector3(0, 0, 0);
            }
            else
            {
                aiStationControl = parentShipTrans.GetComponent<AIStationControl>();
                if (aiStationControl)
                {
                    active = true;
                    // Integer division: a station level of 7 gives 5 + 3 = 8.
                    gunnerLevel = 5 + aiStationControl.station.level / 2;
                    aimTName = "Station turret Aim target";
                    // Station turrets skip the velocity-lengthened ray in ClearLOF.
                    frontFiring = false;
                }
            }
        }

        // Only manned, active turrets get the aim helper, error directions, alternate-fire timer
        // and weapon scan; an unmanned player turret needs none of these.
        if (manned && active)
        {
            rb = parentShipTrans.GetComponent<Rigidbody>();
            if (aimTarget == null)
            {
                aimTarget = new GameObject();
            }
            aimTarget.transform.SetParent(GameObject.FindGameObjectWithTag("TempObjects").transform.Find("DummyTargets"));
            aimTarget.name = aimTName;
            aimErrorXPlus = -1;
            if (Random.Range(0, 2) == 1)
            {
                aimErrorXPlus = 1;
            }
            aimErrorZPlus = -1;
            if (Random.Range(0, 2) == 1)
            {
                aimErrorZPlus = 1;
            }
            // Toggles beam and normal fire every 2 seconds, starting immediately.
            InvokeRepeating("AlternateWeaponTypeFiring", 0f, 2f);
            checkCount = Random.Range(0.01f, 0.33f);
            // Must run after gunnerLevel is set, because gunnerLevel is added to desiredDistance
            // there.
            GetDesiredDistanceAndWeaponTypes();
        }
	}

    public void GetStationWeaponMods(AIStationControl aisc)
    {
        // Replaces weaponMods entirely with the station's modifiers.
        weaponMods = aisc.GetWeaponMods();
    }

    public string GetStats()
    {
        // Builds a rich-text description. imgSpaceCount is reset to 2 only when spriteName is set,
        // and each leading header line written lowers it by one.
        string s = "";
        string color = ColorSys.infoText2;
        if (spriteName != "")
        {
            baseWeaponMods.imgSpaceCount = 2;
            if (spinalMount)
            {
                s += "<size=14>" + baseWeaponMods.imgSpace + color + Lang.Get(5, 337) + "</color></size>\n\n";
                baseWeaponMods.imgSpaceCount -= 1;
            }
        }

        if (extraBarrels != null && extraBarrels.Length > 0)
        {
            // The main barrel counts too, so two extra barrels are shown as 3.
            s += "<size=14>" + baseWeaponMods.imgSpace + color + Lang.Get(5, 317, "</color><b>" + (extraBarrels.Length + 1) + "</b>" + color) + "</color></size>\n\n";
            baseWeaponMods.imgSpaceCount -= 1;
        }

        color = ColorSys.infoText3;

        if (maxInstalledWeapons > 0)
        {
            s += color + Lang.Get(5, 336, "</color><b>" + maxInstalledWeapons + "</b>" + color) + "</color>\n";
        }

        if (baseWeaponMods != null)
        {
            s += baseWeaponMods.GetString();
        }

        if (baseWeaponMods.chargeTime > 0)
        {
            // Spinal mounts show 3 in the charge text and others 1.
            int lines = baseWeaponMods.spinalMounted ? 3 : 1;
            string s1 = Lang.Get(5, 345, "</color><b>" + lines + "</b>" + color);
            string s2 = Lang.Get(5, 345, "</color><b>+100%</b>" + color);
            s += "<size=13>" + color + Lang.Get(5, 339, s1, s2) + "</color></size>\n";
        }

        return s;
    }

    public void GetWeaponMods()
    {
        // The charged damage boost is not part of the base modifiers, so it is saved before
        // weaponMods is rebuilt and restored afterwards.
        float wChargedBaseDamageBoost = weaponMods.weaponChargedBaseDamageBoost;

        if (baseWeaponMods != null)
        {
            weaponMods = new WeaponStatsModifier(baseWeaponMods);
        }
        else
        {
            weaponMods = new WeaponStatsModifier();
        }
        weaponMods.weaponChargedBaseDamageBoost = wChargedBaseDamageBoost;
    }

    public void UpdateWeaponStatsModifier()
    {
        // Unity's overloaded null check catches a destroyed component.
        if(this == null)
        {
            return;
        }
        if(ss == null)
        {
            // Lets this run before Setup has cached the ship.
            ss = transform.parent.parent.GetComponent<SpaceShip>();
        }

        // Resets to base values first so that crew bonuses applied below do not stack across
        // repeated calls.
        GetWeaponMods();

        AssignedCrewMember gunner = ss.crew != null ? ss.crew.GetGunner(turretIndex) : null;
        if (gunner != null)
        {
            CrewMember cm = CrewDB.GetCrewMember(gunner.crewMemberID);
            gunnerLevel = cm.GetSkillLevel(CrewPosition.Gunner, ss);

            List<SkillShipBonus> ssbs = cm.GetSkillShipBonus(CrewPosition.Gunner);
            for (int i = 0; i < ssbs.Count; i++)
            {
                // Each gunner skill bonus is applied with its level and modifier to the fresh
                // weaponMods.
                ssbs[i].GetShipBonus().ApplyBonus(weaponMods, ssbs[i].level, ssbs[i].modifier);
            }

            if (cm.traits != null)
            {
                for (int tt = 0; tt < cm.traits.Count; tt++)
                {
                    CrewTrait trt = cm.traits[tt];
                    // Only traits that apply to the Gunner position affect the turret.
                    if (trt.positions.Contains(CrewPosition.Gunner))
                        trt.ShipBonus().ApplyBonus(weaponMods, trt.level, trt.modifier);
                }
            }
            manned = true;
            // gunner is a captain's log character; turret with gunner assigned to them is inactive
            if (gunner.control < 0 && !playerFleetMember) manned = false;
        }
        else if (turretMode == 1) gunnerLevel = 0;

        if (weaponMods.heatCapBonus != 0) // per ss
        {
            // The flat bonus is added before the percentage is applied: a cap of 100 with bonus 20
            // and mod 0.1 becomes RoundToInt(120 * 1.1) = 132.
            ss.slotHeatCap[turretIndex] += weaponMods.heatCapBonus;
        }
        if (weaponMods.heatCapMod != 0f) // per % ss
        {
            ss.slotHeatCap[turretIndex] = Mathf.RoundToInt(ss.slotHeatCap[turretIndex] * (1f + weaponMods.heatCapMod));
        }
    }

    void AlternateWeaponTypeFiring()
    {
        // Each 2-second tick flips mode three times in four. Switching away from beams holds every
        // weapon so beams stop.
        if (hasBothWeaponTypes && Random.Range(0, 4) > 0) // 75% chance
        {
            firingBeamWeapon = !firingBeamWeapon;
            if (!firingBeamWeapon)
            {
                HoldAllWeapons();
            }
        }
    }

    public float GetFreeSpace(List<EquipedWeapon> eqWeaps = null)
    {
        // Sums the space of entries in eqWeaps whose slotIndex matches this turret, defaulting to
        // the current ship's saved weapons. Example: totalSpace 0 becomes 99, and weapons of 10
        // and 15 leave 74.
        float maxSpace = totalSpace;
        if (totalSpace <= 0)
        {
            maxSpace = 99;
        }
        float usedSpace = 0;
        if (eqWeaps == null)
        {
            eqWeaps = GameData.data.spaceShipData.weapons;
        }
        int numInstalled = 0;
        {
            TWeapon w;
            for (int i = 0; i < eqWeaps.Count; i++)
            {
                w = GameData.data.weaponList[eqWeaps[i].weaponIndex];

                if (eqWeaps[i].slotIndex == turretIndex)
                {
                    usedSpace += w.space;
                    numInstalled++;
                }
            }
        }
        if (maxInstalledWeapons > 0 && numInstalled >= maxInstalledWeapons)
        {
            return 0;
        }
        return maxSpace - usedSpace;
    }

    /// <summary>
    /// Scans the ship's weapons on this turret to set range, capability flags and the beam/normal
    /// mix that CanFireWeaponType and Update depend on.
    /// </summary>
    private void GetDesiredDistanceAndWeaponTypes()
    {
        bool foundBeamWeapon = false;
        bool foundNormalWeapon = false;
        hasPointDefense = false;
        hasMissile = false;
        canRepair = false;
        canDealDmg = false;
        hasTorpedo = false;
        {
            Weapon w;
            for (int i = 0; i < ss.weapons.Count; i++)
            {
                w = ss.weapons[i];
                if (w.turretMounted == turretIndex)
                {
                    if (desiredDistance < w.range)
                    {
                        desiredDistance = w.range;
                    }

                    if (w.wRef.compType == WeaponCompType.BeamWeaponObject)
                    {
                        foundBeamWeapon = true;
                    }
                    else if (w.wRef.compType == WeaponCompType.WeaponObject)
                    {
                        foundNormalWeapon = true;
                        currWeaponSpeed = w.wRef.speed;
                    }
                    if (w.wRef.canHitProjectiles)
                    {
                        hasPointDefense = true;
                    }
                    // Every mounted weapon sets exactly one of canRepair or canDealDmg, so a
                    // turret can have both.
                    if (w.wRef.damageType == DamageType.Repair)
                    {
                        canRepair = true;
                    }
                    else
                    {
                        canDealDmg = true;
                    }
                    if (w.wRef.type == WeaponType.Torpedo)
                    {
                        hasTorpedo = true;
                    }
                    if (w.wRef.type == WeaponType.Missile)
                    {
                        hasMissile = true;
                    }
                    // Pushes the turret's manned state to each of its weapons.
                    w.manned = manned;
                }
            }
        }
        hasBothWeaponTypes = foundBeamWeapon && foundNormalWeapon;
        // A beam-only turret fires beams from the start; a mixed turret starts on normal weapons
        // and alternates.
        firingBeamWeapon = foundBeamWeapon && !foundNormalWeapon;
        // Torpedo turrets engage from at least 40 plus the ship's max speed.
        if (hasTorpedo && desiredDistance < 40 + ss.stats.maxSpeed)
        {
            desiredDistance = 40 + ss.stats.maxSpeed;
        }
        // +/- 1 from the gunner level signifies the NPC's precision even from target to target (like having a lousy/skilled day)
        if (aiStationControl == null)
        {
            desiredDistance += gunnerLevel;
        }
        if (hasPointDefense)
        {
            // This interval becomes checkCount after every search in Update.
            targetCheckTime = 0.2f; // let PDT's acquire targets faster
        }
        else
        {
            targetCheckTime = 0.33f;
        }
    }

    private bool CanFireWeaponType(TWeapon weap, bool hasAim)
    {
        // Missiles may fire before the turret has lined up; every other weapon needs hasAim.
        if (weap.type != WeaponType.Missile)
        {
            if (!hasAim)
            {
                return false;
            }
        }
        if (weap.damageType == DamageType.Repair)
        {
            return repairingTarget; // can only shoot repair gun at repair target
        }
        else
        {
            if (repairingTarget)
            {
                return false; // can't shoot damage weapon at repair target
            }
        }

        // Projectiles and drones are only engaged by weapons that can hit projectiles.
        if (!weap.canHitProjectiles)
        {
            if (target.CompareTag("Projectile") || target.CompareTag("Drone"))
            {
                return false;
            }
        }

        WeaponCompType comp = weap.compType;
        // On a mixed turret only the currently selected kind, beam or non-beam, may fire.
        if (!hasBothWeaponTypes)
        {
            return true;
        }
        if (firingBeamWeapon)
        {
            return comp == WeaponCompType.BeamWeaponObject;
        }
        else return comp != WeaponCompType.BeamWeaponObject;
    }

    /// <summary>
    /// Search priority: small objects for damaging point defence, then the focus target, then
    /// friendlies to repair, then the miner's current AI target, then hostiles.
    /// </summary>
    private void SearchForATarget()
    {
        ScanSystem scan;
        Transform targ = null;
        int role = 0; // 0 nothing, 1 mercenary, 2 miner,  3 escort, 4 trader, 5 bounty hunter, 6 pirate
        if (aiControl)
        {
            scan = aiControl.objectsScan;
            role = aiControl.Char.behavior.role;
            targ = aiControl.target;
        }
        else if (aiStationControl)
        {
            scan = aiStationControl.enemyScan;
        }
        else // pc
        {
            scan = pc.objectsScan;
        }
        bool foundTarg = false;

        if (hasPointDefense && canDealDmg)
        {
            foundTarg = FindTarget(scan.smallObjects, true);
        }
        // A reachable focus target ends the search here, so repair and hostile scans are skipped.
        if (!foundTarg && focusTarget != null && CanFireAgainst(focusTarget) > 0)
        {
            if (target != focusTarget)
            {
                SetTarget(focusTarget);
            }
            return;
        }
        if (!foundTarg && canRepair)
        {
            foundTarg = FindTarget(scan.friendlyObjects, false);
        }
        // Miners take the AI controller's own target only while the turret has none.
        if (!foundTarg && role == 2 && target == null) // miner
        {
            if (targ != null)
            {
                SetMiningTarget(targ);
            }
            foundTarg = target != null;
        }
        if (!foundTarg && canDealDmg)
        {
            FindTarget(scan.hostileObjects, false);
        }
    }

    /// <summary>
    /// Picks the nearest object that CanFireAgainst accepts and that is closer than 1000 units,
    /// then hands it to the matching setter; returns whether a target was set.
    /// </summary>
    private bool FindTarget(List<ScanObject> objs, bool smallObject)
    {
        if (objs == null || objs.Count == 0)
        {
            return false;
        }
        int closeTarg = -1;
        float closeDist = 1000f;
        for (int b = 0; b < objs.Count; b++)
        {
            if (objs[b] != null && objs[b].trans != null)
            {
                float dist = CanFireAgainst(objs[b].trans);
                if (dist > 0 && dist < closeDist)
                {
                    closeTarg = b;
                    closeDist = dist;
                }
            }
        }
        if (closeTarg >= 0)
        {
            if (smallObject)
            {
                // Small objects bypass SetTarget's friend/foe and patience checks.
                return SetTargetSmallObject(objs[closeTarg].trans);
            }
            else
            {
                return SetTarget(objs[closeTarg].trans);
            }
        }
        return false;
    }

    void Update()
    {
        if (active)
        {
            // An unmanned player turret follows the cursor or aim crosshair instead of choosing
            // targets.
            if (turretMode == 1 && !manned)
            {
                if (currCamera == null)
                {
                    currCamera = Camera.main;
                    if (currCamera == null)
                    {
                        return;
                    }
                }
                if (pc.aimMode == 0) // Mouse/Default
                {
                    mousePosition = Input.mousePosition;
                }
                else
                {
                    mousePosition = aimControl.crosshair.position;
                }
                // Uses the camera height as the depth for ScreenToWorldPoint, so the cursor is
                // projected to a world point at that distance from the camera.
                mousePosition.z = pc.cameraY;
                mousePosition = currCamera.ScreenToWorldPoint(mousePosition);
                Quaternion rotation = Quaternion.LookRotation(mousePosition - tf.position);
                float mult = Time.deltaTime * 10f * turnSpeed;
                tf.rotation = Quaternion.RotateTowards(tf.rotation, rotation, mult);
            }
            else
            {
                // Manned player turrets and every AI turret search for targets on the checkCount
                // timer.
                checkCount -= Time.deltaTime;
                if (checkCount <= 0)
                {
                    SearchForATarget();
                    CheckCurrentTarget();
                    checkCount = targetCheckTime;
                }
                notAttackCount -= Time.deltaTime;
                if (notAttackCount <= 0) // patience wears down in combat
                {
                    // The counter can go below zero; only a value above zero blocks hostile
                    // targeting.
                    notAttackingTime--;
                    notAttackCount = 1;
                }

                if (target != null && !ss.IsCloaked) // AI
                {
                    CalculateAimError();
                    count -= Time.deltaTime;
                    if (count <= 0)
                    {
                        if (Random.Range(1, 11) <= 1) // 10% chance
                        {
                            aimErrorXPlus = aimErrorXPlus * -1;
                        }
                        if (Random.Range(1, 11) <= 1)
                        {
                            aimErrorZPlus = aimErrorZPlus * -1;
                        }
                        // Directions are reconsidered every 0.3 seconds.
                        count = 0.3f;
                    }
                    // -------------
                    float distanceToTarget = Vector3.Distance(target.position, tf.position);
                    if (!firingBeamWeapon)
                    {
                        // Non-beam fire measures to roughly the target's edge: a target scale of 4
                        // makes it count as 20 units closer.
                        distanceToTarget -= target.localScale.x * 5;
                    }
                    if (distanceToTarget <= desiredDistance && ss.energyMmt.valueMod(0) > -3f)
                    {
                        // Aims even when no weapon may fire, so the turret keeps tracking.
                        bool hasAim = AimAtTarget();
                        Weapon eqW;
                        bool firedAWeapon = false;
                        for (int w = 0; w < ss.weapons.Count; w++)
                        {
                            eqW = ss.weapons[w];
                            if (eqW.turretMounted == turretIndex && CanFireWeaponType(eqW.wRef, hasAim))
                            {
                                // Each weapon also needs the target within its own range2; the
                                // others on the turret are held.
                                if (distanceToTarget <= eqW.range2)
                                {
                                    eqW.Fire(target, fireButtonDown);
                                    firedAWeapon = true;
                                }
                                else
                                {
                                    eqW.HoldFire();
                                }
                            }
                        }
                        if (firedAWeapon)
                        {
                            // Any shot breaks the ship's cloak and clears fireButtonDown for later
                            // calls.
                            ss.RemoveCloak();
                            fireButtonDown = false;
                        }
                        else
                        {
                            HoldAllWeapons();
                        }
                    }
                    else
                    {
                        HoldAllWeapons();
                    }
                    if (distanceToTarget > desiredDistance) // target too far away
                    {
                        ForgetTarget();
                    }
                    // Feeds CalculateAimError on the next frame.
                    lastTargetDistance = distanceToTarget;
                }
                else
                {
                    HoldAllWeapons();
                }
            }

            // Applies after both the cursor and the AI rotation. Example: baseDegree 90, archLimit
            // 30 and a local yaw of 150 give 60, which is snapped to 120.
            if (type == WeaponTurretType.limitedArch)
            {
                // limit turret range of motion
                float localDegree = tf.localEulerAngles.y - baseDegree;
                if (localDegree > 180)
                {
                    localDegree -= 360;
                }
                if (localDegree < -(archLimit))
                {
                    tf.localEulerAngles = new Vector3(0, -archLimit + baseDegree, 0);
                }
                if (localDegree > archLimit)
                {
                    tf.localEulerAngles = new Vector3(0, archLimit + baseDegree, 0);
                }
            }

            // Extra parts copy the turret's final world rotation, after clamping.
            for (int ttt = 0; ttt < turnAlong.Length; ttt++)
            {
                turnAlong[ttt].rotation = tf.rotation;
            }
        }
    }

    /// <summary>
    /// Drops inactive targets, friendly ships already at full HP, and ships that are cloaked or no
    /// longer enemies. Targets that are not ships are checked only for being active.
    /// </summary>
    private void CheckCurrentTarget()
    {
        if (target == null)
        {
            return;
        }

        if (!target.gameObject.activeSelf)
        {
            ForgetTarget();
            return;
        }

        SpaceShip ship = targetEntity as SpaceShip;
        if (ship)
        {
            if (repairingTarget && ship.currHP >= ship.baseHP)
            {
                ForgetTarget();
                return;
            }
            if (!repairingTarget && (ship.IsCloaked || !ss.ffSys.TargetIsEnemy(ship.ffSys)))
            {
                ForgetTarget();
                return;
            }
        }
    }

    public void ForgetTarget()
    {
        // Also clears focusTarget, so SearchForATarget falls back to its scan lists.
        target = null;
        targetEntity = null;
        repairingTarget = false;
        mining = false;
        focusTarget = null;

        HoldAllWeapons();
    }

    public void SetTargetIfAble(Transform newTarget)
    {
        if (NotAttackingTime <= 0 && CanFireAgainst(newTarget) > 0) // can be distrupted (and forgetspace) when targeting FORCE targets and traveling to far away places
        {
            SetTarget(newTarget);
        }
    }

    public void SetFocusTarget(Transform newFocusTarget)
    {
        focusTarget = newFocusTarget;
    }

    /// <summary>
    /// The target must have an Entity component. Friendly targets need repair capability; hostile
    /// ones need damage capability and patience of zero or less. Asteroids switch on mining.
    /// </summary>
    public bool SetTarget(Transform newTarget)
    {
        Entity e = newTarget.GetComponent<Entity>();
        bool friendlyTarget = ss.ffSys.TargetIsFriendly(e.ffSys);
        if (!friendlyTarget && NotAttackingTime > 0)
        {
            return false;
        }
        if ((friendlyTarget && !canRepair) || (!friendlyTarget && !canDealDmg))
        {
            return false;
        }
        target = newTarget;
        targetEntity = e;
        repairingTarget = friendlyTarget;
        mining = target.CompareTag("Asteroid");
        return true;
    }

    public bool SetTargetSmallObject(Transform newTarget)
    {
        if (newTarget == null)
        {
            return false;
        }
        target = newTarget;
        // Sets the target without any friend/foe or patience test.
        targetEntity = target.GetComponent<Entity>();
        repairingTarget = false;
        mining = false;
        return true;
    }

    public void SetMiningTarget(Transform newTarget)
    {
        if (newTarget == null)
        {
            return;
        }
        target = newTarget;
        targetEntity = target.GetComponent<Entity>();
        repairingTarget = false;
        mining = true;
    }

    /// <summary>
    /// Returns the distance when the turret can engage the target, otherwise -1. Example: a station
    /// of scale 3 with torpedoes mounted gets 6 + 25 + 40 = 71 units of slack beyond
    /// desiredDistance.
    /// </summary>
    private float CanFireAgainst(Transform targetTrans)
    {
        float distance = Vector3.Distance(transform.position, targetTrans.position);
        float mod = targetTrans.localScale.x * 2;
        if (targetTrans.CompareTag("Station"))
        {
            mod += 25f;
        }
        if (hasTorpedo)
        {
            mod += 40;
        }
        if (distance > desiredDistance + mod)
        {
            return -1f;
        }
        // Missile and dorsalVentral turrets accept any bearing within range.
        if (hasMissile || type == WeaponTurretType.dorsalVentral)
        {
            return distance;
        }
        if (type == WeaponTurretType.limitedArch)
        {
            Quaternion targetRotation = Quaternion.LookRotation(targetTrans.position - tf.position);
            float targetY = targetRotation.eulerAngles.y;
            // Signed angle between the arc centre in world yaw and the bearing to the target; 5
            // degrees of slack are allowed on each side of archLimit.
            float tDegree = Mathf.DeltaAngle(parentShipTrans.eulerAngles.y + baseDegreeRaw, targetY);
            if (-(archLimit + 5) < tDegree && tDegree < (archLimit + 5))
            {
                return distance;
            }
            return -1f;
        }
        // Every other turret type rejects targets here.
        return -1f;
    }

    public void HoldFire(int howLong)
    {
        // Drops the target and any focus; howLong counts seconds because Update lowers the counter
        // once per second.
        ForgetTarget();
        HoldAllWeapons();
        if (howLong > 0 && !canRepair) // can never lose patience when targeting things we need
        {
            NotAttackingTime = howLong;
        }
    }

    private void HoldAllWeapons()
    {
        // Unity's null check skips a destroyed turret.
        if (this == null)
        {
            return;
        }
        for (int w = 0; w < ss.weapons.Count; w++)
        {
            if (ss.weapons[w].turretMounted == turretIndex)
            {
                ss.weapons[w].HoldFire();
            }
        }
        // Resets fireButtonDown so the next Fire call is marked as the first after a hold.
        fireButtonDown = true;
    }

    private void CalculateAimError()
    {
        // Error amplitude grows with distance and shrinks with skill. At 70 units, level 0 gives
        // 23, clamped to 20; level 10 gives 11.67 + 3 - 10 = 4.67. Repairing or mining scales it
        // by 0.4.
        float mult = (lastTargetDistance / (70 + gunnerLevel * 5)) * 20f + 3f - gunnerLevel;
        mult = Mathf.Clamp(mult, 0.1f, 20f);
        if (repairingTarget || mining)
        {
            mult *= 0.4f;
        }

        // Each error drifts at mult per second and reverses at the bounds, sweeping between -mult
        // and mult.
        aimErrorX += Time.deltaTime * aimErrorXPlus * mult;
        if (aimErrorX < -mult)
        {
            aimErrorXPlus = 1;
        }
        if (aimErrorX > mult)
        {
            aimErrorXPlus = -1;
        }
        aimErrorX = Mathf.Clamp(aimErrorX, -mult, mult);

        aimErrorZ += Time.deltaTime * aimErrorZPlus * mult;
        if (aimErrorZ < -mult)
        {
            aimErrorZPlus = 1;
        }
        if (aimErrorZ > mult)
        {
            aimErrorZPlus = -1;
        }
        aimErrorZ = Mathf.Clamp(aimErrorZ, -mult, mult);
    }

    private bool AimAtTarget()
    {
        if (target.position - tf.position == Vector3.zero) // in case the target rams us
        {
            return true;
        }
        aimTarget.transform.position = target.position;
        Vector3 aimError = new Vector3(aimErrorX, 0, aimErrorZ);

        // Leads by the relative velocity times travel time: at 60 units and speed 60, one second
        // of relative motion is added.
        if (!firingBeamWeapon && currWeaponSpeed >= 40) // if has weapon speed
        {
            float timeToTarget = Vector3.Distance(target.position, tf.position) / currWeaponSpeed;
            aimError += timeToTarget * (targetEntity.rb.velocity - rb.velocity);
        }

        // Translate uses the aim object's own axes, since Space.Self is the default.
        aimTarget.transform.Translate(aimError);

        Quaternion rotation = Quaternion.LookRotation(aimTarget.transform.position - tf.position);
        float mult = Time.deltaTime * 10f * turnSpeed;
        tf.rotation = Quaternion.RotateTowards(tf.rotation, rotation, mult);
        float diff = Quaternion.Angle(tf.rotation, rotation);
        // More than 20 degrees off counts as not aimed, so only missiles may fire.
        if (diff > 20f)
        {
            return false;
        }

        // Between 10 and 20 degrees the ray must hit the target itself; within 10 an empty ray
        // also passes.
        return ClearLOF(diff > 10f);
    }

    private bool ClearLOF(bool toTargetOnly)
    {
        // only purposed to not fire at friendlies in front. the enemy AI ship will sometimes hit itself.
        Vector3 aimPos = tf.position;
        Vector3 dir = tf.forward;
        // The ray reaches 5 units past desiredDistance.
        float min = desiredDistance + 5f;
        if (frontFiring && !firingBeamWeapon) // raise raycast distance to prevent friendly fire with forward firing guns
        {
            min += ss.ForwardVelocity().magnitude;
        }
        int hitMask = 1 << 9 | 1 << 10 | 1 << 13;
        Transform targ = null;
        bool passThrough = false;
        do
        {
            RaycastHit hit;
            if (Physics.Raycast(aimPos, dir, out hit, min, hitMask, QueryTriggerInteraction.Ignore))
            {
                targ = hit.transform;
                if (targ.CompareTag("Collider"))
                {
                    // Hits on a Collider-tagged object are credited to the entity that owns it.
                    targ = targ.GetComponent<ColliderControl>().ownerEntity.transform;
                }
                if (targ == parentShipTrans)
                {
                    // Hits on the turret's own ship move the ray start just past the hit point and
                    // shorten the remaining length, so the loop looks beyond its own hull.
                    aimPos = hit.point + dir * 0.01f;
                    min -= hit.distance;
                    targ = null;
                }
                else
                {
                    passThrough = true;
                }
            }
            else
            {
                passThrough = true;
            }
        } while (!passThrough);

        // Passes when the first foreign hit is the target or, unless toTargetOnly is set, when
        // nothing is hit.
        return targ == target || (!toTargetOnly && targ == null);
    }

    void OnDestroy()
    {
        // aimTarget sits under DummyTargets rather than under the turret, so it is not removed
        // with the turret unless destroyed here.
        if (aimTarget != null)
        {
            Destroy(aimTarget);
        }
    }
}
