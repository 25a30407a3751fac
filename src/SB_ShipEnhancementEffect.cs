/*
 * Adds to the ship's enhancementModBonus through ApplyPreBonus rather than ApplyBonus, and shows
 * the total as a percentage; e.g. 0.1 at level 2, mod 1 shows +20%.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ShipBonus/Ship Enhancement Effect")]
public class SB_ShipEnhancementEffect : ShipBonus
{
	public float enhancementModBonus = .1f;

	public override void ApplyPreBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.enhancementModBonus += enhancementModBonus * level * mod;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		float value = enhancementModBonus * level * mod;
		return  colorStr + Lang.Get(00, 439) + ":</color> <b>" + (value > 0 ? "+" : "") + (value * 100f).ToString("0") + "%</b>";
	}
}
