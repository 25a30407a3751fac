using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BuffTests : GameTest
{
    /// <summary>
    /// IgnoreShields sends the damage past the shields, so currHP shows exactly what the barrier
    /// let through.
    /// </summary>
    static void Hit(SpaceShip ss, float dmg)
    {
        ss.Apply_Damage(dmg, TDamage.baseNone, DamageType.IgnoreShields, Vector3.zero, null, WeaponImpact.normal);
    }

    [Fact]
    public void BarrierProjectorBuffAbsorbsDamageUntilItsTimeLimitOrItsKeyEndsIt()
    {
        Combat.World();
        SpaceShip ss = Combat.NPC(1, Combat.Data(new int[0], 13, 14));   // barrier projector, reactor
        var barrier = Assert.IsType<AE_BuffBased>(ss.activeEquips.Single());

        barrier.ActivateDeactivate(false);                             // its key (the AI: while it has a target)
        Assert.True(barrier.active);
        Assert.Equal(ss.transform, barrier.GetCurrBuffGO.transform.parent);
        Hit(ss, 30);
        Assert.Equal(ss.baseHP, ss.currHP);                            // the barrier took it
        // 60 frames make a second here: 5 s of buff, plus 2 frames so its end has surely passed.
        PlayerLoop.Run(60 * 5 + 2);                                    // the buff's time limit
        Assert.False(barrier.active);
        Hit(ss, 10);
        // Compared to 3 decimals, since HP is a float.
        Assert.Equal(ss.baseHP - 10, ss.currHP, 3);

        barrier.ActivateDeactivate(false);
        Assert.True(barrier.active);
        barrier.ActivateDeactivate(false);                             // the key again ends it
        Assert.False(barrier.active);
        Hit(ss, 10);
        Assert.Equal(ss.baseHP - 20, ss.currHP, 3);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void DebrisCamouflageCloaksUntilTheShipFiresThenWaitsOutItsCooldown()
    {
        Combat.World();
        SpaceShipData data = Combat.Data(new int[0], 14);
        // The first passive-buff bonus in the database. The test relies on it being debris
        // camouflage, which is the ship's passive buff 1.
        data.enhancements = new List<int> { Enumerable.Range(0, ShipBonusDB.count).First(i => ShipBonusDB.Get(i) is SB_PassiveBuff) };
        SpaceShip ss = Combat.NPC(1, data);
        PlayerLoop.Run(2);                                             // the ship puts its passive buffs on
        var camo = Assert.IsType<PB_DebrisCamouflage>(ss.GetPassiveBuff(1));
        Assert.False(camo.active);                                     // no debris field near

        camo.ActivateDeactivate(false, ss.transform);                  // as its BuffAutoActivator does near a debris field
        Assert.True(camo.active && ss.IsCloaked);
        ss.RemoveCloak();                                              // the ship fired
        Assert.False(camo.active || ss.IsCloaked);
        camo.ActivateDeactivate(false, ss.transform);
        Assert.False(camo.active);                                     // cooling down
        // 8 s, the cooldown before it can cloak again.
        PlayerLoop.Run(60 * 8);
        camo.ActivateDeactivate(false, ss.transform);
        Assert.True(camo.active && ss.IsCloaked);
        Assert.Empty(PlayerLoop.exceptions);
    }

    static float EnergyGained(SpaceShip ss)   // over 14 frames, below the shuttle's cap (the player's ship updates its energy every frame)
    {
        // Starting at 1 keeps the gain over 14 frames below the cap, so the difference is the
        // whole gain.
        ss.stats.currEnergy = 1;
        Scene1.Frames(14);
        return ss.stats.currEnergy - 1;
    }

    [Fact]
    public void TheCloakingDeviceCloaksTheShipAndDrainsItsEnergyUntilTheShipFires()
    {
        SpaceShip ss = Scene1.Start(1);
        CraftingTests.OpenInventory();
        PChar.Char.showTutorial = false;
        Scene1.Install(ss, 36, KeyCode.Alpha3);                        // the cloaking device
        var cloak = Assert.IsType<AE_CloakingDevice>(ss.activeEquips.Single(ae => ae.id == 36));
        Scene1.Frames(12);                                             // the ship's energy updates begin 0.2 s after it wakes

        Input.pressed = KeyCode.Alpha3;                                // its key
        Scene1.Frames(1);
        Assert.True(cloak.active && ss.IsCloaked);
        float cloaked = EnergyGained(ss);
        Input.pressed = ss.weapons[0].key;                             // the ship fires
        Scene1.Frames(1);
        Assert.False(cloak.active || ss.IsCloaked);
        // Worked: 3 a second over 14 frames at 60 frames a second is 3 * 14 / 60 = 0.7 energy less
        // than uncloaked.
        Assert.Equal(EnergyGained(ss) - 3 * 14 / 60f, cloaked, 3);     // it drained 3 a second
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void TheRefineryTurnsOreAboardIntoMetalWhileItIsOn()
    {
        Combat.World();
        SpaceShip ss = Combat.NPC(1, Combat.Data(new int[0], 61, 14, 16));   // refinery, reactor, cargo bay
        CargoSystem cs = ss.GetComponent<CargoSystem>();
        cs.StoreItem(3, 40, 1, 10);                                          // hematite
        var refinery = Assert.IsType<AE_BuffBased>(ss.activeEquips.Single());
        refinery.ActivateDeactivate(false);
        // 6.5 s refines ore at 1.5, 3, 4.5 and 6 s, so 10 - 4 = 6 hematite are left.
        PlayerLoop.Run(60 * 6 + 30);                                         // one ore every 1.5 s
        Assert.Equal(6, cs.CheckCargoItemQuantity(3, 40, -1, false));
        Assert.Contains(cs.cargo, c => c.itemType == 3 && c.itemID != 40);   // metal came out of it
        refinery.ActivateDeactivate(false);                                  // off: the ore stays
        // 3 s more with it off still leaves 6, so nothing was refined.
        PlayerLoop.Run(60 * 3);
        Assert.Equal(6, cs.CheckCargoItemQuantity(3, 40, -1, false));
        Assert.Empty(PlayerLoop.exceptions);
    }
}
