using UnityEngine;

//Guard ship that defends the position of the station that spawned it
public class AISentinel : AIControl
{
    /// <summary>
    /// Start() copies this into destination. Any target is dropped once the sentinel is more than
    /// returnDistance from this point.
    /// </summary>
    public Vector3 guardPosition;
    public AIStationControl aisc;      //The station that spawned this sentinel

    private const float returnDistance = 400f;
    private const float attackDistance = 200f;

    //---------------------
    protected override void Start()
    {
        base.Start();

        destination = guardPosition;
        count = 0.1f;   //Start moving right away
    }

    //---------------------
    protected override void SetNewDestination() { }

    //---------------------
    protected override void ForgetDestination() { }

    //---------------------
    public override void SetNewTarget(Transform newTarget, bool startedFight)
    {
        base.SetNewTarget(newTarget, startedFight);

        // Passes the new target up to the station, but only if the station has none, so the
        // station's current target is never replaced from here.
        PointTargetToStation();
    }

    //---------------------
    private void PointTargetToStation()
    {
        //Make sure the station knows the target too
        if (aisc && aisc.target == null)
        {
            aisc.SetTarget(target);
        }
    }

    //---------------------
    protected override void SetActions()
    {
        if (changeTargetTime > 0) { changeTargetTime -= 1; }
        ReduceNotAttackingTime();

        bool tooFarFromGuardPosition = false;
        // Past 400 m from the guard post the target is dropped and no search runs this tick. A
        // station target is still adopted further down.
        if (Vector3.Distance(tf.position, guardPosition) > returnDistance)
        {
            ForgetTarget(false);
            tooFarFromGuardPosition = true;
        }

        //If player is more than scanner distance + 100m away, don't even do all these calculations
        if (Player != null && Vector3.Distance(tf.position, Player.transform.position) > Player.GetComponent<SpaceShip>().stats.scannerPower + 100)
        {
            // The target drop above has already happened before this early return, so a far-off
            // player never stops the sentinel from breaking off.
            return;
        }

        //Randomly flip the evade direction
        if (Random.Range(1, 11) <= 1) { nextEvade *= -1; }

        //Find a new target, unless we already have one
        if (target == null)
        {
            if (!tooFarFromGuardPosition)
            {
                SearchForEnemies();
            }

            // The station's target is adopted as a fight the sentinel started, even when its own
            // search found nothing.
            if (aisc && aisc.target != null)
            {
                SetNewTarget(aisc.target, true);
                return;
            }
        }
        else
        {   //Check if target should be forgotten
            float targetDistance = Vector3.Distance(target.position, transform.position);
            // Measured from the sentinel, not the guard post. Either limit breaking makes it give
            // up the chase.
            if (tooFarFromGuardPosition || targetDistance > returnDistance)
            {
                ForgetTarget(false);
                return;
            }

            PointTargetToStation();
            VerifyTargetStatus();

            //Uncloak once the target is within the desired distance
            if (target != null && Char.currTactic != AICharacter.FLEE && targetDistance <= desiredDistance)
            {
                ss.RemoveCloak();
            }

            // Runs on every tick that a target is held, so ships below class 3 keep being switched
            // to FLEE_IF_CRITICAL.
            if (ss.shipClass < 3)
            {
                Char.ChangeTactic(AICharacter.FLEE_IF_CRITICAL);
            }
        }
    }

    //---------------------
    protected override void SearchForEnemies()
    {
        //Find enemies within scanner range
        int Layer = 512;
        // Uses the same ship layer mask as the station's broadcast. The radius is this ship's
        // scanner power.
        Collider[] cols = Physics.OverlapSphere(tf.position, ss.stats.scannerPower, Layer);
        Transform ownerTrans = null;
        SpaceShip ownerSS;
        AIControl ownerAI;
        // Results come in OverlapSphere order, not by distance, so the first hostile found wins.
        for (int c = 0; c < cols.Length && target == null; c++)
        {
            ownerTrans = cols[c].transform;
            if (ownerTrans.tag == "Collider")
            {
                //Get the root object
                ownerTrans = ownerTrans.parent;
                // Climbs from a collider child to the nearest parent with an Entity, or to the
                // root if none has one.
                while (!ownerTrans.GetComponent<Entity>() && ownerTrans.parent != null)
                {
                    ownerTrans = ownerTrans.parent;
                }
            }

            // Skips this sentinel's own hull.
            if (ownerTrans != transform)
            {
                bool isCloaked = false;

                ownerSS = ownerTrans.GetComponent<SpaceShip>();
                // Cloak is only read when the ship has a status. Otherwise the ship is treated as
                // visible.
                if (ownerSS != null && ownerSS.status != null)
                {
                    isCloaked = ownerSS.IsCloaked;
                }

                //NPC target:
                if (ownerTrans.tag == "NPC" && !isCloaked)
                {
                    ownerAI = ownerTrans.GetComponent<AIControl>();
                    if (ownerAI != null)
                    {
                        // -1000 or below counts as hostile.
                        if (FactionDB.GetRel(Char.factionIndex, ownerAI.Char.factionIndex) <= -1000 ||
                            (ownerAI.Char.AIType == 1 && Char.factionIndex <= 2)) //Factions 1 and 2 also attack ships of AI type 1
                        {
                            SetNewTarget(ownerTrans, true);
                            return;
                        }
                    }
                }

                //Player target:
                if (ownerTrans.tag == "Player" && !isCloaked)
                {
                    if (PChar.GetRep(Char.factionIndex) <= -1000 || (Char.factionIndex <= 2 && PChar.HasPerk(305)))  //Hostile reputation, or factions 1 and 2 when the player has perk 305
                    {
                        SetNewTarget(ownerTrans, true);
                        PChar.ShowTutorial(1, true); //TUTORIAL: Sentinel
                        return;
                    }
                }
            }
        }
    }
}
