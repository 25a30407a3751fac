/*
 * Serves faction definitions and relation queries from lazily filled static state: every lookup
 * that touches factions or relations first runs ValidateData, which loads the factions from
 * GameManager.predefinitions with their localized texts and makes sure GameData.data.relations
 * exists. FactionRelations turns each faction's initialRelations into values for pairs of
 * factions. The rank helpers sort a value into tiers -3 to 3, using the thresholds 1000, 3000 and
 * 9000 on each side.
 */
using UnityEngine;
using System.Collections.Generic;

public class FactionDB
{
	private static List<Faction> factions;
	private static int factionsCount = -1; //FactionDB.Count needs to use this for initialization, because GetData() will need to check "count", and call Count, which would then call GetData again.

	public static int count
	{
		get
		{
			ValidateData();
			return factionsCount;
		}
	}

	
	/// <summary>
	/// Must run before any access to factions or relations. GetData runs only once, but the
	/// relations object is created whenever GameData.data lacks one.
	/// </summary>
	static void ValidateData()
	{
		if (factionsCount < 0)
			GetData();

		GameData.Validate();
	
		if (GameData.data.relations == null)
			GameData.data.relations = new FactionRelations();
	}

	public static void ApplyLanguage()
	{
		ValidateData();

		// Each faction owns a block of ten entries in text group 7. Faction 2, for example, reads
		// its name from 20, its control name from 21, its prefix from 22 and its station names
		// from 23 to 25.
		for (int i = 0; i < factions.Count; i++)
		{
			factions[i].factionName = Lang.Get(7, (i * 10));
			factions[i].factionControlName = Lang.Get(7, (i * 10) + 1);
			factions[i].namePrefix = Lang.Get(7, (i * 10) + 2);
			factions[i].stationName = new string[3];
			for (int n = 0; n < 3; n++)
			{
				factions[i].stationName[n] = Lang.Get(7, (i * 10) + 3 + n);
			}
		}
	}
	
	static void GetData()
	{
		factions = new List<Faction>();
		Predefinitions defins = GameManager.predefinitions;

		for (int i = 0; i < defins.factions.Length; i++)
		{
			defins.factions[i].factionName = Lang.Get(7, (i *10));
			defins.factions[i].factionControlName = Lang.Get(7, (i * 10) + 1);
			defins.factions[i].namePrefix = Lang.Get(7, (i * 10) + 2);
			defins.factions[i].stationName = new string[3];
			for (int n = 0; n < 3; n++)
			{
				defins.factions[i].stationName[n] = Lang.Get(7, (i * 10) + 3 + n);
			}
		 
			// The list stores the same Faction objects that the predefinitions hold, so the texts
			// set above, and any later change made through GetFaction, show up in both places.
			factions.Add(defins.factions[i]);
		}

		factionsCount = factions.Count;
	}

	public static Faction GetFaction(int id)
	{
		ValidateData();

		return factions[id];
	}

	public static List<Faction> GetEnemyFactions(int factionID)
	{
		ValidateData();

		var list = new List<Faction>();

		for (int i = 1; i < factions.Count; i++)
		{
			// GetRel returns 0 for the faction itself and for faction 0, so neither can land here.
			if (GetRel(i, factionID) <= -9000)
			{
				list.Add(factions[i]);
			}
		}

		return list;
	}

	public static List<Faction> GetAlliedFactions(int factionID)
	{
		ValidateData();

		var list = new List<Faction>();

		for (int i = 1; i < factions.Count; i++)
		{
			if (GetRel(i, factionID) >= 9000)
			{
				list.Add(factions[i]);
			}
		}

		return list;
	}

	public static int GetHostileFactionForQuest(int factionID)
	{
		ValidateData();

		// Candidates are factions at rank -1 or worse. Faction 4 keeps faction 5 only on a roll of
		// 1 or 2 out of 1 to 10, a 20% chance.
		var list = new List<int>();

		for (int i = 1; i < factions.Count; i++)
		{
			if (GetRel(i, factionID) <= -1000)
			{
				if (factionID == 4 && i == 5) //Assassinated shipyard. Go after pirates.
				{
					int r = Random.Range(1, 11);
					if (r <= 2)
					{
						list.Add(i);
					}
				}
				else
				{
					list.Add(i);
				}
			}
		}


		// For factionID 0 the loop adds nothing, since GetRel returns 0 whenever an id is 0. The
		// list therefore ends as [3, 0], and each is picked half the time.
		if (factionID == 0) //Targest vs Military faction has chance to be other faction.
		{
			list.Add(3);
		}

		// Adding 0 here also means the list is never empty before the random pick below.
		if (factionID == 0 || factionID == 3 || factionID == 4 || list.Count == 0) //Some factions always, the rest only if no other enemies, go after pirate :)
		{
			list.Add(0);
		}

		return list[Random.Range(0, list.Count)];
	}


	public static string GetPrefix(int index)
	{
		ValidateData();

		return factions[index].namePrefix;
	}

	public static string GetStationName(int factionIndex, int nameIndex)
	{
		ValidateData();

		return factions[factionIndex].stationName[nameIndex];
	}

	public static int GetRel(int ID1, int ID2)
	{
		ValidateData();

		return GameData.data.relations.GetRelation(ID1, ID2);
	}

	public static string GetRelationNameByRank(int rank)
	{
		return GetRelationName(GetRelationValue(rank));
	}

	public static string GetRelationName(int value)
	{
		// Both boundaries at ±1000 count as non-neutral: -1000 gives text 22 and 1000 gives text
		// 24. Only values from -999 to 999 keep the neutral text 23.
		string color = ColorSys.neutral;

		string s = Lang.Get(5, 23);
		if (value <= -9000)
		{
			color = ColorSys.infoNeg;
			s = Lang.Get(5, 20);
		}
		if (value > -9000 && value <= -3000)
		{
			color = ColorSys.infoNeg;
			s = Lang.Get(5, 21);
		}
		if (value > -3000 && value <= -1000)
		{
			color = ColorSys.infoNeg;
			s = Lang.Get(5, 22);
		}

		if (value >= 1000 && value < 3000)
		{
			color = ColorSys.infoPos;
			s = Lang.Get(5, 24);
		}
		if (value >= 3000 && value < 9000)
		{
			color = ColorSys.infoPos;
			s = Lang.Get(5, 25);
		}
		if (value >= 9000)
		{
			color = ColorSys.infoText3;
			s = Lang.Get(5, 26);
		}

		return color + s + "</color>";
	}

	public static string GetRelationColor(int value)
	{
		string color = ColorSys.neutral;
		if (value <= -9000)
		{
			color = ColorSys.infoNeg;
		}
		if (value > -9000 && value <= -3000)
		{
			color = ColorSys.infoNeg;
		}
		if (value > -3000 && value <= -1000)
		{
			color = ColorSys.infoNeg;
		}

		if (value >= 1000 && value < 3000)
		{
			color = ColorSys.infoPos;
		}
		if (value >= 3000 && value < 9000)
		{
			color = ColorSys.infoPos;
		}
		if (value >= 9000)
		{
			color = ColorSys.infoText3;
		}

		return color;
	}

	public static int GetRelationRank(int ID1, int ID2)
	{
		return GetRelationRank(GetRel(ID1, ID2));
	}

	/// <summary>
	/// For example, -4500 falls in (-9000, -3000] and gives -2, 2999 gives 1, and 3000 gives 2.
	/// </summary>
	public static int GetRelationRank(int value)
	{
		if (value <= -9000)
		{
			return -3;
		}
		if (value > -9000 && value <= -3000)
		{
			return -2;
		}
		if (value > -3000 && value <= -1000)
		{
			return -1;
		}

		if (value >= 1000 && value < 3000)
		{
			return 1;
		}
		if (value >= 3000 && value < 9000)
		{
			return 2;
		}
		if (value >= 9000)
		{
			return 3;
		}
		return 0;
	}

	public static int GetRelationValue(int rank)
	{
		int num = 0;

		switch (rank)
		{
			case -3:
				num = -9000;
				break;
			case -2:
				num = -3000;
				break;
			case -1:
				num = -1000;
				break;
			case 0:
				num = 0;
				break;
			case 1:
				num = 1000;
				break;
			case 2:
				num = 3000;
				break;
			case 3:
				num = 9000;
				break;
		}

		return num;
	}

	public static string GetNextRankPoints(int rank)
	{
		// For ranks 0 to 2 this is the value where the next rank starts. For negative ranks it is
		// the value the relation must rise above. Rank 3 shows a dash, and any input outside -3..3
		// shows ERROR.
		string num = "ERROR";

		switch (rank)
		{
			case -3:
				num = "-9000";
				break;
			case -2:
				num = "-3000";
				break;
			case -1:
				num = "-1000";
				break;
			case 0:
				num = "1000";
				break;
			case 1:
				num = "3000";
				break;
			case 2:
				num = "9000";
				break;
			case 3:
				num = "-";
				break;
		}

		return num;
	}
}

[System.Serializable]
public class FactionRelations
{
	/// <summary>
	/// Holds one entry per non-neutral pair, with ID1 always the smaller id, so lookups need to
	/// check only one order.
	/// </summary>
	private List<FactionRelationInfo> relation;

	public FactionRelations()
	{
		Predefinitions defins = GameManager.predefinitions;

		relation = new List<FactionRelationInfo>();

		FactionRelationInfo info = new FactionRelationInfo();
		for (int i = 0; i < defins.factions.Length; i++)
		{
			for (int n = 0; n < defins.factions[i].initialRelations.Length; n++)
			{
				TFactionRelation rel = defins.factions[i].initialRelations[n];

				if (rel != TFactionRelation.Neutral)
				{
					//Position
					if (i < n)
					{
						info.ID1 = i;
						info.ID2 = n;
					}
					else
					{
						info.ID1 = n;
						info.ID2 = i;
					}

					// The magnitude picks a power of three: an enum value of ±1 gives ±1000, ±2
					// gives ±3000 and ±3 gives ±9000, matching the rank thresholds.
					int pow = Mathf.Abs((int)rel);
					info.value = (int)(1000f * Mathf.Pow(3f, (pow - 1)));
					if (rel < 0) { info.value *= -1; }

					relation.Add(info);
				}
			}
		}
	}

	public int GetRelation(int ID1, int ID2)
	{
		// A faction's relation with itself, and any pair that includes faction 0, is always
		// neutral. When a pair was listed twice, the first matching entry wins.
		if (ID1 == ID2 || ID1 == 0 || ID2 == 0)
			return 0;

		int t1, t2;

		if (ID1 < ID2)
		{
			t1 = ID1; t2 = ID2;
		}
		else
		{
			t1 = ID2; t2 = ID1;
		}

		for (int i = 0; i < relation.Count; i++)
		{
			if (relation[i].ID1 == t1 && relation[i].ID2 == t2)
			{
				return relation[i].value;
			}
		}

		return 0;
	}
}
