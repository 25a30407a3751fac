using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Saves: BinaryFormatter files under Application.dataPath/../Save_Data; the menu loads them (MenuControl.LoadGame -> GameData.LoadGame).
// No whole game can be written or read on Debian's Mono (System.Random in the save data is not serializable there: README).
public class SaveLoadTests : GameTest
{
    [Fact]
    public void MissingOrBrokenSaveFilesAndAFailedSaveLeaveThingsAsTheyWere()
    {
        NewGameTests.NoSaves();
        GameData.data = null;                                                     // no game yet, as when the program starts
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
}
