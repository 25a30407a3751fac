/*
 * Configures guided projectiles: Load takes turn speed and auto-targeting from weapon data, ship
 * stats or mods, and ApplyProjectileMods copies them onto the projectile controller, adding 0.48
 * seconds before it is destroyed.
 */
using UnityEngine;

public class MissleWeapon : Weapon
{
    public bool homing;
    [Tooltip("Should it automatically get a new target when missing one?")]
    public bool autoTargeting;

    public float turnSpeed = 10f;

    protected override void ApplyProjectileMods()
    {
        if (projControl)
        {
            projControl.turnSpeed = turnSpeed;
            projControl.homing = homing;
            projControl.autoTargeting = autoTargeting;
            projControl.timeToDestroy += 0.48f;
        }
    }

    public override void Load(bool forced)
    {
        if (loaded && !forced)
            return;

        base.Load(forced);

        muzzleFlashColor = Color.gray;

        turnSpeed = wRef.turnSpeed;

        autoTargeting = wRef.autoTargeting || (ss != null && ss.stats.weaponAutoTargeting);

        // Mods can turn auto-targeting on only when neither earlier source did.
        if (!autoTargeting && wt != null)
            autoTargeting = mods.autoTargeting;
    }
}
