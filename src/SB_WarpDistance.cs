/*
 * Multiplies a ship's warp distance by 1 + warpDistanceBonus × level × mod.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Warp Distance Mod")]
public class SB_WarpDistance : ShipBonus
{
	public float warpDistanceBonus = 0.5f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.warpDistance *= 1f + (warpDistanceBonus * level * mod);
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		// Positive values get an explicit plus, while negatives already carry their minus from
		// ToString; e.g. 0.5 at level 1, mod 1 shows +50.
		if(warpDistanceBonus > 0)
			return colorStr + Lang.Get(05, 231, "+" +(warpDistanceBonus * 100f * level * mod).ToString("0"));
		else
			return colorStr + Lang.Get(05, 231, (warpDistanceBonus * 100f * level * mod).ToString("0"));
	}
}
