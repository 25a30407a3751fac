/*
 * Raises the ship's base HP by a flat amount and then by a percentage, and lists each nonzero part
 * on its own line.
 */
using UnityEngine;

[CreateAssetMenu( menuName="ShipBonus/Hull" )]
public class SB_Hull : ShipBonus {

    public int hullBonus;
    public float hullMod;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.baseHP += hullBonus * level * mod;
        // The multiply runs after the flat add, so the flat HP is scaled too: 1000 HP with +100
        // and 0.1 at level 1 gives 1100 × 1.1 = 1210, not 1200.
        ss.stats.baseHP *= 1 + hullMod * level * mod ;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string s = "";
        float val;

        val = hullBonus * level * mod;
        // applying flat HP if not 0
        if( val != 0 ) {
            s = s + colorStr + Lang.Get(0, 399)/*Hull*/ + ":</color> <b>" + (val > 0 ? "+" : "") + val.ToString("0") + "</b>";
            if( hullMod != 0 ) s += "\n";
        }
        val = hullMod * level * mod;
        // applying % HP bonus if not 0
        if( val != 0 ) {
            s = s + colorStr + Lang.Get(0, 399)/*Hull*/ + ":</color> <b>" + (val > 0 ? "+" : "") + (val*100).ToString("0.#") + "%</b>";
        }

        return s;
    }


}
