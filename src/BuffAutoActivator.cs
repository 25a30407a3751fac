using UnityEngine;

/// <summary>
/// BuffAutoActivator causes a PassiveBuff to auto-activate or deactivate based on conditions (like being near an asteroid field).
/// </summary>
public class BuffAutoActivator : BuffBase
{
	public BuffStateCondition condition;
	public float checkInterval = 0.33f;         //How often should it check for status change?

	private PassiveBuff passiveBuff;
	private int countToDeactivate;

	//------------------
	protected override void Setup()
    {
		base.Setup();

		// The equipment must be a PassiveBuff, because every check below dereferences passiveBuff.
		passiveBuff = buffControl.activeEquipment as PassiveBuff;

		// First check runs 0.01 s after setup. The interval is read only here, so changing
		// checkInterval later has no effect.
		InvokeRepeating("VerifyActivationDeactivation", 0.01f, checkInterval);
    }

	//------------------
	//Checking if we need to activate/deactivate
	private void VerifyActivationDeactivation()
	{
		if (condition == BuffStateCondition.Always)
		{
			// ActivateDeactivate is called for both turning on and off, so calls are gated on the
			// current active state.
			if (!passiveBuff.active && passiveBuff.cooldownRemaining <= 0)
			{
				buffControl.activeEquipment.ActivateDeactivate(false, targetSS.transform);
			}

			passiveBuff.ShowBuffIconGO(string.Empty);
			return;
		}

		if (condition == BuffStateCondition.NearDebrisOrAsteroidField)
		{
			//Activate if it isn't already active and cooldown is over
			if (GameManager.instance.IsPositionNearADebrisField(targetSS.transform.position, 140) ||
				GameManager.instance.IsPositionNearAsteroidField(targetSS.transform.position, 160))
			{
				if (!passiveBuff.active && passiveBuff.cooldownRemaining <= 0)
				{
					buffControl.activeEquipment.ActivateDeactivate(false, targetSS.transform);
				}
				// Being back in range resets the grace period.
				countToDeactivate = 0;
				passiveBuff.ShowBuffIconGO(string.Empty);
			}
			else if (passiveBuff.active)
			{
				countToDeactivate++;
				// With a 0.33 s interval, 5.99 / 0.33 ≈ 18.2, so deactivation happens on the 19th
				// check, about 6.3 s out of range.
				if (countToDeactivate >= 5.99f / checkInterval)
				{
					buffControl.activeEquipment.ActivateDeactivate(false, targetSS.transform);
				} else
				{
					//Show countdown until deactivation
					int val = (int)(5.99f - (countToDeactivate * checkInterval));
					passiveBuff.ShowBuffIconGO(val.ToString("0"));
				}
			}
			return;
		}
	}

	//------------------
	protected override void End()
    {

    }
}
