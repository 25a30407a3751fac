// PlayerUIControl.SetShortCutPanel modes (-1 hides the panel)
public enum TEXT_MODE
{
    OFF = -1,
    /// <summary>
    /// GALAXYMAP is 0 and the rest follow in order, so add new modes at the end to keep existing
    /// numbers.
    /// </summary>
    GALAXYMAP,
    SECTORMAP,
    INVENTORY,
    CHARACTER,
    QUESTLOG,
    MARKET,
    MISSION,
    WORMHOLE
}
