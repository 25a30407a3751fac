/*
 * Drives a ship in a demo scene, with demoMode picking one of two behaviors. In mode 1 the ship
 * wanders between random points in a small area and fights any ship of another faction. In mode 2
 * it is launched forward and keeps its pace matched to a follow target. Start does the
 * mode-specific setup once. SetActions, TravelToDestination, SetNewDestination and
 * SearchForEnemies then reshape the inherited AI loop for each mode.
 */
using UnityEngine;

public class AIDemoControl : AIControl{
	
	public sbyte demoMode;
	
	protected override void Start () {
		base.Start();
		if (demoMode == 1) {
			// Mode 1 gives ss a fresh FriendlyFireSystem whose own faction is this character's,
			// with its own entry in factionRelations set to 1.
			ss.ffSys = new FriendlyFireSystem(null, null, null);
			ss.ffSys.ownFaction = Char.factionIndex;
			ss.ffSys.factionRelations[Char.factionIndex] = 1;
		}
		if (demoMode == 2) {
			ss.InstantiateTrails();
			ss.speedBoosting = true;
			Rigidbody rgb = GetComponent<Rigidbody>();
			rgb.drag = 0;
			// With drag set to zero, this single impulse along the facing direction keeps the body
			// moving without any further thrust.
			rgb.AddForce (transform.forward * ss.stats.maxSpeed, ForceMode.Impulse);
		}
	}

	protected override void SetActions(){
		changeTargetTime--;
		if (target == null) {
			if (destination == Vector3.zero)
				SetNewDestination ();
			// The integer Range(1, 11) returns 1 to 10, so roughly one tick in ten flips the evade
			// direction.
			if (Random.Range(1, 11) <= 1) {
				nextEvade = nextEvade * -1;
			}
		}
		
		if (target == null) {
			SearchForEnemies ();
		} else {
			// Don't kill yourself in safe zone, so forget target if entered safe zone
			if (gameManager.TargetInSafeZone(target, Char.factionIndex)) {
				ForgetTarget(false);
				return;
			}

			// Ships of class 0 to 2 switch to fleeing when critical while they hold a target.
			if (ss.shipClass < 3)
			{
				Char.ChangeTactic(AICharacter.FLEE_IF_CRITICAL);
			}
		}
	}

	protected override void TravelToDestination (float speed)
	{
		float disToDest = Vector3.Distance (tf.position, destination);
		// A pending waypoint takes priority; once within 20 units it is cleared, and the heading
		// turns toward the destination.
		if (wayPoint != Vector3.zero) {
			// Reached waypoint
			if (Vector3.Distance (tf.position, wayPoint) < 20)
			{
				wayPoint = Vector3.zero;
				targetRotation = Quaternion.LookRotation (destination - tf.position);
			}
			else
				targetRotation = Quaternion.LookRotation (wayPoint - tf.position);
			transform.rotation = Quaternion.RotateTowards(tf.rotation, targetRotation, Time.deltaTime * ss.stats.turnSpeed * 5);
		} else if (disToDest > 15){
			targetRotation = Quaternion.LookRotation (destination - tf.position);
			transform.rotation = Quaternion.RotateTowards(tf.rotation, targetRotation, Time.deltaTime * ss.stats.turnSpeed * 5);
		}

		// Reached destination
		if (disToDest < 20) {
			wayPoint = Vector3.zero;
			ss.Break(1);
			SetNewDestination();
			return;
		}
		ss.Break(0);
		// Accelerates only once it faces within 3 degrees of targetRotation, so the ship turns
		// before it boosts.
		if (Quaternion.Angle (tf.rotation, targetRotation) < 3) {
			ss.speedBoosting = true;
			ss.Accelerate(speed);
		}
	}

	protected override float VerifyObstacle (bool allowIgnoreShipObstacle, Vector3 objectivePosition)
	{
		// Only mode 1 checks for obstacles; every other mode reports 0.
		return (demoMode == 1) ? base.VerifyObstacle (allowIgnoreShipObstacle, objectivePosition) : 0;
	}

	protected override void SetNewDestination()
	{
		if (demoMode == 1)
		{
			// The integer Range gives x from -40 to 39 and z from -30 to 29, at height 0.
			destination = new Vector3 (Random.Range (-40, 40), 0, Random.Range (-30, 30));
		}
		else if (demoMode == 2)
		{
			// Each new mode 2 destination lies 50 units further along both x and z, so the ship
			// keeps heading diagonally.
			destination = tf.position + new Vector3 (50, 0, 50);

			// Update speed
			Transform followTarget = GameObject.Find ("DemoControl").GetComponent<DemoControl>().followTarget;
			if (followTarget != null)
			{
				// Compares distances from the world origin. For example, the ship at 120 and the
				// follow target at 100 gives 20 > 15, so maxSpeed shrinks by 5%. Each new
				// destination applies at most one 5% step.
				float distToPrev = tf.position.magnitude - followTarget.position.magnitude;
				if (distToPrev > 15) {
					ss.stats.maxSpeed *= 0.95f;
				}
				if (distToPrev < -15) {
					ss.stats.maxSpeed *= 1.05f;
				}
			}
		}
	}
	
	protected override void SearchForEnemies()
	{
		int layerMask = 8704; // Ships and Big Objects
		// The first collider on another object that has an AIControl of a different faction
		// becomes the target, and the loop stops there.
		Collider[] cols = Physics.OverlapSphere(tf.position, ss.stats.scannerPower, layerMask);
	    Faction ownerFct = FactionDB.GetFaction (Char.factionIndex);
		Faction colFct = new Faction();
		AIControl colAic;
		int i = 0;
	    while (i < cols.Length && target == null)
	    {
	        if (cols[i].transform != transform)
	        {
				colAic = cols[i].GetComponent<AIControl>();
				if (colAic != null)
				{
					colFct = FactionDB.GetFaction (colAic.Char.factionIndex);
					if (ownerFct.faction != colFct.faction) {
						SetNewTarget (cols [i].transform, true);
						break;
					}
				}
	        }
	        i++;
	    }
	}
}
