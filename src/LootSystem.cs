/*
 * Spawns collectible pickups in the world and builds the loot lists that feed them. Every drop
 * ends in InstantiateDrop, which clones a prefab under the Collectibles container, fills its
 * Collectible fields and throws it with a random velocity. Type 4 drops are also registered as
 * drifting objects in the game state. The generators return LootStruct entries that DropLoot later
 * turns into quantities, while CreateJunkTreasure stores items straight into the ship's cargo. The
 * first instance to wake becomes the static instance, and the player ship is found by tag and
 * cached in ss when first needed.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootSystem : MonoBehaviour
{
    public Item[] scavengeLootTable;
    public Item[] enemyItemLootTable;
    public Item[] hideoutLootTable;

    private Transform collectiblesGO;

    private AudioClip notifAudio;

    private SpaceShip ss;

    /// <summary>
    /// Set by the first LootSystem to run Awake; later instances leave it unchanged.
    /// </summary>
    public static LootSystem instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Validate()
    {
        if (collectiblesGO == null)
        {
            // Resolved on the first drop rather than in Awake, so the TempObjects-tagged object
            // only has to exist by the time something drops.
            collectiblesGO = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Collectibles");
        }
    }

    public bool DropSpecialMetal(Vector3 pos, float chance)
    {
        int specialItemID = 19;
        int xp = 60;
        // chance is a percentage. The roll runs from 0.1 to 100, so a chance of 100 always
        // succeeds and 0 never does.
        if (Random.Range(0.1f, 100f) <= chance)
        {
            // Rare variant
            if (Random.Range(1, 101) <= 30)
            {
                // Reached on 30 of 100 rolls; replaces both the dropped item and the XP award.
                specialItemID = 16;
                xp = 100;
            }
            InstantiateDrop(3, specialItemID, 1, pos, 1, 0f, 40f, -1);
            SoundSys.PlaySound(5, true);
            PChar.EarnXP(xp, 3, -1);
            return true;
        }
        else
            return false;
    }

    public void DropMiningLoot(Vector3 pos, AsteroidData asteroidData, int asteroidlevel)
    {
        asteroidData.Validate();
        if (ss == null)
            ss = GameObject.FindGameObjectWithTag("Player")?.GetComponent<SpaceShip>();
        if (ss == null)
            return;
        // One counter per tier 0-4, and lootData[i] gives the number of mining attempts for tier
        // i. A result of 1 counts for the attempt's own tier, while 2 adds one unit to tier 0
        // instead.
        int[] minedQnt = new int[5];
        float totalXP = 0f;
        int pcMin = PChar.Geology(true);
        for (int i = 0; i < minedQnt.Length; i++)
        {
            for (int j = 0; j < asteroidData.lootData[i]; j++)
            {
                int mineResult = Mining.VerifyMining(pcMin, asteroidData, i, ss);
                if (mineResult == 1)
                    minedQnt[i]++;
                // Partial mining bonus
                if (mineResult == 2)
                    minedQnt[0] += 1;
            }
        }
        // Bonus mining chance
        if (Random.Range(1, 101) <= pcMin)
            minedQnt[0] += 1;

        int itemID = 0;
        int minedQntAll = 0;
        for (int i = 0; i < minedQnt.Length; i++)
        {
            if (minedQnt[i] > 0)
            {
                // Each tier drops as one stack, scaled by miningLootBonus and truncated: 3 units
                // with a bonus of 0.5 become 4.
                minedQntAll = minedQnt[i];
                if (PChar.miningLootBonus > 0f)
                    minedQntAll = (int)(minedQntAll * (1f + PChar.miningLootBonus));
                itemID = Mining.GetMetalItemID(asteroidData.type, i);
                InstantiateDrop(3, itemID, 1, pos, minedQntAll, -1f, 40f, -1);
                // Tier 0 gives no XP. Higher tiers give quantity × (type + 1) × tier × 15, so 3
                // units of tier 2 from a type 1 asteroid give 3 × 2 × 2 × 15 = 180.
                if (i > 0)
                    totalXP += minedQntAll * ((asteroidData.type + 1) * i * 15);

                // Perk trigger for lv 5
                if (asteroidData.type == 2 && i == 4)
                {
                    PerkDB.AcquirePerk(205);
                }
            }
        }
        // Counts the tier 5 success plus every tier 1-4 that yielded anything; reaching 4 of these
        // five unlocks perk 206.
        int rareMinedQnt = 0;
        if (Mining.VerifyMining(pcMin, asteroidData, 5, ss) == 1)
        {
            itemID = Mining.GetMetalItemID(asteroidData.type, 5);
            InstantiateDrop(3, itemID, 1, pos, 1, -1f, 40f, -1);
            SoundSys.PlaySound(5, true);
            rareMinedQnt++;
            // Tier 5 is rolled once per asteroid and drops a single unit worth (type + 1) × 250
            // XP.
            totalXP += (asteroidData.type + 1) * 250f;
        }
        for (int i = 1; i < minedQnt.Length; i++)
        {
            if (minedQnt[i] > 0)
                rareMinedQnt++;
        }
        if (rareMinedQnt >= 4)
        {
            PerkDB.AcquirePerk(206);
        }

        // Special X lv 6 mining
        int pcMinIdx = Mining.VerifyRequiste(asteroidData.type, 6);
        // Tier 6 needs a nonzero lootData[6] and Geology at or above the tier's requirement. The
        // percent chance is lootData[6] plus half the skill, e.g. 10 + 40/2 = 30. Skill 13 can
        // double the unit, and a requirement within 15 of the unmodified Geology value raises that
        // skill.
        if (asteroidData.lootData[6] > 0 && pcMinIdx <= pcMin)
        {
            int specialMineChance = asteroidData.lootData[6] + (pcMin / 2);
            if (Random.Range(1, 101) <= specialMineChance)
            {
                itemID = Mining.GetMetalItemID(asteroidData.type, 6);
                minedQntAll = 1;
                if (PChar.Char.SK[13] > 0 && Random.Range(1, 101) <= PChar.SKMod(13) * 100f)
                    minedQntAll *= 2;
                InstantiateDrop(3, itemID, 1, pos, minedQntAll, -1f, 40f, -1);
                if (pcMinIdx >= (PChar.Geology(false) - 15))
                    PChar.GeologyUp();
                totalXP += minedQntAll * ((asteroidData.type + 1) * 30);
            }
        }

        // All mining XP is granted in one call at the end, with the asteroid level passed along.
        if (totalXP > 0f)
            PChar.EarnXP(totalXP, 3, asteroidlevel);
    }

    public void DropLoot(Vector3 pos, LootStruct l)
    {
        InstantiateDrop(l.itemType, l.itemID, l.rarity, pos, l.lootWeight, 0f, 40f, -1);
    }

    public void DropLoot(Vector3 pos, List<LootStruct> loots)
    {
        for (int i = 0; i < loots.Count; i++)
        {
            LootStruct loot = loots[i];
            int qnt = 0;

            int itemType = loot.itemType;
            int itemID = loot.itemID;
            // An entry with a negative ID logs and returns, so no entry after it in the list
            // drops.
            if (itemID < 0)
            {
                Debug.Log("ERROR dropping loot with itemID < 0");
                return;
            }
            int rarity = loot.rarity;
            // A negative rarity is rolled afresh with no booster.
            if (rarity < 0)
            {
                rarity = ItemDB.RandomizeRarity(0, false);
            }

            // Credit entries (type 3, ID 0, the pair DropCredits uses) drop between lootWeight and
            // twice lootWeight, then scale by creditLootMod. Weight 100 with a mod of 0.2 gives
            // 100-200, then 120-240.
            if (loot.itemType == 3 && loot.itemID == 0)
            {
                qnt = Random.Range(loot.lootWeight, (loot.lootWeight * 2) + 1);
                qnt = Mathf.RoundToInt(qnt * (1f + PChar.Char.creditLootMod));
            }
            else
            {
                // Other entries read lootWeight as hundredths. 250 drops 2 plus a 50 percent
                // chance of a third, and 40 drops one item 40 percent of the time.
                qnt = loot.lootWeight / 100;
                if (Random.Range(1, 101) <= loot.lootWeight % 100)
                    qnt += 1;
            }

            if (qnt > 0)
            {
                InstantiateDrop(itemType, itemID, rarity, pos, qnt, 0f, 40f, -1);
                // doubleDrop spawns a second identical stack rather than doubling qnt.
                if (loot.doubleDrop)
                    InstantiateDrop(itemType, itemID, rarity, pos, qnt, 0f, 40f, -1);

                // Crystal drop
                if (loot.itemType == 3)
                {
                    Item item = ItemDB.GetItem(loot.itemID);
                    if (item.type == ItemType.Crystal)
                    {
                        // Crystals also give XP of ID × 5 + the item's base rarity × 10, doubled
                        // with doubleDrop.
                        int crystalXp = (item.id * 5) + (item.rarity * 10);
                        if (loot.doubleDrop)
                            crystalXp *= 2;
                        PChar.EarnXP(crystalXp, 3, -1);
                    }
                }
            }
        }
    }

    public void DropCredits(Vector3 pos, int amount)
    {
        InstantiateDrop(3, 0, 1, pos, amount, 0f, 40f, -1);
    }

    public void DropHideoutLoot(Vector3 pos, Hideout hideout)
    {
        // Credits range from 35 to 70 per hideout level inclusive; level 4 gives 140-280.
        int credits = hideout.level * 35;
        InstantiateDrop(3, 0, 1, pos, Random.Range(credits, credits * 2 + 1), 0f, 40f, -1);

        int desiredRarity = ItemDB.RandomizeRarity(20, true);
        if (desiredRarity > 3)
            desiredRarity = 3;
        Item lootItem = ItemDB.GetRandomItemFromList(hideoutLootTable, hideout.level, desiredRarity);
        // Cheaper items come in larger stacks: (200 + level × 20) / basePrice, truncated and
        // clamped to 1-10. Level 5 with a base price of 30 gives 10.
        int qnt = (int)((200f + (hideout.level * 20)) / lootItem.basePrice);
        qnt = Mathf.Clamp(qnt, 1, 10);
        InstantiateDrop(3, lootItem.id, lootItem.rarity, pos, qnt, 0f, 40f, -1);
    }

    public void DropSpecialCharacterLoot(AICharacter aiChar, Vector3 pos)
    {
        // Null characters and negative indexes drop nothing; only index 13 has an extra drop here.
        if (aiChar == null || aiChar.Ind < 0)
            return;

        // Pet rabbit = rabbit foot
        if (aiChar.Ind == 13)
        {
            InstantiateDrop(5, 11, 1, pos, 1, 0f, 0f, 0);
        }
    }

    private Vector3 GetLootPos(Vector3 pos)
    {
        // A random offset of at most 5 units in the horizontal plane, so scavenged stacks land
        // apart.
        Vector3 lootPos = Random.rotation.eulerAngles.normalized;
        lootPos.y = 0f;
        return pos + (lootPos * 5f);
    }

    public void DropScavengeLoot(Vector3 pos, int level, DebrisField debrisField)
    {
        int qnt;
        int lootScavLevel = level;
        bool specialFind = false;
        bool debrisSpecial = debrisField.special;
        if (ss == null)
            ss = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
        float chemMod = PChar.Char.SK[1];
        int scaveng = PChar.Char.SK[3];
        float bonus = 1f + PChar.scavengeBonus; // Temporary scavenge bonus

        if (!debrisSpecial)
        {
            // Integer Random.Range excludes its upper bound, and the level divisions are integer.
            // Level 20 with no bonus gives Range(4, 6), so 4 or 5 units.
            qnt = Random.Range((int)((2 + lootScavLevel / 10) * bonus), (int)((4 + lootScavLevel / 7) * bonus));
            InstantiateDrop(3, 18, 1, GetLootPos(pos), qnt, 0f, 40f, -1); // Biofuel
        }
        // Scrap metal replaces everything in the else branch for normal debris at difficulty rank
        // 3 or more. Special debris or a lower rank instead gets one of two fuels plus the
        // re-comped item roll.
        if (!debrisSpecial && PChar.Char.GetDifficultyRank(PChar.TechLevel(), level) >= 3)
        {
            qnt = Random.Range((int)((2 + lootScavLevel / 9) * bonus), (int)((4 + lootScavLevel / 5) * bonus));
            InstantiateDrop(3, 26, 1, GetLootPos(pos), qnt, 0f, 40f, -1); // Scrap Metal
        }
        else
        {
            // The first item is picked at 6 percent (12 for special debris) plus 2 per point of
            // skill 3; otherwise the second one drops.
            if (Random.Range(1, 101) <= ((debrisSpecial ? 12 : 6) + (scaveng * 2)))
            {
                qnt = Mathf.RoundToInt(Random.Range(1f, 1f + (lootScavLevel / 25f)) * bonus);
                if (debrisSpecial)
                    qnt += 1;
                InstantiateDrop(3, 49, 1, GetLootPos(pos), qnt, 0f, 40f, -1); // Radioactive Decay
            }
            else
            {
                // A random 0.3-1.0 factor plus 0.2 per point of skill 1 scales the amount, which
                // is never below 1. Level 20, bonus 1 and a factor of 0.6 give round(3 × 0.6) = 2.
                float product = Random.Range(.3f, 1f) + (chemMod * .2f);
                qnt = Mathf.RoundToInt((2f + (lootScavLevel / 20f)) * bonus * product);
                if (debrisSpecial)
                    qnt += 2;
                if (qnt < 1)
                    qnt = 1;
                InstantiateDrop(3, 42, 1, GetLootPos(pos), qnt, 0f, 40f, -1); // Nitro fuel
            }

            // Re-comped items
            if (Random.Range(1, 101) <= ((debrisSpecial ? 40 : 25) + (scaveng * 15)))
            {
                // Set only when this roll succeeds and skill 40 is exactly 1. It raises the rarity
                // of either kind of re-comped item by one and doubles the one-time find chance
                // below.
                if (PChar.Char.SK[40] == 1)
                    specialFind = true;
                // Special items
                if (Random.Range(1, 11) <= 5)
                {
                    int desiredRarity = ItemDB.RandomizeRarity(0, true);
                    if (desiredRarity > 3)
                        desiredRarity = 3;
                    if (specialFind)
                        desiredRarity += 1;
                    Item lootItem = ItemDB.GetRandomItemFromList(scavengeLootTable, level, desiredRarity);
                    // Stack size is (100 + level × 20 × bonus) / basePrice, rounded and clamped to
                    // 1-10.
                    qnt = Mathf.RoundToInt((100f + (level * 20 * bonus)) / lootItem.basePrice);
                    qnt = Mathf.Clamp(qnt, 1, 10);

                    InstantiateDrop(3, lootItem.id, lootItem.rarity, GetLootPos(pos), qnt, 0f, 40f, -1);
                }
                else
                {
                    int powerBonus = lootScavLevel - 5;
                    int rarityBooster = 0;
                    // A special find disables no-rarity equipment through enableNoRarity. The
                    // rarity then rises by one if it is below 5 and the item allows rarity.
                    LootStruct loot = GenerateLootItem(powerBonus, rarityBooster, specialFind == false, 0, DropLevel.Normal, 0);
                    if (specialFind && loot.rarity < 5 && loot.rarityEnabled)
                        loot.rarity += 1;
                    InstantiateDrop(loot.itemType, loot.itemID, loot.rarity, GetLootPos(pos), 1, 0f, 40f, -1);
                }
            }
        }

        // Spare Parts
        if (Random.Range(1, 101) <= 4)
        {
            // A 4 percent roll creates a crew member at this level and drops it as type 5.
            CrewMember part = CrewDB.CreateCrewMember(level, 2, 5, -1, true);
            InstantiateDrop(5, part.id, part.rarity, GetLootPos(pos), 1, 0f, 40f, -1); // Crew 5 = spare parts
        }

        // Blueprint chance
        if (ss == null)
            ss = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
        int bpChance = 0;
        // The chance is the ship's BlueprintChance stat plus 20 for special debris; the chosen
        // blueprint travels as CI_Data attached to the drop.
        bpChance += (debrisField.special ? 20 : 0) + (int)ss.stats.GetVarStatValue(VariableStatType.BlueprintChance);
        if (Random.Range(1, 101) <= bpChance)
        {
            int itemLv = debrisField.level + 2;
            DropLevel maxDropLevel = DropLevel.Normal;
            if (debrisField.special)
            {
                // Special debris raises the item level (level 10 becomes round((12 + 2) × 1.2) =
                // 17) and allows Elite blueprints.
                itemLv = Mathf.RoundToInt((itemLv + 2) * 1.2f);
                maxDropLevel = DropLevel.Elite;
            }
            Blueprint bp = Blueprint.GetRandomBlueprint(-1, itemLv, maxDropLevel, -1, 30, GameData.data.blueprintRand);
            CI_Data_Blueprint cIBp = new CI_Data_Blueprint(bp.itemType, bp.itemID);
            InstantiateDrop(3, 54, 1, GetLootPos(pos), 1, 0f, 40f, -1, cIBp);
        }

        // Once found it is recorded as a deed, so this drop happens at most once per game data.
        // The roll is 1 in 500, or 2 in 500 with a special find.
        if (GameData.data.GetDeedCount("FoundMi-Iaoshu") == 0)
        {
            int miIaoChance = 1;
            if (specialFind)
                miIaoChance = 2;
            if (Random.Range(1, 501) <= miIaoChance)
            {
                InstantiateDrop(4, 64, 1, GetLootPos(pos), 1, 0f, 40f, -1);
                GameData.data.AddDeed("FoundMi-Iaoshu");
            }
        }
    }

    public LootStruct GenerateEnemyItemLoot(int level, int desiredRarity, int faction)
    {
        LootStruct loot = new LootStruct();
        Item lootItem = ItemDB.GetRandomItemFromList(enemyItemLootTable, level, desiredRarity);
        // Quantity is (40 + level × 16) / basePrice, truncated and clamped to 1-10. It is stored
        // as 100 × qnt, so DropLoot reproduces it exactly with no extra roll.
        int qnt = (int)((40f + (level * 16)) / lootItem.basePrice);
        qnt = Mathf.Clamp(qnt, 1, 10);
        loot.itemType = 3;
        loot.itemID = lootItem.id;
        loot.lootWeight = 100 * qnt;
        loot.rarity = lootItem.rarity;
        loot.rarityEnabled = false;
        return loot;
    }

    public static List<LootStruct> GenerateStationLoot(Station station)
    {
        int lv = station.level;
        List<LootStruct> loots = new List<LootStruct>();
        // The first entry keeps LootStruct's defaults (type 3, ID 0), making it the credit entry.
        // Level 10 with militaryLevel 1 gives 4000, which DropLoot turns into 4000-8000 credits.
        LootStruct loot = new LootStruct();

        int powerBonus = lv - 3;
        // Credits
        loot.lootWeight = 500 + (lv * 150) + (station.militaryLevel * 2000);
        loots.Add(loot);

        // 2 Common Items
        loot = GenerateLootItem(powerBonus, 20, true, 0, DropLevel.Normal, 0);
        loots.Add(loot);
        loot = GenerateLootItem(powerBonus, 20, true, 0, DropLevel.Normal, 0);
        loots.Add(loot);

        // 2 Elite Rare+
        loot = GenerateLootItem(powerBonus, 60, false, station.factionIndex, DropLevel.Elite, 1);
        // Elite items are floored at rarity 2 and the boss item at 3; only the Boss drop level
        // lets GenerateLootItem keep a rarity above 4.
        if (loot.rarity < 2)
            loot.rarity = 2;
        loots.Add(loot);
        loot = GenerateLootItem(powerBonus, 60, false, station.factionIndex, DropLevel.Elite, 1);
        if (loot.rarity < 2)
            loot.rarity = 2;
        loots.Add(loot);

        // 1 Boss Super+
        loot = GenerateLootItem(powerBonus, 120, false, station.factionIndex, DropLevel.Boss, 2);
        if (loot.rarity < 3)
            loot.rarity = 3;
        loots.Add(loot);

        return loots;
    }

    public static void CreateJunkTreasure(float junkTreasureMod, int junkQnt)
    {
        float mod = junkTreasureMod;
        // The seed comes from saved game data and is advanced only when a treasure is found, so
        // the candidate is generated from the same sequence until one drops.
        var rand = new System.Random(GameData.data.junkTreasureSeed);

        // Possible treasure
        int treasureChance = PChar.Char.level + 1;
        // The percent chance grows faster than linearly with the junk count: a mod of 1 and 40
        // junk give 40 × 1.6 = 64. Above 100 the chance is capped, and the excess adds to the
        // rarity booster qLimit, which starts at 50.
        int junkDiv = (int)(mod * junkQnt * (1f + (junkQnt * 0.015f)));
        int qLimit = 50;

        // Over pool of 100
        if (junkDiv > 100)
        {
            qLimit += junkDiv - 100;
            junkDiv = 100;
        }
        // The character level plus one is passed as the item power.
        LootStruct treasure = GenerateLootItem(treasureChance, qLimit, false, -1, DropLevel.Normal, 0, rand);
        Debug.Log("Creating? mod: " + junkTreasureMod + ", junk qnt: " + junkQnt + "\nchance: " + junkDiv + ". Item - Type: " + treasure.itemType + ", ID: " + treasure.itemID);
        SpaceShip ss = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
        if (ss == null || ss.cs == null)
            return;

        bool foundSomething = false;
        // The roll is 0-100 inclusive, so a chance of 100 always succeeds.
        if (Random.Range(0, 101) <= junkDiv)
        {
            foundSomething = true;
            ss.cs.StoreItem(treasure.itemType, treasure.itemID, treasure.rarity, 1, 0f, -1);

            GenericCargoItem gci = new GenericCargoItem(treasure.itemType, treasure.itemID, treasure.rarity, null, null, ss);

            SideInfo.AddMsg(Lang.Get(5, 325, "<b>" + gci.name + "</b>"));

            GameData.data.junkTreasureSeed = rand.Next();
        }
        // Add other types of junk
        junkDiv = junkQnt * 4;
        // Item 42 uses junk × 4, raised by SKMod(1) percent, as hundredths. 40 junk give 160, so 1
        // unit plus a 60 percent chance of another.
        junkDiv = Mathf.RoundToInt(junkDiv * (1f + PChar.SKMod(1) * .01f));
        int qntJunk = junkDiv / 100;
        if (Random.Range(1, 101) <= junkDiv % 100)
            qntJunk += 1;
        if (qntJunk > 0)
        {
            foundSomething = true;
            ss.cs.StoreItem(3, 42, 1, qntJunk);
            SideInfo.AddMsg(Lang.Get(5, 325, "<b>" + (qntJunk > 1 ? "(" + qntJunk + ") " : "") + ItemDB.GetItemNameModified(42, 1) + "</b>"));
        }
        // Item 49 uses the junk count itself as hundredths and is stored at rarity 3.
        junkDiv = junkQnt;
        qntJunk = junkDiv / 100;
        if (Random.Range(1, 101) <= junkDiv % 100)
            qntJunk += 1;
        if (qntJunk > 0)
        {
            foundSomething = true;
            ss.cs.StoreItem(3, 49, 3, qntJunk);
            SideInfo.AddMsg(Lang.Get(5, 325, "<b>" + (qntJunk > 1 ? "(" + qntJunk + ") " : "") + ItemDB.GetItemNameModified(49, 1) + "</b>"));
        }

        if (foundSomething)
            SoundSys.PlaySound(20, true);
    }

    public static LootStruct GenerateLootItem(int power, int initialRarityBooster, bool enableNoRarity, int itemFaction, DropLevel maxDropLevel, int factionExtraChance)
    {
        return GenerateLootItem(power, initialRarityBooster, enableNoRarity, itemFaction, maxDropLevel, factionExtraChance, GameData.itemRandom);
    }

    public static LootStruct GenerateLootItem(int power, int initialRarityBooster, bool enableNoRarity, int itemFaction, DropLevel maxDropLevel, int factionExtraChance, System.Random rand)
    {
        // Callers without a seeded generator fall back to the shared GameData.itemRandom.
        if (rand == null)
            rand = GameData.itemRandom;
        LootStruct loot = new LootStruct();
        int powerBonus = power;
        if (powerBonus < 1)
            powerBonus = 1;

        // pwBonus is power minus 5, minus a further 15 for faction drops with extra chance, and
        // never below 0. On 5 of 20 rolls it is replaced by a uniform value from 0 up to itself,
        // then passed with power + 1 to the item pickers.
        int pwBonus = powerBonus - 5;
        if (itemFaction > 0 && factionExtraChance > 0)
            pwBonus -= 15;
        if (pwBonus < 0)
            pwBonus = 0;

        if (rand.Next(1, 21) <= 5)
            pwBonus = rand.Next(0, pwBonus + 1);
        if (pwBonus < 0)
            pwBonus = 0;
        if (powerBonus < 1)
            powerBonus = 1;

        int itemType = 1;
        int itemID;

        int rarityBooster = initialRarityBooster;
        bool itemHasRarity = true;

        // Weapons on 4 of 10 rolls, equipment otherwise.
        if (rand.Next(1, 11) <= 4)
        {
            TWeapon weap = GameData.data.GetRandomWeapon(100f, pwBonus, powerBonus + 1, WeaponType.None, maxDropLevel, itemFaction, factionExtraChance, rand);
            // Items below the requested power add 4 per level to the rarity booster: power 12 and
            // item level 9 add 12.
            rarityBooster += (powerBonus - weap.itemLevel) * 4;
            itemID = weap.index;
        }
        else
        {
            itemType = 2;
            Equipment eq = EquipmentDB.GetRandomEquipment(0f, 100f, pwBonus, powerBonus + 1, -1, ShipClassLevel.Kraken, itemFaction, enableNoRarity, maxDropLevel, factionExtraChance, rand);
            // Equipment without a positive rarityMod is marked rarity-less and always gets rarity
            // 1.
            if (eq.rarityMod > 0f)
                itemHasRarity = true;
            else
                itemHasRarity = false;
            rarityBooster += (powerBonus - eq.itemLevel) * 4;
            itemID = eq.id;
        }
        loot.itemType = itemType;
        loot.itemID = itemID;
        loot.rarityEnabled = itemHasRarity;
        loot.lootWeight = 100;

        if (itemHasRarity)
        {
            loot.rarity = ItemDB.RandomizeRarity(rarityBooster, false, rand);
        }
        else
        {
            loot.rarity = 1;
        }

        // Rarities above 4 survive only when maxDropLevel is Boss or higher.
        if (loot.rarity > 4 && maxDropLevel < DropLevel.Boss)
            loot.rarity = 4;

        return loot;
    }

    public void InstantiateDrop(int itemType, int itemID, int rarity, Vector3 pos, int qnt = 1, float pricePaid = 0f, float force = 40f, int shipLoadoutID = -1)
    {
        InstantiateDrop(itemType, itemID, rarity, pos, qnt, pricePaid, force, shipLoadoutID, null);
    }
    public void InstantiateDrop(int itemType, int itemID, int rarity, Vector3 pos, int qnt, float pricePaid, float force, int shipLoadoutID, CI_Data extraData)
    {
        Validate();
        // Zero or negative quantities spawn nothing.
        if (qnt <= 0)
            return;
        // Spare parts crew
        if (itemType == 5 && itemID == -1)
        {
            // For type 5, an ID of -1 creates a new crew member at the current sector's level and
            // uses its ID.
            itemID = CrewDB.CreateCrewMember(GameData.data.GetCurrentSector().level, rarity, 5).id;
        }
        // Type 3 uses the item's own object, type 5 uses item 14's, and every other type uses item
        // 5's.
        GameObject dropGo = ItemDB.GetItem(5).gameObj;
        if (itemType == 3)
            dropGo = ItemDB.GetItem(itemID).gameObj;
        if (itemType == 5)
            dropGo = ItemDB.GetItem(14).gameObj;   //Crew

        // The prefab is activated before cloning so the clone starts active.
        dropGo.SetActive(true);
        GameObject drop = Instantiate(dropGo, pos, transform.rotation);
        drop.transform.SetParent(collectiblesGO);
        Collectible colDrop = drop.GetComponent<Collectible>();
        colDrop.itemType = itemType;
        colDrop.itemID = itemID;
        colDrop.rarity = rarity;
        colDrop.qnt = qnt;
        colDrop.pricePaid = pricePaid;
        colDrop.shipLoadoutID = shipLoadoutID;
        colDrop.extraData = extraData;
        // Add to game state
        if (itemType == 4)
        {
            // Type 4 drops never expire on a timer. They are mirrored in the game state as a
            // DriftingObject at the integer x and z of the position, with a control component
            // linking the two.
            colDrop.timeToDestroy = -1f;
            DriftingObject driftObj = new DriftingObject((int)pos.x, (int)pos.z, itemType, itemID, rarity, 1, extraData);
            driftObj.shipLoadoutID = shipLoadoutID;
            GameManager.instance.AddDriftingObject(driftObj);
            drop.AddComponent<DriftingObjectControl>();
            drop.GetComponent<DriftingObjectControl>().driftObj = driftObj;
            colDrop.SetDriftingObjectControl(drop.GetComponent<DriftingObjectControl>());
        }

        float axis1 = 0f, axis2 = 0f;
        // Each axis is -1, 0 or 1, scaled by 0.5-2.2, and rerolled until at least one axis is
        // nonzero, so every drop gets a horizontal direction. With force 0 the velocity is still
        // zero.
        while (axis1 == 0f && axis2 == 0f)
        {
            axis1 = Random.Range(-1, 2);
            if (axis1 != 0f)
                axis1 *= Random.Range(.5f, 2.2f);

            axis2 = Random.Range(-1, 2);
            if (axis2 != 0f)
                axis2 *= Random.Range(.5f, 2.2f);
        }

        drop.GetComponent<Rigidbody>().velocity = new Vector3(axis1, 0f, axis2) * force;     //ordinary drop
    }
}
