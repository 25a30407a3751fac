/*
 * Adds a flat amount to a ship's base shield, scaled by level and mod; the default 50 at level 2,
 * mod 1.5 adds 150 and shows +150.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Shield Flat")]
public class SB_ShieldFlat : ShipBonus
{
	public float flatShieldBonus = 50;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.baseShield += flatShieldBonus * level * mod;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string mods = "";
		if(flatShieldBonus > 0)
			mods = "+";

		return  colorStr + Lang.Get(05, 13) + ":</color> <b>" + mods + (flatShieldBonus * level * mod).ToString("0") + "</b>";
	}
}
