/*
 * A ship bonus asset that adds level- and mod-scaled critical damage to a ship's stats or to
 * weapon modifiers, and formats it as a percentage line.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Weapon Critial Damage")]
public class SB_WeaponCritDmgBonus : ShipBonus
{
	public float criticalDamageBonus = .2f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		// Adds rather than sets, so several bonuses stack; 0.2 at level 3 with mod 1 adds 0.6.
		ss.stats.weaponCritDamageBonus += criticalDamageBonus * level * mod;
	}

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod)
    {
		weaponMods.criticalDamageBonus += criticalDamageBonus * level * mod;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string mods = "";
		// Negative values get their minus sign from the number formatting, and zero gets no sign.
		if(criticalDamageBonus > 0)
			mods = "+";
		// With 0.2, level 3 and mod 1 the text shows +60%.
		return  colorStr + Lang.Get(05, 277) + ":</color> <b>" + mods + (criticalDamageBonus * 100f * level * mod).ToString("0.#") + "%</b>";
	}
}
