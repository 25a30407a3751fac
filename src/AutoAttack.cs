/// <summary>
/// Each value is a hold time passed as int, so renumbering changes the pause.
/// </summary>
public class AutoAttack
{
    // Hold fire times for AIControl.HoldFire(int): refill = a short pause so the ship drops its target and picks one for its new role
    public enum HoldFireMode { refill = 1 }
}
