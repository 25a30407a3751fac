using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The main menu scene (no scene files exist): the GameManager object with its GameData, music and the station and
// planet art it names; the camera; the menu canvas with its new-game panel and the help, credits and options panels it
// copies from their prefabs. Start runs in the first frame. Jobs: the menu's start, help and credits, the options saved
// and read back on the next run, the battle demo behind the menu.
public class MenuTests : GameTest
{
    // "a/b:Component a/c" under root: the named children, made as needed, with the listed components
    public static GameObject Make(Transform root, string paths)
    {
        // Paths are split on spaces, so a name cannot contain one.
        foreach (string p in paths.Split(' '))
        {
            // Everything after the first ':' names components. Several are allowed, as in
            // "Camera:UnityEngine.Camera:CameraControl".
            string[] pt = p.Split(':');
            Transform t = root;
            foreach (string n in pt[0].Split('/'))
            {
                Transform c = t.Find(n);
                // An existing child of that name is reused, so repeated calls add to one tree.
                // Transform.Find takes the first match.
                if (c == null) { c = new GameObject(n).transform; c.SetParent(t); }
                t = c;
            }
            // The lookup order is UnityEngine, then Assembly-CSharp, then UnityEngine.UI. A name
            // found in more than one place takes the first.
            for (int i = 1; i < pt.Length; i++) t.gameObject.AddComponent(Type.GetType(pt[i] + ", UnityEngine") ?? Type.GetType(pt[i] + ", Assembly-CSharp") ?? Type.GetType("UnityEngine.UI." + pt[i] + ", UnityEngine"));
        }
        // This returns the root, not the last child made.
        return root.gameObject;
    }

    public static MenuControl Menu(GameObject setupPanel = null)
    {
        NewGameTests.Manager();
        Make(new GameObject("Main Camera") { tag = "MainCamera" }.transform, "Background").AddComponent<Camera>().gameObject.AddComponent<CameraControl>();
        Make(new GameObject("InfoPanel").transform, "Text:Text").AddComponent<Image>().gameObject.AddComponent<MenuInfoPanelControl>();

        var canvas = Make(new GameObject("MainMenu").transform, "GeneralInfoText/Text:Text Panel Patreon DevMessage/Text:Text Version:Text " +
            "NewGameSetup/DifficultyPanel/BtnRelaxed/BG NewGameSetup/DifficultyPanel/BtnNormal/BG NewGameSetup/DifficultyPanel/BtnHardcore/BG " +
            "NewGameSetup/InputField:Image NewGameSetup/InputField/Text:Text NewGameSetup/PerksPanel/StartingPointsText:Text " +
            "NewGameSetup/PerksPanel/Background/Title:Text NewGameSetup/PerksPanel/Experience/Title:Text NewGameSetup/PerksPanel/Spaceship/Title:Text " +
            "NewGameSetup/PerksPanel/Others/Title:Text NewGameSetup/PerksPanel/Crewman/Title:Text NewGameSetup/ErrorPanel NewGameSetup/MainTitle:Text " +
            "NewGameSetup/ControlSelection/SelBG1 NewGameSetup/ControlSelection/SelBG2 NewGameSetup/ControlSelection/BtnContinue " +
            "NewGameSetup/ControlSelection/TextObs1 NewGameSetup/ControlSelection/TextObs2 NewGameSetup/ControlSelection/BtnGamepad:Button " +
            "NewGameSetup/PlayTutorial:Toggle NewGameSetup/BumpDamage:Toggle NewGameSetup/Permadeath:Toggle NewGameSetup/GalaxySize:Text " +
            "NewGameSetup/GalaxySizeSlider:Slider");
        canvas.transform.Find("DevMessage").gameObject.AddComponent<DevMessageControl>();
        foreach (var n in new[] { "Tooltip", "Perk", "Ship", "Crewman" })   // the panel's slots; inactive, their Start never runs
        {
            var g = new GameObject(n); g.SetActive(false); g.transform.SetParent(canvas.transform);
        }
        canvas.transform.Find("Tooltip").gameObject.AddComponent<Tooltip>();
        var panel = canvas.transform.Find("NewGameSetup").gameObject.AddComponent<NewGameSetupControl>();
        panel.backgroundPerkGO = canvas.transform.Find("Perk").gameObject.AddComponent<AddPerkControl>();
        panel.startingShipGO = canvas.transform.Find("Ship").gameObject.AddComponent<StartingShipControl>();
        panel.startingCrewmanGO = canvas.transform.Find("Crewman").gameObject.AddComponent<StartingCrewControl>();
        var menu = canvas.AddComponent<MenuControl>();
        menu.gameVersionText = canvas.transform.Find("Version").GetComponent<Text>();
        // The load panel needs no contents here; only its active state is checked.
        menu.newGamePanelGO = panel.gameObject; menu.loadGamePanelGO = new GameObject("LoadGame");
        var prefabs = Make(new GameObject("Prefabs").transform, "Help Credits/Patreon/Text:Text").transform;   // the panels' prefabs
        prefabs.gameObject.SetActive(false);                                        // assets: only their copies wake
        // Its component is added after the holder was deactivated, so it sleeps until copied.
        var patreon = prefabs.Find("Credits/Patreon").gameObject.AddComponent<PatreonControl>();   // the backers, by tier
        patreon.mainText = prefabs.Find("Credits/Patreon/Text").GetComponent<Text>();
        // Commanders and aces get two names each and captains and rookies none. This shows a line
        // per name, a comma join, and the dash.
        patreon.commanders = new[] { "Ann", "Bo" }; patreon.captains = new string[0]; patreon.aces = new[] { "Cy", "Di" };
        patreon.pilots = new[] { "Ed" }; patreon.rookies = new string[0];
        // The options test passes a real options prefab here. The other tests get an empty object.
        menu.setupPanelGO = setupPanel ?? new GameObject("Setup");
        menu.helpPanelGO = prefabs.Find("Help").gameObject.AddComponent<HelpControl>().gameObject;
        menu.creditsPanelGO = prefabs.Find("Credits").gameObject.AddComponent<HelpControl>().gameObject;
        // A single frame runs every Start in the menu.
        PlayerLoop.RunFrame();
        return menu;
    }

    [Fact]
    public void TheMainMenuStartsAndTheGameManagerQuitsWithoutSteam()
    {
        // This is static across tests, so each test sets it for the case it checks.
        DevMessageControl.opened = false;                                           // the first menu of a run
        MenuControl menu = Menu();
        Assert.Equal("[ Early Access <b>2.0.8a</b> - 09-15-2018 ]", menu.gameVersionText.text);
        Assert.True(menu.transform.Find("DevMessage").gameObject.activeSelf);      // the developer's message comes first
        Assert.True(menu.transform.Find("Patreon").gameObject.activeSelf);
        Assert.False(menu.transform.Find("Panel").gameObject.activeSelf);
        Assert.False(menu.newGamePanelGO.activeSelf);
        Assert.False(menu.loadGamePanelGO.activeSelf);
        Assert.False(SteamStats.active);                                            // asked for, never received
        Assert.True(Application.quitRequested);                                     // GameManager.VerifyUser: SteamAPI.Init refused
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void HelpAndCreditsTakeTheMenuPanelsPlaceAndTheCreditsListTheBackersByTier()
    {
        DevMessageControl.opened = true;                                            // the developer's message was read
        MenuControl menu = Menu();
        GameObject panel = menu.transform.Find("Panel").gameObject;
        // The menu's Start copies the prefabs under itself, and Instantiate names the copies with
        // "(Clone)".
        GameObject help = menu.transform.Find("Help(Clone)").gameObject, credits = menu.transform.Find("Credits(Clone)").gameObject;
        Assert.False(help.activeSelf);
        menu.OpenHelp();
        Assert.True(help.activeSelf);
        Assert.False(panel.activeSelf);
        help.GetComponent<HelpControl>().Close();                                   // its close button
        Assert.False(help.activeSelf);
        Assert.True(panel.activeSelf);

        menu.OpenCredits();
        PlayerLoop.RunFrame();                                                      // the list is written as it first shows
        Assert.True(credits.activeSelf);
        Assert.False(panel.activeSelf);
        string list = credits.transform.Find("Patreon/Text").GetComponent<Text>().text;
        Assert.Contains("<b>Commanders</b></color>\nAnn\nBo</color></size>", list);   // a name a line
        Assert.Contains("<b>Captains</b></color>\n-</color></size>", list);           // none in a tier: a dash
        Assert.Contains("<b>Aces</b></color>\nCy, Di</color></size>", list);          // the lower tiers on one line
        Assert.Contains("\nEd</color></size>", list);
        credits.GetComponent<HelpControl>().Close();
        Assert.False(credits.activeSelf);
        Assert.True(panel.activeSelf);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void TheBattleDemoBehindTheMenuSpawnsItsShipsAndMoreJoinUpToTheLimit()
    {
        Menu();
        GameManager.instance.demoShipObj = ShipModelTests.Base<AIDemoControl>();   // the scene's demo ship and loot tables
        GameManager.instance.gameObject.AddComponent<LootSystem>().enemyItemLootTable = new[] { ItemDB.GetItem(23) };
        Transform ships = Make(new GameObject("TempObjects") { tag = "TempObjects" }.transform, "Spaceships DummyTargets").transform.Find("Spaceships");
        // A private static kept across menu loads. Each test sets it rather than inherit one.
        typeof(DemoControl).GetField("demoMode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, (sbyte)2);   // the last menu showed the travel demo
        var demo = new GameObject("DemoControl").AddComponent<DemoControl>();      // the menu scene's demo, as it loads
        demo.cameras = Make(new GameObject("Cameras").transform, "Camera:UnityEngine.Camera:CameraControl");
        demo.arena = new GameObject("Arena"); demo.invisibleArena = new GameObject("InvisibleArena"); demo.starfield = new GameObject("Starfield");
        Scene1.Frames(2);                                                           // it starts a hundredth of a second in
        Assert.Equal(16, ships.childCount);                                         // the battle: 16 ships of level 2
        Assert.All(ships.GetComponentsInChildren<AIDemoControl>(), a => Assert.True(a.demoMode == 1 && a.Char.level == 2));
        Assert.NotEqual(demo.arena.activeSelf, demo.starfield.activeSelf);          // in the arena or among the stars
        // 300 frames is 5 s at 60 a second.
        Scene1.Frames(300);                                                         // every 4 s two more join, of rising levels
        Assert.Equal(18, ships.childCount);
        Assert.All(new[] { 16, 17 }, i => Assert.InRange(ships.GetChild(i).GetComponent<AIDemoControl>().Char.level, 1, 2));
        Scene1.Frames(240);
        Assert.Equal(20, ships.childCount);
        // The second pair may reach level 3, one above the first pair's cap.
        Assert.All(new[] { 18, 19 }, i => Assert.InRange(ships.GetChild(i).GetComponent<AIDemoControl>().Char.level, 1, 3));
        Scene1.Frames(240);
        Assert.Equal(20, ships.childCount);                                         // the limit
        Assert.Empty(PlayerLoop.exceptions);
    }

    // the options panel (a prefab the main and esc menus name): its tabs and the controls SetupControl shows; asleep until copied
    static GameObject Options()
    {
        var holder = Make(new GameObject("Prefabs").transform, "Setup/GeneralPanel/Dropdown:Dropdown Setup/VideoPanel/ResolutionDropdown:Dropdown " +
            "Setup/AudioPanel/MusicVolume:Text Setup/AudioPanel/MusicSlider:Slider Setup/AudioPanel/SFXVolume:Text Setup/AudioPanel/SFXSlider:Slider " +
            "Setup/AudioPanel/AlarmSounds:Toggle Setup/AudioPanel/SafeMusic:Toggle Setup/VideoPanel/GraphicsDropdown:Dropdown Setup/VideoPanel/Fullscreen:Toggle " +
            "Setup/VideoPanel/Antialiasing:Toggle Setup/VideoPanel/ProjectileLights:Toggle Setup/VideoPanel/VSyncMode:Toggle Setup/VideoPanel/Bloom:Text " +
            "Setup/VideoPanel/BloomSlider:Slider Setup/VideoPanel/TargetFPS:Text Setup/VideoPanel/TargetFPSSlider:Slider Setup/VideoPanel/ScreenFade:Toggle " +
            "Setup/GeneralPanel/UIAlpha:Text Setup/GeneralPanel/UIAlphaSlider:Slider Setup/GeneralPanel/UIScale:Text Setup/GeneralPanel/UIScaleSlider:Slider " +
            "Setup/GeneralPanel/NameLabelScale:Text Setup/GeneralPanel/NameLabelScaleSlider:Slider Setup/GeneralPanel/TutorialMode:Toggle " +
            "Setup/GeneralPanel/FloatingNumbersMode:Toggle Setup/GeneralPanel/RunInBackgroundMode:Toggle Setup/GeneralPanel/AutoSaveMode:Toggle " +
            "Setup/GeneralPanel/AutoSaveMode/AutoSaveTime:InputField Setup/GeneralPanel/FriendlyFireMode:Toggle Setup/GeneralPanel/ColorblindMode:Toggle " +
            "Setup/GeneralPanel/ShowFriendly:Toggle Setup/GeneralPanel/ShowNeutral:Toggle Setup/GeneralPanel/ShowHostile:Toggle");
        // The holder sleeps, so SetupControl wakes only in the copy a menu makes.
        holder.SetActive(false);
        var setup = holder.transform.Find("Setup").gameObject;
        setup.AddComponent<SetupControl>().ppp = new UnityEngine.PostProcessing.PostProcessingProfile();
        return setup;
    }

    [Fact]
    public void OptionsSetInGameAreSavedAndTheNextRunsMenuReadsThemBack()
    {
        // These statics are saved now and put back in finally, since other tests read them.
        float music = SetupControl.musicVolume, sfx = SoundSys.SFXvolume, scale = SetupControl.uiScale;
        try
        {
            Scene1.Start(1);
            var esc = GameObject.FindGameObjectWithTag("EscMenu").GetComponent<MenuControl>();   // the esc menu as it wakes (Start)
            Make(esc.transform, "DeathPanel QuitConfirmation Panel/BtnLoad:Button Panel/BtnSave:Button");
            Make(GameObject.FindGameObjectWithTag("MainCanvas").transform, "PlayerUI:UnityEngine.CanvasGroup Scanner:UnityEngine.CanvasGroup");
            esc.setupPanelGO = Options(); esc.helpPanelGO = new GameObject("Help"); esc.creditsPanelGO = new GameObject("Credits");
            esc.enabled = true;                                                         // its Start copies the panels
            Scene1.Frames(1);
            esc.OpenSetup();
            var options = esc.transform.Find("Setup(Clone)").GetComponent<SetupControl>();
            options.SetMusicVolume(0.25f);
            options.SetUIScale(2f);
            // "0" is raised to 60 s, a minute. The field shows it back in minutes as "1".
            options.SetAutoSaveTime("0");
            Assert.Equal(0.25f, GameManager.instance.transform.GetChild(0).GetComponent<AudioSource>().volume);   // the music plays softer at once
            Assert.Equal(60f, GameManager.timeBetweenAutoSave);                         // at least a minute
            options.Close();                                                            // saved as it closes
            Assert.Empty(PlayerLoop.exceptions);

            PlayerLoop.Reset();                                                         // a new run: GameOptions reads PlayerPrefs again
            typeof(GameOptions).GetField("loaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            // These values differ from the saved ones, so the checks below pass only if the next
            // run reads PlayerPrefs.
            SetupControl.musicVolume = 0f; SetupControl.uiScale = 1f; GameManager.timeBetweenAutoSave = 240f;   // as a run starts them
            MenuControl menu = Menu(Options());
            Assert.Equal(0.25f, GameManager.instance.transform.GetChild(0).GetComponent<AudioSource>().volume);
            Assert.Equal(60f, GameManager.timeBetweenAutoSave);
            menu.OpenSetup();
            Transform panel = menu.transform.Find("Setup(Clone)");
            Assert.Equal(Lang.Get(0, 9) + ": <b>25%</b>", panel.Find("AudioPanel/MusicVolume").GetComponent<Text>().text);
            // 2 was asked for, but the scale is capped at 120%.
            Assert.Equal(Lang.Get(0, 412) + ": <b>120%</b>", panel.Find("GeneralPanel/UIScale").GetComponent<Text>().text);   // up to 120%
            Assert.Equal("1", panel.Find("GeneralPanel/AutoSaveMode/AutoSaveTime").GetComponent<InputField>().text);
            Assert.Empty(PlayerLoop.exceptions);
        }
        finally                                                                         // the defaults back, for the other tests and runs
        {
            // PlayerPrefs outlive the test, so the defaults are written back.
            PlayerPrefs.SetFloat("musicVolume", 0.7f); PlayerPrefs.SetFloat("uiScale", 1f);
            GameOptions.SetAutoSaveTime(4);
            SetupControl.musicVolume = music; SetupControl.uiScale = scale; SoundSys.SetSFXVolume(sfx);
        }
    }
}
