using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The station's hangar, from the inventory while docked: a ship stored there is flown in place of the player's with its
// loadout (Inventory.EquipItem -> EquipSpaceShip, GameDataInfo's ship loadouts), and the ship left behind keeps its own.
public class HangarTests : GameTest
{
    // the crafting panel's ship enhancement screen, which a ship change refreshes (ShipEnhancement.inst)
    static void Workshop()
    {
        // A ship change refreshes this screen, so its children must exist before any swap.
        Transform panel = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("StationDocking/CraftingPanel");
        MenuTests.Make(panel, "Weapons Blueprints ShipEnhancement/ModelText:Text ShipEnhancement/SlotsPanel ShipEnhancement/ShipBonusPanel:UnityEngine.RectTransform " +
            "ShipEnhancement/ShipBonusPanel/ScrollView/Panel:UnityEngine.RectTransform ShipEnhancement/ShipBonusPanel/BonusInfo/BonusText:Text " +
            "ShipEnhancement/ShipBonusPanel/BonusInfo/GearChargeText:Text ShipEnhancement/ShipBonusPanel/BonusInfo/BtnBuildWithCharges " +
            "ShipEnhancement/ShipBonusPanel/BonusInfo/Materials/ScrollView/Panel");
        var workshop = panel.gameObject.AddComponent<ShipEnhancement>();
        // One prefab serves both slot kinds.
        workshop.shipEnhanceSlot = workshop.shipEnhanceShipBonusSlot = CraftingTests.Prefab("EnhancementSlot", "Text:Text Button/Text:Text");
        workshop.shipEnhanceSlot.AddComponent<ShipEnhancementSlot>();
    }

    // the inventory's slot showing this ship, clicked
    static void Select(Inventory inv, int modelID)
    {
        var cs = GameObject.FindGameObjectWithTag("Player").GetComponent<CargoSystem>();
        // Slots that are inactive or have a negative itemIndex hold no cargo entry and are
        // skipped. itemType 4 marks ships, as stored below.
        inv.transform.Find("InventoryUI/ScrollView/Panel").Cast<Transform>().Select(t => t.GetComponent<InventorySlot>())
            .First(sl => sl.gameObject.activeSelf && sl.itemIndex >= 0 && cs.cargo[sl.itemIndex].itemType == 4 && cs.cargo[sl.itemIndex].itemID == modelID).SlotClick();
    }

    [Fact]
    public void AShipInTheHangarIsFlownWithItsLoadoutAndTheOneLeftKeepsItsOwn()
    {
        SpaceShip ss = Scene1.Start(1);
        Station station = StationSystem.GetStation(GameData.data.GetCurrentSector().stationIDs[0]);
        Inventory inv = CraftingTests.OpenInventory();
        Workshop();
        Scene1.Dock(station);
        SpaceShipData shuttle = GameData.data.spaceShipData;
        // The last argument keeps it in this station's storage, not aboard.
        ss.cs.StoreItem(4, 2, 1, 1, 0f, station.id);                           // a yacht in the station's hangar
        // The test edits the loadout object kept with the cargo entry. The swap later flies that
        // same object, so the added weapon shows on the ship.
        SpaceShipData yacht = ss.cs.cargo.Single(c => c.itemType == 4).GetShipLoadout();   // its loadout: the basic gear
        yacht.weapons.Add(new EquipedWeapon(7, 0, KeyCode.Mouse0, 0f, 1));       // and a weapon fitted
        inv.Open(2, false);                                                     // the inventory beside the station's crafting screen

        // One HP short of full, so the swap is refused.
        ss.currHP = ss.baseHP - 1f;
        Select(inv, 2);
        inv.EquipItem();                                                        // refused: repair first
        // The loadouts are compared by reference: the swap moves these objects between ship and
        // hangar.
        Assert.Same(shuttle, GameData.data.spaceShipData);
        Assert.Contains(Lang.Get(6, 40), GameObject.FindGameObjectWithTag("InfoPanel").transform.Find("Warning").GetComponent<Text>().text);
        Assert.Equal(2, ss.cs.cargo.Single(c => c.itemType == 4).itemID);
        ss.currHP = ss.baseHP;
        inv.EquipItem();
        Scene1.Frames(1);                                                       // refitted once more the next frame (calculateShipASAP)
        Assert.Same(yacht, GameData.data.spaceShipData);                       // flown with its loadout
        // Model 2 shows as ShipModel02.
        Assert.NotNull(ss.transform.Find("ShipModel/ShipModel02"));
        Assert.Equal(new[] { 7 }, ss.weapons.Select(w => w.wRef.index));
        CargoItem left = ss.cs.cargo.Single(c => c.itemType == 4);
        Assert.Equal(1, left.itemID);                                           // the shuttle waits in the hangar
        Assert.Equal(station.id, left.stockStationID);
        Assert.Same(shuttle, left.GetShipLoadout());                            // with its own loadout
        Assert.Empty(PlayerLoop.exceptions);
    }
}
