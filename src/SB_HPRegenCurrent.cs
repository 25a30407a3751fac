/*
 * Adds to the ship's regeneration rate that is based on current HP; the value may be negative.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/HP Regen Current Based")]
public class SB_HPRegenCurrent : ShipBonus {

    public float hpRegenCurrent = 0.04f;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.hpRegenCurrentBased += hpRegenCurrent * level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string desc;
        string color;
        float val = hpRegenCurrent;
        // A negative value switches to the decrease wording and the negative color, and is made
        // positive for display: -0.04 at level 2 reads as a decrease by 8%.
        if( hpRegenCurrent < 0 ) {
            desc = Lang.Get(5, 351); // decrease
            color = ColorSys.infoNeg;
            val *= -1;
        }else {
            desc = Lang.Get(5, 352); // increase
            color = ColorSys.infoPos;
        }
        // colorStr follows the number, so the rest of the sentence takes the caller's color.
        return color + Lang.Get(5, 350, desc, "</color><b>" + (val * 100 * level * mod).ToString("0.#") + "%</b>" + colorStr) +"</color>";// "Current HP Regeneration will {0} by {1} every 10 sec(on main seat only)";
    }

}
