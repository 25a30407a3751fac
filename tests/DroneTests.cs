using System.Linq;
using UnityEngine;
using Xunit;

public class DroneTests : GameTest
{
    static SpaceShip DroneCarrier(int droneParts)
    {
        Combat.World();
        SpaceShipData data = Combat.Data(new int[0], 22, 14);       // repair drone bay, reactor
        if (droneParts > 0) data.cargo.Add(new CargoItem(3, 23, 1, droneParts));
        SpaceShip ss = Combat.NPC(1, data);
        ss.Apply_Damage(20, TDamage.baseNone, DamageType.IgnoreShields, Vector3.zero, null, WeaponImpact.normal);
        return ss;
    }

    [Fact]
    public void RepairDroneLaunchesOnADronePartAndDocksBackWhenRecalled()
    {
        SpaceShip ss = DroneCarrier(1);
        ActiveEquipment bay = ss.activeEquips.Single();
        Drone drone = ss.repairDrones.Single();
        Assert.True(drone.inHangar && !drone.gameObject.activeSelf);

        bay.ActivateDeactivate(false);                              // the drone key (the AI: its hull is damaged)
        Assert.True(bay.active && drone.gameObject.activeSelf && !drone.inHangar);
        Assert.Equal(ss.transform, drone.target);                   // repair drones work on their own ship by default
        Assert.Equal(0, ss.cs.CheckCargoItemQuantity(3, 23, -1));   // the launch took the drone part
        PlayerLoop.Run(60);
        Assert.Equal(1, drone.transform.Find("Weapons").childCount);  // it started and mounted its repair weapon

        bay.ActivateDeactivate(false);                              // recall
        Assert.True(!bay.active && drone.returning);
        drone.transform.position = ss.transform.position;           // physics isn't rebuilt: where its flight back ends
        PlayerLoop.RunFrame();
        Assert.True(drone.inHangar && !drone.gameObject.activeSelf);
        Assert.Equal(1, ss.cs.CheckCargoItemQuantity(3, 23, -1));   // docking gives the part back
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void WithoutDronePartsTheDroneStaysInTheHangar()
    {
        SpaceShip ss = DroneCarrier(0);
        ActiveEquipment bay = ss.activeEquips.Single();
        bay.ActivateDeactivate(false);
        Assert.False(bay.active);
        Assert.True(ss.repairDrones.Single().inHangar && !ss.repairDrones.Single().gameObject.activeSelf);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void ADroneBaysStatsShowTheWeaponOfItsOwnDroneType()
    {
        Combat.World();
        string stats = Drone.GetStats(EquipmentDB.GetEquipment(22), 1);
        Assert.Contains(Drone.GetDroneWeapon(DroneType.Repair, 1).GetNameModified(1, 1), stats);
    }
}
