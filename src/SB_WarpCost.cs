/*
 * Scales a ship's per-sector warp cost by 1 + warpCostMod × level × mod; the default −0.1 at level
 * 2, mod 1 gives ×0.8, shown as -20%.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Warp Cost Mod")]
public class SB_WarpCost : ShipBonus
{
	public float warpCostMod = -.1f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.warpCostPerSector *= 1f + (warpCostMod * level * mod);
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		float value = warpCostMod * level * mod;
		return  colorStr + Lang.Get(05, 389) + ":</color> <b>" + (value > 0 ? "+" : "") + (value * 100f).ToString("0.#") + "%</b>";
	}
}
