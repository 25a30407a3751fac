[System.Serializable]
public class SkillShipBonus{
	public int bonusID;
	public int level;
	public float modifier; //percentage of what original bonus is worth for this crew member.
	[System.NonSerialized]
	private ShipBonus shipBonusObj;
	public CrewPosition currSeat; //seat it comes from, set by ShipCrew
	public bool receivesProdigy;
	public bool receivesProdigyOn3rdSeat;
	
	public SkillShipBonus(int bonusID, int level){
		this.bonusID= bonusID;
		this.level= level;
		// The result lies between 0.70 and 1.20 in steps of 0.01. Example: NextDouble 0.4372 gives
		// 0.2186, rounded to 0.22, for a modifier of 0.92.
		modifier= 0.7f+ (float) System.Math.Round(CrewDB.Rand.NextDouble()*.5, 2);
	}
	
	/// <summary>
	/// The lookup is cached, but the cache is not serialized, so it is fetched again after a load.
	/// </summary>
	public ShipBonus GetShipBonus(){
		if (shipBonusObj==null) {
			shipBonusObj= ShipBonusDB.Get(bonusID);
		}
		return shipBonusObj;
	}
	
	public string GetString(string color, SpaceShip ss, bool secInCommand, bool thirdInCommand){
		// An unknown bonusID yields an empty line instead of a string.
		if (GetShipBonus()==null) {
			return "";
		}
		int lvl= level;
		float mod= modifier;
		//prodigy: same boost ShipCrew.ApplyShipBonuses gives
		if (ss!=null && ss.crew.isPlayer && PChar.Char.SK[47]==1 && (secInCommand || (thirdInCommand && ss.crew.prodigyAffects3rdSeat))) {
			// This changes only the displayed copy; level and modifier on the object stay as
			// stored.
			lvl++;
			mod= 1.5f;
		}
		return "\n\t"+ shipBonusObj.GetStr(lvl, mod, color, true);
	}
	
}
