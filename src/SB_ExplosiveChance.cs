/*
 * Gives shots a chance to deal extra explosive damage, applied either to ship stats or to one
 * weapon's modifiers. The chance is an integer percent, rounded after scaling, while the boost
 * stays a fraction.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Explosive Chance")]
public class SB_ExplosiveChance : ShipBonus {

	public int explodeBoostChance = 20;
	public float explodeBoost = 0.5f;


    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.explodeBoostChance += Mathf.RoundToInt( explodeBoostChance* level* mod);
        ss.stats.explodeBoost += explodeBoost * level * mod;
    }

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod) {
        weaponMods.explodeBoostChance += Mathf.RoundToInt(explodeBoostChance * level * mod);
        weaponMods.explodeBoost += explodeBoost * level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        // Example: 20 at level 3, mod 1 gives 60, shown as a 60% chance; at 100 or more the chance
        // part is left empty.
        int boostChance = Mathf.RoundToInt(explodeBoostChance * level * mod);
        string chanceStr = "";
        if( boostChance < 100 ) {   // don't display chance if it's 100%
            chanceStr = Lang.Get(5, 300, ColorSys.silver + "<b>" + boostChance + "%</b></color>")/*({0} Chance)*/;
        }
        // The boost uses default float formatting: 0.5 at level 3, mod 1 gives 1.5, shown as
        // +150%.
        string bonusStr = ColorSys.silver+"<b>+" + explodeBoost * level * mod * 100+"%</b></color>";
        return colorStr+Lang.Get(5, 301, chanceStr, bonusStr);// "Explosive Shot {0}{1}</color>";
    }

}
