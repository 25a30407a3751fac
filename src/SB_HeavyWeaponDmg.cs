/*
 * Scales a fixed heavy-weapon damage fraction by level and modifier, adding it to the ship's stats
 * and showing it as a signed percentage.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Heavy Weapon Damage")]
public class SB_HeavyWeaponDmg : ShipBonus {

    public float heavyWeaponBonus = 0.2f;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.heavyWeaponBonus += heavyWeaponBonus* level* mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string prefix = "";
        if( heavyWeaponBonus * level * mod > 0 ) prefix = "+";
        // For example, 0.2 at level 2 with mod 1 shows "+40%"; negative totals keep their own
        // minus sign.
        return colorStr + Lang.Get(5, 253, prefix + (heavyWeaponBonus * 100 * level * mod).ToString("0") + "%")/*Heavy Weapon Damage {0}</color>*/;
    }

}
