/*
 * Adds a flat energy generation bonus, scaled by level and mod, to the ship stats and describes
 * it. The plus sign follows the configured energyBonus, not the scaled result.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Energy Generation Flat")]
public class SB_Energy : ShipBonus {

    public float energyBonus = 10;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.rawFlatEnergyBonus += energyBonus* level* mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        return colorStr + Lang.Get(5, 235, (energyBonus > 0 ? "+" : "") + (energyBonus * level * mod).ToString("0"))/*Energy Generation:</color> <b>{0}/sec</b>*/;
    }

}
