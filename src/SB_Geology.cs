/*
 * Extends planetary scan range by a rounded whole number scaled by level and mod. In the tooltip
 * the number comes after the closing color tag, so it shows bold and uncolored.
 */
using UnityEngine;

[CreateAssetMenu( menuName="ShipBonus/Geology Bonus")]
public class SB_Geology: ShipBonus {

    public int geologyBonus = 1;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.geologyBonus += Mathf.RoundToInt( geologyBonus * level* mod );
    }

    public override string GetStr(int level, float mod, string colorStr) {
        return colorStr + Lang.Get(23, 146, "</color><b>" + (geologyBonus > 0 ? "+" : "") + Mathf.RoundToInt(geologyBonus * level * mod).ToString("0") + "</b>")/*Extended Planetary Scan by {0}*/;
    }

}
