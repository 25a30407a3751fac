using System.Linq;
using UnityEngine;
using Xunit;

// Towing: the towing beam (equipment 35) switched on at the targeted derelict puts its buff (Buffs/Towing Beam: BuffTowing,
// BuffDistanceLimit) on it; the derelict is taken along for the next warp when the ship's towage (the beam's effect) holds it and
// refused above that; the warp (GameData.GetGameData -> CommitTowedObjects) moves it out of the old sector.
public class TowingTests : GameTest
{
    static GameObject Derelict(int modelID, int x)   // a drifting ship of the sector, spawned as GameManager spawns it
    {
        var d = new DriftingObject(x, 0, 4, modelID, 1) { hidden = true };        // not shown on the scanner (its arrows are the minimap's)
        GameManager.instance.AddDriftingObject(d);
        return GameManager.instance.SpawnDriftingObject(d);
    }

    static void Press(PlayerControl pc, Transform target)   // the beam's key, with this target picked
    {
        pc.target = target;
        Input.pressed = KeyCode.Alpha4;
        Scene1.Frames(1);
    }

    [Fact]
    public void ADerelictWithinTheTowageFollowsTheWarpAndOneAboveItIsRefused()
    {
        SpaceShip ss = Scene1.Start(1);
        TSector start = GameData.data.GetCurrentSector();
        CraftingTests.OpenInventory();
        PChar.Char.showTutorial = false;
        Scene1.Install(ss, 35, KeyCode.Alpha4);                                     // the towing beam
        var pc = ss.GetComponent<PlayerControl>();
        GameObject small = Derelict(1, 30), big = Derelict(61, -30);
        Scene1.Frames(1);                                                           // each derelict's Collectible.Start makes it an Entity
        // The towage holds model 1 but falls below model 61, so exactly one derelict can go with
        // the warp.
        Assert.InRange(ss.stats.warpTowageCapacity, ShipDB.GetModel(1).spaceOcupied, ShipDB.GetModel(61).spaceOcupied - 1);   // the beam's towage

        Press(pc, big.transform);
        DriftingObject left = big.GetComponent<DriftingObjectControl>().driftObj;
        Assert.NotNull(big.GetComponentInChildren<BuffDistanceLimit>());            // the beam holds it
        Assert.False(GameData.data.ExistTempTowedObject(left));                    // refused: too big to warp with
        // A refused tow adds no warp cooldown.
        Assert.Equal(0, ss.towWarpCooldown);
        // The same key toggles the beam, so it must go off before it can be pointed at another
        // target.
        Press(pc, big.transform);                                                   // off
        Press(pc, small.transform);
        DriftingObject towed = small.GetComponent<DriftingObjectControl>().driftObj;
        Assert.True(GameData.data.ExistTempTowedObject(towed));
        // The wait grows by 6 per ship class. For example, a class 2 derelict gives 5 + 12 = 17.
        Assert.Equal(5 + 6 * (int)ShipDB.GetModel(1).shipClass, ss.towWarpCooldown);   // the warp waits for it
        Scene1.Frames(1);
        Assert.True(ss.activeEquips.OfType<AE_BuffBased>().Single().active);      // the old derelict's buff, gone, leaves the beam on

        // The cooldowns are converted to frames at 60 per second, plus 30 spare frames.
        Scene1.Frames((int)(Mathf.Max(ss.warpCooldown, ss.towWarpCooldown) * 60f) + 30);
        // This picks the other sector nearest to the start.
        TSector next = GameData.data.sectors.Where(s => s != start).OrderBy(s => Vector2.Distance(s.posV2, start.posV2)).First();
        var map = GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>();
        map.ShowHideGalaxyMap();
        Scene1.Frames(1);
        map.SelectSector(next);
        ss.cs.StoreItem(3, 18, 1, 10);                                              // warp fuel
        map.Warp();
        Scene1.Frames(120);
        Assert.Same(next, GameData.data.GetCurrentSector());
        Assert.Contains(GameData.data.towedObjects, t => t.driftingObject == towed);   // placed in the new sector when it is set up
        Assert.DoesNotContain(towed, start.driftingObjects);
        Assert.Contains(left, start.driftingObjects);                               // the big one stays
        Assert.Empty(GameData.data.tmpTowedObjects);                                // the beam's end took it off the pending list
        Assert.Empty(PlayerLoop.exceptions);
    }
}
