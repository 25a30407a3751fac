using System;
using System.Collections.Generic;
using UnityEngine;

//For non player spaceships, the control script needs to perform a check
//on scanObjects occasionally to ensure if there is an enemy in range

// 'expirecount' = 2 per object due to some other ships or objects with an 
//auto-active scan system (such as Debris/Asteroids) that occasionally drop off, 
//and reappear after a small number of seconds. 

[Serializable]
public class ScanSystem
{
    //All transforms with the 'isHostile' flag will be placed in this list
    public List<ScanObject> hostileObjects;
    public List<ScanObject> friendlyObjects;
    public List<ScanObject> smallObjects;

    private Transform owner;
    private SpaceShip ss;
    private AIControl aic;
    private ScanSystem bossScanSystem;
    private int factionIndex;
    private int count = 0;

    /// <summary>
    /// Counted in UpdateSystem calls: an entry that is not refreshed goes 2, 1, 0 and is cleared on
    /// the third call.
    /// </summary>
    public const int timeToExpire = 2;  //Time in seconds
    private float scanDistance = 0f;
    private bool isPlayer = false;
    private bool isStation = false;


    /// <summary>
    /// Without aic, any owner not tagged Player is treated as a station.
    /// </summary>
    public ScanSystem(Transform newOwner, AIControl aic = null, int factionIndex = 0)
    {
        owner = newOwner;
        this.factionIndex = factionIndex;
        ss = owner.GetComponent<SpaceShip>();

        bossScanSystem = null;

        if (aic != null)    //-->IS A CPU SPACESHIP OR MERCENARY
        {
            this.aic = aic;

            // shipClass is 1-based here, and class 0 would index -1. A desiredDistance of 50 with
            // a bonus of 20 gives 220.
            scanDistance = 150f + aic.desiredDistance + GameManager.predefinitions.shipClassDefinitions[ss.shipClass - 1].weaponRangeBonus;

            //'Sentry' scan increment
            if (aic.Char.behavior.role == (byte)BehaviorDB.roleSentry)
            {
                // Rank 2 adds 150 + 800 = 950.
                scanDistance += 150 + aic.Char.rank * 400;
            }

            //Check if it's a mercenary waiting for it's 'master'
            AIMercenary ai = aic as AIMercenary;
            // A mercenary forwards its small and hostile finds to its guard target's scan system.
            // The guard needs a PlayerControl or an AIControl that matches its tag.
            if (ai != null && ai.guardTarget != null)
            {
                //Check if it's the player
                if (ai.guardTarget.CompareTag("Player"))
                {
                    bossScanSystem = ai.guardTarget.GetComponent<PlayerControl>().objectsScan;
                }
                else
                {
                    bossScanSystem = ai.guardTarget.GetComponent<AIControl>().objectsScan;
                }
            }
        }
        else if (owner.CompareTag("Player"))    //-->IS THE PLAYER
        {
            isPlayer = true;
            scanDistance = 320f;
        }
        else    //-->IS A STATION 
        {
            isStation = true;
            scanDistance = 350f;
        }

        //Create lists
        hostileObjects = new List<ScanObject>();
        friendlyObjects = new List<ScanObject>();
        smallObjects = new List<ScanObject>();
    }


    //>>>FUNCTIONS<<<

    public void UpdateBossScanSystem(ScanSystem bossScanSystem)
    {
        this.bossScanSystem = bossScanSystem;
    }


    /// <summary>
    /// Small objects are scanned on every call, but ships only on every second call, as count
    /// toggles between 0 and 1.
    /// </summary>
    public void UpdateNearbyObjects(AggroSystem aggroSys = null)
    {
        //Update debris and projectiles
        ScanSmallObjects();

        //Normal update (Every other call)
        if (count >= 1)
        {
            ScanEntities(aggroSys);
            
            count = 0;
        }
        else
        {
            count++;
        }
    }


    //Performed per tick
    public void UpdateSystem()
    {
        //Hostile objects
        for (int i = 0; i < hostileObjects.Count; i++)
        {
            // Expired entries are nulled, not removed, so indexes stay valid and AddObject can
            // reuse the slot.
            if (hostileObjects[i].expireCount <= 0)
            {
                hostileObjects[i].trans = null;
            }
            else
            {
                hostileObjects[i].expireCount--;
            }
        }

        //Friendly objects
        for (int i = 0; i < friendlyObjects.Count; i++)
        {
            if (friendlyObjects[i].expireCount <= 0)
            {
                friendlyObjects[i].trans = null;
            }
            else
            {
                friendlyObjects[i].expireCount--;
            }
        }

        //Small objects
        for (int i = 0; i < smallObjects.Count; i++)
        {
            if (smallObjects[i].expireCount <= 0)
            {
                smallObjects[i].trans = null;
            }
            else
            {
                smallObjects[i].expireCount--;
            }
        }
    }


    //>>>PRIVATE FUNCTIONS<<<

    //---SCAN
    void ScanEntities(AggroSystem aggroSys)
    {
        if (isPlayer)
        {
            ScanObjects_Player();
        }
        else
        {
            ScanObjects_AI(aggroSys);
        }
    }


    /// <summary>
    /// mode 0 is small, 1 is friendly and 2 is hostile; any other value logs and adds nothing.
    /// </summary>
    void AddObject(Transform objTrans, int mode)
    {
        List<ScanObject> list = null;

        if(mode == 0)
        {
            list = smallObjects;
        }
        if (mode == 1)
        {
            list = friendlyObjects;
        }
        if (mode == 2)
        {
            list = hostileObjects;
        }

        if (list == null)
        {
            Debug.Log("ERROR: No list provided.");
            return;
        }

        //Set the enemy as hostile for allied ships. 
        if(mode == 2)
        {
            //If the player is the one scanning, allow allied ships to attack the same target
            if (isPlayer)
            {
                // Runs on every call, before the duplicate check, so each rescan flags the target
                // again and reissues the fleet order.
                objTrans.GetComponent<Entity>().ffSys.FlagHostileToPlayer(false);

                //Idle ships order to attack
                FleetControl.instance.OrderIdleShipsToAttackTarget(objTrans);
                
            }

            //If it found that one of it's mercenaries is behind, make him hostile
            if (objTrans.CompareTag("Player"))
            {
                // When the Player is found hostile, the owner's own ship is flagged as well.
                ss.ffSys.FlagHostileToPlayer(false);
            }
        }


        //Scan the objects of other entities
        if (mode != 1)  //Don't scan for allies
        {
            // Friendly finds stay local. A forwarded find goes on up through each boss's own boss.
            if (bossScanSystem != null)
            {
                bossScanSystem.AddObject(objTrans, mode);
            }
        }
        
        

        //Check if the item is already in the list
        for (int i = 0; i < list.Count; i++)
        {
            // Stops at the first matching or empty entry; the list grows only when neither exists.
            if (list[i].trans == objTrans)
            {
                list[i].expireCount = timeToExpire;
                return;
            }

            if (list[i].trans == null)
            {
                list[i].trans = objTrans;
                list[i].expireCount = timeToExpire;
                return;
            }
        }

        list.Add(new ScanObject(objTrans));
    }


    /// <summary>
    /// Returns the first hostile in list order within maxDistance, not the nearest one, and null
    /// when there is none.
    /// </summary>
    public Transform GetFirstEnemy(float maxDistance)
    {
        //Search for the first hostile entity
        if (hostileObjects != null && hostileObjects.Count > 0)
        {
            for (int i = 0; i < hostileObjects.Count; i++)
            {
                if (hostileObjects[i].trans != null && Vector3.Distance(owner.position, hostileObjects[i].trans.position) <= maxDistance)
                {
                    return hostileObjects[i].trans;
                }
            }
        }

        //If you reached this point, there are no aggro enemies
        return null;
    }


    void ScanSmallObjects()
    {
        // Layers 14 and 16, with trigger colliders included.
        int mask = (1 << 14) + (1 << 16);
        Transform otherTrans;

        //Go through all nearby objects (That have a collider)
        Collider[] detectedObjects = Physics.OverlapSphere(owner.position, scanDistance, mask, QueryTriggerInteraction.Collide);

        foreach (Collider col in detectedObjects)
        {
            otherTrans = col.transform;

            // A child tagged Collider stands for its owner entity.
            if (otherTrans.CompareTag("Collider"))
            {
                otherTrans = otherTrans.GetComponent<ColliderControl>().ownerEntity.transform;
            }
            
            if (otherTrans != owner)
            {
                //---DRONE
                if (otherTrans.CompareTag("Drone"))
                {
                    Drone drone = otherTrans.GetComponent<Drone>();

                    // Only non-repair drones aimed at this owner are added.
                    if (drone.target == owner && !drone.isRepairDrone)
                    {
                        AddObject(otherTrans, 0);
                    }
                }

                //---PROJECTILE
                if (otherTrans.CompareTag("Projectile"))
                {
                    ProjectileControl projectile = otherTrans.GetComponent<ProjectileControl>();

                    if (projectile.target == owner)
                    {
                        AddObject(otherTrans, 0);
                    }
                }
            }
        }
    }


    void ScanObjects_Player()
    {
        // Layers 9 and 13, the same as the 8704 mask in ScanObjects_AI; triggers follow the
        // project default.
        int mask = (1 << 9) + (1 << 13);
        AIControl aic;
        Transform trans;
        SpaceShip ss;

        PlayerControl pc = owner.GetComponent<PlayerControl>();

        // Damaged mercenaries are listed as friendly whatever their distance.
        for (int i = 0; i < pc.mercenaries.Count; i++)
        {
            ss = pc.mercenaries[i].GetComponent<SpaceShip>();

            //Check the Mercenary's health
            if (ss.currHP < ss.baseHP)
            {
                AddObject(pc.mercenaries[i], 1);
            }
        }


        //Go through all nearby objects (That have a collider)
        Collider[] detectedObjects = Physics.OverlapSphere(owner.position, scanDistance, mask);

        for (int i = 0; i < detectedObjects.Length; i++)
        {
            bool addObjHostile = false;
            bool addObjFriendly = false;
            trans = detectedObjects[i].transform;

            //If it's a collider, obtain the owner
            if(trans.CompareTag("Collider"))
            {
                // Colliders whose owner is not a SpaceShip are skipped.
                ss = detectedObjects[i].GetComponent<ColliderControl>().ownerEntity as SpaceShip;

                if(ss)
                {
                    trans = ss.transform;
                }
                else
                {
                    continue;
                }
            }
            else
            {
                ss = trans.GetComponent<SpaceShip>();
            }

            
            //If it's a spaceship (or spacestation)
            if (ss && trans != owner)
            {
                // The local ss is the detected ship; this.ss is the owner's ship.
                aic = trans.GetComponent<AIControl>();

                //Get the station hostility
                AIStationControl st = trans.GetComponent<AIStationControl>();
                if (st && st.target == owner)
                {
                    addObjHostile = true;
                }

                if (aic)
                {
                    //Add enemies
                    if (aic.target == owner && !aic.repairingTarget)
                    {
                        addObjHostile = true;
                    }

                    //MODE 2: ACTIVATE ALL SENTRIES
                    if (aic.Char.behavior.role == (byte)BehaviorDB.roleSentry && this.ss.ffSys.TargetIsEnemy(ss.ffSys))
                    {
                        addObjHostile = true;
                    }

                    //If the enemy is targeting another ship, and it's close, 
                    //that means he's trying to sneak in
                    if(aic.target != null && !aic.target.CompareTag("Asteroid") && aic.targetEntity.ffSys.isPlayer
                        && !aic.repairingTarget)
                    {
                        // Any AI whose target is on the player's side counts here, even when it is
                        // not targeting the owner.
                        addObjHostile = true;
                    }


                    //Add damaged allies
                    if(ss.currHP < ss.baseHP)
                    {
                        if (this.ss.ffSys.TargetIsFriendly(ss.ffSys))
                        {
                            addObjFriendly = true;
                        }
                    }
                }


                //--------------------------------------------------------------------------------
                //--ADD OBJECTS

                //>HOSTILE<
                if (addObjHostile && !ss.IsCloaked)
                {
                    // Cloaked ships are never listed as hostile, but they can still be listed as
                    // friendly.
                    AddObject(trans, 2);
                }

                //>FRIENDLY<
                if (addObjFriendly)
                {
                    AddObject(trans, 1);
                }
            }
        }
    }


    void ScanObjects_AI(AggroSystem aggroSys)
    {
        //Add the locked target
        if(aic && aic.target != null && !aic.target.CompareTag("Asteroid") && !aic.repairingTarget)
        {
            // Adding the locked target on every entity scan keeps resetting its expireCount.
            AddObject(aic.target, 2);
        }

        // 8704 is 512 + 8192, which is layers 9 and 13.
        int mask = 8704;
        AIControl otherAic;
        Transform trans;
        Transform scanner = owner;
        SpaceShip ss;
        bool cloakCheck = false;

        bool isMercenary = false;

        //Check if it's a mercenary
        if (aic && aic is AIMercenary)
        {
            isMercenary = true;

            //Scan with the guard target
            if ((aic as AIMercenary).guardTarget != null)
            {
                // The sphere stays centred on the owner; only the target checks use the guard
                // target.
                scanner = (aic as AIMercenary).guardTarget;
            }
        }
        

        //Go through all nearby objects (That have a collider)
        Collider[] detectedObjects = Physics.OverlapSphere(owner.position, scanDistance, mask);

        foreach (Collider col in detectedObjects)
        {
            
            trans = col.transform;
            bool addHostile = false;
            bool addFriendly = false;

            //If it's a collider, obtain the owner
            if (trans.CompareTag("Collider"))
            {
                ss = col.GetComponent<ColliderControl>().ownerEntity as SpaceShip;

                if (ss)
                {
                    trans = ss.transform;
                }
                else
                {
                    continue;
                }
            }
            else
            {
                ss = trans.GetComponent<SpaceShip>();
            }

            //egin Spaceship
            if (ss && trans != owner)
            {
                // cloakCheck blocks only hostile adds.
                cloakCheck = ss.IsCloaked;

                //ONLY FOR 'AI' SPACESHIPS (Not others, like stations)
                otherAic = trans.GetComponent<AIControl>();

                //Get the station
                AIStationControl st = trans.GetComponent<AIStationControl>();

                //Check if the target is the player
                bool isPlayer = trans.CompareTag("Player");

                //Check if it's the same faction as the player
                //This will help for Drifters/Gaians to detect each other
                bool isPlayerAlly = false;

                //If it's an AI
                if (factionIndex > 0 && otherAic)
                {
                    // A shared nonzero faction makes an AI an ally; factionIndex 0 never does.
                    isPlayerAlly = otherAic.Char.factionIndex == factionIndex;
                }


                //My scanner is a mercenary
                if (isMercenary)
                {
                    // Equal ffSys marks the mercenary's own side.
                    if(ss.ffSys == this.ss.ffSys)
                    {
                        if (ss.currHP < ss.baseHP)
                        {
                            AddObject(trans, 1);
                        }
                    }
                    else
                    {
                        //The station is attacking my guard target
                        if (st != null && st.target == scanner)
                        {
                            AddObject(trans, 2);
                        }

                        //The ship is my enemy
                        if (((otherAic && !otherAic.repairingTarget) && (otherAic.target == owner || otherAic.target == scanner))       //AI
                            || (isPlayer && aggroSys.IsHostile(trans) && trans != scanner))   //Player
                        {
                            // aggroSys is read here only for Player targets, and a Player that is
                            // the guard target is never added as hostile.
                            if (!cloakCheck)
                            {
                                AddObject(trans, 2);
                            }
                        }
                    }
                }
                else    //My scanner is the player or an enemy
                {
                    bool isSentry = false;
                    if (otherAic)
                    {
                        isSentry = otherAic.Char.AIType == (byte)AIType.Sentry;
                    }

                    // aggroSys must be non-null here for every detected ship, although
                    // UpdateNearbyObjects defaults it to null.
                    if (aggroSys.IsHostile(trans) || this.ss.ffSys.TargetIsEnemy(ss.ffSys))
                    {
                        if (!cloakCheck)
                        {
                            AddObject(trans, 2);
                        }
                    }

                    //Check if my target is an ally
                    if (isPlayerAlly || this.ss.ffSys.TargetIsFriendly(ss.ffSys))
                    {
                        if (ss.currHP < ss.baseHP)
                        {
                            AddObject(trans, 1);
                        }
                    }

                    if (isPlayer)
                    {
                        // For a Player target, isSentry is replaced by the Protector perk check.
                        isSentry = PChar.HasPerk(PerkID.Protector);

                        //Check if it's friendly with my faction
                        if (this.ss.ffSys.TargetIsFriendly(ss.ffSys) && ss.currHP < ss.baseHP)
                        {
                            AddObject(trans, 1);
                        }

                        //Check if it's hostile
                        if (this.ss.ffSys.TargetIsEnemy(ss.ffSys) || aggroSys.IsHostile(trans))
                        {
                            if (!cloakCheck)
                            {
                                AddObject(trans, 2);
                            }
                        }
                    }


                    //---CHECK IF IT IS A SENTRY TO ACTIVATE IF THE ENEMY IS IN RANGE

                    if (isSentry && factionIndex == 0)
                    {
                        // isStation is tested first, so aic is read only for non-station owners,
                        // which always have one.
                        if (isStation || aic.Char.AIType == (byte)AIType.Guardian)
                        {
                            if (!cloakCheck)
                            {
                                AddObject(trans, 2);
                            }
                        }
                    }
                }
            }
            //end Spaceship
        }
    }
}
