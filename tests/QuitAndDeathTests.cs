using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Leaving a game from the esc menu (MenuControl.PrepareQuitToMenu -> QuitToMainMenu, QuitToMainMenuPermadeathMode) and the
// player's death (SpaceShip.Die -> PlayerControl.Die -> GameManager.PlayerDeath -> MenuControl.ShowDeathPanel), in the play scene.
public class QuitAndDeathTests : GameTest
{
    // The play scene's esc menu awake (menu mode 2, closed): its buttons, quit confirmation and death panel
    static MenuControl EscMenu()
    {
        GameManager.instance.inGame = true;                             // as the scene's GameLauncher sets it
        CraftingTests.OpenInventory();                                  // the dialogs the menu closes
        GameObject esc = GameObject.FindGameObjectWithTag("EscMenu");
        MenuTests.Make(esc.transform, "Panel/BtnLoad:Button Panel/BtnSave:Button QuitConfirmation DeathPanel/BtnLoad DeathPanel/RIPText DeathPanel/Space " +
            "DeathPanel/Title:Text DeathPanel/RIPPanel/TextName:Text DeathPanel/RIPPanel/TextLevel:Text DeathPanel/RIPPanel/ImageShip:Image DeathPanel/RIPPanel/TextStats:Text");
        // The death panel starts hidden, because the death test watches for it to turn on.
        esc.transform.Find("DeathPanel").gameObject.SetActive(false);
        var menu = esc.GetComponent<MenuControl>();
        var closed = new GameObject("Closed");                          // the options, help and credits panels: closed
        closed.SetActive(false);
        // One inactive object stands for all three panels, so each reads as closed.
        menu.setupPanelGO = menu.helpPanelGO = menu.creditsPanelGO = closed;
        menu.enabled = true;
        Scene1.Frames(6);                                               // it wakes; the game has run 0.1 s (the ship's check of its gear)
        return menu;
    }

    // this game's save files, placed as saving leaves them (no save can be written on this Mono: README)
    static string[] SlotFiles()
    {
        // File.WriteAllText does not create folders, so the save folder is made first.
        Directory.CreateDirectory(Application.dataPath + GameData.saveFolderName);
        // gameFileIndex is written with two digits, so slot 1 gives the prefix followed by 01.dat,
        // 01_Auto.dat, 01_Info.dat and 01_Bkp.dat.
        string[] files = new[] { ".dat", "_Auto.dat", "_Info.dat", "_Bkp.dat" }.Select(f => GameData.shortSaveGamePath + GameData.gameFileIndex.ToString("00") + f).ToArray();
        // The files are left empty because only their existence is checked.
        foreach (string f in files) File.WriteAllText(f, "");
        return files;
    }

    [Fact]
    public void QuittingToTheMenuAsksWithoutARecentSaveThenStopsTheWorldAndDropsTheGame()
    {
        Scene1.Start(1);
        MenuControl esc = EscMenu();
        GameData.StartThreadFunctions();                                // as GameManager.SetupGame starts them
        System.Threading.Thread stations = GameData.stationsThread;
        Assert.True(stations.IsAlive);

        esc.PrepareQuitToMenu();                                        // the esc menu's quit button: this game has no save yet
        Assert.True(esc.transform.Find("QuitConfirmation").gameObject.activeSelf);
        Assert.NotNull(GameData.data);
        esc.QuitToMainMenu();                                           // confirmed
        // Quitting clears both thread fields, and the stations thread must end within 5 s.
        Assert.Null(GameData.stationsThread);
        Assert.Null(GameData.findNearestSectorThread);
        Assert.True(stations.Join(5000));                               // aborted
        Assert.Null(GameData.data);
        Assert.False(GameManager.instance.inGame);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Empty(PlayerLoop.exceptions);
    }

    // A permadeath game is never left unsaved: refused in combat, otherwise it saves (PrepareSaveGame) and then leaves
    [Fact]
    public void APermadeathGameQuitsOnlyOutOfCombatAndSavesBeforeLeaving()
    {
        SpaceShip player = Scene1.Start(1);
        MenuControl esc = EscMenu();
        GameData.data.permadeath = true;
        Directory.CreateDirectory(Application.dataPath);                // the game's folder, where saving keeps its general.dat
        Transform ships = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Spaceships");
        // Kept inactive, the enemy never acts. Sitting under Spaceships with the player as its
        // target is what makes the quit count as during a fight.
        var enemy = new GameObject("Enemy");                            // an NPC ship that has the player as its target
        enemy.SetActive(false);
        enemy.AddComponent<AIControl>().target = player.transform;
        enemy.transform.SetParent(ships);
        Text warning = GameObject.FindGameObjectWithTag("InfoPanel").transform.Find("Warning").GetComponent<Text>();
        GameData.StartThreadFunctions();

        esc.PrepareQuitToMenu();
        Assert.Contains(Lang.Get(6, 83), warning.text);                // not during a fight
        Assert.Equal("Scene_1", SceneManager.GetActiveScene().name);
        // Destroy takes effect at the end of the frame, so one frame runs before the second try.
        Object.Destroy(enemy);
        Scene1.Frames(1);
        esc.PrepareQuitToMenu();
        Assert.False(esc.transform.Find("QuitConfirmation").gameObject.activeSelf);   // no question asked
        Assert.Equal(Lang.Get(6, 50), esc.InfoText.GetComponentInChildren<Text>().text);   // "saving..."
        Scene1.Frames(2);                                               // two frames later MenuControl.SaveGame, then the way out
        Assert.Contains(Lang.Get(6, 93), warning.text);                 // no save can be written on this Mono (README)
        Assert.Null(GameData.stationsThread);
        Assert.Null(GameData.data);
        Assert.False(GameManager.instance.inGame);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Empty(PlayerLoop.exceptions);
    }

    // The player's ship destroyed: 1.5 s later the death panel; in a permadeath game its RIP panel, and the game's saves go
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ThePlayersDeathShowsTheDeathPanelAndEndsAPermadeathGameForGood(bool permadeath)
    {
        SpaceShip ship = Scene1.Start(1);
        EscMenu();
        GameData.data.permadeath = permadeath;
        string[] saves = SlotFiles();
        Directory.SetCurrentDirectory(Path.GetTempPath());              // the game's folder: the RIP panel's screenshot goes there
        ship.currHP = ship.baseHP;                                      // a sound ship, as GameLauncher starts it
        Transform death = GameObject.FindGameObjectWithTag("EscMenu").transform.Find("DeathPanel");
        GameObject hud = GameObject.FindGameObjectWithTag("PlayerUI");

        // IgnoreShields lets the whole hit reach the hull at once.
        ship.Apply_Damage(100000, TDamage.baseNone, DamageType.IgnoreShields, Vector3.zero, null, WeaponImpact.normal);
        Assert.False(ship.GetComponent<PlayerControl>().alive);
        // At 60 frames a second, 60 frames is 1 s: the ship is gone but the 1.5 s delay has not
        // run out.
        Scene1.Frames(60);
        Assert.False(ship);                                             // destroyed
        Assert.False(death.gameObject.activeSelf);
        // 100 frames in all is about 1.67 s, past the 1.5 s delay.
        Scene1.Frames(40);
        Assert.True(death.gameObject.activeSelf);
        Assert.False(hud.activeSelf);
        Assert.Contains(Lang.Get(0, 23), death.Find("Title").GetComponent<Text>().text);
        Assert.Equal(!permadeath, death.Find("BtnLoad").gameObject.activeSelf);   // load the last save, or nothing to load
        Assert.Equal(permadeath, death.Find("RIPPanel").gameObject.activeSelf);
        if (permadeath) Assert.Equal("Ann", death.Find("RIPPanel/TextName").GetComponent<Text>().text);
        // A permadeath death deletes all four of the slot's files, while an ordinary death keeps
        // them.
        Assert.All(saves, f => Assert.Equal(!permadeath, File.Exists(f)));
        Assert.Empty(PlayerLoop.exceptions);
    }
}
