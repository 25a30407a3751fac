/*
 * Keeps the static registry of all stations, with lookups by id that hide destroyed stations by
 * default. GetRandomStation searches sectors by faction, level, size and distance, widening these
 * filters on each pass until enough candidates are found. The class also generates random civilian
 * station names and builds combat stats for a station from its level, model, workshop status and
 * the game difficulty.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class StationSystem {

	/// <summary>
	/// Station's constructor creates the list when it is null, and every lookup here assumes it
	/// exists.
	/// </summary>
	public static List<Station> stationList;

	/// <summary>
	/// Also the id the next constructed station receives.
	/// </summary>
	public static int numberOfStations
	{
		get
		{
			return stationList.Count;
		}
	}

	public static string GetStationName(int id)
	{
		// The last matching station wins, and an empty string is returned when none matches.
		string name = "";
		for (int i = 0; i < stationList.Count; i++)
		{
			if (stationList[i].id == id)
			{
				name = stationList[i].stationName;
			}
		}
		return name;
	}

	public static Station GetStation(int id, bool allowDestroyed = false)
	{
		for (int i = 0; i < stationList.Count; i++)
		{
			// Returns the first match; destroyed stations are hidden unless allowDestroyed is set.
			if (stationList[i].id == id && (stationList[i].destroyed == false || allowDestroyed))
			{
				return stationList[i];
			}
		}

		return null;
	}

	public static Station GetRandomStation(int faction, int desiredLevel, int minDist, int maxDist, int minSectorSize, TSector fromSector, bool allowDestroyed, int minResults)
	{
		if (fromSector == null)
		{
			fromSector = GameData.data.sectors[0];
		}
		List<TSector> sectorList = GameData.data.sectors;
		List<Station> filteredList = new List<Station>();
		Station station;

		int loops = 0;
		if (minResults < 1)
		{
			minResults = 10;
		}
		// desiredLevel -1 disables the level filter. maxDist -2 switches to closest mode, which
		// searches 1..20 and returns the nearest station found.
		int minSectorLevel = desiredLevel - 2;
		int maxSectorLevel = desiredLevel + 2;

		float dist;
		bool closest = false;
		Station closestStation = null;
		float closestDist = 9999;
		if (maxDist == -2)
		{
			closest = true;
			minDist = 1;
			maxDist = 20;
			minResults = 1;
		}

		// Each pass rebuilds the list, then widens the filters: 10..15 becomes 9..17, then 8..19.
		// After 10 passes, minResults and minSectorSize drop by one per pass, and after 40 a
		// positive faction becomes 0. The search stops after 60 passes.
		while (filteredList.Count < minResults && loops < 60)
		{
			filteredList = new List<Station>();
			for (int n = 0; n < sectorList.Count; n++)
			{
				//has required size and faction? (if so add them all to a list)

				//level in range?
				if (sectorList[n].size >= minSectorSize && (desiredLevel == -1 || (sectorList[n].level >= minSectorLevel && sectorList[n].level <= maxSectorLevel)))
				{
					dist = Vector2.Distance(fromSector.posV2, sectorList[n].posV2);
					// The origin sector itself is excluded.
					if (minDist <= dist && dist <= maxDist && sectorList[n] != fromSector)
					{
						for (int i = 0; i < sectorList[n].stationIDs.Count; i++)
						{
							station = GetStation(sectorList[n].stationIDs[i], allowDestroyed);
							if (station != null)
							{
								if (station.factionIndex == faction || faction == -1)
								{
									filteredList.Add(station);
									if (closest && dist < closestDist)
									{
										closestStation = station;
										closestDist = dist;
									}
								}
							}
						}
					}
				}
			}
			loops++;

			//extend filter limits
			minDist -= 1;
			maxDist += 2;
			minSectorLevel -= 1;
			maxSectorLevel += 1;
			if (loops > 10)
			{
				minResults -= 1;
				if (minResults < 1)
				{
					minResults = 1;
				}
				if (loops > 40 && faction > 0)
				{
					faction = 0;
				}
				//reduce min
				minSectorSize -= 1;
			}
		}

		if (closest && closestStation != null)
		{
			return closestStation;
		}
		else if (filteredList.Count == 0)
		{
			Debug.Log("ERROR: Couldn't find Station.");
			return stationList[0];
		}
		else
		{
			return filteredList[UnityEngine.Random.Range(0, filteredList.Count)];
		}
	}

	/// <summary>
	/// Marks the station with the given id as destroyed
	/// </summary>
	/// <param name="id">Station ID</param>
	public static bool DestroyStation(int id)
	{
		for (int i = 0; i < stationList.Count; i++)
		{
			if (stationList[i].id == id)
			{
				stationList[i].destroyed = true;
				return true;
			}
		}

		return false;
	}

	public static string GenerateCivilianStationName()
	{
		//this is just in case a civilian with a military order ever spawns around
		string stationName = "";
		// Picks a base word. A third of names then get a number from 2 to 10, and 2/9 get a
		// descriptor word. Every name ends in Station or Outpost, for example "Gamma 7 Outpost".
		int nameIndex = UnityEngine.Random.Range(1, 11);
		switch (nameIndex)
		{
			case 1:
				stationName = "Alpha";
				break;
			case 2:
				stationName = "Beta";
				break;
			case 3:
				stationName = "Gamma";
				break;
			case 4:
				stationName = "Omega";
				break;
			case 5:
				stationName = "Arturious";
				break;
			case 6:
				stationName = "Mongrel";
				break;
			case 7:
				stationName = "Babylon";
				break;
			case 8:
				stationName = "Solaris";
				break;
			case 9:
				stationName = "Oberon";
				break;
			case 10:
				stationName = "Pearl";
				break;
		}
		//Extra: type and variation
		nameIndex = UnityEngine.Random.Range(0, 3);
		if (nameIndex == 0)
		{
			stationName += " " + UnityEngine.Random.Range(2, 11);
		}
		else if (UnityEngine.Random.Range(0, 3) == 0)
		{
			nameIndex = UnityEngine.Random.Range(1, 11);
			switch (nameIndex)
			{
				case 1:
					stationName += " Star";
					break;
				case 2:
					stationName += " Battle";
					break;
				case 3:
					stationName += " Social";
					break;
				case 4:
					stationName += " Power";
					break;
				case 5:
					stationName += " Mining";
					break;
				case 6:
					stationName += " Trade";
					break;
				case 7:
					stationName += " Overseer";
					break;
				case 8:
					stationName += " Science";
					break;
				case 9:
					stationName += " Diplomat";
					break;
				case 10:
					stationName += " Eco";
					break;
			}
		}
		//Final: station or outpost
		nameIndex = UnityEngine.Random.Range(0, 2);
		if (nameIndex == 0)
		{
			stationName += " Station";
		}
		else
		{
			stationName += " Outpost";
		}
		return stationName;
	}

	public static ShipStats GetStationStats(Station station, SpaceShip ss)
	{
		// A null station uses level 1 and model 1.
		int level = 1;
		int model = 1;
		if (station != null)
		{
			level = station.level;
			model = station.modelIndex + 1;
		}

		ShipStats stats = new ShipStats(ss);
		// For example, level 10 with modelIndex 1 (model 2) gives 6500 HP and 1500 shield.
		stats.baseHP = 2500 + level * 200 * model;
		stats.baseEnergy = 500 + level * 100 * model;
		stats.currEnergy = stats.baseEnergy;
		stats.energyGenerated = 100 + level * 10 * model;
		stats.energyExpend = 50 + level * 2 * model;
		stats.baseShield = 300 + level * 60 * model;
		stats.currShield = stats.baseShield;
		stats.shieldRecharge = (float)(10 + level * 2 * model);
		stats.shieldAbsorb = 5 + level * model;
		stats.modelData = new ShipModelData();
		stats.modelData.sizeScale = 6 + model;
		stats.weaponCooling = 50 + model * 40;
		stats.hpRegen = 0.02f + 0.015f * GameData.data.difficulty;
		ss.armor = 100 + 5 * level;
		ss.dmgBonus += 0.2f;
		// Workshop doubling comes before the difficulty multipliers, so the two compound on hard.
		if (station is Workshop)
		{
			stats.baseHP *= 2;
			ss.armor += 400;
			stats.hpRegen *= 3f;
			stats.shieldRecharge *= 3;
		}

		for (int i = 0; i < ss.slotHeatCap.Length; i++)
		{
			ss.slotHeatCap[i] = 200;
		}

		if (GameData.data.difficulty == -1)
		{
			//Easy: 20% less dmg, 20% less hp, 100 less armor
			stats.baseHP *= 0.8f;
			ss.armor -= 100;
			ss.dmgBonus += -0.2f;
		}

		if (GameData.data.difficulty == 1)
		{
			//hard: 50% more dmg, 50% more hp, 50% more shield, 100 more armor, 30% more armor modifier
			stats.baseHP *= 1.5f;
			stats.baseShield *= 1.5f;
			// Refilled after scaling so the station starts with a full shield.
			stats.currShield = stats.baseShield;
			ss.armor += 100;
			ss.armorMod += 0.3f;
			ss.dmgBonus += 0.5f;
		}

		return stats;
	}

	public static void GenerateWeaponMods(WeaponStatsModifier mods)
	{
		mods.rangeBonus = 50;
		mods.rangeBonusPerc = 0.1f;
	}
}
