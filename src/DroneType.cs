//Drone.droneType (int): 1 == Repair drone, 2 == Attack
public static class DroneType
{
    /// <summary>
    /// Picks which enum reads Drone.droneVar: DroneTypeAttack or DroneTypeRepair.
    /// </summary>
    public const int Repair = 1, Attack = 2;
}
