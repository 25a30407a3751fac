// Role ids of FleetMemberBehavior.role (role dropdown: Lang 23, 114 + role; 2 = miner).
public static class BehaviorDB
{
	/// <summary>
	/// Role ids also index the dropdown text (114 + role), so renumbering changes labels.
	/// </summary>
	public const int roleAttacker = 0, roleSupport = 1, roleSentry = 3;
}
