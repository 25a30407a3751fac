/*
 * Controls a hired escort ship that follows, defends and services a boss ship, which may be the
 * player or another AI ship. SetGuardTarget binds the escort to a boss: it takes payment, places a
 * follow marker under a parent object shared by all escorts of that boss, and copies the boss's
 * friendly-fire system and scan data. RemoveGuardTarget undoes that binding. SetNewDestination
 * runs on a repeating timer from Start and chooses where to move, while SetActions decides per
 * role what to attack, repair or mine. The fields carrierDocking, targetDocking, returningToBoss
 * and repairingTarget gate most of these decisions. Docking at a station or carrier and emergency
 * warp each save character data, detach from the boss and then remove the ship.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIMercenary : AIControl {

    /// <summary>
    /// Boss being escorted. Null means unbound, and then most searches, follow movement and bonus
    /// logic are skipped.
    /// </summary>
    public Transform guardTarget;
    public HideoutControl hc;
    private GameObject followPosition;
    public AIMercenaryCharacter aiMercChar;
    public CarrierControl carrier;
    /// <summary>
    /// True while flying to the boss's hangar. It suppresses targeting and enemy search, and it
    /// changes destination, obstacle and arrival-range handling.
    /// </summary>
    public bool carrierDocking = false;
    public bool eWarping = false;
    /// <summary>
    /// Leash flag set and cleared in SetActions. While true, NotAttackingTime reports 99, so
    /// SetNewTarget refuses new targets.
    /// </summary>
    public bool returningToBoss = false;

    /// <summary>
    /// Bonus instance this escort added to ss.tempDmgBonus. It is kept so the same entry can be
    /// updated in place or removed later.
    /// </summary>
    private TempDmgBonus tempDmgBonus;
    [Tooltip("References the station docking it's going to. Null when not docking.")]
    private DockingControl targetDocking;

    private DockAction dockAction;
    /// <summary>
    /// Filled by SetInitialMovement. A value above zero makes Start launch the ship forward instead
    /// of starting from rest.
    /// </summary>
    private float initialSpeedMod;
    private float initialWayPointDistance;

    protected override float destCheckRange {
        // Arrival tolerance. While carrier docking it is -20, so the ship keeps steering into the
        // carrier; otherwise it grows with class, e.g. shipClass 2 gives 30 + 10 = 40.
        get { return carrierDocking ? -20 : (30 + ss.shipClass * 5); }
    }

    protected float plusDistanceToGuardTarget {
        get {
            // Extra spacing for ship sizes, e.g. own scale 2 and boss scale 3 give (2 + 3) * 3 =
            // 15.
            return ((transform.localScale.x + (guardTarget != null ? guardTarget.localScale.x : 0)) * 3);
        }
    }

    public override int NotAttackingTime {
        get {
            // SetNewTarget rejects targets while this is above zero, so holding fire or returning
            // to the boss blocks new fights without changing the stored timer.
            if (holdingFire || returningToBoss) {
                return 99;
            }
            return notAttackingTime;
        }
        set {
            notAttackingTime = value;
        }
    }

    // Use this for initialization
    protected override void Start() {
        // Set before base.Start so the base initialisation sees the escort's reaction time.
        reactionTime = 1;
        base.Start();
        targetDocking = null;
        aiMercChar = Char as AIMercenaryCharacter;

        // SetInitialMovement has to be called before Start runs for the launch to take effect. The
        // first waypoint lies ahead and 40 units to the right, and SetNewDestination is delayed to
        // 1.5 s so that waypoint is flown first.
        if (initialSpeedMod > 0) {
            float speed = initialSpeedMod * ss.stats.maxSpeed;
            GetComponent<Rigidbody>().velocity = transform.forward * speed;
            wayPoint = tf.position + tf.forward * initialWayPointDistance + tf.right * 40;
            destination = wayPoint;
            InvokeRepeating("SetNewDestination", 1.5f, 0.1f);
        }
        else {
            InvokeRepeating("SetNewDestination", 0.5f, 0.1f);
        }
        // Classes 3 to 4 get 500 and class 5 and above get 800; lower classes keep the base
        // broadcastRange.
        if (ss.shipClass >= 5) {
            broadcastRange = 800;
        }
        if (ss.shipClass >= 3 && ss.shipClass <= 4) {
            broadcastRange = 500;
        }
    }


    /// <summary>
    /// Places this escort's follow marker as a child of a FollowPositionParent under the boss. The
    /// number of existing children picks this escort's slot in the formation.
    /// </summary>
    public void DefineFollowPosition(int newDistanceFromBoss, int mercNumber) {
        // A positive distance is stored only for a player boss, and GetMercXFollowPosition reads
        // it back for every escort of the player.
        if (newDistanceFromBoss > 0 && guardTarget.CompareTag("Player")) {
            GameData.data.fleetDistanceFromBoss = newDistanceFromBoss;
        }
        if (followPosition == null) {
            followPosition = new GameObject("FollowPosition");
        }
        // A newly created parent has no children, so this escort takes slot 0 whatever mercNumber
        // was passed.
        if (!guardTarget.Find("FollowPositionParent")) {
            GameObject followPositionParent = new GameObject("FollowPositionParent");
            followPositionParent.transform.SetParent(guardTarget, false);
            followPositionParent.name = "FollowPositionParent";
            mercNumber = followPositionParent.transform.childCount;
            followPosition.transform.SetParent(followPositionParent.transform, false);
        } else {
            // A negative mercNumber, as passed by SetGuardTarget, means the slot is taken from the
            // parent's child count before this marker is attached.
            if (mercNumber < 0) {
                mercNumber = guardTarget.Find("FollowPositionParent").childCount;
            }
            followPosition.transform.SetParent(guardTarget.Find("FollowPositionParent"), false);
        }
        followPosition.transform.localPosition = GetMercXFollowPosition(mercNumber, guardTarget.transform.localScale.x);
    }

    public void SetInitialMovement(float speedMod, float distance) {
        initialSpeedMod = speedMod;
        initialWayPointDistance = distance;
    }

    /// <summary>
    /// Binds the escort to a boss. It must run after Start, because it writes to aiMercChar, which
    /// Start assigns.
    /// </summary>
    public void SetGuardTarget(Transform newGuardTarget, int valuePaid, float cutValue) {
        guardTarget = newGuardTarget;
        aiMercChar.cut = cutValue;
        // A quarter of the fee becomes loot weight, e.g. 100 paid adds 25; the full fee also goes
        // into credits.
        ss.loots[0].lootWeight += (int)(valuePaid / 4);
        cs.credits += valuePaid;

        // Must run after guardTarget is assigned, because DefineFollowPosition reads it.
        DefineFollowPosition(-1, -1);

        if (guardTarget.GetComponent<CarrierControl>()) {
            carrier = guardTarget.GetComponent<CarrierControl>();
        } else {
            carrier = null;
        }

        AIControl guardAI;
        if (guardTarget.CompareTag("Player")) {
            ss.AdjustMinimapIcon(1f);
            guardTarget.GetComponent<PlayerControl>().mercenaries.Add(transform);
            objectsScan.UpdateBossScanSystem(guardTarget.GetComponent<PlayerControl>().objectsScan);
            SetFleetCommanderBonuses(PChar.FleetCommander(true));
            ss.UpdateShipForAI();
        }
        else {
            AICharacter guardChar = guardTarget.GetComponent<AIControl>().Char;
            SetFleetCommanderBonuses(guardChar.fleetCommander);
            // AI-owned escorts with no hangar threshold default to 6, which CheckDamageControl
            // turns into 60% HP, and relaunch after repair.
            if (Char.behavior.hangarDockHPThreshold == 0) {
                Char.behavior.hangarDockHPThreshold = 6;
                Char.behavior.autoLaunchAfterRepair = true;
            }
            objectsScan.UpdateBossScanSystem(guardTarget.GetComponent<AIControl>().objectsScan);
        }

        if (hc != null) {
            hc.RemoveAiChar(Char);
        }
        // If the boss is already fighting, the escort joins against the same target straight away.
        guardAI = guardTarget.GetComponent<AIControl>();
        if (guardAI && guardAI.target != null) {
            SetNewTarget(guardAI.target, true);
        }
        // Sharing the boss's friendly-fire system makes SetNewTarget and SearchForEnemies treat
        // the boss's side as allies.
        ss.ffSys = guardTarget.GetComponent<SpaceShip>().ffSys;
    }

    /// <summary>
    /// Detaches from the boss. A warpAwayTime of 0 or more schedules WarpDisappear after that many
    /// seconds; a negative value leaves the ship in place.
    /// </summary>
    public void RemoveGuardTarget(float warpAwayTime) {
        // The damage bonus is removed even when no boss is set. The rest of the cleanup only runs
        // when a boss exists.
        if (tempDmgBonus != null) {
            RemoveFleetCommanderBonuses();
        }
        if (guardTarget != null) {
            if (guardTarget.tag == "Player") {
                guardTarget.GetComponent<PlayerControl>().mercenaries.Remove(tf);
                ss.AdjustMinimapIcon(1f);
                FleetControl.instance.RefreshDelayed();
            }
        } else {
            return;
        }
        guardTarget = null;
        ss.UpdateShipForAI();
        Destroy(followPosition);
        if (warpAwayTime >= 0) {
            Invoke("WarpDisappear", warpAwayTime);
        }

        // An escort on its way into a carrier keeps the boss's friendly-fire system; any other
        // escort gets a system of its own.
        if (!carrierDocking) {
            ss.ffSys = new FriendlyFireSystem(this);
        }
        objectsScan.UpdateBossScanSystem(null);
    }

    void ValidateCarrier() {
        if (carrier == null && guardTarget != null) {
            carrier = guardTarget.GetComponent<CarrierControl>();
        }
    }

    /// <summary>
    /// Builds a formation offset in the boss's local space. Slots pair up mirrored left and right,
    /// and every four rows the rows wrap back toward the boss. Example with maxDistance 40 for a
    /// player boss: slot 0 gives (-60, 0, -30), slot 1 gives (60, 0, -30), and slot 3 gives
    /// startDist 40 * (1 + 1) = 80 and depth 80 / 160 * 40 + 20 = 40, which is (100, 0, -40).
    /// </summary>
    Vector3 GetMercXFollowPosition(int mercNumber, float targetScale) {
        int maxDistance = 40;
        float zOffsetDueScale = 0;
        if (guardTarget.CompareTag("Player")) {
            maxDistance = GameData.data.fleetDistanceFromBoss;
        }
        else {
            // AI bosses get a 100 unit push along local z.
            zOffsetDueScale = 100;
        }
        if (maxDistance <= 0) {
            maxDistance = 40;
        }
        int distance = maxDistance;
        int variateDistance = maxDistance * 4;
        int leftRightOffset = maxDistance / 2;

        // mercNumber / 2 is integer division, so slots 2n and 2n+1 share the same distance before
        // the side flip.
        float startDistPosition = distance * (mercNumber / 2 + 1);
        float distancePosition = (startDistPosition / variateDistance) * distance;
        distancePosition += maxDistance / 2;
        startDistPosition = startDistPosition % variateDistance;
        if (mercNumber % 2 == 0) {
            startDistPosition *= -1;
            leftRightOffset = -1 * leftRightOffset;
        }
        // Dividing by the boss's scale cancels the parent scaling, so offsets stay in world units.
        return new Vector3(startDistPosition + leftRightOffset, 0, -1 * distancePosition + zOffsetDueScale) / targetScale;
    }

    /// <summary>
    /// Called from every SetActions. It recomputes the bonus from the boss's current
    /// fleet-commander level, or removes it when no boss is set.
    /// </summary>
    void UpdateFleetCommanderBonuses() {
        if (guardTarget == null) {
            RemoveFleetCommanderBonuses();
        }
        else if (guardTarget.CompareTag("Player")) {
            SetFleetCommanderBonuses(PChar.FleetCommander(true));
        }
        else {
            AICharacter guardChar = guardTarget.GetComponent<AIControl>().Char;
            SetFleetCommanderBonuses(guardChar.fleetCommander);
        }
    }

    void RemoveFleetCommanderBonuses() {
        if (tempDmgBonus != null) {
            ss.tempDmgBonus.Remove(tempDmgBonus);
            tempDmgBonus = null;
        }
    }

    /// <summary>
    /// Each level adds 0.5% damage, e.g. level 4 gives 0.02. A level of 0 or less removes the
    /// bonus.
    /// </summary>
    public void SetFleetCommanderBonuses(int fleetCommander) {
        if (fleetCommander <= 0) {
            RemoveFleetCommanderBonuses();
            return;
        }
        if (tempDmgBonus == null) {
            tempDmgBonus = new TempDmgBonus(0, fleetCommander * 0.005f);
            ss.tempDmgBonus.Add(tempDmgBonus);
        }
        else {
            tempDmgBonus.bonus = fleetCommander * 0.005f;
        }
    }

    protected override Entity IgnoreEntityAsObstacle() {
        // While docking, the carrier's own ship is not avoided, so the escort can fly into it.
        if (carrierDocking && carrier != null) {
            return carrier.ss;
        }
        return null;
    }

    /// <summary>
    /// Escorts bound to a boss with a CargoSystem report the boss's credits instead of their own.
    /// </summary>
    public override float CheckCredits() {
        if (guardTarget != null) {
            CargoSystem guardAttribute = guardTarget.GetComponent<CargoSystem>();
            if (guardAttribute) {
                return guardAttribute.credits;
            }
        }
        return base.CheckCredits();
    }

    /// <summary>
    /// Costs are first charged to the boss. Only if the boss has no CargoSystem or cannot pay does
    /// the base payment run.
    /// </summary>
    public override bool PayCost(float value, PaymentType paymentType) {
        if (guardTarget != null) {
            CargoSystem guardAttribute = guardTarget.GetComponent<CargoSystem>();
            if (guardAttribute && guardAttribute.PayCreditCost(value)) {
                if (guardTarget.CompareTag("Player") && PlayerUIControl.inst != null) {
                    if (paymentType == PaymentType.Repair) {
                        SideInfo.AddMsg(Lang.Get(6, 87, transform.name, MarketSystem.GetSimplePriceString(value)));
                    }
                    if (paymentType == PaymentType.RestockAmmo) {
                        SideInfo.AddMsg(Lang.Get(6, 88, transform.name, MarketSystem.GetSimplePriceString(value)));
                    }
                    if (paymentType == PaymentType.RestockDrones) {
                        SideInfo.AddMsg(Lang.Get(6, 92, transform.name, MarketSystem.GetSimplePriceString(value)));
                    }
                    PlayerUIControl.inst.UpdateUI();
                }
                return true;
            }
        }
        return base.PayCost(value, paymentType);
    }

    /// <summary>
    /// Runs on the repeating timer set in Start. The checks are in priority order: carrier docking,
    /// then station docking, then following the boss.
    /// </summary>
    protected override void SetNewDestination() {
        if (carrierDocking && guardTarget != null) {
            // When the player boss is inside a station, the escort heads for that station's
            // docking area instead of the boss's position.
            if (guardTarget.CompareTag("Player") && Inventory.instance.inStation) {
                destination = Inventory.instance.currStation.dockingControl.GetRandomDockingArea();
            }
            else {
                destination = guardTarget.position;
            }
        }
        else if (targetDocking != null) {
            // A docking area is picked only once, while destination is zero, so the escort does
            // not jitter between areas.
            if ((destination == Vector3.zero)) {
                destination = targetDocking.GetRandomDockingArea();
            }
        }
        else {
            // While repairing, destination is left as it is so the repair approach is not
            // overridden.
            if (repairingTarget) {
                return;
            }
            if (guardTarget != null) {
                float distToKeepFromTarget = 50f;
                if (guardTarget.CompareTag("Player")) {
                    distToKeepFromTarget = GameData.data.fleetDistanceFromBoss + 20 + plusDistanceToGuardTarget;
                }
                // Inside the keep-away radius, a zero destination means no follow movement.
                // Example for a player boss with fleet distance 40 and spacing 15: it stops within
                // 75 units and otherwise heads to the follow marker.
                if (Vector3.Distance(tf.position, guardTarget.position) < distToKeepFromTarget) {
                    destination = Vector3.zero;
                }
                else {
                    destination = followPosition.transform.position;
                }
            }
        }
    }

    protected override bool IgnoreSpaceshipObstacles() {
        // Station docking ignores ship obstacles only when bump damage is 0.
        if (targetDocking != null && GameData.data.bumpDamage == 0) {
            return true;
        }
        return (Char.ignoreSpaceshipObstacles || aiMercChar.behavior.avoidShipCollision == 0);
    }

    /// <summary>
    /// Filters out cases where no target may be taken: repair role 1, fire held, a null target, or
    /// docking. Allies sharing the friendly-fire system, the boss itself, and other escorts of the
    /// same boss are also rejected.
    /// </summary>
    public override void SetNewTarget(Transform newTarget, bool startedFight) {
        if (aiMercChar.behavior.role == 1 || NotAttackingTime > 0 || newTarget == null || targetDocking != null || carrierDocking) {
            return;
        }
        SpaceShip newTgSS = newTarget.GetComponent<SpaceShip>();
        if ((newTgSS && (newTgSS.ffSys == ss.ffSys)) || newTarget == guardTarget) {
            return;
        }
        if (!canDealDmg) {
            return;
        }
        if (newTarget == guardTarget) {
            if (guardTarget.CompareTag("Player")) {
                ss.dmgByPlayer = 0f;
            }
            return;
        }
        AIMercenary newTargetMerc = newTarget.GetComponent<AIMercenary>();
        if (newTargetMerc != null && newTargetMerc.guardTarget == guardTarget) {
            return;
        }
        base.SetNewTarget(newTarget, startedFight);
        repairingTarget = false;
        // After the base target is set, the choice spreads: a player boss's idle fleet is ordered
        // to attack, and an AI boss is given the same target.
        if (target != null && guardTarget != null) {
            if (guardTarget.CompareTag("Player")) {
                FleetControl.instance.OrderIdleShipsToAttackTarget(target);
            }
            else {
                guardTarget.GetComponent<AIControl>().SetNewTarget(target, false);
            }
        }
    }

    public override void SetRepairTarget(Transform newTarget) {
        base.SetRepairTarget(newTarget);
        repairingTarget = true;
    }

    public override void ForgetTarget(bool checkTargetLastPosition) {
        base.ForgetTarget(checkTargetLastPosition);
        repairingTarget = false;
    }

    /// <summary>
    /// Escorts of the player keep their minimap icon even when asked to hide it.
    /// </summary>
    protected override void ShowHideMinimapIcon(bool condition) {
        if (condition) {
            base.ShowHideMinimapIcon(condition);
            return;
        }
        if (guardTarget != null && guardTarget.CompareTag("Player")) {
            base.ShowHideMinimapIcon(true);
            return;
        }
        base.ShowHideMinimapIcon(condition);
    }

    /// <summary>
    /// Runs from SetActions. It retreats to the carrier's hangar when HP drops below
    /// hangarDockHPThreshold / 10, and cancels hangar docking once HP is full and stayDocked is
    /// false. For player escorts it triggers an emergency warp below emergencyWarpHPThreshold / 10.
    /// </summary>
    protected virtual void CheckDamageControl() {
        ValidateCarrier();
        // percHP is current HP divided by base HP, e.g. 30 of 100 gives 0.3; a threshold of 6
        // means 0.6, so docking is requested.
        float percHP = ss.currHP / ss.baseHP;
        float hpThreshold;
        if (carrier != null) {
            hpThreshold = aiMercChar.behavior.hangarDockHPThreshold / 10f;
            if (percHP < hpThreshold && !carrierDocking) {
                if (carrier.RequestHangarDocking(aiMercChar)) {
                    SetCarrierDocking(false);
                }
            }
            if (carrierDocking && percHP >= 1f && !aiMercChar.stayDocked) {
                carrierDocking = false;
                Char.travelSpeed = 1f;
                carrier.CancelHangarDocking(aiMercChar);
            }
        }
        // Random.Range(1, 11) returns 1 to 10, so a docking escort rolls on 40% of calls.
        if (carrierDocking && UnityEngine.Random.Range(1, 11) <= 4) {
            ss.Roll();
        }
        if (guardTarget != null && guardTarget.CompareTag("Player")) {
            // No warp drive or a used warp charge stops the check. SetActions re-arms
            // emergencyWarpReady once HP is full again.
            if (ss.stats.warpDistance <= 0f || !aiMercChar.emergencyWarpReady) {
                return;
            }
            hpThreshold = aiMercChar.behavior.emergencyWarpHPThreshold / 10f;
            if (aiMercChar.behavior.emergencyWarpHPThreshold > 0 && percHP < hpThreshold) {
                EmergencyWarp();
            }
        }
    }

    /// <summary>
    /// Starts flying to the carrier: faster travel, a negative breakRange and a dropped target.
    /// CheckDamageControl passes false, so the escort undocks again once healed.
    /// </summary>
    public void SetCarrierDocking(bool stayDocked) {
        carrierDocking = true;
        Char.travelSpeed = 1.3f;
        breakRange = -10;
        aiMercChar.stayDocked = stayDocked;
        ForgetTarget(false);
    }

    /// <summary>
    /// A null control does nothing. For the Dock action, an escort already inside the area by hull
    /// or weapon position docks after a short random delay; otherwise it drops its target and flies
    /// to a random docking area.
    /// </summary>
    public void SetTargetDocking(DockingControl targetDockingControl, DockAction targetAction = DockAction.Dock) {
        if (targetDockingControl != null) {
            targetDocking = targetDockingControl;
            dockAction = targetAction;
            if (dockAction == DockAction.Dock) {
                if (targetDockingControl.InsideDockingArea(transform.position) ||
                    targetDockingControl.InsideDockingArea(ss.weaponTrans.position)) {
                    Invoke("DockAtStation", UnityEngine.Random.Range(0.05f, 0.5f));
                    return;
                }
                else {
                    ForgetTarget(false);
                }
            }
            destination = targetDockingControl.GetRandomDockingArea();
        }
    }

    /// <summary>
    /// Called when a docking area is reached. A Repair trip just clears docking state, a Dock trip
    /// docks, and a carrier-docking player escort docks into its carrier when the player is inside
    /// this station.
    /// </summary>
    public void StationDockingReached(DockingControl dockingControl) {
        if (dockAction == DockAction.Repair && targetDocking == dockingControl) {
            targetDocking = null;
            carrierDocking = false;
        }
        if (dockAction == DockAction.Dock && targetDocking == dockingControl) {
            DockAtStation();
        }
        if (carrierDocking && guardTarget.CompareTag("Player") && Inventory.instance.inStation && Inventory.instance.currStation.dockingControl == dockingControl) {
            TryCarrierDocking();
        }
    }

    public void DockAtStation() {
        if (targetDocking == null) {
            return;
        }
        // Data is saved before RemoveGuardTarget and Destroy, which clear the boss link and remove
        // the ship.
        SaveCharData();
        RemoveGuardTarget(-1);
        // Recording the station ID while hangarDocked is false marks the escort as parked at that
        // station.
        aiMercChar.dockedStationID = targetDocking.station.id;
        aiMercChar.hangarDocked = false;
        carrierDocking = false;
        Destroy(gameObject);
        FleetControl.instance.RefreshDelayed();
        Inventory.instance.RefreshIfOpen(null);
    }

    public void TryCarrierDocking() {
        ValidateCarrier();
        // If the carrier refuses, carrierDocking is cleared so the escort goes back to its normal
        // following.
        if (carrier.PerformDocking(aiMercChar, ss.stats.modelData)) {
            DockAtCarrier();
        }
        else {
            carrierDocking = false;
        }
    }

    public void DockAtCarrier() {
        SaveCharData();
        // Read before RemoveGuardTarget clears guardTarget.
        bool mercOfPlayer = guardTarget.CompareTag("Player");
        aiMercChar.dockedStationID = -1;
        aiMercChar.hangarDocked = true;
        RemoveGuardTarget(-1);
        carrierDocking = false;
        if (mercOfPlayer) {
            FleetControl.instance.RefreshDelayed();
            Inventory.instance.RefreshIfOpen(null);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Moves the escort out to the nearest sector. It fails on Hard difficulty or when no nearest
    /// sector is known, and otherwise repairs as the stats allow and keeps at least 1 HP.
    /// </summary>
    public bool EmergencyWarp() {
        if (GameData.data.gameMode == Difficulty.Hard) {
            return false;
        }
        int sectorIndex = GameData.data.nearestSectorIndex;
        if (sectorIndex == -1) {
            Debug.LogError("ERROR: Can't find nearest Sector.");
            return false;
        }
        if (ss.stats.eWarpRepair != 0) {
            ss.EWarpRepair();
        }
        if (ss.currHP < 1) {
            ss.currHP = 1;
        }
        if (carrierDocking && carrier != null) {
            carrier.CancelHangarDocking(aiMercChar);
        }
        SaveCharData();
        aiMercChar.sectorIndex = sectorIndex;
        aiMercChar.posX = -1;
        aiMercChar.posZ = -1;
        aiMercChar.dockedStationID = -1;
        // The warp is re-armed at once only when HP is already full or sickness is ignored;
        // otherwise SetActions re-arms it after healing.
        aiMercChar.emergencyWarpReady = (ss.currHP >= ss.baseHP || ss.stats.ignoreEWarpSickness);
        string commanderName = aiMercChar.CommanderName();
        string systemCoords = "<b>" + GameData.data.sectors[sectorIndex].coords + "</b>";
        // A time of 0 makes WarpDisappear run on the next Invoke cycle.
        RemoveGuardTarget(0);
        SideInfo.AddMsg(Lang.Get(23, 128, commanderName, systemCoords));
        FleetControl.instance.RefreshDelayed();
        Inventory.instance.RefreshIfOpen(null);
        eWarping = true;
        return true;
    }

    /// <summary>
    /// Player escorts leave the player's roster and drop the boss link before the base vanish runs.
    /// </summary>
    public override void Vanish() {
        if (guardTarget && guardTarget.CompareTag("Player")) {
            PChar.Char.mercenaries.Remove(Char as AIMercenaryCharacter);
            RemoveGuardTarget(-1);
        }
        base.Vanish();
    }

    /// <summary>
    /// Main decision step. It re-arms broadcasting, counts down timers, runs damage control,
    /// updates the leash and bonuses, and then chooses targets by role: 0 attacks, 1 repairs, 2
    /// mines asteroids.
    /// </summary>
    protected override void SetActions() {
        int role = aiMercChar.behavior.role;
        canBroadcast = true;
        if (changeTargetTime > 0) {
            changeTargetTime--;
        }
        ReduceNotAttackingTime();
        CheckDamageControl();

        if (!aiMercChar.emergencyWarpReady && ss.currHP >= ss.baseHP) {
            aiMercChar.emergencyWarpReady = true;
        }
        if (guardTarget != null) {
            // The leash has hysteresis. Example for a player boss with fleet distance 40 and
            // spacing 15: the limit is 150 + 160 + 15 = 325, returning starts beyond 325 units and
            // stops inside 130, and in between the current state holds. Role 2 never starts
            // returning.
            float limitAwayDistance = 250f;
            if (guardTarget.CompareTag("Player")) {
                limitAwayDistance = 150 + GameData.data.fleetDistanceFromBoss * 4 + plusDistanceToGuardTarget;
            }
            float distFromTarget = Vector3.Distance(tf.position, guardTarget.position);
            if (distFromTarget > limitAwayDistance && role != 2) {
                returningToBoss = true;
            }
            if (distFromTarget < limitAwayDistance * 0.4) {
                returningToBoss = false;
            }
        } else {
            returningToBoss = false;
        }

        // A station-bound escort drops any fight so it keeps heading for the dock.
        if (targetDocking != null && target != null) {
            ForgetTarget(false);
            mainTarget = null;
        }

        // Rebuilds the friendly-fire system if it, or the ship it refers to, is gone.
        if (ss.ffSys == null || ss.ffSys.ss == null) {
            ss.RefreshFriendlyFireSystem();
        }

        UpdateFleetCommanderBonuses();
        if (guardTarget && guardTarget.CompareTag("Player")) {
            int maxBossLevel = (Char as AIMercenaryCharacter).maxBossLevel;
            // Once the player reaches the escort's maxBossLevel, the escort leaves. A dialog is
            // shown only when the level is above 1, and it warps away after 1.5 or 3 seconds.
            if (maxBossLevel > 0 && PChar.Char.level >= maxBossLevel) {
                if (maxBossLevel > 1) {
                    NPCDialog npcDialog = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Dialog").GetComponent<NPCDialog>();
                    npcDialog.ShowNPCMessage(1, this);
                }
                PChar.Char.mercenaries.Remove(Char as AIMercenaryCharacter);
                RemoveGuardTarget(maxBossLevel == 1 ? 1.5f : 3f);
            }
        }
        if (Player != null && guardTarget == null && Vector3.Distance(tf.position, Player.transform.position) > PlayerControl.inst.GetSpaceShip.stats.scannerPower + 100) {
            return;//too far from player, don't waste performance and don't look for enemies
        }
        // Random.Range(1, 11) <= 1 is 10%, so the evade side flips on about one call in ten.
        if (UnityEngine.Random.Range(1, 11) <= 1) {
            nextEvade *= -1;
        }
        // Random.Range(0, 4) == 0 is 25%, so a repair target is dropped on about a quarter of
        // calls and the escort then searches again.
        if (repairingTarget && UnityEngine.Random.Range(0, 4) == 0) {
            target = null;
            targetEntity = null;
            repairingTarget = false;
        }
        if (role == 0 && mainTarget != null && !returningToBoss) {
            var attributes = mainTarget.GetComponent<SpaceShip>();
            if (attributes != null && !(attributes.IsCloaked)) {
                SetNewTarget(mainTarget, true);
            }
        }
        if (role == 2 && canDealDmg) {
            // Role 2 mining radius grows with formation spacing, e.g. fleet distance 40 gives 160.
            SearchForAsteroids(GameData.data.fleetDistanceFromBoss * 2 + 80);
        }
        if (target == null) {
            if (guardTarget != null) {
                AIControl guardAI = guardTarget.GetComponent<AIControl>();
                if (role == 0) {
                    // Role 0 takes the boss's current target unless the boss is only repairing it;
                    // otherwise it scans nearby.
                    if (guardAI && guardAI.target != null && !guardAI.repairingTarget) {
                        SetNewTarget(guardAI.target, true);
                    } else {
                        SearchForEnemies();
                    }
                }
                if (role == 1) {
                    SearchForRepairTargets();
                }
            } else if (Char is AIMercenaryCharacter) {
                // With no boss and leaveWhenNoBoss set, the escort warps away after a random 0.1
                // to 1.5 seconds.
                if ((Char as AIMercenaryCharacter).leaveWhenNoBoss) {
                    base.Invoke("WarpDisappear", UnityEngine.Random.Range(0.1f, 1.5f));
                    return;
                }
            }
        }
        else {
            VerifyTargetStatus();
            // Returning to the boss overrides the current fight, which is dropped along with
            // mainTarget.
            if (returningToBoss) {
                ForgetTarget(false);
                mainTarget = null;
            }
            if (ss.shipClass < 3) {
                Char.ChangeTactic(20);
            }
            if (target != null) {
                float dist = Vector3.Distance(target.position, transform.position);
                // Any nonzero tactic drops the cloak once the target is within desiredDistance.
                if (Char.currTactic != 0 && dist <= desiredDistance) {
                    ss.RemoveCloak();
                }
            }
        }

    }

    /// <summary>
    /// Repair weapons fire only while repairing, and all other weapons are blocked then. When both
    /// beam and other weapons are fitted, firingBeamWeapon chooses which group fires.
    /// </summary>
    protected override bool CanFireWeaponType(TWeapon weap) {
        if (weap.damageType == DamageType.Repair) {
            return repairingTarget;
        }
        if (repairingTarget) {
            return false;
        }
        WeaponCompType compType = weap.compType;
        if (!hasBothWeaponTypes) {
            return true;
        }
        if (firingBeamWeapon) {
            return compType == WeaponCompType.BeamWeaponObject;
        }
        return compType != WeaponCompType.BeamWeaponObject;
    }

    /// <summary>
    /// Scans 250 units and stops at the first match. Collider hits are resolved to their owning
    /// entity, and only visible enemies by friendly-fire rules count.
    /// </summary>
    protected override void SearchForEnemies() {
        if (guardTarget == null || targetDocking != null || carrierDocking || returningToBoss) {
            return;
        }
        int layer = 8704;
        Collider[] tgs = Physics.OverlapSphere(tf.position, 250, layer);
        for (int i = 0; i < tgs.Length && target == null; i++) {
            Transform testTarget = tgs[i].transform;
            if (testTarget.CompareTag("Collider")) {
                testTarget = tgs[i].GetComponent<ColliderControl>().ownerEntity.transform;
            }
            SpaceShip testTargetAttribute = testTarget.GetComponent<SpaceShip>();
            if (testTargetAttribute && testTargetAttribute != ss && ss.ffSys.TargetIsEnemy(testTargetAttribute.ffSys) && !testTargetAttribute.IsCloaked) {
                if (testTarget.CompareTag("NPC")) {
                    AIControl tgAI = testTarget.GetComponent<AIControl>();
                    // An NPC is attacked if it targets the boss or this escort (not to repair), or
                    // if its faction relation to this escort's faction is -1000 or lower.
                    if (tgAI != null && ((tgAI.target == guardTarget && !tgAI.repairingTarget) || FactionDB.GetRel(Char.factionIndex, tgAI.Char.factionIndex) <= -1000 || (tgAI.target == tf && !tgAI.repairingTarget))) {
                        SetNewTarget(testTarget, true);
                        return;
                    }
                }
                if (testTarget.CompareTag("Station")) {
                    AIStationControl tgStation = testTarget.GetComponent<AIStationControl>();
                    if (tgStation != null && (tgStation.target == guardTarget)) {
                        SetNewTarget(testTarget, true);
                        return;
                    }
                }
                // The player is attacked only when out of a station and the player's reputation
                // with this faction is -1000 or lower.
                if (testTarget.CompareTag("Player") && !Inventory.instance.inStation) {
                    if (PChar.GetRep(Char.factionIndex) <= -1000) {
                        SetNewTarget(testTarget, true);
                        PChar.ShowTutorial(1, true);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the most damaged friendly ship from the boss's scan list. A damaged boss starts as the
    /// candidate. Ships sharing the boss's friendly-fire system can replace any candidate, but
    /// other allies can only replace a candidate outside that system.
    /// </summary>
    public override void SearchForRepairTargets() {
        if (guardTarget == null || targetDocking != null || carrierDocking || returningToBoss) {
            return;
        }
        List<ScanObject> allies;
        if (guardTarget.CompareTag("Player")) {
            allies = guardTarget.GetComponent<PlayerControl>().objectsScan.friendlyObjects;
        } else {
            allies = guardTarget.GetComponent<AIControl>().objectsScan.friendlyObjects;
        }

        SpaceShip tgSS;
        Transform candidateTransform = null;
        float tgDmg;
        bool candidateIsMyFleet = false, tgIsMyFleet = false;
        SpaceShip guardSS = guardTarget.GetComponent<SpaceShip>();
        // Damage is the missing HP fraction, e.g. a boss at 80 of 100 gives 0.2.
        float candidateDmg = 1f - guardSS.currHP / guardSS.baseHP;
        if (candidateDmg > 0f) {
            candidateTransform = guardTarget;
            candidateIsMyFleet = true;
        }

        if (allies != null) {
            for (int i = 0; i < allies.Count; i++) {
                tgIsMyFleet = false;
                if (allies[i] != null && allies[i].trans != null && allies[i].trans != transform) {
                    tgSS = allies[i].trans.GetComponent<SpaceShip>();
                    tgDmg = 1f - tgSS.currHP / tgSS.baseHP;
                    if (tgSS.ffSys == guardSS.ffSys) {
                        tgIsMyFleet = true;
                    }
                    // Example: with the boss at 0.2 damage, an outside ally at 0.5 is skipped
                    // because the candidate belongs to the fleet, while a fleet ally at 0.3
                    // replaces the boss.
                    if (tgDmg > 0 && tgDmg > candidateDmg) {
                        if (tgIsMyFleet || !candidateIsMyFleet) {
                            candidateDmg = tgDmg;
                            candidateTransform = allies[i].trans;
                            candidateIsMyFleet = tgIsMyFleet;
                        }
                    }
                }
            }
        }

        if (candidateTransform != null) {
            SetRepairTarget(candidateTransform);
        }
    }

    public override void SearchForAsteroids(float radius) {
        if (targetDocking != null || carrierDocking) {
            return;
        }
        base.SearchForAsteroids(radius);
    }

    /// <summary>
    /// Calls in other escorts that share this escort's hideout or boss and are not role 1. Only
    /// idle ones, with no target, take the attacker. canBroadcast is cleared afterwards and
    /// SetActions sets it again.
    /// </summary>
    public override void BroadcastSignal(string msg, Transform attacker) {
        if (!canBroadcast || attacker == null) {
            return;
        }
        int layer = 512;
        Collider[] tgs = Physics.OverlapSphere(tf.position, ss.stats.scannerPower, layer);
        foreach (Collider tg in tgs) {
            Transform tgTransform = tg.transform;
            if (tgTransform.CompareTag("Collider")) {
                tgTransform = tg.GetComponent<ColliderControl>().ownerEntity.transform;
            }
            AIMercenary tgAI = tgTransform.GetComponent<AIMercenary>();
            if (tgTransform != transform && tgAI) {
                if (msg == "UnderAttack" && tgAI.Char.behavior.role != 1 && ((hc != null && tgAI.hc == hc) || (guardTarget != null && guardTarget == tgAI.guardTarget))) {
                    if (tgAI.target == null) {
                        tgAI.SetNewTarget(attacker, false);
                    }
                }
            }
        }
        canBroadcast = false;
    }

    /// <summary>
    /// Touching the carrier's ship while carrierDocking is set completes the docking.
    /// </summary>
    public void VerifyDockingCollision(Entity otherEntity) {
        if (carrierDocking) {
            ValidateCarrier();
            if (otherEntity == carrier.ss) {
                TryCarrierDocking();
            }
        }
    }

    public override void Die(float playerDmgPerc) {

        // Escorts of the player, and every escort on Hard difficulty, give the player no damage
        // credit on death.
        if ((guardTarget && guardTarget.CompareTag("Player")) || GameData.data.gameMode == Difficulty.Hard) {
            playerDmgPerc = 0f;
            ss.dmgByPlayer = 0f;
            // A dead player fleet member posts a loss message, drops its crew member as loot at
            // the wreck, and sets the autosave timer.
            if (aiMercChar is PlayerFleetMember) {
                string coloredGone = "<b>" + Lang.Get(23, 141, aiMercChar.CommanderName(-1, true)) + "</b>";
                SideInfo.AddMsg(ColorSys.infoNeg + "<size=13>" + coloredGone + "</size></color>");
                InfoPanelControl.inst.ShowWarning(coloredGone);
                CrewMember mercMember = CrewDB.GetCrewMember((aiMercChar as PlayerFleetMember).crewMemberID);
                GameManager.instance.GetComponent<LootSystem>().InstantiateDrop(CargoItemType.Crew, mercMember.id, mercMember.rarity, transform.position, 1);
                GameManager.timeToSaveGame = GameManager.timeBetweenAutoSave;
            }
            PChar.Char.mercenaries.Remove(aiMercChar);
        }
        if (Char.AIType == AIType.Marauder && guardTarget != null) {
            (guardTarget.GetComponent<AIMarauder>().Char as AIBossCharacter).KillGuardian(Char as AIMercenaryCharacter);
        }
        // The boss link is removed before base.Die, and the hideout is told after it.
        RemoveGuardTarget(-1);
        base.Die(playerDmgPerc);
        if (hc) {
            hc.KillAiChar(Char);
        }
    }

}
