using System.Linq;
using UnityEngine;
using Xunit;

// Drone bays: launching and recalling their drones, the repair drone's beam, the bay's stats.
public class DroneTests : GameTest
{
    /// <summary>
    /// Builds an NPC with a repair drone bay and a reactor, carrying droneParts drone parts. The
    /// shield-ignoring 20 damage hits the hull, which the AI checks before launching.
    /// </summary>
    static SpaceShip DroneCarrier(int droneParts)
    {
        Combat.World();
        SpaceShipData data = Combat.Data(new int[0], 22, 14);       // repair drone bay, reactor
        // With zero parts no cargo item is added at all, rather than an item with a quantity of 0.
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
        // Cargo item type 3, id 23 is the drone part; -1 as the last argument counts it whatever
        // its other field holds.
        Assert.Equal(0, ss.cs.CheckCargoItemQuantity(3, 23, -1));   // the launch took the drone part
        // Sixty frames let the drone start up and mount its weapon.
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
    public void ThePlayersRepairDroneMountsARepairBeamAndFiresItAtItsDamagedShip()
    {
        SpaceShip ss = Scene1.Start(1);
        // The repair drone prefab is loaded directly, so the bay has a drone to build.
        GameManager.instance.repairDroneBaseObj = new[] { Resources.Load<GameObject>("Drones/RepairDrone") };
        Scene1.Install(ss, 22, KeyCode.None);                       // the repair drone bay
        ss.cs.cargo.Add(new CargoItem(3, 23, 1, 1));                // a drone part aboard
        ss.currHP = ss.baseHP / 2;                                  // a damaged hull (the launcher, not run here, sets the HP)
        ActiveEquipment bay = ss.activeEquips.Single(ae => ae.id == 22);
        Drone drone = ss.repairDrones.Single();

        bay.ActivateDeactivate(false);                              // the drone key: no target picked, so its own ship
        Assert.Equal(ss.transform, drone.target);
        // The seed also fixes the width ratio checked below.
        Random.InitState(5);                                        // the beam's width flickers
        // This is the distance the drone stops at; at scale 1 it is 4 + 3.5 + 2 = 9.5 units ahead
        // on z.
        float scale = ss.transform.localScale.x, distance = 4 + 3.5f * scale + 2 * scale;
        drone.transform.position = ss.transform.position + Vector3.forward * distance;   // physics isn't rebuilt: where its flight ends
        Scene1.Frames(3);
        BeamWeapon beam = Assert.IsType<BeamWeapon>(drone.transform.Find("Weapons").GetChild(0).GetComponent<Weapon>());
        Assert.NotNull(beam.baseLaserBeamObject);                   // Projectiles/LaserBeams/<beamName>
        LineRenderer line = beam.GetComponent<LineRenderer>();
        Assert.True(line.enabled);                                  // it fires at the damaged hull
        // The ±30% range allows for the flicker around size.y × sizeMod × 5 × scale.
        Assert.InRange(line.startWidth / (beam.size.y * beam.sizeMod * 5 * scale), 0.7f, 1.3f);   // a repair beam as wide as its target
        Vector3 end = ss.transform.Find("Beam Weapon target").position;
        // The beam points back along -z from the drone for its full range, so its end lies at the
        // drone's z minus range.
        Assert.Equal(ss.transform.position.z + distance - beam.wRef.range, end.z, 3);   // no physics hit: it reaches its range, through the ship
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void TheAttackDroneBayLaunchesADroneThatArmsItsLaserAndGoesForAHostileShip()
    {
        Combat.World();
        SpaceShipData data = Combat.Data(new int[0], 37, 14);       // attack drone bay, reactor
        data.cargo.Add(new CargoItem(3, 23, 1, 1));
        // The ship of faction 3 is the target; it is placed 150 units ahead on z.
        SpaceShip ss = Combat.NPC(1, data), hostile = Combat.NPC(3, Combat.Data(new int[0], 14));
        hostile.transform.position = new Vector3(0, 0, 150);
        Drone drone = ss.attackDrones.Single();

        // The bay launches at the AI's current target, so the target is set before activating.
        ss.GetComponent<AIControl>().target = hostile.transform;
        ss.activeEquips.Single().ActivateDeactivate(false);         // as the AI launches its attack drones at its target
        Assert.True(drone.gameObject.activeSelf && !drone.inHangar);
        Assert.Equal(hostile.transform, drone.target);
        // Two frames are enough for the drone to mount its laser and turn its velocity toward the
        // target.
        PlayerLoop.Run(2);
        Weapon laser = drone.transform.Find("Weapons").GetChild(0).GetComponent<Weapon>();
        Assert.Same(Drone.GetDroneWeapon(DroneType.Attack, 1), laser.wRef);   // the Drone Laser of its kind
        Vector3 toHostile = (hostile.transform.position - drone.transform.position).normalized;
        // A dot product over 0.99 means the heading is within about 8° of the target.
        Assert.True(Vector3.Dot(drone.GetComponent<Rigidbody>().velocity.normalized, toHostile) > 0.99f);   // flying at it

        float distance = 4 + 3.5f * hostile.transform.localScale.x + 2 * hostile.transform.localScale.x;
        // The drone is placed on the near side of the target, at its stopping distance on -z.
        drone.transform.position = hostile.transform.position - Vector3.forward * distance;   // physics isn't rebuilt: where its flight ends
        // Exactly one shot fires in this one frame.
        ProjectileControl shot = Combat.Shots(PlayerLoop.RunFrame).Single();
        Assert.Equal(hostile.transform, shot.target);               // it fires at the hostile ship
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void WithoutDronePartsTheDroneStaysInTheHangar()
    {
        SpaceShip ss = DroneCarrier(0);
        ActiveEquipment bay = ss.activeEquips.Single();
        bay.ActivateDeactivate(false);
        // Without a drone part the bay does not switch on.
        Assert.False(bay.active);
        Assert.True(ss.repairDrones.Single().inHangar && !ss.repairDrones.Single().gameObject.activeSelf);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void ADroneBaysStatsShowTheWeaponOfItsOwnDroneType()
    {
        Combat.World();
        // Equipment 22 is the repair drone bay used above, at level 1.
        string stats = Drone.GetStats(EquipmentDB.GetEquipment(22), 1);
        Assert.Contains(Drone.GetDroneWeapon(DroneType.Repair, 1).GetNameModified(1, 1), stats);
    }
}
