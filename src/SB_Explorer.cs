/*
 * Adds a whole-number explorer bonus to the ship stats, scaled by level and mod and then rounded.
 * The tooltip shows the same rounded value, for example 1 × 3 × 1 reads +3.
 */
using UnityEngine;

[CreateAssetMenu( menuName="ShipBonus/Explorer Bonus")]
public class SB_Explorer: ShipBonus {

    public int explorerBonus = 1;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.explorerBonus += Mathf.RoundToInt( explorerBonus * level* mod );
    }

    public override string GetStr(int level, float mod, string colorStr) {
        return colorStr + Lang.Get(5, 392, (explorerBonus > 0 ? "+" : "") + Mathf.RoundToInt( explorerBonus * level* mod).ToString("0"))/*Explorer Offseat Bonus*/;
    }

}
