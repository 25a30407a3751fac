/*
 * Static quest catalogue and rules. Validate lazily finds the Inventory and QuestControl
 * components under the object tagged MainCanvas, and builds an in-memory list of Quest templates
 * from the QuestDefinition assets in the quest resource folders; several entry points call it
 * first. GetQuestRef looks templates up by refCode. GetQuestForStation turns a template into a
 * concrete quest, resolving placeholder Generate objectives and rewards through
 * VerifyGeneratedData, GenerateObjective and GenerateReward with a caller-supplied System.Random.
 * The remaining methods read a quest's state: localized text cut from tagged language entries,
 * objective lines and completion checks against player, sector and cargo, and reward amounts from
 * level-based formulas.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds only static members and static state, so every caller shares one catalogue and one pair of
/// UI references.
/// </summary>
public class QuestDB {

/// <summary>
/// Templates cached by Validate in folder load order; GetQuestRef returns the first entry whose
/// refCode matches, so a duplicate refCode in a later folder is never reached.
/// </summary>
static List<Quest> questReference;

/// <summary>
/// Validate looks both of these up under MainCanvas, and they stay null while that object doesn't
/// exist; the lookup is retried on each Validate call while either is null.
/// </summary>
static Inventory inventory;
static QuestControl questControl;

/// <summary>
/// Per-level and fixed parts of the reward formulas in GetXpReward, GetCreditsReward and
/// GetReputationReward, each of the form level * per-level + fixed, then scaled by the quest's
/// modifier.
/// </summary>
const int levelXpReward = 100;
const int fixedXpReward = 150;
const int levelCreditsReward = 60;
const int fixedCreditsReward = 100;
const int levelRepReward = 5;
const int fixedRepReward = 80;


/// <summary>
/// Can be called repeatedly: the component lookup reruns only while a reference is null, and the
/// template list is built once, on the first call that finds it null.
/// </summary>
static void Validate() {
	if ( inventory == null || questControl == null ) {
		// FindGameObjectWithTag returns null when no active object has the tag, and then both
		// references keep their current values.
		if ( GameObject.FindGameObjectWithTag("MainCanvas") ) {
			inventory = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Inventory").GetComponent<Inventory>();
			questControl = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("QuestControl").GetComponent<QuestControl>(); 
		}
	}
	
	// Templates load even when the canvas is not found, so GetQuestRef still works without the UI.
	if ( questReference == null ) {
		questReference = new List<Quest> ();

		QuestDefinition[] questsArray;
		

		// Each asset is instantiated before its quest is read, so the cached Quest comes from a
		// clone rather than from the asset loaded from Resources.
		questsArray = Resources.LoadAll<QuestDefinition>("Quests\\Local");
		for ( int f = 0; f < questsArray.Length; f++ ) {
			questReference.Add(GameObject.Instantiate(questsArray[f]).quest);
		}

		questsArray = Resources.LoadAll<QuestDefinition>("Quests\\Story");
		for ( int f = 0; f < questsArray.Length; f++ ) {
			questReference.Add(GameObject.Instantiate(questsArray[f]).quest);
		}
		
		// Continue with story quests --------------------------------------
		
		questsArray = Resources.LoadAll<QuestDefinition>("Quests\\Story\\Miners");
		for ( int f = 0; f < questsArray.Length; f++ ) {
			questReference.Add(GameObject.Instantiate(questsArray[f]).quest);
		}
		
		questsArray = Resources.LoadAll<QuestDefinition>("Quests\\Story\\Traders");
		for ( int f = 0; f < questsArray.Length; f++ ) {
			questReference.Add(GameObject.Instantiate(questsArray[f]).quest);
		}
		
		questsArray = Resources.LoadAll<QuestDefinition>("Quests\\Story\\Venghi");
		for ( int f = 0; f < questsArray.Length; f++ ) {
			questReference.Add(GameObject.Instantiate(questsArray[f]).quest);
		}
		
		questsArray = Resources.LoadAll<QuestDefinition>("Quests\\Story\\CoT");
		for ( int f = 0; f < questsArray.Length; f++ ) {
			questReference.Add(GameObject.Instantiate(questsArray[f]).quest);
		}
		
		// Special Quests
		
		questsArray = Resources.LoadAll<QuestDefinition>("Quests\\Special");
		for ( int f = 0; f < questsArray.Length; f++ ) {
			questReference.Add(GameObject.Instantiate(questsArray[f]).quest);
		}
		
	}
}


/// <summary>
/// Opens the quest dialog for the template with this refCode. An unknown ID passes the default
/// Quest from GetQuestRef, and status and calledByPlayer are forwarded unchanged. This needs
/// Validate to have found QuestControl.
/// </summary>
public static void StartQuest( int questID, int status = 0, bool calledByPlayer = false ) {
	Validate ();
	questControl.OpenQuestDialog( GetQuestRef(questID), status, calledByPlayer ); 
}



/// <summary>
/// Linear search over the cache; when nothing matches it returns new Quest() rather than null.
/// </summary>
public static Quest GetQuestRef( int questRefCode ) {
	Validate ();
	for ( int f = 0; f < questReference.Count; f++ ) {
		if ( questReference[f].refCode == questRefCode ) { return questReference[f]; }
	}
	return new Quest();
}



/// <summary>
/// Deadline minus GameData.timePlayed, truncated toward zero; negative once the deadline has
/// passed.
/// </summary>
public static int GetTimeLeftToComplete( Quest quest ) { 
	return (int) ( quest.deadline - GameData.timePlayed );
}

/// <summary>
/// Formats as m:ss in bold, e.g. 125 gives &lt;b&gt;2:05&lt;/b&gt;. Below 60 the minutes part is
/// dropped unless includeMeasure is set, so 45 gives &lt;b&gt;45&lt;/b&gt;, or
/// &lt;b&gt;0:45&lt;/b&gt; followed by the measure label. Negative times show as zero.
/// </summary>
public static string GetTimeLeftToCompleteStr( Quest quest, bool includeMeasure ) {
	int timeLeft = GetTimeLeftToComplete (quest);
	if ( timeLeft < 0 ) { timeLeft = 0; }
	string timeStr = @"<b>" + ( ( timeLeft >= 60 || includeMeasure ) ? ( (int) (timeLeft / 60) ).ToString("0") + ":" : "") + ( timeLeft % 60 ).ToString("00") + "</b>";
	if ( includeMeasure ) { timeStr += " " + Lang.Get(5,410); }
	return timeStr;
}

/// <summary>
/// Same formatting as GetTimeLeftToCompleteStr, but applied to the quest's full deliveryTime
/// truncated to int, with no clamp at zero.
/// </summary>
public static string GetBaseTimeToCompleteStr( Quest quest, bool includeMeasure ) {
	int delTime = (int) quest.deliveryTime;
	string timeStr = @"<b>" + ( ( delTime >= 60 || includeMeasure ) ? ( (int) (delTime / 60) ).ToString("0") + ":" : "") + ( delTime % 60 ).ToString("00") + "</b>";
	if ( includeMeasure ) { timeStr += " " + Lang.Get(5,410); }	
	return timeStr;
}


/// <summary>
/// Only factions 4 and 5 at rank 1 or higher are passed on, stored in QuestControl's
/// verifyFactionID and verifyFactionRank; any other pair, or a missing QuestControl, does nothing.
/// </summary>
public static void TriggerByReputation( int factionIndex, int rank ) {
	
	Validate ();
	
	if ( questControl != null )	{
		if ( ( factionIndex == 4 && rank >= 1 ) || ( factionIndex == 5 && rank >= 1 ) ) {
			questControl.verifyFactionID = factionIndex;
			questControl.verifyFactionRank = rank;
		}
	}
}


/// <summary>
/// The title is the first line of the quest's main language entry, up to the first newline. With
/// includeRank, ranks 1 and 2 append a bold label and other ranks append nothing.
/// </summary>
public static string Name( Quest quest, bool includeRank = false ) {
	string questTitle = Lang.Get ( GetMainTextCode( quest ), quest.textIndex ).Split('\n')[0];
	
	if ( includeRank ) {
		if ( quest.rank == 1 ) { questTitle = questTitle + " (<b>" + Lang.Get(0,287) + "</b>)";	}
		if ( quest.rank == 2 ) { questTitle = questTitle + " (<b>" + Lang.Get(0,289) + "</b>)";	}		
	}

	return questTitle;
}

/// <summary>
/// Wraps the name in a colour chosen by quest type, white by default, and can prefix the level,
/// e.g. level 12 gives "[12] " before the name.
/// </summary>
public static string NameFull( Quest quest, bool includeRank, bool includeLevel ) {
	
	string colStr = ColorSys.white;
	if ( quest.type == QuestType.LocalQuest ) { colStr = ColorSys.infoText2; }
	if ( quest.type == QuestType.SpecialQuest ) { colStr = ColorSys.infoText3; }
	string str = colStr + ( includeLevel ? @"[" + quest.level + @"] " : "" );

	return str + Name (quest, includeRank) + "</color>";
}

/// <summary>
/// Empty when GetRequirement gives 0. Otherwise the line is grey, or infoNeg-coloured when the
/// player's SpacePilot value is below the requirement.
/// </summary>
public static string GetRequirementString( Quest quest ) {
	int spacePilotReq = GetRequirement (quest);
	if ( spacePilotReq == 0 ) { return ""; }

	string reqStr = ColorSys.mediumGray;
	if ( PChar.SpacePilot() < spacePilotReq ) { reqStr = ColorSys.infoNeg; }
	
	reqStr = reqStr + Lang.Get(5,117) + " " + Lang.Get(0,90) + " <b>" + spacePilotReq + "</b></color>";
	return reqStr;
}

/// <summary>
/// Only combat quests of rank 1 or 2 have a requirement, derived from level and clamped. Level 20
/// gives 6 at rank 1 and 12 at rank 2; level 2 at rank 1 gives 0, raised to the minimum of 1. Every
/// other quest returns 0, which callers read as no requirement.
/// </summary>
public static int GetRequirement( Quest quest ) {
	if ( quest.kind == QuestKind.Combat ) {
		if ( quest.rank == 1 ) { return Mathf.Clamp( (int) (quest.level * 0.3) , 1, 50 ); }
		if ( quest.rank == 2 ) { return Mathf.Clamp( (int) (quest.level * 0.6) , 2, 50 ); }
	}
	return 0;
}


/// <summary>
/// Returns the text between &lt;param&gt; and &lt;/param&gt;. For "&lt;start&gt;Hi&lt;/start&gt;"
/// with "start", the open tag is at 0, content starts at 0 + 5 + 2 = 7 and the close tag is at 9,
/// giving "Hi". A missing open tag yields ""; a missing close tag runs to one character short of
/// the end.
/// </summary>
public static string GetTextPart( string str, string param ) {
	string newStr = str;
	int ig = str.IndexOf("<" + param + ">");
	if ( ig == -1 ) { return ""; }
	ig = ig + param.Length + 2;
	int eg = str.IndexOf("</" + param + ">");
	if ( eg == -1 ) { eg = str.Length - 1; }
	int lg = eg - ig;
	newStr = newStr.Substring( ig,  lg);
	
	return newStr;
}

/// <summary>
/// Picks the language table: 14 for local quests, 22 for special quests, otherwise 15 plus the
/// faction's enum value, which gives a separate table per faction.
/// </summary>
static int GetMainTextCode( Quest quest ) {
	if ( quest.type == QuestType.LocalQuest ) { return 14; }
	if ( quest.type == QuestType.SpecialQuest ) { return 22; }
	return 15 + (int) quest.faction;
}

/// <summary>
/// Reads one tagged section of the quest's text, with fallbacks when it is missing or empty. mid
/// and end reuse start, and are empty if start is also missing. A missing start gives an error
/// string, button tags fall back to generic labels, and any other param stays empty.
/// </summary>
static string FetchText( Quest quest, string param ) {
	int textCode = GetMainTextCode( quest );
	string textStr = GetTextPart( Lang.Get(textCode, quest.textIndex), param );
	
	if ( textStr == "" ) {
		// Exceptions ---------------------
		if ( param == "mid" ) { textStr = GetTextPart( Lang.Get(textCode, quest.textIndex), "start" ); }
		else if ( param == "end" ) { textStr = GetTextPart( Lang.Get(textCode, quest.textIndex), "start" ); }
		else if ( param == "start" ) { textStr = "ERROR: No 'start' text for quest index " + quest.textIndex + " (" + quest.type.ToString() + ")"; }
		else {
			if ( param == "btnOk" ) { textStr = Lang.Get(0,216); }
			if ( param == "btnAccept" ) { textStr = Lang.Get(0,217); }
			if ( param == "btnDecline" ) { textStr = Lang.Get(0,218); }
			if ( param == "btnComplete" ) { textStr = Lang.Get(0,219); }
			if ( param == "btnClose" ) { textStr = Lang.Get(0,8); }
		}
	}
	
	// <1>…</1> becomes questAction-coloured text framed by asterisks, and <2>…</2> becomes
	// questRobot-coloured text; fallback text is converted too.
	textStr = textStr.Replace( @"<1>", ColorSys.questAction + "* " ).Replace( @"</1>", @" *</color>" );
	textStr = textStr.Replace( @"<2>", ColorSys.questRobot ).Replace( @"</2>", @"</color>" );

	return textStr;
}

/// <summary>
/// True only when the tag exists with non-empty content, because GetTextPart returns "" for both a
/// missing tag and an empty one. No fallbacks apply here.
/// </summary>
public static bool ParamExists( Quest quest, string param ) {
	int textCode = GetMainTextCode( quest );
	string textStr = GetTextPart( Lang.Get(textCode, quest.textIndex), param );
	
	if ( textStr != "" ) { return true; }
	return false;	
}


public static string StartText( Quest quest ) {
	return FetchText( quest, "start" );
}

public static string MidText( Quest quest ) {
	return FetchText( quest, "mid" );
}

public static string EndText( Quest quest ) {
	return FetchText( quest, "end" );
}


/// <summary>
/// Maps codes 216 to 220 to this quest's button tags; any other code gives an empty string.
/// </summary>
public static string ButtonText( Quest quest, int code ) {
	
	string textStr = "";
	
	switch ( code ){
		case 216: textStr = FetchText( quest, "btnOk" ); break;
		case 217: textStr = FetchText( quest, "btnAccept" ); break;
		case 218: textStr = FetchText( quest, "btnDecline" ); break;
		case 219: textStr = FetchText( quest, "btnComplete" ); break;
		case 220: textStr = FetchText( quest, "btnClose" ); break;
	}
	
	// Texts over 70 characters get one line break. The scan steps back from index 70 to the
	// nearest space and replaces that space with a newline: a space at 64 yields characters 0–63,
	// a newline, then everything after 64. Only one break is inserted, however long the text.
	if ( textStr.Length > 70 ) {
		int sgg = 70;
		while ( textStr[sgg] != ' '  && sgg > 1 ) { sgg--; }
		textStr = textStr.Substring(0, sgg) + "\n" + textStr.Substring(sgg + 1);
	}
	
	textStr = textStr.Replace( @"<1>", ColorSys.questAction + "* " ).Replace( @"</1>", @" *</color>" );
	
	return textStr;
}





/// <summary>
/// Lists each active quest with at least one objective in this sector. Matching is by sector index
/// for coordinate and eliminate goals, by x/y for sector goals, and by the target station's sector
/// for station goals. Each match adds the quest's coloured name and its objective lines.
/// </summary>
public static string GetQuestsInSector( TSector sector, Transform playerTrans ) {
	string list = "";
	
	// IndexOf gives -1 for a sector not in GameData.data.sectors, and that matches no index-based
	// objective.
	int sectorIndex = GameData.data.sectors.IndexOf(sector);
	bool sectorIsObjective = false;
	
	foreach ( Quest quest in PChar.Char.activeQuests ) {
		sectorIsObjective = false;

		foreach ( QuestObjective objective in quest.objectives ) {
			if ( objective.type == QuestObjectiveType.GoToCoordenates && objective.par1 == sectorIndex ) { sectorIsObjective = true; }
			if ( objective.type == QuestObjectiveType.GoToSector && sector.x == objective.par1 && sector.y == objective.par2 ) { sectorIsObjective = true; }
			if ( objective.type == QuestObjectiveType.GoToStation && StationSystem.GetStation( objective.par1, true).sectorIndex == sectorIndex ) { sectorIsObjective = true; }
			if ( objective.type == QuestObjectiveType.Clear_Eliminate && objective.par1 == sectorIndex ) { sectorIsObjective = true; }	
		}
		
		if ( sectorIsObjective ) { 
		    list = list + "\n<size=14>" + NameFull ( quest, true, true ) + "</size>";
			string[] objectives = GetObjectivesString( quest, playerTrans );
		    // Slots that GetObjectivesString left null still add a bare newline, since
		    // concatenating null yields an empty string.
		    for ( int f = 0; f < objectives.Length; f++ ) { list = list + "\n" + objectives[f]; }
		    list += "\n";
		}
	}

	// A non-empty list gets an extra leading newline; an empty list stays "".
	if ( list != "" ) { list = "\n" + list; }
	return list;

}









// Quest generation -------------------


public static Quest GetQuestForStation( int refCode, int level, int variation, float dificulty, int faction, int rankOverride, System.Random rand ) {
	
	// Starts from the template for refCode and specialises it. level replaces the template level
	// only when positive, variation offsets textIndex so variants read other text entries, and
	// dificulty scales all three reward modifiers.
	Quest quest = GetQuestRef( refCode );
	if ( level > 0 ) { quest.level = level; }
	quest.textIndex += variation;
	// E.g. dificulty 1.5 on an xpRewardMod of 1 gives 1.5. The reward getters read any modifier of
	// 10 or more as a fixed amount, so scaling can push a modifier across that threshold: 8
	// becomes 12.
	quest.xpRewardMod *= dificulty;
	quest.creditsRewardMod *= dificulty;
	quest.repRewardMod *= dificulty;
	quest.faction = (TFaction) faction;
	
	// Faction 0 or below zeroes the reputation modifier, so GetReputationReward yields 0.
	if ( quest.faction <= 0 ) { quest.repRewardMod = 0.0f; }
	
	Quest newQuest = quest;
	newQuest.objectives = new QuestObjective[quest.objectives.Length];
	
	for ( int f = 0; f < quest.objectives.Length; f++ ) {
		QuestObjective tempObjective = quest.objectives[f];
		
		if ( tempObjective.type == QuestObjectiveType.Generate ) {
			
			// GenerateObjective reads par2 as the faction for generated sector (1) and station (2)
			// destinations, so the station's faction is written there before resolution.
			if ( tempObjective.par1 == 1 || tempObjective.par1 == 2 ) {
				tempObjective.par2 = faction;	
			}
		}
		
		newQuest.objectives[f] = tempObjective;

	}

	// Resolves the remaining Generate objectives and rewards; a rankOverride of -1 keeps the
	// template rank.
	newQuest = VerifyGeneratedData ( newQuest, rankOverride, rand );

	return newQuest;
}


/// <summary>
/// Turns placeholder entries into concrete ones in three passes: Generate objectives, the
/// ObtainItem rarity fill-in, then Generate rewards. Other entries are kept as they are. A null
/// rand is replaced by a new System.Random without a given seed, so the results are then not
/// reproducible.
/// </summary>
public static Quest VerifyGeneratedData( Quest newQuest, int rankOverride, System.Random rand ) {
	
	if ( rand == null ) { rand = new System.Random(); }
	
	Quest quest = newQuest;

    // Overrides the rank
	if ( rankOverride != -1 ) {
	    quest.rank = rankOverride;
	}
	
	
	// Solve generated objectives
	quest.objectives = new QuestObjective[newQuest.objectives.Length];
	
	for ( int f = 0; f < newQuest.objectives.Length; f++ ) {
		QuestObjective tempObjective = newQuest.objectives[f];
		
		if ( tempObjective.type == QuestObjectiveType.Generate ) {
			tempObjective = GenerateObjective( tempObjective, rand );
		}
		
		quest.objectives[f] = tempObjective;
	}
	
	// Complete Parameters on objectives
	for ( int f = 0; f < quest.objectives.Length; f++ ) {
		// ObtainItem objectives with par1 3 take par3 from the rarity of item par2 in ItemDB.
		if ( quest.objectives[f].type == QuestObjectiveType.ObtainItem && quest.objectives[f].par1 == 3 ) {
			quest.objectives[f].par3 = ItemDB.GetItem( quest.objectives[f].par2 ).rarity;
		}
	}
	
	// Solve generated rewards
	List<int> avoidRewardIDs = new List<int> ();
	
	quest.rewards = new QuestReward[newQuest.rewards.Length];
	
	int rewardCount = newQuest.rewards.Length;
	bool specialItemCreated = false;
	
	for ( int f = 0; f < rewardCount; f++ ) {
		QuestReward tempReward = newQuest.rewards[f];
		
		if ( tempReward.type == QuestRewardType.Generate ) {
			// rand.Next(1,11) gives 1 to 10, so values 1 and 2 make a 2 in 10 chance per Generate
			// reward of becoming a blueprint. specialItemCreated limits this to one per quest. The
			// blueprint is drawn at quest level + 2, with the rank as drop level.
			if ( !specialItemCreated && rand.Next(1,11) <= 2 ) {
				Blueprint bp = Blueprint.GetRandomBlueprint( -1, quest.level+2, (DropLevel) quest.rank, (int) quest.faction, 30, rand);
				tempReward.type = QuestRewardType.Item;
				// Blueprint rewards are stored as an Item reward with 8 in par1 and the
				// blueprint's item type and ID in par2 and par3.
				tempReward.par1 = 8;
				tempReward.par2 = bp.itemType;
				tempReward.par3 = bp.itemID;
				specialItemCreated = true;
			}
			else {
				// The template's par2 and par3 are passed as rarity and quantity, and the
				// generated reward's par1, the item ID, is recorded for avoidance.
				tempReward = GenerateReward( tempReward, quest, tempReward.par2, tempReward.par3, avoidRewardIDs, rand );
				avoidRewardIDs.Add( tempReward.par1 );
			}
		}

		quest.rewards[f] = tempReward;
	}

	return quest;	
}



/// <summary>
/// Resolves a Generate objective by its par1 kind: 0 hideout coordinates, 1 or 7 a sector, 2 a
/// station in the current sector, 5 a hideout or spawned character to eliminate, 6 a random
/// station, 8 a phenomenon sector. Unlisted kinds, and the station and ruins branches when their
/// lookup returns null, keep the default coordinates objective. Kinds 5 and 8 also change the
/// world: they spawn a character or alter a sector.
/// </summary>
public static QuestObjective GenerateObjective( QuestObjective baseObj, System.Random rand ) {
	
	if ( rand == null ) { rand = new System.Random(); }
	
	if ( baseObj.type != QuestObjectiveType.Generate ) { return baseObj; }

	QuestObjective genObj = new QuestObjective();
	
	
	// Default to GoToRandomCoords -> (GotToCoords placeholder)
	TSector currSector = GameData.data.GetCurrentSector();	
	// The default is a point in the current sector with a 50-unit trigger radius, drawn up to 50
	// units beyond the sector's range on each side. Next's upper bound is exclusive, so max + 50
	// itself is never drawn.
	genObj.type = QuestObjectiveType.GoToCoordenates;
	genObj.par1 = GameData.data.currentSectorIndex;
	genObj.par2 = 50; // trigger radius
	genObj.par3 = rand.Next(currSector.minXRange-50,currSector.maxXRange+50);
	genObj.par4 = rand.Next(currSector.minYRange-50,currSector.maxYRange+50);
	
	
	// Hideout destination
	if ( baseObj.par1 == 0 ) {
		
		int hdIndex;
		Coordenates coords = currSector.GetRandomLocationByType( baseObj.par2, baseObj.par3, out hdIndex, rand );
		
		genObj.type = QuestObjectiveType.GoToCoordenates;
		genObj.par1 = GameData.data.currentSectorIndex;
		genObj.par2 = baseObj.par4;
		// The radius comes from par4, with a minimum of 30.
		if ( genObj.par2 <= 30 ) { genObj.par2 = 30; } // trigger radius
		genObj.par3 = coords.x;
		genObj.par4 = coords.y;
	}

	// Sector destination
	if ( baseObj.par1 == 1 || baseObj.par1 == 7 ) { // Param 2 = faction, Param 3 = min dist, Param 4 = max dist (JUMPS)
	
		int parSect = baseObj.par2; int parFaction = -1;
		// Kind 1 passes par2 as the sector parameter. Kind 7 passes it as the faction and sends -1
		// as the sector parameter. par3 and par4 bound the distance, and the template's condition
		// is passed along.
		if ( baseObj.par1 == 7 ) { parFaction = baseObj.par2; parSect = -1; }
		
		TSector newSector = GameData.data.GetRandomSector( parSect, baseObj.par3, baseObj.par4, baseObj.condition, currSector, parFaction, rand );
		genObj.type = QuestObjectiveType.GoToSector;
		genObj.par1 = newSector.x;
		genObj.par2 = newSector.y;
		genObj.par3 = 0;
		genObj.par4 = 0;
		
		
	}
	
	// Station destination
	if ( baseObj.par1 == 2 ) { // Param 2 = faction, Param 3 = 1 to pass the current station
		
		Station cStation = null;
		// Validate sets inventory, and this method does not call Validate itself. With par3 1, the
		// docked station is passed to GetStation along with the faction.
		if ( baseObj.par3 == 1 ) { cStation = inventory.currStation; }
		
		Station tempStation = currSector.GetStation( baseObj.par2, cStation );
		
		if ( tempStation != null ) {
			genObj.type = QuestObjectiveType.GoToStation;
			genObj.par1 = tempStation.id;
			genObj.par2 = 0;
			genObj.par3 = 0;
			genObj.par4 = 0;
		}
	}
	
	// Suppress Hideout
	if ( baseObj.par1 == 5 ) {
		
		genObj.type = QuestObjectiveType.Clear_Eliminate;
		genObj.par1 = GameData.data.currentSectorIndex;
		
		// par2 0 or 1 picks a random location with arguments 5 and par2. The hdIndex it returns
		// goes into par3, and IsObjectiveCompleted later checks hideouts[par3] for remaining AI
		// characters.
		if ( baseObj.par2 <= 1 ) {
			// Found a hideout
			int hdIndex;
			Coordenates coords = currSector.GetRandomLocationByType(5, baseObj.par2, out hdIndex, rand );
			genObj.par2 = baseObj.par2;
			genObj.par3 = hdIndex;
			genObj.par4 = -1;			
		}
		
		if ( baseObj.par2 == 2 ) {
			// Creates a character
			genObj.par2 = 2;
			// par2 2 creates an AI character at the sector's level and spawns it at clean
			// coordinates found from the player's position. The returned index goes into par3, and
			// IsObjectiveCompleted checks whether that aiChars entry is still alive.
			genObj.par3 = currSector.CreateAICharacter(currSector.level, 0, baseObj.par3, baseObj.par4, 0.4f);
			genObj.par4 = 0;
			Vector2 spawnCoords = currSector.GetCleanCoordenates(true, GameObject.FindGameObjectWithTag("Player").transform.position);
			Vector3 spawnPos = new Vector3(spawnCoords.x, 0f, spawnCoords.y);
			GameManager.instance.SpawnAIChar(spawnPos, genObj.par3);
		}
		
	}
	

	// Random station destination
	if ( baseObj.par1 == 6 ) {
	    // par3 -1 uses the player's level, -2 the current sector's level, and any other value is
	    // the level itself. The range passed is par4 - 3 to par4 + 3, e.g. par4 2 gives -1 to 5;
	    // par4 -2 instead passes -5 and -2.
	    int lvToUse = baseObj.par3 == -1 ? PChar.Char.level : baseObj.par3 == -2 ? currSector.level : baseObj.par3;
	    int leo = baseObj.par4 - 3; 
	    int meo = baseObj.par4 == -2 ? -2 : baseObj.par4 + 3; 
	    Station chosenStation = StationSystem.GetRandomStation( baseObj.par2, lvToUse, leo, meo, 0, currSector, false, 5 );
		
		if ( chosenStation != null ) {
			genObj.type = QuestObjectiveType.GoToStation;
			genObj.par1 = chosenStation.id;
			genObj.par2 = 0;
			genObj.par3 = 0;
			genObj.par4 = 0;
		}
		
	}
	
	// Visit a Cosmic Phenomena
	if ( baseObj.par1 == 8 ) {
		// Ancient ruins: the chosen sector is dimmed, gets an AncientRuin at its main coordinates
		// and has its level adjusted with 30. Its index is saved under the deed
		// AncientRuinsFoundInSectorIndex for the Star Forest branch to reuse.
		if ( baseObj.par2 == 1 ) {// Ancient Ruins
			TSector ancientRuinsSector = GameData.data.GetSectorForQuest(1);
			if ( ancientRuinsSector != null ) {
				ancientRuinsSector.bg.sunRotX = 0;
				ancientRuinsSector.bg.sunRotY = 100;
				ancientRuinsSector.bg.sunIntensity = 0.15f;
				ancientRuinsSector.bg.bgColor.a = 0.03f;
			
				Coordenates coord = ancientRuinsSector.GetMainCoords(true);
                if ( ancientRuinsSector.generalPOI == null ) { ancientRuinsSector.generalPOI = new List<GeneralPOI>(); }
				ancientRuinsSector.generalPOI.Add( new AncientRuin( coord, -1 ) );
				ancientRuinsSector.AdjustLevel(30, true, true, true );
			
				genObj.type = QuestObjectiveType.GoToSector;
				genObj.par1 = ancientRuinsSector.x;
				genObj.par2 = ancientRuinsSector.y;
				genObj.par3 = 0;
				genObj.par4 = 0;
			
				GameData.data.SetDeed("AncientRuinsFoundInSectorIndex", GameData.data.sectors.IndexOf(ancientRuinsSector) );						
			}
		}
		
		if ( baseObj.par2 == 2 ) {// Star Forest
			// A stored value of 0, or one not below the sector count, is ignored, and
			// GetSectorForQuest(2) picks the sector instead; ruins stored at sector index 0 are
			// therefore not reused.
			int forestSectIndex = GameData.data.GetDeedCount("AncientRuinsFoundInSectorIndex");
			TSector ancientRuinsSector;
			if ( forestSectIndex != 0 && forestSectIndex < GameData.data.sectors.Count ) {
				ancientRuinsSector = GameData.data.sectors[forestSectIndex];
			}
			else {
				ancientRuinsSector = GameData.data.GetSectorForQuest(2);
			}
			genObj.type = QuestObjectiveType.GoToSector;
			genObj.par1 = ancientRuinsSector.x;
			genObj.par2 = ancientRuinsSector.y;
			genObj.par3 = 0;
			genObj.par4 = 0;
		}

	}
		

	
	
	return genObj;
}










/// <summary>
/// Index of the first objective of this type, or -1 when none matches or objectives is null.
/// </summary>
public static int GetQuestObjectiveIndex( Quest quest, QuestObjectiveType objectiveType ) {
	
	if ( quest.objectives != null ) {
		for ( int f = 0; f < quest.objectives.Length; f++ ) {
			if ( quest.objectives[f].type == objectiveType ) { return f; }
		}
	}
	
	return -1;
}



/// <summary>
/// Builds one "- " line per objective, in order. A line is grey with the Lang.Get(0,222) label when
/// IsObjectiveCompleted is true, and infoText2-coloured otherwise. Counter objectives show progress
/// from quest.par1 while incomplete.
/// </summary>
public static string[] GetObjectivesString( Quest quest, Transform playerTrans ) {
	Validate ();
	
	// One slot per objective. A NoObjective entry, or a Special objective without text, returns
	// the array early and leaves later slots null.
	string[] objStrings = new string[quest.objectives.Length];

	string objStr = "";
	int objCount = 0;
	bool isCompleted = false;
	
	TSector currSector = GameData.data.GetCurrentSector();

	foreach ( QuestObjective obj in quest.objectives ) {
		
		isCompleted = IsObjectiveCompleted( obj, playerTrans, quest );

		if ( obj.type == QuestObjectiveType.GoToCoordenates ) {
			// par1 is a sector index; the sector's coordinates are appended only when it is not
			// the current sector.
			TSector tempSector = GameData.data.sectors[ obj.par1 ];
			objStr = "- " + Lang.Get(0,223, (obj.par3 + ", " + obj.par4 ) );
			if ( tempSector != currSector ) { 
				objStr = objStr + " " + Lang.Get(0, 243, tempSector.x + ", " + tempSector.y);
			}
		}
		
		if ( obj.type == QuestObjectiveType.GoToSector ) {	
			objStr = "- " + Lang.Get(0, 230, obj.par1 + ", " + obj.par2);
		}
			
		if ( obj.type == QuestObjectiveType.GoToStation ) {
			Station sta = StationSystem.GetStation( obj.par1, true );
			TSector tempSector = GameData.data.sectors[ sta.sectorIndex ];
			objStr = "- " + Lang.Get(0,224, sta.stationName + " [" + sta.level + "]" );
			if ( tempSector != currSector ) { 
				objStr = objStr + " " + Lang.Get(0, 243, tempSector.x + ", " + tempSector.y);
			}
		}
		
		if ( obj.type == QuestObjectiveType.ObtainItem ) {
			GenericCargoItem cItem = new GenericCargoItem(obj.par1, obj.par2, obj.par3);
			string nameStr = cItem.name;
			// Once the objective is completed, the item's rawName is shown in place of name.
			if ( isCompleted ) { nameStr = cItem.rawName; }
			objStr = "- " + Lang.Get(0,225, "(" + obj.par4 + ") " + nameStr );
		}
		
		if ( obj.type == QuestObjectiveType.ReachLevel ) {
			objStr = "- " + Lang.Get(0,231, obj.par1 );
		}
		
		if ( obj.type == QuestObjectiveType.Clear_Eliminate ) {
			TSector tempSector = GameData.data.sectors[ obj.par1 ];
			
			string cleanTypeStr = "";
			if ( obj.par2 <= 1 ) {
				cleanTypeStr = Lang.Get(5, 173 + obj.par2);
				objStr = "- " + Lang.Get(0,233, cleanTypeStr );
			}
			if ( obj.par2 == 2 ) {
				cleanTypeStr = Lang.Get(0,235);
				objStr = "- " + Lang.Get(0,234, cleanTypeStr );		
			}
			if ( tempSector != currSector ) { objStr = objStr + " " + Lang.Get(0, 243, tempSector.x + ", " + tempSector.y); }
		}
		
		if ( obj.type == QuestObjectiveType.ReachReputation ) {
			string facStr = "<b>" + FactionDB.GetFaction( obj.par1 ).factionName + "</b>";
			// The rank label is read from table 5 at 23 plus the rank, e.g. rank 3 reads entry 26.
			string repStr = "<b>" + Lang.Get(5,23+obj.par2) + "</b>";
			
			objStr = "- " + Lang.Get( 0, 237, repStr, facStr );
		}
		
		if ( obj.type == QuestObjectiveType.ScrapItemToImproveTechLevel ) { objStr = "- " + Lang.Get(0,239); }
		if ( obj.type == QuestObjectiveType.NoObjective ) { return objStrings; }
		if ( obj.type == QuestObjectiveType.PilotSpaceship ) { 
			ShipModelData sm = ShipDB.GetModel( obj.par1 );
			objStr = "- " + Lang.Get( 0, 241, sm.modelName ); 
		}
		
		if ( obj.type == QuestObjectiveType.VisitSectors ) {
			int deedCount = GameData.data.GetDeedCount("VisitedUnexploredSector");
			objStr = "- " + Lang.Get(0, 244, obj.par1) + " ("+deedCount+" " + Lang.Get(0, 222) + ")";		
		}
		
		if ( obj.type == QuestObjectiveType.DefeatNPC ) {
			string charName = GameManager.predefinitions.Characters[obj.par1].Name();
			
			// A single target (par2 0 or 1) shows only the name; a count shows "N x name", plus
			// progress from quest.par1 while incomplete.
			if ( obj.par2 <= 1 ) { 
				objStr = "- " + Lang.Get(0, 245, "<b>" + charName + "</b>" );
			}
			else {
				objStr = "- " + Lang.Get(0, 245, "<b>" + obj.par2 + " x " + charName + "</b>" );
				int defCount = quest.par1;
				if ( !isCompleted ) { objStr += " ("+ defCount + " " + Lang.Get(0, 222) + ")"; }
			}		
		}
		
		if ( obj.type == QuestObjectiveType.LevelXTimes ) { objStr = "- " + Lang.Get(0, 246, "<b>" + obj.par1 + "</b>" ); }
		
		if ( obj.type == QuestObjectiveType.TextOnly && obj.par1 == 1 ) { objStr = "- " + Lang.Get(5,407); }

		
		if ( obj.type == QuestObjectiveType.LoadPackage ) {
			Item itm = ItemDB.GetItem( obj.par2 );
			string itmStr = "<b>" + itm.itemName + " #" + obj.par1 + "</b>";
			objStr = "- " + Lang.Get(0, 389, itmStr );				
		}
		
		
		if ( obj.type == QuestObjectiveType.ScavengeDebrisField ) {
			int scDfCount = quest.par1;
			objStr = "- " + Lang.Get(0, 433, "<b>" + obj.par1 + "</b>" );
			if ( !isCompleted ) { objStr += " ("+ scDfCount + " " + Lang.Get(0, 222) + ")"; }
		}


		if ( obj.type == QuestObjectiveType.CraftAnItem ) {
			GenericCargoItem cItem = new GenericCargoItem(obj.par1, obj.par2, obj.par3);
			string cItemName = cItem.name;
			if ( isCompleted ) { cItemName = cItem.rawName; }
			int craftAmount = quest.par1;
			objStr = "- " + Lang.Get(0, 434, "<b>(" + obj.par4 + ")", cItemName + "</b>" );
			if ( !isCompleted ) { objStr += " ("+ craftAmount + " " + Lang.Get(0, 222) + ")"; }
		}


		if ( obj.type == QuestObjectiveType.UpgradeAnItem ) {
			int upgAmount = quest.par1;
			objStr = "- " + Lang.Get(0, 435, "<b>" + obj.par1 + "</b>" );
			if ( !isCompleted ) { objStr += " ("+ upgAmount + " " + Lang.Get(0, 222) + ")"; }
		}


		if ( obj.type == QuestObjectiveType.EquipAnItem ) {
			GenericCargoItem cItem = new GenericCargoItem(obj.par1, obj.par2, obj.par3);
			string cItemName = cItem.name;
			if ( isCompleted ) { cItemName = cItem.rawName; }
			objStr = "- " + Lang.Get(0, 436, "<b>" + cItemName + "</b>" );
		}


		if ( obj.type == QuestObjectiveType.Special ) {
			string specialStr = GetSpecialObjectiveString( obj.par1 );
			if ( specialStr != string.Empty ) { 
				objStr = "- " + specialStr;
			}
			else { return objStrings; 	}
		}
		
		
		if ( obj.type == QuestObjectiveType.ReachKnowledge ) {
			// Knowledge labels lie three entries apart starting at 87, e.g. par1 2 reads entry 93.
			// par1 uses the same skill order as IsObjectiveCompleted.
			string knowledgeStr = Lang.Get(0, 87 + obj.par1 * 3);
			objStr = "- " + Lang.Get(0, 438, knowledgeStr , "<b>" + obj.par2 + "</b>" );
		}

		
		if ( isCompleted ) { 
			objStr = ColorSys.mediumGray + objStr + "</color> - " + ColorSys.infoPos + Lang.Get(0,222) + "!</color>";
		}
		else { 
			objStr = ColorSys.infoText2 + objStr + "</color>";
		}
		
		// objCount equals the loop position here, because every path that reaches this line
		// increments it exactly once.
		objStrings[ objCount ] = objStr;
		objCount++;
	} 
	
	
	return objStrings;
}




/// <summary>
/// Only code 1 has text. Any other code returns empty, and GetObjectivesString then stops at that
/// objective.
/// </summary>
public static string GetSpecialObjectiveString( int code ) {
	string str = string.Empty;
	
	if ( code == 1 ) {
		return Lang.Get(0, 437, "<b>" + GameManager.predefinitions.Characters[0].Name() + "</b>" );
	}
	return str;
}








/// <summary>
/// Draws loot for a Generate reward, retrying while its ID is in avoidIDs. Rank 1 uses the Elite
/// drop level with wave rarity 1. Rank 2 uses Boss with wave rarity 3 and rarity bonus 5 + 250 =
/// 255, or 305 above level 50. A faction of 0 or below forces wave rarity 0.
/// </summary>
public static QuestReward GenerateReward( QuestReward baseRew, Quest quest, int rarity, int qnt, List<int> avoidIDs, System.Random rand ) {

	if ( baseRew.type != QuestRewardType.Generate ) { return baseRew; }

	QuestReward genRew = new QuestReward();
	LootStruct lootItem = new LootStruct();
	
	int rarityBonus = 5; // bonus for high level waves
	int waveRarity = 0;
	DropLevel tempDropLevel = DropLevel.Normal;
	
	// Elite ship increase
	if ( quest.rank == 1 ) { tempDropLevel = DropLevel.Elite; waveRarity = 1; }
	
	// Boss ship increase
	if ( quest.rank == 2 ) { tempDropLevel = DropLevel.Boss; waveRarity = 3; rarityBonus = rarityBonus + 250; if ( quest.level > 50 ) { rarityBonus = rarityBonus + 50;} }
	
	if ( (int)quest.faction <= 0 ) { waveRarity = 0; }

	bool verified = false;
	int gtries = 0;
	int itemLevel = quest.level;

	// At most 30 draws; if every draw repeats an avoided ID, the last one is used anyway.
	while ( !verified && gtries < 30 ) {
		
		lootItem = LootSystem.GenerateLootItem( itemLevel, rarityBonus, true, (int)quest.faction, tempDropLevel, waveRarity, rand );
		verified = true;
		
		// Avoid weapon repreats
		if ( avoidIDs.Contains( lootItem.itemID ) ) { verified = false; }

		gtries++;
		
		// From the 16th draw on, while itemLevel still equals the quest level, the item level
		// rises by one and the rarity bonus drops to 0. Because itemLevel then differs, this
		// happens only once.
		if ( gtries > 15 && itemLevel == quest.level ) { itemLevel++; rarityBonus = 0;  Debug.Log ("Reseting loot rarity booster"); }
		
	}
	
	// rarity -1 takes the loot's own rarity, and qnt is stored in par3 as given. The loot's item
	// type is cast straight to QuestRewardType.
	if ( rarity == -1 ) { rarity = lootItem.rarity; }
	genRew.type = (QuestRewardType) lootItem.itemType;
	genRew.par1 = lootItem.itemID;
	genRew.par2 = rarity;
	genRew.par3 = qnt;
	genRew.par4 = 0;


	return genRew;
}








/// <summary>
/// True when every objective passes IsObjectiveCompleted, and also for a quest with no objectives.
/// </summary>
public static bool IsQuestCompleted( Quest quest, Transform playerTrans ) {
	Validate ();
	
	foreach ( QuestObjective obj in quest.objectives ) { 
		if ( IsObjectiveCompleted( obj, playerTrans, quest ) == false ) { return false; }
	}
	return true;
}


/// <summary>
/// Like IsQuestCompleted, but coordinate, sector and station objectives are skipped, so only the
/// others decide.
/// </summary>
public static bool IsQuestReadyToTurnIn( Quest quest, Transform playerTrans ) {
	Validate ();
	
	foreach ( QuestObjective obj in quest.objectives ) { 
		if ( obj.type == QuestObjectiveType.GoToCoordenates ) { continue; }
		if ( obj.type == QuestObjectiveType.GoToSector ) { continue; }
		if ( obj.type == QuestObjectiveType.GoToStation ) { continue; }
		if ( IsObjectiveCompleted( obj, playerTrans, quest ) == false ) { return false; }
	}
	return true;

}


/// <summary>
/// An objective flagged completed passes at once; otherwise its type decides what is checked
/// against live game state. Several types compare the counter in questRef.par1 with a target, so a
/// quest keeps one such counter. Unmatched types and failed checks return false.
/// </summary>
public static bool IsObjectiveCompleted( QuestObjective obj, Transform playerTrans, Quest questRef ) {
	Validate ();
	
	if ( obj.completed ) { return true; }
	
	// Arrive at coordinates
	if ( obj.type == QuestObjectiveType.GoToCoordenates ) {
		if ( GameData.data.currentSectorIndex == obj.par1 ) {
			// Distance is measured in the horizontal plane, player x/z against par3/par4, and must
			// be strictly below the radius par2. A player at x 110, z 200 and a target at 100, 230
			// are about 31.6 apart, inside a radius of 50. This only counts while in sector par1.
			if ( Vector2.Distance ( new Vector2(playerTrans.position.x, playerTrans.position.z),  new Vector2(obj.par3,obj.par4) ) < obj.par2 ) { ; 
				return true;
			}
		}
	}
	
	// Arrive at a sector
	if ( obj.type == QuestObjectiveType.GoToSector ) {
		TSector currSector = GameData.data.GetCurrentSector();
		if ( currSector.x == obj.par1 && currSector.y == obj.par2 ) { return true; }
	}
	
	// Dock at a station
	if ( obj.type == QuestObjectiveType.GoToStation ) {
		if ( inventory.currStation != null ) {
			if ( inventory.currStation.id == obj.par1 ) { return true; }
		}
	}
	
	// Obtain an item
	if ( obj.type == QuestObjectiveType.ObtainItem ) {
		CargoSystem cargoSys = playerTrans.GetComponent<CargoSystem>();
		
		int stationID = -1;
		// When docked, the count uses the current station's ID and the in-station flag, otherwise
		// station -1. The objective passes once the count reaches par4.
		bool isAtStation = inventory.inStation;
		if ( isAtStation ) { stationID = inventory.currStation.id; }
		int currCount = cargoSys.CheckCargoItemQuantity( obj.par1, obj.par2, stationID, isAtStation );
	
		if ( currCount >= obj.par4 ) { 
			return true; 
		}
	}
	
	// Check Level
	if ( obj.type == QuestObjectiveType.ReachLevel ) {
		if ( PChar.Char.level >= obj.par1 ) { return true; }
	}
	
	// Check Suppression
	if ( obj.type == QuestObjectiveType.Clear_Eliminate ) {
		TSector tempSector =  GameData.data.sectors[ obj.par1 ];
		// Checked only while the player is in the objective's sector; elsewhere it stays
		// incomplete.
		if ( GameData.data.currentSectorIndex == obj.par1 ) {
			
			if ( obj.par2 <= 1 ) {
				if ( tempSector.hideouts[obj.par3].aiChars.Count == 0 ) { return true; }
			}
			if ( obj.par2 == 2 ) {
				if ( !tempSector.aiChars[obj.par3].alive ) { return true; }
			}
		}
	}
	
	// Reach reputation
	if ( obj.type == QuestObjectiveType.ReachReputation ) {
		if ( PChar.GetRepRank( obj.par1 ) >= obj.par2 ) { return true; }
	}
	
	// Scrap item to improve tech level
	if ( obj.type == QuestObjectiveType.ScrapItemToImproveTechLevel ) { 
		if ( questRef.par1 >= 1 ) { return true; }
	}
	
	
	if ( obj.type == QuestObjectiveType.NoObjective ) { return true; }
	

	// Pilot a specific spaceship
	if ( obj.type == QuestObjectiveType.PilotSpaceship ) { 
		if ( playerTrans.GetComponent<SpaceShip>().stats.modelData.id == obj.par1 ) { return true; }
	}

	// Visit X unexplored sectors
	if ( obj.type == QuestObjectiveType.VisitSectors ) { 
		int deedCount = GameData.data.GetDeedCount("VisitedUnexploredSector");
		if ( deedCount >= obj.par1 ) { return true; }			
	}
	
	
	// Defeat a certain NPC
	if ( obj.type == QuestObjectiveType.DefeatNPC ) {
		if ( obj.par2 <= 1 ) {
			bool isDefeated = !GameManager.predefinitions.Characters[obj.par1].alive;
			if ( isDefeated ) { return true; }
		}
		else {
			int defCount = questRef.par1;
			if ( defCount >= obj.par2 ) { return true; }
		}
	}
	
	// Level X times
	if ( obj.type == QuestObjectiveType.LevelXTimes ) { 
		int lvCount = questRef.par1;
		if ( lvCount >= obj.par1 ) { return true; }
	}

	
	// Load-up a package (taking into account that users can switch between hulls to sell / buy
	if ( obj.type == QuestObjectiveType.LoadPackage ) {
		CI_Data_Package packRef =  new CI_Data_Package( obj.par1 );
		CargoSystem cSys = playerTrans.GetComponent<CargoSystem>();
		int stationID = -1;
		if ( inventory.inStation ) { stationID = inventory.currStation.id; }
		// Looks for one item of type 3 with ID par2 matching package par1, first at the docked
		// station, then with station -1 if not found there. A result of 0 or more counts as found,
		// and this branch returns directly.
		bool foundPkg = cSys.ExistCargoItem(3, obj.par2, 1, stationID, packRef ) >= 0;
		if ( !foundPkg && stationID != -1 ) { foundPkg = cSys.ExistCargoItem(3, obj.par2, 1, -1, packRef ) >= 0; }
		return foundPkg;
	}
	
	
	// Scavenge debris field (X amount)
	if ( obj.type == QuestObjectiveType.ScavengeDebrisField ) { 
		int scDfCount = questRef.par1;
		if ( scDfCount >= obj.par1 ) { return true; }		
	}
	
	
	// Craft a new item (X times)
	if ( obj.type == QuestObjectiveType.CraftAnItem ) {
		int craftAmount = questRef.par1;
		if ( craftAmount >= obj.par4 ) { return true; }
	}
	
	
	// Upgrade an item (X times)
	if ( obj.type == QuestObjectiveType.UpgradeAnItem ) {
		int upgAmount = questRef.par1;
		if ( upgAmount >= obj.par1 ) { return true; }
	}


	// Equip an item
	if ( obj.type == QuestObjectiveType.EquipAnItem ) {
		if ( questRef.par1 >= 1 ) { return true; }
	}
	
	
	// Special case objectives
	if ( obj.type == QuestObjectiveType.Special ) {
		if ( questRef.par1 >= 1 ) { return true; }
	}
	
	
	// Reach Knowledge Type
	if ( obj.type == QuestObjectiveType.ReachKnowledge ) {
		
		// par1 0 to 4 select tech level, space pilot, fleet commander, geology and explorer; other
		// values never pass.
		if ( obj.par1 == 0 ) { if ( PChar.TechLevel() >= obj.par2 ) { return true; } }
		if ( obj.par1 == 1 ) { if ( PChar.SpacePilot() >= obj.par2 ) { return true; } }
		if ( obj.par1 == 2 ) { if ( PChar.FleetCommander(true) >= obj.par2 ) { return true; } }
		if ( obj.par1 == 3 ) { if ( PChar.Geology(true) >= obj.par2 ) { return true; } }
		if ( obj.par1 == 4 ) { if ( PChar.Explorer(true) >= obj.par2 ) { return true; } }
	}
	
	return false;
}





/// <summary>
/// A modifier of 10 or more is a fixed XP amount. Below that it scales level * 100 + 150, e.g.
/// level 10 with 1.5 gives (1000 + 150) * 1.5 = 1725. Either result is capped at the player's
/// maxQuestXp.
/// </summary>
public static int GetXpReward( Quest quest ) {
	int xpReward = 0;
	
	if ( quest.xpRewardMod >= 10.0f ) { xpReward = (int) quest.xpRewardMod; }
	else { 	xpReward = (int) ( ( quest.level * levelXpReward + fixedXpReward ) * quest.xpRewardMod ); }

	if ( xpReward > PChar.Char.maxQuestXp ) { xpReward = PChar.Char.maxQuestXp; }

	return xpReward;
}


/// <summary>
/// Same fixed-or-formula rule with level * 60 + 100. In game mode 2 the formula result is doubled:
/// level 10 with modifier 1 gives 700, or 1400. Fixed amounts are not doubled, and no cap applies.
/// </summary>
public static int GetCreditsReward( Quest quest ) {
	if ( quest.creditsRewardMod >= 10.0f ) { return (int) quest.creditsRewardMod;	}
    
    float gameDifficultyMod = GameData.data.gameMode == 2 ? 2 : 1;
	return (int) ( ( quest.level * levelCreditsReward + fixedCreditsReward ) * quest.creditsRewardMod * gameDifficultyMod );
}


/// <summary>
/// Formula level * 5 + 80 times the modifier, with fixed amounts and formula results both capped at
/// 200. Level 10 with 1.0 gives 130; level 30 gives 230, which is cut to 200.
/// </summary>
public static int GetReputationReward( Quest quest ) {
	int repReward = 0;
	
	if ( quest.repRewardMod >= 10.0f ) { repReward = (int) quest.repRewardMod; }
	else { 	repReward = (int) ( ( quest.level * levelRepReward + fixedRepReward ) * quest.repRewardMod ); }
	
	if ( repReward > 200 ) { repReward = 200; } 

	return repReward;
}



/// <summary>
/// Reorders the given list in place by pairwise swaps and returns the same instance. For each slot
/// f, a later quest g is swapped into f when g is local, or when g is special and f holds a local
/// quest. Quests of the same type also swap, so order within a type is not kept.
/// </summary>
public static List<Quest> SortQuestList( List<Quest> list ) {
	
	for ( int f = 0; f < list.Count - 1; f++ ) {
		for ( int g = f + 1; g < list.Count; g++ ) {
			if ( list[g].type == QuestType.LocalQuest || ( list[g].type == QuestType.SpecialQuest && list[f].type == QuestType.LocalQuest) ) {
				Quest tempQuest = list[f]; list[f] = list[g]; list[g] = tempQuest;
			}
		}	
	}
	
	return list;
}







}
