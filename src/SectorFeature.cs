// Faction relation values (FactionDB.GetRel, PChar.GetRep) that sector updates test against
public enum SectorFeature
{
	/// <summary>
	/// These are thresholds compared against relation values, not flags. Do not combine them.
	/// </summary>
	Low = -1000,    // hostile or worse: factions attack such sectors
	Ally = 9000     // allied: the player sees these sectors
}
