/*
 * One loot entry; DropLoot reads lootWeight as hundredths of a quantity, except for credits.
 */
using UnityEngine;

[System.Serializable]
public class LootStruct
{
    public int itemType = 3;

    public int itemID;

    public int rarity = 1;

    public int lootWeight = 1;

    public bool rarityEnabled = true;

    public bool doubleDrop;
}
