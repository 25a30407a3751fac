using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The in-game HUD pieces that PChar.ShowTutorial goes through: the player's ship and controls, the main canvas with the
// player UI, the aim control and the tutorial window (Language/english_tutorial.txt: "N: title" line, text, '|').
public class TutorialTests : GameTest
{
    // the scene's objects wake together, as a loaded scene's do: the canvas first, then the player's ship
    internal static Transform Hud()
    {
        var audio = new GameObject("GameManager") { tag = "GameManager" };   // SoundSys plays on its audio sources
        audio.AddComponent<AudioSource>();
        MenuTests.Make(audio.transform, "AudioSource2:UnityEngine.AudioSource");
        new GameObject("Fade").AddComponent<Image>().gameObject.AddComponent<InterfaceFade>();
        var scene = new GameObject("Scene");
        // The tree is built inactive, so nothing wakes until every piece is in place.
        scene.SetActive(false);
        Transform canvas = MenuTests.Make(scene.transform, "MainCanvas/PlayerUI/Credits/0 MainCanvas/PlayerUI/Credits/1:Text Player").transform.Find("MainCanvas");
        MenuTests.Make(canvas, "PlayerUI/ButtonsPanel/ShortCutPanel PlayerUI/HPBar/0 PlayerUI/HPBar/1 PlayerUI/HPBar/2:Text " +
            "PlayerUI/XPBar/0:Text PlayerUI/XPBar/1 PlayerUI/XPBar/2 PlayerUI/EnergyBar/0 PlayerUI/EnergyBar/1 " +
            "PlayerUI/EnergyBar/2:Text PlayerUI/EnergyBar/3:Text PlayerUI/ShieldBar/0 PlayerUI/ShieldBar/1 " +
            "PlayerUI/ShieldBar/2:Text PlayerUI/ShieldBar/3:Text PlayerUI/InfoText:Text PlayerUI/SteerMode/0:Text " +
            "PlayerUI/HeatControl/Panel PlayerUI/HeatControl/ImageShip:Image PlayerUI/EnergyControl/Bar0 " +
            "PlayerUI/EnergyControl/Bar1 PlayerUI/EnergyControl/Bar2 Target/TargetText:Text BuffIconsBottom StationDocking " +
            "Character AimControl/Crosshair Tutorial/Panel/BG:Image Tutorial/Panel/MainText:Text Tutorial/Panel/Tittle:Text " +
            "Tutorial/Panel/ShowToggle:Toggle Tutorial/Panel/PauseToggle:Toggle");
        canvas.tag = "MainCanvas";
        canvas.Find("PlayerUI").tag = "PlayerUI";
        canvas.Find("PlayerUI").gameObject.AddComponent<PlayerUIControl>();
        canvas.Find("StationDocking").gameObject.AddComponent<DockingUI>();
        // It is set inactive before the script goes on, so CharacterScreen stays asleep when the
        // scene is switched on.
        canvas.Find("Character").gameObject.SetActive(false);
        canvas.Find("Character").gameObject.AddComponent<CharacterScreen>();
        canvas.Find("AimControl").gameObject.AddComponent<AimControl>();
        canvas.Find("Tutorial").gameObject.SetActive(false);   // the window sets itself up when first opened
        canvas.Find("Tutorial").gameObject.AddComponent<TutorialControl>();
        GameObject player = scene.transform.Find("Player").gameObject;
        player.tag = "Player";
        player.AddComponent<PlayerControl>();
        player.AddComponent<SpaceShip>();                  // no game data yet: the ship wakes up empty
        scene.SetActive(true);
        return canvas;
    }

    [Fact]
    public void ATutorialShowsUntilSeenAndNotAtAllWhenTurnedOff()
    {
        // No game data is loaded, so the HUD wakes with nothing to show from a save.
        GameData.data = null;
        PChar.Char = new PlayerCharacter("Ann");
        Transform canvas = Hud();
        var window = canvas.Find("Tutorial").GetComponent<TutorialControl>();
        Text title = canvas.Find("Tutorial/Panel/Tittle").GetComponent<Text>();

        PChar.ShowTutorial(1, true);                       // a hostile ship targets the player
        Assert.True(window.panelStatus);
        Assert.Equal("Combat", title.text.TrimEnd());
        Assert.StartsWith("Hostile ships attack", canvas.Find("Tutorial/Panel/MainText").GetComponent<Text>().text);
        Assert.Equal(0f, Time.timeScale);                  // the combat tutorial pauses the game
        // Showing the tutorial marks it seen, which is what keeps the second request for 1 from
        // showing it again.
        Assert.Equal(1, PChar.Char.tutorialSeen[1]);
        PChar.ShowTutorial(0);
        Assert.Equal("Sectors", title.text.TrimEnd());
        PChar.ShowTutorial(1, true);                       // seen: not again
        Assert.Equal("Sectors", title.text.TrimEnd());

        var options = new GameObject("Setup");
        options.SetActive(false);                          // the closed options panel
        options.AddComponent<SetupControl>().SetTutorialMode(false);   // its tutorial toggle
        PChar.ShowTutorial(2);
        Assert.Equal("Sectors", title.text.TrimEnd());
        // With tutorials turned off, a tutorial is not shown and is not marked seen either.
        Assert.Equal(0, PChar.Char.tutorialSeen[2]);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void AnAutosaveShowsItsTutorial()
    {
        QuestTests.QuestScreen();                                           // a game scene with its HUD
        GameObject esc = GameObject.FindGameObjectWithTag("EscMenu");       // the game's esc menu wakes (menu mode 2)
        MenuTests.Make(esc.transform, "DeathPanel QuitConfirmation Panel/BtnLoad:Button Panel/BtnSave:Button");
        var menu = esc.GetComponent<MenuControl>();
        // menuMode and the panels are set before Start is called by hand. Start is private, so it
        // is reached by reflection.
        menu.menuMode = 2;
        menu.setupPanelGO = new GameObject("Setup"); menu.helpPanelGO = new GameObject("Help"); menu.creditsPanelGO = new GameObject("Credits");
        typeof(MenuControl).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, null);
        var ship = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
        ship.currHP = ship.baseHP;                                          // a sound ship (its own set-up is the combat jobs')
        GameData.data.difficulty = -1;                                      // relaxed: the player counts as safe anywhere
        GameManager.timeToSaveGame = 0f;                                    // the autosave time has come (GameManager.Update)
        Transform canvas = GameObject.FindGameObjectWithTag("MainCanvas").transform;

        // The time has come and the player counts as safe, so this call saves and opens the
        // autosave tutorial.
        menu.VerifyAutoSave();                                              // on docking, jumping...
        Assert.True(canvas.Find("Tutorial").GetComponent<TutorialControl>().panelStatus);
        Assert.Equal("Autosave", canvas.Find("Tutorial/Panel/Tittle").GetComponent<Text>().text.TrimEnd());
        Assert.StartsWith("The game saves by itself", canvas.Find("Tutorial/Panel/MainText").GetComponent<Text>().text);
        Assert.Empty(PlayerLoop.exceptions);
    }
}
