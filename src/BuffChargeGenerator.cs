using UnityEngine;

/// <summary>
/// BuffChargeGenerator gradually generates power charges using the Flux charge system.
/// </summary>
public class BuffChargeGenerator : BuffBase
{
    public float taskTime = 5;                  //How long it will take to create a new power charge
    public bool expendWarpCharge;               //Creating a power charge expends warp cooldown. Cannot create a charge when your warp is on cooldown.
    public float warpChargeExpendedMod = 1;     // warpCooldownTime * this = time expended from warp cooldown to create a power charge
    public BuffIconControl buffIcon;
    public ChargeType chargeType;

    private bool working;
    private float timeCount;   //Keep track of how much time working on each task
    private float workCheckCount;

    //Getter returns the charge system from the target based on charge type
    protected ChargeSystem chargeSys {
        get {
            // Only Flux has a charge system here.
            if (chargeType != ChargeType.Flux) {
                return null;
            }
            return targetSS.fluxChargeSys;
        }
    }

    private float totalWarpCooldown
    {
        get
        {
            return targetSS.stats.warpCooldownTime;
        }
    }

    private float warpChargeExpended
    {
        get
        {
            return targetSS.stats.warpCooldownTime * warpChargeExpendedMod;
        }
    }

    //------------------------
    protected override void Setup()
    {
        base.Setup();

        // All charge and warp reads go through the owner. isTargetPlayer is still taken from the
        // target entity in base.Setup.
        targetSS = buffControl.owner; //Using targetSS since we need owner specifically for this script
    }

    //---------------------
    //Returns true only if we can add a charge to the selected target and if warp is NOT on cooldown
    private bool CheckIfCanCreateCharge()
    {
        if (!chargeSys.CanAddCharges())
        {
            return false;
        }

        if (expendWarpCharge)
        {
            // The unused part of the warp cooldown must cover the cost. With a 10 s cooldown and a
            // mod of 0.5, the cost is 5 s. A current warpCooldown of 4 leaves 6, which is allowed.
            // A current warpCooldown of 6 leaves 4, which is refused.
            if (targetSS.stats.warpDistance <= 0 || (totalWarpCooldown - targetSS.warpCooldown) < warpChargeExpended)
            {
                return false;
            }
        }
        return true;
    }

	//------------------
	private void Update()
    {
        // Readiness is rechecked every 0.1 s.
        workCheckCount -= Time.deltaTime;
        if (workCheckCount <= 0)
        {
            bool prevWorking = working;
            working = CheckIfCanCreateCharge();
            if (working && !prevWorking)
            {
                // The timer restarts only on the switch from idle to working. While conditions
                // hold, it keeps counting down.
                timeCount = taskTime;
            }

            if (buffIcon) { buffIcon.SetAnimated(working); }

            workCheckCount = 0.1f;
        }

        if (working)
        {
            timeCount -= Time.deltaTime;

            if (timeCount <= 0)
            {
                CreatePowerCharge();
                // After each charge the timer restarts on the next check, within 0.1 s.
                working = false;
            }
        }
    }

    //---------------------
    //Create a power charge
    private void CreatePowerCharge()
    {
        if (expendWarpCharge)
        {
            // Warp is checked again at completion, since it may have changed during taskTime. On
            // failure no charge is made and the elapsed time is lost.
            if (!ExpendWarpCharge())
            {
                return;
            }
        }

        //Add a charge to the counter
        if (!chargeSys.AddCharge())
        {
            //Warn that we didn't add a charge
            if (isTargetPlayer)
            {
                string msg = Lang.Get(6, 98, Lang.Get(5, 342));    //"You already have max number of # charges!" (Power)
                InfoPanelControl.inst.ShowWarning(msg, InfoPanelControl.WarnType.Danger, false);
            }
            return;
        } else
        {
            if (isTargetPlayer)
            {
                SoundSys.PlaySound(25, true);    //Power charge added
            }
        }
    }

    //--------------------
    // Attempt to expend warp charge and returns true if the charge is expended
    private bool ExpendWarpCharge()
    {
        //Check if we need to expend warp charge first
        if (targetSS.stats.warpDistance <= 0 || (totalWarpCooldown - targetSS.warpCooldown) < warpChargeExpended)
		{
			if (isTargetPlayer)
			{
				if (targetSS.stats.warpDistance <= 0)
				{
					InfoPanelControl.inst.ShowWarning(Lang.Get(0, 121), InfoPanelControl.WarnType.Danger, false);  //"No warp drive!"
				} else
				{
					InfoPanelControl.inst.ShowWarning(Lang.Get(6, 11), InfoPanelControl.WarnType.Danger, false);   //"Warp is on cooldown!"
				}
			}
			return false;
		}

		//Increase the warp cooldown value
		targetSS.warpCooldown += warpChargeExpended;
        return true;
    }

	//------------------
	protected override void End()
    {
        base.End();

        // timeCount is reset from taskTime at the next start.
        working = false;
    }
}
