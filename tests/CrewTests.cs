using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Crew: CrewDB creates crewmen, the player hires them, seats them, and their skills and traits work on the ship.
public class CrewTests : GameTest
{
    static GameData gameData;

    // The game's manager object, a new game's data, and the player's ship on model 3 (one pilot required).
    static SpaceShip NewGameWithShip()
    {
        var manager = new GameObject("GameManager");
        gameData = manager.AddComponent<GameData>();
        manager.AddComponent<GameManager>();
        GameData.data = null;                            // the ship's own set-up (controls, UI) is not this job: with no game data its Awake stops early
        var ss = new GameObject("Player") { tag = "Player" }.AddComponent<SpaceShip>();
        GameData.data = new GameDataInfo();
        PChar.Char = GameData.data.character;
        CrewDB.Finish();                                 // crew back to the predefined members, as a new game starts
        ss.shipData = GameData.data.spaceShipData;
        ss.shipData.shipModelID = 3;
        ss.stats = new ShipStats(ss) { modelData = ShipDB.GetModel(3) };
        return ss;
    }

    static CrewMember Hire(CrewPosition skill, System.Random rand)
    {
        CrewMember cm;
        do cm = CrewDB.CreateCrewMember(10, 2, 2, -1, false, rand); while (cm.GetSkillRank(skill) < 0);
        return cm;
    }

    [Fact]
    public void NewShipGetsItsRequiredPilotAndAHiredPilotBringsHisBonus()
    {
        SpaceShip ss = NewGameWithShip();
        Assert.Equal(0.2f, new ShipCrew(ss, null).efficiency[(int)CrewPosition.Pilot], 3);   // required seat left empty
        gameData.AddBasicCrewToShip(-1);                                    // a new game seats a crewman where the model requires one
        AssignedCrewMember seated = ss.shipData.members.Single();
        Assert.Equal(CrewPosition.Pilot, seated.position);
        Assert.Equal(1000, seated.crewMemberID);                            // generated crew ids start at 1000
        var crew = new ShipCrew(ss, ss.shipData.members);                   // as SpaceShip.CalculateShipStats builds it
        Assert.Equal(seated.crewMember.GetSkillEfficiency(CrewPosition.Pilot, 1), crew.efficiency[(int)CrewPosition.Pilot], 3);
        Assert.Equal(1f, crew.efficiency[(int)CrewPosition.Engineer], 3);  // optional seat left empty

        CrewMember cm = Hire(CrewPosition.Pilot, new System.Random(3));
        Assert.Same(cm, CrewDB.GetCrewMember(cm.id));
        int req = cm.GetRequirement(false);
        Assert.True(req > 0);
        Assert.False(PChar.CanHireCrew(cm));                                // DockingUI.HireCrew refuses him
        PChar.Char.fighterPilot = req;
        Assert.True(PChar.CanHireCrew(cm));

        crew.RemoveCrewMember(seated.crewMemberID);
        crew.AssignCrewMember(cm.id, CrewPosition.Pilot);
        crew = new ShipCrew(ss, crew.members);
        Assert.Equal(cm.GetSkillEfficiency(CrewPosition.Pilot, 1), crew.efficiency[(int)CrewPosition.Pilot], 3);
        var bonuses = crew.GetCrewSkillShipBonusList();
        Assert.NotEmpty(bonuses);
        Assert.Equal(cm.GetSkillShipBonus(CrewPosition.Pilot), bonuses);
        crew.ApplyShipBonuses(bonuses, ss);
        Assert.Equal(bonuses.Sum(b => 50f * b.level * b.modifier), ss.stats.baseHP, 3);   // the pilot's hull bonus
    }

    [Fact]
    public void TraitsWorkOnlyFromTheirSeatAndPredefinedCrewStays()
    {
        SpaceShip ss = NewGameWithShip();
        int bonusID = Enumerable.Range(0, ShipBonusDB.count).First(i => ShipBonusDB.Get(i) is SB_CrewEfficiency);
        CrewMember cm = CrewDB.CreateCrewMember(10, 2, 2, -1, false, new System.Random(5));
        cm.traits.Add(new CrewTrait { positions = new List<CrewPosition> { CrewPosition.Engineer }, shipBonusID = bonusID, level = 1, modifier = 1f });

        var crew = new ShipCrew(ss, null);
        crew.AssignCrewMember(cm.id, CrewPosition.Pilot);
        crew.ApplyTraitShipBonuses(ss, null, null);
        Assert.Equal(0f, ss.stats.globalEfficiencyBonus);

        crew.RemoveCrewMember(cm.id);
        crew.AssignCrewMember(cm.id, CrewPosition.Engineer);
        crew.ApplyTraitShipBonuses(ss, null, null);
        Assert.Equal(0.1f, ss.stats.globalEfficiencyBonus, 3);

        // generated crew can be dismissed, the predefined members (ids below 1000) can't
        Assert.False(CrewDB.RemoveCrewMember(0));
        Assert.NotNull(CrewDB.GetCrewMember(0));
        Assert.True(CrewDB.RemoveCrewMember(cm.id));
        Assert.Null(CrewDB.GetCrewMember(cm.id));
    }

    [Fact]
    public void ACrewmanHiredAtAStationIsStoredAboard()
    {
        SpaceShip ss = Scene1.Start(1);
        Station station = GameData.data.stationList[0];                     // the starting station, which has an academy
        CraftingTests.OpenInventory();                                      // the inventory, which counts what comes aboard
        DockingUI docking = Scene1.Dock(station);
        docking.OpenLobbyAcademy();
        Transform slots = docking.transform.Find("LobbyPanel/Academy/Panel");
        int offered = station.crewForHireIDs.Count;
        Assert.True(offered > 0);
        Assert.Equal(offered, slots.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        CrewHireSlot slot = slots.GetChild(0).GetComponent<CrewHireSlot>();
        CrewMember cm = slot.crewMember;
        Assert.Same(PortraitDB.Get(cm.aiChar.imgIndex), slot.transform.Find("Image").GetComponent<UnityEngine.UI.Image>().sprite);   // its portrait

        PChar.Char.fighterPilot = cm.GetRequirement(false);                 // qualified to lead him
        float price = cm.GetHirePrice();
        ss.cs.credits = price + 10f;
        slot.HireCrew();                                                    // the slot's hire button
        Assert.Equal(10f, ss.cs.credits, 3);
        Assert.Equal(0f, ss.cs.FreeSpace(true, (int)ItemType.CrewMember, cm.id));           // the shuttle has no crew quarters to spare:
        Assert.Equal(1, ss.cs.CheckCargoItemQuantity((int)ItemType.CrewMember, cm.id, station.id, true));   // he waits in the station's storage
        Assert.DoesNotContain(cm.id, station.crewForHireIDs);
        Assert.Equal(offered - 1, slots.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void TheCaptainDialogListsOnlyCrewAboardOrAtTheDockedStation()
    {
        SpaceShip ss = Scene1.Start(1);
        Station here = StationSystem.GetStation(GameData.data.GetCurrentSector().stationIDs[0]);
        Station there = GameData.data.stationList.First(st => st != here);
        CraftingTests.OpenInventory();
        Scene1.Dock(here);
        var names = new List<string>();
        foreach (int stock in new[] { -1, here.id, there.id })                    // aboard, stored here, stored at another station
        {
            CrewMember cm = CrewDB.CreateCrewMember(5, 1, 1, -1, false, new System.Random(names.Count));
            ss.cs.cargo.Add(new CargoItem(5, cm.id, 1, 1, stock));
            names.Add(cm.GetNameModified(14, false));
        }
        AssignCaptainDialog dialog = AssignCaptainDialog.inst;
        dialog.captainSlot = Scene1.Template("CaptainSlot", "Name:Text Button:Button");
        dialog.ShowDialog(ShipDB.GetModel(1), false);                             // Inventory.OpenAssignCaptainDialog, for a ship in the hold
        Transform list = dialog.transform.Find("Panel/Panel");
        Assert.Equal(names.Take(2), list.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.Find("Name").GetComponent<Text>().text));
        Assert.Empty(PlayerLoop.exceptions);
    }
}
