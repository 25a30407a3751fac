//Indexes of ShipCrew.efficiency by what they affect (same numbers as the CrewPosition seats).
public enum CrewStatus
{
	/// <summary>
	/// Values 1 and 4 (Pilot and Gunner seats) have no name here.
	/// </summary>
	Engineering = 0, Detection = 2, Deflection = 3
}
