/*
 * Raises critical hit chance, ship-wide as a float or per weapon as a rounded integer.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Weapon Critial Chance")]
public class SB_WeaponCrit : ShipBonus
{
	public float critialChanceBonus = 20f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.weaponCritBonus += critialChanceBonus * level * mod;
	}

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod)
    {
		// Only this per-weapon path rounds, so 20 at level 1, mod 0.33 gives 6.6 ship-wide but 7
		// here.
		weaponMods.criticalChanceBonus += Mathf.RoundToInt(critialChanceBonus * level * mod);
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string mods = "";
		if(critialChanceBonus > 0)
			mods = "+";
		return  colorStr + Lang.Get(05, 140) + ":</color> <b>" + mods + (critialChanceBonus * level * mod).ToString("0") + "%</b>";
	}
}
