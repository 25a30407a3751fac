/*
 * Adds a salvage multiplier to the ship stats, scaled by level and mod. The tooltip is a fixed
 * label that shows no amount.
 */
using UnityEngine;

[CreateAssetMenu( menuName="ShipBonus/Junk Treasure")]
public class SB_JunkTreasure: ShipBonus {

    public float junkTreasureMod = 0.5f;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.junkTreasureMod += junkTreasureMod * level *mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        return colorStr + Lang.Get(5, 324)/*Offseat Salvage Bonus*/+ "</color>";
    }

}
