using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FactionPresence
{
	public List<int> presence;

	public int totalPresence = 0;

	public FactionPresence()
	{
		presence = new List<int>();
	}

	//Generate presence through 'generateLevel'
	public FactionPresence(TSector sector, int[] stationsByFaction)
	{
		totalPresence = 0;
		float percentPop = sector.population * 0.01f;

		presence = new List<int>();
		for (int i = 0; i < FactionDB.count; i++)
		{
			int t = 0;
			switch (i)
			{
				case 0: //Pirates
					t = Mathf.RoundToInt(Random.Range(50, 101) * percentPop);
					t += sector.stationIDs.Count * (int)(20 * percentPop);
					if (t < 2) { t = 2; } //At least two pirates must exist
					break;
				case 1: //Military
					t = Mathf.RoundToInt(Random.Range(40, 81) * percentPop);
					t += sector.asteroidFields.Count * (int)(30 * percentPop);
					t += sector.stationIDs.Count * (int)(10 * percentPop);
					if (t < 1) { t = 1; }
					break;
				case 2: //Traders
					t = Mathf.RoundToInt(Random.Range(40, 81) * percentPop);
					t += sector.stationIDs.Count * (int)(30 * percentPop);
					if (t < 1) { t = 1; }
					break;
				case 3: //Merchants
					t = Mathf.RoundToInt(Random.Range(30, 51) * percentPop);
					t += GetPresence(0) / 3; //Depends from pirates
					t += GetPresence(1) / 3; //Depends from military
					t += GetPresence(2) / 3; //Depends from traders
					if (t < 1) { t = 1; }
					break;
				case 4: //Aliens
					t = Mathf.RoundToInt(Random.Range(40, 81) * percentPop);
					if (t > 0)
					{
						t += sector.level * (int)(5 * percentPop);
					}
					if (t < 1) { t = 1; }
					break;
				case 5: //Free Miners
					t = Mathf.RoundToInt(Random.Range(10, 21) * percentPop);
					break;
				case 6: //Civilians
					t = Mathf.RoundToInt(Random.Range(10, 21) * percentPop);
					break;
			}

			//sum again to depend whether there's a station as well
			t += stationsByFaction[i] * 20;

			//If faction with disputes with the controller, they tend to have less presence... they are here under protest.
			if (sector.factionControl > 0 && FactionDB.GetRel(sector.factionControl, i) < 0)
			{
				t /= 3;
			}

			//Special exceptions
			if (sector.x == 25 && sector.y == 14)
			{
				t /= 2; //Oasis only displays half presence, to avoid someone from farming for commerce medals without paying the toll fee
			}

			totalPresence += t;
			presence.Add(t);
		}

		// A total of 90 gives the controller +30 (total 120), and its main sector adds half of
		// that, +60 (total 180). totalPresence must stay equal to the sum for GetRandomFaction.
		if (sector.factionControl >= 0)
		{
			presence[sector.factionControl] += totalPresence / 3;
			totalPresence += totalPresence / 3;

			//Extra boost in the faction main sector
			if (GameData.data.IsThisTheMainSector(sector.factionControl, sector.x, sector.y))
			{
				presence[sector.factionControl] += totalPresence / 2;
				totalPresence += totalPresence / 2;
			}
		}
	}

	public FactionPresence(int density, Quadrant quad)
	{
		float[] stren = GameData.data.GetFactionStrengthByQuadrant(new Vector2(quad.x, quad.y));
		int merchant = 0;
		// Values 0–2, so a faction is active in two of three cases when density > 25.
		// activeFaction ranges over 1..count-2.
		int centralFaction = Random.Range(0, 3);
		int activeFaction = -1;
		if (density > 25 && centralFaction > 0)
		{
			activeFaction = Random.Range(1, FactionDB.count - 1);
		}

		presence = new List<int>();
		for (int i = 0; i < FactionDB.count; i++)
		{
			int t = 0;
			switch (i)
			{
				case 0: //Pirates
					t = Random.Range(5, density + 6);
					break;
				case 1: //Military
					t = Random.Range(0, 40);
					if (activeFaction == i)
						t += 110;
					break;
				case 2: //Traders
					if (density > 30)
					{
						t = Random.Range(20, 40);
						if (activeFaction == i)
							t += 110;
					}
					break;
				case 3: //Merchants
					merchant = (GetPresence(0) + GetPresence(1) + GetPresence(2)) / 2;
					t = Random.Range(0, merchant);
					if (activeFaction == i)
						t += 110;
					break;
				case 4: //Aliens
					t = Random.Range(0, 30);
					if (activeFaction == i)
						t += 110;
					break;
				case 5: //Free Miners
					if (density < 15)
					{
						t = Random.Range(1, 10);
					}
					break;
				case 6: //Civilians
					if (density < 10)
					{
						t = Random.Range(1, 10);
					}
					break;
			}

			// Truncates after scaling, so low strength can drop a faction to 0.
			t = (int)(t * stren[i]);

			totalPresence += t;
			presence.Add(t);
		}
	}

	public int GetPresence(int index)
	{
		return presence[index];
	}

	public void ReducePresence(int index, int amount)
	{
		if (amount > presence[index])
			amount = presence[index];

		// Share removed, e.g. 30 of 120 gives 25%.
		int percent = (int)(((float)amount / (float)presence[index]) * 100);

		presence[index] -= amount;
		totalPresence -= amount;

		string facName = FactionDB.GetFaction(index).factionName;

		SideInfo.AddMsg(Lang.Get(5, 27, facName) + " " + percent.ToString("0") + "%");
	}


	/// <summary>
	/// Weighted pick, rolling 1..totalPresence. Factions at 0 are never chosen, and a total of 0
	/// falls back to faction 0.
	/// </summary>
	public int GetRandomFaction()
	{
		int r = Random.Range(1, totalPresence + 1);
		int current = 0;
		int pres = 0;
		for (int i = 0; i < FactionDB.count; i++)
		{
			pres = GetPresence(i);
			if (r > current && r <= (pres + current))
				return i;

			current += pres;
		}

		Debug.Log("ERROR on GetRandomFaction");
		return 0;
	}


	//Tries to attack your station!!
	public int GetEnemyFaction()
	{
		// Checks in index order and the first success wins, so lower indices get the first chance.
		for (int i = 1; i < FactionDB.count; i++) //For all hostile factions
		{
			if (PChar.GetRepRank(i) < 0)
			{
				//If I meet them, chance of attack
				int chance = 5 + GetPresence(i) / 10;

				// Presence 50 gives a chance of 10, so rolls 1–9, a 9% chance.
				if (Random.Range(1, 101) < chance)
				{
					return i;
				}
			}
		}

		return -1;
	}
}
