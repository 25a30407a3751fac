using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Docked at a station (the play scene's docking window): its lobby's repair buttons.
public class DockingTests : GameTest
{
    [Fact]
    public void AShipIsRepairedAtAStationForItsPrice()
    {
        SpaceShip ss = Scene1.Start(1);
        Station station = GameData.data.stationList[0];
        DockingUI docking = Scene1.Dock(station);
        ss.currHP = ss.baseHP / 2f;
        float tenth = station.GetRepairPrice(false, ss), full = station.GetRepairPrice(true, ss);
        Assert.True(tenth > 0f && full > tenth);
        ss.cs.credits = tenth + full - 1f;

        docking.RepairShip(false);                                          // "repair 10%"
        Assert.Equal(ss.baseHP * 0.6f, ss.currHP, 3);
        Assert.Equal(full - 1f, ss.cs.credits, 3);
        Text fullPrice = docking.transform.Find("LobbyPanel/MainButtons/RepairPanel/FullPriceText").GetComponent<Text>();
        Assert.Equal(Lang.Get(5, 69) + ": " + MarketSystem.GetSimplePriceString(station.GetRepairPrice(true, ss)), fullPrice.text);
        Assert.Equal(0.6f, ss.HPBar.transform.GetChild(0).Find("HPBar").localScale.x, 3);   // the ship's bar shows it

        float rest = station.GetRepairPrice(true, ss);
        ss.cs.credits = rest - 1f;
        docking.RepairShip(true);                                           // too little for a full repair: nothing
        Assert.Equal(ss.baseHP * 0.6f, ss.currHP, 3);
        Assert.Equal(rest - 1f, ss.cs.credits, 3);
        ss.cs.credits = rest;
        docking.RepairShip(true);
        Assert.Equal(ss.baseHP, ss.currHP);
        Assert.Equal(0f, ss.cs.credits, 3);
        Assert.Equal(Lang.Get(5, 69) + ": -", fullPrice.text);
        Assert.Empty(PlayerLoop.exceptions);
    }
}
