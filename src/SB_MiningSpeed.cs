/*
 * Adds a fractional mining speed bonus to the ship stats. The tooltip shows a whole percent with
 * no sign handling, so 0.5 at level 1 reads 50.
 */
using UnityEngine;

[CreateAssetMenu (menuName= "ShipBonus/Mining Speed")]
public class SB_MiningSpeed : ShipBonus {

    public float miningBonus = 0.5f;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.miningSpeedBonus += miningBonus * level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        return colorStr + Lang.Get(5, 227, (miningBonus * 100 * level * mod).ToString("0"))/*Mining Speed (+{0}%)</color>"*/;
    }

}
