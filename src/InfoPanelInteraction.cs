// message codes of InfoPanelControl.ShowText (MessageTrigger.messageCode uses the same numbers: 1 dock, 4 jump gate)
public static class InfoPanelInteraction
{
    /// <summary>
    /// Changing this value breaks the match with MessageTrigger.messageCode.
    /// </summary>
    public const int JumpGate = 4;
    public const int ScanShip = 5;
}
