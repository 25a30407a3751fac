using System.Linq;
using UnityEngine;
using Xunit;

// The workshop: a Workshop station's market of top-tier upgrades and blueprints, and the equipment installed on the ship.
public class WorkshopTests : GameTest
{
    [Fact]
    public void WorkshopSellsDistinctTopTierUpgradesAndBlueprints()
    {
        MarketTests.NewGame();
        // Seed 1 makes the draws the same on every run.
        GameData.data.baseRand = new System.Random(1);   // its draws repeat: the workshop has to draw again
        var workshop = new Workshop(5, new Coordenates(2, 2), 0);
        workshop.GenerateMarket();
        // Types 1 and 2 each need 2 to 4 entries, all of rarity 4 and none sharing an item ID.
        foreach (int type in new[] { 1, 2 })
        {
            var upgrades = workshop.market.Where(m => m.itemType == type).ToList();
            Assert.InRange(upgrades.Count, 2, 4);
            Assert.All(upgrades, m => Assert.Equal(4, m.rarity));
            Assert.Equal(upgrades.Count, upgrades.Select(m => m.itemID).Distinct().Count());
        }
        var blueprints = workshop.market.Where(m => m.itemType == 3 && m.itemID == 54).Select(m => (CI_Data_Blueprint)m.extraData).ToList();
        Assert.InRange(blueprints.Count, 3, 7);
        // Type times 1000 plus ID keys each blueprint, e.g. type 2, ID 3 gives 2003; this stays
        // distinct only while IDs stay below 1000.
        Assert.Equal(blueprints.Count, blueprints.Select(b => b.itemType * 1000 + b.itemID).Distinct().Count());
        Assert.InRange(MarketSystem.GetMarketItem(3, 42, workshop.market, null).stock, 3, 8);
    }

    [Fact]
    public void InstalledEquipmentStacksTakesShipSpaceAndUniqueOnesConflict()
    {
        MarketTests.NewGame();
        var data = GameData.data;
        var model = ShipDB.GetModel(1);
        data.spaceShipData.equipmentSpace = model.equipSpace;                       // as the ship model gives it
        data.InstallEquipment(EquipmentDB.GetEquipment(3), 1, KeyCode.Alpha1);   // the primary generator
        // The generator takes 1 unit of space.
        float free = data.CheckEquipmentSpace(null, model, false);
        Assert.Equal(model.equipSpace - 1f, free);
        var cargoBay = EquipmentDB.GetEquipment(8);
        data.InstallEquipment(cargoBay, 1, KeyCode.None);
        data.InstallEquipment(cargoBay, 1, KeyCode.None);
        data.InstallEquipment(cargoBay, 2, KeyCode.None);
        var pair = data.spaceShipData.equipments.Single(e => e.equipmentID == 8 && e.rarity == 1);
        Assert.Equal(2, pair.qnt);                                        // same equipment and tier: one stack
        // Three bays, two stacked at tier 1 and one at tier 2, take 6 units, 2 each.
        Assert.Equal(free - 6f, data.CheckEquipmentSpace(null, model, false));
        // Leaving out the stack of 2 bays frees 4 of those 6, so only the tier-2 bay's 2 count.
        Assert.Equal(free - 2f, data.CheckEquipmentSpace(pair, model, false));  // the one in hand doesn't count
        var generator = data.spaceShipData.equipments.Single(e => e.equipmentID == 3);
        // Equipment 4 finds the installed generator; the cargo bay finds no unique equipment.
        Assert.Same(generator, data.spaceShipData.GetUniqueEquipmentInstalled(EquipmentDB.GetEquipment(4), false));
        Assert.Null(data.spaceShipData.GetUniqueEquipmentInstalled(cargoBay, false));
    }

    [Fact]
    public void AnInstalledLootFilterDestroysIgnoresOrCollectsAPickupByItsTier()
    {
        SpaceShip ss = Scene1.Start(1);
        CraftingTests.OpenInventory();                                           // the inventory, set up (pickups refresh it)
        GameData.data.InstallEquipment(EquipmentDB.GetEquipment(60), 1, KeyCode.None);   // the loot filter
        ss.GetComponent<PlayerControl>().CalculateShip();
        Lootfilter filter = ss.shipData.GetLootfilter();                        // as its setup panel sets it
        // Tier 2 and up is collected, tier 0 is destroyed, and tier 1 falls between them.
        filter.tierCollect = 2;
        filter.tierDestroy = 1;
        var drops = new[] { 0, 1, 2 }.Select(rarity =>
        {
            var c = Object.Instantiate(Resources.Load<GameObject>("Collectibles/Collectible")).GetComponent<Collectible>();
            c.itemType = 2; c.itemID = 3; c.rarity = rarity; c.qnt = 1; c.collectEnabled = true;
            return c;
        }).ToList();
        foreach (var c in drops) ss.cs.CollectItem(c.gameObject);                // the ship's pickups, as they touch it
        // Destroy takes effect at the end of the frame, so one frame runs before the checks.
        PlayerLoop.RunFrame();
        // A destroyed Unity object compares as false.
        Assert.False(drops[0]);                                                  // below the destroy tier: gone
        Assert.True(drops[1] && drops[1].collectEnabled);                        // between: left floating
        Assert.Equal(new[] { 2 }, ss.cs.cargo.Where(c => c.itemType == 2 && c.itemID == 3).Select(c => c.rarity));
        Assert.Empty(PlayerLoop.exceptions);
    }
}
