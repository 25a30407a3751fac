/*
 * Adds an area-of-effect radius bonus, either to a whole ship's stats or to one weapon's modifier
 * set. Both overloads add the same scaled amount.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Explosion Radius")]
public class SB_ExplosionRadius : ShipBonus {
    
    public float aoeBonus = 4;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.aoeBonus += aoeBonus* level* mod;
    }

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod) {
        weaponMods.aoeBonus += aoeBonus * level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        float bonus = aoeBonus * level * mod;
        // The number is wrapped in closing and reopening colorStr tags, so it shows uncolored
        // inside the colored sentence.
        return colorStr + Lang.Get(0, 429, "</color><b>" + bonus.ToString("0.#") + "</b>" + colorStr) + "</color>";
    }

}
