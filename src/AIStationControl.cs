using UnityEngine;
using System.Collections.Generic;

//The AI part of stations that controls the sentinels
public class AIStationControl : MonoBehaviour
{
    public Transform target;            //Current target the sentinels are attacking
    public Transform nextTarget;        //Next target to acquire when this one is destroyed
    public Station station;             //The station prefab that we are attached to
	public AggroSystem aggro;			//Aggro list
    public ScanSystem enemyScan;        //Scan system dedicated specifically to find enemies that are near the station
    public List<AISentinel> sentinels;  //All sentinels controlled by this AI
    public SpaceShip ss;                //The main station part

    /// <summary>
    /// canBroadcast also starts true, so the first broadcast is allowed at once. After that it
    /// reopens once per second.
    /// </summary>
    private float count = 1;
    private bool canBroadcast = true;   //Sentinels can broadcast and have friends come into battle (every 1s)

    private Transform weaponSlots;
    /// <summary>
    /// Starts at 0 so the first Update scans immediately.
    /// </summary>
    private float countScan;
	private DockingControl dockingControl;
	private WeaponStatsModifier weaponMods;

	//--------------------------
	void Awake()
	{
		// Fetched in Awake so ss exists before this or any other object's Start runs.
		ss = GetComponent<SpaceShip>();
	}

	//--------------------------
    void Start()
    {
        weaponSlots = transform.Find("WeaponSlots");

        dockingControl = transform.Find("DockingControl").GetComponent<DockingControl>();
        station = dockingControl.station;
		// The station's faction comes from DockingControl, so this must run after dockingControl
		// is found.
		aggro = new AggroSystem(ss, station.factionIndex);
		enemyScan = new ScanSystem(transform, null, station.factionIndex);
    }

	//--------------------------
    // Update is called once per frame
    void Update()
    {
        //If there's another target go for it
        if (target == null && nextTarget != null)
        {
            // A destroyed target compares equal to null, so the queued target takes over on the
            // next frame.
            SetTarget(nextTarget);
        }

        //Forget cloaked ships
        if (target != null && target.GetComponent<SpaceShip>() && target.GetComponent<SpaceShip>().IsCloaked)
        {
            // ForgetTarget also clears the target from every sentinel and turret still holding it.
            ForgetTarget();
        }

        count -= Time.deltaTime;
        if (count <= 0)
        {
            canBroadcast = true;    //Can broadcast about attacking player every 1s
            count = 1.0f;
        }

        countScan -= Time.deltaTime;
        if (countScan <= 0)
        {
            ScanNearbyObjects();

            //Update target
            if (target == null)
            {
                // Acquire and drop use the same 350 m radius, so a target is lost as soon as it
                // leaves acquisition range.
                SetTarget(enemyScan.GetFirstEnemy(350));
            } else if (Vector3.Distance(target.position, transform.position) > 350)
            {
                ForgetTarget();
            }

            // Scanning and target upkeep run every 0.5 s, not every frame.
            countScan = 0.5f;
        }
    }

	//--------------------------
	public WeaponStatsModifier GetWeaponMods()
	{
		// Generated once on first use, then cached.
		if (weaponMods == null)
		{
			weaponMods = new WeaponStatsModifier();
			StationSystem.GenerateWeaponMods(weaponMods);
		}
		return weaponMods;
	}

    //--------------------------
    private void ScanNearbyObjects()
    {
        if (enemyScan == null)
        {
            enemyScan = new ScanSystem(transform, null, station.factionIndex);
        }

        enemyScan.UpdateNearbyObjects(aggro);
    }

    //--------------------------
    //Attacker sends message to other ships near the station when the station is attacked
    public void BroadcastSignal(string msg, Transform attacker)
    {
        // At most one broadcast per one-second window. canBroadcast is reset in Update.
        if (!canBroadcast) { return; }

        int Layer = 512;    //Ship layer
        Collider[] cols = Physics.OverlapSphere(transform.position, 400, Layer);
        Transform ownerTrans;
        AIControl ownerAI;
        for (int i = 0; i < cols.Length; i++)
        {
            ownerTrans = cols[i].transform;
            if (ownerTrans.CompareTag("Collider"))
            {
                // A collider child is resolved to the entity that owns it.
                ownerTrans = ownerTrans.GetComponent<ColliderControl>().ownerEntity.transform;
            }

            if (ownerTrans != transform && ownerTrans.GetComponent<AIControl>())
            {
                ownerAI = ownerTrans.GetComponent<AIControl>();
                // Only ships of this station's faction respond, and only when that faction index
                // is above 0. Support-role ships never join. Each helper gains 100 aggro and only
                // engages once its own damage threshold is passed.
                if (station.factionIndex > 0 && ownerAI.Char.factionIndex == station.factionIndex && msg == "UnderAttack" && 
                    attacker != null && ownerAI.Char.behavior.role != BehaviorDB.roleSupport)
                {
					if (ownerAI.aggro.Add(attacker, 100))
					{
                    	ownerAI.SetNewTarget(attacker, true);
					}
                }
            }
        }

        // Closed even when no ship answered the call.
        canBroadcast = false;
    }

    //--------------------------
    public void SetTarget(Transform newTarget)
    {
        if (newTarget == null || newTarget == transform)
        {
            return;
        }

        //Aggro on valid targets only
        if (!newTarget.CompareTag("Player") && !newTarget.CompareTag("NPC") && !newTarget.CompareTag("Station"))
        {
            return;
        }

        if (newTarget.CompareTag("Collider"))
        {
            newTarget = newTarget.GetComponent<ColliderControl>().ownerEntity.transform;
        }

        //Don't target friendlies
        AIControl ownerAI = newTarget.GetComponent<AIControl>();
        // Friendly-fire check only applies to factions above Independent. Lower factions can
        // target their own members.
        if (ownerAI != null && ownerAI.Char.factionIndex == station.factionIndex && station.factionIndex > (int)TFaction.Independent)
        {
            return;
        }

        if (target == null)     //Set target
        {
            target = newTarget;
            // New targets start with 600 aggro.
            aggro.Add(newTarget, 600);
            nextTarget = null;

            if (newTarget.CompareTag("Player"))
            {
                // A player target flags the station hostile to the player and pushes them out of
                // docking range.
                ss.ffSys.FlagHostileToPlayer(true);
                dockingControl.LeaveStationRange(station);
            }
        } else      //Another target is present so we need to store the new target to change to when our current target dies
        {
            // The closer of the two becomes the target. For example, if the current target is 200
            // m away and a newcomer is 120 m away, the newcomer takes over and the old target is
            // queued. A farther newcomer only overwrites nextTarget.
            if (Vector3.Distance(transform.position, newTarget.position) > Vector3.Distance(transform.position, target.position))
            {
                nextTarget = newTarget;
                return;
            } else
            {
                nextTarget = target;
                target = newTarget;
            }
        }
    }

    //--------------------------
    //Forget about the current target
    private void ForgetTarget()
    {
        // Requires a non-null target. Update only calls this when target is set.
        aggro.Remove(target);

        //Forget about player deeds
        if (target.CompareTag("Player") && PChar.GetRepRank(station.factionIndex) >= (int)TFactionRelation.Neutral)
        {
            // Damage above 50 taken from a player of Neutral or better rank earns the "Sloppy"
            // deed. The counter is then reset either way.
            if (ss.dmgByPlayer > 50)
            {
                GameData.data.AddDeed("Sloppy");
            }
            ss.dmgByPlayer = 0;
        }

        for (int i = 0; i < sentinels.Count; i++)
        {
            if (sentinels[i] != null && sentinels[i].target == target)
            {
                sentinels[i].ForgetTarget(false);
            }
        }

        // Prevents the forgotten target from being promoted straight back in the next Update.
        if (nextTarget == target)
        {
            nextTarget = null;
        }

        // Target is cleared before the turrets are told to forget it.
        target = null;  //Forget this target

        //Remove target from turrets
        for (int i = 0; i < weaponSlots.childCount; i++)
        {
            if (weaponSlots.GetChild(i).GetComponent<WeaponTurret>())
            {
                weaponSlots.GetChild(i).GetComponent<WeaponTurret>().ForgetTarget();
            }
        }
    }

	//--------------------------
	public void InstallWeapons()
	{
		//Setup weapon modifiers
		GetWeaponMods();

		// This local shadows the ss field.
		SpaceShip ss = GetComponent<SpaceShip>();
		station = transform.Find("DockingControl").GetComponent<DockingControl>().station;

		//Add weapons
		int numSlots = transform.Find("WeaponSlots").childCount;
		if (station.weapons != null)
		{
			for (int w = 0; w < station.weapons.Count; w++)
			{
				EquipedWeapon equipedWeap = station.weapons[w];
				// Weapons whose slot index is beyond the station's slot count are skipped.
				if (equipedWeap.slotIndex < numSlots)
				{
					//Add the weapon
					WeaponCrafting.AddWeaponToShip(GameData.data.weaponList[equipedWeap.weaponIndex], equipedWeap.slotIndex, equipedWeap.rarity,
						equipedWeap.key, transform, 0, true, equipedWeap.delayTime, ss);
				}
			}
		}
	}
}
