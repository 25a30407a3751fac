/*
 * Grants speed and critical bonuses that take effect while flux is in use. Each nonzero field adds
 * a tooltip line that ends with the same "When using Flux" note.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Flux Passive Bonuses")]
public class SB_FluxPassiveBonus : ShipBonus {

    public float maxSpeedBonus;
    public float speedBoostBonus;
    public float critChanceBonus;
    public float critDamageBonus;


    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.flux_maxSpeedBonus += maxSpeedBonus * level * mod;
        ss.stats.flux_speedBoostBonus += speedBoostBonus * level * mod;
        // Critical chance is kept as whole percentage points and rounded; the other three values
        // are fractions added as they are.
        ss.stats.flux_critChanceBonus += Mathf.RoundToInt(critChanceBonus * level * mod);
        ss.stats.flux_critDamageBonus += critDamageBonus * level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string str = "";
        string flexText =  colorStr + Lang.Get(5, 349)/*When using Flux*/ + "</color>";
        if( maxSpeedBonus != 0 ) {
            // Fractions are shown as percents: maxSpeedBonus 0.05 at level 2 reads +10%.
            str += colorStr + Lang.Get(5, 9)/*Max Speed*/ + "</color> <b>" + (maxSpeedBonus > 0 ? "+" : "") + (maxSpeedBonus * 100 * level * mod).ToString("0.#") + "%</b> " + flexText;
        }
        if( speedBoostBonus != 0 ) {
            // Only later lines start with a newline and a tab, so the first line has no prefix and
            // an empty result means all four fields are zero.
            str += (str != "" ? "\n\t" : "") + colorStr + Lang.Get(5, 17)/*Speed Boost*/ + "</color> <b>" + (speedBoostBonus > 0 ? "+" : "") + (speedBoostBonus * 100 * level * mod).ToString("0.#") + "%</b> " + flexText;
        }
        if( critChanceBonus != 0 ) {
            // Critical chance is not multiplied by 100 because it is already in points: 5 at level
            // 2 reads +10%.
            str += (str != "" ? "\n\t" : "") + colorStr + Lang.Get(5, 140)/*Critical Chance*/ + "</color> <b>" + (critChanceBonus > 0 ? "+" : "") + (critChanceBonus * level * mod).ToString("0") + "%</b> " + flexText;
        }
        if( critDamageBonus != 0 ) {
            str += (str != "" ? "\n\t" : "") + colorStr + Lang.Get(5, 277)/*Critical Damage*/ + "</color> <b>" + (critDamageBonus > 0 ? "+" : "") + (critDamageBonus * 100 * level * mod).ToString("0.#") + "%</b> " + flexText;
        }

        return str;
    }

}
