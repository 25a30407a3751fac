/*
 * Drones that an owning ship launches from a hangar, plus the stat bonuses it applies to them.
 * DroneModifiers holds the owner's additive bonuses and the base HP and speed formulas. Drone
 * reads those bonuses in ApplyStats. Launch uses up a part item to put the drone in play, and
 * Update moves it toward its target and fires at it. Every 0.5 seconds SetActions chooses a target
 * or recalls the drone, and Dock or Die put it back into its hangar state. The static GetStats
 * reuses the same formulas and weapon lookup to build the rich-text tooltip for the equipment.
 */
using UnityEngine;

[System.Serializable]
public class DroneModifiers
{
    /// <summary>
    /// Added to 1 wherever it is read, so 0 means unchanged damage and 0.25 gives 1.25 before the
    /// ship's own damage multipliers apply.
    /// </summary>
    public float dmgMod;
    public float HPbonus;
    public float speedBonus;
    public bool partsRecovery;
    public bool autoTargeting;
    [Tooltip("When higher than 0, drones will explode when destroyed, causing damage equal to this times its base HP.")]
    public float explodeOnDestroyMod;

    /// <summary>
    /// Base HP is (15 + 5·var) scaled by the item database's rarity factor; for example var 2 gives
    /// 25 times that factor.
    /// </summary>
    public static float GetBaseHP(int var, int rarity, float rarityMod)
    {
        return (15 + var * 5) * ItemDB.GetRarityMod(rarity, rarityMod);
    }

    /// <summary>
    /// Adds the flat HPbonus on top of the rarity-scaled base.
    /// </summary>
    public float GetTotalHP(int var, int rarity, float rarityMod)
    {
        return GetBaseHP(var, rarity, rarityMod) + HPbonus;
    }

    /// <summary>
    /// Base speed is 35 + 5·var + 5·rarity; for example var 2 at rarity 3 gives 35 + 10 + 15 = 60.
    /// </summary>
    public static float GetBaseSpeed(int var, int rarity, float rarityMod)
    {
        return 35 + var * 5 + rarity * 5;
    }

    public float GetFinalSpeed(int var, int rarity, float rarityMod)
    {
        return GetBaseSpeed(var, rarity, rarityMod) + speedBonus;
    }
}

/// <summary>
/// A ship-owned entity that stays deactivated in its hangar between launches instead of being
/// destroyed, so one instance is reused across every launch, death and relaunch.
/// </summary>
public class Drone : Entity
{
    [Tooltip("1 == no change (100% damage)")]
    public float dmgMod = 1f;
    [Tooltip("1 == Repair drone by default, 2 == Attack")]
    public int droneType = 1;
    [Tooltip("Mark (attack): 1, 2, 3 or type (mining): 4, 5")] 
    public int droneVar = 1;
    
    [HideInInspector]
    public float energyCost = 2f;
    [HideInInspector]
    public float baseSpeed;
    public bool partsRecovery;
    public bool autoTargeting;
    public float explodeOnDestroyMod;

    /// <summary>
    /// Transform being followed; targetEntity caches its Entity component, and Update fetches it
    /// again whenever it is found null.
    /// </summary>
    public Transform target;
    public Transform owner;
    public SpaceShip ownerSS;
    /// <summary>
    /// True while docked or dead; Launch relies on it to decide between spawning the drone and only
    /// retargeting it.
    /// </summary>
    public bool inHangar = true;
    /// <summary>
    /// Countdown for flattening the drone onto y = 0; the first check comes after 1 second, and
    /// later ones every 0.5 seconds.
    /// </summary>
    float fixPositionTime = 1f;
    /// <summary>
    /// Throttles SetActions to once every 0.5 seconds.
    /// </summary>
    float setActionTime = 0.5f;
    public AudioClip dockingAudio;
    public bool returning = false;
    /// <summary>
    /// Records whether the weapon was last told to hold fire, so that leaving the firing band calls
    /// HoldFire only once.
    /// </summary>
    bool standBy = true;
    public KeyCode key;
    public ActiveEquipment ae;
    /// <summary>
    /// Copied from the owner's character in Awake and passed to EarnXP when the drone dies.
    /// </summary>
    int level = 1;
    /// <summary>
    /// Leash range; Start recomputes it from the owner's size.
    /// </summary>
    float maxDistance = 250f;
    Weapon weapon;
    Entity targetEntity;
    /// <summary>
    /// Orbit distance around the current target or owner, set only by GetDesiredDistance.
    /// </summary>
    float desiredDistance;
        
    public override int sizeClass { get { return 1; } }

    /// <summary>
    /// Requires the Attack type, so every mining drone also counts as an attack drone and takes the
    /// attack paths in Update and SetActions.
    /// </summary>
    public bool isMiningDrone
    {
        get { return droneType == (int)DroneType.Attack && (droneVar == (int)DroneTypeAttack.mineIron || droneVar == (int)DroneTypeAttack.mineCopper); }
    }
    public bool isRepairDrone
    {
        get { return droneType == (int)DroneType.Repair; }
    }
    public bool isAttackDrone
    {
        get { return droneType == (int)DroneType.Attack; }
    }

    /// <summary>
    /// Runs only if owner is already assigned when the component wakes, and stops the drone from
    /// colliding with its owner.
    /// </summary>
    void Awake()
    {
        if (owner != null)
        {
            Physics.IgnoreCollision(owner.GetComponent<Collider>(), transform.GetComponent<Collider>());
            level = owner.GetComponent<AIControl>().Char.level;
        }
    }

    /// <summary>
    /// ApplyStats runs before currHP is set, so the drone starts at its bonus-adjusted HP; an owner
    /// with x scale 10 gets a leash of 250 + 50 = 300.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        ApplyStats();

        currHP = baseHP;

        InstallWeapon();

        maxDistance = 250f + (owner.localScale.x * 5f);
        ffSys = ownerSS.ffSys;
    }

    /// <summary>
    /// Runs in Start and again on every launch from the hangar, so changes to the owner's modifiers
    /// reach drones that are reused.
    /// </summary>
    void ApplyStats()
    {
        DroneModifiers stats = ownerSS.stats.droneMods;
        
        if (stats != null)
        {
            dmgMod = 1f + stats.dmgMod;
            baseSpeed = stats.GetFinalSpeed(droneVar, ae.rarity, ae.equipment.rarityMod);
            baseHP = stats.GetTotalHP(droneVar, ae.rarity, ae.equipment.rarityMod);
            partsRecovery = stats.partsRecovery;
            autoTargeting = stats.autoTargeting;
            explodeOnDestroyMod = stats.explodeOnDestroyMod;
        }
        else
        {
            dmgMod = 1f;
            baseHP = DroneModifiers.GetBaseHP(droneVar, ae.rarity, ae.equipment.rarityMod);
            baseSpeed = DroneModifiers.GetBaseSpeed(droneVar, ae.rarity, ae.equipment.rarityMod);
        }

        // Both ship multipliers apply after the bonus; a bonus of 0.2 with ship factors 1.1 and
        // 1.0 gives 1.2 × 1.1 × 1.0 = 1.32.
        dmgMod *= ownerSS.DamageMod((int)DamageType.player);
        dmgMod *= ownerSS.DamageMod((int)GetDroneWeapon(droneType, droneVar).type);

        // Keeps current HP inside a maximum that may have dropped.
        if (currHP > baseHP)
            currHP = baseHP;
    }

    /// <summary>
    /// Builds the tooltip for this equipment at the given rarity. It applies the player's drone
    /// modifiers and ship damage factors when a player instance exists and shows base values
    /// otherwise. Each figure is colored infoPos when boosted or when rarity is above 1, and silver
    /// otherwise. Null equipment returns an empty string.
    /// </summary>
    public static string GetStats(Equipment equipment, int rarity)
    {
        if (equipment == null)
            return "";

        string str = "<size=13>";

        SpaceShip ownerSS = null;
        DroneModifiers stats = null;
        if (PlayerControl.inst != null)
        {
            ownerSS = PlayerControl.inst.GetSpaceShip;
            stats = ownerSS.stats.droneMods;
        }

        // The first effect encodes the variant in its value and the drone kind in its type.
        int droneVar = (int)equipment.effects[0].value;
        int type = equipment.effects[0].type;
        type = type == (int)EquipType.RepairDrone ? 1 : 2; // if mark effect then 1 (type 1) else 2 (type 2)
        TWeapon weaponRef = GetDroneWeapon(type, droneVar);

        float dmgMod = 1f;
        if (stats != null)
        {
            dmgMod = 1f + stats.dmgMod;
        }
        if (ownerSS != null)
        {
            dmgMod *= ownerSS.DamageMod((int)DamageType.player);
            dmgMod *= ownerSS.DamageMod((int)weaponRef.type);
        }

        str += "<size=14>";

        float baseDmg, finalDmg;
        // Beam weapons show no per-hit damage line, but DPS is always listed.
        if (weaponRef.compType != WeaponCompType.BeamWeaponObject)
        {
            baseDmg = weaponRef.Dmg(rarity, true);
            finalDmg = baseDmg * dmgMod;
            str += ColorSys.gray + Lang.Get(5, 138) + ": </color><b>" + ((finalDmg > baseDmg || rarity > 1) ? ColorSys.infoPos : ColorSys.silver) + finalDmg.ToString("0.#") + "</color></b>     ";
        }

        baseDmg = weaponRef.DPS(rarity, true);
        finalDmg = baseDmg * dmgMod;
        str += ColorSys.gray + Lang.Get(5, 137) + ": </color><b>" + ((finalDmg > baseDmg || rarity > 1) ? ColorSys.infoPos : ColorSys.silver) + finalDmg.ToString("0.#") + "</color></b>";

        str += ColorSys.gray + "\n" + Lang.Get(5, 236) + ": </color>" + weaponRef.GetNameModified(rarity, 1);

        str += "</size>";
        // The damage variables are reused for speed: both start at the base speed, and finalDmg
        // becomes the modified speed when modifiers exist.
        baseDmg = finalDmg = baseDmg = DroneModifiers.GetBaseSpeed(droneVar, rarity, equipment.rarityMod);
        if (stats != null)
        {
            finalDmg = stats.GetFinalSpeed(droneVar, rarity, equipment.rarityMod);
        }
        str += ColorSys.gray + "\n" + Lang.Get(0, 145) + ": </color><b>" + ((finalDmg > baseDmg || rarity > 1) ? ColorSys.infoPos : ColorSys.silver) + finalDmg.ToString("0") + "</color> " + Lang.perSec + "</b>";

        // The same pattern is used for HP; the final HP is kept in hp for the explosion line
        // below.
        baseDmg = finalDmg = baseDmg = DroneModifiers.GetBaseHP(droneVar, rarity, equipment.rarityMod);
        if (stats != null)
        {
            finalDmg = stats.GetTotalHP(droneVar, rarity, equipment.rarityMod);
        }
        str += ColorSys.gray + "\n" + Lang.Get(0, 399) + ": </color><b>" + ((finalDmg > baseDmg || rarity > 1) ? ColorSys.infoPos : ColorSys.silver) + finalDmg.ToString("0") + "</color></b>";

        float hp = finalDmg;

        // Shown only when a required item is set (ID 0 or higher) and the extra cargo space is
        // positive.
        if (equipment.requiredItemID >= 0 && equipment.addCargoSpaceForReqItem > 0)
        {
            string number = "</color><b>";
            number += "+" + equipment.addCargoSpaceForReqItem.ToString("0.#") + "</b>" + ColorSys.gray;
            string itemName = "</color>";
            itemName += ItemDB.GetItemNameModified(equipment.requiredItemID, 1) + ColorSys.gray;
            str += ColorSys.gray + "\n" + Lang.Get(5, 436, number, itemName) + "</color>";
        }

        // && binds tighter than ||, so the line appears when the modifiers grant auto-targeting,
        // or for either mining variant even without modifiers.
        if (stats != null && stats.autoTargeting || type == 2 && (droneVar == (int)DroneTypeAttack.mineIron || droneVar == (int)DroneTypeAttack.mineCopper))
        {
            str += "\n" + ColorSys.infoText2 + Lang.Get(0, 423) + "</color>";
        }

        if (stats != null)
        {
            if (stats.partsRecovery)
            {
                string logoTag = "<b>" + Lang.Get(3, 46) + "</b>";
                str += "\n" + ColorSys.infoText2 + Lang.Get(0, 426, logoTag) + "</color>";
            }
            if (stats.explodeOnDestroyMod != 0)
            {
                // Explosion damage is the factor times total HP, for example 0.5 × 40 = 20, which
                // matches CreateExplosion using the HP set by ApplyStats.
                string nrText = "<b>" + (stats.explodeOnDestroyMod * hp).ToString("0") + "</b>";
                str += "\n" + ColorSys.infoText2 + Lang.Get(0, 428, nrText) + "</color>";
            }
        }

        str += "</size>";

        return str;
    }

    /// <summary>
    /// When docked, it takes one part item from the owner's cargo; if none is left it shows a
    /// warning (only for the player) and returns false. Otherwise it spawns the drone near the
    /// owner, activates it and reapplies stats. An active drone is only retargeted. It returns true
    /// on both success paths.
    /// </summary>
    public bool Launch(Transform newTarget, bool allowFailSound = true)
    {
        if (inHangar)
        {
            if (!ownerSS.cs.ConsumeItemVerified((int)SlotType.miscNoType, (int)MiscCat.other, 1))
            {
                if (owner.CompareTag("Player"))
                    InfoPanelControl.inst.ShowWarning(Lang.Get(23, 9, "<b>" + Lang.Get(3, 46) + "</b>"), 1, allowFailSound); // No more drone parts available!
                return false;
            }

            // Random point within 3 units on the XZ plane, so several drones do not spawn on top
            // of each other.
            Vector2 spawnPointOffset = Random.insideUnitCircle * 3f;
            transform.position = owner.position + new Vector3(spawnPointOffset.x, 0, spawnPointOffset.y);
            target = newTarget;
            if (target != null)
            {
                targetEntity = target.GetComponent<Entity>();
            }
            gameObject.SetActive(true);
            inHangar = false;
            returning = false;
            ApplyStats();
            GetDesiredDistance();
        }
        else
        {
            target = newTarget;
            // newTarget is dereferenced here, so callers retargeting an active drone must pass a
            // non-null transform.
            targetEntity = target.GetComponent<Entity>();
            returning = false;
            GetDesiredDistance();
        }

        if (target != null && isAttackDrone && target.CompareTag("Player"))
        {
            PChar.ShowTutorial(Tutorial.targetDrone);
        }

        return true;
    }
    
    /// <summary>
    /// The reverse of Launch: it returns the part item to cargo, restores full HP and deactivates
    /// the drone, then switches off the drone's active equipment if it is on.
    /// </summary>
    public void Dock(bool giveFeedback)
    {
        Destroy(HPBar);
        
        inHangar = true;
        returning = false;
        currHP = baseHP;
        
        gameObject.SetActive(false);

        ownerSS.CalculateEnergy();

        ownerSS.cs.StoreItem((int)SlotType.miscNoType, (int)MiscCat.other, 1, 1);


        if (giveFeedback)
        {
            if (SoundSys.SFXvolume > 0)
            {
                owner.GetComponent<AudioSource>().PlayOneShot(dockingAudio, SoundSys.SFXvolume);
            }

            if (owner.CompareTag("Player"))
            {
                ownerSS.hpBarControl.ShowFloatingText("Drone Parts", 3);
            }
        }

        if (ae.active)
        {
            ae.active = false;
            ae.AfterDeactivate();
        }
    }

    /// <summary>
    /// Does nothing for an inactive drone; otherwise it stops firing and aims the orbit distance at
    /// the owner, and Update then flies the drone home and docks it within 2 units.
    /// </summary>
    public void Recall()
    {
        if (!gameObject.activeSelf)
            return;

        if (weapon != null)
            weapon.HoldFire();
        returning = true;
        GetDesiredDistance();
    }

    /// <summary>
    /// Each frame it chases and fires at the target, removes the drone if its owner is gone, runs
    /// the throttled SetActions, flies home when returning, and periodically flattens the height.
    /// </summary>
    private void Update()
    {
        // secure target is entity
        if (target != null && targetEntity == null)
        {
            targetEntity = target.GetComponent<Entity>();
        }

        if (target != null && !returning)
        {
            float targetDistance = Vector3.Distance(target.position, transform.position);
            transform.LookAt(target);

            rb.velocity = GetMovementSpeed(targetDistance);

            // Movement uses center distance, but firing subtracts twice the target's x scale to
            // approximate its surface, clamped at 0.
            targetDistance -= target.localScale.x * 2f;
            if (targetDistance < 0)
            {
                targetDistance = 0;
            }

            // Fires only inside a band from 20% to 120% of desiredDistance that is also within
            // weapon range; with desiredDistance 11 the band is 2.2 to 13.2.
            if (targetDistance > (desiredDistance * 0.2f) && targetDistance < (desiredDistance * 1.2f) && targetDistance <= weapon.wRef.range)
            {
                // Attack drones, including mining drones, always fire; repair drones fire only
                // while the target is below full HP.
                if (targetEntity.currHP < targetEntity.baseHP || isAttackDrone)
                {
                    weapon.Fire(target, false);
                    standBy = false;
                }
                else
                {
                    weapon.HoldFire();
                    standBy = true;
                }
            }
            else if (!standBy)
            {
                weapon.HoldFire();
                standBy = true;
            }
        }

        // Die would relaunch the drone only if owner were set, so here it just deactivates and the
        // object is then destroyed.
        if (owner == null)
        {
            Die();
            Destroy(gameObject);
            return;
        }

        setActionTime -= Time.deltaTime;
        if (setActionTime <= 0)
        {
            SetActions();
            setActionTime = 0.5f;
        }

        if (returning)
        {
            float ownerDistance = Vector3.Distance(owner.position, transform.position);
            transform.LookAt(owner);

            rb.velocity = GetMovementSpeed(ownerDistance);

            if (ownerDistance < 2f)
            {
                Dock(true);
            }
        }

        fixPositionTime -= Time.deltaTime;
        if (fixPositionTime <= 0)
        {
            // Keeps the drone on the y = 0 plane against physics drift.
            if (transform.position.y != 0)
            {
                Vector3 fixPos = transform.position;
                fixPos.y = 0;
                transform.position = fixPos;
            }
            fixPositionTime = 0.5f;
        }
    }

    void ClearTarget()
    {
        target = null;
        targetEntity = null;
    }

    /// <summary>
    /// The leash check comes first. Auto-targeting repair drones drop healed targets, mining drones
    /// look for asteroids even without auto-targeting, and other drones search only if
    /// auto-targeting is on. If there is still no target the drone is recalled; otherwise the cloak
    /// check runs.
    /// </summary>
    void SetActions()
    {
        if (owner != null)
        {
            float dist = Vector3.Distance(owner.position, transform.position);
            if (dist > maxDistance)
            {
                Recall();
                return;
            }
        }

        // Auto Targeting behaviour
        if (isRepairDrone && target != null && targetEntity.currHP >= targetEntity.baseHP && autoTargeting)
        {
            FindNewTarget(2);
        }
        if (target == null)
        {
            if (isMiningDrone)
            {
                SearchForAsteroids();
            }
            else if (autoTargeting)
            {
                if (isAttackDrone)
                {
                    FindNewTarget(1);
                }
                if (isRepairDrone)
                {
                    FindNewTarget(2);
                }
            }
        }

        if (target == null)
        {
            Recall();
            return;
        }

        VerifyTargetStatus();
    }

    /// <summary>
    /// Clearing a cloaked target makes the next SetActions find another target or recall the drone.
    /// </summary>
    void VerifyTargetStatus()
    {
        // Remove the Target it if it got cloaked
        if (isAttackDrone && targetEntity != null && targetEntity is SpaceShip && (targetEntity as SpaceShip).IsCloaked)
        {
            ClearTarget();
        }
    }

    /// <summary>
    /// Mode 1 finds uncloaked enemies other than the owner, and mode 2 finds damaged ships on the
    /// owner's side, which can include the owner itself. It searches a 200-unit sphere on the layer
    /// in mask 512 and maps sub-colliders tagged "Collider" to the ship that owns them. The nearest
    /// match wins, and the current target is kept if none qualifies.
    /// </summary>
    void FindNewTarget(int mode)
    {
        if (owner == null)
            return;

        if (ownerSS == null)
            ownerSS = owner.GetComponent<SpaceShip>();

        Collider[] allColliders = Physics.OverlapSphere(transform.position, 200, 512);
        SpaceShip ss;
        Transform best = null, t;
        float shortestDistance = 9999;
        float tempDistance;
        for (int i = 0; i < allColliders.Length; i++)
        {
            t = allColliders[i].transform;
            if (t.CompareTag("Collider"))
            {
                ss = t.GetComponent<ColliderControl>().ownerEntity as SpaceShip;
                t = ss.transform;
            }
            else
            {
                ss = t.GetComponent<SpaceShip>();
            }

            if(
                (mode == 1 && ss != ownerSS && ownerSS.ffSys.TargetIsEnemy(ss.ffSys) && !ss.IsCloaked)   || 
                (mode == 2 && ownerSS.ffSys == ss.ffSys && ss.currHP < ss.baseHP)
            )
            {
                tempDistance = Vector3.Distance(transform.position, t.position);
                if (tempDistance < shortestDistance)
                {
                    shortestDistance = tempDistance;
                    best = t;
                }
            }
        }

        if (best != null)
        {
            target = best;
            targetEntity = target.GetComponent<Entity>();
            GetDesiredDistance();
        }
    }

    /// <summary>
    /// Picks the nearest collider within 160 units on the layer in mask 1024, with no tag or type
    /// check, and leaves the target unchanged if none is found.
    /// </summary>
    public void SearchForAsteroids()
    {
        if (!isMiningDrone)
            return;

        int mask = 1024;
        
        Collider[] allColliders = Physics.OverlapSphere(transform.position, 160, mask);
        Transform t;
        float tempDistance;
        float shortestDistance = 9999;
        int bestIndex = -1;
        for (int i = 0; i < allColliders.Length; i++)
        {
            t = allColliders[i].transform;
            tempDistance = Vector3.Distance(transform.position, t.position);
            if (tempDistance < shortestDistance)
            {
                shortestDistance = tempDistance;
                bestIndex = i;
            }
        }

        if (bestIndex >= 0)
        {
            target = allColliders[bestIndex].transform;
            targetEntity = target.GetComponent<Entity>();
            GetDesiredDistance();
        }
    }

    /// <summary>
    /// Beyond 1.2 times desiredDistance the drone flies straight at baseSpeed. Inside that range it
    /// matches the velocity of the owner or the target and adds a forward term. When not returning,
    /// the forward term 3·(d − desired) turns negative when the drone is too close; with desired 11
    /// and d 8 it gives −9, and together with the 10-unit sideways push this makes the drone orbit.
    /// </summary>
    Vector3 GetMovementSpeed(float targetDistance)
    {
        float speed; Vector3 movementSpeed = default(Vector3);

        if (targetDistance < desiredDistance * 1.2f)
        {
            if (returning)
            {
                speed = 3f * targetDistance;
                movementSpeed = ownerSS.rb.velocity + transform.forward * speed;
            }
            else
            {
                speed = 3f * (targetDistance - desiredDistance);
                movementSpeed = transform.right * 10f + targetEntity.rb.velocity + transform.forward * speed;
            }
        }
        else
        {
            speed = baseSpeed;
            movementSpeed = transform.forward * speed;
        }

        return movementSpeed;
    }

    /// <summary>
    /// Maps type and variant to a weapon template from GameData; a combination that matches nothing
    /// returns a fresh, empty TWeapon.
    /// </summary>
    public static TWeapon GetDroneWeapon(int droneType, int droneVar)
    {
        TWeapon weaponRef = new TWeapon();

        if (droneType == (int)DroneType.Repair)
        {
            if (droneVar == (int)DroneTypeRepair.repair)
                weaponRef = GameData.data.weaponList[(int)Weapons.wrepair1];
            if (droneVar == (int)DroneTypeRepair.shield)
                weaponRef = GameData.data.weaponList[(int)Weapons.wecmdrone];
        }

        if (droneType == (int)DroneType.Attack)
        {
            if (droneVar == (int)DroneTypeAttack.attack)
                weaponRef = GameData.data.weaponList[(int)Weapons.wdrone1];
            if (droneVar == (int)DroneTypeAttack.ion)
                weaponRef = GameData.data.weaponList[(int)Weapons.wironlaser1];
            if (droneVar == (int)DroneTypeAttack.plasma)
                weaponRef = GameData.data.weaponList[(int)Weapons.wplasmalaser1];
            if (droneVar == (int)DroneTypeAttack.mineIron)
                weaponRef = GameData.data.weaponList[(int)Weapons.wminingLaser1];
            if (droneVar == (int)DroneTypeAttack.mineCopper)
                weaponRef = GameData.data.weaponList[(int)Weapons.wcopperMiningLaser1];
            if (droneVar == (int)DroneTypeAttack.salvage)
                weaponRef = GameData.data.weaponList[(int)Weapons.wtractorBeam1];
        }

        return weaponRef;
    }

    /// <summary>
    /// Mounts the weapon in slot 0, then expects it to be the first child of a "Weapons" transform
    /// under the drone.
    /// </summary>
    void InstallWeapon()
    {
        int rarity = ae.rarity;

        WeaponCrafting.AddWeaponToShip(GetDroneWeapon(droneType, droneVar), 0, rarity, 0, transform);

        weapon = transform.Find("Weapons").GetChild(0).GetComponent<Weapon>(); // mounted on slot 0
    }

    /// <summary>
    /// Shrinks the HP bar to half size once the base class has created or updated it.
    /// </summary>
    public override void CallUpdateBar()
    {
        base.CallUpdateBar();
        if (HPBar != null)
        {
            HPBar.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }            
    }

    /// <summary>
    /// Caps speed at 200 each physics step, whatever Update assigned.
    /// </summary>
    void FixedUpdate()
    {
        rb.velocity = Vector3.ClampMagnitude(rb.velocity, 200f);
    }

    /// <summary>
    /// 4 + 3.5 times the x scale of the owner when returning, or of the target otherwise, capped at
    /// 65 and cut by 20% for mining drones. Scale 2 gives 11, or 8.8 for a mining drone; scale 20
    /// gives 74, capped to 65 and then 52 for mining. With neither set, the old value is kept.
    /// </summary>
    void GetDesiredDistance()
    {
        if (returning)
        {
            if (owner != null)
            {
                desiredDistance = 4f + (3.5f * owner.localScale.x);
            }
        }
        else if (target != null)
        {
            desiredDistance = 4f + (3.5f * target.localScale.x);
        }

        if (desiredDistance > 65f)
            desiredDistance = 65f;

        if (isMiningDrone)
        {
            desiredDistance *= 0.8f;
        }
    }

    /// <summary>
    /// Calls Die after the delay through Invoke, by method name.
    /// </summary>
    public void SelfDestruct(float delay)
    {
        Invoke("Die", delay);
    }

    /// <summary>
    /// Unlike a normal entity death, the object is not destroyed: it goes back to its hangar state
    /// with full HP and is deactivated. The player earns XP if they dealt more than 10% of base HP.
    /// It then handles the parts drop and explosion and clears died so the drone can die again.
    /// Repair drones, and drones that had a target, then try to relaunch at once, which uses
    /// another part item.
    /// </summary>
    public override void Die()
    {
        if (destroyFX != null)
            GameManager.instance.SpawnFX(ObjectType.BigHitFX, transform.position + new Vector3(0, 2f, 0), false).localScale = Vector3.one;

        inHangar = true;
        returning = false;
        currHP = baseHP;

        gameObject.SetActive(false);
        if (dmgByPlayer > baseHP * 0.1f)
            PChar.EarnXP(50, 1, level);

        if (partsRecovery)
            LootSystem.instance.InstantiateDrop((int)SlotType.miscNoType, (int)MiscCat.other, 1, transform.position);

        if (explodeOnDestroyMod != 0)
            CreateExplosion(transform.position);
        
        died = false;
        
        Destroy(HPBar);

        if (isRepairDrone || target != null)
        {
            if (owner != null)
            {
                Launch(target, false);
            }
        }
    }

    /// <summary>
    /// Spawns the effect and an explosion prefab with a 12-unit radius and damage equal to baseHP
    /// times the factor, tagged with the owning ship as its owner.
    /// </summary>
    void CreateExplosion(Vector3 pos)
    {
        GameManager.instance.SpawnFX(ObjectType.ExplodeSmallFX, transform.position + new Vector3(0, 2f, 0), true).localScale = Vector3.one * 6f;
        Explosion exp = Instantiate(ObjManager.GetProj("Projectiles/Explosion"), pos, transform.rotation).GetComponent<Explosion>();
        exp.aoe = 12f;
        exp.damage = baseHP * explodeOnDestroyMod;
        exp.tDmg = TDamage.baseNone;
        exp.owner = owner;
        exp.Setup(0.6f);
    }

    /// <summary>
    /// After the first contact with ships, asteroids or communication objects, physics ignores
    /// further collisions with them. For sub-colliders, it walks up the parents and ignores the
    /// collider only if a Player or NPC ancestor exists.
    /// </summary>
    public override void OnCollisionEnter(Collision other)
    {
        string tag = other.gameObject.tag;
        if (tag == "Player" || tag == "NPC" || tag == "Asteroid" || tag == "Communication")
        {
            Physics.IgnoreCollision(other.collider, transform.GetComponent<Collider>());
        }
        if (tag == "Collider")
        {
            Transform dad = other.transform.parent;
            while (dad != null && !dad.CompareTag("Player") && !dad.CompareTag("NPC"))
            {
                dad = dad.parent;
            }

            if (dad != null)
                Physics.IgnoreCollision(other.collider, transform.GetComponent<Collider>());
        }
    }

    /// <summary>
    /// The override has no body, so pushes passing damage and a direction have no effect on a
    /// drone.
    /// </summary>
    public override void PushAway(float damage, Vector3 direction)
    {
    }
}
