/*
 * Holds the game's perk catalogue as a lazily built static list and syncs perk unlocks, best times
 * and achievements with Steam user stats. Validate builds the list on its first successful call,
 * once Steam and its stats are ready. It loads the Perk assets from five resource folders and
 * reads each perk's saved state; until then, lookups return null, zero or false. It also creates
 * one hidden perks panel under the object tagged PerkHolder, which the Open and Close methods
 * forward to. AcquirePerk is the main entry point during play: it unlocks through Unlock, applies
 * the perk's side effects, stores stats once and adds the perk to the player character.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Steamworks;

public class PerkDB
{

	/// <summary>
	/// Null until Validate succeeds; the public lookups all go through Validate first.
	/// </summary>
	static List<Perk> perks;
	static GameObject perksPanel;

	public static Sprite lockedSprite;


	/// <summary>
	/// The early returns leave perks null, so the next call tries again. While stats are inactive,
	/// each attempt also calls SteamStats.Initialize.
	/// </summary>
	static bool Validate()
	{
	if (perks == null)
		{
			if (!SteamManager.Initialized)
			{
				Debug.Log("ERROR! Steam not initialized");
				return false;
			}
			else if (!SteamStats.active)
			{
				Debug.Log("ERROR! Steam Stats not available. Trying to initialize...");
				SteamStats.Initialize();
				return false;
			}

			perks = new List<Perk>();
			LoadPerks();
			lockedSprite = Resources.Load<Sprite>("Sprites/locked");

			// Passing false only reads the purchase time here and keeps it from unlocking perk
			// 323.
			CheckPurchaseDate(false);

		}

		// Checked separately from perks, so a destroyed panel is recreated while the loaded list
		// is kept.
		if (perksPanel == null)
		{
			Transform parentCanvas = GameObject.FindGameObjectWithTag("PerkHolder").transform;
			perksPanel = GameObject.Instantiate(ObjManager.GetObj("UI/PerksPanel"), parentCanvas);
			perksPanel.SetActive(false);
		}
		return true;

	}

	/// <summary>
	/// Unlocks perk 323 only when asked to and when the earliest purchase time is before the fixed
	/// cutoff. It returns the purchase time as text either way.
	/// </summary>
	public static string CheckPurchaseDate(bool unlockPerkAlso)
	{
		uint time_2022 = 1659495600;
		uint time = SteamApps.GetEarliestPurchaseUnixTime(SteamUtils.GetAppID());

		if (unlockPerkAlso && time < time_2022)
		{
			Unlock(323);
		}
		return UnixTimeToDateTime(time).ToString();
	}
	/// <summary>
	/// Counts seconds from the Unix epoch, e.g. 60 gives one minute past it.
	/// </summary>
	public static DateTime UnixTimeToDateTime(long unixtime)
	{
		DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		return dtDateTime.AddSeconds(unixtime);
	}

	public static int totalPerks
	{
		get
		{
			if (!Validate())
			{
				return 0;
			}
			return perks.Count;
		}
	}

	/// <summary>
	/// Folder order sets list order, so GetByIndex sees Background perks first, then Experience,
	/// Feat, Karma and Volatile. Each asset is instantiated, so the lock fields set below go on the
	/// copy rather than on the loaded asset.
	/// </summary>
	private static void LoadPerks()
	{
		Perk[] temp = null;
		for (int j = 0; j < 5; j++)
		{
			switch (j)
			{
				case 0:
					temp = Resources.LoadAll<Perk>("Perks\\Background");
					break;
				case 1:
					temp = Resources.LoadAll<Perk>("Perks\\Experience");
					break;
				case 2:
					temp = Resources.LoadAll<Perk>("Perks\\Feat");
					break;
				case 3:
					temp = Resources.LoadAll<Perk>("Perks\\Karma");
					break;
				case 4:
					temp = Resources.LoadAll<Perk>("Perks\\Volatile");
					break;
			}
			foreach (Perk perkTemp in temp)
			{
				Perk perk = GameObject.Instantiate(perkTemp);
				int stateMode;
				if (SteamUserStats.GetStat("perk_" + perk.id.ToString("000"), out stateMode))
				{
					// Stat 1 means unlocked normally and 2 means unlocked at difficulty 1; any
					// other value, such as 0, stays locked. A perk whose stat can't be read is
					// treated as unlocked.
					perk.locked = ((stateMode == 1) || (stateMode == 2)) ? false : true;
					perk.statMode = stateMode;
					perk.showLockState = true;
					if (!perk.locked)
					{
						float timeRecord = 0;
						// The best time is read only for unlocked perks.
						if (SteamUserStats.GetStat("perk_time_" + perk.id.ToString("000"), out timeRecord))
						{
							perk.timeRecord = timeRecord;
						}
					}
				}
				else
				{
					perk.locked = false;
				}
				perks.Add(perk);

			}
		}
	}

	/// <summary>
	/// Returns true only when this call changed the stored stat; the caller then has to call
	/// StoreStats. Unlocking is refused on relaxed difficulty -1 unless the perk allows it, and
	/// whenever game data has perk unlocks off.
	/// </summary>
	public static bool Unlock(int id)
	{
		Validate();
		Perk perk = Get(id);
		if (perk == null)
		{
			Debug.Log("ERROR: No Perk of ID: " + id);
			return false;
		}

		if (GameData.data.difficulty == -1 && !perk.unlockOnRelaxedMode)
		{
			return false;
		}

		if (!GameData.data.perkUnlocks)
		{
			SideInfo.AddMsg(ColorSys.infoNeg + Lang.Get(6, 60) + "</color>");
			return false;
		}

		// Also upgrades a perk stored at stat 1 when it is earned again on difficulty 1: its stat
		// becomes 2 and the unlock is announced again.
		if (perk.locked || (perk.statMode == 1 && GameData.data.difficulty == 1))
		{
			perk.locked = false;
			int statMode = 1;
			if (GameData.data.difficulty == 1)
			{
				statMode = 2;
			}

			SteamUserStats.SetStat("perk_" + perk.id.ToString("000"), statMode);
			perk.statMode = statMode;
			SoundSys.PlaySound(16, true);
			SideInfo.AddMsg(ColorSys.infoText2 + "<b>" + Lang.Get(0, 260, perk.Type()) + " " + perk.Name() + "</b></color>");
			SidePanel.ShowPerk(id, 1, true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// On relaxed difficulty, a perk that stays locked isn't granted. Otherwise it removes replaced
	/// perks and listed quests, sets the achievement and keeps the lowest time played. It stores
	/// stats in one call if anything changed, then adds the perk to the character unless the
	/// character already has it.
	/// </summary>
	public static void AcquirePerk(int id)
	{
		Perk perk = Get(id);
		if (perk == null)
		{
			return;
		}

		bool hasToSaveStats = Unlock(id);

		if (GameData.data.difficulty == -1 && perk.locked)
		{
			return;
		}

		CheckReplacePerks(perk);
		CheckRemoveQuests(perk);


		if (perk.isAchievement && !perk.locked)
		{
			SetAchievementTrue(perk.id);
			hasToSaveStats = true;
		}

		if (perk.keepTimeRecord && !perk.locked)
		{
			// A time record of 0 means none yet; any lower or equal time replaces the saved one.
			if (perk.timeRecord == 0 || GameData.timePlayed <= perk.timeRecord)
			{
				perk.timeRecord = GameData.timePlayed;
				SteamUserStats.SetStat("perk_time_" + perk.id.ToString("000"), perk.timeRecord);
				hasToSaveStats = true;
			}
		}

		if (hasToSaveStats)
		{
			SteamUserStats.StoreStats();
		}

		// Stats are saved before this check, so acquiring a perk the character already owns can
		// still improve its time record.
		if (PChar.HasPerk(id))
		{
			return;
		}

		PChar.AddPerk(id);
		SoundSys.PlaySound(5, true);
		SideInfo.AddMsg(ColorSys.infoText3 + "<b>" + Lang.Get(0, 261, perk.Type()) + " " + perk.Name() + "</b></color>");
		SidePanel.ShowPerk(id, 2, true);
	}

	public static void SetAchievementTrue(int code)
	{
		if (SteamStats.active)
		{
			SteamUserStats.SetAchievement("ach_" + code.ToString("000"));
		}
	}
	public static void SetAchievementFalse(int code)
	{
		if (SteamStats.active)
		{
			SteamUserStats.ClearAchievement("ach_" + code.ToString("000"));
		}
	}

	/// <summary>
	/// Clears achievement 323, sets 324 when perk 324 is unlocked, then stores stats.
	/// </summary>
	public static void CheckPerksAndAchievements()
	{
		SteamUserStats.ClearAchievement("ach_323");
		Perk perk = Get(324);
		if (perk != null && !perk.locked)
		{
			SteamUserStats.SetAchievement("ach_324");
		}
		SteamUserStats.StoreStats();
	}

	private static void CheckReplacePerks(Perk perk)
	{
		// The current background perk is removed before the new one is added.
		if (perk.type == PerkType.Background)
		{
			PChar.RemovePerk(PChar.GetBackgroundPerk().id);
		}

		if (perk.replacePerks != null)
		{
			for (int j = 0; j < perk.replacePerks.Length; j++)
			{
				PChar.RemovePerk(perk.replacePerks[j].id);
			}
		}
	}

	private static void CheckRemoveQuests(Perk perk)
	{
		if (perk.removeQuests != null)
		{
			for (int j = 0; j < perk.removeQuests.Length; j++)
			{
				PChar.Char.AbandonQuestRef(perk.removeQuests[j]);
			}
		}
	}

	/// <summary>
	/// Only rank 2 grants anything. For example, faction 3 at rank 2 grants perk 5 if the character
	/// holds any of perks 0, 1 or 2, while factions 1 and 2 need perk 0.
	/// </summary>
	public static void VerifyUnlockByReputation(int factionIndex, int rank)
	{
		bool hasPower = PChar.HasPerk(0);
		bool hasMaterial = PChar.HasPerk(1);
		bool hasKarma = PChar.HasPerk(2);

		if (factionIndex == 1 && rank == 2 && hasPower)
		{
			AcquirePerk(1);
		}
		if (factionIndex == 2 && rank == 2 && hasPower)
		{
			AcquirePerk(2);
		}
		if (factionIndex == 3 && rank == 2 && (hasPower || hasMaterial || hasKarma))
		{
			AcquirePerk(5);
		}
	}

	/// <summary>
	/// Linear search by id; returns null when the id isn't found or Steam isn't ready.
	/// </summary>
	public static Perk Get(int id)
	{
		if (!Validate())
		{
			return null;
		}
		for (int j = 0; j < perks.Count; j++)
		{
			if (perks[j].id == id)
			{
				return perks[j];
			}
		}
		return null;
	}

	public static Perk GetByIndex(int ind)
	{
		if (!Validate())
		{
			return null;
		}
		// Indexes past the end give null.
		if (ind < perks.Count)
		{
			return perks[ind];
		}
		return null;
	}

	/// <summary>
	/// Returns the shared list itself, or null if Validate failed.
	/// </summary>
	public static List<Perk> GetAllPerks()
	{
		Validate();
		return perks;
	}

	public static bool Open(PerkType[] requestType = null, AddPerkControl apc = null, bool justUnlocked = false)
	{
		if (!Validate())
		{
			return false;
		}

		if (perksPanel)
		{
			perksPanel.GetComponent<PerksPanel>().Open(requestType, apc, justUnlocked);
		}
		return true;
	}

	public static void Close()
	{
		if (!Validate())
		{
			return;
		}

		if (perksPanel)
		{
			perksPanel.GetComponent<PerksPanel>().Close();
		}
	}

	public static void ClosePanelOnly()
	{
		if (!Validate())
		{
			return;
		}

		if (perksPanel)
		{
			perksPanel.GetComponent<PerksPanel>().ClosePanelOnly();
		}
	}

	public static bool OpenShips(StartingShipControl ssc)
	{
		if (!Validate())
		{
			return false;
		}

		if (perksPanel)
		{
			perksPanel.GetComponent<PerksPanel>().OpenShips(ssc);
		}
		return true;
	}

	public static bool OpenCrewMembers(StartingCrewControl scc)
	{
		if (!Validate())
		{
			return false;
		}

		if (perksPanel)
		{
			perksPanel.GetComponent<PerksPanel>().OpenCrewMembers(scc);
		}
		return true;
	}



}

public enum PerkType
{
	Background, Experience, Feat, Karma, Volatile
}
