/*
 * Static catalogue of ShipBonus assets, loaded lazily from the ShipBonus resources folder. Each
 * public accessor calls Validate first, so the list is built once, and an asset's ID is its index
 * in load order. Callers get IDs from GetShipEnhancementBonusIDList or GetRandomBonus and turn
 * them back into assets with Get.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipBonusDB
{
	private static List<ShipBonus> list;
	private static bool loaded = false;

	private static void Validate ()
	{
		if(!loaded)
		{
			LoadShipBonuses();
		}
	}
	public static int count
	{
		get
		{
			Validate();
			return list.Count;
		}
	}
	static void LoadShipBonuses()
	{
		list = new List<ShipBonus>();

		int[] levelCounter;

		int tfees = System.Enum.GetValues(typeof(CrewPosition)).Length-1; // exclude captain
		levelCounter = new int[tfees];


		ShipBonus tempBonus = null;

		foreach(ShipBonus bonus in Resources.LoadAll<ShipBonus>("ShipBonus"))
		{
			// Instantiate makes a copy, so changes to list entries don't touch the loaded asset.
			tempBonus = Object.Instantiate(bonus);

			levelCounter[(int)tempBonus.field]++;

			list.Add(tempBonus);
		}
		loaded = true;
	}

	public static ShipBonus Get(int id)
	{
		Validate();
		// Returns null for -1, which GetRandomBonus returns when nothing matches, and for any id
		// past the end.
		if(id == -1 || id >= list.Count)
		{
			return null;
		}
		else
			return list[id];
	}

	public static List<int> GetShipEnhancementBonusIDList()
	{
		Validate();
		List<int> shipEnhancementIDs = new List<int>();
		// Three passes group IDs by rank 1, then 2, then 3, each in list order; rank 0 and other
		// values are left out.
		for(int i = 0; i < list.Count; i++)
		{
			if(list[i].shipEnhancementRank == 1)
				shipEnhancementIDs.Add(i);
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].shipEnhancementRank == 2)
				shipEnhancementIDs.Add(i);
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].shipEnhancementRank == 3)
				shipEnhancementIDs.Add(i);
		}

		return shipEnhancementIDs;
	}

	public static int GetRandomBonus(CrewPosition field, int rankLimit, CrewMember crewMember, ShipCrew crew, System.Random rand)
	{
		Validate();
		List<int> possibleSkills = new List<int>();

		List<WeaponType> gunnerWeaponsInUse = new List<WeaponType>();
		// Without a crew the list stays empty, which lets every weapon damage bonus through.
		if (crew != null) gunnerWeaponsInUse = crew.GetWeaponsBeingUsedByGunner(crewMember);

		for(int i = 0; i < list.Count; i++)
		{
			if(list[i].field == field && list[i].minSkillRank <= rankLimit)
			{
				// Weapon damage bonuses are kept only if they are kinetic, the gunner uses no
				// weapons, or the gunner uses that type; every other bonus passes.
				if(list[i] is SB_WeaponDmg == false || (list[i] as SB_WeaponDmg).weaponType == WeaponType.Kinetic || gunnerWeaponsInUse.Count == 0 ||
					gunnerWeaponsInUse.Contains((list[i] as SB_WeaponDmg).weaponType)) 
						possibleSkills.Add(i);
			}
		}
		if(possibleSkills.Count == 0)
			return -1;
		// rand.Next's upper bound is exclusive, so each matching ID has an equal chance.
		return possibleSkills[rand.Next(0, possibleSkills.Count)];
	}
}
