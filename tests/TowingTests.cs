using System.Linq;
using UnityEngine;
using Xunit;

// Towing: a towing buff put on a derelict (BuffTowing.Begin) takes it along for the next warp when the ship's towage holds
// it and refuses it above that; the warp (GameData.GetGameData -> CommitTowedObjects) moves it out of the old sector.
public class TowingTests : GameTest
{
    // The data ships no towing equipment: its buff (Buffs/<refName>: BuffControl, BuffTowing, BuffDistanceLimit) stands here
    class TowingBeam : AE_BuffBased
    {
        public GameObject buff;
        public override GameObject GetBaseBuffGO { get { return buff; } }
        protected override bool showBuffIcon { get { return false; } }
    }

    static GameObject Derelict(int modelID, int x)   // a drifting ship of the sector, spawned as GameManager spawns it
    {
        var d = new DriftingObject(x, 0, 4, modelID, 1) { hidden = true };        // not shown on the scanner (its arrows are the minimap's)
        GameManager.instance.AddDriftingObject(d);
        GameObject go = GameManager.instance.SpawnDriftingObject(d);
        go.AddComponent<Entity>();                                                   // what a buff attaches to
        return go;
    }

    [Fact]
    public void ADerelictWithinTheTowageFollowsTheWarpAndOneAboveItIsRefused()
    {
        SpaceShip ss = Scene1.Start(1);
        TSector start = GameData.data.GetCurrentSector();
        CraftingTests.OpenInventory();
        PChar.Char.showTutorial = false;
        GameObject buff = CraftingTests.Prefab("Towing", "");
        buff.AddComponent<BuffControl>(); buff.AddComponent<BuffTowing>().towingForce = 10; buff.AddComponent<BuffDistanceLimit>();
        GameObject small = Derelict(1, 30), big = Derelict(61, -30);
        ss.stats.warpTowageCapacity = ShipDB.GetModel(1).spaceOcupied;              // the ship's towage: the shuttle's size
        Assert.True(ShipDB.GetModel(61).spaceOcupied > ss.stats.warpTowageCapacity);
        var beam = new TowingBeam { buff = buff, ss = ss, isPlayer = true, targetIsSelf = false };

        beam.ActivateDeactivate(false, big.transform);
        DriftingObject left = big.GetComponent<DriftingObjectControl>().driftObj;
        Assert.Null(big.GetComponentInChildren<BuffTowing>().towObj);               // refused: too big to warp with
        Assert.False(GameData.data.ExistTempTowedObject(left));
        beam.ActivateDeactivate(false, null);                                      // off
        beam.ActivateDeactivate(false, small.transform);
        DriftingObject towed = small.GetComponent<DriftingObjectControl>().driftObj;
        Assert.True(GameData.data.ExistTempTowedObject(towed));
        Assert.Equal(5 + 6 * (int)ShipDB.GetModel(1).shipClass, ss.towWarpCooldown);   // the warp waits for it

        Scene1.Frames((int)(Mathf.Max(ss.warpCooldown, ss.towWarpCooldown) * 60f) + 30);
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
        Assert.Empty(PlayerLoop.exceptions);
    }
}
