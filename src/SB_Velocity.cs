/*
 * Multiplies a ship's max speed by 1 + speedBonus × level × mod; the default 0.1 at level 3, mod 1
 * gives ×1.3, shown as +30%.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Velocity")]
public class SB_Velocity : ShipBonus
{
	public float speedBonus = .1f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.maxSpeed *= 1f + (speedBonus * level * mod);
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string mods = "";
		if(speedBonus > 0)
			mods = "+";

		return  colorStr + Lang.Get(05, 9) + ":</color> <b>" + mods + (speedBonus * 100f * level * mod).ToString("0") + "%</b>";
	}
}
