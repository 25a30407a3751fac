/*
 * Docks the player's ship and drives two lobby actions: repairing the hull (10% or full) and
 * buying a contact that reveals another station. Each action is tried first with one credit too
 * few, which must change nothing, and then with enough, which must charge exactly the price.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Docked at a station (the play scene's docking window): its lobby's repair buttons and its contacts (DockingUI.PurchaseContact).
public class DockingTests : GameTest
{
    [Fact]
    public void AShipIsRepairedAtAStationForItsPrice()
    {
        SpaceShip ss = Scene1.Start(1);
        Station station = GameData.data.stationList[0];
        DockingUI docking = Scene1.Dock(station);
        // Half HP, so both the 10% and the full repair have a price.
        ss.currHP = ss.baseHP / 2f;
        float tenth = station.GetRepairPrice(false, ss), full = station.GetRepairPrice(true, ss);
        Assert.True(tenth > 0f && full > tenth);
        // Enough for the 10% repair with full - 1 left over, one credit short of the full price
        // quoted at half HP.
        ss.cs.credits = tenth + full - 1f;

        docking.RepairShip(false);                                          // "repair 10%"
        // 0.5 of base HP plus the repaired 10% gives 0.6.
        Assert.Equal(ss.baseHP * 0.6f, ss.currHP, 3);
        Assert.Equal(full - 1f, ss.cs.credits, 3);
        Text fullPrice = docking.transform.Find("LobbyPanel/MainButtons/RepairPanel/FullPriceText").GetComponent<Text>();
        Assert.Equal(Lang.Get(5, 69) + ": " + MarketSystem.GetSimplePriceString(station.GetRepairPrice(true, ss)), fullPrice.text);
        Assert.Equal(0.6f, ss.HPBar.transform.GetChild(0).Find("HPBar").localScale.x, 3);   // the ship's bar shows it

        // The full price is read again because at 60% HP it is lower than `full`.
        float rest = station.GetRepairPrice(true, ss);
        ss.cs.credits = rest - 1f;
        docking.RepairShip(true);                                           // too little for a full repair: nothing
        Assert.Equal(ss.baseHP * 0.6f, ss.currHP, 3);
        Assert.Equal(rest - 1f, ss.cs.credits, 3);
        ss.cs.credits = rest;
        docking.RepairShip(true);
        Assert.Equal(ss.baseHP, ss.currHP);
        Assert.Equal(0f, ss.cs.credits, 3);
        // At full HP there is nothing to repair, so the price shows "-".
        Assert.Equal(Lang.Get(5, 69) + ": -", fullPrice.text);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void AContactBoughtAtAStationDiscoversItsTargetForItsPrice()
    {
        SpaceShip ss = Scene1.Start(1);
        TSector sector = GameData.data.GetCurrentSector();
        Station here = StationSystem.GetStation(sector.stationIDs[0]);
        // The first of the sector's other stations that is not a Workshop.
        Station there = sector.stationIDs.Skip(1).Select(id => StationSystem.GetStation(id)).First(st => !(st is Workshop));
        var stationGO = MenuTests.Make(new GameObject(there.stationName).transform, "DockingControl:UnityEngine.SphereCollider");   // as GameManager.SpawnStation places it
        stationGO.SetActive(false);
        stationGO.transform.SetParent(GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Stations"));
        // Out of scanner range, so only the purchase can discover it.
        stationGO.transform.position = new Vector3(ss.stats.scannerPower * 2f + 400f, 0f, 0f);   // out of scanner range
        var dc = stationGO.transform.Find("DockingControl").gameObject.AddComponent<DockingControl>();
        dc.station = there; there.dockingControl = dc;
        stationGO.SetActive(true);
        DockingUI docking = Scene1.Dock(here);
        // A fixed seed makes the generated contact list and its prices the same on every run.
        Random.InitState(3);
        here.GenerateContacts(sector);                                      // the lobby's contacts, as StartDockingStation shows them
        // A type 0 contact whose index is the other station's id.
        int index = here.contacts.FindIndex(c => c.type == 0 && c.index == there.id);
        // Each reputation rank with the station's faction takes 10% off the contact price: a
        // listed price of 200 at rank 2 costs 160.
        float price = here.contacts[index].price * (1f - PChar.GetRepRank(here.factionIndex) * 0.1f);
        Assert.False(there.discovered);

        ss.cs.credits = price - 1f;
        docking.PurchaseContact(index);                                     // too little: refused
        Assert.False(there.discovered);
        Assert.Equal(price - 1f, ss.cs.credits, 3);
        Assert.Contains(Lang.Get(6, 34), GameObject.FindGameObjectWithTag("InfoPanel").transform.Find("Warning").GetComponent<Text>().text);
        ss.cs.credits = price + 10f;
        docking.PurchaseContact(index);
        Assert.True(there.discovered);
        // Paying the price out of price + 10 leaves exactly 10.
        Assert.Equal(10f, ss.cs.credits, 3);
        Assert.Contains(GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("MinimapTemp/Objects").GetComponentsInChildren<MinimapLabelControl>(), l => l.owner == dc.transform);
        // The lobby's contact slots are in the same order as here.contacts, so the slot sits at
        // the contact's index.
        Transform slot = docking.transform.Find("LobbyPanel/Contacts/Panel").GetChild(index);
        Assert.False(slot.Find("BtnPurchase").GetComponent<Button>().interactable);   // known now: no longer on offer
        Assert.Empty(PlayerLoop.exceptions);
    }
}
