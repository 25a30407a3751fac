using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The arena (game mode 1): the menu's NewGame makes the arena game's data and loads the "Arena" scene, which holds the
// arena object (station, force field, world-space canvas, the station's trigger) beside the player and the HUD.
public class ArenaTests : GameTest
{
    /// <summary>
    /// Builds the Arena scene for one wave, as the menu's arena branch leaves it. The player's ship
    /// is disabled and the game manager's frame work is off. Returns the arena's control.
    /// </summary>
    static ArenaControl Arena(int wave)
    {
        // Cleared so NewGame builds the arena game's data with nothing left over from an earlier
        // test.
        GameData.data = null;
        var player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<BoxCollider>();
        var ship = player.AddComponent<SpaceShip>();    // the player's ship as far as the arena reads it (position, stats);
        ship.stats = new ShipStats(ship);               // its own set-up and flight are the combat jobs'
        ship.enabled = false;
        var gd = NewGameTests.Manager();
        GameManager.instance.enabled = false;           // its frame work (music, autosave, the Steam check) is not the arena's
        gd.gameObject.AddComponent<LootSystem>();
        CrewDB.Finish();                                // as when the last game ended
        var setup = new NewGameSetup { charName = "Ann", shipID = 1, gameMode = 1 };
        gd.NewGame(setup); gd.GetPredefinedData(); gd.CreateDefaultChar(setup); gd.CreateInitialSector();   // MenuControl.NewGame, arena branch
        GameData.data.arenaData = new ArenaPlayerData { waveNumber = wave };
        GameData.data.stationList[0].discovered = true;
        // This is behind the start line. The preparation test sees the hint to cross it here, and
        // sees the start button only after moving the ship to z -20.
        player.transform.position = new Vector3(0f, 0f, -85f);

        // These are tagged roots that the game's scripts look up by tag. An entry such as
        // "InfoPanel/Text:Text" makes that child with a Text component.
        MenuTests.Make(new GameObject("TempObjects") { tag = "TempObjects" }.transform, "Spaceships Collectibles");
        MenuTests.Make(new GameObject("MainCanvas") { tag = "MainCanvas" }.transform, "StationDocking InfoPanel/Text:Text InfoPanel/Warning:Text PlayerUI")
            .transform.Find("InfoPanel").gameObject.AddComponent<InfoPanelControl>().tag = "InfoPanel";
        var esc = MenuTests.Make(new GameObject("EscMenu") { tag = "EscMenu" }.transform, "GeneralInfoText/Text:Text Panel");
        esc.AddComponent<MenuControl>().enabled = false;   // the closed esc menu

        return AddArena();
    }

    // the arena object of the Arena scene: station, force field, world-space canvas, mercenaries, the station's trigger
    static ArenaControl AddArena()
    {
        Transform arena = MenuTests.Make(new GameObject("Arena") { tag = "Arena" }.transform, "Station Arena/ForceField " +
            "Canvas/topText:Text Canvas/timeText:Text Canvas/BtnStartWave Mercenaries StationTrigger").transform;
        // The arena stays inactive while its parts and components go on, so ArenaControl wakes
        // only once the station, its trigger and the canvas all exist.
        arena.gameObject.SetActive(false);
        // Starts hidden; the preparation test checks that the arena itself shows it.
        arena.Find("Station").gameObject.SetActive(false);
        arena.Find("Station").gameObject.AddComponent<DockingControl>();
        arena.Find("StationTrigger").gameObject.AddComponent<ArenaStationTrigger>();
        var control = arena.gameObject.AddComponent<ArenaControl>();
        arena.gameObject.SetActive(true);
        arena.Find("Station").GetComponent<DockingControl>().enabled = false;   // docking, its label and discovery are the station's jobs
        return control;
    }

    static string TopText(ArenaControl a) { return a.transform.Find("Canvas/topText").GetComponent<Text>().text; }

    static void EnterStation(ArenaControl a)   // what the physics engine calls when the player's ship enters the trigger
    {
        var trigger = a.transform.Find("StationTrigger").GetComponent<ArenaStationTrigger>();
        // The handler is private, so reflection calls it with the player's collider.
        typeof(ArenaStationTrigger).GetMethod("OnTriggerEnter", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(trigger, new object[] { GameObject.FindGameObjectWithTag("Player").GetComponent<Collider>() });
    }

    /// <summary>
    /// Wave 1 checks the station's link and phase 1, and the top text and start button on each side
    /// of the line. Docking restocks only on every second wave, and once per wave.
    /// </summary>
    [Fact]
    public void PreparationPhaseShowsTheWaveAndTheStationRestocksEverySecondWave()
    {
        ArenaControl arena = Arena(1);
        Station station = GameData.data.stationList[0];
        Assert.True(arena.transform.Find("Station").gameObject.activeSelf);
        Assert.Same(station, arena.transform.Find("Station").GetComponent<DockingControl>().station);
        Assert.False(arena.transform.Find("Arena/ForceField").gameObject.activeSelf);
        Assert.Equal(1, arena.currPhase);

        // The wave label with its number, then the wave type in bold; 283 is type 0.
        string wave = Lang.Get(0, 282, 1) + ": <b>" + Lang.Get(0, 283) + "</b>";
        GameObject startButton = arena.transform.Find("Canvas/BtnStartWave").gameObject;
        PlayerLoop.Run(30);                                       // the player starts outside, behind the line
        Assert.Equal(wave + "\n" + Lang.Get(6, 71, 1), TopText(arena));
        Assert.False(startButton.activeSelf);
        GameObject.FindGameObjectWithTag("Player").transform.position = new Vector3(0f, 0f, -20f);
        PlayerLoop.Run(30);
        Assert.Equal(wave, TopText(arena));
        Assert.True(startButton.activeSelf);

        EnterStation(arena);
        Assert.NotNull(station.market);
        Assert.Same(station.market, GameData.data.arenaData.currMarket);
        Assert.Equal(5, station.level);                           // the lowest arena station level
        Assert.Equal(5, GameData.data.arenaData.currStationLevel);
        Assert.True(arena.autoSaved);                             // it asked the esc menu for an autosave
        var market = station.market;
        EnterStation(arena);                                      // same wave: no new stock
        Assert.Same(market, station.market);
        GameData.data.arenaData.waveNumber = 2;
        EnterStation(arena);                                      // every second wave restocks, once
        Assert.NotSame(market, station.market);
        market = station.market;
        EnterStation(arena);
        Assert.Same(market, station.market);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void WaveTypesCycleEveryTenWavesWithABossOnEachTenth()
    {
        ArenaControl arena = Arena(1);
        GameObject.FindGameObjectWithTag("Player").transform.position = Vector3.zero;
        // The index is the wave minus 10. For example, wave 14 gives types[4] = 2, a free-for-all,
        // the wave the prize test uses.
        int[] types = { 6, 0, 1, 0, 2, 3, 1, 0, 4, 5 };            // waves 10, 11..19 (type 1 swarm, 2 free-for-all, 3 giant, 4 elite, 5 small, 6 boss)
        for (int w = 10; w < 20; w++)
        {
            GameData.data.arenaData.waveNumber = w;
            // Frames for the top text to follow the changed wave number.
            PlayerLoop.Run(15);
            Assert.Equal(Lang.Get(0, 282, w) + ": <b>" + Lang.Get(0, 283 + types[w - 10]) + "</b>", TopText(arena));
        }
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void AWonWaveDropsItsPrizeBesideTheStationAndPaysItsCredits()
    {
        SpaceShip ss = Scene1.Start(1);                                                  // the player's ship and HUD, as the Arena scene holds them
        GameData.data.gameMode = 1;
        GameData.data.arenaData = new ArenaPlayerData { waveNumber = 14, aiMercs = new List<AIMercenaryCharacter>() };   // a free-for-all wave
        GameManager.instance.gameObject.AddComponent<LootSystem>().enemyItemLootTable = new[] { ItemDB.GetItem(23) };
        // The base from which the three mercenaries offered for the next wave are built.
        GameManager.instance.mercenaryBaseObj = ShipModelTests.Base<AIMercenary>();
        ArenaControl arena = AddArena();
        ss.transform.position = Vector3.zero;
        Scene1.Frames(15);                                                               // preparation: the wave is shown
        float credits = ss.cs.credits;
        ArenaControl.playerTookDamage = true;                                            // no bonus for a flawless wave
        arena.currPhase = 2;                                                             // in combat, every ship spawned and gone
        Scene1.Frames(120);
        Collectible drop = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Collectibles").GetComponentInChildren<Collectible>();
        // Worked: 94 + 14 / 10 = 94 + 1 = 95 in integer division, with item type 2 and rarity 1.
        Assert.Equal("2 95 1", drop.itemType + " " + drop.itemID + " " + drop.rarity);  // the free-for-all prize: equipment 94 + wave / 10
        // Worked: 50 + 14 * 50 = 750 credits for wave 14, with no bonus because playerTookDamage
        // is set.
        Assert.Equal(50f + 14 * 50f, ss.cs.credits - credits);                          // its credits, collected beside the station
        Assert.Equal(15, GameData.data.arenaData.waveNumber);                            // the next wave is prepared, with mercenaries for hire
        Assert.Equal(1, arena.currPhase);
        Assert.Equal(3, arena.transform.Find("Mercenaries").childCount);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void AnArenaGameCountsAsInGameAfterAStoryGamePlayedTheIntro()
    {
        NewGameTests.NoSaves();
        MenuTests.Menu().NewGame(new NewGameSetup { charName = "Ann", shipID = 1, galaxySize = 10 });   // the intro plays first
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        SpaceShip ss = Scene1.Start(1, 0, 1);                                            // back at the menu: an arena game
        GameManager.instance.gameObject.AddComponent<FPS_Counter>().enabled = false;
        ss.gameObject.AddComponent<GameLauncher>();                                      // the play scene's launcher
        // Frames for the launcher to load the Arena scene.
        Scene1.Frames(3);
        Assert.Equal("Arena", SceneManager.GetActiveScene().name);
        Assert.True(GameManager.instance.inGame);                                        // its frame work runs, saves are allowed
        Assert.Empty(PlayerLoop.exceptions);
    }
}
