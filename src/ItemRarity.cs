/// <summary>
/// Rarity tiers 1 to 5, with 0 meaning no rarity.
/// </summary>
public enum ItemRarity
{
    None = 0,
    Tier1 = 1,
    Tier2 = 2,
    Tier3 = 3,
    Tier4 = 4,
    Tier5 = 5
}
