//Skill indexes (SkillDB ids, PlayerCharacter.SK[] positions).
public static class SK
{
	/// <summary>
	/// These are raw indexes. ShipDB reads SK[31] and SK[43] directly, which are Engineer10 and
	/// Saboteur5.
	/// </summary>
	public const int Pilot1 = 0, Specialist2 = 5, CriticalHit = 6, Specialist4 = 7, Engineer2 = 23, Engineer7 = 26, Engineer8 = 29, Engineer9 = 30,
		Engineer10 = 31, CriticalDamage = 36, Saboteur5 = 43;
}
