/*
 * Runs arena fighters: SearchForEnemies scans 500 units for uncloaked enemy ships. With
 * onlyAttackPlayer set, it accepts only the player or AIMercenary ships. SetNewTarget repeats that
 * filter, so targets assigned from elsewhere are screened too. Both destination overrides are
 * empty.
 */
using UnityEngine;

public class AIGladiator : AIControl{
	
	// Flag used to indicate that the NPC should not attack faction ships
	public bool onlyAttackPlayer;
	
	protected override void Start () {
		reactionTime = 0.5f;
		base.Start ();
		ss.ffSys.FlagHostileToPlayer (false);
	}
	
	protected override void SetNewDestination()
	{
	}
	
	protected override void ForgetDestination()
	{
	}
	
	protected override void SearchForEnemies()
	{
		int layerMask = 512; // Collider
		Collider[] cols = Physics.OverlapSphere(tf.position, 500f, layerMask);
		SpaceShip targetShip;
		Transform colTransform;
		int i = 0;
	    while (i < cols.Length && target == null)
	    {
			colTransform = cols[i].transform;
			if (colTransform.CompareTag ("Collider")) {
				// A hit on a child tagged Collider is resolved to its owning entity before looking
				// for a SpaceShip.
				colTransform = colTransform.GetComponent<ColliderControl>().ownerEntity.transform;
			}
			targetShip = colTransform.GetComponent<SpaceShip>();
			if (targetShip && targetShip != ss && ss.ffSys.TargetIsEnemy (targetShip.ffSys) && !targetShip.IsCloaked) {
				if (!onlyAttackPlayer || colTransform.tag == Tags.player || colTransform.GetComponent<AIMercenary> () != null) {
					SetNewTarget (colTransform, true);
					break;
				}
			}
			i++;
	    }
	}
	
	public override void SetNewTarget (Transform newTarget, bool startedFight)
	{
		if (onlyAttackPlayer && newTarget.tag != Tags.player && newTarget.GetComponent<AIMercenary> () == null) {
			return;
		}
		base.SetNewTarget (newTarget, startedFight);
	}
}
