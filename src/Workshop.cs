/*
 * Station subclass with a fixed localized name, crafting bonuses, a market and quests, and no
 * contacts or crew for hire.
 */
using System;

[Serializable]
public class Workshop : Station
{
    public override string stationName { get { return Lang.Get(5, 366); } }

    public Workshop(int level, Coordenates coords, int newFactionIndex) : base(level, coords, newFactionIndex)
    {
        modelIndex = 0;
        craftingBonuses = new CraftingBonuses(true);
        hasMarket = true;
        hasContacts = false;
        hasQuests = true;
        hasCrewForHire = false;
    }

    public override void GenerateMarket()
    {
        if (!hasMarket)
            return;
        
        // Next excludes its upper bound, so this gives level or level + 1, raised to at least 5.
        // Level 3 gives 5, level 7 gives 7 or 8. genRand must already exist.
        int qtUpgrades = genRand.Next(level, level + 2);
        if (qtUpgrades < 5)
            qtUpgrades = 5;
        market = MarketSystem.GenerateWorkshopMarket(qtUpgrades, genRand);
    }
}
