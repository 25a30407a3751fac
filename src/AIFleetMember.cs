/*
 * Runs one ship of an attacking fleet tied to an AttackOnSector record. It holds a formation slot
 * around the fleet's current position, attacks or repairs according to its behavior role, and
 * reports its defeat back to that record. Start sets the reaction time, sets the broadcast range
 * by ship class and applies the leader's fleetCommander damage bonus. Each SetActions tick saves
 * the position into Char, then either travels and searches, or checks and keeps its target.
 */
using UnityEngine;

public class AIFleetMember : AIControl{
	
	public AICharacter leaderChar;
	public AttackOnSector attData;
	public Vector3 formationPosition;
	
	private TempDmgBonus tempDmgBonus;
	
	protected override void Start (){
		reactionTime = 1;
		base.Start ();

		// Classes 5 and above broadcast to 1000 and classes 3 to 4 to 500; smaller classes keep
		// the inherited value.
		if (ss.shipClass >= 5)
			broadcastRange = 1000;
		if (ss.shipClass >= 3 && ss.shipClass <= 4)
			broadcastRange = 500;

		UpdateFleetCommanderBonuses ();
	}
	
	protected override void SetNewDestination()
	{
		// formationPosition is turned about the vertical axis by the fleet's target angle and
		// added to the fleet position, so the formation keeps its shape as the heading changes.
		destination = attData.currPos.AsVector3 + Quaternion.AngleAxis (attData.GetTargetAngle (), Vector3.up) * formationPosition;
	}

	public override void SetNewTarget (Transform newTarget, bool startedFight)
	{
		// Ignore if target is self or from same fleet
		if (newTarget == null || newTarget == tf || newTarget == target)
			return;

		AIFleetMember newFM = newTarget.GetComponent<AIFleetMember> ();
		// Ships that share the same attData belong to this fleet and are never targeted.
		if (newFM != null && newFM.attData == attData)
			return;

		base.SetNewTarget (newTarget, startedFight);
	}
	
	private void AdjustTravelSpeed()
	{
		float disToDest = Vector3.Distance(destination, transform.position);
		// Worked example: a class 2 ship 500 units away with maxSpeed 20 gives (11 + 10) / 20 =
		// 1.05. The clamp then keeps the result between 0.2 and 3.0.
		Char.travelSpeed = ((float)(9 + ss.shipClass) + (disToDest / 50))/ss.stats.maxSpeed;
		Char.travelSpeed = Mathf.Clamp (Char.travelSpeed, 0.2f, 3.0f);
	}

	private void SaveData()
	{
		Char.posX = transform.position.x;
		Char.posZ = transform.position.z;
	}
	
	protected override void SetActions(){
		int behaviorRole = Char.behavior.role;

		if (changeTargetTime > 0) {
			changeTargetTime--;
		}
		ReduceNotAttackingTime ();

		SaveData ();

		// Fix rare situation where ffSys was not updated 
		if (ss.ffSys == null || ss.ffSys.ss == null || ss.ffSys.aic == null) 
			ss.RefreshFriendlyFireSystem();

		// While repairing, each tick has a one-in-four chance to drop the target so the ship
		// searches again.
		if (repairingTarget && Random.Range(0, 4) == 0) {
			target = null;
			targetEntity = null;
			repairingTarget = false;
		}

		if (target == null) 
		{
			if (destination == Vector3.zero)
				SetNewDestination ();
			AdjustTravelSpeed ();
			if (Random.Range(1, 11) <= 1) {
				nextEvade = nextEvade * -1;
			}

			if (behaviorRole == BehaviorDB.roleAttacker && canDealDmg) {
				SearchForEnemies ();
			} else if (behaviorRole == BehaviorDB.roleSupport && canRepair){
				SearchForRepairTargets();
				// Leave the sector when nothing is left to repair and no fleet ship is active
				if (target == null && attData.fleet.GetActiveShips(0) == 0) {
					Bail ();
				}
			}
		} else {
			VerifyTargetStatus();

			// Forget target if too far
			if (target != null) {
				float disToTarget = Vector3.Distance (target.position, transform.position);
				// Drops the target when it is over 400 units from the ship, or when the ship has
				// strayed over 400 units from its formation destination.
				if (disToTarget > 400 || Vector3.Distance(destination, transform.position) > 400){
					ForgetTarget(false);
				}
				// The cloak is removed only while engaging within desiredDistance and not fleeing.
				if (target != null && Char.currTactic != AICharacter.FLEE && disToTarget <= desiredDistance) {
					ss.RemoveCloak();
				}

			}

			if (ss.shipClass < 3)
			{
				Char.ChangeTactic(AICharacter.FLEE_IF_CRITICAL);
			}
		}
	}

	private void Bail()
	{
		// Leaving counts as a defeat with playerDmgPerc 1 before the warp out.
		RegisterDefeat (1);
		WarpDisappear ();
	}
	
	private void UpdateFleetCommanderBonuses()
	{
		if (leaderChar == null) {
			RemoveFleetCommanderBonuses ();
			return;
		}
		SetFleetCommanderBonuses (leaderChar.fleetCommander);
	}

	private void RemoveFleetCommanderBonuses()
	{
		if (tempDmgBonus != null) {
			ss.tempDmgBonus.Remove (tempDmgBonus);
			tempDmgBonus = null;
		}
	}

	public void SetFleetCommanderBonuses (int fleetCommander)
	{
		if (fleetCommander <= 0) {
			RemoveFleetCommanderBonuses ();
		} else if (tempDmgBonus == null) {
			// Each fleetCommander point adds 0.005, so 10 gives 0.05. One TempDmgBonus object is
			// reused and updated, and it is removed when the value is 0 or less.
			tempDmgBonus = new TempDmgBonus(0, fleetCommander * 0.005f);
			ss.tempDmgBonus.Add (tempDmgBonus);
		} else {
			tempDmgBonus.bonus = fleetCommander * 0.005f;
		}
	}

	public override void Die (float playerDmgPerc)
	{
		base.Die (playerDmgPerc);
		RegisterDefeat (playerDmgPerc);
	}

	private void RegisterDefeat (float playerDmgPerc)
	{
		if (attData != null) {
			// Without attData nothing is recorded and Char.alive stays unchanged.
			attData.RegisterKill (Char, transform.localScale.x, playerDmgPerc);
			Char.alive = false;
			gameManager.VerifyAttackFleet(attData);
		}
	}
}
