/// <summary>
/// Decides what happens to a dropped Collectible: FilterLoot returns 0 to collect it, 1 when a
/// rarity-ranked item is below tierDestroy, and 2 otherwise.
/// </summary>
[System.Serializable]
public class Lootfilter
{
    [UnityEngine.TooltipAttribute("Collect items T or higher")]
    public int tierCollect = 1;
    [UnityEngine.TooltipAttribute("Destroy items lower than T")]
    public int tierDestroy;
    public bool alwaysCollectElite = true;
    public bool alwaysCollectBoss = true;
    public bool alwaysCollectFaction = true;
    public bool collectJunk = true;
    public bool collectAmmo = true;
    public int FilterLoot(Collectible col)
    {
        // Item types 0 to 2 are judged by rarity, and collecting wins over destroying. With
        // tierCollect 3 and tierDestroy 1, rarity 4 gives 0, rarity 0 gives 1 and rarity 2 gives
        // 2.
        if (col.itemType <= 2)
        {
            if (col.rarity >= this.tierCollect)
            {
                return 0;
            }
            if (col.rarity < this.tierDestroy)
            {
                return 1;
            }
            return 2;
        }
        else if (col.itemType == 3)
        {
            // Type-3 items with itemID 26 or marked as ammo follow their own flags. All other
            // type-3 items, and types above 3, return 0.
            if (col.itemID == 26)
            {
                if (!this.collectJunk)
                {
                    return 2;
                }
                return 0;
            }
            else if (col.isAmmo)
            {
                if (!this.collectAmmo)
                {
                    return 2;
                }
                return 0;
            }
        }
        return 0;
    }
}
