using UnityEngine.UI;
using System.Linq;
using UnityEngine;
using Xunit;

// The galaxy a new game creates (GameData.CreateGalaxy / CreateInitialSector -> GameDataInfo.CreateFullQuadrant -> TSector, Station).
// Faction wars between the galaxy's sectors (GameDataInfo.UpdatesAsync's steps).
// GoToSector / MovePlayerToStation start with GetGameData, which reads the in-game player ship (scene Scene_1): not headless.
public class GalaxyTests : GameTest
{
    static GameDataInfo NewGalaxy(int size)
    {
        NewGameTests.NoSaves();
        MenuControl menu = MenuTests.Menu();
        // Seeding makes the galaxy, and the sector picks below, the same on every run.
        GameData.rand = new System.Random(0);                                    // GameData.Awake leaves it unseeded
        menu.NewGame(new NewGameSetup { charName = "Ann", shipID = 1, galaxySize = size });
        return GameData.data;
    }

    [Fact]
    public void ANewGameGalaxyHasTheStartingSectorFactionsAndStationsInTheirSectors()
    {
        GameDataInfo d = NewGalaxy(10);
        TSector start = d.GetCurrentSector();
        Assert.Same(d.sectors[0], start);
        Assert.True(start.isStarterSector && start.discovered && start.spotted && start.generated);
        Assert.Equal(1, start.level);
        Assert.Equal(0, start.factionControl);                                   // independent
        Assert.Equal(2, start.stationIDs.Count);                                 // the station and the trader
        Assert.True(StationSystem.GetStation(start.stationIDs[0]).discovered);
        Assert.True(d.fixedSize);
        // A size of 10 gives a galaxy of size 11.
        Assert.Equal(11, d.galaxy.size);
        Assert.True(d.sectors.Count > 100);
        foreach (Station st in d.stationList)                                    // every station stands in the sector that lists it
            Assert.Contains(st.id, d.sectors[st.sectorIndex].stationIDs);
        int checkedStations = 0;                                                 // sectors host no enemies of their faction
        foreach (TSector s in d.sectors.Where(s => s.factionControl > 0))
            foreach (Station st in s.stationIDs.Select(id => StationSystem.GetStation(id)).Where(st => !(st is Workshop)))
            {
                Assert.True(FactionDB.GetRel(st.factionIndex, s.factionControl) >= 0, "station of faction " + st.factionIndex + " in a sector of " + s.factionControl);
                checkedStations++;
            }
        Assert.True(checkedStations > 20);
        // No two sectors are within one step of each other on both x and y.
        for (int i = 0; i < d.sectors.Count; i++)                                // sectors keep a free square around them
            for (int j = i + 1; j < d.sectors.Count; j++)
                Assert.False(Mathf.Abs(d.sectors[i].x - d.sectors[j].x) <= 1 && Mathf.Abs(d.sectors[i].y - d.sectors[j].y) <= 1);
        d.FindNearestSector();
        // A brute-force nearest distance, leaving out the start sector itself.
        float nearest = d.sectors.Where(s => s != start).Min(s => Vector2.Distance(s.posV2, start.posV2));
        Assert.Equal(nearest, Vector2.Distance(d.sectors[d.nearestSectorIndex].posV2, start.posV2));
        foreach (GameDataInfo g in new[] { d, NewGalaxy(5) })                    // each faction got its main sector, in a small galaxy too
            for (int f = 1; f < FactionDB.count; f++)
                Assert.NotNull(g.GetExistingSector(g.factionsData[f].mainSector.x, g.factionsData[f].mainSector.y));
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void AHugeGalaxyIsNotFixed()
    {
        GameDataInfo d = NewGalaxy(32);                                                       // 32+: the galaxy grows as the player travels
        Assert.False(d.fixedSize);
        // A size of 32 gives a galaxy of size 6 that keeps growing.
        Assert.Equal(6, d.galaxy.size);
        Assert.NotNull(d.GetExistingQuadrant(0, 7));                             // a quadrant added on the border
    }

    // Faction wars, the steps the world thread (GameDataInfo.UpdatesAsync) takes: a station's faction presses a hostile sector
    // (AddPressureToAttackSector -> FactionData.AddAttackPressure), past 100 its attack power sends a fleet (TSector.AddAttack),
    // and the battle ends after twenty minutes (AttackOnSector.UpdateBattle).
    [Fact]
    public void AFactionPressesAHostileSectorAttacksItAndTheBattleEnds()
    {
        GameDataInfo d = NewGalaxy(10);
        int f = d.stationList.First(st => st.factionIndex > 0).factionIndex;
        // The sector needs level 10 or more and a relation to the faction no better than Low.
        TSector target = d.sectors.First(s => s.level >= 10 && FactionDB.GetRel(f, s.factionControl) <= (int)SectorFeature.Low);
        // 11 × 10 = 110, past the threshold of 100.
        for (int i = 0; i < 11; i++) d.AddPressureToAttackSector(f, target, 10);   // eleven station updates press the same sector
        Assert.Equal(110, d.factionsData[f].attackPressure.Single(p => p.sector == target).intensity);
        // The battle's start time is taken from timePlayed.
        GameData.timePlayed = 1000f;
        // For a level-10 sector this is 600.
        int power = 500 + target.level * 10;                                     // the attack power the faction's stations built
        target.AddAttack(f, target.level, power);
        AttackOnSector attack = target.attackers.Single();
        Assert.True(target.IsBeingAttackedBy(f));                                // no more pressure on it from this faction
        Assert.Equal(f + " " + target.level + " " + power, attack.factionIndex + " " + attack.level + " " + attack.currStrength);
        Assert.True(Vector2.Distance(Vector2.zero, attack.currPos.AsVector2) >= 400);   // the fleet comes in away from the sector's centre
        target.AddAttack(f, target.level, power);                                // the same faction again: the same fleet grows
        Assert.Equal(2 * power, target.attackers.Single().currStrength);
        GameData.timePlayed = 1000f + 899f;
        // 899 s is under 900 s (15 minutes), so it stays ongoing even with the earliest start.
        Assert.False(attack.UpdateBattle());                                     // under twenty minutes (its start varies by up to 5)
        GameData.timePlayed = 1000f + 1501f;
        // 1501 s is past 1500 s (25 minutes), so the battle is over even with the latest start.
        Assert.True(attack.UpdateBattle());
        // timePlayed is static, so it is reset for the tests that follow.
        GameData.timePlayed = 0f;
    }

    // The galaxy map (G): its sector tiles with their labels, the jump gate lines, the player's note and stored cargo on their sectors.
    [Fact]
    public void TheGalaxyMapOpensWithItsLabelsAndANote()
    {
        SpaceShip ss = Scene1.Start(1);
        TSector start = GameData.data.GetCurrentSector();
        start.userNote = "ore here";
        // "FF0000" is the hex colour that the note's Image shows as Color.red.
        start.noteColor = "FF0000";
        CraftingTests.OpenInventory();                                              // the inventory, which counts what comes aboard
        ss.cs.StoreItem(3, 23, 1, 1, 0f, start.stationIDs[0]);            // cargo kept in a station's storage
        var map = GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>();
        map.ShowHideGalaxyMap();
        Assert.True(map.active);
        Transform temp = map.transform.Find("Canvas/Temp");
        // Every sector that is discovered or within sensor power gets a tile label.
        int shown = GameData.data.sectors.Count(s => s.discovered || s.IsInSensorRange(ss.stats.sensorPower));
        // Note labels and stored-cargo labels are GalaxyMapLabels too, so they are left out of the
        // count.
        Assert.Equal(shown, temp.GetComponentsInChildren<GalaxyMapLabel>().Count(l => l.GetComponent<SectorNoteControl>() == null && l.GetComponent<SectorItemsControl>() == null));
        SectorNoteControl note = temp.GetComponentInChildren<SectorNoteControl>();
        Assert.Equal(Color.red, note.GetComponent<Image>().color);
        // Tiles are named "SectorTile" + x + "x" + y, and the note label sits on the tile's
        // NotePosition.
        Assert.Same(map.transform.Find("Objects/Temp/SectorTile" + start.x + "x" + start.y).GetChild(0).Find("NotePosition"), note.GetComponent<GalaxyMapLabel>().owner);
        Assert.NotNull(temp.GetComponentInChildren<SectorItemsControl>());  // ItemBoxIcon
        TSector gated = GameData.data.sectors.First(s => s.jumpGates.Count > 0);
        Transform gates = map.transform.Find("Objects/Temp/SectorTile" + gated.x + "x" + gated.y).GetChild(0).Find("Gates");
        Assert.Equal(gated.jumpGates.Count, gates.GetComponentsInChildren<LineRenderer>().Length);   // Effects/GateConnection: a line per gate
        Assert.Empty(PlayerLoop.exceptions);
    }
}
