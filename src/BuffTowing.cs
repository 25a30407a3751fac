using UnityEngine;

public class BuffTowing : BuffBase
{
    public float towingForce;

    float desiredDistance = 20; // Local var to easy check

    // Exclusive Warp Towing
    public TowedObject towObj;

    Rigidbody targetRb;

    protected override void Setup()
    {
        base.Setup();

        targetRb = targetEntity.GetComponent<Rigidbody>();
        // Towing distance comes from the owner's ship class (1-based index).
        desiredDistance = GameDefinitions.shipClassDef[buffControl.owner.shipClass - 1].utilityRange;
        
        // "Drifting" products shouldn't have any drag at all when being towed
        Collectible driftCheck = targetEntity.GetComponent<Collectible>();
        if (driftCheck != null && driftCheck.itemType == 4)
        {
            // Drifting products get zero drag so they follow without slowing.
            targetRb.drag = 0;
        }
    }

    void FixedUpdate()
    {
        if (active && ownerTrans != null)
        {
            Vector3 opr = (ownerTrans.position - targetEntity.transform.position).normalized;
            // Pulls toward the owner beyond desiredDistance and pushes away inside it, capped at
            // ±towingForce. Example: force 50 and desired 20 give 50 at distance 100, 10 at 30 and
            // -15 at 5.
            float factor = Mathf.Clamp(Vector3.Distance(ownerTrans.position, targetEntity.transform.position) - desiredDistance, -towingForce, towingForce);
            targetRb.AddForce(opr * factor, ForceMode.Force);
        }
    }

    protected override void Begin()
    {
        base.Begin();

        // Exclusive Warp Towing code
        if (buffControl.owner.CompareTag("Player"))
        {
            // Check if it's a valid target
            SpaceShip owner = buffControl.owner;

            // Warp towing applies only to the player. For anyone else the buff only pulls.
            float fleetSlots = owner.stats.warpTowageCapacity;

            // Check if the thing ain't already being towed
            DriftingObjectControl targetDoc = targetEntity.GetComponent<DriftingObjectControl>();
            if (targetDoc == null)
            {
                return;
            }
            // An object already registered for towing is not added again.
            if (GameData.data.ExistTempTowedObject(targetDoc.driftObj))
            {
                return;
            }

            DriftingObject target = targetDoc.driftObj;
            
            // Only item type 4 targets are towed to a new sector, and only with spare towage
            // capacity.
            if (target != null && target.itemType == 4 && fleetSlots > 0)
            {
                // Also obtain its ship-compatible info
                ShipModelData mData = ShipDB.GetModel(target.itemID);

                // Warping cooldown
                float warpCooldown = 5 + ((int)mData.shipClass * 6);
                
                // Verify the towage capacity of the player
                if (fleetSlots >= mData.spaceOcupied)
                {
                    // Describe the object so the WarpScreen can see it
                    float baseScale = 1 + (mData.sizeScale * 3f);

                    // Example: class 3 gives 5 + 18 = 23 s of cooldown, and sizeScale 0.5 gives
                    // baseScale 2.5.
                    towObj = new TowedObject(target, mData.spaceOcupied, baseScale);
                    GameData.data.AddTempTowedObject(towObj);
                    // Cooldown and remaining time start equal.
                    owner.towWarpCooldown = warpCooldown;
                    owner.towWarpTime = warpCooldown;

                    // Inform the player that the object will follow you to a new sector
                    InfoPanelControl.inst.ShowWarning(Lang.Get(6, 90), 2, false);
                }
                else
                {
                    // Else, warn the player that the object won't follow due to lack of capacity
                    InfoPanelControl.inst.ShowWarning(Lang.Get(6, 91), 4, false);
                }
            }
        }
    }

    protected override void End()
    {
        // Exclusive Warp Towing code
        if (towObj != null)
        {
            // Runs only if this buff registered towObj. It clears the player's warp timers.
            buffControl.owner.towWarpCooldown = 0;
            buffControl.owner.towWarpTime = 0;

            GameData.data.RemoveTempTowedObject(towObj);
            towObj = null;
        }

        base.End();
    }
}
