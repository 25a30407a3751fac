/*
 * Raises weapon range in two parts, a flat whole-number amount and a percentage, applied the same
 * way to the ship's stats or to one weapon's modifiers.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Weapon Range")]
public class SB_WeaponRange : ShipBonus
{
	public int rangeBonus = 10;
	public float rangeBonusPerc = .1f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		// The flat part is rounded to an int; e.g. 10 at level 1, mod 1.26 adds 13, while the
		// percentage part stays a float.
		ss.stats.weaponRangeBonus += Mathf.RoundToInt(rangeBonus * level * mod);
		ss.stats.weaponRangeBonusPerc += rangeBonusPerc * level * mod;
	}

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod)
    {
		weaponMods.rangeBonus += Mathf.RoundToInt(rangeBonus * level * mod); ;
		weaponMods.rangeBonusPerc += rangeBonusPerc * level * mod;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string str = "";
		// Each part gets a line only when its base value is non-zero. The flat line formats the
		// raw product through ToString instead of RoundToInt.
		if(rangeBonus != 0)
			str = colorStr + Lang.Get(05, 119) + ":</color> <b>" + (rangeBonus > 0 ? "+" : "") + (rangeBonus * level * mod).ToString("0") + "</b>";
		if(rangeBonusPerc != 0)
		{
			if(rangeBonus != 0)
				str += "\n";
			str += colorStr + Lang.Get(05, 119) + ":</color> <b>" + (rangeBonusPerc > 0 ? "+" : "") + (rangeBonusPerc * 100f * level * mod).ToString("0") + "%</b>";
		}
		return str;
	}
}
