using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Saves: BinaryFormatter files under Application.dataPath/../Save_Data; the menu loads them (MenuControl.LoadGame -> GameData.LoadGame).
// GameData.SaveGame starts with GetGameData, which reads the in-game player ship (scene Scene_1) and is not headless; the
// game is written here by GameData.SaveMainFile, which serializes the same GameData.data with the same BinaryFormatter.
public class SaveLoadTests : GameTest
{
    // The game keeps System.Random fields in its save data (GameDataInfo.baseRand, Station.genRand...); Debian's Mono 6.8
    // does not mark System.Random serializable and refuses any type that declares such a field, even left null, so
    // BinaryFormatter can neither write nor read a GameDataInfo here. The game code is not rewritten for this runtime
    // (see README); the round trip runs where Random is serializable, as on Unity's Mono.
    [Fact(Skip = "System.Random is not serializable on Debian's Mono 6.8: no save can be written here")]
    public void ASavedGameLoadsBackFromTheMenu()
    {
        NewGameTests.NoSaves();
        MenuTests.Menu().NewGame(new NewGameSetup { charName = "Ann", shipID = 2, startingCredits = 250, galaxySize = 10 });
        GameDataInfo saved = GameData.data;
        saved.savedVersion = GameData.currVersion;                      // as GetGameData stamps it
        Directory.CreateDirectory(Application.dataPath + GameData.saveFolderName);
        GameData.tempString = GameData.fullSaveGamePath;
        GameManager.instance.GetComponent<GameData>().SaveMainFile();

        GameData.data = null;                                           // back to the main menu, as QuitToMainMenu leaves it
        PChar.Char = null;
        MenuTests.Menu().LoadGame();

        GameDataInfo d = GameData.data;
        Assert.NotSame(saved, d);
        Assert.Same(d.character, PChar.Char);
        Assert.Same(d.stationList, StationSystem.stationList);
        Assert.Equal("Ann", PChar.Char.name);
        Assert.Equal(250f, d.credits);
        Assert.Equal(2, d.spaceShipData.shipModelID);
        Assert.Equal(saved.spaceShipData.weapons.Select(w => w.weaponIndex), d.spaceShipData.weapons.Select(w => w.weaponIndex));
        Assert.Equal(saved.spaceShipData.equipments.Select(e => e.equipmentID), d.spaceShipData.equipments.Select(e => e.equipmentID));
        Assert.Equal(saved.sectors.Select(s => s.x * 1000 + s.y), d.sectors.Select(s => s.x * 1000 + s.y));
        Assert.Equal(saved.stationList.Select(s => s.sectorIndex), d.stationList.Select(s => s.sectorIndex));
        Assert.Equal(saved.currentSectorIndex, d.currentSectorIndex);
        Assert.Equal(saved.galaxy.size, d.galaxy.size);
        Assert.Equal(saved.factionsData.Select(f => f.mainQuadrant.x * 100 + f.mainQuadrant.y), d.factionsData.Select(f => f.mainQuadrant.x * 100 + f.mainQuadrant.y));
        Assert.Equal(67, d.weaponList.Count);
        Assert.Equal("Scene_1", SceneManager.GetActiveScene().name);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void MissingOrBrokenSaveFilesAndAFailedSaveLeaveThingsAsTheyWere()
    {
        NewGameTests.NoSaves();
        GameData.data = null;                                                     // at the main menu, no game running
        MenuControl menu = MenuTests.Menu();
        var gd = GameManager.instance.GetComponent<GameData>();
        GameData.gameFileIndex = 1;
        GameData.SetSaveType(GameData.SaveType.Manual);
        Assert.Equal("ERROR ON INFO FILE.", gd.GetSaveGameInfo().charName);      // no info file: the slot shows an error
        Directory.CreateDirectory(Application.dataPath + GameData.saveFolderName);
        using (FileStream f = File.Create(GameData.fullSaveInfoPath))               // an info file as SaveGame writes it
            new BinaryFormatter().Serialize(f, new SaveFileInfo { charName = "Ann", level = 3, credits = 250, shipModelID = 2 });
        SaveFileInfo read = gd.GetSaveGameInfo();
        Assert.Equal(("Ann", 3, 250f, 2), (read.charName, read.level, read.credits, read.shipModelID));
        Assert.Equal(File.GetLastWriteTime(GameData.fullSaveInfoPath), read.lastSaveDateTime);   // no date in it: the file's
        File.WriteAllText(GameData.fullSaveInfoPath, "not a save");
        SaveFileInfo info = gd.GetSaveGameInfo();                                 // unreadable info file: the same
        Assert.Equal("ERROR ON INFO FILE.", info.charName);
        Assert.Equal(-1, info.level);

        Assert.False(gd.LoadGame());                                              // no save file: nothing loads
        menu.LoadGame();
        Assert.Null(GameData.data);
        Assert.NotEqual("Scene_1", SceneManager.GetActiveScene().name);

        File.WriteAllText(GameData.fullSaveGamePath, "previous save");
        Assert.False(gd.SaveGame());                                              // no game running: every try fails
        Assert.Equal("previous save", File.ReadAllText(GameData.fullSaveGamePath));
        Assert.False(File.Exists(GameData.tempSaveGamePath));
    }
    // The load panel's slot asks through the confirm dialog (UI/ConfirmLoadGame) which of its saves to load: with both a
    // manual and an autosave it shows both, the most recent marked; with one alone it loads that one without asking.
    // (The load itself, MenuControl.LoadGame, is ASavedGameLoadsBackFromTheMenu's: no save can be read on this Mono.)
    [Fact]
    public void ASaveSlotLoadsThroughItsConfirmDialog()
    {
        NewGameTests.NoSaves();
        MenuControl menu = MenuTests.Menu();
        var slot = MenuTests.Make(menu.transform, "LoadPanel/Viewport/Content/Slot/Panel/HoverPanel").transform.Find("LoadPanel/Viewport/Content/Slot").gameObject.AddComponent<LoadGameSlot>();
        PlayerLoop.RunFrame();
        slot.gameFileIndex = 1;
        Directory.CreateDirectory(Application.dataPath + GameData.saveFolderName);
        GameData.gameFileIndex = 1;
        GameData.SetSaveType(GameData.SaveType.Manual);
        File.WriteAllText(GameData.fullSaveGamePath, "not a save");
        GameData.SetSaveType(GameData.SaveType.Automatic);
        File.WriteAllText(GameData.fullSaveGamePath, "not a save");
        using (FileStream f = File.Create(GameData.fullSaveInfoPath))
            new BinaryFormatter().Serialize(f, new SaveFileInfo { charName = "Ann", recentSaveType = 1 });

        slot.CallLoadGame();
        var dialog = menu.GetComponentInChildren<ConfirmLoadGameDialog>();
        Transform panel = dialog.transform.Find("Panel");
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(Lang.Get(0, 415), panel.Find("BtnNormalSave/Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.StartsWith(Lang.Get(0, 416) + ColorSys.infoText2, panel.Find("BtnAutoSave/Text").GetComponent<UnityEngine.UI.Text>().text);   // the most recent
        dialog.CallLoadGame(1);                                         // its autosave button
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal("_Auto", GameData.saveType);
        Assert.True(menu.InfoText.activeSelf);                          // "loading...": two frames later MenuControl.LoadGame
        File.Delete(GameData.fullSaveGamePath);                         // the manual save alone: loaded without asking
        slot.CallLoadGame();
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal("", GameData.saveType);
        Assert.True(menu.InfoText.activeSelf);
        Assert.Empty(PlayerLoop.exceptions);
    }
}
