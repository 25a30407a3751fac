using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The main menu scene (no scene files exist): the GameManager object with its GameData, music and the station and
// planet art it names; the camera; the menu canvas with its new-game panel. Start runs in the first frame.
public class MenuTests : GameTest
{
    // "a/b:Component a/c" under root: the named children, made as needed, with the listed components
    public static GameObject Make(Transform root, string paths)
    {
        foreach (string p in paths.Split(' '))
        {
            string[] pt = p.Split(':');
            Transform t = root;
            foreach (string n in pt[0].Split('/'))
            {
                Transform c = t.Find(n);
                if (c == null) { c = new GameObject(n).transform; c.SetParent(t); }
                t = c;
            }
            for (int i = 1; i < pt.Length; i++) t.gameObject.AddComponent(Type.GetType(pt[i] + ", UnityEngine") ?? Type.GetType(pt[i] + ", Assembly-CSharp") ?? Type.GetType("UnityEngine.UI." + pt[i] + ", UnityEngine"));
        }
        return root.gameObject;
    }

    public static MenuControl Menu()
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
        menu.newGamePanelGO = panel.gameObject; menu.loadGamePanelGO = new GameObject("LoadGame");
        menu.setupPanelGO = new GameObject("Setup"); menu.helpPanelGO = new GameObject("Help"); menu.creditsPanelGO = new GameObject("Credits");
        PlayerLoop.RunFrame();
        return menu;
    }

    [Fact]
    public void TheMainMenuStartsAndTheGameManagerQuitsWithoutSteam()
    {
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
}
