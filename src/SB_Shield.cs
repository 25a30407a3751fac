/*
 * Multiplies a ship's base shield by 1 + shieldBonus × level × mod; the default 0.2 at level 3,
 * mod 1 gives ×1.6, shown as +60%.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Shield")]
public class SB_Shield : ShipBonus
{
	public float shieldBonus = .2f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.baseShield *= 1f + (shieldBonus * level * mod);
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string mods = "";
		if(shieldBonus > 0)
			mods = "+";

		return  colorStr + Lang.Get(05, 13) + ":</color> <b>" + mods + (shieldBonus * 100f * level * mod).ToString("0") + "%</b>";
	}
}
