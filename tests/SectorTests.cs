using System.Linq;
using UnityEngine;
using Xunit;

// Entering a sector: the play scene's launcher (GameLauncher.Start) sets a normal game up (GameManager.SetupGame ->
// PrepareNormalGame -> PopulateSector) from the current sector's data and starts the world threads, which the esc menu's
// QuitToMainMenu stops.
public class SectorTests : GameTest
{
    // a prefab the scene's GameManager names, with the script its spawner sets up
    static GameObject Prefab<T>(string name, string paths = "") where T : MonoBehaviour
    {
        // The script is added only after the named child objects exist.
        GameObject go = CraftingTests.Prefab(name, paths);
        go.AddComponent<T>();
        return go;
    }

    // the GameManager's scene fields that a sector's set-up reaches, as blank placeholders (no art)
    static void SectorArt(GameManager gm)
    {
        gm.gameObject.AddComponent<FPS_Counter>().enabled = false;
        gm.gameObject.AddComponent<LootSystem>().enemyItemLootTable = new[] { ItemDB.GetItem(23) };   // the NPC ships' loot
        GameObject station = CraftingTests.Prefab("Station", "DockingControl:DockingControl");
        foreach (StationGOArray models in gm.stationModel) models.model = new[] { station, station };
        PlanetSystemData planets = PlanetSystem.data;                           // the GameManager's planets, as PlanetSystem keeps them
        planets.basePlanet = Prefab<PlanetControl>("Planet", "Model/Clouds:UnityEngine.MeshRenderer Model:UnityEngine.MeshRenderer Atmosphere:UnityEngine.MeshRenderer MinimapIcon");
        planets.surfaceMat = new Material(); planets.oceanMat = new Material();
        planets.oceans = new PlanetTexture[3];                                  // the starting sector's planet has the third ocean
        // The oceans array is replaced before this loop, so its three new slots are filled along
        // with the other texture arrays. The loop leaves no slot null.
        foreach (PlanetTexture[] textures in new[] { planets.surfaces, planets.oceans, planets.clouds, planets.lights })
            for (int i = 0; i < textures.Length; i++) textures[i] = new PlanetTexture();
        gm.asteroids = Enumerable.Range(0, 3).Select(i => Prefab<Asteroid>("Asteroid", "Model:UnityEngine.MeshRenderer")).ToArray();
        // Each of the three asteroid models gets its own Rigidbody, added after the array is
        // built.
        foreach (GameObject a in gm.asteroids) a.AddComponent<Rigidbody>();
        gm.asteroidMats = new Material[9];                                       // three models, three minerals each
        GameObject crystal = Resources.Load<GameObject>("Collectibles/Collectible");
        gm.crystals = new[] { crystal, crystal, crystal };                      // one per mineral
        gm.debrisFieldObj = Prefab<DebrisFieldControl>("DebrisField", "Objects");
        gm.debrisFieldObjects = Enumerable.Range(0, 11).Select(i => CraftingTests.Prefab("DebrisFieldObj", "")).ToArray();   // a wreck picks one of 11
        gm.jumpGateObj = Prefab<JumpGateControl>("JumpGate");
        gm.hideoutObj = Prefab<HideoutControl>("Hideout");
        gm.bigAsteroidBase = Prefab<BigAsteroidControl>("BigAsteroid");
        gm.BackgroundAsteroidsBase = Prefab<BackgroundAsteroidsControl>("BackgroundAsteroids");
        gm.nebulaCloudBase = Prefab<NebulaCloudControl>("NebulaCloud");
        gm.nebulaCloudBase.GetComponent<NebulaCloudControl>().nebulaCloudPart = new[] { CraftingTests.Prefab("Part", ""), CraftingTests.Prefab("Part", "") };
        gm.nebulaCloudBase.GetComponent<NebulaCloudControl>().nebulaCloudPart[1].AddComponent<MeshRenderer>();   // the tinted one
        gm.fowObj = Prefab<FOWControl>("FOW");
        gm.poiObjects = Enumerable.Range(0, 3).Select(i => Prefab<POIControl>("POI")).ToArray();   // ancient ruins use models 1-2
        gm.spaceShipBaseObj = ShipModelTests.Base<AIControl>();
        gm.sentinelBaseObj = ShipModelTests.Base<AISentinel>();
        gm.marauderBaseObj = ShipModelTests.Base<AIMarauder>();
        gm.mercenaryBaseObj = ShipModelTests.Base<AIMercenary>();
    }

    [Fact]
    public void EnteringASectorSpawnsItsStationsGatesFieldsAndShipsFromItsData()
    {
        SpaceShip ss = Scene1.Start(1);
        SectorArt(GameManager.instance);
        TSector sector = GameData.data.GetCurrentSector();
        // Set before the launcher is added and a frame runs, so the launcher's Start places the
        // ship here.
        GameData.data.playerPosX = 150f; GameData.data.playerPosZ = -60f;          // where the save left the ship
        ss.gameObject.AddComponent<GameLauncher>();                                 // the play scene's launcher
        Scene1.Frames(1);
        // The thread is held here because quitting clears GameData.stationsThread. Join below
        // needs this reference.
        System.Threading.Thread world = GameData.stationsThread;
        // The quit sits in finally, so the world threads are stopped even when an assertion fails.
        try
        {
            Assert.True(world.IsAlive);                                             // the world threads run while in game
            Assert.Equal(new Vector3(150f, 0f, -60f), ss.transform.position);
            Transform temp = GameObject.FindGameObjectWithTag("TempObjects").transform;
            DockingControl[] docks = temp.Find("Stations").GetComponentsInChildren<DockingControl>();
            Assert.Equal(sector.stationIDs.Select(id => StationSystem.GetStation(id)), docks.Select(d => d.station));
            // A station's data y becomes world z. For example, a station at x = 40, y = -20 stands
            // at (40, 0, -20).
            Assert.All(docks, d => Assert.Equal(d.station.stationName + " " + new Vector3(d.station.x, 0f, d.station.y),
                d.transform.parent.name + " " + d.transform.parent.position));      // named and placed by its data
            Assert.NotEmpty(sector.jumpGates);
            foreach (JumpGate gate in sector.jumpGates)                             // the gates stand among the stations
                Assert.Equal(temp.Find("Stations") + " " + new Vector3(gate.x, 0f, gate.y),
                    gate.jumpGateControl.transform.parent + " " + gate.jumpGateControl.transform.position);
            Assert.Equal(sector.asteroidFields.Count, temp.Find("AsteroidFields").childCount);
            foreach (AsteroidField field in sector.asteroidFields)
                Assert.Equal(field.asteroidsLeft, field.asteroidFieldControl.transform.Find("Asteroids").childCount);
            AIControl[] ships = temp.Find("Spaceships").GetComponentsInChildren<AIControl>();
            AISentinel[] sentinels = ships.OfType<AISentinel>().ToArray();          // two sentinels of the sector's faction at each gate
            Assert.Equal(2 * sector.jumpGates.Count, sentinels.Length);
            Assert.All(sentinels, s => Assert.Equal(sector.factionControl, s.Char.factionIndex));
            Assert.All(sector.hideouts.SelectMany(h => h.aiChars), c => Assert.Single(ships, s => s.Char == c));   // the hideouts' crews
            // Comparing exact types leaves out subclasses of AIControl such as AISentinel, so only
            // the plain traffic is counted.
            AIControl[] traffic = ships.Where(s => s.GetType() == typeof(AIControl)).ToArray();
            Assert.Equal(sector.GetSectorShipDensity(), traffic.Length);           // PopulateSector: the traffic, of the factions present
            Assert.All(traffic, s => Assert.True(sector.factions.presence[s.Char.factionIndex] > 0));
            Assert.Empty(PlayerLoop.exceptions);
        }
        finally { GameObject.FindGameObjectWithTag("EscMenu").GetComponent<MenuControl>().QuitToMainMenu(); }   // the player quits to the menu
        // This waits at most 5000 ms and is false if the thread is still alive by then.
        Assert.True(world.Join(5000));                                              // and the world threads stop
        Assert.Null(GameData.stationsThread);
        Assert.Null(GameData.findNearestSectorThread);
    }
}
