// GameObject tag names
public static class Tags
{
	/// <summary>
	/// These strings are compared against GameObject tags, so spelling and case must match exactly.
	/// </summary>
	public const string player = "Player", npc = "NPC";
}
