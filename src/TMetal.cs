// Ore indexes of an asteroid's loot (AsteroidData.lootData)
public static class TMetal
{
    /// <summary>
    /// Used as ore indexes in loot data; changing a value changes which ore an existing index
    /// names.
    /// </summary>
    public const int matComum = 0;
    public const int matCopper = 1;
    public const int matSilver = 2;
    public const int matGold = 3;
    public const int matPlatinum = 4;
    public const int matCrystal = 5;
    public const int matWater = 6;
}
