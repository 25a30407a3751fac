/*
 * Doubles the target ship's weaponCooling stat while the buff runs and halves it back on End.
 */
using UnityEngine;

public class BuffWeaponCooling : BuffBase
{
    protected override void Begin()
    {
        base.Begin();

        if (targetSS != null)
        {
            targetSS.stats.weaponCooling *= 2; // Set the cooldown 200%
            // The flag keeps End from halving a value that Begin never doubled.
            needToResetTempValues = true;
        }
    }

    protected override void End()
    {
        if (targetSS != null && needToResetTempValues)
        {
            targetSS.stats.weaponCooling /= 2; // Reset the original cooldown value
            needToResetTempValues = false;
        }

        base.End();
    }
}
