using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Mining and scavenging in the play scene: an asteroid destroyed by the player drops the ore it holds (Asteroid.Die ->
// LootSystem.DropMiningLoot) and the field's last asteroids clear it (GameManager.DestroyAsteroid -> TSector.ClearAsteroidField);
// a debris field scanned (DebrisFieldControl.StartScavenging, the Scavenge key) drops its loot when the scan ends (FinishScavenging).
public class MiningTests : GameTest
{
    // the scene's GameManager as its SetupGame leaves it for the sector: its loot system (with the scavenge table it names); the current sector
    static TSector Sector()
    {
        // Each call adds another LootSystem to the manager. Scavenging draws from this one-item
        // table, so a scan always has something to drop.
        GameManager.instance.gameObject.AddComponent<LootSystem>().scavengeLootTable = new[] { ItemDB.GetItem(23) };
        return GameData.data.GetCurrentSector();
    }

    // a debris field where the player is, as GameManager.SpawnDebrisField places it (the scene's debris field prefab); the player's arrival discovers it
    static DebrisFieldControl Field(TSector sector, Vector3 at)
    {
        // The field's coordinates are the position's x and z truncated to ints. The y is ignored.
        var field = new DebrisField(new Coordenates((int)at.x, (int)at.z), sector.level, sector) { type = 0 };
        var fieldGO = MenuTests.Make(new GameObject("DebrisField").transform, "Objects Effects:UnityEngine.ParticleSystem Effects/Sparks");
        // The object stays inactive until debrisField is set, so DebrisFieldControl's Awake and
        // OnEnable run with the field already assigned.
        fieldGO.SetActive(false);
        fieldGO.transform.SetParent(GameObject.FindGameObjectWithTag("TempObjects").transform.Find("DebrisFields"));
        fieldGO.transform.position = at;
        var dfc = fieldGO.AddComponent<DebrisFieldControl>();
        dfc.debrisField = field; dfc.discoveryXP = 50; field.debrisFieldControl = dfc;
        fieldGO.SetActive(true);
        // Ten frames let the player, who is already inside the field, discover it.
        Scene1.Frames(10);
        return dfc;
    }

    [Fact]
    public void AnAsteroidDestroyedByThePlayerDropsItsOreAndTheFieldsLastAsteroidsClearIt()
    {
        SpaceShip ss = Scene1.Start(1);
        TSector sector = Sector();
        // A fixed seed keeps the ore rolls repeatable from run to run.
        Random.InitState(5);
        PChar.Char.geology = 0;                                                     // no bonus ore roll
        Transform temp = GameObject.FindGameObjectWithTag("TempObjects").transform;

        // as GameManager.SpawnAsteroidFields places a field and its asteroids (the scene's asteroid prefab)
        var field = new AsteroidField(new Coordenates((int)ss.transform.position.x, (int)ss.transform.position.z + 60), 40, sector.mineralLevel);
        field.asteroidsLeft = 5;                                                    // margin 3: two more and it is cleared
        sector.asteroidFields.Add(field);
        var fieldGO = MenuTests.Make(new GameObject("AsteroidField1").transform, "Asteroids Crystals");
        // The object is inactive while being wired, for the same reason as in Field: the control
        // wakes with its field and level already set.
        fieldGO.SetActive(false);
        fieldGO.transform.SetParent(temp.Find("AsteroidFields"));
        fieldGO.transform.position = new Vector3(field.centerX, 0f, field.centerY);
        var fc = fieldGO.AddComponent<AsteroidFieldControl>();
        fc.asteroidField = field; fc.level = sector.level; field.asteroidFieldControl = fc;
        fieldGO.SetActive(true);
        GameObject prefab = Scene1.Template("Asteroid", "Model:UnityEngine.MeshRenderer");
        prefab.tag = "Asteroid";
        prefab.AddComponent<Rigidbody>(); prefab.AddComponent<Asteroid>();
        Asteroid[] asteroids = new Asteroid[2];
        for (int i = 0; i < 2; i++)
        {
            var go = Object.Instantiate(prefab, fieldGO.transform.position, new Quaternion(0, 0, 0, 0));
            asteroids[i] = go.GetComponent<Asteroid>();
            asteroids[i].asteroidData = new AsteroidData(field.centerX, field.centerY, 0f) { type = 0, lootData = new[] { 0, 3, 0, 0, 0, 0, 0 } };   // regular, 3 copper
            // This is the index of the field just added. The asteroid reports its death to that
            // field.
            asteroids[i].soloMode = false; asteroids[i].asteroidFieldIndex = sector.asteroidFields.Count - 1; asteroids[i].level = sector.level;
            go.transform.SetParent(fieldGO.transform.Find("Asteroids"));
            go.SetActive(true);
        }
        Scene1.Frames(10);
        Assert.True(field.discovered);
        Transform collectibles = temp.Find("Collectibles");

        var miner = new GameObject("Miner") { tag = "NPC" };                       // another ship's shots
        // One hit of baseHP destroys the asteroid outright.
        asteroids[0].Apply_Damage(asteroids[0].baseHP, TDamage.baseNone, DamageType.Normal, asteroids[0].transform.position, miner.transform, WeaponImpact.normal);
        Assert.Empty(collectibles.GetComponentsInChildren<Collectible>());          // nothing for the player
        // The field's count drops on any kill. At 4 it is still above the margin, so it is not
        // cleared.
        Assert.Equal(4, field.asteroidsLeft);
        Assert.False(field.cleared);
        Assert.Equal(0, GameData.data.GetDeedCount("ClearedAsteroidField"));

        // The player's own kill is the one that drops ore. It also takes the count down to 3,
        // which clears the field.
        asteroids[1].Apply_Damage(asteroids[1].baseHP, TDamage.baseNone, DamageType.Normal, asteroids[1].transform.position, ss.transform, WeaponImpact.normal);
        Collectible[] ore = collectibles.GetComponentsInChildren<Collectible>();
        Assert.Equal(3, ore.Sum(c => c.qnt));                                        // each unit mined: copper, or pyrite where the roll failed
        Assert.All(ore, c => Assert.Contains(c.itemID, new[] { Mining.GetMetalItemID(0, TMetal.matCopper), Mining.GetMetalItemID(0, TMetal.matComum) }));
        Assert.True(field.cleared);
        Assert.Equal(1, GameData.data.GetDeedCount("ClearedAsteroidField"));
        // A cleared field's minimap label is the darkGray-wrapped text.
        Assert.Equal(ColorSys.darkGray + Lang.Get(5, 166) + "</color>", GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("MinimapTemp/Objects")
            .GetComponentsInChildren<MinimapLabelControl>().Single(l => l.owner == fieldGO.transform).transform.GetChild(0).Find("TextName").GetComponent<Text>().text);
        // Destroy takes effect at the end of a frame. Until then both asteroids still compare as
        // alive.
        Scene1.Frames(2);
        Assert.False(asteroids[0] || asteroids[1]);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void ScanningADebrisFieldDropsItsLootAndXPUnlessThePlayerMovesAway()
    {
        SpaceShip ss = Scene1.Start(1);
        TSector sector = Sector();
        Random.InitState(5);
        Vector3 start = ss.transform.position;
        PChar.Char.showTutorial = false;                                            // tutorials off (the options' toggle): the field's would pause the game
        CraftingTests.OpenInventory();                                              // the inventory set up (the ship's upkeep reads it every 5 s)
        DebrisFieldControl dfc = Field(sector, start);
        DebrisField field = dfc.debrisField;
        Assert.True(field.discovered);
        Transform collectibles = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Collectibles");
        Text warning = GameObject.FindGameObjectWithTag("InfoPanel").transform.Find("Warning").GetComponent<Text>();

        dfc.StartScavenging();                                                      // the Scavenge key, inside the field
        Scene1.Frames(60);
        // Ten units off is enough to leave the field.
        ss.transform.position = start + new Vector3(10f, 0f, 0f);                   // flew off mid-scan
        // 60 + 360 frames outlasts the 5 * 60 + 10 frame scan. The scan is therefore over, and it
        // failed because the ship was away.
        Scene1.Frames(360);
        Assert.Contains(Lang.Get(6, 7, GameManager.instance.GetKeyBound(3)), warning.text);
        Assert.False(field.scavenged);
        Assert.Empty(collectibles.GetComponentsInChildren<Collectible>());

        ss.transform.position = start;
        // Level is recorded along with XP, because the scan's XP may roll over into a level-up
        // (see the check below).
        int level = PChar.Char.level;
        float xp = PChar.Char.currXP;
        dfc.StartScavenging();
        Scene1.Frames(5 * 60 + 10);                                                 // the whole scan
        Assert.True(field.scavenged);
        Collectible biofuel = collectibles.GetComponentsInChildren<Collectible>().Single(c => c.itemID == 18);
        // Integer division, e.g. a level 14 field: 2 + 1 = 3 up to 3 + 2 = 5.
        Assert.InRange(biofuel.qnt, 2 + field.level / 10, 3 + field.level / 7);      // what a field of its level holds
        Assert.True(PChar.Char.level > level || PChar.Char.currXP > xp);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void ScavengersWitGivesAGearChargeOnAScanUpToTen()
    {
        SpaceShip ss = Scene1.Start(1);
        TSector sector = Sector();
        PChar.Char.showTutorial = false;
        CraftingTests.OpenInventory();
        // The list is replaced, so this is the ship's only enhancement.
        ss.shipData.enhancements = new List<int> { Enumerable.Range(0, ShipBonusDB.count)   // as the ship enhancement screen installs it
            .First(i => ShipBonusDB.Get(i) is SB_PassiveBuff b && b.passiveBuffID == CraftAttribute.ScavengersWit) };
        ss.changePassiveBuffs = true;
        // The flag makes CalculateShip rebuild the passive buffs, which adds ScavengersWit.
        ss.GetComponent<PlayerControl>().CalculateShip();
        GameData.data.scavengersWitRand = new System.Random(18);                    // its next two rolls are within its 20%
        // One below the cap: the first scan reaches 10.
        ss.shipData.gearChargeCount = 9;

        for (int scan = 0; scan < 2; scan++)                                        // the second finds it at its cap
        {
            // A fresh field for each scan, since a scavenged field stays scavenged.
            DebrisFieldControl dfc = Field(sector, ss.transform.position);
            dfc.StartScavenging();
            Scene1.Frames(5 * 60 + 10);
            Assert.True(dfc.debrisField.scavenged);
            Assert.Equal(10, ss.shipData.gearChargeCount);
        }
        Assert.NotNull(ss.GetPassiveBuff(CraftAttribute.ScavengersWit).GetCurrBuffGO);   // Buffs/ScavengersWit
        Assert.Empty(PlayerLoop.exceptions);
    }
}
