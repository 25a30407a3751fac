using UnityEngine;

public class BuffRefinery : BuffBase
{
    public float refineTime = 1.5f;
    public int refineRate;
    public int refineSkill;
    public int qnt;
    public bool turbo;

    CargoSystem cs;
    float timeCount;

    Inventory playerInv;

    protected override void Setup()
    {
        base.Setup();

        // In this buff, targetSS is the owner's ship, not the buff target.
        targetSS = buffControl.owner;   // The ship using the refinery
        // Ore is taken from and stored in the owner's cargo.
        cs = ownerTrans.GetComponent<CargoSystem>();

        // Get a reference to the inventory to refresh it according to the changes
        if (targetSS.CompareTag("Player"))
        {
            // playerInv is set only for the player. Every use sits behind the same tag check.
            playerInv = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Inventory").GetComponent<Inventory>();
        }
    }

    bool HasOreInCargo()
    {
        // Kind 3 is regular items. Kind 4 is mission's item.
        // 3 types of refme. 40 = Hematite (42 = Fe), 41 = Magnetite (49 = Fe + Mg), 27 = Pyrite (46 = Fe + S)
        if (cs.CheckCargoItemQuantity(3, 27, -1, false) > 0 ||
            cs.CheckCargoItemQuantity(3, 40, -1, false) > 0 ||
            cs.CheckCargoItemQuantity(3, 41, -1, false) > 0)
        {
            return true;
        }

        return false;
    }

    void Update()
    {
        if (cs != null)
        {
            timeCount -= Time.deltaTime;

            // One refining cycle runs every refineTime seconds. Begin sets the first wait.
            if (timeCount <= 0)
            {
                bool refresh = false;

                // If a qnty of refinery is > 1, it reproduces the same effect of having a faster refinery
                // Turbo refinement also does so, but that is counter by high flux usage
                for (int i = 0; i < qnt; i++)
                {
                    // mod is refine attempts for one unit. 1 is normal, 10 is turbo with a charge
                    // spent, and 0 is turbo without a charge. Each unit spends its own charge.
                    int mod = 1;

                    // Ensure the player has ore in cargo to refine. If not, reproduce a "sound pitch down" effect
                    if (HasOreInCargo())
                    {
                        // Check if we need to check the turbo status. Turbo use instead of an AI refinery
                        if (turbo)
                        {
                            // Check if we have charges to expend in Turbo refinement
                            if (targetSS.fluxChargeSys.ExpendCharge() == 1)
                            {
                                // Set a multiplier if we can expend the turbo charge properly
                                mod = 10;
                            }
                            else
                            {
                                // Else, set a multiplierEqueal to 'no refinement for turbo'
                                mod = 0;
                            }
                        }

                        // Normal refinery is a multiplier =1. Turbo does =10
                        for (int m = 0; m < mod; m++)
                        {
                            // Each call consumes at most one ore.
                            if (VerifyRefining())
                            {
                                refresh = true;
                            }
                        }
                    }
                    // If we do not have ores to refine, reduce the buff sound pitch
                    else
                    {
                        // Pitch stays reduced until a successful Refine calls RestorePitch.
                        buffControl.ReducePitch();
                    }
                }

                // Do not refresh only if we have no ores to refine
                if (refresh && targetSS.CompareTag("Player"))
                {
                    playerInv.RefreshIfOpen(null, false, false);
                }
            
                // Reset to the full interval. The overshoot past 0 is dropped.
                timeCount = refineTime;
            }
        }
    }

    bool VerifyRefining()
    {
        // 1st, ensure the exact needed amount is in the CargoSystem. Remove it if positive
        // Currently, only attempt to refine 1 set of ores at a time

        bool refining = false;

        // Ores are tried in a fixed order. The index passed to Refine is 0, 1 or 2 in that same
        // order.
        if (cs.ConsumeItemVerified(3, 27, 1, -1))
        {
            Refine(0);
            refining = true;
        }
        else if (cs.ConsumeItemVerified(3, 40, 1, -1))
        {
            Refine(1);
            refining = true;
        }
        else if (cs.ConsumeItemVerified(3, 41, 1, -1))
        {
            Refine(2);
            refining = true;
        }
        else
        {
            // Reduce buff sound pitch if we do not consume anything
            buffControl.ReducePitch();
        }

        return refining;
    }

    void CheckScrapMetalRefine(int asteroidType)
    {
        // Example: asteroidType 2 with refineSkill 50 gives 12 + 8 + 5 = 25. That is a 6% rare
        // roll (25 / 4, integer) and otherwise a 25% roll.
        int lootChance = 12 + (asteroidType * 4);

        // Refinery skill affects the odds
        lootChance += (refineSkill / 10);

        // Scrap metal is big, but there is little chance for "Micro" components to appear (assembled as a level 4)
        if (Random.Range(1, 101) <= lootChance / 4)
        {
            AddMetalToCargo(49);

            if (targetSS.CompareTag("Player"))
            {
                SoundSys.PlaySound(9, true);
            }
        }
        // If there is no refined ammount, there is still a chance to get some scrap metal again
        else if (Random.Range(1, 101) <= lootChance)
        {
            AddMetalToCargo(42);
        }
    }

    void AddMetalToCargo(int itemID)
    {
        SideInfo.AddMsg(Lang.Get(6, 18, ItemDB.GetItemNameModified(itemID, 2)));
        cs.StoreItem(3, itemID, 1, 1, 0, -1, -1);
    }

    void Refine(int asteroidType)
    {
        // Restore the buff sound pitch if everything is ok
        buffControl.RestorePitch();

        // 0 means no metal. Each type above 1 lowers the roll by 6, so refineRate 80 at type 3
        // gives 68%.
        int metalType = 0;

        // Scrap metal chance check
        CheckScrapMetalRefine(asteroidType);

        // Mitigate the loss of materials by the person doing the maths...
        // ...Great Success chance
        if (Random.Range(1, 101) <= refineSkill * 0.1f)
        {
            // Example: refineSkill 30 gives a 3% roll.
            metalType = 5;
        }
        else
        {
            // Normal chances are mitigated again to facilitate a good amount of material gathered
            metalType = Mining.DefineMetalLootType((int)(refineSkill * 0.75f), refineSkill / 50f);
        }

        // Check if we will get some refined amount of ore
        // Reduce chance 6% per LEVEL above 1
        if (metalType != 0 && Random.Range(1, 101) <= refineRate - ((metalType - 1) * 6))
        {
            // Decide IF you will get the metals
            int dropQnt = Mining.VerifyRefineryMining(refineSkill, asteroidType, metalType);

            // In case we get some materials, refine in metals
            if (dropQnt == 1)
            {
                // And id the return based on the level you gathered
                int itemID = Mining.GetMetalItemID(asteroidType, metalType);

                // A metal is stored only when dropQnt is exactly 1.
                AddMetalToCargo(itemID);

                // A louder sound when getting tough/rare materials
                if (targetSS.CompareTag("Player") && metalType >= 3)
                {
                    SoundSys.PlaySound(9, true);
                }
            }
        }
    }

    protected override void Begin()
    {
        base.Begin();

        // The first cycle waits a full refineTime after Begin.
        timeCount = refineTime;
    }

    protected override void End()
    {
        base.End();
    }
}
