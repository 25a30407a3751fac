// Lang line codes of HUD captions: Level in section 5, the others in section 0
public enum UISubtitle
{
    /// <summary>
    /// Each value is a Lang line number, so changing it changes the caption.
    /// </summary>
    Level = 41,
    Market = 152,
    Missions = 153,
    Wormhole = 154,
    ToNavigate = 155
}
