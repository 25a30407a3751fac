/*
 * Models one crew member as a character with a level, XP, a rarity, a small set of position
 * skills, traits and tooltip text. The constructor rolls the rarity, learning mode and starting
 * skills from the given System.Random, or from CrewDB.Rand when none is given, and then picks the
 * next skill to learn. GainXP is the growth path. Crossing the next level's XP improves the skills
 * that fit the seat and raises the level. It also feeds two counters: when one reaches 1000,
 * LevelUpRarity runs or AddSkill adds the pending nextSkill. Hire price, hiring requirement and
 * tooltips are derived from the skills and their ship bonuses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

[System.Serializable]
public class CrewMember{
	public int id;
	[Tooltip("Should unlock for future playthrough once found and picked up?")]
	public bool unlockable=true;
	[Tooltip("Should be found randomly in escape pods?")]
	public bool hidden;
	[Tooltip("Will evolve and gain new skills even after max level.")]
	public bool everEvolving;	
	public AICharacter aiChar;
	public int rarity;
	[SerializeField]
	public List<CrewSkill> skills; //0 to 3
	[SerializeField]
	public List<CrewTrait> traits; //0 to 1 for now

	[SerializeField]
	public int[] forbiddenPerks=null;//these perks don't give bonus (or stacks) anymore. Cannot be acquired, will be purged when found.
	
	[TextArea]
	public string personalText="";
	[Tooltip("0 == Balanced, 1 == Specialized, 2 == Diversified, 3 == Dedicated")]
	public int learningMode=0;
	
	public float currXP;
	/// <summary>
	/// Set only when GainXP crosses a level. While it is Captain, next-skill selection is steered
	/// toward a missing pilot or gunner skill.
	/// </summary>
	public CrewPosition seatOnLastXP = CrewPosition.None;

	/// <summary>
	/// Progress toward a new skill, displayed as value/10 percent; AddSkill fires at 1000 and the
	/// counter resets to 0.
	/// </summary>
	private int nextSkillCount = 0;
	/// <summary>
	/// Progress toward the next rarity, on the same 1000 scale as nextSkillCount.
	/// </summary>
	public int nextRarityCount = 0;
	/// <summary>
	/// The position AddSkill will add next; None or lower means not chosen yet.
	/// </summary>
	public CrewPosition nextSkill = CrewPosition.None;



	/// <summary>
	/// Like the other position properties, this returns the clamped rank 0 to 5, or -1 when the
	/// skill is absent; CheckCaptainLearningPositions relies on that -1.
	/// </summary>
	public int engineer{
		get{
			return GetSkillRank(CrewPosition.Engineer);
		}
	}

	public int pilot{
		get{
			return GetSkillRank(CrewPosition.Pilot);
		}
	}
	
	public int navigator{
		get{
			return GetSkillRank(CrewPosition.Navigator);
		}
	}
	
	public int supervisor{
		get{
			return GetSkillRank(CrewPosition.Supervisor);
		}
	}
	
	public int gunner{
		get{
			return GetSkillRank(CrewPosition.Gunner);
		}
	}
	
	/// <summary>
	/// DefineNextSkill draws rand.Next(0,7), so positions 0 to 6 can be learned.
	/// </summary>
	public const int crewPositionRandomLength=7;




	public CrewMember(int level, int minRarity, int maxRarity, int factionIndex, System.Random rand){
		if (level<1) {
			level=1;
		}
		
		aiChar= new AICharacter();
		aiChar.techLevel=0; 
		aiChar.level=level;
		// A new member sits exactly at the XP floor of its level, so GainXP measures gains from
		// there.
		currXP= aiChar.GetlevelEXP(level); //starts at level
		
		skills = new List<CrewSkill>();
		traits = new List<CrewTrait>();

		if (rand==null) {
		  rand = CrewDB.Rand;
		}
		learningMode= rand.Next(0,4); //0,3

		// Vail & Redwood get chance to get +1 rarity:
		int rarityBonus=0;
		// rand.Next(1,11) yields 1 to 10, so faction 5 gets the +60 roll bonus half the time.
		if (factionIndex==5 && rand.Next(1,11)<=5) { 
			rarityBonus=60;
		}
		rarity= ItemDB.RandomizeRarity(30+level+rarityBonus, false, rand); //random rarity
	    // The lower bound grows by one per 30 levels. For example, level 45 with minRarity 0 and
	    // maxRarity 2 clamps to 1..2, or 1..3 for faction 5.
	    rarity = Mathf.Clamp(rarity, minRarity+level/30, maxRarity + ((factionIndex == 5)?1:0)); //only one rarity higher	for faction 5

		int dedicatedOrDiversified=learningMode==1 || learningMode==3?2:0;
		// Modes 1 and 3 call rand.Next(1,2), which always gives 1; modes 0 and 2 call
		// rand.Next(1,4), which gives 1 to 3 before the clamp below.
		int skillCount= rand.Next(1,4-dedicatedOrDiversified); //1 to 3 (but could have received more perks) LearningMode 0 and 2 (Balanced, specialized) only can have 1 or 2 skills

		// maxNumberOfSkills also limits the count; a rarity 0 or 1 member gets a single skill
		// here.
		skillCount = Mathf.Clamp(skillCount, 1, maxNumberOfSkills);
		for(int i=0; i<skillCount; i++){
			AddSkill(false, rand); 
		}
		
		DefineNextSkill(rand); //lets instantly define, so we start hidden to the player getting it next.
		
		//lets generate some space for accumulated skillCount and rarityCount:
		nextSkillCount= rand.Next(0, 200+rarity*150);
		nextRarityCount= rand.Next(0, 601- rarity*120); 
		
		
	}

	public int maxNumberOfSkills{
		get{
			// Rarity 0 gives 1, 1 gives 1, 2 gives 2 and 3 or more give 3, the cap.
			int result = Mathf.RoundToInt((rarity + 1f) * 0.65f);		
            if (result > 3) result = 3;
			if (learningMode == 1 || learningMode == 3) result = 1;
			return result;
		}
	}
	
	public int maxSkillLevel{
		get{
			// CrewSkill.Improve stops raising a skill once its unclamped rank reaches this value.
			int result= rarity;
			if (learningMode == 1 || learningMode == 3) result++;
			return result;
		}
	}

	/// <summary>
	/// Acts only after a captain-seat level-up: a missing pilot skill wins over a missing gunner
	/// skill. If both exist, nextSkill is cleared so DefineNextSkill rolls a fresh one.
	/// </summary>
	void CheckCaptainLearningPositions(){
        //if there's anything to be learned, point to it as the next skill to learn:
        
        if (seatOnLastXP == CrewPosition.Captain) {
	        if (pilot == -1) {
		        nextSkill = CrewPosition.Pilot;
		        return;
	        }
	        if (gunner == -1) {
		        nextSkill = CrewPosition.Gunner;
		        return;
	        }
	        
	        nextSkill = CrewPosition.None;
        }
    }



	/// <summary>
	/// freshSkill is true for skills gained in play; it posts a side message and makes CrewSkill
	/// start with a low value, under 1000.
	/// </summary>
	private void AddSkill(bool freshSkill,  System.Random rand){
		if (rand==null) {
		  rand = CrewDB.Rand;
		}
		
		// Uses the pending nextSkill so that the skill shown as being learned is the one actually
		// gained.
		CrewPosition   skill= nextSkill;
		if (nextSkill<=CrewPosition.None) {
		  skill= DefineNextSkill(rand); //makes it not hidden
		}
		
		skills.Add(new CrewSkill((int) skill, 0, aiChar.level, rarity, this, freshSkill, rand));
		
		if (freshSkill) {
			string skillName= Lang.Get(23, 10+((int) skill)*2);
			SideInfo.AddMsg(Lang.Get(23, 70, GetNameModified(14, false), skillName) );
		}
		
		if (skills.Count>1) {
			SortSkills();		
		}

		// Picks the following skill right away; an owned position is rerolled while there are
		// fewer than 5 skills.
		DefineNextSkill(rand); //makes it not hidden
	}
	
	/// <summary>
	/// Exchange sort on value, descending, so the strongest skill comes first.
	/// </summary>
	public void SortSkills(){
		CrewSkill tempSkill;
		
		for(int i=0; i<skills.Count-1; i++){
			for(int u=i+1; u<skills.Count; u++){
				if(skills[i].value<skills[u].value){
					tempSkill=skills[i];
					skills[i]= skills[u];
					skills[u]= tempSkill;
				}
			}
		}
	}
	
	/// <summary>
	/// Before rolling, a captain-seat history can preset or clear nextSkill; an existing pick is
	/// kept unless it is already owned.
	/// </summary>
	public CrewPosition DefineNextSkill(System.Random rand){
		if (rand==null) {
			rand = CrewDB.Rand;
		}
		
		if (seatOnLastXP==CrewPosition.Captain) {
			CheckCaptainLearningPositions();
		}
		if (nextSkill<=CrewPosition.None) {
			int waitForGunner=rand.Next(0,101);
			// Next(0,101) gives 0 to 100, so 18 of the 101 outcomes pick Gunner directly.
			if (waitForGunner<= 17) { //wait for gunner (17%)
				nextSkill= CrewPosition.Gunner;
			}else{ //get new skill (83%)
				 	nextSkill= (CrewPosition) rand.Next(0,crewPositionRandomLength);
			}
		}
		
		// With fewer than 5 skills, at least two of the 7 positions are free, so this reroll
		// eventually ends. With 5 or more skills, an owned pick is kept.
		while (GetSkillRank(nextSkill)>=0 && skills.Count<5) {
			//if skill exists, and there are fewer than 5 skills, search for new skill
			nextSkill= (CrewPosition) rand.Next(0,crewPositionRandomLength);
		}
		
		return nextSkill;
	}
	

	public bool GainXP(float amount, CrewPosition seat,  ShipCrew crew){ //also improves skill
		bool result= false;
		bool levelUp= false;
		
		int currLevel= aiChar.level;
		int currLevelXP= aiChar.GetlevelEXP(currLevel);
		// Pulls XP up to the current level's floor so the gain counts from a consistent base.
		if (currXP<currLevelXP) {	//make sure there are no odd XP gains where the character has more XP than his current level.
			currXP= currLevelXP;
		}
		
		
		int nextLevelXP= aiChar.GetlevelEXP(currLevel+1);
		currXP+= amount;
		
		// At most one level per call. Any XP above the next level's threshold is dropped when
		// currXP is set to nextLevelXP. For example, with a 1000 threshold, 990 + 50 ends at 1000.
		if (currXP>=nextLevelXP) {
			int bonusEvolve= 0;
			seatOnLastXP= seat;
			if (seatOnLastXP==CrewPosition.Captain) {
				CheckCaptainLearningPositions();
					
				// Captain level-ups add 30 to both evolve rolls below.
				bonusEvolve= 30;
			}
			
			if (skills!=null) {
			  for(int i=0; i<skills.Count; i++){
				// Each skill compatible with the seat gets an Improve call; result becomes true if
				// any of them gains a rank or a ship bonus.
				if (CrewDB.IsSeatCompatibleWithSkill((CrewPosition) seat, skills[i].ID)) {
				  if (skills[i].Improve(this, crew)) {
					  result= true;
				  }
				}
			  }
			}
			
			if (aiChar.level< PChar.maxLevel) {
				currXP=nextLevelXP;
				aiChar.level++;
				levelUp=true;
			}else{ //Reach Maximum Level
				// At max level, XP is pinned to the max-level floor; only everEvolving members
				// keep evolving after this.
				currXP= aiChar.GetlevelEXP(PChar.maxLevel);
			}
			
			if (levelUp || everEvolving) { //opens nextRarity(every level)  and nextSkillCount (not on high levels)
				// crew must be non-null here, since crewEvolveMod is read. The base roll is 70 to
				// 139, plus 30 for a captain, scaled by 1 + crewEvolveMod.
				int currRarityCount= (int) ((CrewDB.Rand.Next(70)+70+ bonusEvolve) *(1+ crew.crewEvolveMod));//70 to 140
				// Worked case: a rarity 2 member rolling 100 adds 100/3 = 33, so roughly 30
				// level-ups are needed to reach 1000.
				nextRarityCount+= currRarityCount/(rarity+1);   //smaller gain every rarity level. 70 min -> 1430 max to level
				// The counter resets only when rarity rises; at rarity 5 it keeps accumulating
				// without effect.
				if (nextRarityCount>= 1000 && rarity<5) {       //not above 5 rarity
					LevelUpRarity();
					result= true;
					
					nextRarityCount=0;
				}
				
				// The base roll is 80 to 179, divided by skills.Count + 1. For example, one skill
				// and a roll of 120 adds 60.
				currRarityCount= (int) ((CrewDB.Rand.Next(100)+80+ bonusEvolve) *(1+ crew.crewEvolveMod));//80 to 180
				if (skills.Count< maxNumberOfSkills) {          //not above max number of skills
					nextSkillCount+= currRarityCount/(skills.Count+1);
					if (nextSkillCount>= 1000) { 						
						AddSkill(true, null);
						result= true;
						
						nextSkillCount=0;
					}
				}
			}
			//Tutorial 45
			PChar.ShowTutorial(45, false);
		}
		
		// One sound per call, however many skills, bonuses or rarity steps were gained.
		if (result) {
			
			SoundSys.PlaySound(SoundSys.Sound.NewSkill, true);
		}
		
		return result; //true->skillUp
		
	}
	
	/// <summary>
	/// No cap is applied here; GainXP checks rarity &lt; 5 before calling. Reaching 5 grants perk
	/// 314, which GetString uses to show hidden progress.
	/// </summary>
	public void LevelUpRarity(){
		rarity+=1;
		SideInfo.AddMsg(Lang.Get(23, 74, GetNameModified(14, false)));

		if(rarity>=5){
			PerkDB.AcquirePerk(314);
		}

	}

	int GetSkillCount(out int bonusCount){
        int counterBonus= 0;
		int counter = 0;		
		if (skills != null) {
			for (int i = 0; i < skills.Count; i++) {
				// Each skill is weighted 2^(rank+1): rank 0 counts 2, rank 2 counts 8 and rank 5
				// counts 64.
				counter += (int) Mathf.Pow(2, skills[i].Rank(true) + 1);
				if (skills[i].skillBonus != null) {
                    for (int u = 0; u < skills[i].skillBonus.Count; u++) {
					    // bonusCount is the sum of the levels of every ship bonus on every skill.
					    counterBonus+= skills[i].skillBonus[u].level;	
				    }
                }
			}
		}
        
		bonusCount= counterBonus;
		return counter;
	}

	public float GetHirePrice(){
        int bonusCount;
        int skillCount= GetSkillCount(out bonusCount);
		// Example: rarity 1, level 10, one rank 1 skill worth 4 and bonus levels totalling 1 give
		// (200+100+240+100)×1.5 = 960. That is then scaled by the rarity mod and discounted by
		// skill 45.
		return  ((rarity*200)+(aiChar.level*10)+ (skillCount*60) +(bonusCount*100) )
            *1.5f
            * ItemDB.GetRarityMod(rarity, 6f) 
            * (1- PChar.SKMod(45));
	}


	public int GetRequirement(bool raw){
        int bonusCount;
        int skillCount= GetSkillCount(out bonusCount) -1;
		
		// Example: rarity 2 with one rank 2 skill (8-1=7) and bonus levels totalling 2 gives
		// 4+7+2-4 = 9, before the rarity mod and the clamp to 0..50.
		float resultf= Mathf.Pow(2, rarity)+skillCount+bonusCount -4;

		resultf*= ItemDB.GetRarityMod(rarity, 1.5f );

		resultf= Mathf.Clamp(resultf, 0, 50f);
		
		if (!raw) { 
			// Each point of skill 45 lowers the shown requirement by 2; the result is floored at 0
			// below.
			resultf-= PChar.Char.SK[45]*2; //("+2 to all Personal Requirements for Hiring Crew")
		}
		if (resultf<0) {
			resultf=0;
		}
		
		return Mathf.RoundToInt(resultf);
	}
	
	public string GetRequirementString(){
		int req= GetRequirement(true);
		// Members whose raw requirement rounds to 0 show no requirement line.
		if (req==0) {
			return "";
		}
		
		req= GetRequirement(false);
		string reqStr= req.ToString();
		if (PChar.Char.SK[45]>0) {
			reqStr= ColorSys.infoPos + req+ "</color>";
		}
		string color= ColorSys.mediumGray;
		// The whole line turns negative-colored when the player cannot hire this member.
		if (!PChar.CanHireCrew(this)) {
			color= ColorSys.infoNeg;
		}
		
		return color
		+ Lang.Get(23, 73,   Lang.Get(0,90),    Lang.Get(0,93))
		+ " <b>"+reqStr+"</b></color>"
		;
	}
	
	public int GetRawSkill(CrewPosition position){ //returns -1 if not found.
		if (skills!=null) {
			for(int i=0; i<skills.Count; i++){
				if (skills[i].ID==position) {
					return skills[i].value;
				}
			}
		}
		return -1;
	}
	
	public int GetSkillRank(CrewPosition position){ //returns -1 if not found.[clamped]
		if (skills!=null) {
			for(int i=0; i<skills.Count; i++){
				if (skills[i].ID==position) {
					return skills[i].Rank(true);
				}
			}
		}
		return -1;
	}
	
	public int GetSkillRankUnclamped(CrewPosition position){ //returns -1 if not found.[unclamped]
		if (skills!=null) {
			for(int i=0; i<skills.Count; i++){
				if (skills[i].ID==position) {
					return skills[i].Rank(false);
				}
			}
		}
		return -1;
	}
	
	public float GetSkillEfficiency(CrewPosition position, int minRequired){ //returns -1 if not found
		if (skills!=null) {
			for(int i=0; i<skills.Count; i++){
				if (skills[i].ID==position) {
					// Returns the first skill whose ID matches.
					return skills[i].GetEfficiencyMod(this);
				}
			}
		}
		// A missing skill scores 1 when the position requires nothing, and 0.25 otherwise.
		if (minRequired<=0) {
			return 1f;
		}
		return 0.25f; //a quarter boost when not having the skill.
	}
		
	//new GetSkillLevel-> takes predefined randomness and generates an int (in 3 digits)
	public int GetSkillLevel(CrewPosition position, SpaceShip ss = null){

	  // extra is in skill-level points. Player ships add SKMod(46)×100, and gunners also get the
	  // ship's gunner and global efficiency bonuses ×100. It is applied only when the skill
	  // exists, and the total is floored at 0.
	  float extra= 0;
	  if (ss!=null && ss.crew.isPlayer) {
		extra= PChar.SKMod(46)*100f;  //Large Ships gunners skillBonus (hard-coded perk 46)
	  }
	  if (position==CrewPosition.Gunner && ss!=null) { //gunner has extra efficiency boost providen by crew
		extra+= (ss.stats.efficiencyBonus[4] + ss.stats.globalEfficiencyBonus) *100f; //efficiency bonus to skill an also to gunner's bonus.
	  }

	  if (skills!=null) {
		for(int i=0; i<skills.Count; i++){
		  if (skills[i].ID==position) {
			int   result= skills[i].GetSkillLevel(this, position)+   Mathf.RoundToInt(extra);
			if (result<0) {
				result=0;
			}
			return result;
		  }
		}
	  }
	  return 0;
	}

	
	public string GetNameModified(int fontSize = -1, bool fullNameAndNickname = false){
		return GetNameModified(fontSize, fullNameAndNickname, true);
	}
	
	public string GetNameModified(int fontSize, bool fullNameAndNickname, bool colored){
		// -1 is the default marker for a 14 point font.
		if (fontSize==-1) {
			fontSize= 14;
		}
		string startColor= "";
		string endColor= "";
		if (colored) {
			startColor= ItemDB.GetRarityColor(rarity);
			endColor= "</color>";
		}
		
		string showName;
		string complementaryName= "";
		// A non-empty nickname is shown in place of the name; the real name can follow on an
		// indented line outside the rarity color.
		if (aiChar.nickname!="" && aiChar.nickname!=null) {
			showName= aiChar.nickname;
			if(fullNameAndNickname){
				complementaryName= "\n               ("+ aiChar.name +")";		
			}
		}else{
			showName= aiChar.name;
		}
		
		return 
		startColor+
		"<size="+fontSize+">"+ showName +"</size>"+
		endColor
		+ complementaryName;
	}


	/// <summary>
	/// The list is new, but its elements are the skills' own SkillShipBonus objects, so changing
	/// them changes this member.
	/// </summary>
	public List<SkillShipBonus> GetSkillShipBonus(CrewPosition position){
		List<SkillShipBonus> result = new List<SkillShipBonus>();

		if(skills!=null){
			for(int i=0; i<skills.Count; i++){
				CrewSkill skill= skills[i];
				if (skill.ID==position && skill.skillBonus!=null) {
					for(int u=0; u<skill.skillBonus.Count; u++){			
						result.Add(skill.skillBonus[u]);
					}
				}
			}
		}
		return result;
	}

	public List<SkillShipBonus> GetAllSkillShipBonus(){
		List<SkillShipBonus> result = new List<SkillShipBonus>();
		
		if(skills!=null){
			for(int i=0; i<skills.Count; i++){
				CrewSkill skill= skills[i];
				if (skill.skillBonus!=null) {
					for(int u=0; u<skill.skillBonus.Count; u++){			
						result.Add(skill.skillBonus[u]);
					}
				}
			}
		}
		return result;
	}

	
	
	public string GetString(CrewPosition currPosition, SpaceShip ss, bool shortMode = false, CrewPosition onlyShowPosition = CrewPosition.None){
		// Perk 314 reveals the rarity and skill progress percentages, such as a nextRarityCount of
		// 450 shown as 45%.
		bool showHiddenStuff= PChar.HasPerk(314);
		string result= "<b>"+ GetNameModified(14, !shortMode) + "</b>";
		if (shortMode) {
			result+= "\n\n";
		}else{
			if (showHiddenStuff &&rarity<5) {
				if (aiChar.level< 50 || everEvolving) {
					result+=" ("+ (nextRarityCount/10) +"%)";
				}
			}
			result+= "\n";
			if (aiChar.nickname==null || aiChar.nickname=="") { //only spaces if there's no nickname
				result+= "\n";
			}
			result+= ColorSys.gray+ "\n"+ Lang.Get(5,41) +": </color><b>"+ aiChar.level +"</b>\n";
			
			
			// Modes 0 to 2 map to consecutive text ids; mode 3 (dedicated) uses its own pair.
			int learningNumber= 65+learningMode;
			int learningDescription= 86+learningMode;
			if (learningMode==3) {//dedicated
				learningNumber= 164;
				learningDescription= 165;
			}
			string learningText="</color><b>"+ Lang.Get(23, learningNumber) +"</b>";
			result+= ColorSys.gray+ Lang.Get(23, 64, learningText )+ ColorSys.mediumGray+ 
			"<size=12> ("+ Lang.Get(23, learningDescription) +")</size>"+
			"</color>";
			
			
			
			if (showHiddenStuff && skills.Count<maxNumberOfSkills) {
					if(aiChar.level<PChar.maxLevel || everEvolving){
					    if(nextSkill<=CrewPosition.None){
						   // Reading the tooltip can itself choose and store nextSkill.
						   DefineNextSkill(null); //to make sure our next skill is defined. (also to make us appear in crew lists).
					    }
					 
					     result+="\n"+
						      ColorSys.infoText2+
						      Lang.Get(23, 89, "</color><b>"+ 
						      Lang.Get(23, 10+ ((int)nextSkill)*2) +"</b>")+
						      " ("+ (nextSkillCount/10) +"%)\n";
					}else{
				      result+="\n";
				    }
			  }else{
				  result+="\n";
			  }
			
			
		}
		
		if (skills!=null) {
			if (!shortMode) {
				result+= "<size=20>"+ ColorSys.tooltipBar +"————————————————</color>\n</size>";
			}
			string skillsTooltip= "";
			for(int i=0; i<skills.Count; i++){
				if(skills[i].Rank(true)>=0){ //do not show skills[i].value>=0 && showHiddenStuff, because we want to see while ranking up too.
					// A position filter of None shows every skill.
					if (skills[i].ID==onlyShowPosition || onlyShowPosition==CrewPosition.None) {
						if (skillsTooltip!="") {
							skillsTooltip+= "\n";
						}
				
						skillsTooltip+= skills[i].GetString(currPosition, ss, this, !shortMode) +"\n";
				    }
				}
			}
			result+= skillsTooltip;
		}
		
		if (traits!=null && traits.Count>0) {
			if (!shortMode) {
				result+= "<size=20>"+ ColorSys.tooltipBar +"————————————————</color></size>";		
			}
			string traitColor= ColorSys.rarity4;
			for(int i=0; i<traits.Count; i++){
 				// Traits without positions pass PositionAllowed for any filter.
 				if(onlyShowPosition==CrewPosition.None || traits[i].PositionAllowed( onlyShowPosition)){
					result+=  traits[i].GetString(traitColor, ss) + "\n";
				}
			}
		}
		
		if (!shortMode && personalText !="") {
			result+= "<size=20>"+ ColorSys.tooltipBar +"————————————————</color>\n</size>";
			result+= ColorSys.mediumGray +"<i>"+ personalText +"</i></color>";
		}
		return "<size=12>"+ result +"</size>";
	}

	/// <summary>
	/// Joins perk names with commas under a negative-colored heading; a null or empty array gives
	/// an empty string.
	/// </summary>
	public string GetForbiddenPerks(){
		string result= string.Empty;
		if (forbiddenPerks != null) {
			for (int i=0; i<forbiddenPerks.Length; i++){
				Perk perk= PerkDB.Get(forbiddenPerks[i]);
				if (result != string.Empty) {
					result+= ", ";
				}
				result+= perk.Name();
			}
			if (result != string.Empty) {
				result= "<size=12>\n\n"+ ColorSys.infoNeg + Lang.Get(0, 440) +"</color>: "+ result +"</size>";
			}
		}

		return result;
	}

}
