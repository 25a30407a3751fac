/*
 * Turns on auto-targeting for the whole ship or for one weapon's modifier set; level and mod are
 * ignored, so every level has the same effect.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Weapon Auto Targeting")]
public class SB_WeaponAutoTargeting : ShipBonus
{
	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.weaponAutoTargeting = true;
	}

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod)
    {
		weaponMods.autoTargeting = true;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		return  colorStr + Lang.Get(00, 424, "<b>" + Lang.Get(00, 423) + "</b>") + "</color>";
	}
}
