using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Saves: BinaryFormatter files under Application.dataPath/../Save_Data; the menu loads them (MenuControl.LoadGame -> GameData.LoadGame)
// and its load panel's slot deletes them (LoadGameSlot.CallDeleteGame -> MenuControl.DeleteSaveGame).
// No whole game can be written or read on Debian's Mono (System.Random in the save data is not serializable there: README).
public class SaveLoadTests : GameTest
{
    [Fact]
    public void MissingOrBrokenSaveFilesAndAFailedSaveLeaveThingsAsTheyWere()
    {
        NewGameTests.NoSaves();
        GameData.data = null;                                                     // at the main menu, no game running
        MenuControl menu = MenuTests.Menu();
        var gd = GameManager.instance.GetComponent<GameData>();
        // The full*Path properties follow gameFileIndex and the save type, so both are set before
        // any path is read.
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
        // A failed read shows as level -1 alongside the error name.
        Assert.Equal(-1, info.level);

        Assert.False(gd.LoadGame());                                              // no save file: nothing loads
        menu.LoadGame();
        Assert.Null(GameData.data);
        Assert.NotEqual("Scene_1", SceneManager.GetActiveScene().name);

        // A failed save must neither overwrite the previous save nor leave a temp file behind.
        File.WriteAllText(GameData.fullSaveGamePath, "previous save");
        Assert.False(gd.SaveGame());                                              // no game running: every try fails
        Assert.Equal("previous save", File.ReadAllText(GameData.fullSaveGamePath));
        Assert.False(File.Exists(GameData.tempSaveGamePath));
    }

    // The load panel's slot asks through the confirm dialog (UI/ConfirmLoadGame) which of its saves to load: with both a
    // manual and an autosave it shows both, the most recent marked; with one alone it loads that one without asking.
    // (The load itself, MenuControl.LoadGame, stops there: no save can be read on this Mono, see README.)
    [Fact]
    public void ASaveSlotLoadsThroughItsConfirmDialog()
    {
        NewGameTests.NoSaves();
        MenuControl menu = MenuTests.Menu();
        var slot = MenuTests.Make(menu.transform, "LoadPanel/Viewport/Content/Slot/Panel/HoverPanel").transform.Find("LoadPanel/Viewport/Content/Slot").gameObject.AddComponent<LoadGameSlot>();
        // One frame lets the new slot start before its gameFileIndex is set.
        PlayerLoop.RunFrame();
        slot.gameFileIndex = 1;
        Directory.CreateDirectory(Application.dataPath + GameData.saveFolderName);
        GameData.gameFileIndex = 1;
        GameData.SetSaveType(GameData.SaveType.Manual);
        // The same property names the manual file here and the autosave after the type changes.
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
        // The autosave sets saveType to "_Auto", and the manual save sets it to "".
        Assert.Equal("_Auto", GameData.saveType);
        Assert.True(menu.InfoText.activeSelf);                          // "loading...": two frames later MenuControl.LoadGame
        // saveType is still "_Auto" here, so this deletes the autosave and leaves the manual save.
        File.Delete(GameData.fullSaveGamePath);                         // the manual save alone: loaded without asking
        slot.CallLoadGame();
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal("", GameData.saveType);
        Assert.True(menu.InfoText.activeSelf);
        Assert.Empty(PlayerLoop.exceptions);
    }

    // The load panel lists a slot per save; a slot's delete button removes that slot's files (manual, auto, info, backup),
    // leaves the other slots' and lists the saves again.
    [Fact]
    public void ASaveSlotDeletesItsFilesAndKeepsTheOthers()
    {
        NewGameTests.NoSaves();
        MenuControl menu = MenuTests.Menu();
        Transform panel = MenuTests.Make(menu.transform, "LoadPanel/Viewport/Content:UnityEngine.RectTransform").transform.Find("LoadPanel");
        panel.gameObject.SetActive(false);                              // closed, as the menu's Start leaves it
        var load = panel.gameObject.AddComponent<LoadGameControl>();
        load.gamesPanel = panel.Find("Viewport/Content");
        load.loadGameSlot = Scene1.Template("LoadGameSlot", "Panel/HoverPanel Panel/GameName:Text Panel/ShipPortrait/Frame/Image:Image " +
            "Panel/DifficultyImage/Image:Image Panel/GameVersion:Text Panel/GameMode:Text Panel/TimePlayed:Text");
        load.loadGameSlot.AddComponent<LoadGameSlot>();
        menu.loadGamePanelGO = panel.gameObject;
        Directory.CreateDirectory(Application.dataPath + GameData.saveFolderName);
        // Slot 2 has all four kinds of file, so the delete is checked on each kind, while slot 1
        // shows that other slots are left alone.
        string[] ann = { "01.dat", "01_Info.dat" }, bo = { "02.dat", "02_Auto.dat", "02_Info.dat", "02_Bkp.dat" };
        foreach (string f in ann.Concat(bo)) File.WriteAllText(GameData.shortSaveGamePath + f, "");
        foreach (var (index, name) in new[] { (1, "Ann"), (2, "Bo") })
            using (FileStream f = File.Create(GameData.shortInfoGamePath + index.ToString("00") + "_Info.dat"))
                new BinaryFormatter().Serialize(f, new SaveFileInfo { charName = name, shipModelID = 1 });

        menu.OpenLoadGameDialog();                                      // the menu's load button
        PlayerLoop.RunFrame();
        LoadGameSlot[] Shown() => load.gamesPanel.GetComponentsInChildren<LoadGameSlot>().Where(s => s.gameObject.activeSelf).ToArray();
        // Sorted before comparing because the panel's order is not part of the check.
        Assert.Equal(new[] { 1, 2 }, Shown().Select(s => s.gameFileIndex).OrderBy(i => i));
        Shown().Single(s => s.gameFileIndex == 2).CallDeleteGame();     // Bo's delete button
        Assert.All(bo, f => Assert.False(File.Exists(GameData.shortSaveGamePath + f)));
        Assert.All(ann, f => Assert.True(File.Exists(GameData.shortSaveGamePath + f)));
        LoadGameSlot left = Shown().Single();                           // the panel lists the saves again
        Assert.Equal(1, left.gameFileIndex);
        Assert.StartsWith("<b>Ann</b>", left.transform.Find("Panel/GameName").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Empty(PlayerLoop.exceptions);
    }
}
