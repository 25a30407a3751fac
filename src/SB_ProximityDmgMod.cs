/*
 * Adds a proximity damage multiplier to the ship stats or to one weapon's modifiers, using the
 * same scaled fraction in both.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Proximity Dmg Mod")]
public class SB_ProximityDmgMod : ShipBonus {

	public float proxDmgMod = 0.2f;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.proximityDmgMod += proxDmgMod * level * mod;
    }

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod) {
        weaponMods.proximityDmgMod += proxDmgMod * level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        // Shown as a whole percent outside the colored text: 0.2 at level 2 reads +40%.
        float val = proxDmgMod * level * mod;
        return colorStr + Lang.Get(0, 422/*Proximity Damage Boost*/,
            "</color><b>"+(val > 0 ? "+" : "") + (val * 100).ToString("0") + "%</b>"+colorStr) + "</color>";

    }

}
