/*
 * Adds flat weapon cooling to a ship, scaled by level and mod, and shows it as a per-second
 * amount; e.g. 5 at level 2, mod 1 adds 10.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Weapon Cooling")]
public class SB_WeaponCooling : ShipBonus
{
	public float flatCooling = 5f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.weaponCooling += flatCooling * level * mod;
	}

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod)
    {

	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		return  colorStr + Lang.Get(05, 118) + ":</color> <b>" + (flatCooling > 0 ? "+" : "") + (flatCooling * level * mod).ToString("0") + "</b> " + Lang.perSec;
	}
}
