// PlayerControl.aimMode: 1 = controller crosshair (AimControl), aimed from the screen centre
public enum AIM_MODE
{
    /// <summary>
    /// Must match the value PlayerControl.aimMode uses for the centre crosshair.
    /// </summary>
    AIM_CENTER = 1
}
