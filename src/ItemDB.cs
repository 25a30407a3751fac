/*
 * Keeps a static list of Item copies loaded from the Items resource folder. It offers lookup by
 * id, random picks by level and rarity, rich-text tooltip builders and rarity tables. Loading is
 * lazy: count and the getters call ValidateDatabase, which loads once behind the databaseLoaded
 * flag, and ClearDatabase drops that flag so the next access reloads. Names and descriptions come
 * from language section 3, at entries id*2 and id*2+1. They are set on load and again by
 * ApplyLanguage. The tooltip builders read PChar.Char, quests, stations and game data, so they
 * need a loaded character and game.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDB
{
    private static List<Item> items;
    private static bool databaseLoaded;

    public static int count
    {
        get
        {
            ValidateDatabase();
            return items.Count;
        }
    }

    private static void ValidateDatabase()
    {
        if (items == null) items = new List<Item>();
        if (!databaseLoaded) LoadDatabase();
    }

    public static void LoadDatabase()
    {
        if (databaseLoaded) return;
        databaseLoaded = true;
        LoadDatabaseForce();
    }

    public static void ApplyLanguage()
    {
        ValidateDatabase();
        for (int i = 0; i < items.Count; i++)
        {
            // An item with id 10 reads its name from entry 20 and its description from entry 21.
            items[i].itemName = Lang.Get(3, (items[i].id * 2));
            items[i].description = Lang.Get(3, (items[i].id * 2 + 1));
        }
    }

    public static void LoadDatabaseForce()
    {
        // Setting the flag first keeps the ValidateDatabase call on the next line from calling
        // LoadDatabase and loading a second time.
        databaseLoaded = true;
        ValidateDatabase();
        // Each asset gets its localized text and is then copied with Object.Instantiate. Entries
        // are appended, so calling this again without ClearDatabase adds a second copy of every
        // item.
        Item[] itemResources = Resources.LoadAll<Item>("Items");
        foreach (Item item in itemResources)
        {
            item.itemName = Lang.Get(3, (item.id * 2));
            item.description = Lang.Get(3, (item.id * 2 + 1));
            items.Add(Object.Instantiate(item));
        }
    }

    public static void ClearDatabase()
    {
        databaseLoaded = false;
        // Only the list is emptied; because the flag is now false, the next count or getter call
        // reloads it.
        items.Clear();
    }

    public static Item GetItem(int id)
    {
        ValidateDatabase();
        // This is a linear scan: the first item with a matching id wins, and null means the id is
        // unknown.
        for (int i = 0; i < items.Count; i++)
            if (items[i].id == id) return items[i];
        return null;
    }

    //THIS IS SUPPOSED TO RETURN AN ITEM, CHANGING IT IN ANY WAY IS FORBIDEN!!!!!!!!!!!!!!!!!!
    public static Item GetRandomItem(int level, bool craftableOnly, System.Random rand)
    {
        ValidateDatabase();
        List<Item> list = new List<Item>();
        // The level window starts at level-3 to level+2, so level 10 gives 7 to 12. Each pass that
        // ends with fewer than 10 candidates widens the window by one on both sides, up to 50
        // passes.
        int mn = level - 3, mx = level + 2;
        //MAXIMUM 50 RUNS - PREVENT INFINITE LOOP
        for (int c = 0; list.Count < 10 && c < 50; c++)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // The list is not reset between passes. Items inside the narrower window are
                // therefore added again on every later pass and weigh more in the final draw.
                if (items[i].itemLevel >= mn && items[i].itemLevel <= mx)
                    if (!craftableOnly || items[i].craftable) list.Add(items[i]);
            }
            if (list.Count < 10)
            {
                //WIDEN RARITY RANGE
                mn--;
                mx++;
            }
        }
        // If nothing matched after all passes, item id 23 is returned; this happens with an empty
        // database or with craftableOnly and no craftable items. Otherwise the pick uses the
        // caller's rand, so a seeded generator repeats it.
        if (list.Count == 0) return GetItem(23);
        else return list[rand.Next(0, list.Count)];
    }
    
    public static Item GetRandomDriftingItem(int level)
    {
        ValidateDatabase();
        // Random.Range with int arguments excludes the upper bound, so r runs from 1 to Count-1
        // and list position 0 is never drawn. The loop that follows rerolls while the item is food
        // or a package, is more than five levels above level, or sits at list position 24, 26 or
        // 54.
        int r = Random.Range(1, items.Count);
        //IGNORE THESE ITEMS SHOWING UP ON WRECKS. TOO POWERFUL FOR PLAYER, OR SOMETIMES ARE QUEST ITEMS
        int maxLvl = level + 5;
        while (items[r].type == ItemType.Food || items[r].type == ItemType.Package || items[r].itemLevel > maxLvl || r == 24 || r == 26 || r == 54) r = Random.Range(1, items.Count);
        return items[r];
    }
    
    public static Item GetRandomItemFromList(Item[] list, int level, int desiredRarity)
    {
        Item chosen = null;

        // Half the time the lower bound drops to 1, so for level 5 the window is either 3 to 7 or
        // 1 to 7.
        int min = level - 2;
        if (Random.Range(0, 2) == 0) min = 1;
        //only level up items
        int max = level + 2;

        int listMax = list.Length - 1;
        // The search starts at a random position and walks forward, wrapping from the last element
        // back to 0.
        int listIndex = Random.Range(0, listMax + 1);
        int tempIndex = listIndex;

        //LOOP LIMIT
        for (int i = 0; i < 100; i++)
        {
            chosen = list[listIndex];
            if (chosen.rarity == desiredRarity && chosen.itemLevel >= min && chosen.itemLevel <= max) break;

            listIndex++;
            if (listIndex > listMax) listIndex = 0;
            // Rarity never relaxes, only the level window does. Each full lap back to the start
            // position widens the window by 2 on both sides, so 3 to 7 becomes 1 to 9.
            if (listIndex == tempIndex)
            {
                min -= 2;
                max += 2;
            }
        }

        // After 100 checks without a match, the last item inspected is returned, so the result
        // need not have the desired rarity or level.
        return chosen;
    }

    /// <summary>
    /// Builds the tooltip for a bought item: the base text without codex, then the price paid when
    /// it is positive, then the codex block for any trade codex tier.
    /// </summary>
    public static string GetItemString(int id, float pricePaid, int qnt, CI_Data extraData)
    {
        string s = GetItemString(id, qnt, false, extraData);
        if (pricePaid > 0)
        {
            int searchID = -1;
            if (PChar.Char.marketInsight == 1) searchID = id; //purchase price only on marketInsight Skill
            s += "\n\n" + Lang.Get(5, 68) + ": " + MarketSystem.GetSimplePriceString2(pricePaid, searchID);
        }
        if (PChar.Char.GetTradeCodex() > 0) s += AddCodexString(id);
        return s;
    }
    /// <summary>
    /// Builds the text top to bottom: header, package delivery info, description, level, type,
    /// weight, stash note, blueprint progress and an optional codex block. An unknown id returns a
    /// single language error string.
    /// </summary>
    public static string GetItemString(int id, int qnt, bool showCodex, CI_Data extraData)
    {
        Item item = GetItem(id);
        if (item == null) return Lang.Get(5, 55);
        string str = string.Empty;
        if (id == 54) //BLUEPRINT
        {
            string blueprintResultItemName = string.Empty;
            // Any extraData that is not CI_Data_Blueprint, including null, shows the fixed error
            // label in place of the generated item's name.
            CI_Data_Blueprint ciBlueData = extraData as CI_Data_Blueprint;
            if (ciBlueData != null)
            {
                blueprintResultItemName = ciBlueData.genItem.str;
            }
            else
            {
                blueprintResultItemName = "Blueprint ERROR";
            }
            str = "<size=14><b>" + ColorSys.cyan + Lang.Get(3, 108) + "</color></b>: " + blueprintResultItemName + "</size>\n";
            str += "<size=20>" + ColorSys.tooltipBar + "————————————————</color></size>";
        }
        else
            str = "<size=14>" + GetItemNameModified(item, 1) + "</size>\n";

        if (item.type == ItemType.Package)
        {
            CI_Data_Package ciPackData = extraData as CI_Data_Package;
            // Package tooltips read packageID from extraData, so a package item needs
            // CI_Data_Package data here.
            str += ColorSys.infoText2 + "\n\n" + Lang.Get(0, 387, ("#<b>" + ciPackData.packageID + "</b>")) + "</color>";
            // Looks for an active quest whose LoadPackage objective names this package. That
            // quest's GoToStation objective gives the destination station, and sector coordinates
            // are added only outside the current sector.
            int activeQuestIndex = PChar.Char.GetActiveQuestWithObjective(-1, QuestObjectiveType.LoadPackage, ciPackData.packageID);
            if (activeQuestIndex >= 0)
            {
                Quest activeQuest = PChar.Char.activeQuests[activeQuestIndex];
                int deliveryObjIndex = QuestDB.GetQuestObjectiveIndex(activeQuest, QuestObjectiveType.GoToStation);
                Station station = StationSystem.GetStation(activeQuest.objectives[deliveryObjIndex].par1, true);
                string stationNameDistanceStr = "<b>" + station.stationName + " [" + station.level + "]</b>";
                if (station.sectorIndex != GameData.data.currentSectorIndex)
                {
                    TSector sector = GameData.data.sectors[station.sectorIndex];
                    stationNameDistanceStr += " " + Lang.Get(0, 243, "<b>" + sector.x + ", " + sector.y + "</b>");
                }
                string timeToGetToStation = QuestDB.GetTimeLeftToCompleteStr(activeQuest, true);
                str += ColorSys.infoText2 + "\n" + Lang.Get(0, 388, stationNameDistanceStr, timeToGetToStation) + "</color>";
                // When the quest's time left is zero or below, the warning text used when no quest
                // matches is appended as well.
                if (QuestDB.GetTimeLeftToComplete(activeQuest) <= 0)
                    str += ColorSys.infoNeg + "\n\n" + Lang.Get(6, 111) + "</color>";
            }
            else
            {
                str += ColorSys.infoNeg + "\n" + Lang.Get(6, 111) + "</color>";
            }
        }

        if (item.description != "")
        {
            str += ColorSys.infoText + "\n\n" + item.description + "</color>";
        }
        str += ColorSys.gray + "\n\n" + Lang.Get(5, 150) + ": </color>" + item.itemLevel;
        // Type names sit in section 0 from entry 190 on, offset by the ItemType enum value.
        str += ColorSys.gray + "\n" + Lang.Get(5, 58) + ": <b>" + Lang.Get(0, 190 + ((int)item.type)) + "</b></color>";

        //metals have halved weight with skill 22
        float weight = item.weight;
        string color = ColorSys.silver;
        // Skill flag 22 halves metal weight and tints it, so a metal of weight 3 shows 1.5.
        if (item.type == ItemType.Metal && PChar.Char.SK[22] == 1)
        {
            weight *= 0.5f;
            color = ColorSys.infoPos;
        }

        if (qnt > 1)
        {
            // A stack shows its total weight. When the unit weight is not 1 it also shows the unit
            // weight, so weight 2 with qnt 3 shows 6 followed by a per-unit 2.
            str += ColorSys.gray + "\n" + Lang.Get(5, 56) + ": </color><b>" + color + (weight * qnt).ToString("0.##") + "</color></b>";
            if (weight != 1f) str += color + "    (" + weight + " " + Lang.Get(5, 57) + ")</color>";
        }
        else
            str += ColorSys.gray + "\n" + Lang.Get(5, 56) + ": </color><b>" + color + weight + "</color></b>";
        if(item.canBeStashed)
            str += ColorSys.infoText3 + "<size=13>\n\n" + Lang.Get(5, 435) + "</size></color>";

        //BLUEPRINT
        Blueprint bp = PChar.Char.GetBlueprint(3, id, true);
        if (bp != null)
        {
            string percBla = bp.GetProgress();
            str += ColorSys.infoText2 + "<size=13>\n\n" + Lang.Get(5, 362) + " " + percBla + "</size></color>";
        }

        // showCodex lets the price overload leave the codex out here and append it after its price
        // line instead.
        if (showCodex && PChar.Char.GetTradeCodex() > 0)
            str += AddCodexString(id);
        return str;
    }

    /// <summary>
    /// The detail grows with the trade codex tier: tier 1 shows the average price, tier 2 and above
    /// add the lowest and highest prices, and tier 3 adds where those prices were seen.
    /// </summary>
    private static string AddCodexString(int id)
    {
        string str = "";
        int tradeCodex = PChar.Char.GetTradeCodex();
        // The header steps two entries per tier: tier 1 uses 122, tier 2 uses 124 and tier 3 uses
        // 126.
        str += ColorSys.infoPos + "\n\n" + Lang.Get(2, 122 + (tradeCodex - 1) * 2) + "</color>";
        int timesEntryFound = 0;
        float avgPrice = PChar.Char.codex.GetAvgPrice(id, out timesEntryFound);

        // A negative average skips every price line and shows only the gray Lang(6, 1) text.
        if (avgPrice < 0) str += ColorSys.gray + "\n" + Lang.Get(6, 1) + "\n</color>";
        else
        {
            str += "\n" + Lang.Get(5, 59) + ":";
            str += "\n" + Lang.Get(5, 60) + ": " + ColorSys.money2 + "ͼ " + avgPrice.ToString("N1") + "</color>" + "\n";

            //3 STATIONS
            if (tradeCodex >= 2)
            {
                float min = PChar.Char.codex.lastMinPrice;
                float max = PChar.Char.codex.lastMaxPrice;
                string minStr = "";
                string maxStr = "";
                if (tradeCodex == 3)
                {
                    Station currStation = Inventory.instance.currStation;
                    Station sMin = StationSystem.GetStation(PChar.Char.codex.minPriceStationID, true);
                    TSector s = GameData.data.sectors[sMin.sectorIndex];
                    // A station equal to Inventory.instance.currStation shows the short Lang(5,
                    // 61) text; any other station shows its name, level and sector coordinates.
                    if (sMin == currStation) minStr += " " + Lang.Get(5, 61, ColorSys.infoPos) + "</color>";
                    else minStr += " " + Lang.Get(5, 62, ColorSys.cyan + sMin.stationName + " [" + sMin.level) + "]</color></b> (" + s.x + ", " + s.y + ")";
                    Station sMax = StationSystem.GetStation(PChar.Char.codex.maxPriceStationID, true);
                    s = GameData.data.sectors[sMax.sectorIndex];
                    if (sMax == currStation) maxStr += " " + Lang.Get(5, 61, ColorSys.infoPos) + "</color>";
                    else maxStr += " " + Lang.Get(5, 62, ColorSys.cyan + sMax.stationName + " [" + sMax.level) + "]</color></b> (" + s.x + ", " + s.y + ")";
                }
                str += Lang.Get(5, 63) + ": " + ColorSys.money2 + "ͼ " + min.ToString("N1") + "</color>" + minStr;
                str += "\n" + Lang.Get(5, 64) + ": " + ColorSys.money2 + "ͼ " + max.ToString("N1") + "</color>" + maxStr + "\n";
            }

            // A count of 1 has its own text; any other count is inserted into the plural text.
            if (timesEntryFound == 1) str += ColorSys.mediumGray + Lang.Get(5, 65) + "</color>\n";
            else str += ColorSys.mediumGray + Lang.Get(5, 66, timesEntryFound.ToString()) + "</color>\n";
        }
        return str;
    }

    public static string GetItemNameModified(int itemID, int mode)
    {
        Item itemRef = GetItem(itemID);
        if (itemRef == null) return "*Item name error*";
        return GetItemNameModified(itemRef, mode);
    }

    public static string GetItemNameModified(Item item, int mode = 0)
    {
        return GetItemNameModified(item, mode, true);
    }

    //mode - 1: Bold
    //mode - 2: Normal
    public static string GetItemNameModified(Item item, int mode, bool allowColorblindMode)
    {
        // Only mode 1 adds bold; 2 and every other value give plain text, both wrapped in the
        // rarity color.
        if (mode == 1) return GetRarityColor(item.rarity, allowColorblindMode) + "<b>" + item.itemName + "</b></color>";
        return GetRarityColor(item.rarity, allowColorblindMode) + item.itemName + "</color>";
    }

    public static string GetItemNameModified(Item item, int mode, bool allowColorblindMode, CI_Data extraData)
    {
        // Blueprints show the label and the generated name without rarity color. Packages get
        // their number appended, for example " [#12]".
        if (item.id == 54 && extraData != null && extraData is CI_Data_Blueprint) //Blueprint
        {
            return "<b>" + ColorSys.cyan + Lang.Get(3, 108) + "</color></b>: " + extraData.genItem.name;
        }

        string packageStr = string.Empty;
        if (item.type == ItemType.Package)
        {
            if (extraData != null && extraData is CI_Data_Package)
            {
                packageStr = " [#" + (extraData as CI_Data_Package).packageID + "]";
            }
        }
        return GetItemNameModified(item, mode, allowColorblindMode) + packageStr;
    }

    public static string GetRarityColor(int rarity)
    {
        return GetRarityColor(rarity, true);
    }

    public static string GetRarityColor(int rarity, bool allowColorblindMode)
    {
        // Rarity 1 and any value outside 0 to 5, such as 6 or -1, use the rarity 1 color.
        string str = ColorSys.rarity1;
        if (rarity == 0) str = ColorSys.rarity0;
        else if (rarity == 2) str = ColorSys.rarity2;
        else if (rarity == 3) str = ColorSys.rarity3;
        else if (rarity == 4) str = ColorSys.rarity4;
        else if (rarity == 5) str = ColorSys.rarity5;
        if (allowColorblindMode) str = GameOptions.GetColorblindTier(rarity) + str;
        return str;
    }

    //mod for effect
    public static float GetRarityMod(int rarity, float rarityMod)
    {
        return GetRarityMod(rarity, rarityMod, 1f);
    }

    /// <summary>
    /// Rarity 0 ignores rarityMod and gives 0.7 for a positive effectMod, 1.3 otherwise. Rarities 2
    /// to 5 add 0.2, 0.5, 1.0 or 1.6 times rarityMod times effectMod to 1. Rarity 3 with both set
    /// to 1 gives 1.5, and with effectMod -1 gives 0.5. Rarity 1 and unknown values give 1.
    /// </summary>
    public static float GetRarityMod(int rarity, float rarityMod, float effectMod)
    {
        //start with rarity mod 1, based on 100%
        float mod = 1f;

        //high effect equipment
        if (rarity == 0) mod = (effectMod > 0 ? 0.7f : 1.3f);
        else if (rarity == 1) mod = 1f;
        else if (rarity == 2) mod = 1f + 0.20f * rarityMod * effectMod;
        else if (rarity == 3) mod = 1f + 0.50f * rarityMod * effectMod;
        else if (rarity == 4) mod = 1f + 1.00f * rarityMod * effectMod;
        else if (rarity == 5) mod = 1f + 1.60f * rarityMod * effectMod;
        return mod;
    }

    //get mod based on rarity
    public static float GetRarityPriceMultiplier(int rarity)
    {
        float mod = 1f;
        // Unknown rarities price like rarity 1; rarity 3 costs five times the base price and
        // rarity 0 costs 0.4 times.
        if (rarity == 0) mod = 0.4f;
        else if (rarity == 1) mod = 1f;
        else if (rarity == 2) mod = 2f;
        else if (rarity == 3) mod = 5f;
        else if (rarity == 4) mod = 10f;
        else if (rarity == 5) mod = 12f;
        return mod;
    }

    //crafting blueprit can't be 0
    public static int RandomizeRarity(int rarityBooster, bool isCrafting)
    {
        // Both short overloads draw from the shared GameData.itemRandom, so their results depend
        // on every earlier draw from it.
        return RandomizeRarity(rarityBooster, isCrafting, GameData.itemRandom);
    }

    public static int RandomizeRarity(int rarityBooster, bool isCrafting, int minRarity)
    {
        int r = RandomizeRarity(rarityBooster, isCrafting, GameData.itemRandom);
        // The floor applies after the roll, so with minRarity 2 a rolled 0 or 1 becomes 2.
        if (r < minRarity) r = minRarity;
        return r;
    }

    public static int RandomizeRarity(int rarityBooster, bool isCrafting, System.Random rand)
    {
        // The cap applies before the difficulty and permadeath bonuses, so the booster can reach
        // 460.
        if (rarityBooster > 360) rarityBooster = 360;

        //DIFFICULTY
        if (GameData.data.difficulty == 1) rarityBooster += 60;

        if (GameData.data.permadeath) rarityBooster += 40;

        int rarity = 1;
        // Rarity 0 is possible only outside crafting and with a booster below 40, at a chance of
        // (40 - booster) in 400. A later roll can still raise it to 2 or more.
        if (!isCrafting && rarityBooster < 40 && rand.Next(1, 401) <= 40 - rarityBooster) rarity = 0;

        // Each higher rarity needs the previous roll to pass, with the booster integer-divided by
        // 2, 3 and 4. With booster 0 the chances are 72, 68, 64 and 120 in 400 at each step.
        if (rand.Next(1, 401) <= 72 + rarityBooster)
        {
            rarity = 2;

            if (rand.Next(1, 401) <= 68 + rarityBooster / 2)
            {
                rarity = 3;
                if (rand.Next(1, 401) <= 64 + rarityBooster / 3)
                {
                    rarity = 4;
                    if (rand.Next(1, 401) <= 120 + rarityBooster / 4)
                    {
                        rarity = 5;
                    }
                }
            }
        }
        return rarity;
    }
}
