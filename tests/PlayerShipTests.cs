/*
 * Builds the play scene in code for tests and checks the player's ship in it. Start seeds the
 * random sources, runs the menu's NewGame, sets up the GameManager's FX pools, then calls Scene.
 * Scene assembles the cameras, canvas panels, galaxy map, esc menu and player ship under one
 * inactive root, fills empty serialized fields, and wakes the whole root at once. ShipScreen,
 * Install and Dock set up more state on top of a started game, so they must follow Start. The two
 * tests start a game with ship 1 and check the ship's HUD bar and the ship screen's equipment
 * slots.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The play scene (Scene_1; no scene files exist): what the in-game jobs reach of it, built as the scene holds it and woken
// together as a loaded scene wakes (the cameras and the HUD canvas with its panels, the galaxy map, the esc menu, the
// player's ship), after the menu's NewGame loaded it. Panels that only open on demand stay closed (inactive).
public static class Scene1
{
    /// <summary>
    /// Each RunFrame advances the whole player loop by one frame, so n is a count of frames, and a
    /// count of zero or less runs none.
    /// </summary>
    public static void Frames(int n) { for (int i = 0; i < n; i++) PlayerLoop.RunFrame(); }   // Run stops at the Steam check's Quit

    // as Unity loads a scene's component: its serialized lists, arrays and strings are never null
    static void Serialized(MonoBehaviour m)
    {
        // Climbs from the component's runtime type up to MonoBehaviour, not including it.
        // DeclaredOnly makes each level report only its own fields, so inherited private fields
        // are reached at the level that declares them and no field is handled twice.
        for (System.Type t = m.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && f.GetValue(m) == null)
                {
                    // Only null public or [SerializeField] fields are filled: a string becomes
                    // empty, an array becomes a zero-length array of its element type, and a
                    // List<T> becomes a new empty list. Fields of any other type stay null.
                    if (f.FieldType == typeof(string)) f.SetValue(m, "");
                    else if (f.FieldType.IsArray) f.SetValue(m, System.Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) f.SetValue(m, System.Activator.CreateInstance(f.FieldType));
                }
    }

    // a prefab that the scene names in a field: a template kept aside, as an asset is
    public static GameObject Template(string name, string paths)
    {
        // The template is built under a new root object, so DontDestroyOnLoad below applies to it,
        // since that call acts on root objects.
        var go = MenuTests.Make(new GameObject(name).transform, paths);
        // Kept inactive, so the template's own scripts never wake. Only the copies the scene makes
        // from it run.
        go.SetActive(false);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    // the ship screen (ShipInfo) opened on its equipment tab, with the parts of its window that it reaches
    public static ShipInfo ShipScreen(Inventory inv)
    {
        // Builds the parts of the ship window under the inventory's own object, so the inventory
        // must already exist and be open (CraftingTests.OpenInventory in the test below).
        MenuTests.Make(inv.transform, "ShipInfo:Image ShipInfo/BtnClose ShipDataScreen/Text:Text ShipInfo/ShipView/HelpText ShipInfo/Equipments/TextDelay:Text " +
            "ShipInfo/Equipments/BtnRemove/Text:Text ShipInfo/Equipments/BtnRemoveAll/Text:Text ShipInfo/Equipments/BtnChangeDelay ShipInfo/Equipments/BtnChangeKey " +
            "ShipInfo/Equipments/BtnUpgrade ShipInfo/Equipments/BtnSetup ShipInfo/Equipments/BtnSetControl ShipInfo/Equipments/BtnSetControlAll " +
            "ShipInfo/Equipments/Selection/BtnWeapons/Selection ShipInfo/Equipments/Selection/BtnEquipment/Selection ShipInfo/Equipments/Selection/BtnCrew/Selection");
        inv.transform.Find("ShipInfo/Equipments/Selection/BtnCrew/Image").gameObject.AddComponent<ColorLerpAnimated>();
        var info = inv.GetComponent<ShipInfo>();
        // The slot template is assigned before Open. The equipment tab copies it into
        // ShipInfo/Equipments/ScrollView/Panel, where the second test finds the copies by their
        // EquipmentSlot component.
        info.equipmentSlot = MenuTests.Make(new GameObject("EquipmentSlot").transform, "Button/SelectImage Button/EquipName:UnityEngine.RectTransform:Text Button/Image:Image Button/ButtonName:Text");
        Object.DontDestroyOnLoad(info.equipmentSlot);                               // a prefab: active, so a copy wakes before ShipInfo parents it
        // The Button and the EquipmentSlot are added after the child paths exist, so each copy
        // carries both along with its Button child.
        info.equipmentSlot.transform.Find("Button").gameObject.AddComponent<Button>();
        info.equipmentSlot.AddComponent<EquipmentSlot>();
        // Open must come before SwitchGearMode: the tab is switched on a window that is already
        // open.
        info.Open(0);                                                               // the ship screen
        info.SwitchGearMode(1);                                                     // its equipment tab
        return info;
    }

    // the equipment installed on the player's ship as the inventory installs it, the ship recalculated with its active equipment
    public static void Install(SpaceShip ss, int equipmentID, KeyCode key)
    {
        // The equipment is installed on the game's data first, so the ship's recalculation below
        // finds it.
        GameData.data.InstallEquipment(EquipmentDB.GetEquipment(equipmentID), 1, key);
        // The flag is set before CalculateShip so that the recalculation also rebuilds the ship's
        // active equipment, not only its stats.
        ss.changeActiveEquipment = true;
        ss.GetComponent<PlayerControl>().CalculateShip(true);
    }

    // the station the player is docked at, as StartDockingStation leaves it (its lobby and offers)
    public static DockingUI Dock(Station station)
    {
        // Reaches the docking panel and its sibling Inventory through the tagged canvas that Scene
        // builds. It only works after Scene has run.
        var docking = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("StationDocking").GetComponent<DockingUI>();
        docking.station = station;
        docking.transform.parent.Find("Inventory").GetComponent<Inventory>().currStation = station;
        // Crew for hire is generated only when the station has none yet. Docking twice at one
        // station keeps its first list.
        if (station.crewForHireIDs == null) station.GenerateCrewForHire();
        // Marked docked last, once the station and the inventory's station are both in place.
        docking.playerDocked = true;
        return docking;
    }

    /// <summary>
    /// Defaults give no start quest and game mode 0. shipID picks the ship NewGame gives the
    /// character, and the first test expects ship 1's model, ShipModel01.
    /// </summary>
    public static SpaceShip Start(int shipID, int startQuestCode = 0, int gameMode = 0)
    {
        // Clears saved games first, so NewGame starts from nothing.
        NewGameTests.NoSaves();
        MenuControl menu = MenuTests.Menu();
        GameData.rand = new System.Random(7);                         // GameData.Awake leaves it unseeded: the galaxy is the same on every run
        menu.NewGame(new NewGameSetup { charName = "Ann", shipID = shipID, startQuestCode = startQuestCode, galaxySize = 10, gameMode = gameMode });
        // Seeded after NewGame because NewGame puts a new data object in GameData.data, so a seed
        // set earlier would land on data that is replaced.
        GameData.data.baseRand = new System.Random(7);
        GameManager gm = GameManager.instance;
        gm.enabled = false;                                           // its frame work (music, autosave, ships arriving) is the sector's, not these jobs'
        gm.gameObject.AddComponent<ColorSys>();
        var fx = new GameObject("FX");                                // the FX pools' object
        fx.AddComponent<ParticleSystem>(); fx.AddComponent<FXControl>();
        fx.SetActive(false);
        Object.DontDestroyOnLoad(fx);
        // Ten pools, one per ObjectType value 0 to 9, all spawning copies of the same inactive FX
        // object. An effect of any type can then be requested without a real effect asset.
        gm.objPool = Enumerable.Range(0, 10).Select(i => new ObjectPoolSystem { objToSpawn = fx, type = (ObjectType)i }).ToArray();
        return Scene();
    }

    // the play scene on the current game's data
    public static SpaceShip Scene()
    {
        // Assumes Start, or an earlier NewGame, has left a GameManager instance and current game
        // data.
        GameManager gm = GameManager.instance;
        var scene = new GameObject("Scene");
        // The root stays inactive while everything is built, so no component under it runs Awake
        // until the single SetActive(true) near the end.
        scene.SetActive(false);
        Transform s = scene.transform;
        // The sun, the second camera, the grid, the containers for spawned objects, and the esc
        // menu's text and panel are all made in this one call.
        MenuTests.Make(s, "Sun:UnityEngine.Light Sun/AmbientLight:UnityEngine.Light SecondaryCamera/Camera:UnityEngine.Camera Grid/Quad:UnityEngine.MeshRenderer " +
            "TempObjects/Spaceships TempObjects/Stations TempObjects/Planets TempObjects/Asteroids TempObjects/AsteroidFields TempObjects/FOW " +
            "TempObjects/DebrisFields TempObjects/BigAsteroids TempObjects/BackgroundAsteroids TempObjects/BackgroundDebrisField TempObjects/Hideouts " +
            "TempObjects/NebulaClouds TempObjects/Other TempObjects/POIs TempObjects/Collectibles TempObjects/Drones TempObjects/FXObjects TempObjects/QuestIcons " +
            "EscMenu/GeneralInfoText/Text:Text EscMenu/Panel");
        // The main camera is built on its own and then parented under the root, so it wakes
        // together with the rest.
        var cam = MenuTests.Make(new GameObject("Main Camera") { tag = "MainCamera" }.transform, "Background:UnityEngine.MeshRenderer");
        cam.transform.SetParent(s);
        cam.AddComponent<Camera>().gameObject.AddComponent<CameraControl>();
        // Tags are set because the scene's scripts and these tests find these objects by tag
        // (FindGameObjectWithTag for MainCanvas and Player).
        s.Find("TempObjects").tag = "TempObjects";
        s.Find("EscMenu").tag = "EscMenu";
        var esc = s.Find("EscMenu").gameObject.AddComponent<MenuControl>();
        // Mode 2 marks this MenuControl as the in-game esc menu. It is disabled and its panel
        // hidden, so it starts closed.
        esc.menuMode = 2;
        esc.enabled = false;                                          // the closed esc menu
        s.Find("EscMenu/Panel").gameObject.SetActive(false);

        // Bars is created before any other canvas child, so it keeps child index 0. The first test
        // reads it with GetChild(0).
        Transform canvas = MenuTests.Make(s, "MainCanvas/Bars").transform.Find("MainCanvas");   // child 0: the ships' bars
        canvas.tag = "MainCanvas";
        canvas.gameObject.AddComponent<CanvasScaler>();
        MenuTests.Make(canvas, "InfoPanel/Text:Text InfoPanel/Warning:Text");
        canvas.Find("InfoPanel").tag = "InfoPanel";
        canvas.Find("InfoPanel").gameObject.AddComponent<InfoPanelControl>();
        MenuTests.Make(canvas, "PlayerUI/Credits/0 PlayerUI/Credits/1:Text PlayerUI/ButtonsPanel/ShortCutPanel PlayerUI/HPBar/0 PlayerUI/HPBar/1 PlayerUI/HPBar/2:Text " +
            "PlayerUI/XPBar/0:Text PlayerUI/XPBar/1 PlayerUI/XPBar/2 PlayerUI/EnergyBar/0 PlayerUI/EnergyBar/1 " +
            "PlayerUI/EnergyBar/2:Text PlayerUI/EnergyBar/3:Text PlayerUI/ShieldBar/0 PlayerUI/ShieldBar/1 " +
            "PlayerUI/ShieldBar/2:Text PlayerUI/ShieldBar/3:Text PlayerUI/InfoText:Text PlayerUI/SteerMode/0:Text PlayerUI/SectorText " +
            "PlayerUI/HeatControl/Panel PlayerUI/HeatControl/ImageShip:Image " +
            "PlayerUI/EnergyControl/Bar0/Text:Text PlayerUI/EnergyControl/Bar0/Img:UnityEngine.RectTransform:RawImage PlayerUI/EnergyControl/Bar1/Text:Text PlayerUI/EnergyControl/Bar1/Img:UnityEngine.RectTransform:RawImage " +
            "PlayerUI/EnergyControl/Bar2/Text:Text PlayerUI/EnergyControl/Bar2/Img:UnityEngine.RectTransform:RawImage Target/TargetText:Text Target/BtnHail BuffIconsBottom " +
            "AimControl/Crosshair Tutorial/Panel/BG:Image Tutorial/Panel/MainText:Text Tutorial/Panel/Tittle:Text Tutorial/Panel/ShowToggle:Toggle Tutorial/Panel/PauseToggle:Toggle temp MinimapTemp/Objects:Image MinimapTemp/CustomWaypointTrigger:Image MinimapTemp/Buttons MinimapTemp/WaypointArrows MinimapTemp/CustomWaypointArrow " +
            "Scanner/Images Scanner/ScannerText Scanner/SectorMapText:Text Tooltip Tooltip2 Character Dialog InputControl");
        // The fade image sits on the canvas and carries an InterfaceFade.
        MenuTests.Make(canvas, "Fade:Image").transform.Find("Fade").gameObject.AddComponent<InterfaceFade>();
        canvas.Find("PlayerUI").tag = "PlayerUI";
        // Unlike the objects made with Template, the heat slot stays active. It is made a root
        // object so DontDestroyOnLoad can act on it.
        var heatSlot = new GameObject("HeatSlot");                    // the heat panel's slot (a prefab the scene names)
        heatSlot.AddComponent<ColorBlink>().enabled = false;
        new GameObject("HeatMeter").AddComponent<Image>().transform.SetParent(heatSlot.transform);
        Object.DontDestroyOnLoad(heatSlot);
        canvas.Find("PlayerUI").gameObject.AddComponent<PlayerUIControl>().heatSlotObject = heatSlot;
        canvas.Find("AimControl").gameObject.AddComponent<AimControl>();
        canvas.Find("MinimapTemp").gameObject.AddComponent<WaypointMasterControl>();
        // These panels are switched off before their scripts are added. When the root wakes, they
        // stay asleep until something opens them.
        foreach (string closed in new[] { "Tutorial", "Tutorial/Panel", "Tooltip", "Tooltip2", "Dialog", "InputControl" })
            canvas.Find(closed).gameObject.SetActive(false);
        canvas.Find("Tutorial").gameObject.AddComponent<TutorialControl>();
        canvas.Find("Tooltip").gameObject.AddComponent<Tooltip>();
        canvas.Find("Tooltip2").gameObject.AddComponent<Tooltip>();
        // The character window's main panel is hidden and its CharacterScreen disabled, the way a
        // closed window stands.
        MenuTests.Make(canvas, "Character/MainPanel").transform.Find("Character/MainPanel").gameObject.SetActive(false);
        canvas.Find("Character").gameObject.AddComponent<CharacterScreen>().enabled = false;   // the character window: closed
        // Inventory and ShipInfo share one object, which is how ShipScreen gets ShipInfo from the
        // inventory. Both the window and its ShipInfo child start inactive.
        MenuTests.Make(canvas, "Inventory/ShipInfo").transform.Find("Inventory").gameObject.SetActive(false);   // closed: set up when first opened
        canvas.Find("Inventory/ShipInfo").gameObject.SetActive(false);
        canvas.Find("Inventory").gameObject.AddComponent<Inventory>();
        canvas.Find("Inventory").gameObject.AddComponent<ShipInfo>();
        canvas.Find("Dialog").gameObject.AddComponent<NPCDialog>();
        canvas.Find("InputControl").gameObject.AddComponent<EquipInputControl>();

        // Docking, lobby and market panels are made in this order so that the market is child 2 of
        // StationDocking.
        MenuTests.Make(canvas, "StationDocking/DockingPanel StationDocking/LobbyPanel StationDocking/MarketPanel");   // the market is child 2
        canvas.Find("StationDocking/MarketPanel").gameObject.AddComponent<Market>().enabled = false;   // closed
        MenuTests.Make(canvas, "StationDocking/DockingPanel/BtnMarket StationDocking/DockingPanel/LblStationName:Text StationDocking/DockingPanel/LblFaction:Text StationDocking/DockingPanel/LblLevel:Text " +
            "StationDocking/MarketPanel StationDocking/CraftingPanel " +
            "StationDocking/LobbyPanel/MainButtons/RepairPanel/FullPriceText:Text StationDocking/LobbyPanel/MainButtons/RepairPanel/10PriceText:Text " +
            "StationDocking/LobbyPanel/MainButtons/MissionsBtn StationDocking/LobbyPanel/MainButtons/AcademyBtn StationDocking/LobbyPanel/MainButtons/ContactsBtn " +
            "StationDocking/LobbyPanel/Missions/Panel StationDocking/LobbyPanel/Academy/Panel StationDocking/LobbyPanel/Contacts/Panel");
        // DockingUI is added once all its panels exist. Its three slot templates are set before
        // the root wakes.
        var docking = canvas.Find("StationDocking").gameObject.AddComponent<DockingUI>();
        docking.crewHireSlot = Template("CrewHireSlot", "Name:Text Image:Image Price:Text Requirement:Text");
        docking.crewHireSlot.AddComponent<CrewHireSlot>();
        docking.contactSlot = Template("ContactSlot", "Tittle:Text Price:Text Requirement:Text BtnPurchase:Button BtnPurchase/Text:Text");
        docking.contactSlot.AddComponent<ContactSlot>();
        docking.stationQuestSlot = Template("QuestSlot", "Button/QuestName:Text Button/Requirement:Text Button/LevelText:Text Button/ImageKind:Image Button/ImageRank1 Button/ImageRank2");
        docking.stationQuestSlot.AddComponent<StationQuestSlot>();
        // SideInfo gets two message slots, 0 and 1.
        MenuTests.Make(canvas, "SideInfo:UnityEngine.RectTransform:Image SideInfo/0/Text:Text SideInfo/1/Text:Text");   // the side messages
        // Iterating a Transform visits only its direct children, so only the numbered slots get a
        // SideInfoSlot, not their Text children.
        foreach (Transform slot in canvas.Find("SideInfo")) slot.gameObject.AddComponent<SideInfoSlot>();
        var side = MenuTests.Make(canvas, "SidePanel").transform.Find("SidePanel").gameObject.AddComponent<SidePanelControl>();   // unlock notices
        side.sidePanelPerk = Template("SidePanelPerk", "Title:Text BG2 Placement");
        side.perkGO = Template("Perk", "Image:Image BG:Image ShipBG BGHardcore");
        side.perkGO.AddComponent<PerkControl>();

        // The fleet window with its behavior dropdowns and toggles. Each dropdown and toggle path
        // carries its UI component.
        MenuTests.Make(canvas, "FleetControl/Panel/Title:Text FleetControl/Panel/Buttons/BtnDistance/Text:Text FleetControl/Panel/Panel/Content " +
            "FleetControl/Panel/BG:Image FleetControl/HintPanel/Text:Text FleetControl/Behavior/Title:Text FleetControl/Behavior/LaunchKey:Text " +
            "FleetControl/Behavior/DockKey:Text FleetControl/Behavior/RoleDropdown:Dropdown FleetControl/Behavior/FavTacticDropdown:Dropdown " +
            "FleetControl/Behavior/AvoidCollisionDropdown:Dropdown FleetControl/Behavior/EmergencyWarp/Dropdown:Dropdown FleetControl/Behavior/EmergencyWarpImpossible " +
            "FleetControl/Behavior/HangarDock/Dropdown:Dropdown FleetControl/Behavior/HangarDock/AutoLaunchToggle:Toggle FleetControl/Behavior/HangarDockImpossible " +
            "FleetControl/Behavior/AutoDockWhenPlayerDocks:Toggle FleetControl/Behavior/CollectLoot:Toggle");
        // The behavior panel starts hidden, and its control is added while it is inactive.
        canvas.Find("FleetControl/Behavior").gameObject.SetActive(false);
        canvas.Find("FleetControl/Behavior").gameObject.AddComponent<FleetBehaviorControl>();
        canvas.Find("FleetControl").gameObject.AddComponent<FleetControl>();

        // The quest log list and main panel. The last entry builds Cover/Panel directly under the
        // canvas, as a sibling of QuestControl, for the UICoverControl added below.
        MenuTests.Make(canvas, "QuestControl/ListPanel/ScrollView/Panel:UnityEngine.RectTransform QuestControl/MainPanel/ObjectivesPanel QuestControl/MainPanel/ObjectiveTitle " +
            "QuestControl/MainPanel/ChooseRewardsPanel QuestControl/MainPanel/FixedRewardsPanel QuestControl/MainPanel/AbandonPanel " +
            "QuestControl/MainPanel/QuestTitle:Text QuestControl/MainPanel/QuestLevel:Text QuestControl/MainPanel/MainText:Text " +
            "QuestControl/MainPanel/MainButtons/BtnPositive QuestControl/MainPanel/MainButtons/BtnNegative QuestControl/MainPanel/QuestCompletedText " +
            "QuestControl/MainPanel/TimeToComplete:Text QuestControl/MainPanel:LayoutElement QuestControl/MainPanel/NPC/Image:Image QuestControl/MainPanel/NPC/Name:Text " +
            "QuestControl/MainPanel/RewardTitle:Text QuestControl/MainPanel/BG QuestControl/MainPanel/MainButtons/BtnPositive/Text:Text " +
            "QuestControl/MainPanel/MainButtons/BtnNegative/Text:Text Cover/Panel:Image");
        canvas.Find("Cover").gameObject.AddComponent<UICoverControl>();
        canvas.Find("QuestControl").gameObject.AddComponent<QuestControl>();

        // The galaxy map hangs under the scene root, not the canvas. It has its own camera and
        // canvas, and the returned root's GalaxyMap child is looked up.
        Transform map = MenuTests.Make(s, "GalaxyMap/Objects/Temp GalaxyMap/Objects/QuestIcons GalaxyMap/Objects/SensorRange GalaxyMap/Objects/JumpRange " +
            "GalaxyMap/Objects/Stars:UnityEngine.ParticleSystem GalaxyMap/Camera/BG:UnityEngine.MeshRenderer GalaxyMap/Canvas/JumpPanel/BtnWarp/Text:Text GalaxyMap/Canvas/NotePanel GalaxyMap/Canvas/Temp GalaxyMap/Canvas/SectorInfo/TittleText:Text " +
            "GalaxyMap/Canvas/SectorInfo/MainText:Text GalaxyMap/Canvas/SectorInfo/Note/Text:Text GalaxyMap/Canvas/JumpPanel/BtnWarp/Cost/Text:Text GalaxyMap/Canvas/JumpPanel/JumpText:Text GalaxyMap/Canvas/JumpPanel/NoDriveText:Text " +
            "GalaxyMap/Canvas/JumpPanel/BtnWarp GalaxyMap/Canvas/Tooltip/Text1:Text GalaxyMap/Canvas/Tooltip/Text2:Text GalaxyMap/Canvas/Tooltip/LevelText:Text " +
            "GalaxyMap/Canvas/Tooltip/CoordsText:Text GalaxyMap/Canvas/ToggleShowSectorLevel:Toggle GalaxyMap/Canvas/FactionInfluenceText:Text " +
            "GalaxyMap/Canvas/SliderFactionInfluence:Slider").transform.Find("GalaxyMap");
        map.tag = "GalaxyMap";
        map.Find("Camera").gameObject.AddComponent<Camera>();
        var galaxyMap = map.gameObject.AddComponent<GalaxyMap>();
        // The sector tile template gets a BoxCollider and a SectorTile. The player tile template
        // is a bare "Tile".
        galaxyMap.sectorTile = Template("SectorTile", "Tile/Contour:UnityEngine.MeshRenderer Tile/FactionGlow:UnityEngine.MeshRenderer Tile/Quadrant:UnityEngine.MeshRenderer " +
            "Tile/Gates Tile/LabelPosition Tile/NotePosition Tile/BoxPosition");
        galaxyMap.sectorTile.AddComponent<BoxCollider>(); galaxyMap.sectorTile.AddComponent<SectorTile>();
        galaxyMap.playerTile = Template("PlayerTile", "Tile");
        // The marker objects are built under the map and assigned to GalaxyMap's fields one by
        // one.
        MenuTests.Make(map, "Objects/SelectedTile Objects/HoveredTile Objects/HoveredTile2 Objects/WarpTile");   // its markers
        galaxyMap.selectedTile = map.Find("Objects/SelectedTile").gameObject; galaxyMap.hoveredTile = map.Find("Objects/HoveredTile").gameObject;
        galaxyMap.hoveredTile2 = map.Find("Objects/HoveredTile2").gameObject; galaxyMap.warpTile = map.Find("Objects/WarpTile").gameObject;
        galaxyMap.colors = new[] { Color.gray, Color.cyan };                  // gate lines: other sectors', the current one's
        // The map is given an empty post-processing profile to work with.
        galaxyMap.galaxyMapPPP = new UnityEngine.PostProcessing.PostProcessingProfile();

        // The secondary camera is tagged and given the minimap control.
        s.Find("SecondaryCamera").tag = "SecondaryCamera";
        s.Find("SecondaryCamera").gameObject.AddComponent<Camera>().gameObject.AddComponent<MinimapControl>();

        // the player's ship: Weapons first (PlayerControl reads child 0), its weapon slots, its model third (SpaceShip.HideShip/ShowShip read child 2)
        var player = MenuTests.Make(new GameObject("Player") { tag = "Player", layer = 8 }.transform, "Weapons:UnityEngine.AudioSource WeaponSlots ShipModel");
        player.transform.SetParent(s);
        player.AddComponent<Rigidbody>(); player.AddComponent<AudioSource>(); player.AddComponent<CapsuleCollider>();
        player.AddComponent<CargoSystem>();
        player.AddComponent<PlayerControl>();
        player.AddComponent<SpaceShip>();
        // Runs over every component under the root, inactive ones included (true), and before
        // activation. When Awake runs, none of their serialized lists, arrays or strings are null.
        foreach (MonoBehaviour m in scene.GetComponentsInChildren<MonoBehaviour>(true)) Serialized(m);
        // Wakes everything under the root at once, as a loaded scene does.
        scene.SetActive(true);
        gm.Player = player;                                           // as its SetupGame finds them (the sector's contents are not spawned here)
        // GameManager's private currSector and spaceshipsGroup are set through reflection. If
        // either field name does not exist, GetField returns null and SetValue throws. The cast to
        // object lets both values sit in one tuple array.
        foreach (var f in new[] { ("currSector", (object)GameData.data.GetCurrentSector()), ("spaceshipsGroup", s.Find("TempObjects/Spaceships")) })
            typeof(GameManager).GetField(f.Item1, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(gm, f.Item2);
        // Two frames let the woken scripts run their first frames before the ship is returned.
        Frames(2);
        return player.GetComponent<SpaceShip>();
    }
}

// The player's ship in the play scene: it wakes on the game's data, and the character's progress shows on it.
public class PlayerShipTests : GameTest
{
    [Fact]
    public void ThePlayerShipWakesOnANewGameAndLevelsUpWithFloatingText()
    {
        // Starts a new game on ship 1 with the full play scene.
        SpaceShip ss = Scene1.Start(1);
        Assert.NotNull(ss.transform.Find("ShipModel/ShipModel01"));                // the shuttle the new game chose
        Assert.True(ss.baseHP > 0);
        // The player's minimap icon is looked up by name as a child of the ship.
        Transform icon = ss.transform.Find("Minimap Icon Player");                  // Icons/MinimapIconPlayer
        Assert.True(icon.gameObject.activeSelf);
        Assert.NotNull(icon.GetComponentInChildren<LightBlink>());                  // the minimap blinks it while shown
        Assert.NotNull(ss.transform.Find("MinimapRadius(Clone)"));                  // the scanner and loot ranges
        // The HUD bars container is child 0 of the tagged canvas, as Scene builds it.
        Transform bars = GameObject.FindGameObjectWithTag("MainCanvas").transform.GetChild(0);
        Assert.Same(ss.transform, ss.hpBarControl.owner);                           // HPBar, on the canvas
        Assert.Same(bars, ss.HPBar.transform.parent);
        Assert.False(ss.HPBar.transform.GetChild(0).Find("TextName").gameObject.activeSelf);   // the player's bar shows no name

        // The level is read before EarnXP so that the rise by exactly one can be checked.
        int level = PChar.Char.level;
        // The amount passed is what is left of the current level: nextLevelXP minus currXP.
        PChar.EarnXP(PChar.nextLevelXP - PChar.Char.currXP, 1, level);             // a kill worth a level (doubled)
        Assert.Equal(level + 1, PChar.Char.level);
        // Collects the text of every floating text under the ship's bar, in hierarchy order.
        string[] texts = ss.hpBarControl.GetComponentsInChildren<FloatingText>().Select(t => t.GetComponent<Text>().text).ToArray();
        Assert.Equal(2, texts.Length);                                              // UI/FloatingText: the XP, then the level-up
        // The XP popup ends with a space and the XP label. The level-up popup is that label
        // wrapped in a size-16 rich-text tag.
        Assert.EndsWith(" " + Lang.Get(5, 0), texts[0]);
        Assert.Equal("<size=16>" + Lang.Get(5, 6) + "</size>", texts[1]);
        // After 120 frames both popups must be gone from under the bar.
        Scene1.Frames(120);                                                         // they float away and go
        Assert.Empty(ss.hpBarControl.GetComponentsInChildren<FloatingText>());
        // PlayerLoop.exceptions gathers whatever the scripts threw during the frames. It must stay
        // empty for the scene to count as running cleanly.
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void AnEquipmentSlotOfTheShipScreenSelectsItsEquipment()
    {
        SpaceShip ss = Scene1.Start(1);
        // The inventory is opened before ShipScreen, which builds the ship window under the
        // inventory's object.
        Inventory inv = CraftingTests.OpenInventory();
        ShipInfo info = Scene1.ShipScreen(inv);
        // Picks the first active slot whose itemType is 2. First throws if ship 1's screen shows
        // no such slot.
        EquipmentSlot slot = inv.transform.Find("ShipInfo/Equipments/ScrollView/Panel").Cast<Transform>()
            .Select(t => t.GetComponent<EquipmentSlot>()).First(e => e.gameObject.activeSelf && e.itemType == 2);
        // Clicking the slot selects it, which shows its SelectImage.
        slot.SlotClick();
        Assert.True(slot.transform.Find("Button/SelectImage").gameObject.activeSelf);
        // itemIndex indexes the ship's equipment list. The remove button is shown exactly when
        // that equipment is not permanent.
        Assert.Equal(!EquipmentDB.GetEquipment(ss.shipData.equipments[slot.itemIndex].equipmentID).permanent,
            inv.transform.Find("ShipInfo/Equipments/BtnRemove").gameObject.activeSelf);   // what can be taken out offers its button
        Assert.Empty(PlayerLoop.exceptions);
    }
}
