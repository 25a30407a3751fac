/*
 * Adds the same scaled amount to the weapon heat modifier of a ship or of one weapon's modifier
 * set; the default −0.06 at level 2, mod 1 adds −0.12, shown as -12%.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Weapon Heat Generated")]
public class SB_WeaponHeatGenerated : ShipBonus
{
	public float weaponHeatMod = -.06f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.weaponHeatMod += weaponHeatMod * level * mod;
	}

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod)
    {
		weaponMods.weaponHeatMod += weaponHeatMod * level * mod;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		return  colorStr + Lang.Get(05, 278) + ":</color> <b>" + (weaponHeatMod > 0 ? "+" : "") + (weaponHeatMod * 100f * level * mod).ToString("0.#") + "%</b>";
	}
}
