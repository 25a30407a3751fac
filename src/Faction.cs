using UnityEngine;

[System.Serializable]
public class Faction
{
	public int id;
	public TFaction faction;
	public string refName;
	[HideInInspector]
	public string factionName;
	[HideInInspector]
	public string factionControlName;
	public Color color;
	[HideInInspector]
	public string namePrefix;
	[HideInInspector]
	public string[] stationName;
	public Sprite sprite;
	public bool military;
	public Perk basePerk;
	public int characterIndex;

	[Header("Quest chances")]
	public QuestChances questChances;

	public ShipType[] shipTypes;
	public ShipBonus[] shipBonuses;
	public SpaceShipData[] dreadnoughtBuilds;
	public int[] spinalMountWeapons;

	[Header("Other")]
	public TFactionRelation[] initialRelations = new TFactionRelation[7]; //Assign if different from neutral

	public Color GetFactionColorGlow()
	{
		// Color is a struct, so changing c leaves the faction's color untouched.
		Color c = color;
		c.a *= 1.0f;

		return c;
	}

	/// <summary>
	/// Rolls 1–100 and walks cumulative spawnChance bands, e.g. chances 60 and 40 give rolls 1–60
	/// to the first type and 61–100 to the second. If the chances sum below the roll, nothing
	/// matches and null is returned.
	/// </summary>
	public ShipType GetRandomShipType()
	{
		if (shipTypes == null)
		{
			Debug.Log("ERROR null 'shipTypes' in Faction class");
			return new ShipType();
		}

		int current = 0;
		int r = Random.Range(1, 101);

		for (int i = 0; i < shipTypes.Length; i++)
		{
			if (r > current && r <= (current + shipTypes[i].spawnChance))
			{
				return shipTypes[i];
			}
			current += shipTypes[i].spawnChance;
		}

		Debug.Log("ERROR getting ship type in Faction class");
		return null;
	}

	public TWeapon GetSpinalMountWeapon(int level)
	{
		TWeapon weapon;

		if (spinalMountWeapons == null || spinalMountWeapons.Length == 0)
		{
			// Without a spinal list, any AI weapon within level ±10 for this faction id is used.
			weapon = GameData.data.GetRandomWeaponForAI(level, level - 10, level + 10, false, false, false, false, false, false, id);
		}
		else
		{
			int index = 0;
			if (spinalMountWeapons.Length > 1)
			{
				//The higher the level, the more likely is to get a higher index (better weapon)
				float divisions = 50f / spinalMountWeapons.Length; //Levels 50+ will all get the same.
				// With 4 weapons the divisions are 12.5, so level 30 gives index 2 and level 60
				// gives 4, clamped to 3. Negative levels truncate or clamp to 0.
				index = (int)((level / divisions));
				index = Mathf.Clamp(index, 0, spinalMountWeapons.Length - 1);
			}

			weapon = GameData.data.weaponList[spinalMountWeapons[index]];
		}

		return weapon;
	}

	public int maxResourceByStation = 1;
	public int visibleMainSectors = 4; //How many sectors in the quadrant center this faction will try to populate with stations
}

[System.Serializable]
public class QuestChances
{
	public int localDelivery = 30;
	public int regionalDelivery = 30;
	public int clearHideout = 40;
	public int freightEasy = 40;
	public int freightMedium = 30;
	public int freightHard = 20;
	public int eliminateEasy = 10;
	public int eliminateMedium = 5;
	public int eliminateHard = 1;
}

[System.Serializable]
public class FactionData
{
	public Coordenates mainQuadrant;
	public Coordenates mainSector;
	public System.Collections.Generic.List<PressureOnSector> attackPressure;
	public int attackPower;
	public int attackPowerHighLevel;

	public FactionData()
	{
		mainQuadrant = new Coordenates(0, 0);
	}

	public void AddAttackPressure(TSector sector, int intens, int factionIndex)
	{
		if (attackPressure == null)
			attackPressure = new System.Collections.Generic.List<PressureOnSector>();

		int i = 0;
		while (i < attackPressure.Count && attackPressure[i].sector != sector)
		{
			i++;
		}

		if (i < attackPressure.Count)
		{
			attackPressure[i].intensity += intens;
		}
		else
		{
			PressureOnSector t = new PressureOnSector();
			t.sector = sector;
			t.intensity = intens;
			attackPressure.Add(t);
		}
	}
}

[System.Serializable]
public class PressureOnSector
{
	public TSector sector;
	public int intensity; //How many ships will attack this turn
}

[System.Serializable]
public class ShipType
{
	public string name = "Default Ship Type";
	public int spawnChance = 50;
	public float combatPower = 0.8f; //100% is a very combat oriented ship that attacks with large amounts, While 0% is a very unarmed ship, that avoids combat at all costs.
}
