using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The ship models (Resources/Ship Models/ShipModelNN, loaded by ShipDB up to the first missing number) that the game reaches
// by id: the ship a deed unlocks for later games (GenData, Application.dataPath/general.dat), the carrier model whose hangar
// launches ships, the prize ship of the first cutscene; and the NPC ships GameManager's spawners pick by class, faction and power.
public class ShipModelTests : GameTest
{
    // a base object of the game scene (a prefab there): the NPC ship prefab (Ships/SpaceShip) with the AI of type T in place of
    // AIControl, before the SpaceShip as there (it wakes first); asleep under an inactive holder
    public static GameObject Base<T>() where T : MonoBehaviour
    {
        // The holder is inactive, so the copy made under it never wakes while its components are
        // swapped.
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var prefab = Resources.Load<GameObject>("Ships/SpaceShip");
        // A copy is edited, so the loaded prefab keeps its own AIControl and SpaceShip.
        GameObject go = Object.Instantiate(prefab, holder.transform);
        go.name = typeof(T).Name;
        Object.Destroy(go.GetComponent<AIControl>());
        Object.Destroy(go.GetComponent<SpaceShip>());
        // Unity's Destroy takes effect only at the end of a frame. This frame removes the old
        // components before the new ones are added.
        PlayerLoop.RunFrame();
        // T goes on before SpaceShip, so it comes first in the component order.
        go.AddComponent<T>();
        var ss = go.AddComponent<SpaceShip>();
        // These are public instance fields declared in the game's own assembly, including
        // inherited ones, but not Unity's. Reference values are shared with the prefab's
        // SpaceShip, not cloned.
        foreach (FieldInfo f in typeof(SpaceShip).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.DeclaringType.Assembly == typeof(SpaceShip).Assembly) f.SetValue(ss, f.GetValue(prefab.GetComponent<SpaceShip>()));
        // A new list replaces the one shared with the prefab by the copy above.
        ss.loots = new List<LootStruct> { new LootStruct() };
        return go;
    }

    // the game starts: GenData reads general.dat again on first use
    static void NewRun() { typeof(GenData).GetField("generalData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); }

    [Fact]
    public void TheShipADeedUnlocksIsKeptInTheGeneralFileAfterASavesFlush()
    {
        // Both the general file and its backup go, so nothing from an earlier run can supply an
        // unlock.
        Directory.CreateDirectory(Application.dataPath);
        File.Delete(Application.dataPath + "/general.dat");
        File.Delete(Application.dataPath + "/general_Bkp.dat");
        // The cache is cleared after the files are deleted, so the run starts from an empty
        // general file.
        NewRun();
        GameData gd = NewGameTests.Manager();                                    // SoundSys plays on its audio sources
        Transform canvas = MenuTests.Make(new GameObject("MainCanvas") { tag = "MainCanvas" }.transform, "SidePanel Tooltip:Tooltip PerkHolder SideInfo:Image SideInfo/0/Text:Text SideInfo/0:SideInfoSlot").transform;
        canvas.Find("PerkHolder").tag = "PerkHolder";                           // where the perks panel opens
        var side = canvas.Find("SidePanel").gameObject.AddComponent<SidePanelControl>();
        side.sidePanelPerk = Scene1.Template("SidePanelPerk", "Title:Text BG2 Placement");
        side.perkGO = Scene1.Template("Perk", "Image:Image BG:Image ShipBG BGHardcore");
        side.perkGO.AddComponent<PerkControl>();
        var setup = new NewGameSetup { charName = "Ann" };
        gd.NewGame(setup); gd.GetPredefinedData(); gd.CreateDefaultChar(setup);   // a new game's character (MenuControl.NewGame)
        GameData.data.perkUnlocks = true;

        // PlayerDeeds: the fifth boss beaten in a yacht or shuttle acquires its perk, unlocks ship 68 and flushes it
        PerkTests.LoadPerksBehindTheCheck(true);                                 // perks live behind Steam
        // finally puts the Steam check back even if Set throws.
        try { new PlayerDeeds().Set("DefeatedBossWithYachtOrShuttle", 5); }
        finally { PerkTests.LoadPerksBehindTheCheck(false); }
        Assert.True(PChar.HasPerk(209));
        Assert.Equal(2, canvas.Find("SidePanel").childCount);                   // the side panel shows the perk and the ship

        // The cache is dropped again, so the unlocked ships below are read back from general.dat.
        // This shows the unlock was flushed to disk, not just held in memory.
        NewRun();
        // The ids are sorted, so the order they are stored in does not matter.
        Assert.Equal(new[] { 6, 8, 11, 53, 68 }, GenData.GetUnlockedShips().ToArray().OrderBy(i => i));   // the starting ships and 68
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void ACarrierModelGetsItsHangarAndLaunchesTheShipDockedInIt()
    {
        GameManager gm = Combat.World();
        gm.mercenaryBaseObj = Base<AIMercenary>();
        SpaceShipData data = Combat.Data(new[] { 0 }, 14);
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
        // The launch happens over later frames, not inside AddToLaunchQueue.
        PlayerLoop.Run(40);
        // The Base<AIMercenary> copy sits under an inactive holder, so only the launched ship is
        // active.
        AIMercenary launched = PlayerLoop.sceneObjects.Select(g => g.GetComponent<AIMercenary>()).Single(a => a != null && a.gameObject.activeInHierarchy);
        Assert.Same(merc, launched.aiMercChar);
        Assert.Same(carrier.transform, launched.guardTarget);
        Assert.Same(cc, launched.carrier);
        Assert.NotNull(launched.transform.Find("ShipModel/ShipModel06"));
        Assert.False(merc.hangarDocked);
        Assert.False(cc.RemoveDockedShip(merc));                                 // it left the hangar
        Assert.Empty(PlayerLoop.exceptions);
    }

    /// <summary>
    /// The name must match a private field or method. A renamed member makes GetField or GetMethod
    /// return null and the call throw.
    /// </summary>
    static void Set(GameManager gm, string field, object value) { typeof(GameManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gm, value); }
    /// <summary>
    /// Invoke wraps anything the method throws in a TargetInvocationException.
    /// </summary>
    static void Call(GameManager gm, string method, params object[] args) { typeof(GameManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gm, args); }

    [Fact]
    public void NpcShipsOfSeveralFactionsAndClassesSpawnThroughTheGameManagersSpawnersConfigured()
    {
        GameManager gm = Combat.World();
        Transform tempObjects = GameObject.FindGameObjectWithTag("TempObjects").transform;
        MenuTests.Make(tempObjects, "Spaceships");
        MenuTests.Make(new GameObject("MainCanvas") { tag = "MainCanvas" }.transform, "HPBars");   // the ships' HP bars go in its first child
        NewGameTests.Art(gm);
        var gd = gm.GetComponent<GameData>();
        var setup = new NewGameSetup { charName = "Ann", shipID = 1, galaxySize = 10 };
        gd.NewGame(setup);                                                       // MenuControl.NewGame, seeded
        // These are seeded after NewGame and before the galaxy is made, so the galaxy and the
        // spawns draw the same sequence every run.
        GameData.rand = new System.Random(18); GameData.itemRandom = new System.Random(18);
        GameData.data.baseRand = new System.Random(18); GameData.data.blueprintRand = new System.Random(18);
        gd.GetPredefinedData(); gd.CreateDefaultChar(setup); gd.CreateGalaxy();
        TSector sector = GameData.data.sectors.Where(s => s.factionControl > 0).OrderByDescending(s => s.level).First();
        GameData.data.currentSectorIndex = GameData.data.sectors.IndexOf(sector);   // the player goes there (GameData.GoToSector)
        // GenerateSectorData runs only for a sector that has not been generated yet.
        if (!sector.generated) sector.GenerateSectorData(2);
        gm.spaceShipBaseObj = Resources.Load<GameObject>("Ships/SpaceShip");
        gm.mercenaryBaseObj = Base<AIMercenary>();
        gm.sentinelBaseObj = Base<AISentinel>();
        gm.demoShipObj = Base<AIDemoControl>();
        var player = new GameObject("Player") { tag = "Player" };               // the player's ship as far as the spawners read it
        // The player object stays inactive, so its PlayerControl and SpaceShip never wake. Its
        // stats are set by hand below.
        player.SetActive(false);
        player.AddComponent<PlayerControl>().mercenaries = new List<Transform>();
        var playerShip = player.AddComponent<SpaceShip>();
        playerShip.stats = new ShipStats(playerShip);
        gm.Player = player;                                                      // as SetupGame / PrepareNormalGame set them for the sector
        Set(gm, "currSector", sector);
        Set(gm, "spaceshipsGroup", tempObjects.Find("Spaceships"));

        Call(gm, "PopulateSector", false, false, false);                        // the sector's traffic, as it starts
        Call(gm, "SpawnSentinel", new Vector3(80, 0, 0), 6, sector.level, null);   // a Tecnomancer station's sentinel
        gm.SpawnDemoShip(new Vector3(0, 0, 500), 30, 4, (sbyte)1, null);        // the menu demo
        // One frame lets the new ships wake before they are read.
        PlayerLoop.RunFrame();

        SpaceShip[] ships = tempObjects.Find("Spaceships").GetComponentsInChildren<SpaceShip>();
        // The +2 is the sentinel and the demo ship. At least that many ships are required, not
        // exactly that many.
        Assert.True(ships.Length >= sector.GetSectorShipDensity() + 2);
        foreach (SpaceShip ss in ships)
        {
            AICharacter c = ss.GetComponent<AIControl>().Char;
            ShipModelData model = ShipDB.GetModel(ss.shipData.shipModelID);
            Assert.Contains((TFaction)c.factionIndex, model.factions);                // a model of its faction
            // The id is padded to two digits: model 6 is "ShipModel06", model 83 is "ShipModel83".
            Assert.Equal("ShipModel" + model.id.ToString("00"), ss.transform.Find("ShipModel").GetChild(0).name);
            Assert.NotEmpty(ss.weapons);                                           // ConfigureAI armed and equipped it
            Assert.Contains(ss.shipData.equipments, e => EquipmentDB.GetEquipment(e.equipmentID).type == EquipType.Impulse);
            Assert.True(ss.currHP > 0 && ss.currHP == ss.baseHP);
        }
        Assert.Single(ships, s => s.GetComponent<AISentinel>() && s.GetComponent<AIControl>().Char.factionIndex == 6);
        Assert.Single(ships, s => s.GetComponent<AIDemoControl>() && s.GetComponent<AIControl>().Char.factionIndex == 4);
        Assert.True(ships.Select(s => s.GetComponent<AIControl>().Char.factionIndex).Distinct().Count() >= 3);
        Assert.True(ships.Select(s => s.shipClass).Distinct().Count() >= 3);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void TheCutscenesPrizeShipIsBuiltInTheNextPlayScene()
    {
        Scene1.Start(2);
        GameManager gm = GameManager.instance;
        gm.PrepareCutScene(1);                                                   // the special quest's event: CutScene_1
        Assert.Equal("CutScene_1", SceneManager.GetActiveScene().name);
        SpaceShipData d = GameData.data.spaceShipData;
        Assert.Equal(83, d.shipModelID);
        Assert.Contains(d.cargo, c => c.itemType == 1 && c.stockStationID == -3);   // the old weapons and gear wait in storage
        Assert.Contains(d.cargo, c => c.itemType == 2 && c.stockStationID == -4);

        SceneManager.LoadScene("Scene_1");                                       // CutSceneControl.LoadScene, at its end
        SpaceShip ss = Scene1.Scene();
        Assert.NotNull(ss.transform.Find("ShipModel/ShipModel83"));              // the prize ship
        Assert.Equal(ShipDB.GetModel(83).shipClass, (ShipClassLevel)ss.shipClass);
        Assert.Equal(new[] { 11 }, ss.weapons.Select(w => w.wRef.index));       // with its prize gear
        Assert.Equal(new[] { 28, 40, 12, 102, 190 }, d.equipments.Select(e => e.equipmentID));
        Assert.True(ss.baseHP >= ShipDB.GetModel(83).hullPoints);
        Assert.Empty(PlayerLoop.exceptions);
    }
}
