using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Stations with market: what a station offers (Station.GenerateMarket -> MarketSystem), and the ship's cargo and credits trade goes through.
public class MarketTests : GameTest
{
    // The scene's GameManager (with the station models it names) and GameData beside it, the player's ship on model 1
    // (made before the game data, so its Awake stops early), a new game's data and character.
    public static SpaceShip NewGame()
    {
        var gm = MenuTests.Make(new GameObject("GameManager") { tag = "GameManager" }.transform, "AudioSource2:UnityEngine.AudioSource");
        gm.AddComponent<AudioSource>();   // SoundSys plays on it
        var station = MenuTests.Make(new GameObject("Station").transform, "WeaponSlots/Turret");
        // Repeat shares one StationGOArray across all seven entries.
        gm.AddComponent<GameManager>().stationModel = Enumerable.Repeat(new StationGOArray { model = new[] { station, station } }, 7).ToArray();
        gm.AddComponent<ColorSys>();
        var gd = gm.AddComponent<GameData>();
        // The static data may still hold an earlier test's game, so it is cleared before the new
        // one is made.
        GameData.data = null;
        var player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<CargoSystem>().ammoBuffers = new List<AmmoBuffer>();   // a scene's component: Unity serializes the list empty
        var ss = player.AddComponent<SpaceShip>();
        gd.NewGame(new NewGameSetup());
        // A fixed seed makes the generated markets repeat from run to run.
        GameData.data.baseRand = new System.Random(7);
        gd.GetPredefinedData();
        PChar.Char = GameData.data.character;        // as CreateDefaultChar begins
        GameData.data.spaceShipData.shipModelID = 1;
        ss.ValidateSpaceShipData(1);                  // the ship takes the game's ship data and cargo
        ss.stats = new ShipStats(ss) { modelData = ShipDB.GetModel(1) };
        return ss;
    }

    /// <summary>
    /// Only rarity 1 offers count. FirstOrDefault gives null when there is none, which the Null
    /// checks rely on.
    /// </summary>
    static MarketItem Offer(Station st, int type, int id) { return st.market.FirstOrDefault(m => m.itemType == type && m.itemID == id && m.rarity == 1); }

    [Fact]
    public void StationOffersTheEquipmentItsLevelAndFactionAllow()
    {
        NewGame();
        var station = new Station(3, new Coordenates(0, 0), 0);
        station.GenerateMarket();
        Assert.InRange(Offer(station, 2, 0).stock, 5, 15);  // equipment of its level: a stack
        Assert.Equal(1, Offer(station, 2, 2).stock);         // elite equipment: a single one
        Assert.Null(Offer(station, 2, 1));                   // another faction's equipment: not here
        Assert.Null(Offer(station, 2, 5));                   // above the station's level: not yet
        var factionStation = new Station(3, new Coordenates(5, 5), 2);
        factionStation.GenerateMarket();
        Assert.Equal(1, Offer(factionStation, 2, 1).stock);  // the faction sells its own, one at a time
    }

    [Fact]
    public void ShipCargoTakesOnlyWhatFitsAndCreditsPayOnlyWhatTheyCover()
    {
        var cs = NewGame().cs;
        cs.cargoSpace = 10;
        cs.credits = 100f;
        // 25 units at one space each: only 10 fit in 10 space.
        cs.StoreItem(3, 6, 1, 25, 40f);               // one space each: ten fit aboard
        Assert.Equal(10, cs.CheckCargoItemQuantity(3, 6, -1));
        Assert.Equal(0f, cs.FreeSpace());
        cs.StoreItem(3, 6, 1, 25, 40f, 7);            // a station's storage takes them all
        // 35 is the 10 aboard plus the 25 stored at station 7.
        Assert.Equal(35, cs.CheckCargoItemQuantity(3, 6, 7, true));
        // 11 is more than the 10 aboard.
        Assert.False(cs.ConsumeItemVerified(3, 6, 11)); // more than aboard: nothing is taken
        Assert.True(cs.ConsumeItemVerified(3, 6, 4));
        // 10 - 4 = 6 units aboard, so 4 spaces are free.
        Assert.Equal(4f, cs.FreeSpace());
        // 150 is more than the 100 held, so it is refused and the credits are unchanged. Then 100
        // - 60 = 40.
        Assert.False(cs.PayCreditCost(150f));
        Assert.True(cs.PayCreditCost(60f));
        Assert.Equal(40f, cs.credits);
    }

    [Fact]
    public void StationMarketOffersGoodsAndWeaponsOfItsLevel()
    {
        NewGame();
        var station = new Station(3, new Coordenates(0, 0), 0);
        station.GenerateMarket();
        var goods = station.market.Where(m => m.itemType == 3).ToList();
        Assert.Contains(goods, m => m.itemID == 1);                              // the walk over the item ids reaches past 0
        Assert.Contains(goods, m => m.itemID == 50);                             // ... up to the crafting materials
        Assert.All(goods, m => Assert.NotEqual(0, ItemDB.GetItem(m.itemID).tradeChance[0]));
        var weapons = station.market.Where(m => m.itemType == 1).ToList();
        Assert.NotEmpty(weapons);
        // The cap is 5 + 6 = 11.
        Assert.All(weapons, m => Assert.True(GameData.data.weaponList[m.itemID].tradable && GameData.data.weaponList[m.itemID].itemLevel <= 5 + 6));   // level 5, a few up to 6 above
        Assert.DoesNotContain(weapons, m => m.itemID == 21);                     // the repair drone's weapon is not sold
    }
}
