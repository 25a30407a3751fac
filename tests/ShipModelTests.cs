using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The ship models (Resources/Ship Models/ShipModelNN, loaded by ShipDB up to the first missing number) that the game reaches
// by id: the ship a deed unlocks for later games (GenData, Application.dataPath/general.dat).
public class ShipModelTests : GameTest
{
    // the game starts: GenData reads general.dat again on first use
    static void NewRun() { typeof(GenData).GetField("generalData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); }

    [Fact]
    public void TheShipADeedUnlocksIsKeptInTheGeneralFileAfterASavesFlush()
    {
        Directory.CreateDirectory(Application.dataPath);
        File.Delete(Application.dataPath + "/general.dat");
        File.Delete(Application.dataPath + "/general_Bkp.dat");
        NewRun();
        NewGameTests.Manager();                                                  // SoundSys plays on its audio sources
        Transform canvas = MenuTests.Make(new GameObject("MainCanvas") { tag = "MainCanvas" }.transform, "SidePanel Tooltip").transform;
        canvas.Find("Tooltip").gameObject.AddComponent<Tooltip>();
        var side = canvas.Find("SidePanel").gameObject.AddComponent<SidePanelControl>();
        side.sidePanelPerk = MenuTests.Make(new GameObject("SidePanelPerk").transform, "Title:Text BG2 Placement");
        side.perkGO = MenuTests.Make(new GameObject("Perk").transform, "Image:Image BG:Image ShipBG BGHardcore");
        side.perkGO.AddComponent<PerkControl>();
        GameData.data = new GameDataInfo { perkUnlocks = true };
        PChar.Char = new PlayerCharacter("Ann");

        // PlayerDeeds: the fifth boss beaten in a yacht or shuttle acquires its perk first, and perks live in Steam
        System.Exception e = Record.Exception(() => new PlayerDeeds().Set("DefeatedBossWithYachtOrShuttle", 5));
        Assert.Contains("PerkDB.Get", e.StackTrace);
        GenData.UnlockShip(68);                                                  // the deed's unlock
        Assert.Equal(1, canvas.Find("SidePanel").childCount);                   // the side panel shows the ship
        GenData.FlushTempStuff();                                                // as each save does (MenuControl.SaveGame)

        NewRun();
        Assert.Equal(new[] { 6, 8, 11, 53, 68 }, GenData.GetUnlockedShips().ToArray().OrderBy(i => i));   // the starting ships and 68
        Assert.Empty(PlayerLoop.exceptions);
    }
}
