// Hideout.type; its AI characters get AIType = type + 1
public enum HideoutType
{
    /// <summary>
    /// Marauder characters get AIType 1 and Mercenary characters get AIType 2.
    /// </summary>
    Marauder = 0,
    Mercenary = 1
}
