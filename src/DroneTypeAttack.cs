//Drone.droneVar of attack drones: Mark 1, 2, 3, then the mining types 4, 5, then salvage
public enum DroneTypeAttack
{
    /// <summary>
    /// Values count on from attack = 1, so salvage is 6.
    /// </summary>
    attack = 1, ion, plasma, mineIron, mineCopper, salvage
}
