using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The ship models (Resources/Ship Models/ShipModelNN, loaded by ShipDB up to the first missing number) that the game reaches
// by id: the ship a deed unlocks for later games (GenData, Application.dataPath/general.dat), the carrier model whose hangar
// launches ships; and the NPC ships GameManager's spawners make from its base objects.
public class ShipModelTests : GameTest
{
    // a base object of the game scene (a prefab there): the NPC ship prefab (Ships/SpaceShip) with the AI of type T in place of
    // AIControl, before the SpaceShip as there (it wakes first); asleep under an inactive holder
    public static GameObject Base<T>() where T : AIControl
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var prefab = Resources.Load<GameObject>("Ships/SpaceShip");
        GameObject go = Object.Instantiate(prefab, holder.transform);
        Object.Destroy(go.GetComponent<AIControl>());
        Object.Destroy(go.GetComponent<SpaceShip>());
        PlayerLoop.RunFrame();
        go.AddComponent<T>();
        var ss = go.AddComponent<SpaceShip>();
        foreach (FieldInfo f in typeof(SpaceShip).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.DeclaringType.Assembly == typeof(SpaceShip).Assembly) f.SetValue(ss, f.GetValue(prefab.GetComponent<SpaceShip>()));
        ss.loots = new List<LootStruct> { new LootStruct() };
        return go;
    }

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

    [Fact]
    public void ACarrierModelGetsItsHangarAndLaunchesTheShipDockedInIt()
    {
        GameManager gm = Combat.World();
        gm.mercenaryBaseObj = Base<AIMercenary>();
        SpaceShipData data = Combat.Data(new[] { 0 }, 10, 11, 14);
        data.shipModelID = 61;                                                   // the carrier
        SpaceShip carrier = Combat.NPC(0, data);
        CarrierControl cc = carrier.GetComponent<CarrierControl>();
        Assert.NotNull(cc);
        Assert.Equal(8, cc.hangarSpace);
        Assert.Equal(ShipClassLevel.Yacht, cc.maxShipSize);                      // class 5: up to class 2

        data = Combat.Data(new[] { 0 }, 14);
        data.shipModelID = 6;                                                    // a class 1 ship
        var merc = new AIMercenaryCharacter { name = "Merc", level = 1, factionIndex = 0, shipData = data, hangarDocked = true };
        var corvette = new AIMercenaryCharacter { shipData = new SpaceShipData { shipModelID = 3 } };
        Assert.False(cc.RequestHangarDocking(corvette));                        // too big for this hangar
        Assert.True(cc.RequestHangarDocking(merc));                             // AIMercenary docks as it reaches the carrier
        Assert.True(cc.PerformDocking(merc, ShipDB.GetModel(6)));
        cc.AddToLaunchQueue(merc, null);
        PlayerLoop.Run(40);
        AIMercenary launched = PlayerLoop.sceneObjects.Select(g => g.GetComponent<AIMercenary>()).Single(a => a != null && a.gameObject.activeInHierarchy);
        Assert.Same(merc, launched.aiMercChar);
        Assert.Same(carrier.transform, launched.guardTarget);
        Assert.Same(cc, launched.carrier);
        Assert.NotNull(launched.transform.Find("ShipModel/ShipModel06"));
        Assert.False(merc.hangarDocked);
        Assert.False(cc.RemoveDockedShip(merc));                                 // it left the hangar
        Assert.Empty(PlayerLoop.exceptions);
    }
}
