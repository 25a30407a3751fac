/*
 * Adds a fractional light weapon damage bonus to the ship stats. The tooltip shows a whole
 * percent, with a plus only when the scaled value is positive, so 0.2 at level 3 reads +60%.
 */
using UnityEngine;

[CreateAssetMenu( menuName = "ShipBonus/Light Weapon Damage")]
public class SB_LightWeaponDmg : ShipBonus {

    public float lightWeaponBonus = 0.2f;


    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.lightWeaponBonus += lightWeaponBonus* level* mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string prefix = "";
        if( lightWeaponBonus * level * mod > 0 ) prefix = "+";
        return colorStr + Lang.Get(5, 328, prefix + (lightWeaponBonus * 100 * level * mod).ToString("0") + "%")/*Light Weapon Damage {0}</color>*/;
    }

}
