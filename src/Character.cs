/*
 * Holds the saved character data for the player and the base type it extends: stat modifiers, six
 * knowledge tracks with countdown counters, perks, skills, blueprints, mercenaries and quests.
 * BaseCharacter turns raw levels into numbers: XP thresholds, relevance ranks, and knowledge
 * advancement that can grant perks through PerkDB. PlayerCharacter adds skill-point bookkeeping,
 * blueprint progress and sorting, fleet queries by docking state, and quest lists. Quests get ids
 * from increasing counters, and finishing a quest moves its refCode into completedQuestRefCode,
 * which eligibility checks read. ResetCharacterBaseValues zeroes the float modifiers and recreates
 * the equipment and buff lists; the knowledge levels and perks are left as they are.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shared character data; PlayerCharacter extends it, and it is marked Serializable so its public
/// fields can be saved.
/// </summary>
[System.Serializable]
public class BaseCharacter
{
	public string name = "Character";
	public string nickname = "";
	/// <summary>
	/// Index passed to PortraitDB.Get by GetImage.
	/// </summary>
	public int imgIndex;			// Character portrait
	public int level = 1;			// Character level
	
	// Stats
	public float speed;			// Movement speed mod (ex: 0.5 = 50% faster, -0.5 = -50%)
	public float agility;			// Rotation speed mod (ex: 0.1 = 10% faster, 1.0 = 100%) 
	public float xpMod;			// XP gain mod (ex: 0.1 = 10%, 2 = 200%)
	/// <summary>
	/// These modifiers and the XP mods below are zeroed by ResetCharacterBaseValues; the integer
	/// knowledge levels are not.
	/// </summary>
	public float shipDmgToleranceMod;
	public float stationDmgToleranceMod;
	public float techLevelXpMod;
	/// <summary>
	/// Knowledge track index 1 in KnowledgeUp and HasAnyKnowledgeIn; techLevel is 0, fleetCommander
	/// 2, leadership 3, geology 4 and explorer 5.
	/// </summary>
	public int fighterPilot;
	public float spacePilotXpMod;
	public int fleetCommander;
	public float fleetCommanderXpMod;
	public int leadership;
	public float leadershipXpMod;
	public int explorer;
	public float explorerXpMod;
	public int geology;
	public float geologyXpMod;
	public int marketInsight;

	// Knowledge Levels
	public int techLevel = 1;
	/// <summary>
	/// Each Count is a countdown: KnowledgeUp subtracts points and raises the matching level when
	/// it reaches zero or below, then refills it to the new level times 6, capped at 100, or 60 in
	/// game mode 2.
	/// </summary>
	public int techLevelCount = 6;
	public int fighterPilotCount = 6;
	public int fleetCommanderCount = 6;
	public int leadershipCount = 6;
	public int explorerCount = 6;
	/// <summary>
	/// Geology starts with a shorter countdown than the other tracks, so its first level comes
	/// sooner.
	/// </summary>
	public int geologyCount = 2;
		
	// List of perks
	public List<CharPerk> perks;
	
	// Field is NotSerialized because we don't want to overwrite the hard-coded values of the characters anyway
 	[NonSerialized]public List<int> builtInEquipment;
	/// <summary>
	/// Like builtInEquipment, this has no initializer and is not serialized, so it stays null until
	/// AddPassiveBuff or ResetCharacterBaseValues creates it.
	/// </summary>
	[NonSerialized] public List<int> passiveBuff;
	
	public void AddBuiltInEquipment(int equipmentID)
	{
		// Created on first use because the field may still be null; duplicate ids are appended,
		// not merged.
		if (builtInEquipment == null)
			builtInEquipment = new List<int>();
		builtInEquipment.Add(equipmentID);
	}

	public void AddPassiveBuff(int passiveBuffID)
	{
		if (passiveBuff == null)
			passiveBuff = new List<int>();
		passiveBuff.Add(passiveBuffID);
	}

	/// <summary>
	/// PlayerCharacter overrides this to wrap the name in a level-based color tag.
	/// </summary>
	public virtual string Name()
	{
		return name;
	}
	
	public void SetNickname(string str)
	{
		nickname = str;
	}
	
	/// <summary>
	/// Linear scan of perks; returns false when the list is null or empty.
	/// </summary>
	public bool HasPerk(int perkID)
	{
		if (perks != null)
			for (int i = 0; i < perks.Count; i++)
				if (perks[i].perkID == perkID)
					return true;
		return false;
	}
	
	/// <summary>
	/// Total XP needed to reach lvl. Level 1 is special-cased because the formula gives -1 there.
	/// Example: lvl 3 gives 2*1000 + 16*1.3 - 1 = 2019.8, cast down to 2019; lvl 11 gives 10000 +
	/// 13000 - 1 = 22999.
	/// </summary>
	public int GetlevelEXP(int lvl)
	{
		if (lvl == 1) return 0;
		return (int)((lvl - 1) * 1000 + Mathf.Pow(lvl-1, 4) * 1.3f - 1);
	}
		
	/// <summary>
	/// Returns statLevel minus 5 unless 75% of statLevel is lower, which happens only above 20.
	/// Example: 12 gives 7, 40 gives 30. Small levels can give a negative result, since nothing
	/// clamps it here.
	/// </summary>
	public int GetMinimumRelevantLevel(int statLevel)
	{
		int lowLvlLimit = statLevel - 5;
		if ((float)statLevel * 0.75f < (float)lowLvlLimit)
			lowLvlLimit = (int)((float)statLevel * 0.75f);
		return lowLvlLimit;
	}
	
	/// <summary>
	/// Ranks how compareLevel sits against a window below statLevel, adds flatBonus, scales by 1 +
	/// finalMod and rounds. At max level it returns 0 before any bonus is applied.
	/// </summary>
	public int GetRelevantLevelRank(int statLevel, int compareLevel, int flatBonus, float finalMod, bool clamped = false)
	{
		int levelRank = 0;

		// At max level there is no relevant rank
		if (statLevel >= PChar.maxLevel)
			return 0;
		
		// Up to level 20 the window starts 5 levels below. Example: statLevel 10 and compareLevel
		// 7 give 7 - 5 + 1 = 3, and the rank is clamped to 0..8.
		if (statLevel <= 20)
		{
			int lowLvlLimit = statLevel - 5;
			if (lowLvlLimit < 0) lowLvlLimit = 0;
			
			levelRank = compareLevel - lowLvlLimit + 1;
			levelRank = Mathf.Clamp(levelRank, 0, 8);
		}
		else
		{
			// Above 20 the window runs from 75% of statLevel up to statLevel and is cut into 20%
			// steps. Example: statLevel 40 gives a window of 30 to 40, so compareLevel 35 is 0.5
			// and rank 3, and 46 is 1.6 and rank 8.
			float lowLvlLimit = (float)statLevel * 0.75f;
			float matchWindow = (float)statLevel * (1.0f - 0.75f);
			float compLevelPercent = ((float)compareLevel - lowLvlLimit) / matchWindow;
			
			// Relevant ranks always cap out at 8
			if (compLevelPercent < 0) levelRank = 0;
			else if (compLevelPercent <= 0.2f) levelRank = 1;
			else if (0.2f < compLevelPercent && compLevelPercent <= 0.4f) levelRank = 2;
			else if (0.4f < compLevelPercent && compLevelPercent <= 0.6f) levelRank = 3;
			else if (0.6f < compLevelPercent && compLevelPercent <= 0.8f) levelRank = 4;
			else if (0.8f < compLevelPercent && compLevelPercent <= 1f) levelRank = 5;
			else if (1f < compLevelPercent && compLevelPercent <= 1.2f) levelRank = 6;
			else if (1.2f < compLevelPercent && compLevelPercent <= 1.4f) levelRank = 7;
			else if (1.4f < compLevelPercent) levelRank = 8;
		}
		// Example: rank 3, flatBonus 1 and finalMod 0.25 give 5. Mathf.RoundToInt sends exact
		// halves to the even number, and the result can exceed 8 once bonuses are added.
		int relLevel = Mathf.RoundToInt((levelRank + flatBonus) * (1 + finalMod));
		return clamped ? GetRelevantLevelRankClamped(relLevel) : relLevel;
	}

	/// <summary>
	/// Compresses the wider rank scale: 0 to 2 pass through unchanged, 3 and 4 become 3, 5 and 6
	/// become 4, and 7 or more become 5.
	/// </summary>
	public int GetRelevantLevelRankClamped(int relLevel)
	{
		// Returns relLevel between 0-5

		int relLevelClamped = relLevel;
		if (relLevel == 3 || relLevel == 4)
			relLevelClamped = 3;
		if (relLevel == 5 || relLevel == 6)
			relLevelClamped = 4;
		if (relLevel == 7 || relLevel >= 8)
			relLevelClamped = 5;

		return relLevelClamped;
	}

	public Sprite GetImage()
	{
		return PortraitDB.Get(imgIndex);
	}
	
	/// <summary>
	/// True if any knowledge track other than the one at ignoreKnowledge has reached value. The
	/// indices match the KnowledgeUp modes.
	/// </summary>
	bool HasAnyKnowledgeIn (int value, int ignoreKnowledge)
	{
		if (ignoreKnowledge != 0)
			if (techLevel >= value)
				return true;
		if (ignoreKnowledge != 1)
			if (fighterPilot >= value)
				return true;
		if (ignoreKnowledge != 2)
			if (fleetCommander >= value)
				return true;
		if (ignoreKnowledge != 3)
			if (leadership >= value)
				return true;
		if (ignoreKnowledge != 4)
			if (geology >= value)
				return true;
		if (ignoreKnowledge != 5)
			if (explorer >= value)
				return true;
		return false;
		
	}

	/// <summary>
	/// Applies value points to one track and returns true only when that track gains a level. A
	/// single call raises at most one level and drops any overshoot. Example: techLevel 3 with
	/// count 2 and value 5 gives count -3, so techLevel becomes 4 with count 24. An unknown mode,
	/// or a track at max level, changes nothing and returns false.
	/// </summary>
	public bool KnowledgeUp(int mode, int value)
	{
		int defChanceMod = 100;
		// Game mode 2 lowers the countdown cap. Example: at level 11, 66 is cut to 60 there, while
		// the normal cap of 100 first applies at level 17, where 102 is cut to 100.
		if (GameData.data.gameMode == 2)
			defChanceMod = 60;
		
		if (mode == 0 && techLevel < PChar.maxLevel)
		{
			techLevelCount -= value;
			if (techLevelCount <= 0)
			{
				techLevel++;
				techLevelCount = techLevel * 6;
				if (techLevelCount > defChanceMod)
					techLevelCount = defChanceMod;
				
				// The perk is granted only when this track reaches 25 and no other track is
				// already at 25 or more. Leadership, mode 3, grants no perk.
				if (techLevel == 25 && !HasAnyKnowledgeIn (25, 0))
					PerkDB.AcquirePerk(318);	// Skill Crazy

				return true;
			}
		}
		else if (mode == 1 && fighterPilot < PChar.maxLevel)
		{
			fighterPilotCount -= value;
			if (fighterPilotCount <= 0)
			{
				fighterPilot++;
				fighterPilotCount = fighterPilot * 6;
				if (fighterPilotCount > defChanceMod)
					fighterPilotCount = defChanceMod;
				
				if (fighterPilot == 25 && !HasAnyKnowledgeIn (25, 1))
					PerkDB.AcquirePerk(319);	// Skill Crazy
				
				return true;
			}
		}
		else if (mode == 2 && fleetCommander < PChar.maxLevel)
		{
			fleetCommanderCount -= value;
			if (fleetCommanderCount <= 0)
			{
				fleetCommander++;
				fleetCommanderCount = fleetCommander * 6;
				if (fleetCommanderCount > defChanceMod)
					fleetCommanderCount = defChanceMod;
				
				if (fleetCommander == 25 && !HasAnyKnowledgeIn (25, 2))
					PerkDB.AcquirePerk(320);	// Skill Crazy
				
				return true;
			}
		}
		else if (mode == 3 && leadership < PChar.maxLevel)
		{
			leadershipCount -= value;
			if (leadershipCount <= 0)
			{
				leadership++;
				leadershipCount = leadership * 6;
				if (leadershipCount > defChanceMod)
					leadershipCount = defChanceMod;
				
				return true;
			}
		}
		else if (mode == 4 && geology < PChar.maxLevel)
		{
			geologyCount -= value;
			if (geologyCount <= 0)
			{
				geology++;
				geologyCount = geology * 6;
				if (geologyCount > defChanceMod)
					geologyCount = defChanceMod;
				
				if (geology == 25 && !HasAnyKnowledgeIn (25, 4))
					PerkDB.AcquirePerk(321);	// Skill Crazy
				
				return true;
			}
		}
		else if (mode == 5 && explorer < PChar.maxLevel)
		{
			explorerCount -= value;
			if (explorerCount <= 0)
			{
				explorer++;
				explorerCount = explorer * 6;
				if (explorerCount > defChanceMod)
					explorerCount = defChanceMod;
				
				if (explorer == 25 && !HasAnyKnowledgeIn (25, 5))
					PerkDB.AcquirePerk(322);	// Skill Crazy
				
				return true;
			}
		}	
		
		return false;
	}
	
	/// <summary>
	/// Fraction of the current level's countdown already spent. Only modes 0, 1, 2, 4 and 5 are
	/// matched; any other mode, or a track at max level, leaves count at 0 and returns 0. Example:
	/// fighterPilot 4 with 6 left gives 1 - 6/24 = 0.75.
	/// </summary>
	public float GetKnowledgeProgress(int mode)
	{
		int count = 0;
		int chanceMod = 0;
		if (mode == 0 && techLevel < PChar.maxLevel)
		{
			count = techLevel * 6;
			chanceMod = techLevelCount;
		}
		else if (mode == 1 && fighterPilot < PChar.maxLevel)
		{
			count = fighterPilot * 6;
			chanceMod = fighterPilotCount;
		}
		else if (mode == 2 && fleetCommander < PChar.maxLevel)
		{
			count = fleetCommander * 6;
			chanceMod = fleetCommanderCount;
		}
		else if (mode == 4 && geology < PChar.maxLevel)
		{
			count = geology * 6;
			chanceMod = geologyCount;
		}
		else if (mode == 5 && explorer < PChar.maxLevel)
		{
			count = explorer * 6;
			chanceMod = explorerCount;
		}
		
		if (count > 100)
			count = 100;
		
		if (count == 0 || chanceMod == 0)
			return 0f;
		
		return Mathf.Clamp((1f - (float)chanceMod / (float)count), 0f, 1f);
	}
	
	/// <summary>
	/// Fraction of the current level's countdown that points would cover. It is not clamped, so it
	/// can exceed 1. Example: geology 4 and 12 points give 12/24 = 0.5.
	/// </summary>
	public float GetKnowledgeProgressWithPoints(int mode, int points)
	{
		int count = 0;
		if (mode == 0 && techLevel < PChar.maxLevel)
		{
			count = techLevel * 6;
		}
		else if (mode == 1 && fighterPilot < PChar.maxLevel)
		{
			count = fighterPilot * 6;
		}
		else if (mode == 2 && fleetCommander < PChar.maxLevel)
		{
			count = fleetCommander * 6;
		}
		else if (mode == 4 && geology < PChar.maxLevel)
		{
			count = geology * 6;
		}
		else if (mode == 5 && explorer < PChar.maxLevel)
		{
			count = explorer * 6;
		}
		
		if (count > 100)
			count = 100;
		
		if (count == 0)
			return 0f;
		
		return (float)points / (float)count;
	}
	
	/// <summary>
	/// Zeroes every float modifier and marketInsight and replaces both id lists with empty ones;
	/// level, knowledge levels and perks are untouched.
	/// </summary>
	public virtual void ResetCharacterBaseValues()
	{
		speed = 0f;
		agility = 0f;
		shipDmgToleranceMod = 0f;
		stationDmgToleranceMod = 0f;
		xpMod = 0f;
		marketInsight = 0;
		techLevelXpMod = 0;
		spacePilotXpMod = 0;
		leadershipXpMod = 0;
		fleetCommanderXpMod = 0;
		geologyXpMod = 0;
		explorerXpMod = 0;
		builtInEquipment = new List<int>();
		passiveBuff = new List<int>();
	}
}

/// <summary>
/// Player-specific data; the constructor allocates the skill arrays, and the remaining fields rely
/// on initializers or are filled elsewhere.
/// </summary>
[System.Serializable]
public class PlayerCharacter : BaseCharacter
{
	// XP
	public float currXP;		// Current character XP
	/// <summary>
	/// LevelUP adds one per level, and ResetSkills sets it to level times 3.
	/// </summary>
	public int skillPoints = 10;
	/// <summary>
	/// ResetSkills spends one, never going below 0; LevelUP grants one every 20 levels.
	/// </summary>
	public int resetSkillsPoints = 100;
	public int[] SK;			// Skill array
	public int[] exclusiveGroup;	// Keep track of exclusive groups (only one skill of the same group can be used at the same time)

	// Changing this requires improvements to shops and also merc waves
	public float creditLootMod;		// Player earned credits mod
	/// <summary>
	/// Cleared together with creditLootMod by the ResetCharacterBaseValues override.
	/// </summary>
	public float reputationMod;
	
	// Active Passives
	public int[] passive;		// Active character passives

	// Reputation
	public Reputation rep;
	/// <summary>
	/// SetTradeCodex and GetTradeCodex recreate this if it is null.
	/// </summary>
	public TradeCodex codex = new TradeCodex();
	public int asteroidAnalyzer = 0;
	
	// Per instructional material seen in the game, contains whether something was seen yes or no each
	public byte[] tutorialSeen;

	/// <summary>
	/// Buckets filled by AddXpCount and reported by GetXpCount.
	/// </summary>
	public float[] xpCount = new float[6];

	public float lastFiveMinuteCheckTime;

	// Blueprints
	public List<Blueprint> blueprints;

	// Quests
	public List<Quest> activeQuests = new List<Quest>();
	public List<Quest> chainQuests = new List<Quest>();
		
	/// <summary>
	/// Ids start at 1 and only grow; chain quests use their own counter, nextChainQuestID.
	/// </summary>
	public int nextQuestID = 1;
	public int nextChainQuestID = 1;

	/// <summary>
	/// Example: level 10 gives 10*250 + 150 = 2650.
	/// </summary>
	public int maxQuestXp
	{
		get { return level * 250 + 150; }
	}

	// Turret stats based on character stats
	public int[] energyLevels = new int[3];		// The levels of energy in wardens, envelopers and restoratives
	
	// Tutorial windows
	public bool showTutorial = true;
	
	/// <summary>
	/// Returns 0 both for an unknown blueprint and for one still below level 1.
	/// </summary>
	public int GetBlueprintLevel(int itemType, int itemID)
	{
		if (blueprints == null)
			return 0;
		
		Blueprint bp = GetBlueprint(itemType, itemID, true);
		if (bp == null)
			return 0;
		
		return bp.level;
	}
	
	/// <summary>
	/// First entry that matches both type and id. With knownOnly, entries with some progress but a
	/// level below 1 count as missing.
	/// </summary>
	public Blueprint GetBlueprint(int itemType, int itemID, bool knownOnly = false)
	{
		if (blueprints == null)
			return null;
			
		Blueprint bp = blueprints.Find(x => x.itemType == itemType && x.itemID == itemID);
		if (bp == null)
			return null;
		
		if (!knownOnly)
			return bp;
		
		if (bp.level < 1)
			return null;
		
		return bp;
	}

	public bool HasBlueprintMaxed(int itemType, int itemID)
	{
		if (blueprints == null)
			return false;
		
		Blueprint bp = GetBlueprint(itemType, itemID, true);
		if (bp == null)
			return false;
		
		return bp.atMaxLevel;
	}
	
	public bool HasBlueprintMaxed(Blueprint bp)
	{
		return HasBlueprintMaxed(bp.itemType, bp.itemID);
	}
	
	/// <summary>
	/// Adds progress to a blueprint, creating it if needed, and returns whether a level-up message
	/// was sent. A new blueprint only messages if its progress is at least 1 after truncation, so
	/// 0.7 stays silent.
	/// </summary>
	public bool AddBlueprint(int itemType, int itemID, float progressToAdd)
	{
		if (blueprints == null)
			blueprints = new List<Blueprint>();
		
		Blueprint bp = GetBlueprint(itemType, itemID, false);
		int maxLevel = 1;
		bool sendMessage;
		if (bp == null)
		{
			// New blueprint known
			blueprints.Add(new Blueprint(itemType, itemID, progressToAdd));
			sendMessage = ((int)progressToAdd > 0);
		}
		else
		{
			int oldLevel = bp.level;
			// A maxed blueprint returns here, before the crafting window refresh below.
			if (bp.atMaxLevel)
				return false;
			
			// Blueprint progress, diminish returns based on level
			bp.progress += (progressToAdd / Mathf.Pow(1.5f, oldLevel));
			// Messages only on a level gain, and after level 1 only for multi-level blueprints.
			sendMessage = (bp.level > oldLevel && (oldLevel == 0 || bp.hasMultiLevel));
			maxLevel = bp.level;
		}
		
		// The list is only re-sorted when a message is sent, and only while in game.
		if (sendMessage && GameManager.instance.inGame)
		{
			SortBlueprints();
			GenericCargoItem item = new GenericCargoItem(itemType, itemID, maxLevel, null, null, null, null);
			string str = Lang.Get(5, 359, "<b>" + item.name + "</b>");
			SideInfo.AddMsg(str);
			InfoPanelControl.inst.ShowWarning(str, 2, true);
		}
		
		// Refreshes the crafting window if one exists.
		if (BlueprintCrafting.inst != null)
			BlueprintCrafting.inst.RefreshBlueprints();
		
		return sendMessage;
	}
	
	/// <summary>
	/// Pairwise exchange sort over all pairs, O(n squared). It swaps on a lower itemType; within
	/// type 1 on lower weapon itemLevel, then on lower damage at equal level; within type 2 on
	/// higher equipment type, then on the first effect's type; within type 3 on higher item type,
	/// then on lower itemLevel. Weapon ids index weaponList directly.
	/// </summary>
	public void SortBlueprints()
	{
		if (blueprints == null)
			return;
			
		List<TWeapon> weapons = GameData.data.weaponList;

		for (int j = 0; j < blueprints.Count - 1; j++)
		{
			for (int i = j + 1; i < blueprints.Count; i++)
			{
				if (blueprints[j].itemType > blueprints[i].itemType)
				{
					Blueprint tempStorage = blueprints[j];
					blueprints[j] = blueprints[i];
					blueprints[i] = tempStorage;
				}
				
				if (blueprints[j].itemType == blueprints[i].itemType)
				{
					if (blueprints[j].itemType == 1)
					{
						TWeapon w1 = weapons[blueprints[j].itemID];
						TWeapon w2 = weapons[blueprints[i].itemID];
						if (w1.itemLevel < w2.itemLevel)
						{
							Blueprint tempStorage = blueprints[j];
							blueprints[j] = blueprints[i];
							blueprints[i] = tempStorage;
						}
						if (w1.itemLevel == w2.itemLevel && w1.damage < w2.damage)
						{
							Blueprint tempStorage = blueprints[j];
							blueprints[j] = blueprints[i];
							blueprints[i] = tempStorage;
						}
					}
					if (blueprints[j].itemType == 2)
					{
						Equipment e1 = EquipmentDB.GetEquipment(blueprints[j].itemID);
						Equipment e2 = EquipmentDB.GetEquipment(blueprints[i].itemID);
						if (e1.type > e2.type)
						{
							Blueprint tempStorage = blueprints[j];
							blueprints[j] = blueprints[i];
							blueprints[i] = tempStorage;
						}
						if (e1.type == e2.type && e1.effects[0].type > e2.effects[0].type)
						{
							Blueprint tempStorage = blueprints[j];
							blueprints[j] = blueprints[i];
							blueprints[i] = tempStorage;
						}
					}
					if (blueprints[j].itemType == 3)
					{
						Item i1 = ItemDB.GetItem(blueprints[j].itemID);
						Item i2 = ItemDB.GetItem(blueprints[i].itemID);
						if (i1.type > i2.type)
						{
							Blueprint tempStorage = blueprints[j];
							blueprints[j] = blueprints[i];
							blueprints[i] = tempStorage;
						}
						if (i1.type == i2.type && i1.itemLevel < i2.itemLevel)
						{
							Blueprint tempStorage = blueprints[j];
							blueprints[j] = blueprints[i];
							blueprints[i] = tempStorage;
						}
					}
				}
			}
		}
		
	}

	// --- MERCENARIES ---
	public List<AIMercenaryCharacter> mercenaries;	// Pirate Fleet
	
	/// <summary>
	/// Allocates 49 skill slots, 5 passives and 6 exclusive groups. Perks, blueprints and rep are
	/// not created here.
	/// </summary>
	public PlayerCharacter(string newName)
	{
		name = newName;
		SK = new int[49];
		passive = new int[5];
		exclusiveGroup = new int[6];
		mercenaries = new List<AIMercenaryCharacter>();
		activeQuests = new List<Quest>();
		completedQuestRefCode = new List<int>();
	}
	
	/// <summary>
	/// Sum of every mercenary's cut. Example: 0.1 and 0.15 give 0.25.
	/// </summary>
	public float GetFleetCut()
	{
		float cutCount = 0f;
		for (int i = 0; i < mercenaries.Count; i++)
			cutCount += mercenaries[i].cut;
		return cutCount;
	}
	
	public List<AIMercenaryCharacter> GetActiveAIFleetMembers()
	{
		List<AIMercenaryCharacter> activeMerc = new List<AIMercenaryCharacter>();
		for (int i = 0; i < mercenaries.Count; i++)
			if (mercenaries[i].IsActive())
				activeMerc.Add(mercenaries[i]);
		return activeMerc;
	}
	
	public List<AIMercenaryCharacter> GetHangarDockedAIFleetMembers()
	{
		List<AIMercenaryCharacter> hangarDockedMerc = new List<AIMercenaryCharacter>();
		for (int i = 0; i < mercenaries.Count; i++)
			if (mercenaries[i].hangarDocked)
				hangarDockedMerc.Add(mercenaries[i]);
		return hangarDockedMerc;
	}
	
	/// <summary>
	/// Clears the hangar flag on every hangar-docked mercenary and places it at stationID in the
	/// current sector, then posts one message with the count. Nothing happens when none are
	/// hangar-docked.
	/// </summary>
	public void RelocateHangarDockedShipsToStation(int stationID)
	{
		List<AIMercenaryCharacter> merc = GetHangarDockedAIFleetMembers();
		if (merc.Count == 0) return;
		
		for (int i = 0; i < merc.Count; i++)
		{
			merc[i].hangarDocked = false;
			merc[i].dockedStationID = stationID;
			merc[i].sectorIndex = GameData.data.currentSectorIndex;
		}
		
		SideInfo.AddMsg(Lang.Get(6, 94, merc.Count));
	}
	
	/// <summary>
	/// A dockedStationID of 0 or more marks a mercenary as docked at a station.
	/// </summary>
	public List<AIMercenaryCharacter> GetStationDockedAIFleetMembers()
	{
		List<AIMercenaryCharacter> stationDockedMerc = new List<AIMercenaryCharacter>();
		for (int i = 0; i < mercenaries.Count; i++)
			if (mercenaries[i].dockedStationID >= 0)
				stationDockedMerc.Add(mercenaries[i]);
		return stationDockedMerc;
	}
	
	/// <summary>
	/// Away means not docked at a station (id -1) and not in the current sector.
	/// </summary>
	public List<AIMercenaryCharacter> GetAwayAIFleetMembers()
	{
		List<AIMercenaryCharacter> awayMerc = new List<AIMercenaryCharacter>();
		for (int i = 0; i < mercenaries.Count; i++)
			if (mercenaries[i].dockedStationID == -1 && !mercenaries[i].InCurrentSector())
				awayMerc.Add(mercenaries[i]);
		return awayMerc;
	}

	public int GetFleetSize
	{
		get { return mercenaries.Count; }
	}

	public override void ResetCharacterBaseValues()
	{
		base.ResetCharacterBaseValues();
		
		creditLootMod = 0f;
		reputationMod = 0f;
	}
	
	/// <summary>
	/// Color bands: up to 12 rarity1, 13 to 24 rarity2, 25 to 36 rarity3, 37 to 49 rarity4, and 50
	/// and above rarity5.
	/// </summary>
	public override string Name()
	{
		string color = ColorSys.rarity1;
		if (level > 12) color = ColorSys.rarity2;
		if (level > 24) color = ColorSys.rarity3;
		if (level > 36) color = ColorSys.rarity4;
		if (level > 49) color = ColorSys.rarity5;
		return color + name + "</color>";
	}
	
	/// <summary>
	/// Clears all skill, passive and group arrays and refunds level times 3 points; the starting 10
	/// points are not restored. Example: level 20 gives 60 points. An unforced reset needs a reset
	/// point, and a forced one still spends a point if one is left.
	/// </summary>
	public void ResetSkills(bool forceIt)
	{
		if (!forceIt && resetSkillsPoints == 0)
			return;

		resetSkillsPoints--;
		if (resetSkillsPoints < 0)
			resetSkillsPoints = 0;
		
		SK = new int[49];
		skillPoints = level * 3;
		passive = new int[5];
		exclusiveGroup = new int[6];
		
		SoundSys.PlaySound(6, false);
	}
	
	/// <summary>
	/// Each of the five passives equals the total points spent in the skill tree with that index.
	/// </summary>
	public void UpdatePassives()
	{
		for (int i = 0; i < 5; i++)
			passive[i] = GetSkillTreeLevel(i);
	}
	
	/// <summary>
	/// Caps the passive's value at 15 without changing the stored one.
	/// </summary>
	public int PassiveLimited(int index)
	{
		if (passive[index] > 15)
			return 15;
		return passive[index];
	}
	
	/// <summary>
	/// A reset point is granted on reaching levels 20, 40, 60 and so on.
	/// </summary>
	public void LevelUP()
	{
		skillPoints++;
		level++;
		
		if (level % 20 == 0)
			resetSkillsPoints++;
	}
	
	/// <summary>
	/// The loop is bounded by both SK.Length and the SkillDB count, so whichever is shorter limits
	/// it.
	/// </summary>
	public int GetSkillTreeLevel(int skillTree)
	{
		int tpoints = 0;
		for (int i = 0; i < SK.Length && i < SkillDB.GetSkillQuantity(); i++)
			if ((int)SkillDB.GetSkill(i).skillTree == skillTree)
				tpoints += SK[i];
		return tpoints;
	}
	
	/// <summary>
	/// If any skill holds more points than its maximum, grants a reset point and forces a reset, so
	/// the net reset count stays the same. Returns true when that happened.
	/// </summary>
	public bool VerifySkillsIntegrity()
	{
		for (int i = 0; i < SK.Length; i++)
		{
			Skill skill = SkillDB.GetSkill(i);
			if (SK[i] > skill.maxPoints)
			{
				resetSkillsPoints++;
				ResetSkills(true);
				return true;
			}
		}
		return false;
	}
	
	public void SetTradeCodex(int version)
	{
		if (codex == null)
			codex = new TradeCodex();
		codex.enabled = version;
	}
	
	public int GetTradeCodex()
	{
		if (codex == null)
			codex = new TradeCodex();
		return codex.enabled;
	}
	
	/// <summary>
	/// Remaps incoming indices: 4 goes to 3, 5 to 0 and 6 to 4, while 0 to 3 stay put. Any other
	/// index outside 0..5 throws on the array access.
	/// </summary>
	public void AddXpCount(int index, float amount)
	{
		if (xpCount == null)
			xpCount = new float[6];
		
		if (index == 4) index = 3;
		if (index == 5) index = 0;
		if (index == 6) index = 4;
		xpCount[index] += amount;
	}
	
	public string GetXpCount()
	{
		string str = "";
		
		// The first line combines buckets 0 and 5; each line shows the amount and its share of
		// currXP. Example: 250 against 1000 XP shows 25%. With no XP the percentage is left out,
		// to avoid dividing by zero.
		float count = xpCount[0] + xpCount[5];
		if (currXP > 0f)
			str += Lang.Get(0,78) + ": <b>" + count.ToString("0") + "</b>  (" + ColorSys.infoPos + (count / currXP * 100f).ToString("0") + "%</color>)";
		else
			str += Lang.Get(0,78) + ": <b>" + count.ToString("0") + "</b>";
		
		count = xpCount[1];
		if (currXP > 0f)
			str +="\n" + Lang.Get(0,79) + ": <b>" + count.ToString("0") + "</b>  (" + ColorSys.infoPos + (count / currXP * 100f).ToString("0") + "%</color>)";
		else
			str +="\n" + Lang.Get(0,79) + ": <b>" + count.ToString("0") + "</b>";

		count = xpCount[2];
		if (currXP > 0f)
			str +="\n" + Lang.Get(0,80) + ": <b>" + count.ToString("0") + "</b>  (" + ColorSys.infoPos + (count / currXP * 100f).ToString("0") + "%</color>)";
		else
			str +="\n" + Lang.Get(0,80) + ": <b>" + count.ToString("0") + "</b>";

		count = xpCount[3];
		if (currXP > 0f)
			str +="\n" + Lang.Get(0,81) + ": <b>" + count.ToString("0") + "</b>  (" + ColorSys.infoPos + (count / currXP * 100f).ToString("0") + "%</color>)";
		else
			str += "\n" + Lang.Get(0,81) + ": <b>" + count.ToString("0") + "</b>";
		
		count = xpCount[4];
		if (currXP > 0f)
			str += "\n" + Lang.Get(0,82) + ": <b>" + count.ToString("0") + "</b>  (" + ColorSys.infoPos + (count / currXP * 100f).ToString("0") + "%</color>)";
		else
			str += "\n" + Lang.Get(0,82) + ": <b>" + count.ToString("0") + "</b>";
		
		return str;
	}
	
	/// <summary>
	/// Bands by level difference: 7 or more below gives -2, 4 to 6 below gives -1, 3 below to 1
	/// above gives 0, 2 to 4 above gives 1, 5 to 6 above gives 2, and 7 or more above gives 3.
	/// Example: myLevel 10 and taskLevel 15 give 2.
	/// </summary>
	public int GetDifficultyRank(int myLevel, int taskLevel)
	{
		int rank = 0;
		if (taskLevel <= myLevel - 7)
			rank = -2;
		if (taskLevel >= myLevel - 6 && taskLevel <= myLevel - 4)
			rank = -1;
		if (taskLevel >= myLevel + 2 && taskLevel <= myLevel + 4)
			rank = 1;
		if (taskLevel >= myLevel + 5 && taskLevel <= myLevel + 6)
			rank = 2;
		if (taskLevel >= myLevel + 7)
			rank = 3;
		return rank;
	}
	
	/// <summary>
	/// Uses the same bands as GetDifficultyRank; difficultIsOrange only changes the color of the
	/// 5-to-6-above band.
	/// </summary>
	public string GetDifficultyColor (int lvlToCompare, int myLevel, bool difficultIsOrange = false)
	{
		string colorDifficult = ColorSys.infoNeg;
		if (difficultIsOrange)
			colorDifficult = ColorSys.infoNeg2;
		
		string color = ColorSys.neutral;
		if (lvlToCompare <= myLevel - 7)
			color = ColorSys.mediumGray;
		if (lvlToCompare >= myLevel - 6 && lvlToCompare <= myLevel - 4)
			color = ColorSys.gray;
		if (lvlToCompare >= myLevel + 2 && lvlToCompare <= myLevel + 4)
			color = ColorSys.infoNeg2;
		if (lvlToCompare >= myLevel + 5 && lvlToCompare <= myLevel + 6)
			color = colorDifficult;
		if (lvlToCompare >= myLevel + 7)
			color = ColorSys.infoNeg;	

		return color;
	}
	
	public string GetDifficultyColor (int lvlToCompare)
	{
		return GetDifficultyColor (lvlToCompare, level, false);
	}
	
	/// <summary>
	/// Sorting replaces the list, so positions change after an add; keep the returned id rather
	/// than an index.
	/// </summary>
	public int AddQuest(Quest quest)
	{
		quest.id = nextQuestID;
		nextQuestID++;
		activeQuests.Add(quest);
		activeQuests = QuestDB.SortQuestList(activeQuests);
		return quest.id;
	}
	
	public bool HasQuest(int refCode)
	{
		return GetActiveQuestIndexByRefCode(refCode) >= 0;
	}
	
	/// <summary>
	/// Index of the first active quest with this refCode, or -1.
	/// </summary>
	public int GetActiveQuestIndexByRefCode(int refCode)
	{
		for (int i = 0; i < activeQuests.Count; i++)
		{
			if (activeQuests[i].refCode == refCode)
				return i;
		}
		return -1;
	}
	
	/// <summary>
	/// A refCode of -1 matches any quest. Returns the first quest with an objective of this type
	/// and par1, whether or not it is finished.
	/// </summary>
	public int GetActiveQuestWithObjective (int refCode, QuestObjectiveType objectiveType, int par1)
	{
		for (int q = 0; q < activeQuests.Count; q++)
		{
			if (activeQuests[q].refCode == refCode || refCode == -1)
			foreach (QuestObjective obj in activeQuests[q].objectives)
				if (obj.type == objectiveType && obj.par1 == par1)
					{
						return q;
					}
		}
		return -1;
	}
	
	public int GetFirstActiveQuestWithUnfinishedObjective (QuestObjectiveType objectiveType)
	{
		// Completion checks need the player ship, so PlayerControl.inst must exist when this is
		// called.
		Transform playerShip = PlayerControl.inst.transform;
			
		for (int q = 0; q < activeQuests.Count; q++)
		{
			foreach (QuestObjective obj in activeQuests[q].objectives)
				if (obj.type == objectiveType && !QuestDB.IsObjectiveCompleted(obj, playerShip, activeQuests[q]))
				{
					return q;
				}
		}
		return -1;
	}

	// Passing -1 in a parameter ignores it
	public int GetFirstActiveQuestWithUnfinishedObjectiveAndParameters (QuestObjectiveType objectiveType, int par1, int par2, int par3, int par4 = -1)
	{
		// The nested ifs act as one AND: the type matches, each parameter other than -1 matches,
		// and the objective is unfinished. The first such quest's index is returned, or -1.
		Transform playerShip = PlayerControl.inst.transform;
		
		for (int q = 0; q < activeQuests.Count; q++)
		{
			foreach (QuestObjective obj in activeQuests[q].objectives)
				if (obj.type == objectiveType)
				if (par1 == -1 || obj.par1 == par1)
				if (par2 == -1 || obj.par2 == par2)
				if (par3 == -1 || obj.par3 == par3)
				if (par4 == -1 || obj.par4 == par4)
				if (!QuestDB.IsObjectiveCompleted(obj, playerShip, activeQuests[q]))
				{
					return q;
				}
		}
		return -1;
	}

	/// <summary>
	/// Counts a kill toward the first unfinished DefeatNPC objective for this NPC's index, but only
	/// if that quest has a DefeatNPC objective whose par2 is above 1. Single-kill objectives return
	/// false and count nothing.
	/// </summary>
	public bool AddKillCountToDefeatNPCGroupQuest(AICharacter aiCharKilled)
	{
		int charInd = aiCharKilled.Ind;
		if (charInd >= 0)
		{
			int questIndex = GetFirstActiveQuestWithUnfinishedObjectiveAndParameters(QuestObjectiveType.DefeatNPC, charInd, -1, -1, -1);
			if (questIndex < 0)
				return false;

			for (int i = 0; i < activeQuests[questIndex].objectives.Length; i++)
			{
				if (activeQuests[questIndex].objectives [i].type == QuestObjectiveType.DefeatNPC)
				if (activeQuests[questIndex].objectives [i].par2 > 1)
				{
					Quest quest = activeQuests [questIndex];
					// The count lives in the quest's own par1, and the changed quest is stored
					// back into the list through PChar.Char.
					quest.par1++;
					PChar.Char.activeQuests [questIndex] = quest;
					return true;
				}
			}
		}

		return false;
	}
	
	// In most cases obbjective IDs must be unique to operate
	public void CompleteQuestWithSpecialObjective(int par1)
	{
		// Counts progress by raising the quest's par1 on the first unfinished Special objective
		// whose par1 matches.
		int questIndex = GetFirstActiveQuestWithUnfinishedObjectiveAndParameters (QuestObjectiveType.Special, par1, -1, -1, -1);
		if (questIndex >= 0)
		{
			Quest quest = activeQuests [questIndex];
			quest.par1++;
			PChar.Char.activeQuests [questIndex] = quest;
		}
	}

	// General
	public List<int> completedQuestRefCode;
		
	/// <summary>
	/// Linear scan of completed refCodes, which FlushQuest fills.
	/// </summary>
	public bool CompletedQuest(int refCode)
	{
		for (int i = 0; i < completedQuestRefCode.Count; i++)
			if (completedQuestRefCode[i] == refCode)
				return true;
		
		return false;
	}
	
	/// <summary>
	/// A quest is eligible only if it is neither completed nor currently active.
	/// </summary>
	public bool IsEligibleForQuest(int refCode)
	{
		bool ret = true;
		if (CompletedQuest (refCode) || GetActiveQuestIndexByRefCode (refCode) >= 0)
			ret = false;
		return ret;
	}
	
	/// <summary>
	/// Posts an abandon message with the quest's name and removes the entry with this id.
	/// </summary>
	public void AbandonQuest(int questID)
	{
		for (int i = 0; i < activeQuests.Count; i++)
			if (activeQuests[i].id == questID)
			{
				SideInfo.AddMsg (Lang.Get(0,242, QuestDB.Name(activeQuests [i], true)));
				activeQuests.RemoveAt(i);
			}
	}

	public void AbandonQuestRef(int refCode)
	{
		for (int i = 0; i < activeQuests.Count; i++)
			if (activeQuests[i].refCode == refCode)
			{
				SideInfo.AddMsg (Lang.Get(0,242, QuestDB.Name(activeQuests [i], true)));
				activeQuests.RemoveAt(i);
			}
	}
	
	/// <summary>
	/// Abandons every quest that has a GoToStation objective pointing at an existing, destroyed
	/// station.
	/// </summary>
	public void AbandonQuestsWithDestroyedStations()
	{
		for (int i = 0; i < activeQuests.Count; i++)
		{
			// Check go to station objectives in quest and if a station is destroyed, cancel quest
			bool onlyOneAbandon = false;
			for (int o = 0; o < activeQuests[i].objectives.Length; o++)
			{
				QuestObjective obj = activeQuests [i].objectives [o];
				if (obj.type == QuestObjectiveType.GoToStation)
				{
					Station st = StationSystem.GetStation(obj.par1, true);
					if (st != null && st.destroyed)
					{
						onlyOneAbandon = true;
					}
				}
			}
			if (onlyOneAbandon)
			{
				SideInfo.AddMsg (Lang.Get(0,242, QuestDB.Name(activeQuests [i], true)));
				activeQuests.RemoveAt(i);
				// Steps back so the quest that moved into slot i is checked next.
				i--;
			}
		}
	}
	
	/// <summary>
	/// Chain quests are numbered from their own counter and are not sorted.
	/// </summary>
	public int AddChainQuest(Quest quest)
	{
		quest.id = nextChainQuestID;
		nextChainQuestID++;
		chainQuests.Add(quest);
		return quest.id;
	}
	
	public Quest GetChainQuest(int chainQuestID)
	{
		for (int i = 0; i < chainQuests.Count; i++)
			if (chainQuests[i].id == chainQuestID)
				return chainQuests[i];
		// A missing id returns a new blank Quest rather than null.
		return new Quest(); //blank quest
	}
	
	public bool FlushQuest(int questID)
	{
		int ind = 0;
		while (ind < activeQuests.Count && activeQuests [ind].id != questID)
			ind++;
		if (ind < activeQuests.Count)
		{
			Quest succeededQuest = activeQuests [ind];
			// Recording the refCode is what makes IsEligibleForQuest reject this quest later; the
			// same refCode can be added more than once.
			completedQuestRefCode.Add(succeededQuest.refCode);
			activeQuests.RemoveAt (ind);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Removes the chain quest without recording it anywhere; returns false if the id is absent.
	/// </summary>
	public bool FlushChainQuest(int chainQuestID)
	{
		int ind = 0;
		while (ind < chainQuests.Count && chainQuests [ind].id != chainQuestID)
			ind++;
		if (ind >= chainQuests.Count)
			return false;

		chainQuests.RemoveAt (ind);
		return true;
	}
	
	/// <summary>
	/// Resets the reputation cap of every faction from index 1 up, then reapplies the caps set by
	/// owned perks. A later perk overwrites an earlier one for the same faction, and rep must
	/// already exist.
	/// </summary>
	public void UpdatePerkRepLimits ()
	{
		// Reset limits
		for (int i = 1; i < FactionDB.count; i++)
			rep.ResetMaxLimit (i);

		// Set limits
		if (perks != null)
		{
			for (int p = 0; p < perks.Count; p++)
			{
				Perk perk = PerkDB.Get (perks [p].perkID);
			
				for (int r = 0; r < perk.repChanges.Length; r++)
					if (perk.repChanges [r].setMaxRank)
						rep.SetMaxLimit ((int)perk.repChanges [r].faction, perk.repChanges [r].maxRankValue);
			} 
		}
	}
}
