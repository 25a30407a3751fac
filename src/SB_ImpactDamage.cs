/*
 * Adds a fractional impact damage bonus on the ship object itself, not its stats. It is shown as a
 * whole percent, so 0.1 at level 3, mod 1 reads +30%.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Impact Damage Bonus")]
public class SB_ImpactDamage : ShipBonus {

    public float impactBonus = 0.1f;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.impactOffense += impactBonus* level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        float val = impactBonus * level * mod;
        return colorStr + Lang.Get(5, 408)/*Impact Damage*/ + ":</color> <b>" + (val > 0 ? "+" : "") + (val * 100).ToString("0") + "%</b>";
    }

}
