/*
 * Acts as a static front for the current player character and the player's ship. It combines the
 * character's base knowledge values with ship stat bonuses, awards XP and knowledge points, and
 * runs level-ups. It also applies reputation changes, including their spread to allied and enemy
 * factions, manages perks and tutorials, and builds rich-text strings for the UI. Shared state is
 * Char, the cached ship behind ss, and the XP thresholds currLevelXP and nextLevelXP. UpdateChar
 * must refresh those thresholds before EarnXP, LevelUp or GetXPProgress compare against them;
 * GetXPProgress does this lazily while nextLevelXP is still zero.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no instance state: every member works through Char and the lazily found ship. ValidateRep,
/// ShowTutorial and GetXPProgress cope with a null Char, but most other members dereference it
/// directly, so it must be assigned first.
/// </summary>
public static class PChar
{
	/// <summary>
	/// The character that every member reads and mutates; ValidateRep creates a default one named
	/// "Player" when it is null.
	/// </summary>
	public static PlayerCharacter Char { get; set; }

	/// <summary>
	/// Either condition is enough: the boosted tech level reaching itemTL, or the character level
	/// reaching itemLevel. Example: tech level 10 against item TL 12 fails, but level 20 against
	/// item level 15 passes, so the result is true.
	/// </summary>
	public static bool CanEquipItem(int itemLevel, int itemTL)
	{
		bool result = false;
		bool hasTechLevel = TechLevel() >= itemTL;
		if (!hasTechLevel)
		{
			bool hasLevel = Char.level >= itemLevel;
			if (hasLevel)
			{
				result = true;
			}
		}
		else
		{
			result = true;
		}
		return result;
	}

	public static int TechLevel()
	{
		// Adds the ship's techLevelBonus; the techLevel property below returns the raw character
		// value without it.
		return Char.techLevel + ss.stats.techLevelBonus;
	}

	public static int techLevel
	{
		get
		{
			return Char.techLevel;
		}
	}

	public static int SpacePilot()
	{
		return Char.fighterPilot + ss.stats.spacePilotBonus;
	}

	/// <summary>
	/// withBonus only gates the skill-slot 43 bonus of 50; the ship's fleetCommanderBonus and the
	/// hangar space are always added. Example: base 20, ship bonus 5, skill owned, hangar space 10
	/// gives 20 + 5 + 50 + 10 = 85.
	/// </summary>
	public static int FleetCommander(bool withBonus = true)
	{
		int total = Char.fleetCommander + ss.stats.fleetCommanderBonus;
		// The non-short-circuit & evaluates the skill lookup even when withBonus is false.
		bool hasSkillBonus = Char.SK[43] == 1 & withBonus;
		if (hasSkillBonus)
		{
			total += 50;
		}
		// Hangar space is the same value CarrierSpace returns, so carrier capacity counts toward
		// fleet capacity here.
		return total + ss.stats.modelData.hangarShipSpace;
	}

	public static int leadership
	{
		get
		{
			return Char.leadership;
		}
	}


	public static int Geology(bool withBonus = true)
	{
		// withBonus false returns the bare character value, leaving out the ship's geology bonus.
		return Char.geology + ((!withBonus) ? 0 : ss.stats.geologyBonus);
	}

	public static int Explorer(bool withBonus = true)
	{
		return Char.explorer + ((!withBonus) ? 0 : ss.stats.explorerBonus);
	}

	public static float LootScannerRange(bool strongSignal = false)
	{
		// Strong signals get 1.5 times the base range, raised further by the LootDetectStrong
		// variable stat. Example: a stat value of 0.2 gives 1.5 × 1.2 = 1.8, so a range of 100
		// becomes 180.
		float strongMultiplier = 1.5f * (1f + ss.stats.GetVarStatValue(VariableStatType.LootDetectStrong));
		return ss.stats.lootDetectionRange * ((!strongSignal) ? 1f : strongMultiplier);
	}

	public static bool HasLootSoundWarning()
	{
		return ss.stats.GetVarStatValue(VariableStatType.LootSoundWarning) > 0f;
	}

	public static int CarrierSpace()
	{
		return ss.stats.modelData.hangarShipSpace;
	}

	/// <summary>
	/// Counts only mercenaries flagged as docked in the hangar, adding the fleet space each one's
	/// model occupies.
	/// </summary>
	public static int GetCarrierSpaceOcupied()
	{
		int space = 0;
		for (int i = 0; i < Char.mercenaries.Count; i++)
		{
			bool hangarDocked = Char.mercenaries[i].hangarDocked;
			if (hangarDocked)
			{
				space += Char.mercenaries[i].ModelData().fleetSpaceOcupied;
			}
		}
		return space;
	}

	/// <summary>
	/// Unlike the hangar sum, this counts every PlayerFleetMember whether docked or not.
	/// </summary>
	public static int GetFleetSpaceOcupied()
	{
		int space = 0;
		for (int i = 0; i < Char.mercenaries.Count; i++)
		{
			bool isFleetMember = Char.mercenaries[i] is PlayerFleetMember;
			if (isFleetMember)
			{
				space += Char.mercenaries[i].ModelData().fleetSpaceOcupied;
			}
		}
		return space;
	}

	public static int GetFreeFleetSpace()
	{
		// Can be negative when occupied space exceeds FleetCommander capacity, for example after a
		// bonus is lost.
		return FleetCommander(true) - GetFleetSpaceOcupied();
	}

	/// <summary>
	/// Returns the list index of the first mercenary with IsSamHolo set, or -1 when there is none
	/// or the list is null.
	/// </summary>
	public static int IsSamHoloInTheFleet()
	{
		AIMercenaryCharacter mercenary = null;
		bool hasMercenaries = Char.mercenaries != null;
		if (hasMercenaries)
		{
			// Find locates the first match and IndexOf turns it back into a position, so a
			// duplicate entry later in the list is never reported.
			mercenary = Char.mercenaries.Find((AIMercenaryCharacter m) => m.IsSamHolo);
		}
		bool found = mercenary != null;
		int result;
		if (found)
		{
			result = Char.mercenaries.IndexOf(mercenary);
		}
		else
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Both imgIndex and name must match; returns the first such index or -1.
	/// </summary>
	public static int IsCharacterInTheFleet(string name, int imgIndex)
	{
		AIMercenaryCharacter mercenary = null;
		bool hasMercenaries = Char.mercenaries != null;
		if (hasMercenaries)
		{
			mercenary = Char.mercenaries.Find((AIMercenaryCharacter m) => m.imgIndex == imgIndex && m.name == name);
		}
		bool found = mercenary != null;
		int result;
		if (found)
		{
			result = Char.mercenaries.IndexOf(mercenary);
		}
		else
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Matches on the mercenary's Ind value instead of name and image; returns -1 when there is no
	/// list or no match.
	/// </summary>
	public static int IsCharacterInTheFleet(int predefIndex)
	{
		AIMercenaryCharacter mercenary = null;
		bool hasMercenaries = Char.mercenaries != null;
		if (hasMercenaries)
		{
			mercenary = Char.mercenaries.Find((AIMercenaryCharacter m) => m.Ind == predefIndex);
		}
		bool found = mercenary != null;
		int result;
		if (found)
		{
			result = Char.mercenaries.IndexOf(mercenary);
		}
		else
		{
			result = -1;
		}
		return result;
	}

	public static float asteroidBonus
	{
		get
		{
			// Base multiplier 6, scaled by the skill-12 modifier and the ship's mining speed
			// bonus. Example: SKMod 0.1 and bonus 0.2 give 6 × 1.1 × 1.2 = 7.92.
			return 6f * (1f + SKMod(12)) * (1f + ss.stats.miningSpeedBonus);
		}
	}

	public static string asteroidBonusStr
	{
		get
		{
			// The exact comparison holds only when both multipliers are zero; any boost switches
			// to the coloured one-decimal form, for example "7.9x".
			bool isBaseBonus = asteroidBonus == 6f;
			string result;
			if (isBaseBonus)
			{
				result = asteroidBonus.ToString() + "x";
			}
			else
			{
				result = ColorSys.infoPos + "<b>" + asteroidBonus.ToString("0.0") + "x</b></color>";
			}
			return result;
		}
	}

	public static float miningLootBonus
	{
		get
		{
			// Each point in passive slot 3 adds 3%; for example, 4 points on top of a 0.1 stat
			// give 0.22.
			return ss.stats.miningLootBonus + (float)Char.passive[3] * 0.03f;
		}
	}

	public static float scavengeBonus
	{
		get
		{
			return ss.stats.scavengeLootBonus;
		}
	}

	public static int scavengeTLChance
	{
		get
		{
			// Each point in skill slot 1 adds 3 to the ship's scavenge TL chance.
			return ss.stats.scavengeTLBonus + Char.SK[1] * 3;
		}
	}


	/// <summary>
	/// Looks up the object tagged "Player" only while the cache is empty. Unity's overloaded null
	/// check also treats a destroyed ship as null, so a replacement ship is found on the next
	/// access. The result stays null while no tagged object exists.
	/// </summary>
	private static SpaceShip ss
	{
		get
		{
			bool needsLookup = playerSpaceShip == null && GameObject.FindGameObjectWithTag("Player");
			if (needsLookup)
			{
				playerSpaceShip = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
			}
			return playerSpaceShip;
		}
	}

	/// <summary>
	/// Returns zero when the ship is not flagged as the player character, so skill modifiers apply
	/// only to the player's own ship.
	/// </summary>
	public static float SKMod(int skillIndex)
	{
		bool notPlayerCharacter = !ss.shipData.isPlayerCharacter;
		float result;
		if (notPlayerCharacter)
		{
			result = 0f;
		}
		else
		{
			// Points in the skill times its per-point modifier from SkillDB; for example, 3 points
			// at 0.05 give 0.15.
			result = (float)Char.SK[skillIndex] * SkillDB.Skills[skillIndex].mod;
		}
		return result;
	}


	public static float PriceDiscount()
	{
		// Converts the whole-number trade codex value into a fraction, for example 15 into 0.15.
		return (float)Char.GetTradeCodex() / 100f;
	}

	/// <summary>
	/// Returns the XP credited to the player, or 0 when there is no ship or the level is capped.
	/// Trace with amount 10, a mode other than 2 and xpMod 0: crew and fleet get 25 and the player
	/// keeps 6.5. Type 0 with passive[0] at 2 makes that 7.15, the side message shows "7", and 14.3
	/// is added to currXP after the final doubling.
	/// </summary>
	public static float EarnXP(float amount, int type, int baseLevel = -1)
	{
		bool noShip = ss == null;
		float result;
		if (noShip)
		{
			result = 0f;
		}
		else
		{
			bool isBoostedMode = GameData.data.gameMode == 2;
			if (isBoostedMode)
			{
				amount *= 1.5f;
			}
			amount *= 1f + Char.xpMod;
			// The fleet share is taken before the 0.65 cut and before the type and level
			// modifiers, so crew XP ignores all of those.
			float fleetXP = amount * 2.5f;
			bool hasShip = ss != null;
			if (hasShip)
			{
				ss.crew.EarnXP(fleetXP, type, baseLevel);
			}
			GameManager.instance.AddXpToFleet(fleetXP);
			amount *= 0.65f;
			// The cap check comes after the crew and fleet have been paid, so they keep earning
			// while the player is at maxLevel.
			bool atMaxLevel = Char.level >= PChar.maxLevel;
			if (atMaxLevel)
			{
				result = 0f;
			}
			else
			{
				float textScale = 1f;
				string suffix = "";
				// Type 0 uses passive[0] at 5% per point with larger text. Types 1 and 2 use their
				// own passive slot at 3%, types 3 and 4 use passive[3], type 5 uses passive[0] and
				// type 6 uses passive[4]. Only types 0, 1, 4, 5 and 6 set a suffix, so only those
				// produce a side message.
				bool isType0 = type == 0;
				if (isType0)
				{
					amount *= 1f + (float)Char.passive[type] * 0.05f;
					textScale = 1.5f;
					suffix = " " + Lang.Get(5, 1);
				}
				bool isType1Or2 = type == 1 || type == 2;
				if (isType1Or2)
				{
					amount *= 1f + (float)Char.passive[type] * 0.03f;
					bool isType1 = type == 1;
					if (isType1)
					{
						suffix = " " + Lang.Get(5, 2);
					}
				}
				bool isType3Or4 = type == 3 || type == 4;
				if (isType3Or4)
				{
					amount *= 1f + (float)Char.passive[3] * 0.03f;
					textScale = 1.5f;
					bool isType4 = type == 4;
					if (isType4)
					{
						suffix = " " + Lang.Get(5, 3);
					}
				}
				bool isType5 = type == 5;
				if (isType5)
				{
					amount *= 1f + (float)Char.passive[0] * 0.03f;
					suffix = " " + Lang.Get(5, 4);
				}
				bool isType6 = type == 6;
				if (isType6)
				{
					amount *= 1f + (float)Char.passive[4] * 0.03f;
					suffix = " " + Lang.Get(5, 5);
				}
				// The floor of 1 is applied before the low-level penalty, so a grey target still
				// ends at 1 × 0.05 × 2 = 0.1 XP.
				bool belowOne = amount < 1f;
				if (belowOne)
				{
					amount = 1f;
				}
				int textColor = 5;
				bool hasBaseLevel = baseLevel != -1;
				if (hasBaseLevel)
				{
					// Targets below the character's minimum relevant level give only 5% and use
					// text colour 7; type 2 additionally shows tutorial 30 without marking it
					// seen.
					int minimumRelevantLevel = Char.GetMinimumRelevantLevel(Char.level);
					bool belowRelevantLevel = baseLevel < minimumRelevantLevel;
					if (belowRelevantLevel)
					{
						textColor = 7;
						amount *= 0.05f;
						bool isType2 = type == 2;
						if (isType2)
						{
							PChar.ShowTutorial(30, false);
						}
					}
					// Only type 1 gets the higher-level bonus: 4% per level of difference, capped
					// at 20%. Example: a target 3 levels up gives ×1.12, while 7 levels up would
					// give 28% and is capped to ×1.2.
					bool higherLevelTarget = type == 1 && baseLevel > Char.level;
					if (higherLevelTarget)
					{
						float levelBonus = (float)(baseLevel - Char.level) * 0.04f;
						bool overCap = levelBonus > 0.2f;
						if (overCap)
						{
							levelBonus = 0.2f;
						}
						amount *= 1f + levelBonus;
						textColor = 4;
					}
				}
				bool hasSuffix = suffix != "";
				if (hasSuffix)
				{
					// The side message shows the amount before the final doubling, so it reads
					// half of the floating text shown below.
					SideInfo.AddMsg(amount.ToString("0") + suffix);
				}
				amount *= 2f;
				Char.currXP += amount;
				Char.AddXpCount(type, amount);
				bool shipMissing = ss == null;
				if (shipMissing)
				{
					PChar.UpdateChar();
				}
				bool shipPresent = ss != null;
				if (shipPresent)
				{
					ss.hpBarControl.ShowFloatingText(amount.ToString("0") + " " + Lang.Get(5, 0), textColor, textScale);
				}
				// LevelUp recurses on its own while currXP still exceeds the next threshold, so
				// one large award can grant several levels. The ship is then flagged for
				// recalculation so level-based stats refresh.
				bool reachedNextLevel = Char.currXP >= PChar.nextLevelXP;
				if (reachedNextLevel)
				{
					PChar.LevelUp();
					bool shipAfterLevelUp = ss != null;
					if (shipAfterLevelUp)
					{
						ss.GetComponent<PlayerControl>().calculateShipASAP = true;
					}
					// From level 26 upward, every level-up abandons quest reference 1603.
					bool pastQuestLevel = Char.level >= 26;
					if (pastQuestLevel)
					{
						Char.AbandonQuestRef(1603);
					}
				}
				result = amount;
			}
		}
		return result;
	}


	/// <summary>
	/// Awards Space Pilot points when PlayerControl has no mercenaries, and Fleet Commander points
	/// otherwise, each using its own knowledge value and XP modifier. An enemy above the
	/// character's level adds a flat 1. Rank 1 doubles the points and rank 2 multiplies them by 5;
	/// for example, 3 points against a rank 2 enemy become 15.
	/// </summary>
	public static void VerifyCombatKnowledgeUp(AICharacter aiChar)
	{
		bool noShip = ss == null;
		if (!noShip)
		{
			int rank = aiChar.rank;
			int flatBonus = 0;
			bool higherLevel = aiChar.level > Char.level;
			if (higherLevel)
			{
				flatBonus = 1;
			}
			int knowledge = Char.fighterPilot;
			float xpMod = Char.spacePilotXpMod;
			bool soloFlying = ss.GetComponent<PlayerControl>().mercenaries.Count == 0;
			if (!soloFlying)
			{
				knowledge = Char.fleetCommander;
				xpMod = Char.fleetCommanderXpMod;
			}
			int points = Char.GetRelevantLevelRank(knowledge, aiChar.level, flatBonus, xpMod, true);
			bool noPoints = points <= 0;
			if (!noPoints)
			{
				bool isRank1 = rank == 1;
				if (isRank1)
				{
					points *= 2;
				}
				bool isRank2 = rank == 2;
				if (isRank2)
				{
					points *= 5;
				}
				if (soloFlying)
				{
					PChar.SpacePilotUp(points);
				}
				else
				{
					PChar.FleetCommanderUp(points);
				}
			}
		}
	}

	/// <summary>
	/// A modOverride of 0 means "use the character's tech-level XP modifier", so a real override of
	/// exactly zero cannot be requested. Returns true only when KnowledgeUp reports a gained level;
	/// zero or negative points return false without calling it.
	/// </summary>
	public static bool TechLevelUp(int basedTechLevel, int flatBonus = 0, float modOverride = 0f)
	{
		bool noOverride = modOverride == 0f;
		if (noOverride)
		{
			modOverride = Char.techLevelXpMod;
		}
		int relevantLevelRank = Char.GetRelevantLevelRank(Char.techLevel, basedTechLevel, flatBonus, modOverride, true);
		bool noPoints = relevantLevelRank <= 0;
		bool result;
		if (noPoints)
		{
			result = false;
		}
		else
		{
			bool leveledUp = Char.KnowledgeUp(0, relevantLevelRank);
			if (leveledUp)
			{
				SideInfo.AddMsg(ColorSys.infoPos + "<b>+1</b> " + Lang.Get(0, 87) + "!</color>");
				SoundSys.PlaySound(5, true);
				QuestControl.instance.VerifyQuestsByType(QuestObjectiveType.ReachKnowledge);
				result = true;
			}
			else
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Slot 1 of KnowledgeUp is Space Pilot, as slot 0 is tech level in TechLevelUp.
	/// </summary>
	public static void SpacePilotUp(int value)
	{
		bool leveledUp = Char.KnowledgeUp(1, value);
		if (leveledUp)
		{
			string message = ColorSys.infoPos + "<b>+1</b> " + Lang.Get(0, 90) + "!</color>";
			SideInfo.AddMsg(message);
			// Checks the boosted SpacePilot value: every multiple of 5 announces bonus rank value
			// / 5 (15 gives rank 3) and flags the ship for recalculation, since
			// ApplySoloFlyingBonuses reads the same value.
			bool reachedBonusRank = PChar.SpacePilot() % 5 == 0;
			if (reachedBonusRank)
			{
				string bonusText = ColorSys.silver + "<b>" + PChar.GetSpacePilotBonusDescription(PChar.SpacePilot() / 5) + "</b></color>";
				SideInfo.AddMsg(Lang.Get(0, 352, new object[]
				{
					bonusText
				}));
				ss.GetComponent<PlayerControl>().calculateShipASAP = true;
			}
			SoundSys.PlaySound(5, true);
			QuestControl.instance.VerifyQuestsByType(QuestObjectiveType.ReachKnowledge);
		}
	}

	public static void FleetCommanderUp(int value)
	{
		bool leveledUp = Char.KnowledgeUp(2, value);
		if (leveledUp)
		{
			string message = ColorSys.infoPos + "<b>+1</b> " + Lang.Get(0, 93) + "!</color>";
			SideInfo.AddMsg(message);
			SoundSys.PlaySound(5, true);
			QuestControl.instance.VerifyQuestsByType(QuestObjectiveType.ReachKnowledge);
		}
	}

	public static void GeologyUp()
	{
		// A fixed base of 8 points scaled by the geology XP modifier and rounded; a modifier of
		// 0.25 gives 10 points.
		int value = Mathf.RoundToInt(8f * (1f + Char.geologyXpMod));
		bool leveledUp = Char.KnowledgeUp(4, value);
		if (leveledUp)
		{
			string message = ColorSys.infoPos + "<b>+1</b> " + Lang.Get(0, 96) + "!</color>";
			SideInfo.AddMsg(message);
			SoundSys.PlaySound(5, true);
			QuestControl.instance.VerifyQuestsByType(QuestObjectiveType.ReachKnowledge);
			PChar.ShowTutorial(29, false);
			// After a geology level, mining items that require geology are rechecked against the
			// new boosted value.
			Mining.VerifyItemWithRequisite(PChar.Geology(true));
		}
	}


	/// <summary>
	/// Unlike TechLevelUp, zero or negative points are raised to 1, so every call makes some
	/// progress in knowledge slot 5.
	/// </summary>
	public static void ExplorerUp(int levelBased, int flatBonus = 0, float modOverride = 0f)
	{
		bool noOverride = modOverride == 0f;
		if (noOverride)
		{
			modOverride = Char.explorerXpMod;
		}
		int points = Char.GetRelevantLevelRank(Char.explorer, levelBased, flatBonus, modOverride, true);
		bool belowMinimum = points <= 1;
		if (belowMinimum)
		{
			points = 1;
		}
		bool leveledUp = Char.KnowledgeUp(5, points);
		if (leveledUp)
		{
			string message = ColorSys.infoPos + "<b>+1</b> " + Lang.Get(0, 99) + "!</color>";
			SideInfo.AddMsg(message);
			ss.GetComponent<PlayerControl>().calculateShipASAP = true;
			SoundSys.PlaySound(5, true);
			QuestControl.instance.VerifyQuestsByType(QuestObjectiveType.ReachKnowledge);
		}
	}

	/// <summary>
	/// Cached XP totals for the start of the current level and the next one; UpdateChar fills them,
	/// and a nextLevelXP of 0 means they have not been computed yet.
	/// </summary>
	public static float currLevelXP = 0f;
	public static float nextLevelXP = 0f;
	/// <summary>
	/// Each level step shows the floating text, levels the character and refreshes the thresholds,
	/// then recurses while XP still exceeds the next threshold. Map, quest, Steam stat and perk
	/// checks run only in the final, non-recursing step. checkLevelUpCount is reset after every
	/// step.
	/// </summary>
	public static void LevelUp()
	{
		bool atMaxLevel = Char.level >= PChar.maxLevel;
		if (!atMaxLevel)
		{
			ss.hpBarControl.ShowFloatingText("<size=16>" + Lang.Get(5, 6) + "</size>", 5, 1.5f);
			SoundSys.PlaySound(12, true);
			Char.LevelUP();
			PChar.UpdateChar();
			bool reachedNextLevel = Char.currXP >= PChar.nextLevelXP;
			if (reachedNextLevel)
			{
				PChar.LevelUp();
			}
			else
			{
				GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>().ApplyCharacterChanges();
				GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("QuestControl").GetComponent<QuestControl>().VerifyLevelReachQuests();
				int storedMaxLevel;
				// Reads the stored Steam stat and writes a new value only when levelUnlocks is on
				// and the level beats it, followed by StoreStats to push it.
				SteamUserStats.GetStat("stat_max_char_level", out storedMaxLevel);
				bool newRecord = GameData.data.levelUnlocks && Char.level > storedMaxLevel;
				if (newRecord)
				{
					SteamUserStats.SetStat("stat_max_char_level", Char.level);
					SteamUserStats.StoreStats();
				}
				// Perk 324 unlocks only when reaching exactly level 10 with no
				// "BoughtEquipmentOrShip" deed and no faction reputation above 999.
				bool unlockPerk = Char.level == 10 && !GameData.HasDeed("BoughtEquipmentOrShip") && !PChar.HasAnyRepOverValue(999);
				if (unlockPerk)
				{
					PerkDB.Unlock(324);
				}
			}
			GameManager.instance.checkLevelUpCount = 0.2f;
		}
	}

	public static string ModifyKey(string key)
	{
		// Unity names number-row keys like "Alpha1"; stripping the prefix leaves "1" for display.
		return key.Replace("Alpha", "");
	}

	public static string ModifyKey(KeyCode key)
	{
		return PChar.ModifyKey(key.ToString());
	}

	/// <summary>
	/// Either boosted Space Pilot or boosted Fleet Commander, including the skill bonus, meeting
	/// the crew member's requirement is enough.
	/// </summary>
	public static bool CanHireCrew(CrewMember crewMember)
	{
		int requirement = crewMember.GetRequirement(false);
		bool result = false;
		bool pilotQualifies = PChar.SpacePilot() >= requirement;
		if (!pilotQualifies)
		{
			bool commanderQualifies = PChar.FleetCommander(true) >= requirement;
			if (commanderQualifies)
			{
				result = true;
			}
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Upper bound for the character level and for every knowledge value UpdateChar clamps.
	/// </summary>
	public static readonly int maxLevel = 50;

	/// <summary>
	/// Cache behind ss; Unity's null check clears it in effect when the ship object is destroyed.
	/// </summary>
	private static SpaceShip playerSpaceShip;

	public static void VerifyLevelPerkUnlocks()
	{
		// Fires only at exactly level 50, the same value as maxLevel.
		bool atLevel50 = Char.level == 50;
		if (atLevel50)
		{
			PerkDB.AcquirePerk(202);
		}
	}

	/// <summary>
	/// Expects GameData.timePlayed in seconds. Perks with a positive duration are removed once
	/// timePlayed passes timeAcquired plus duration; ExtendTempPerk delays this by moving
	/// timeAcquired.
	/// </summary>
	public static void VerifyTimedUpdates()
	{
		float timePlayed = GameData.timePlayed;
		bool hasPerks = Char.perks != null;
		if (hasPerks)
		{
			for (int i = 0; i < Char.perks.Count; i++)
			{
				Perk perk = PerkDB.Get(Char.perks[i].perkID);
				bool expired = perk.duration > 0f && timePlayed > Char.perks[i].timeAcquired + perk.duration;
				if (expired)
				{
					PChar.RemovePerk(Char.perks[i].perkID);
				}
			}
		}
		// Zero doubles as "timer not started", so the first call only records the start time.
		bool notStarted = Char.lastFiveMinuteCheckTime == 0f;
		if (notStarted)
		{
			Char.lastFiveMinuteCheckTime = timePlayed;
		}
		// Every 300 seconds of play, one count of the "DestroyedIndSyndPMCShip" deed is removed
		// and the timer restarts from now.
		bool fiveMinutesPassed = timePlayed - Char.lastFiveMinuteCheckTime >= 300f;
		if (fiveMinutesPassed)
		{
			GameData.data.SubDeed("DestroyedIndSyndPMCShip");
			Char.lastFiveMinuteCheckTime = timePlayed;
		}
	}

	/// <summary>
	/// No check of skillPoints or prerequisites happens here; callers decide eligibility, for
	/// example through VerifyPreReq. The ship is recalculated at once because passives and skill
	/// modifiers feed its stats.
	/// </summary>
	public static void AddSkillPoint(int skillID)
	{
		Char.skillPoints--;
		Char.SK[skillID]++;
		Char.UpdatePassives();
		ss.GetComponent<PlayerControl>().CalculateShip(true);
		bool revealsSectors = skillID == 37;
		// Skill 37 additionally reveals the sectors connected on the galaxy map.
		if (revealsSectors)
		{
			GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>().RevealConnectedSectors();
		}
		SoundSys.PlaySound(8, false);
	}

	public static float GetXPProgress()
	{
		// Returns the fraction of the current level completed; with thresholds 1000 and 2000 and
		// currXP 1500 it gives 0.5. A null Char gives 0.
		float result;
		if (Char != null)
		{
			bool notInitialized = PChar.nextLevelXP == 0f;
			if (notInitialized)
			{
				PChar.UpdateChar();
			}
			result = (Char.currXP - PChar.currLevelXP) / (PChar.nextLevelXP - PChar.currLevelXP);
		}
		else
		{
			result = 0f;
		}
		return result;
	}

	public static string GetXpStats()
	{
		return Char.GetXpCount();
	}

	/// <summary>
	/// Builds newline-separated stat lines from deed counters; blank lines split the combat,
	/// exploration and mining groups. Some counts are wrapped in bold and others are passed to
	/// Lang.Get as raw numbers.
	/// </summary>
	public static string GetGeneralStats()
	{
		return string.Empty + Lang.Get(0, 390, new object[]
		{
			"<b>" + GameData.data.GetDeedCount("DestroyedShip").ToString() + "</b>"
		}) + "\n" + Lang.Get(0, 321, new object[]
		{
			GameData.data.GetDeedCount("DefeatedHigherLevelEnemy")
		}) + "\n" + Lang.Get(0, 322, new object[]
		{
			GameData.data.GetDeedCount("DefeatedHigherLevelBoss")
		}) + "\n" + Lang.Get(0, 391, new object[]
		{
			"<b>" + GameData.data.GetDeedCount("DefeatedBossWithYachtOrShuttle").ToString() + "</b>"
		}) + "\n" + Lang.Get(0, 392, new object[]
		{
			"<b>" + GameData.data.GetDeedCount("DogfightWin").ToString() + "</b>"
		}) + "\n\n" + Lang.Get(0, 393, new object[]
		{
			"<b>" + GameData.data.GetDeedCount("ExploredNewSector").ToString() + "</b>"
		}) + "\n" + Lang.Get(0, 394, new object[]
		{
			"<b>" + GameData.data.GetDeedCount("FullyExploredSector").ToString() + "</b>"
		}) + "\n\n" + Lang.Get(0, 395, new object[]
		{
			"<b>" + GameData.data.GetDeedCount("ClearedAsteroidField").ToString() + "</b>"
		}) + "\n" + Lang.Get(0, 396, new object[]
		{
			"<b>" + GameData.data.GetDeedCount("DestroyedJunk").ToString() + "</b>"
		}) + "\n";
	}

	/// <summary>
	/// Recomputes the threshold cache and pulls currXP back inside the current level. At maxLevel
	/// XP is pinned to that level's total. Below a level's start it becomes start + 1; at or past
	/// the next threshold it becomes that threshold − 500. For example, with thresholds 5000 and
	/// 6000, an XP of 7000 becomes 5500.
	/// </summary>
	public static void UpdateChar()
	{
		PChar.currLevelXP = (float)Char.GetlevelEXP(Char.level);
		PChar.nextLevelXP = (float)Char.GetlevelEXP(Char.level + 1);
		bool atMaxLevel = Char.level == PChar.maxLevel;
		if (atMaxLevel)
		{
			Char.currXP = (float)Char.GetlevelEXP(PChar.maxLevel);
		}
		else
		{
			bool belowLevel = Char.currXP < (float)Char.GetlevelEXP(Char.level);
			if (belowLevel)
			{
				Char.currXP = (float)(Char.GetlevelEXP(Char.level) + 1);
			}
			bool aboveLevel = Char.currXP >= (float)Char.GetlevelEXP(Char.level + 1);
			if (aboveLevel)
			{
				Char.currXP = (float)(Char.GetlevelEXP(Char.level + 1) - 500);
			}
		}
		bool hasRep = Char.rep != null;
		if (hasRep)
		{
			Char.UpdatePerkRepLimits();
			Char.rep.VerifyReputationLimits();
		}
		// All six knowledge values are clamped to maxLevel, so bonuses added elsewhere on top of
		// them are the only way past 50.
		bool techOverMax = Char.techLevel > PChar.maxLevel;
		if (techOverMax)
		{
			Char.techLevel = PChar.maxLevel;
		}
		bool pilotOverMax = Char.fighterPilot > PChar.maxLevel;
		if (pilotOverMax)
		{
			Char.fighterPilot = PChar.maxLevel;
		}
		bool commanderOverMax = Char.fleetCommander > PChar.maxLevel;
		if (commanderOverMax)
		{
			Char.fleetCommander = PChar.maxLevel;
		}
		bool geologyOverMax = Char.geology > PChar.maxLevel;
		if (geologyOverMax)
		{
			Char.geology = PChar.maxLevel;
		}
		bool explorerOverMax = Char.explorer > PChar.maxLevel;
		if (explorerOverMax)
		{
			Char.explorer = PChar.maxLevel;
		}
		bool leadershipOverMax = Char.leadership > PChar.maxLevel;
		if (leadershipOverMax)
		{
			Char.leadership = PChar.maxLevel;
		}
	}

	/// <summary>
	/// Results for the first two prerequisites go into a two-slot array, and slots left unfilled
	/// stay false. Prerequisite types other than Skill and SkillTree count as met. A taken
	/// exclusive group blocks the skill regardless of prerequisites.
	/// </summary>
	public static bool VerifyPreReq(int skillID)
	{
		Skill skill = SkillDB.GetSkill(skillID);
		bool[] met = new bool[2];
		for (int i = 0; i < skill.preReq.Count; i++)
		{
			met[i] = true;
			SkillPreReq skillPreReq = skill.preReq[i];
			bool skillMissing = skillPreReq.type == PreReqType.Skill && Char.SK[skillPreReq.skillID] < skillPreReq.qnt;
			if (skillMissing)
			{
				met[i] = false;
			}
			bool treeMissing = skillPreReq.type == PreReqType.SkillTree && Char.GetSkillTreeLevel(skillPreReq.skillID) < skillPreReq.qnt;
			if (treeMissing)
			{
				met[i] = false;
			}
		}
		bool excluded = skill.exclusiveGroup >= 0 && Char.exclusiveGroup[skill.exclusiveGroup] == 1;
		bool result;
		if (excluded)
		{
			result = false;
		}
		else
		{
			// Any mode other than And is treated as Or; with a single prerequisite the unused
			// second slot is false, so Or reduces to the first result.
			bool isOrMode = skill.preReqMode != PreReqMode.And;
			if (isOrMode)
			{
				result = (met[0] || met[1]);
			}
			else
			{
				bool singlePreReq = skill.preReq.Count == 1;
				if (singlePreReq)
				{
					result = met[0];
				}
				else
				{
					result = (met[0] && met[1]);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Checks one prerequisite by index with the same rules: only Skill and SkillTree types can
	/// fail.
	/// </summary>
	public static bool VerifyPreReq(int skillID, int index)
	{
		SkillPreReq skillPreReq = SkillDB.GetSkill(skillID).preReq[index];
		return (skillPreReq.type != PreReqType.Skill || Char.SK[skillPreReq.skillID] >= skillPreReq.qnt) && (skillPreReq.type != PreReqType.SkillTree || Char.GetSkillTreeLevel(skillPreReq.skillID) >= skillPreReq.qnt);
	}

	/// <summary>
	/// Creates the character and then its reputation on demand, so reputation reads never see
	/// nulls.
	/// </summary>
	public static void ValidateRep()
	{
		bool noChar = Char == null;
		if (noChar)
		{
			Char = new PlayerCharacter("Player");
		}
		bool noRep = Char.rep == null;
		if (noRep)
		{
			Char.rep = new Reputation();
		}
	}

	public static int GetRep(int factionID)
	{
		PChar.ValidateRep();
		// A negative faction ID reads as neutral 0 instead of indexing the array.
		return (factionID >= 0) ? Char.rep.value[factionID] : 0;
	}

	/// <summary>
	/// Bands: −9000 or less gives −3, up to −3000 gives −2, up to −1000 gives −1. From 1000 it is
	/// 1, from 3000 it is 2, and from 9000 it is 3; anything strictly between −1000 and 1000 is 0.
	/// Examples: −3000 gives −2, 3000 gives 2, −999 gives 0.
	/// </summary>
	public static int GetRepRank(int factionID)
	{
		int rep = PChar.GetRep(factionID);
		int result;
		if (rep <= -9000)
		{
			result = -3;
		}
		else
		{
			if (rep > -9000 && rep <= -3000)
			{
				result = -2;
			}
			else
			{
				if (rep > -3000 && rep <= -1000)
				{
					result = -1;
				}
				else
				{
					if (rep >= 1000 && rep < 3000)
					{
						result = 1;
					}
					else
					{
						if (rep >= 3000 && rep < 9000)
						{
							result = 2;
						}
						else
						{
							result = ((rep < 9000) ? 0 : 3);
						}
					}
				}
			}
		}
		return result;
	}

	public static string GetRepName(int id)
	{
		return FactionDB.GetRelationName(PChar.GetRep(id));
	}

	/// <summary>
	/// Returns the first faction index at or above value, or −1. Faction 0 is skipped while the
	/// IsMarauder perk is held. Unlike GetRep, this does not call ValidateRep first.
	/// </summary>
	public static int GetAnyFactionWithMinReputation(int value)
	{
		int result;
		for (int i = 0; i < Char.rep.value.Length; i++)
		{
			bool meetsMinimum = Char.rep.value[i] >= value;
			if (meetsMinimum)
			{
				bool allowed = i != 0 || !PChar.IsMarauder;
				if (allowed)
				{
					result = i;
					return result;
				}
			}
		}
		result = -1;
		return result;
	}

	/// <summary>
	/// Strictly greater than value; LevelUp uses 999 to mean "any faction at rank 1 or above".
	/// </summary>
	public static bool HasAnyRepOverValue(int value)
	{
		PChar.ValidateRep();
		bool result;
		for (int i = 0; i < Char.rep.value.Length; i++)
		{
			bool overValue = Char.rep.value[i] > value;
			if (overValue)
			{
				result = true;
				return result;
			}
		}
		result = false;
		return result;
	}

	public static string GetReputationString()
	{
		bool noRep = Char.rep == null;
		if (noRep)
		{
			Char.rep = new Reputation();
		}
		string output = "";
		// Starts at 1, so faction 0 is never listed.
		for (int i = 1; i < FactionDB.count; i++)
		{
			int repRank = PChar.GetRepRank(i);
			string factionName = FactionDB.GetFaction(i).factionName;
			output = string.Concat(new object[]
			{
				output,
				"\n\n",
				factionName,
				": ",
				FactionDB.GetRelationName(Char.rep.value[i]),
				" <b>(",
				ColorSys.gray,
				"<size=14>",
				Char.rep.value[i],
				" / ",
				FactionDB.GetNextRankPoints(repRank),
				"</size></color>)</b><size=14>\n"
			});
			string smallEffect = ColorSys.darkGray + Lang.Get(5, 28) + "</color>";
			string largeEffect = smallEffect;
			// Effects scale with rank: 3% and 10% per rank step, positive or negative. For
			// example, rank −2 shows 6% and 20% in the negative colour.
			bool positiveRank = repRank > 0;
			if (positiveRank)
			{
				smallEffect = string.Concat(new object[]
				{
					ColorSys.infoPos,
					repRank * 3,
					"%</color> ",
					Lang.Get(5, 29)
				});
				largeEffect = string.Concat(new object[]
				{
					ColorSys.infoPos,
					repRank * 10,
					"%</color> ",
					Lang.Get(5, 29)
				});
			}
			bool negativeRank = repRank < 0;
			if (negativeRank)
			{
				smallEffect = string.Concat(new object[]
				{
					ColorSys.infoNeg,
					repRank * -3,
					"%</color> ",
					Lang.Get(5, 30)
				});
				largeEffect = string.Concat(new object[]
				{
					ColorSys.infoNeg,
					repRank * -10,
					"%</color> ",
					Lang.Get(5, 30)
				});
			}
			output = output + ColorSys.gray + "         " + Lang.Get(5, 31) + ": " + smallEffect + "</color></size>";
			output = output + "<size=14>" + ColorSys.gray + "         " + Lang.Get(5, 32) + ": " + largeEffect + "</color></size>";
		}
		return output;
	}

	/// <summary>
	/// Applies the difference only when it moves the value away from zero in the direction of the
	/// new value's sign. From 500 to 2000 it adds 1500. From 2000 to 500, or from −2000 to 0, it
	/// changes nothing.
	/// </summary>
	public static void SetRep(int factionID, int newValue, bool allowSkills)
	{
		int difference = newValue - Char.rep.value[factionID];
		bool shouldApply = (difference > 0 && newValue > 0) || (difference < 0 && newValue < 0);
		if (shouldApply)
		{
			PChar.AddRep(factionID, difference, false, -1, allowSkills);
		}
	}

	/// <summary>
	/// Game mode 1 turns reputation off entirely, and faction 0 or a zero amount is ignored. A
	/// positive rank limit applies only to gains and stops them once the rank reaches the limit or
	/// its negative. The amount actually changed comes back from ApplyRepChange and may differ from
	/// baseAmount.
	/// </summary>
	public static void AddRep(int factionID, int baseAmount, bool reflect = false, int posRankLimit = -1, bool allowSkills = true)
	{
		bool repDisabled = GameData.data.gameMode == 1;
		if (!repDisabled)
		{
			bool hasShip = ss != null;
			bool nothingToDo = factionID == 0 || baseAmount == 0;
			if (!nothingToDo)
			{
				int repRank = PChar.GetRepRank(factionID);
				bool hasRankLimit = posRankLimit != -1 && baseAmount > 0;
				if (hasRankLimit)
				{
					bool limitReached = repRank >= posRankLimit || repRank <= -posRankLimit;
					if (limitReached)
					{
						return;
					}
				}
				int change = Char.rep.ApplyRepChange(factionID, baseAmount, allowSkills);
				bool rankChanged = false;
				string factionName = FactionDB.GetFaction(factionID).factionName;
				string colorPrefix = ColorSys.infoPos + "<b>+";
				string signPrefix = "+";
				bool isNegative = change < 0;
				if (isNegative)
				{
					colorPrefix = ColorSys.infoNeg + "<b>";
					signPrefix = "";
				}
				string floatingText = string.Concat(new object[]
				{
					factionName,
					": ",
					colorPrefix,
					change,
					"</b></color> ",
					Lang.Get(5, 33)
				});
				string sideText = string.Concat(new object[]
				{
					factionName,
					": ",
					signPrefix,
					change,
					" ",
					Lang.Get(5, 33)
				});
				// Floating text needs the ship, but the side message is always added.
				if (hasShip)
				{
					ss.hpBarControl.ShowFloatingText(floatingText, 6, 1.5f);
				}
				SideInfo.AddMsg(sideText);
				bool reachedTopRank = false;
				// A rank crossing announces the new relation name, plays a sound only when the
				// rank rose, and runs the perk-unlock and quest triggers for the new rank.
				// Reaching rank 3 is remembered so allied sectors are refreshed at the end.
				bool rankDiffers = repRank != PChar.GetRepRank(factionID);
				if (rankDiffers)
				{
					SideInfo.AddMsg(string.Concat(new string[]
					{
						factionName,
						" ",
						Lang.Get(5, 34),
						" <b>",
						FactionDB.GetRelationName(Char.rep.value[factionID]),
						"</b>"
					}));
					bool rankRose = repRank < PChar.GetRepRank(factionID);
					if (rankRose)
					{
						SoundSys.PlaySound(4, true);
					}
					rankChanged = true;
					PerkDB.VerifyUnlockByReputation(factionID, PChar.GetRepRank(factionID));
					QuestDB.TriggerByReputation(factionID, PChar.GetRepRank(factionID));
					bool isTopRank = PChar.GetRepRank(factionID) == 3;
					if (isTopRank)
					{
						reachedTopRank = true;
					}
				}
				// With reflect set, allies receive half the amount and enemies the negated half,
				// both using integer division; baseAmount 5 gives allies 2 and enemies −2. Each
				// receives the same announcements and rank checks as the main faction.
				if (reflect)
				{
					List<Faction> relatedFactions = FactionDB.GetAlliedFactions(factionID);
					for (int i = 0; i < relatedFactions.Count; i++)
					{
						int alliedIndex = (int)relatedFactions[i].faction;
						factionName = relatedFactions[i].factionName;
						repRank = PChar.GetRepRank(alliedIndex);
						int alliedChange = Char.rep.ApplyRepChange(alliedIndex, baseAmount / 2, allowSkills);
						floatingText = string.Concat(new object[]
						{
							factionName,
							": ",
							colorPrefix,
							alliedChange,
							"</b></color> ",
							Lang.Get(5, 33)
						});
						sideText = string.Concat(new object[]
						{
							factionName,
							": ",
							signPrefix,
							alliedChange,
							" ",
							Lang.Get(5, 33)
						});
						if (hasShip)
						{
							ss.hpBarControl.ShowFloatingText(floatingText, 6, 1.5f);
						}
						SideInfo.AddMsg(sideText);
						bool alliedRankDiffers = repRank != PChar.GetRepRank(alliedIndex);
						if (alliedRankDiffers)
						{
							SideInfo.AddMsg(string.Concat(new string[]
							{
								factionName,
								" ",
								Lang.Get(5, 34),
								" <b>",
								FactionDB.GetRelationName(Char.rep.value[alliedIndex]),
								"</b>"
							}));
							bool alliedRankRose = repRank < PChar.GetRepRank(alliedIndex);
							if (alliedRankRose)
							{
								SoundSys.PlaySound(4, true);
							}
							rankChanged = true;
							PerkDB.VerifyUnlockByReputation(alliedIndex, PChar.GetRepRank(alliedIndex));
							QuestDB.TriggerByReputation(alliedIndex, PChar.GetRepRank(alliedIndex));
							bool alliedTopRank = PChar.GetRepRank(alliedIndex) == 3;
							if (alliedTopRank)
							{
								reachedTopRank = true;
							}
						}
					}
					// Sign styling is chosen again here because the enemy amount has the opposite
					// sign to baseAmount.
					int enemyAmount = baseAmount / 2 * -1;
					colorPrefix = ColorSys.infoPos + "<b>+";
					signPrefix = "+";
					bool enemyNegative = enemyAmount < 0;
					if (enemyNegative)
					{
						colorPrefix = ColorSys.infoNeg + "<b>";
						signPrefix = "";
					}
					relatedFactions = FactionDB.GetEnemyFactions(factionID);
					for (int j = 0; j < relatedFactions.Count; j++)
					{
						int enemyIndex = (int)relatedFactions[j].faction;
						factionName = relatedFactions[j].factionName;
						repRank = PChar.GetRepRank(enemyIndex);
						int enemyChange = Char.rep.ApplyRepChange(enemyIndex, enemyAmount, allowSkills);
						floatingText = string.Concat(new object[]
						{
							factionName,
							": ",
							colorPrefix,
							enemyChange,
							"</b></color> ",
							Lang.Get(5, 33)
						});
						sideText = string.Concat(new object[]
						{
							factionName,
							": ",
							signPrefix,
							enemyChange,
							" ",
							Lang.Get(5, 33)
						});
						bool shipPresent = ss;
						if (shipPresent)
						{
							ss.hpBarControl.ShowFloatingText(floatingText, 6, 1.5f);
						}
						SideInfo.AddMsg(sideText);
						bool enemyRankDiffers = repRank != PChar.GetRepRank(enemyIndex);
						if (enemyRankDiffers)
						{
							SideInfo.AddMsg(string.Concat(new string[]
							{
								factionName,
								" ",
								Lang.Get(5, 34),
								" <b>",
								FactionDB.GetRelationName(Char.rep.value[enemyIndex]),
								"</b>"
							}));
							bool enemyRankRose = repRank < PChar.GetRepRank(enemyIndex);
							if (enemyRankRose)
							{
								SoundSys.PlaySound(4, true);
							}
							rankChanged = true;
							PerkDB.VerifyUnlockByReputation(enemyIndex, PChar.GetRepRank(enemyIndex));
							QuestDB.TriggerByReputation(enemyIndex, PChar.GetRepRank(enemyIndex));
							bool enemyTopRank = PChar.GetRepRank(enemyIndex) == 3;
							if (enemyTopRank)
							{
								reachedTopRank = true;
							}
						}
					}
				}
				// Limits are enforced once after all changes; then friendly fire, allied sectors
				// and the galaxy map refresh only when some rank actually changed.
				Char.rep.VerifyReputationLimits();
				bool refreshFriendlyFire = rankChanged & hasShip;
				if (refreshFriendlyFire)
				{
					ss.RefreshFriendlyFireSystem();
				}
				if (reachedTopRank)
				{
					GameData.data.UpdateAlliedSectors();
				}
				bool refreshMap = rankChanged && GameObject.FindGameObjectWithTag("GalaxyMap");
				if (refreshMap)
				{
					GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>().ApplyCharacterChanges();
				}
				if (hasShip)
				{
					QuestControl.instance.VerifyReputationReachQuests_Delayed();
				}
			}
		}
	}


	/// <summary>
	/// Does nothing without a character with tutorials enabled and a ship. Aim mode 1 may swap the
	/// code for a controller variant before the seen check. Without setAsSeen, the entry stays
	/// unseen and can be shown again on later calls.
	/// </summary>
	public static void ShowTutorial(int code, bool setAsSeen = false)
	{
		bool tutorialsOff = Char == null || !Char.showTutorial;
		if (!tutorialsOff)
		{
			bool noShip = ss == null;
			if (!noShip)
			{
				Tutorial.Validate();
				bool usesController = ss.GetComponent<PlayerControl>().aimMode == 1;
				if (usesController)
				{
					code = Tutorial.CheckReplaceCodeForController(code);
				}
				bool notSeen = Char.tutorialSeen[code] == 0;
				if (notSeen)
				{
					Tutorial.Show(code);
					if (setAsSeen)
					{
						Char.tutorialSeen[code] = 1;
					}
				}
			}
		}
	}

	/// <summary>
	/// Already-held perks are ignored. Reputation limits are updated before the perk's reputation
	/// changes are applied, so those changes respect the new limits.
	/// </summary>
	public static void AddPerk(int perkID)
	{
		bool alreadyHas = PChar.HasPerk(perkID);
		if (!alreadyHas)
		{
			bool noPerks = Char.perks == null;
			if (noPerks)
			{
				Char.perks = new List<CharPerk>();
			}
			Char.perks.Add(new CharPerk(perkID));
			Char.UpdatePerkRepLimits();
			PChar.ApplyPerkRepChanges(PerkDB.Get(perkID));
			bool hasShip = ss;
			if (hasShip)
			{
				ss.GetComponent<PlayerControl>().calculateShipASAP = true;
			}
		}
	}

	/// <summary>
	/// Neutral rank 0 only lifts a negative value back to 0, with skills off, and leaves positive
	/// values alone. Other ranks go through SetRep with the rank's relation value plus the
	/// modifier, so they only move away from zero. Plain modifier changes are skipped when no ship
	/// exists.
	/// </summary>
	public static void ApplyPerkRepChanges(Perk perk)
	{
		bool hasRepChanges = perk.repChanges != null;
		if (hasRepChanges)
		{
			for (int i = 0; i < perk.repChanges.Length; i++)
			{
				ReputationChange reputationChange = perk.repChanges[i];
				bool setToRank = reputationChange.setToRank;
				if (setToRank)
				{
					bool isNeutralRank = reputationChange.setRankValue == 0;
					if (isNeutralRank)
					{
						bool isNegative = PChar.GetRep((int)reputationChange.faction) < 0;
						if (isNegative)
						{
							PChar.AddRep((int)reputationChange.faction, -PChar.GetRep((int)reputationChange.faction), false, -1, false);
						}
					}
					else
					{
						PChar.SetRep((int)reputationChange.faction, FactionDB.GetRelationValue(reputationChange.setRankValue) + reputationChange.modifier, true);
					}
				}
				else
				{
					bool hasShip = ss;
					if (hasShip)
					{
						PChar.AddRep((int)reputationChange.faction, reputationChange.modifier, false, -1, true);
					}
				}
			}
		}
	}

	public static string GetExplorerBonus()
	{
		string output = "<size=16><b>" + Lang.Get(5, 395) + "</b></size><size=14>\n";
		string color = ColorSys.infoText3;
		int explorer = PChar.Explorer(true);
		// Per Explorer point: 10 and 15 for the first two lines, 0.75% for the third and a 0.5%
		// reduction for the last. For example, 8 points show +80, +120, 6% and −4%.
		output = output + "\n" + color + Lang.Get(5, 396) + ":</color> <b>+" + (explorer * 10).ToString("0") + "</b>\n";
		output = output + "\n" + color + Lang.Get(5, 398) + " (" + Lang.Get(5, 397) + "):</color> <b>+" + (explorer * 15).ToString("0") + "</b>\n";
		output = output + "\n" + color + Lang.Get(5, 402, new object[]
		{
			"</color><b>" + ((float)explorer * 0.75f).ToString("0.##") + "%</b>" + color
		}) + "</color>\n";
		return output + "\n<b>-" + ((float)explorer * 0.5f).ToString("0.#") + "%</b> " + color + Lang.Get(5, 389) + "</color>\n</size>";
	}

	public static string GetFleetCommanderBonus()
	{
		string output = "<size=16><b>" + Lang.Get(5, 400) + "</b></size>\n<size=13>";
		string color = ColorSys.infoText3;
		output = output + "\n" + color + Lang.Get(5, 401, new object[]
		{
			"</color><b>" + PChar.FleetCommander(true).ToString() + "</b>"
		});
		// Lists six ship classes: i from 1 to 6 reads class definitions 0 to 5 and text entries
		// 101 to 106.
		for (int i = 1; i < 7; i++)
		{
			int fleetSpaceUsed = GameManager.predefinitions.shipClassDefinitions[i - 1].fleetSpaceUsed;
			output = string.Concat(new object[]
			{
				output,
				"\n",
				color,
				Lang.Get(5, 100 + i),
				":</color> <b>",
				fleetSpaceUsed,
				"</b>"
			});
		}
		return output + "</size>";
	}

	public static string GetSpacePilotBonus()
	{
		string output = "<size=16><b>" + Lang.Get(0, 350) + "</b></size>\n<size=13>";
		int spacePilot = PChar.SpacePilot();
		// Any fleet adds a warning line, since ApplySoloFlyingBonuses grants these bonuses only
		// without one.
		bool hasFleet = Char.GetFleetSize > 0;
		if (hasFleet)
		{
			output = output + "\n" + ColorSys.infoNeg + Lang.Get(0, 351) + "</color>\n";
		}
		for (int i = 1; i <= 12; i++)
		{
			output = output + "\n" + PChar.GetSpacePilotBonusString(i, spacePilot);
		}
		return output + "</size>";
	}

	public static string GetSpacePilotBonusString(int rank, int playerSpacePilot)
	{
		// A rank unlocks at 5 points per rank and is shown as two digits, so rank 1 shows "(05)"
		// and rank 12 shows "(60)". Locked ranks show "?" in grey.
		int requiredLevel = rank * 5;
		string color = ColorSys.mediumGray;
		string description = "<b>?</b>";
		bool unlocked = playerSpacePilot >= requiredLevel;
		if (unlocked)
		{
			color = ColorSys.silver;
			description = PChar.GetSpacePilotBonusDescription(rank);
		}
		return color + "<b>(" + requiredLevel.ToString("00") + ")</b></color> " + description;
	}

	private static string GetSpacePilotBonusDescription(int rank)
	{
		string color = ColorSys.infoText3;
		string description = string.Empty;
		string fluxSuffix = Lang.Get(5, 349) + "</color>";
		string noFluxSuffix = Lang.Get(5, 354) + "</color>";
		// Cases 1 to 11 show the same numbers that ApplySpacePilotBonus adds, so changing one side
		// means changing the other.
		switch (rank)
		{
		case 1:
			description = color + Lang.Get(5, 229, new object[]
			{
				Lang.Get(5, 236),
				"+2"
			});
			break;
		case 2:
			description = color + Lang.Get(0, 365) + ":</color> <b>+18</b>";
			break;
		case 3:
			description = color + Lang.Get(5, 323) + ":</color> <b>+3</b>, <b>+3%</b>";
			break;
		case 4:
			description = color + Lang.Get(5, 124) + ":</color> <b>+5</b> " + Lang.perSec;
			break;
		case 5:
			description = color + Lang.Get(23, 155) + ":</color> <b>+3%</b>";
			break;
		case 6:
			description = color + Lang.Get(5, 332, new object[]
			{
				"</color><b>15%</b>" + color
			}) + "</color>";
			break;
		case 7:
			description = color + Lang.Get(0, 399) + ":</color> <b>+100</b>, <b>+5%</b>";
			break;
		case 8:
			description = color + Lang.Get(5, 229, new object[]
			{
				Lang.Get(5, 236),
				"+6"
			}) + "\n\t   " + color + Lang.Get(0, 365) + ":</color> <b>+27</b>";
			break;
		case 9:
			description = color + Lang.Get(5, 334) + ":</color> <b>+2</b>";
			break;
		case 10:
			description = color + Lang.Get(5, 333) + ":</color> <b>+4</b>";
			break;
		case 11:
			color = ColorSys.infoText2;
			description = color + Lang.Get(5, 140) + ":</color> <b>+15%</b> " + color + fluxSuffix + "\n\t   " + color + Lang.Get(0, 365) + ":</color> <b>+60</b> " + color + noFluxSuffix;
			break;
		case 12:
			// The text entry chosen depends on whether the ship's class is above 3.
			description = ColorSys.infoText2 + Lang.Get(23, 161, new object[]
			{
				"<b>" + Lang.Get(23, (!(PChar.ss.shipClass > 3)) ? 40 : 10) + "</b>"
			}) + "</color>";
			break;
		}
		return description;
	}

	/// <summary>
	/// Adds to the ship's stats in place, so it relies on running once per full ship recalculation.
	/// Case 6 assigns instead of adding. Cases 3, 9 and 10 apply only to the player-character ship.
	/// </summary>
	private static void ApplySpacePilotBonus(int rank)
	{
		switch (rank)
		{
		case 1:
			PChar.ss.dmgBonus += 0.02f;
			break;
		case 2:
			PChar.ss.armor += 18;
			break;
		case 3:
			bool isPlayerCharacter = PChar.ss.shipData.isPlayerCharacter;
			if (isPlayerCharacter)
			{
				PChar.ss.cs.cargoSpace += 3;
				PChar.ss.cs.cargoSpace = Mathf.RoundToInt((float)PChar.ss.cs.cargoSpace * 1.03f);
			}
			break;
		case 4:
			PChar.ss.stats.weaponCooling += 5f;
			break;
		case 5:
			PChar.ss.stats.globalEfficiencyBonus += 0.03f;
			break;
		case 6:
			PChar.ss.stats.energyControlModifier = 0.15f;
			break;
		case 7:
			// The flat 100 is added before the 5% scaling: a base of 1000 becomes 1100 and then
			// 1155.
			PChar.ss.stats.baseHP += 100f;
			PChar.ss.stats.baseHP = Mathf.RoundToInt(PChar.ss.stats.baseHP * 1.05f);
			break;
		case 8:
			PChar.ss.dmgBonus += 0.06f;
			PChar.ss.armor += 27;
			break;
		case 9:
			bool isPlayerCharacter2 = PChar.ss.shipData.isPlayerCharacter;
			if (isPlayerCharacter2)
			{
				PChar.ss.shipData.weaponSpace += 2f;
			}
			break;
		case 10:
			bool isPlayerCharacter3 = PChar.ss.shipData.isPlayerCharacter;
			if (isPlayerCharacter3)
			{
				PChar.ss.shipData.equipmentSpace += 4;
			}
			break;
		case 11:
			PChar.ss.stats.flux_critChanceBonus += 15f;
			PChar.ss.stats.noFlux_Armor += 60;
			break;
		}
	}

	/// <summary>
	/// Applies nothing while any fleet exists. Otherwise every unlocked rank is applied
	/// cumulatively: a Space Pilot of 23 applies ranks 1 to 4, and the solo efficiency bonus is
	/// added on top.
	/// </summary>
	public static void ApplySoloFlyingBonuses()
	{
		bool hasFleet = Char.GetFleetSize > 0;
		if (!hasFleet)
		{
			int spacePilot = PChar.SpacePilot();
			for (int i = 1; i < 13; i++)
			{
				bool unlocked = spacePilot >= i * 5;
				if (unlocked)
				{
					PChar.ApplySpacePilotBonus(i);
				}
			}
			ss.stats.globalEfficiencyBonus += ss.stats.soloGlobalEfficiencyBonus;
		}
	}

	/// <summary>
	/// Removes the first entry with this ID, announces it and updates the reputation limits. Perk
	/// 305, which IsMarauder checks, also clears the deed that VerifyTimedUpdates decrements.
	/// Returns false when the perk is not held.
	/// </summary>
	public static bool RemovePerk(int perkID)
	{
		bool hasPerks = Char.perks != null;
		bool result;
		if (hasPerks)
		{
			for (int i = 0; i < Char.perks.Count; i++)
			{
				bool matches = Char.perks[i].perkID == perkID;
				if (matches)
				{
					Perk perk = PerkDB.Get(perkID);
					SideInfo.AddMsg(ColorSys.infoText2 + "<b>" + Lang.Get(0, 264, new object[]
					{
						perk.Name() + "</b></color>"
					}));
					Char.perks.RemoveAt(i);
					Char.UpdatePerkRepLimits();
					bool isMarauderPerk = perkID == 305;
					if (isMarauderPerk)
					{
						GameData.data.RemoveDeed("DestroyedIndSyndPMCShip");
					}
					result = true;
					return result;
				}
			}
		}
		result = false;
		return result;
	}

	public static bool HasPerk(int perkID)
	{
		return Char.HasPerk(perkID);
	}

	public static bool IsMarauder
	{
		get
		{
			return PChar.HasPerk(305);
		}
	}

	/// <summary>
	/// Returns the first Background perk in list order, skipping IDs PerkDB does not resolve, or
	/// null when none is held.
	/// </summary>
	public static Perk GetBackgroundPerk()
	{
		bool hasPerks = Char.perks != null;
		Perk result;
		if (hasPerks)
		{
			for (int i = 0; i < Char.perks.Count; i++)
			{
				Perk perk = PerkDB.Get(Char.perks[i].perkID);
				bool isBackground = perk != null && perk.type == PerkType.Background;
				if (isBackground)
				{
					result = perk;
					return result;
				}
			}
		}
		result = null;
		return result;
	}

	/// <summary>
	/// Moves timeAcquired forward, which delays expiry in VerifyTimedUpdates. Example: acquired at
	/// 100 with duration 600 and extended by 300, it expires after time 1000 instead of 700.
	/// </summary>
	public static bool ExtendTempPerk(int perkID, float seconds)
	{
		bool hasPerks = Char.perks != null;
		bool result;
		if (hasPerks)
		{
			for (int i = 0; i < Char.perks.Count; i++)
			{
				bool matches = Char.perks[i].perkID == perkID;
				if (matches)
				{
					Char.perks[i].timeAcquired += seconds;
					result = true;
					return result;
				}
			}
		}
		result = false;
		return result;
	}
}
