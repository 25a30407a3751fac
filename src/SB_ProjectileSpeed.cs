/*
 * Raises projectile speed on a whole ship or on one weapon's modifiers, by the same rounded amount
 * in both cases.
 */
using UnityEngine;

[CreateAssetMenu( menuName="ShipBonus/Weapon Projectile Speed")]
public class SB_ProjectileSpeed : ShipBonus {

    public int projSpeedBonus = 10;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.weaponProjectileSpeedBonus += Mathf.RoundToInt( projSpeedBonus * level*mod );
    }

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod) {
        weaponMods.projectileSpeedBonus += Mathf.RoundToInt(projSpeedBonus * level * mod);
    }

    public override string GetStr(int level, float mod, string colorStr) {
        // Example: 10 at level 2, mod 0.75 gives 15; the plus appears only when the result is
        // positive.
        int bonus = Mathf.RoundToInt(projSpeedBonus * level * mod);
        return colorStr + Lang.Get(5, 143)/*Projectile Speed:*/ + "</color> <b>" + (bonus > 0 ? "+" : "") + bonus.ToString("0") + "</b>";
    }

}
