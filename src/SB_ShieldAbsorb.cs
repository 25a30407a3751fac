/*
 * Adds flat shield absorb scaled by level and mod, but only to ships that have a shield.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ShipBonus/Shield Absorb")]
public class SB_ShieldAbsorb : ShipBonus
{
	public float shieldAbsorb = 6f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		// Reads baseShield as it stands at call time, so a still-zero shield gets no absorb.
		if (ss.stats.baseShield > 0)
			ss.stats.shieldAbsorb += shieldAbsorb * level * mod;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		return colorStr + Lang.Get(05, 232, (shieldAbsorb * level * mod).ToString("0"));
	}
}
