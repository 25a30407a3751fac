// What AIMercenary does on reaching its target DockingControl
public enum DockAction
{
    Dock,
    /// <summary>
    /// Implicit values: Dock is 0 and Repair is 1.
    /// </summary>
    Repair
}
