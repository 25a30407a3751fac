// StationContact.type
public enum StationContactType
{
	/// <summary>
	/// Explicit codes 0 to 4 fix each contact kind's stored number.
	/// </summary>
	Station = 0,
	JumpGate = 1,
	AsteroidField = 2,
	DebrisField = 3,
	Hideout = 4
}
