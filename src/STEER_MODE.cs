// PlayerControl.steerMode: 0 = the ship turns to the aim point and strafes sideways (the mode used with AIM_MODE.AIM_CENTER)
public enum STEER_MODE
{
    /// <summary>
    /// Only DRIFT is named. Other steerMode numbers have no member.
    /// </summary>
    DRIFT = 0
}
