using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// New game: the menu's NewGame (what the new-game panel's CreateGame hands its NewGameSetup to) ->
// GameData.NewGame / GetPredefinedData / CreateDefaultChar / CreateGalaxy, then the first scene; the walks of the
// equipment ids from 0 (the level 10 perk's blueprints, GameManagement.SaveItemNames).
public class NewGameTests : GameTest
{
    // The scene's GameManager object (kept across scenes) with GameData beside it, its music and the station and planet art it names.
    public static GameData Manager()
    {
        // The tag is how the game finds its manager.
        var gm = new GameObject("GameManager") { tag = "GameManager" };
        MenuTests.Make(gm.transform, "Music:UnityEngine.AudioSource AudioSource2:UnityEngine.AudioSource").AddComponent<AudioSource>();
        var manager = gm.AddComponent<GameManager>();
        // All moods share this one array. Tests that need distinct tracks replace a mood's array.
        var track = new[] { new AudioClipData() };                    // a track for each mood the game plays
        manager.musicData = new MusicData { mainMenu = track, lobby = track, chill = track, tense = track, battle = track, cutscene = track };
        Art(manager);
        return gm.AddComponent<GameData>();
    }

    // the station and planet art that making a galaxy names
    public static void Art(GameManager manager)
    {
        var station = MenuTests.Make(new GameObject("Station").transform, "WeaponSlots/Turret");
        Object.DontDestroyOnLoad(station);                              // an asset, as the prefab is
        manager.stationModel = new StationGOArray[7];
        // Each of the seven entries holds the same station twice.
        for (int f = 0; f < 7; f++) manager.stationModel[f] = new StationGOArray { model = new[] { station, station } };
        // Only lights has five entries. Each of the others has one.
        manager.planets = new PlanetSystemData { surfaces = new PlanetTexture[1], oceans = new PlanetTexture[1], clouds = new PlanetTexture[1], lights = new PlanetTexture[5], oceanColors = new Color[1] };
    }

    /// <summary>
    /// The whole save folder goes, so slot numbering restarts at 1.
    /// </summary>
    internal static void NoSaves() { string dir = Application.dataPath + GameData.saveFolderName; if (Directory.Exists(dir)) Directory.Delete(dir, true); }

    [Fact]
    public void TheMenuStartsANewGameWithTheChosenCharacterShipAndGalaxy()
    {
        NoSaves();
        var menu = MenuTests.Menu();
        menu.NewGame(new NewGameSetup { charName = "Ann", shipID = 3, difficulty = -1, startingCredits = 300, galaxySize = 10 });

        GameDataInfo d = GameData.data;
        Assert.Equal(1, GameData.gameFileIndex);                        // the first free save slot
        Assert.Same(d.character, PChar.Char);
        Assert.Equal("Ann", PChar.Char.name);
        Assert.Equal(300f, d.credits);
        Assert.Equal(-1, d.difficulty);
        Assert.Equal(67, d.weaponList.Count);                           // the predefined weapons
        Assert.Equal(3, d.spaceShipData.shipModelID);                   // the corvette
        Assert.Equal(new[] { 0, 7 }, d.spaceShipData.weapons.Select(w => w.weaponIndex));
        // The two starting weapons are bound to the left and right mouse buttons, in that order.
        Assert.Equal(new[] { (int)KeyCode.Mouse0, (int)KeyCode.Mouse1 }, d.spaceShipData.weapons.Select(w => (int)w.key));
        Assert.Equal(new[] { 0, 39, 16, 23 }, d.spaceShipData.equipments.Take(4).Select(e => e.equipmentID));   // a corvette's basic gear
        Assert.Equal(2, d.spaceShipData.equipments[0].qnt);
        Assert.Equal(CrewPosition.Pilot, d.spaceShipData.members.Single().position);   // the one seat that must be filled
        Assert.Same(d.stationList, StationSystem.stationList);
        Assert.True(d.sectors.Count > 100);                             // the galaxy (GalaxyTests)
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);    // the tutorial start quest plays the intro
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void StoryAndArenaModesStartDifferentlyAndTakeTheNextFreeSlot()
    {
        NoSaves();
        Directory.CreateDirectory(Application.dataPath + GameData.saveFolderName);
        File.WriteAllText(GameData.shortSaveGamePath + "01_Auto.dat", "");         // slot 1 holds an autosave
        MenuTests.Menu().NewGame(new NewGameSetup { charName = "Ann", shipID = 2, gameMode = 2, startingCredits = 100, startQuestCode = 0, galaxySize = 10 });
        // Even an empty autosave file counts as taken, so slot 1 is skipped.
        Assert.Equal(2, GameData.gameFileIndex);
        // The setup's 100 plus the story bonus gives 5100.
        Assert.Equal(5100f, GameData.data.credits);                                  // story mode: 5000 more
        Assert.Equal(2, GameData.data.spaceShipData.equipments[0].qnt);             // and one more auto-repair
        Assert.Equal("Scene_1", SceneManager.GetActiveScene().name);                // no tutorial quest: no intro

        // There is no NoSaves before this game. Only the arena set-up is checked, not the slot.
        MenuTests.Menu().NewGame(new NewGameSetup { charName = "Bo", shipID = 1, gameMode = 1 });
        Assert.False(PChar.Char.showTutorial);                                      // arena: no tutorial, no galaxy
        Assert.Single(GameData.data.sectors);
        Assert.NotNull(GameData.data.arenaData);
        Assert.Equal(-85f, GameData.data.playerPosZ);
        Assert.True(GameData.data.stationList[0].discovered);
        Assert.NotNull(GameData.data.stationList[0].market);
        Assert.Equal("Arena", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheNewGamePanelCannotStartAGameWhileSteamRefuses()
    {
        MenuControl menu = MenuTests.Menu();
        string scene = SceneManager.GetActiveScene().name;
        menu.OpenNewGameSetup(0);
        Transform panel = menu.newGamePanelGO.transform;
        Assert.True(panel.gameObject.activeSelf);
        Assert.False(menu.transform.Find("Panel").gameObject.activeSelf);
        Assert.True(panel.Find("ErrorPanel").gameObject.activeSelf);                // Steam stats never arrived
        var tutorial = panel.Find("PlayTutorial").GetComponent<Toggle>();
        Assert.True(tutorial.isOn && !tutorial.interactable);                       // tutorial completion unknown: tutorial forced
        Assert.False(panel.Find("Permadeath").GetComponent<Toggle>().interactable);

        panel.Find("InputField/Text").GetComponent<Text>().text = "Ann";
        var control = panel.GetComponent<NewGameSetupControl>();
        control.SetStartingShip(2);
        // The throw is swallowed so the test can go on to check that no game was made.
        Record.Exception(() => control.CallControllerSelection());                   // the default background perk: PerkDB needs Steam
        Assert.False(panel.Find("ControlSelection").gameObject.activeSelf);         // so the game never gets created
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ANewGamesShipWakesWithItsEngineWarpEngineAndCargoBay()
    {
        SpaceShip ss = Scene1.Start(1);
        // The whole starting list, in order.
        Assert.Equal(new[] { 0, 9, 16, 3, 12, 11, 65, 20 }, GameData.data.spaceShipData.equipments.Select(e => e.equipmentID));
        Assert.True(ss.stats.acceleration > 0 && ss.stats.maxSpeed > 0);           // the engine
        Assert.True(ss.stats.energyGenerated >= 15);                                // generator and aux power core
        Assert.Equal(3f, ss.stats.warpDistance);                                    // the warp engine
        TSector here = GameData.data.GetCurrentSector();
        var pc = ss.GetComponent<PlayerControl>();
        // The warp distance is 3: a sector two away is in reach.
        Assert.True(pc.CheckWarpTo(here.realX + 2, here.realY) > 0);                // a warp within reach costs fuel
        // A return of 0 means the warp is refused.
        Assert.Equal(0, pc.CheckWarpTo(here.realX + 4, here.realY));                // beyond it: no
        // E.g. a model cargo space of 25: 25 * 1.2 = 30, and three times that is 90.
        Assert.Equal(3 * Mathf.RoundToInt(ShipDB.GetModel(1).cargoSpace * 1.2f), ss.cs.cargoSpace);   // the cargo bay: +20%, the player's three times
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void TheGalaxySizeSliderShowsTheDefaultSizeAndHandsOnTheChosenOne()
    {
        NoSaves();
        MenuControl menu = MenuTests.Menu();
        menu.OpenNewGameSetup(0);
        Transform panel = menu.newGamePanelGO.transform;
        var slider = panel.Find("GalaxySizeSlider").GetComponent<Slider>();
        Assert.Equal(15f, slider.value);                                            // the panel's default size
        var control = panel.GetComponent<NewGameSetupControl>();
        slider.value = 20f;
        control.SetGalaxySize(slider.value);                                        // what the slider's change event calls
        panel.Find("InputField/Text").GetComponent<Text>().text = "Ann";
        control.CreateGame();
        // The slider's 20 becomes a size of 21.
        Assert.Equal(21, GameData.data.galaxy.size);                                // CreateGalaxy counts one more ring
    }

    [Fact]
    public void ALevelTenNewGameKnowsTheEquipmentBlueprintsAndTheItemNamesListEveryEquipment()
    {
        NoSaves();
        MenuControl menu = MenuTests.Menu();
        menu.tag = "MainMenu";
        new GameObject("PerkHolder") { tag = "PerkHolder" }.transform.SetParent(menu.transform);   // where UI/PerksPanel opens
        var slot = MenuTests.Make(new GameObject("OtherPerk").transform, "EmptyPerk/TextAdd EmptyPerk/TextLevel:Text BtnRemove ImgLock").AddComponent<AddPerkControl>();
        slot.types = new[] { PerkType.Feat, PerkType.Karma };                              // the panel's other perks slot
        slot.basePerkGO = Resources.Load<GameObject>("UI/PerksPanel").transform.Find("Panel/Perk").gameObject;
        // Restored in finally so later tests do not load the perks.
        PerkTests.LoadPerksBehindTheCheck(true);
        try
        {
            menu.OpenNewGameSetup(0);
            var control = menu.newGamePanelGO.GetComponent<NewGameSetupControl>();
            menu.newGamePanelGO.transform.Find("InputField/Text").GetComponent<Text>().text = "Ann";
            control.SetStartingShip(1);                                                        // the shuttle costs no starting points
            slot.CallOpenPerkPanel();                                                          // the slot's button
            Transform list = menu.transform.Find("PerkHolder").GetChild(0).Find("Panel");
            // First throws if perk 324 is not offered in the list.
            Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<PerkControl>()).First(p => p.perk.id == 324).Click();   // Level 10
            control.CallControllerSelection();                                                 // the default background
            control.CreateGame();

            Assert.Equal("Intro", SceneManager.GetActiveScene().name);                       // the game is made, galaxy and all
            Assert.True(GameData.data.sectors.Count > 100);
            Assert.True(PChar.HasPerk(324));
            Assert.Equal(191, EquipmentDB.count);                                              // ids 0-190
            var known = PChar.Char.blueprints.Where(b => b.itemType == (int)ItemType.ShipEquipmentConstruction).Select(b => b.itemID).OrderBy(id => id);
            // Union drops duplicates, so one of the four that is already level 6 or less counts
            // once.
            Assert.Equal(EquipmentDB.GetList(6).Select(e => e.id).Union(new[] { 45, 33, 34, 118 }).OrderBy(id => id), known);   // item level 6 or less, and the four it names

            // SaveItemNames writes temp.txt relative to the current directory. The directory is
            // not changed back afterwards.
            Directory.SetCurrentDirectory(Path.GetTempPath());                                 // where temp.txt goes
            new GameObject("GameManagement").AddComponent<GameManagement>().SaveItemNames();
            // The two lines skipped are the header and the one after it. The section ends at the
            // first empty line.
            var lines = File.ReadAllLines("temp.txt").SkipWhile(l => l != "=== Equipments ===").Skip(2).TakeWhile(l => l != "");
            // Each equipment gives two numbered lines, its name then its description. Equipment 0
            // gives "000 name|" and "001 description|", and equipment 1 starts at "002".
            var names = EquipmentDB.GetList(999).OrderBy(e => e.id).SelectMany(e => new[] { e.refName, e.description }).Select((n, i) => i.ToString("000") + " " + n + "|");
            Assert.Equal(names, lines);                                                        // a name and a description line for each, by id
            Assert.Empty(PlayerLoop.exceptions);
        }
        finally { PerkTests.LoadPerksBehindTheCheck(false); }
    }
}
