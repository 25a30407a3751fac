/*
 * Decides mining outcomes and lists mining information for three asteroid types and seven ore
 * kinds. Static tables map each asteroid-type and ore pair to a skill requirement, a flat chance,
 * a chance per skill point, and an item ID. An unmatched pair falls back to 0, or to item 1.
 * VerifyMining combines the tables with a random roll, and VerifyRefineryMining runs it on a
 * temporary asteroid. The remaining methods build rich-text messages and lists from the same
 * requirement table.
 */
using UnityEngine;

public class Mining
{
    /// <summary>
    /// Used as a skill margin: geology only rises on success when skill is at most this far above
    /// the requirement. The chances list also greys out entries more than this far below geology.
    /// </summary>
    public const int levelThreshold = 15;

    #region Metal
    /// <summary>
    /// The four weights always sum to 100, and the roll runs from 1 to 100. Example: sectorLevel 20
    /// and mineral level 0.4 give chComm 20, chCopp 50, chAlum 14, chRare 8 and chStar 28. So a
    /// roll up to 50 returns 1, up to 78 returns 2, up to 92 returns 3, and the rest return 4.
    /// </summary>
    public static int DefineMetalLootType(int sectorLevel, float sectorMineralLevel)
    {
        int chComm = (sectorLevel / 2) + (int)(25 * sectorMineralLevel);
        int chCopp = 70 - chComm;
        int chAlum = (int)(chComm / 1.4f);
        int chRare = (int)(chComm / 2.5f);
        int chStar = 100 - chCopp - chAlum - chRare;
        int roll = UnityEngine.Random.Range(1, 101);

        if (roll <= chCopp)
            return 1;
        else if (roll <= (chCopp + chStar))
            return 2;
        else if (roll <= (chCopp + chStar + chAlum))
            return 3;
        else if (roll <= (chCopp + chStar + chAlum + chRare))
            return 4;

        return 0;
    }

    /// <summary>
    /// A size multiplier of 9 makes the crystal factor in VerifyMining 9 / 3 = 3. A null ship means
    /// no player bonus and no geology gain.
    /// </summary>
    public static int VerifyRefineryMining(int refineSkill, int asteroidType, int metalIndex)
    {
        AsteroidData aData = new AsteroidData(1,1,0);
        aData.type = asteroidType;
        aData.sizeMultiplier = 9;

        return Mining.VerifyMining(refineSkill, aData, metalIndex, null);
    }

    /// <summary>
    /// Returns 0 when skill is 11 or more below the requirement, and 2 when it is 1 to 10 below or
    /// oreType is 0. Otherwise the result rolls against the chance: 1 on success, 2 on failure.
    /// </summary>
    public static int VerifyMining(int skill, AsteroidData asteroidData, int oreType, SpaceShip ss)
    {
        int req = skill - Mining.VerifyRequiste(asteroidData.type, oreType);

        if (req <= -11)
            return 0;
        else if (req <= -1 || oreType == 0)
            return 2;

        // Example for typeRegular with matSilver and skill 10: the requirement is 3, so req is 7,
        // and the chance is 10 + 10 × 2 = 30. A roll of 1 to 30 succeeds.
        float chance = Mining.GetFlatMiningChance(asteroidData.type, oreType) + (skill * Mining.GetChancePerSkillPoint(skill, asteroidData.type, oreType));

        if (oreType == TMetal.matCrystal)
        {
            if (ss != null && ss.CompareTag("Player"))
                chance += (PChar.SKMod(Mining.levelThreshold) + ss.stats.specialMetalBonus) * 100;

            // Crystal scales by the asteroid's size multiplier divided by 3, applied after the
            // player bonus so it scales that bonus too.
            chance *= (asteroidData.sizeMultiplier / 3);
        }

        if (UnityEngine.Random.Range(1, 101) <= chance)
        {
            if (req <= Mining.levelThreshold && ss != null && ss.CompareTag("Player"))
                PChar.GeologyUp();

            return 1;
        }

        return 2;
    }
    
    /// <summary>
    /// Loops over asteroid values 0 to 2 and ore values 0 to 6. It posts a side message naming the
    /// item for every pair whose requirement equals skill exactly, so one skill value can announce
    /// several items.
    /// </summary>
    public static void VerifyItemWithRequisite(int skill)
    {
        int n = 0;

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                if (Mining.VerifyRequiste(i, j) == skill)
                {
                    n = Mining.GetMetalItemID(i, j);
                    SideInfo.AddMsg(Lang.Get(6, 66, ItemDB.GetItemNameModified(n, 1)));
                }
            }
        }
    }

    public static int VerifyRequiste(int asteroidType, int oreType)
    {
        int v = 0;

        if (asteroidType == TAsteroid.typeRegular)
        {
            switch (oreType)
            {
            case TMetal.matComum:
                v = 0;
                break;
            case TMetal.matCopper:
                v = 0;
                break;
            case TMetal.matSilver:
                v = 3;
                break;
            case TMetal.matGold:
                v = 14;
                break;
            case TMetal.matPlatinum:
                v = 29;
                break;
            case TMetal.matCrystal:
                v = 7;
                break;
            case TMetal.matWater:
                v = 0;
                break;
            }
        }
        if (asteroidType == TAsteroid.typeMineral)
        {
            switch (oreType)
            {
            case TMetal.matComum:
                v = 0;
                break;
            case TMetal.matCopper:
                v = 10;
                break;
            case TMetal.matSilver:
                v = 17;
                break;
            case TMetal.matGold:
                v = 24;
                break;
            case TMetal.matPlatinum:
                v = 38;
                break;
            case TMetal.matCrystal:
                v = 22;
                break;
            case TMetal.matWater:
                v = 5;
                break;
            }
        }
        if (asteroidType == TAsteroid.typeMetallic)
        {
            switch (oreType)
            {
            case TMetal.matComum:
                v = 0;
                break;
            case TMetal.matCopper:
                v = 20;
                break;
            case TMetal.matSilver:
                v = 27;
                break;
            case TMetal.matGold:
                v = 34;
                break;
            case TMetal.matPlatinum:
                v = 48;
                break;
            case TMetal.matCrystal:
                v = 42;
                break;
            case TMetal.matWater:
                v = 8;
                break;
            }
        }

        return v;
    }

    /// <summary>
    /// Returns percentage points of success per skill point for the pair. Ore kinds without a case
    /// (matComum, matWater) and unknown asteroid types give 0.
    /// </summary>
    static float GetChancePerSkillPoint(int skill, int asteroidType, int oreType)
    {
        float percentPerLevel = 0f;

        if (asteroidType == TAsteroid.typeRegular)
        {
            switch (oreType)
            {
            case TMetal.matComum:
                break;
            case TMetal.matCopper:
                percentPerLevel = 3f;
                break;
            case TMetal.matSilver:
                percentPerLevel = 2f;
                break;
            case TMetal.matGold:
                percentPerLevel = 1.5f;
                break;
            case TMetal.matPlatinum:
                percentPerLevel = 0.8f;
                break;
            case TMetal.matCrystal:
                percentPerLevel = 0.4f;
                break;
            case TMetal.matWater:
                break;
            }
        }
        if (asteroidType == TAsteroid.typeMineral)
        {
            switch (oreType)
            {
            case TMetal.matComum:
                break;
            case TMetal.matCopper:
                percentPerLevel = 2f;
                break;
            case TMetal.matSilver:
                percentPerLevel = 1.5f;
                break;
            case TMetal.matGold:
                percentPerLevel = 0.6f;
                break;
            case TMetal.matPlatinum:
                percentPerLevel = 0.35f;
                break;
            case TMetal.matCrystal:
                percentPerLevel = 0.25f;
                break;
            case TMetal.matWater:
                break;
            }
        }
        if (asteroidType == TAsteroid.typeMetallic)
        {
            switch (oreType)
            {
            case TMetal.matComum:
                break;
            case TMetal.matCopper:
                percentPerLevel = 1.5f;
                break;
            case TMetal.matSilver:
                percentPerLevel = 1f;
                break;
            case TMetal.matGold:
                percentPerLevel = 0.4f;
                break;
            case TMetal.matPlatinum:
                percentPerLevel = 0.2f;
                break;
            case TMetal.matCrystal:
                percentPerLevel = 0.14f;
                break;
            case TMetal.matWater:
                break;
            }
        }

        return percentPerLevel;
    }

    /// <summary>
    /// Only three pairs have a flat base chance. All others start from 0 and rely on skill alone.
    /// </summary>
    static float GetFlatMiningChance(int asteroidType, int oreType)
    {
        if (asteroidType == TAsteroid.typeRegular)
        {
            if (oreType == TMetal.matCopper)
                return 20;
            if (oreType == TMetal.matSilver)
                return 10;
        }

        if (asteroidType == TAsteroid.typeMineral && oreType == TMetal.matCopper)
            return 5;

        return 0;
    }

    /// <summary>
    /// Unmatched asteroid types or ore values return item 1.
    /// </summary>
    public static int GetMetalItemID(int asteroidType, int index)
    {
        int itemID = 1;

        if (asteroidType == TAsteroid.typeRegular)
        {
            switch (index)
            {
            case TMetal.matComum:
                itemID = 27;
                break;
            case TMetal.matCopper:
                itemID = 1;
                break;
            case TMetal.matSilver:
                itemID = 28;
                break;
            case TMetal.matGold:
                itemID = 29;
                break;
            case TMetal.matPlatinum:
                itemID = 36;
                break;
            case TMetal.matCrystal:
                itemID = 19;
                break;
            case TMetal.matWater:
                itemID = 2;
                break;
            }
        }
        if (asteroidType == TAsteroid.typeMineral)
        {
            switch (index)
            {
            case TMetal.matComum:
                itemID = 40;
                break;
            case TMetal.matCopper:
                itemID = 30;
                break;
            case TMetal.matSilver:
                itemID = 31;
                break;
            case TMetal.matGold:
                itemID = 32;
                break;
            case TMetal.matPlatinum:
                itemID = 37;
                break;
            case TMetal.matCrystal:
                itemID = 16;
                break;
            case TMetal.matWater:
                itemID = 3;
                break;
            }
        }
        if (asteroidType == TAsteroid.typeMetallic)
        {
            switch (index)
            {
            case TMetal.matComum:
                itemID = 41;
                break;
            case TMetal.matCopper:
                itemID = 33;
                break;
            case TMetal.matSilver:
                itemID = 34;
                break;
            case TMetal.matGold:
                itemID = 35;
                break;
            case TMetal.matPlatinum:
                itemID = 38;
                break;
            case TMetal.matCrystal:
                itemID = 39;
                break;
            case TMetal.matWater:
                itemID = 4;
                break;
            }
        }

        return itemID;
    }

    /// <summary>
    /// For each asteroid value 0 to 2, lists the water entry first and then ore values 1 to 5, each
    /// with its requirement padded to two digits (7 becomes "07"). Met requirements show silver
    /// when the requirement is within levelThreshold of current geology and medium gray when it is
    /// further below. Unmet ones use infoNeg. For an unmet ore the name is hidden as "???", while
    /// the water name stays visible.
    /// </summary>
    public static string GetMiningChances(int skill)
    {
        string s = "";
        s += "<size=16><b>" + Lang.Get(5, 251) + "</b></size>";
        int itemID = 0;
        int req = 0;
        for (int i = 0; i < 3; i++)
        {
            req = VerifyRequiste(i, TMetal.matWater);
            if (req <= skill)
            {
                if (req >= PChar.Geology(false) - levelThreshold)
                    s += ColorSys.silver + "\n\n<b>";
                else
                    s += ColorSys.mediumGray + "\n\n<b>";
                
                // The water item is taken as 2 + i rather than through GetMetalItemID.
                s += req.ToString("00") + "</b></color> - " + ItemDB.GetItemNameModified(2 + i, 0);
            }
            else
            {
                s += ColorSys.infoNeg + "\n\n<b>" + req.ToString("00") + "</b></color> - " + ItemDB.GetItemNameModified(2 + i, 0);
            }

            for (int j = 1; j < 6; j++)
            {
                req = VerifyRequiste(i, j);
                if (req <= skill)
                {
                    itemID = Mining.GetMetalItemID(i, j);
                    if (req >= PChar.Geology(false) - levelThreshold)
                        s += ColorSys.silver + "\n<b>";
                    else
                        s += ColorSys.mediumGray + "\n<b>";

                    s += req.ToString("00") + "</b></color> - " + ItemDB.GetItemNameModified(itemID, 0);
                }
                else
                {
                    s += ColorSys.infoNeg + "\n<b>" + req.ToString("00") + "</b></color> - ???";
                }
            }
        }
        return s;
    }
    #endregion

    /// <summary>
    /// Bands are 25 and below, 26-40, 41-60, 61-75, and 76 and above, each wrapped in its own color
    /// and label.
    /// </summary>
    public static string GetCrystalPresenceRank(int value)
    {
        if (value <= 25)
            return ColorSys.mediumGray + Lang.Get(5, 82) + "</color>";
        if (value >= 26 && value <= 40)
            return ColorSys.gray + Lang.Get(5, 83) + "</color>";
        if (value >= 41 && value <= 60)
            return ColorSys.silver + Lang.Get(5, 84) + "</color>";
        if (value >= 61 && value <= 75)
            return ColorSys.infoPos2 + Lang.Get(5, 85) + "</color>";
        if (value >= 76)
            return ColorSys.infoPos + Lang.Get(5, 86) + "</color>";
        return "ERROR";
    }
}
