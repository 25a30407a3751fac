//Drone.droneVar of repair drones
public enum DroneTypeRepair
{
    /// <summary>
    /// Starts at 1, so shield is 2; no member is 0.
    /// </summary>
    repair = 1, shield
}
