//Crew seats and skills. Engineer..Gunner are seats with efficiency (ShipCrew.efficiency, ShipStats.efficiencyBonus),
//Instructor..RelationsOfficer are the Staff seat's skills (> Co_Pilot). None = no skill defined yet.
public enum CrewPosition
{
	None = -1, Engineer = 0, Pilot = 1, Navigator = 2, Supervisor = 3, Gunner = 4, Co_Pilot = 5,
	/// <summary>
	/// Unnumbered members continue from 6, so Instructor is 6, Staff is 11 and Captain is 13.
	/// </summary>
	Instructor, Tactician, Steward, Adviser, RelationsOfficer, Staff, FirstOfficer, Captain
}
