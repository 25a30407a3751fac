/*
 * Places a station, a jump gate and an asteroid field in the current sector beyond the scanner's
 * reach, then parks the player's ship beside each in turn and checks that all three become
 * discovered, get minimap labels in visit order, show their icons and raise the player's XP. Each
 * object is built inactive, wired to its control component and then activated, so the control's
 * Awake and OnEnable run only after its data, discoveryXP and level are set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Exploring a sector: a station, a jump gate and an asteroid field are discovered once the player's scanner reaches them
// (each one's own Update), shown on the minimap with their label and icon, and pay discovery XP.
public class DiscoveryTests : GameTest
{
    [Fact]
    public void AStationAGateAndAnAsteroidFieldAreDiscoveredWithinScannerRange()
    {
        SpaceShip ss = Scene1.Start(1);
        TSector sector = GameData.data.GetCurrentSector();
        Transform stations = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Stations");
        // Twice the scanner power plus 400, so a scanner power of 300 puts every object 1000 units
        // out, each along a different axis; the out-of-range assertion after the first 30 frames
        // depends on this margin.
        float far = ss.stats.scannerPower * 2f + 400f;

        // as GameManager.SpawnStation, SpawnJumpGate and SpawnAsteroidFields place them
        Station station = StationSystem.GetStation(sector.stationIDs[1]);
        Assert.False(station.discovered);
        // The docking control is a child object, and the station's minimap label is owned by that
        // child rather than by the station object itself.
        var stationGO = MenuTests.Make(new GameObject(station.stationName).transform, "DockingControl:UnityEngine.SphereCollider");
        stationGO.SetActive(false);
        stationGO.transform.position = new Vector3(far, 0f, 0f);
        stationGO.transform.SetParent(stations);
        var dc = stationGO.transform.Find("DockingControl").gameObject.AddComponent<DockingControl>();
        dc.station = station; dc.discoveryXP = 50; station.dockingControl = dc;
        stationGO.SetActive(true);

        // The gate's data y matches the z its object is placed at.
        var gate = new JumpGate(new Coordenates(0, 0), 1) { x = 0, y = (int)far };
        var gateGO = new GameObject("JumpGate");
        gateGO.SetActive(false);
        gateGO.transform.SetParent(stations);
        gateGO.transform.position = new Vector3(0f, 0f, far);
        var gc = gateGO.AddComponent<JumpGateControl>();
        gc.jumpGate = gate; gc.discoveryXP = 50; gc.level = sector.level; gate.jumpGateControl = gc;
        gateGO.SetActive(true);

        // Its data x matches the world x of -far its object gets.
        var field = new AsteroidField(new Coordenates(-(int)far, 0), 40, sector.mineralLevel);
        var fieldGO = MenuTests.Make(new GameObject("AsteroidField1").transform, "Asteroids Crystals");
        fieldGO.SetActive(false);
        fieldGO.transform.position = new Vector3(-far, 0f, 0f);
        var fc = fieldGO.AddComponent<AsteroidFieldControl>();
        fc.asteroidField = field; fc.discoveryXP = 50; fc.level = sector.level; field.asteroidFieldControl = fc;
        fieldGO.SetActive(true);

        Transform minimap = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("MinimapTemp/Objects");
        Scene1.Frames(30);
        Assert.False(station.discovered || gate.discovered || field.discovered);   // out of range
        Assert.Empty(minimap.GetComponentsInChildren<MinimapLabelControl>());
        // XP read before any discovery, so the later check sees only the discovery reward.
        float xp = PChar.Char.currXP;

        foreach (GameObject target in new[] { stationGO, gateGO, fieldGO })
        {
            // An offset of (30, 0, 30) is about 42 units from the target, well inside range, and
            // 30 frames give the controls' Update time to notice.
            ss.transform.position = target.transform.position + new Vector3(30f, 0f, 30f);
            Scene1.Frames(30);
        }
        Assert.True(station.discovered && gate.discovered && field.discovered);
        MinimapLabelControl[] labels = minimap.GetComponentsInChildren<MinimapLabelControl>();
        // Labels come out in the order the ship visited the three objects.
        Assert.Equal(new[] { dc.transform, gateGO.transform, fieldGO.transform }, labels.Select(l => l.owner));   // MinimapLabelBar each
        Assert.Equal(station.stationName + " [" + station.level + "]", labels[0].transform.GetChild(0).Find("TextName").GetComponent<Text>().text);
        // The gate's label carries the coordinates of sectors[1], the index the gate was built
        // with.
        Assert.Contains("(" + GameData.data.sectors[1].x + ", " + GameData.data.sectors[1].y + ")", labels[1].transform.GetChild(0).Find("TextName").GetComponent<Text>().text);
        Assert.NotNull(stationGO.transform.Find("MinimapStationIcon(Clone)"));         // the station's minimap icon
        Assert.NotNull(fieldGO.transform.Find("AsteroidFieldIcon(Clone)"));
        Assert.True(PChar.Char.currXP > xp);                                        // discovery XP
        Assert.Empty(PlayerLoop.exceptions);
    }
}
