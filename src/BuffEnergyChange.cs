using UnityEngine;

public class BuffEnergyChange : BuffBase
{
    [Tooltip("Does it affect the owner of the buff or the target?")]
    public bool affectOwner;
    [Tooltip("Energy change per second. Can be positive or negative")]
    public float energyChange;
    [Tooltip("Should this buff end when no enery left?")]
    public bool endWhenNoEnergy;

    // Warp Stabilizer exclusive
    InfoPanelControl ipc;

    protected override void Setup()
    {
        base.Setup();

        // Auto set the parameter in case the item's scriptableObjects are ignored
        if (affectOwner)
        {
            // With affectOwner, the caster's ship gains or loses energy instead of the target's.
            targetSS = buffControl.owner;
        }
        else
        {
            targetSS = targetEntity.GetComponent<SpaceShip>();
        }

        if (targetSS != null)
        {
            // ipc is looked up only when there is a ship, and Update uses it only under the same
            // check.
            ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();
        }
    }

    void Update()
    {
        // Check the amount of energy and, if needed, do charge/drain and end buff if it gets to 0
        if (targetSS != null)
        {
            if (energyChange != 0)
            {
                targetSS.stats.currEnergy += energyChange * Time.deltaTime;
                // Kept within 0..baseEnergy each frame. Example: energyChange -5 over 0.1 s takes
                // 0.5.
                targetSS.stats.currEnergy = Mathf.Clamp(targetSS.stats.currEnergy, 0, targetSS.stats.baseEnergy);
            }

            // Also handle the Warp Stabilizer behaviors
            if (endWhenNoEnergy && targetSS.stats.currEnergy < 1)
            {
                // The end check fires below 1 energy, not at 0. The warning shows only when the
                // owner is the player.
                if (ownerTrans.CompareTag("Player"))
                {
                    ipc.ShowWarning(Lang.Get(6, 45), 1, false);
                }

                // Warp Stabilizer doesn't have a duration. Simply remove the buff to disable it
                buffControl.End();
            }
        }
    }

    protected override void Begin()
    {
        base.Begin();

        // Regular buffs doesn't have a predefined duration. They are removed EnergyBuffBehavior Update
        if (targetSS != null && energyChange != 0)
        {
            // End subtracts the same energyChange. The flag ensures nothing is subtracted unless
            // it was added here.
            targetSS.tempEnergyExpend += energyChange;
            needToResetTempValues = true;
        }
    }

    protected override void End()
    {
        if (targetSS != null && needToResetTempValues)
        {
            targetSS.tempEnergyExpend -= energyChange;
            needToResetTempValues = false;
        }

        base.End();
    }
}
