using UnityEngine;

// Orders of a fleet member (AICharacter.behavior), set by AICharacter.SetBehaviour and FleetBehaviorControl.
// A struct: copying it (PlayerFleetMember, Inventory) keeps the captain's own settings.
[System.Serializable]
public struct FleetMemberBehavior
{
	public bool initiated;
	/// <summary>
	/// ChangeRole cycles these ids 0→1→2→0, and FleetMemberSlot.UpdateButtons shows the btnRole
	/// child whose index equals the role, so each role id needs a matching child.
	/// </summary>
	public int role;                        // BehaviorDB role ids: 0 attacker, 1 support (repair), 2 miner
	public int favTactic;                   // 0: none, else the AICharacter.currTactic to keep
	public int avoidShipCollision;          // 0: no, 1: yes
	public int emergencyWarpHPThreshold;    // HP tenths (2 = 20%), 0: never
	public int hangarDockHPThreshold;       // HP tenths (6 = 60%), 0: never
	public bool autoLaunchAfterRepair;
	public bool dockWhenPlayerDocks;
	public bool collectLoot;
	public KeyCode launchAndTargetKey;
	public KeyCode dockKey;
}
