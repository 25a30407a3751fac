/*
 * Wraps other ship bonuses that apply only when the ship's model comes from the chosen
 * manufacturer faction, passing level and mod on unchanged; the tooltip names that faction and
 * lists each nested bonus on a tab-indented line.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Ship Manufacturer Bonuses")]
public class SB_ShipManufacturerBonus : ShipBonus
{
	public TFaction manufacturer;
	public ShipBonus[] shipBonuses;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		if(ss.stats.modelData.manufacturer == manufacturer)
			for(int i = 0; i < shipBonuses.Length; i++)
				shipBonuses[i].ApplyBonus(ss, level, mod);
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string addedBonuses = string.Empty;
		for(int i = 0; i < shipBonuses.Length; i++)
		{
			if(addedBonuses != "")
				addedBonuses += "\n";
			// Passes true for the tab flag, which the base four-argument GetStr ignores and simply
			// forwards.
			addedBonuses += "\t" + shipBonuses[i].GetStr(level, mod, colorStr, true);
		}
		string value = "<b>" + FactionDB.GetFaction((int)manufacturer).factionControlName + "</b>";
		return Lang.Get(23, 162,value) + ":\n" + addedBonuses;
	}
}
