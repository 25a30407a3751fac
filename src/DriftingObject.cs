/*
 * Describes a loose item floating in a sector, with its map position, item identity, quantity and
 * detection flags. One constructor takes every value directly. The other rolls a random drop from
 * the sector's level and population, then places it at temporary-object or dead-zone coordinates.
 */
using UnityEngine;

[System.Serializable]
public class DriftingObject
{
    public int x, y;
    public int itemType, itemID, rarity, qnt;
    public int shipLoadoutID;
    public CI_Data extraData;
    public bool detected = false;
    public bool hidden = false;

    public DriftingObject(int x, int y, int itemType, int itemID, int rarity, int qnt = 1, CI_Data extraData = null)
    {
        this.x = x;
        this.y = y;
        this.itemType = itemType;
        this.itemID = itemID;
        this.rarity = rarity;
        this.qnt = qnt;
        this.shipLoadoutID = -1;
        this.extraData = extraData;
    }

    public DriftingObject(TSector sector)
    {
        bool deadZone = false;
        int extraLoot = 0;
        // Sectors with population below 2 widen the roll to 1..104, which raises the ship share
        // (rolls above 95) from 5 to 9 of 104.
        if (sector.population < 2)
        {
            extraLoot = 4;
        }

        this.shipLoadoutID = -1;
        var rand = UnityEngine.Random.Range(1, 101 + extraLoot);
        // Rolls 1–50 give a common item whose quantity scales with level; level 9 gives Range(5,
        // 9), so 5 to 8.
        if (rand <= 50)
        {//COMMON ITEM
            this.itemType = 3;
            this.itemID = 26;
            this.rarity = 0;
            this.qnt = UnityEngine.Random.Range(2 + (sector.level / 3), 5 + (sector.level / 2));
        }
        if(rand > 50 && rand <= 55)
        {//CARGO HELP
            this.itemType = 5;
            UnityEngine.Random.Range(1, sector.level + 1);
            this.itemID = -2;
            this.qnt = 1;
        }
        if (rand > 55 && rand <= 82)
        {//BONUS ITEM
            var item = ItemDB.GetRandomDriftingItem(sector.level);
            this.itemType = 3;
            this.itemID = item.id;
            this.rarity = item.rarity;
            // Quantity is worth about level × 20, with a minimum of 1; level 10 and base price 50
            // give 4.
            this.qnt = (int)(sector.level * 20 / item.basePrice);
            if (qnt < 1)
                qnt = 1;
        }
        if (rand > 82 && rand <= 95)
        {//RANDOM LOOT
            var loot = LootSystem.GenerateLootItem(sector.level, 0, true, 0, DropLevel.Normal, 0);
            this.itemType = loot.itemType;
            this.itemID = loot.itemID;
            this.rarity = loot.rarity;
            this.qnt = 1;
        }
        if (rand > 95)
        {//AIMING DRONE
            // Rank is level / 10 rounded, plus 1; level 40 gives 5. Once rank reaches 5, it drops
            // back to 4 eight times in ten.
            var rank = Mathf.RoundToInt(sector.level / 10f) + 1;
            if (rank >= 5 && UnityEngine.Random.Range(1, 11) <= 8)
            {
                rank = 4;
            }

            int maxLevel = sector.level + 2;

            var model = ShipDB.GetRandomModel(1, rank, -1, maxLevel, true, false, true);
            this.itemType = 4;
            this.itemID = model.id;
            this.rarity = model.rarity;
            this.qnt = 1;

            // Eight in ten of these ship drops are placed in the dead zone rather than at normal
            // temporary-object coordinates.
            if (UnityEngine.Random.Range(1, 11) <= 8)
            {
                deadZone = true;
            }
        }

        Coordenates specialCrds;
        if (deadZone)
        {
            specialCrds = sector.GetCoordsInTheDeadZone();
        }
        else
        {
            specialCrds = sector.GetCoordsForTempObjects();
        }

        this.x = specialCrds.x;
        this.y = specialCrds.y;
    }
}
