/*
 * Extends the base muzzle flash with two optional line objects shown while charging or firing
 * continuously. Setup hides them, Charge and ContinuousFire show them, and only StopCharge with
 * stopSecondaryFX hides them again, so StopContinuousFire leaves them visible. Either line may be
 * unassigned because every toggle checks for null first.
 */
using UnityEngine;

public class VenghiSpinalMountFlash : MuzzleFlash
{
    public GameObject line1;

    public GameObject line2;

    public override void Setup(float parentScale, Weapon weaponComp)
    {
        base.Setup(parentScale, weaponComp);
        HideLines();
    }

    private void ShowLines()
    {
        if (line1 != null)
        {
            line1.SetActive(true);
        }
        if (line2 != null)
        {
            line2.SetActive(true);
        }
    }

    private void HideLines()
    {
        if (line1 != null)
        {
            line1.SetActive(false);
        }
        if (line2 != null)
        {
            line2.SetActive(false);
        }
    }

    public override void ContinuousFire(Color color, float flashScale, bool playSound)
    {
        base.ContinuousFire(color, flashScale, playSound);
        ShowLines();
    }

    public override void StopContinuousFire(bool forced)
    {
        base.StopContinuousFire(forced);
    }

    public override void Charge(Color color, float newChargeTime)
    {
        base.Charge(color, newChargeTime);
        ShowLines();
    }

    public override void StopCharge(bool stopSecondaryFX)
    {
        base.StopCharge(stopSecondaryFX);
        if (stopSecondaryFX)
        {
            HideLines();
        }
    }
}
