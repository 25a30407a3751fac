// Lowest enemy rank (0 normal, 1 elite, 2 boss) that drops an item: it drops where item.dropLevel <= maxDropLevel; DontDrop never drops
public enum DropLevel
{
    Normal = 0,
    Elite = 1,
    Boss = 2,
    /// <summary>
    /// At 3 it exceeds every rank 0..2, so the check never passes.
    /// </summary>
    DontDrop = 3
}
