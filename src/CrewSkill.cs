using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CrewSkill{
	public CrewPosition ID;
	
	[Tooltip("0 (apprentice) - 3000 ('plain') - 6000 (advanced) - 9000 (expert) - 12000 (master) - 15000+ (Legendary)")]
	public int value; //-1 = UNKNOWN
	public List<SkillShipBonus> skillBonus;
	private int nextShipBonusCount= 0;
	public int nextSkillShipBonus= -1;
	private float modifier; //0-1

	public const int crewXpPerRank=3000;
	
	
	/// <summary>
	/// position &lt;= -1 lets the owner pick the skill. A fresh skill starts at 0-999 with no
	/// bonus; otherwise the value comes from the rank range scaled by level.
	/// </summary>
	public CrewSkill(int position, int minRank, int level, int rarity, CrewMember owner, bool freshSkill,  System.Random rand){
		if (rand==null) {
		  rand = CrewDB.Rand;
		}
		
		if (position<=-1) {
			ID= owner.DefineNextSkill(rand);
		}else{
			ID= (CrewPosition) position;
		}
		skillBonus= new List<SkillShipBonus>();	
		modifier = (float) rand.NextDouble();


		int startingShipBonusCount=0;

		if (freshSkill) {
			value= rand.Next(1000);//new value (thrird rarity scale)
			nextShipBonusCount= rand.Next(800);
		}else{
			/* rarity 0 -> must always not go over first rarity   (0)*3000 to (1)*3000
			 * rarity 1 -> must     or go over first rarity but not over second rarity  (1)*3000 to (2)*3000
			 * rarity 2 -> must     or go over second rarity  but not over third rarity   (2)*3000 to (3)*3000
			 */
			int levelBonus=0;
			if (rand.Next(1, 11) <= 4) { //40% chance of extra level increments based on captain's level
				levelBonus+= level*100;
			}
			int minVal= minRank*crewXpPerRank + levelBonus;
			if (rand.Next(1, 11) <= 3) { //30% chance of extra rank increment
				minVal+= crewXpPerRank;
			}
			// Cap scales with level, e.g. maxSkillLevel 5, level 30: 5*3000*(50/50) = 15000; at
			// level 0 it is 6000.
			int maxVal= (int) (owner.maxSkillLevel*crewXpPerRank* (( level+20f)/50f));
			// Next(min, max) excludes max and throws if min > max, so this makes the value equal
			// minVal.
			if (minVal >maxVal) {
				maxVal= minVal+1;
			}
			value= rand.Next(minVal, maxVal);
			// The clamp can cancel the minimum raised by the rank and level rolls above.
			value= Mathf.Clamp(value, 0, owner.maxSkillLevel*crewXpPerRank );
			
			int currRank= value/crewXpPerRank;
			// currRank equals the unclamped rank here, so currRank/3 never exceeds the cap; the +1
			// makes the cap reachable.
			startingShipBonusCount= rand.Next(currRank/3, MaxQuantityShipBonuses(owner) +1);
			if (startingShipBonusCount<1) {//starts with single bonus
				startingShipBonusCount=1;
			}
			nextShipBonusCount= rand.Next(500);
		}

		
		// Stops adding at the cap, because AddSkillShipBonus returns early once the bonus levels
		// reach MaxQuantityShipBonuses.
		for(int i=0; i<startingShipBonusCount; i++){
			AddSkillShipBonus(owner, freshSkill, null, rand);
		}
	 //lets define what is our next skill. (Do we need a public access to this info?)
	 DefineNextSkillShipBonus(owner, null, rand);
	}
	
	public bool Improve(CrewMember member, ShipCrew crew){
		bool result= false;
		if (Rank(false) < member.maxSkillLevel) { 
			int oldValue= Rank(false);
			// (300 to 700)+.. decrements while rank increases. increment rarity to extend character's skill rank max
			float valueIncrease=(300+ CrewDB.Rand.Next(400)) / (Rank(false) +1);
			value+= (int) valueIncrease;
			if (Rank(false) > oldValue) {
					
				string plus="";
				// Rank 6 shows as rank 5 text with a "+", because the clamped rank stops at 5.
				if (Rank(false)==6) {
					plus="+";
				}
				string rarityColor= ItemDB.GetRarityColor(Rank(true)); //rarity color
				// Skill names sit at every second text index from 10, by enum value.
				string skillName= Lang.Get(23, 10+ ((int) ID)*2);
				SideInfo.AddMsg(Lang.Get(23, 70, member.GetNameModified(14, false), "<b>"+ Lang.Get(23, Rank(true), rarityColor, plus+ "</color>", skillName)+ "</b>") );
				
				result= true;
				// -1 means the bonus cap was reached; a rank-up raises the cap, so a new target is
				// chosen.
				if (nextSkillShipBonus==-1) {
					DefineNextSkillShipBonus(member, crew, CrewDB.Rand);
				}
			}
		}
		
		// From zero, 1000 is reached after 6 to 10 calls.
		if (GetQuantityShipBonuses() < MaxQuantityShipBonuses(member)){ 
				nextShipBonusCount+= 100 +CrewDB.Rand.Next(100); //100-200
				if (nextShipBonusCount>=1000) {
					AddSkillShipBonus(member, true, crew, CrewDB.Rand);
					
					nextShipBonusCount=0;
					result=true;
				}
		}		
		return result;
	}
	
	private int MaxQuantityShipBonuses(CrewMember crewMember){
		int result=  Rank(false); //cant be clamped, otherwise specialized seats always have 1 or 2 slots
		if (crewMember.learningMode==1 || crewMember.learningMode==2) {
			result++;
		}
		if (result<1) {
			result=1;
		}
		return result;
	}
	
	/// <summary>
	/// Counts bonus levels, not entries, so repeating a bonus uses up the cap as well.
	/// </summary>
	private int GetQuantityShipBonuses(){
		int result=0;
		if (skillBonus!=null) {
			for(int i=0; i<skillBonus.Count; i++){
				result+= skillBonus[i].level;
			}
		}
		return result;
	}



	public void DefineNextSkillShipBonus(CrewMember owner, ShipCrew crew, System.Random rand){
		if (rand==null) {
			rand = CrewDB.Rand;
		}
		int bonusID= -1;
		int ownedBonusCount= skillBonus.Count;
		if (ownedBonusCount>0) {
			// Next(0, 11) gives 0-10, so the repeat chance is (6+owned)/11: always once 5 bonuses
			// are owned.
			if ( owner.learningMode==1 ||
				 ( (owner.learningMode==0 || owner.learningMode==3) && rand.Next(0, 11) <= 5 + ownedBonusCount ) ){ //specialized (or bal/ded, with a chance) gets bonus that pumps a current skill
				int result= rand.Next(0, ownedBonusCount);
				bonusID=skillBonus[result].bonusID;
			}
		}
		if (bonusID<0) { //no bonus wants to pump up (equals grow)
			bonusID = ShipBonusDB.GetRandomBonus(ID, Rank(true), owner, crew, rand);
		}
		
		// The reroll runs at most 20 times and can still end on an owned bonus.
		if ( owner.learningMode==2 ||
			 ( (owner.learningMode==0 || owner.learningMode==3) && rand.Next(0, 11) <= 5 ) )
		 { //diversified (or balanced/dedicated, with a chance) rerolls bonuses it already owns
			// An ID of -1 matches the first entry, so it counts as owned whenever the list is not
			// empty.
			for(int u=0; GetExistingSkillShipBonus(bonusID) !=null && u<20; u++){
				 bonusID = ShipBonusDB.GetRandomBonus(ID, Rank(true), owner, crew, rand);
			}
		}
		
		nextSkillShipBonus= bonusID;
		
	}
	
	/// <summary>
	/// Returns without change at the cap or when ShipBonusDB has no entry for the chosen ID.
	/// </summary>
	public void AddSkillShipBonus(CrewMember owner, bool logMsg, ShipCrew crew, System.Random rand){
	 if (GetQuantityShipBonuses() >= MaxQuantityShipBonuses(owner)) {
		 return;
	 }
	 if (nextSkillShipBonus<0) {
		 DefineNextSkillShipBonus(owner, crew, rand);
	 }
	 int bonusID= nextSkillShipBonus;
     
     ShipBonus shipBonus= ShipBonusDB.Get(bonusID);
     if (shipBonus==null) {
         return;
     }
    
     SkillShipBonus existingBonus= GetExistingSkillShipBonus(bonusID);
	 bool addedBonus=false;
     if (existingBonus!=null) { //will add points to existing bonus
         existingBonus.level+=1;
     }else{ //add new bonus to list
		 existingBonus= new SkillShipBonus(bonusID, 1); 
		 skillBonus.Add(existingBonus);
		 addedBonus= true;
     }
	 
	if(logMsg){
      string strBonus= shipBonus.GetStr(existingBonus.level, existingBonus.modifier,  ColorSys.infoText3);
	  strBonus+=" "+"("+ Lang.Get(23, 71, existingBonus.level) +")"; //level number
     
      SideInfo.AddMsg(Lang.Get(23, 70, owner.GetNameModified(14, false), strBonus) );
      SoundSys.PlaySound(SoundSys.Sound.NewSkill, true);
	}
     
     
     if (GetQuantityShipBonuses() < MaxQuantityShipBonuses(owner)) {
         DefineNextSkillShipBonus(owner, crew, rand);
     }else{
		// -1 means "at cap"; Improve picks a new target after the next rank-up.
		nextSkillShipBonus= -1;
	 }
	 if (addedBonus) {
		// Sorting runs only when the list grew; raising a level keeps the order.
		SortBonuses();
	 }
	 
	}

	public void SortBonuses(){ //fleet bonus above others.
		SkillShipBonus temp=null;
		// The swaps move every non-fleet bonus ahead of the fleet ones; the order among fleet
		// bonuses may change.
		for(int i=0; i<skillBonus.Count-1; i++){
			for(int u=i+1; u<skillBonus.Count; u++){
                if (skillBonus[i].GetShipBonus() is SB_FleetShipBonuses && !(skillBonus[u].GetShipBonus() is SB_FleetShipBonuses)) {
                    temp=skillBonus[i];
					skillBonus[i]= skillBonus[u];
					skillBonus[u]= temp;
				}
			}
		}
	}
	
	public SkillShipBonus GetExistingSkillShipBonus(int bonusID){
		for(int i=0; i<skillBonus.Count; i++){
			// -1 returns the first entry, if any.
			if (bonusID==-1 || skillBonus[i].bonusID==bonusID) {
				return skillBonus[i];
			}
		}
		return null;
	}
	
	public int Rank(bool clamped){
		if (clamped) {
			// E.g. 16500 gives 5, and 18000 is unclamped 6 but clamped 5.
			return Mathf.Clamp(value/crewXpPerRank, 0, 5); //maximum rarity rank is 5
		}else{
			return value/crewXpPerRank; //could be lower than minimum too
		}
	}
	
	public string GetString(CrewPosition currSeat, SpaceShip ss, CrewMember crewMember, bool showLearning){
		string rarityColor= ItemDB.GetRarityColor( Rank(true) );		
		string color= ColorSys.silver;
		//not in right seat, gray color
		if (!CurrentPositionMatchesSkill(currSeat, 0)) {
			rarityColor= color= ColorSys.darkGray;
		}
		
		string skillText= color+ Lang.Get(23, 10+ ((int) ID)*2) + "</color>";
		
		//pilot's efficiency seat -> specific mod
		string efficiencyString= GetEfficiencyString(ss, crewMember);
		
		string plus="";
		if (Rank(false)==6) {
			plus="+";
		}
		
		string result= "<b>"+ Lang.Get(23, Rank(true), rarityColor, plus+ "</color>", skillText) +"</b> "+ color+ efficiencyString + "</color>";
		
		color= ColorSys.infoText3;
		//not in right seat, gray color
		if (!CurrentPositionMatchesSkill(currSeat, 1)) {
			color= ColorSys.darkGray;
		}

		bool isSeatedSecInCommand=false;
		bool isSeatedThirdInCommand=false;
		if(ss!=null){
			isSeatedSecInCommand= ss.crew.isSeatSecondInCommand(currSeat, crewMember.id);
			isSeatedThirdInCommand= ss.crew.isSeatThirdInCommand(currSeat, crewMember.id);
		}
		ShipBonus.hideFleetShipGainText=false;
		string bonusStr="";
		if (skillBonus!=null) {
			for(int i=0; i<skillBonus.Count; i++){
				bonusStr+= skillBonus[i].GetString(color, ss, isSeatedSecInCommand, isSeatedThirdInCommand);
			}
		}
		ShipBonus.hideFleetShipGainText=false;
		// The learning percentage shown is nextShipBonusCount/10, since a bonus is granted at
		// 1000.
		if (showLearning && nextSkillShipBonus>=0 && GetQuantityShipBonuses() < MaxQuantityShipBonuses(crewMember) && PChar.HasPerk(314)){
		  //level one, not clamped by seat state
		  ShipBonus learningBonus= ShipBonusDB.Get(nextSkillShipBonus);
		  bonusStr+="\n\t"+ ColorSys.infoText2+ Lang.Get(23, 89, "</color>"+ learningBonus.GetStr(1, 1f, ColorSys.silver )) +" ("+  (nextShipBonusCount/10) +"%)";
		}
		ShipBonus.hideFleetShipGainText=false;
		result+= bonusStr;	
		
		return result;
	}
	
	/// <summary>
	/// Staff only accepts skills after Gunner, and Co_Pilot accepts every skill. In mode 0,
	/// FirstOfficer greys the whole entry; in mode 1 it greys only Gunner text.
	/// </summary>
	private bool CurrentPositionMatchesSkill(CrewPosition currPosition, int mode){ //mode 1 = text, 0 = whole ShipCrewAssign (ignores some skill text)
		if (currPosition== CrewPosition.None) {
			return true;
		}

		if (mode==1 && currPosition==CrewPosition.Captain) {
			return true;
		}

		if (currPosition== CrewPosition.FirstOfficer) { //FirstOfficer is for gettings the effec.bonus or using captain's requirements before promoting that character to captain.
			if (mode == 0)
				return false;

			if (ID==CrewPosition.Gunner) {
				return false;
			}
			return true;
		}

		if (currPosition== CrewPosition.Co_Pilot) {
			return true;
		}
		if (currPosition== CrewPosition.Staff) {
			if((int)ID > 4) { //not those 5 on top
				return true;
			} else{
				return false;
			}
		}
		if (ID==currPosition) {
			return true;
		}
		return false;
	}

	private string GetEfficiencyString(SpaceShip ss, CrewMember crewMember){
		// Engineer to Supervisor show an efficiency percent, Gunner shows a level, and the Staff
		// skills show nothing.
		if ((int) ID<4) {
			return "- "+ Lang.Get(23, 6, "<b>"+ (GetEfficiencyMod(crewMember)*100f).ToString("0.#") +"%</b>");
		} else if(ID==CrewPosition.Gunner){
			int skill= GetSkillLevel(crewMember, CrewPosition.Gunner);
			string extraColor=ColorSys.silver;
			if(ss!=null){
			  float extra=0;
			  if (ss.crew.isPlayer && PChar.Char.SK[46]>0) {
				extra= PChar.SKMod(46) *100f;  //Large Ships gunners skillBonus
				extraColor=ColorSys.infoPos;
			  }
			  // Index 4 is the Gunner seat, matching CrewPosition.Gunner.
			  extra+= (ss.stats.efficiencyBonus[4] + ss.stats.globalEfficiencyBonus) *100f;//efficiency bonus to skill an also to gunner's bonus.
			  skill+= Mathf.RoundToInt(extra);
			  if (skill<0) {
				skill=0;
			  }
			}
			// E.g. skill 10 gives 3 and skill 20 gives 7; anything above caps at 7.
			int gunnerLvl= Mathf.RoundToInt(skill/3f);     //0 to 7
			if (gunnerLvl>7) {
				gunnerLvl=7;
			}
			return "- <b>"+ Lang.Get(23, 50+ gunnerLvl,  "</b>" + Lang.Get(23, 62)) +" <b>("+ extraColor + skill + "</color>)</b>";
		}
		return "";
	}
	
	public int GetSkillLevel(CrewMember crewMember, CrewPosition lookingFor){
		if (ID!=lookingFor) {
			return 0;
		}
		int rarityBonus=0;
		if (crewMember.rarity> Rank(true)) {// one rarity up gets +1, two more +2
			rarityBonus= crewMember.rarity - Rank(true);
		}
		// modifier 0-1 adds -3 to +3. E.g. value 7500 with modifier 0.9 gives 7+1+2 = 10.
		return (value/1000) +1+
				Mathf.RoundToInt(modifier* 6f -3) +
		        rarityBonus;
	}
	
	
	public float GetEfficiencyMod(CrewMember crewMember){
		// E.g. rank 3 with modifier 0.5 gives 1.09. The modifier moves this by at most 2.5%, and
		// the floor below keeps it at 100% or more.
		float result= 1f+ Rank(false)*0.03f;
		
		float rarityBonus= 0;
		if (crewMember.rarity> Rank(true)) {// one rarity up gets +1%, two more +2%
			rarityBonus= (crewMember.rarity - Rank(true)) * .01f;
		}
		result+= (modifier-.5f) *.05f + rarityBonus;
		if (result<1) { //clamp below 100%
			result=1f;
		}
		return result;
	}
	
}
