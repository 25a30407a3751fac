/*
 * Adds a fractional HP regeneration rate to the ship stats and shows it as a percent with one
 * decimal: 0.04 at level 1, mod 1 reads 4%.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/HP Regen")]
public class SB_HPRegen : ShipBonus {

    public float hpRegen = 0.04f;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.hpRegen += hpRegen * level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        return colorStr + Lang.Get(5, 276)/*HP Regeneration*/ + ":</color> <b>" + (hpRegen*100 * level * mod).ToString("0.#") + "%</b>";
    }

}
