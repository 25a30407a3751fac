/*
 * Scales a ship's speed boost and its energy cost by separate multipliers, 1 + value × level × mod
 * each, and lists each non-zero part on its own line.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Speed Boost")]
public class SB_SpeedBoost : ShipBonus
{
	public float speedBoost = .1f;
	public float energyCost = .1f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.speedBoost *= 1f + (speedBoost * level * mod);
		// With the default 0.1 for both, level 2 and mod 1 raise boost and cost by 20% each.
		ss.stats.speedBoostCost *= 1f + (energyCost * level * mod);
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string str = "";
		string mods = "";

		if(speedBoost != 0)
		{
			if(speedBoost > 0)
				mods = "+";
			str += colorStr +Lang.Get(05, 17) + ":</color> <b>" + mods + (speedBoost * 100f * level * mod).ToString("0") + "%</b>";
			if(energyCost != 0)
				str += "\n";
		}
		if(energyCost != 0)
		{
			mods = "";
			if(energyCost > 0)
				mods = "+";
			str += colorStr +Lang.Get(05, 245, (mods + (energyCost * 100f * level * mod).ToString("0") + "%"));
		}
		return str;
	}
}
