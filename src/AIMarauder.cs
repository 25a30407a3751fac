/*
 * Runs a marauder that guards guardPosition or roams the sector, attacks suitable nearby ships and
 * shares targets through hc.currTarget. Beyond returnDistance from its post it drops its target
 * and heads back until it is within 100 units. While heading back it skips searches and refuses
 * most new targets. Die reports the character to hc and, for AIType 4, marks the sector boss as
 * dead.
 */
using UnityEngine;

public class AIMarauder : AIControl{
	
	public Vector3 guardPosition;
	public float returnDistance = 350;
	public float attackDistance = 250;
	public HideoutControl hc;
	
	private bool headingBack = false;
	
	protected override void Start (){
		// Set before base.Start so the guard post is the first destination.
		destination = guardPosition;
		base.Start();
	}
	
	protected override void SetNewDestination(){
		// While turns remain, each call only counts one down, so the ship stays at its current
		// destination.
		if (stayAtDestinationTurns > 0) {
			stayAtDestinationTurns--;
			return;
		}

		TSector sec = GameData.data.GetCurrentSector();
		// rnd runs from 1 to 100: 1 to 40 picks the asteroid field, 41 to 70 the debris field, and
		// 71 and above leaves the sector. For example, 55 picks debris, but a zero result from
		// that lookup still falls through to leaving.
		int rnd = Random.Range(1, 101);
		if (rnd <= 40) {
			destination = sec.GetDestination_AsteroidField();
			stayAtDestinationTurns = Random.Range(2, 3);
		}
		if (rnd >= 41 && rnd <= 70) {
			destination = sec.GetDestination_DebrisField();
			stayAtDestinationTurns = Random.Range(2, 3);
		}
		if (rnd > 70 || destination == Vector3.zero) {
			destination = sec.GetDestination_LeavingSector(tf.position);
			stayAtDestinationTurns = 0;
		}
	}
	
	protected override void ForgetDestination(){
		// A zero guardPosition means no post, so a roaming destination is chosen instead.
		if (guardPosition == Vector3.zero){
			SetNewDestination();
		} else {
			destination = guardPosition;
		}
	}
	
	protected override void SetActions(){
		if (changeTargetTime > 0) {
			changeTargetTime--;
		}
		
		ReduceNotAttackingTime ();
		
		if (guardPosition != Vector3.zero) {
			float disToPost = Vector3.Distance(tf.position, guardPosition);
			
			if (disToPost > returnDistance) {
				ForgetTarget(false);
				headingBack = true;
			}else if (disToPost < 100) {
				headingBack = false;
			}
		}
		
		// Forget distant things if far from player
		if (Player != null && Vector3.Distance (tf.position, Player.transform.position) 
		    > Player.GetComponent<SpaceShip>().stats.scannerPower + 100)
		    return;
		
		if (Random.Range(1, 11) <= 1) {
			nextEvade = nextEvade * -1;
		}
		if (target == null) {
			if (!headingBack) {
				SearchForEnemies ();
			}
			
			if (hc && hc.currTarget != null)
				SetNewTarget (hc.currTarget, true);
		} else {
			// Heading back, or a target more than 500 units away, drops the target and ends the
			// tick.
			if (headingBack || (Vector3.Distance (target.position, tf.position) > 500))
			{
				ForgetTarget(false);
				return;
			}

			VerifyTargetStatus();
			
			if (ss.shipClass < 3)
			{
				Char.ChangeTactic(AICharacter.FLEE_IF_CRITICAL);
			}
			
			if (target != null) {
				float disToTarget = Vector3.Distance (target.position, transform.position);
				if (Char.currTactic != AICharacter.FLEE && disToTarget <= desiredDistance) {
					ss.RemoveCloak();
				}
			}
		}
		
		// Only fills hc.currTarget when it is empty, so the first marauder to find a target sets
		// it for the others.
		if (target != null && hc != null && hc.currTarget == null)
			hc.currTarget = target;
	}
	
	protected override void SearchForEnemies(){
		int layerMask = 8704; // Ships and Big Objects
		Collider[] cols = Physics.OverlapSphere(tf.position, attackDistance, layerMask);

		AIControl colAi;
		SpaceShip colSS;
		Transform colTransform;
		bool inSafeZone;
		int i = 0;
		while (i < cols.Length && target == null) {
			colTransform = cols [i].transform;
			if (colTransform.CompareTag("Collider")) {
				colTransform = colTransform.GetComponent<ColliderControl>().ownerEntity.transform;
			}
			colSS = colTransform.GetComponent<SpaceShip>();
			if (colSS && colSS != ss && ss.ffSys.TargetIsEnemy (colSS.ffSys) && !colSS.IsCloaked) {
				inSafeZone = gameManager.TargetInSafeZone (colTransform, Char.factionIndex);
				if (colTransform.CompareTag(Tags.npc) && !inSafeZone) {
					colAi = colTransform.GetComponent<AIControl> ();
					// Enemy NPCs are engaged only if they are neither marauders nor faction index
					// 3, unless this character's AIType is 4.
					if ((colTransform.GetComponent<AIMarauder> () == null && colAi.Char.factionIndex != 3) ||
						Char.AIType == 4) {
						if (ShouldEngageEnemy (colAi.Char.level, colSS.shipClass, false)) {
							SetNewTarget (colTransform, true);
							break;
						}
					}
				}
				if (colTransform.CompareTag(Tags.player) && !inSafeZone) {
					// A player with perk 305 is skipped by AI types below 4.
					if (!PChar.HasPerk(305) || Char.AIType >= 4) {
						if (ShouldEngageEnemy (PChar.Char.level, colSS.shipClass, true)) {
							SetNewTarget (colTransform, true);
							// Extends spawn enemies time if player new
							if (PChar.Char.level < 20)
								gameManager.ExtendSpawnEnemyTime();
							// Shows marauder tutorial if enabled
							PChar.ShowTutorial(1, true);
							break;
						}
					}
				}
			}
			i++;
		}
	}
	
	public override void SetNewTarget (Transform newTarget, bool startedFight)
	{
		if (headingBack) {
			// While heading back, a new target is refused when the ship is over 120 units from its
			// post and above half its base HP; otherwise heading back ends and the target is
			// taken.
			if ((Vector3.Distance(tf.position, guardPosition) > 120) && (ss.currHP > ss.stats.baseHP/2f))
			{
				return;
			}else{
				headingBack = false;
			}
		}
		AIMarauder newAI = newTarget.GetComponent<AIMarauder> ();
		// Marauders sharing the same hc are never targeted.
		if (newAI != null && hc != null && newAI.hc == hc) {
			return;
		}

		// Ignore guards
		AIMercenary newMerc = newTarget.GetComponent<AIMercenary> ();
		if (newMerc && newMerc.guardTarget == transform)
		{
			return;
		}

		base.SetNewTarget(newTarget, startedFight);
	}
	
	public override void Die (float playerDmgPerc)
	{
		base.Die (playerDmgPerc);
		if (hc)
			hc.KillAiChar (Char);
		if (Char.AIType == 4) {
			// Marks the sector boss as defeated
			GameData.data.GetCurrentSector ().boss.alive = false;
		}
	}
	
}
