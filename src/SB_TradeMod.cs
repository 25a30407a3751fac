/*
 * Adds to a ship's trade modifier; the tooltip shows it as a percentage with one optional decimal,
 * so 0.05 at level 1, mod 0.5 shows +2.5.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Trade Modifier")]
public class SB_TradeMod : ShipBonus
{
	public float tradeMod = 0.05f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.tradeMod += tradeMod * level * mod;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		float value = tradeMod * level * mod;
		return  colorStr + Lang.Get(05, 233, (value > 0 ? "+" : "") + (value * 100f).ToString("0.#"));
	}
}
