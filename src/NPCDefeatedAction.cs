/// <summary>
/// Choice between no action and warping away for a defeated NPC.
/// </summary>
public enum NPCDefeatedAction
{
    None,
    WarpAway
}
