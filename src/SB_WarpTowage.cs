/*
 * Adds whole-number warp towage capacity by rounding warpTowagePower × level × mod once; the
 * tooltip uses the same rounding, so 10 at level 1, mod 1.3 adds and shows 13.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Warp Towage Capacity")]
public class SB_WarpTowage : ShipBonus
{
	public float warpTowagePower = 10;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.warpTowageCapacity += Mathf.RoundToInt(warpTowagePower * level * mod);
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		int value = Mathf.RoundToInt(warpTowagePower * level * mod);
		return  colorStr + Lang.Get(05, 404) + ":</color> <b>" + (value > 0 ? "+" : "") + value.ToString("0") + "</b>";
	}
}
