using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Crafting: the blueprints the character learns (PlayerCharacter.AddBlueprint/GetBlueprint), the materials things take
// (GenericCargoItem.GetCraftingMaterials, Crafting), the blueprint panel (BlueprintCrafting) that builds from the cargo, the
// workshop's ship enhancements and custom weapons beside it, and the inventory's scrapping and upgrades.
public class CraftingTests : GameTest
{
    // The station's crafting panel (StationDocking/CraftingPanel) with its blueprint list
    static BlueprintCrafting Panel(Transform panel)
    {
        var matSlot = MenuTests.Make(new GameObject("CraftMatSlot").transform,
            "Button/ItemName:Text Button/Quantity:Text Button/Image:Image Button/SelectImage").AddComponent<CraftingMaterialSlot>();
        MenuTests.Make(panel, "Weapons ShipEnhancement " +
            "Blueprints/BlueprintsPanel/ScrollView/Panel:UnityEngine.RectTransform Blueprints/Item/Materials/ScrollView/Panel:UnityEngine.RectTransform " +
            "Blueprints/Item/ItemText:Text Blueprints/Item/ItemText/Image:Image Blueprints/QuantityText:Text Blueprints/TierPanel/TierText:Text " +
            "Blueprints/Toggles/BtnWeapons/Selection Blueprints/Toggles/BtnEquipment/Selection Blueprints/Toggles/BtnItems/Selection Blueprints/Toggles/BtnShips/Selection");
        var crafting = panel.gameObject.AddComponent<BlueprintCrafting>();
        crafting.craftMatSlot = matSlot.gameObject;
        crafting.blueprintSlot = Prefab("BlueprintSlot", "Button/ItemName:Text Button/Image:Image Button/SelectImage");
        crafting.blueprintSlot.AddComponent<BlueprintSlot>();
        return crafting;
    }

    // a prefab the scene names in a field: active, asleep under an inactive holder (its copies wake when made)
    public static GameObject Prefab(string name, string paths)
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        Object.DontDestroyOnLoad(holder);
        var go = MenuTests.Make(new GameObject(name).transform, paths);
        go.transform.SetParent(holder.transform);
        return go;
    }

    // the crafting panel's other screens: the ship enhancements and the custom weapons, beside the blueprints
    static ShipEnhancement Workshop(Transform panel)
    {
        BlueprintCrafting crafting = Panel(panel);
        MenuTests.Make(panel, "ShipEnhancement/ModelText:Text ShipEnhancement/SlotsPanel ShipEnhancement/ShipBonusPanel:UnityEngine.RectTransform " +
            "ShipEnhancement/ShipBonusPanel/ScrollView/Panel:UnityEngine.RectTransform ShipEnhancement/ShipBonusPanel/BonusInfo/BonusText:Text " +
            "ShipEnhancement/ShipBonusPanel/BonusInfo/GearChargeText:Text ShipEnhancement/ShipBonusPanel/BonusInfo/BtnBuildWithCharges " +
            "ShipEnhancement/ShipBonusPanel/BonusInfo/Materials/ScrollView/Panel:UnityEngine.RectTransform " +
            "Weapons/Panels/Components/ScrollView/Panel:UnityEngine.RectTransform Weapons/Panels/Components/FreeBoosterText:Text " +
            "Weapons/Panels/Modifiers/ScrollView/Panel:UnityEngine.RectTransform Weapons/MixPanels/Components/ScrollView/Panel:UnityEngine.RectTransform " +
            "Weapons/MixPanels/Modifiers/ScrollView/Panel:UnityEngine.RectTransform Weapons/Result/Text1:Text Weapons/Result/Text2:Text " +
            "Weapons/Result/CompareText:Text Weapons/Result/ShowRawToggle:Toggle Weapons/Result/EdtWeaponName:InputField");
        var workshop = panel.gameObject.AddComponent<ShipEnhancement>();
        workshop.shipEnhanceSlot = Prefab("EnhancementSlot", "Text:Text Button/Text:Text");
        workshop.shipEnhanceSlot.AddComponent<ShipEnhancementSlot>();
        workshop.shipEnhanceShipBonusSlot = workshop.shipEnhanceSlot;
        workshop.craftMatSlot = crafting.craftMatSlot;
        var weapons = panel.gameObject.AddComponent<WeaponCrafting>();
        weapons.currWeapon = new TWeapon();                                      // a scene's component: Unity serializes the field, never null
        weapons.componentSlot = Prefab("ComponentSlot", "Button/New Button/Text:Text Button/Image:Image");
        weapons.componentSlot.transform.Find("Button").gameObject.AddComponent<Button>();
        weapons.componentSlot.AddComponent<WeaponComponentSlot>();
        weapons.modifierSlot = Prefab("ModifierSlot", "Button/New Button/Text:Text Button/Image:Image");
        weapons.modifierSlot.transform.Find("Button").gameObject.AddComponent<Button>();
        weapons.modifierSlot.AddComponent<WeaponModifierSlot>();
        return workshop;
    }

    // The play scene's inventory opened: its item list (an item slot per cargo stack) and the ship info beside it, set up in a frame
    public static Inventory OpenInventory()
    {
        Transform canvas = GameObject.FindGameObjectWithTag("MainCanvas").transform;
        MenuTests.Make(canvas, "SideInfo:UnityEngine.RectTransform AssignCaptainDialog/Panel/Panel AssignCaptainDialog/Panel/Tittle:Text AssignCaptainDialog/Panel/Warning " +
            "InputDialog/Panel/NumberInput:InputField InputDialog/Panel/TextInput:InputField InputDialog/Panel/BtnExecute/Text:Text InputDialog/Panel/Text:Text " +
            "CrewAssignDialog/Panel/Panel");                                      // the dialogs it closes
        canvas.Find("AssignCaptainDialog").gameObject.AddComponent<AssignCaptainDialog>();
        canvas.Find("InputDialog").gameObject.AddComponent<InputDialog>();
        canvas.Find("CrewAssignDialog").gameObject.AddComponent<CrewAssignDialog>();
        Transform inv = canvas.Find("Inventory");
        MenuTests.Make(inv, "InventoryUI/Selection/BtnCargo/ItemCount:Text InventoryUI/Selection/BtnCargo/Selection InventoryUI/Selection/BtnPassengers/ItemCount:Text " +
            "InventoryUI/Selection/BtnPassengers/Selection InventoryUI/Selection/BtnFleet/ItemCount:Text InventoryUI/Selection/BtnFleet/Selection " +
            "InventoryUI/BtnEquip/Text:Text InventoryUI/BtnLoad:UnityEngine.RectTransform InventoryUI/BtnLoad/Text:Text InventoryUI/BtnLoadX/Text:Text InventoryUI/BtnLoadAll/Text:Text InventoryUI/BtnStashMaterials/Text:Text " +
            "InventoryUI/BtnDestroy/Text:Text InventoryUI/BtnDestroyAll/Text:Text InventoryUI/BtnAddToFleet/Text:Text InventoryUI/BtnRename/Text:Text InventoryUI/BtnUpgrade/Text:Text " +
            "InventoryUI/BtnScrap/Text:Text InventoryUI/BtnJettison/Text:Text InventoryUI/BtnJettisonX/Text:Text InventoryUI/BtnLoad/Image:UnityEngine.RectTransform InventoryUI/BtnLoadAll/Image:UnityEngine.RectTransform InventoryUI/ScrollView/Panel:UnityEngine.RectTransform InventoryUI/SellPanel/ButtonSell:Button InventoryUI/SellPanel/ButtonSellX:Button InventoryUI/SellPanel/ButtonSellAll:Button " +
            "InventoryUI/SellPanel/TextSellAll:Text InventoryUI/SellPanel/PriceSellAll:Text InventoryUI/SellPanel/PriceSell:Text InventoryUI/FreeSpace:Text InventoryUI/Credits:Text ConfirmPanel/MainText:Text " +
            "" +
            "ShipInfo/BtnEndEditing ShipInfo/ShipView/ShipImage:Image ShipInfo/ShipView/3DShipView:RawImage ShipInfo/ShipView/WeaponSlotPlaces " +
            "ShipInfo/ShipView/ShipName:Text ShipDataScreen ShipInfo/Equipments/ScrollView/Panel:UnityEngine.RectTransform ShipInfo/Equipments/Selection/BtnCrew/Image:Image Lootfilter");
        inv.Find("Lootfilter").gameObject.SetActive(false);
        inv.Find("Lootfilter").gameObject.AddComponent<LootfilterControl>();
        var slot = Prefab("InventorySlot", "Button/New Button/ItemName:UnityEngine.RectTransform:Text Button/Image:Image Button/SelectImage");
        slot.transform.Find("Button").gameObject.AddComponent<Button>();
        slot.AddComponent<InventorySlot>();
        inv.GetComponent<Inventory>().Slot = slot;
        inv.gameObject.SetActive(true);
        Scene1.Frames(1);
        return inv.GetComponent<Inventory>();
    }

    [Fact]
    public void BlueprintPanelListsTheMaterialsAndRefusesToBuildWithoutThem()
    {
        var cs = MarketTests.NewGame().cs;
        PChar.Char.AddBlueprint(3, 7, 1f);   // supplies: (3) alloy plates + (1) circuitry make 2
        var canvas = MenuTests.Make(new GameObject("MainCanvas") { tag = "MainCanvas" }.transform,
            "Tooltip:Tooltip Inventory:Inventory InfoPanel/Text:Text InfoPanel/Warning:Text InfoPanel:InfoPanelControl").transform;
        cs.StoreItem(3, 6, 1, 5);
        var crafting = Panel(new GameObject("CraftingPanel").transform);
        var panel = crafting.gameObject;

        crafting.SelectBlueprint(new GenericCargoItem(3, 7, 1), true);
        var mats = panel.transform.Find("Blueprints/Item/Materials/ScrollView/Panel");
        Assert.Equal(new[] { 6, 8 }, mats.Cast<Transform>().Select(t => t.GetComponent<CraftingMaterialSlot>().item.id));
        Assert.StartsWith(ColorSys.silver, mats.GetChild(0).Find("Button/Quantity").GetComponent<Text>().text);   // enough aboard
        Assert.StartsWith(ColorSys.infoNeg, mats.GetChild(1).Find("Button/Quantity").GetComponent<Text>().text);  // missing

        crafting.Build(1);
        Assert.True(canvas.Find("InfoPanel/Warning").gameObject.activeSelf);   // not enough resources
        Assert.Equal(5, cs.CheckCargoItemQuantity(3, 6, -1));
        Assert.Equal(0, cs.CheckCargoItemQuantity(3, 7, -1));
    }

    static string Materials(int type, int id, int tier)
    {
        return string.Join(" ", new GenericCargoItem(type, id, tier).GetCraftingMaterials(tier).Select(m => m.quantity + "x" + m.itemID));
    }

    [Fact]
    public void MaterialsFollowTheItemsLevelSizeOriginAndTier()
    {
        MarketTests.NewGame();
        Assert.Equal("3x6 1x8", Materials(3, 7, 1));        // an item's own list
        Assert.Equal("3x42", Materials(3, 6, 1));           // none given: scrap
        Assert.Equal("3x43", Materials(2, 0, 1));           // level 2, space 2: microchips, 2 + space / 2
        Assert.Equal("3x45", Materials(2, 7, 1));           // level 45: quantum cores
        Assert.Equal("3x43 1x51", Materials(2, 1, 1));      // a faction's equipment: a structural reinforcement too
        Assert.Equal("2x43 1x51", Materials(2, 2, 1));      // elite equipment: the same
        Assert.Equal("3x43 2x50", Materials(2, 3, 4));      // tier 4 generator: one more microchip, two power cells
        var enhancement = Resources.Load<ShipBonus>("ShipBonus/Enhancements/HullReinforcement");   // the workshop's ship enhancements, by rank: 1
        Assert.Equal("3x43 1x44", string.Join(" ", Crafting.GetShipBonusCraftingMaterials(enhancement).Select(m => m.quantity + "x" + m.itemID)));
        Assert.Equal(2, Crafting.GetShipBonusCraftingCostWithGearCharges(enhancement));
    }

    [Fact]
    public void BlueprintsAreKnownFromLevelOneAndEachLevelLearnsSlower()
    {
        MarketTests.NewGame();
        var ch = PChar.Char;
        ch.AddBlueprint(2, 3, 0.5f);
        Assert.Null(ch.GetBlueprint(2, 3, true));          // half learnt: not craftable yet
        ch.AddBlueprint(2, 3, 0.5f);
        Assert.Equal(1, ch.GetBlueprintLevel(2, 3));
        ch.AddBlueprint(2, 3, 1f);
        Assert.Equal(1f + 1f / 1.5f, ch.GetBlueprint(2, 3).progress, 4);
        for (int i = 0; i < 10; i++) ch.AddBlueprint(2, 3, 1f);
        Assert.Equal(4, ch.GetBlueprintLevel(2, 3));        // equipment tops out at tier 4
        Assert.False(ch.AddBlueprint(2, 3, 1f));
        ch.AddBlueprint(3, 7, 1f);
        Assert.True(ch.HasBlueprintMaxed(3, 7));            // a plain item has a single level
    }

    [Fact]
    public void BlueprintPanelBuildsTheItemFromTheMaterialsAboard()
    {
        SpaceShip ss = Scene1.Start(1);
        Transform canvas = GameObject.FindGameObjectWithTag("MainCanvas").transform;
        OpenInventory();
        PChar.Char.AddBlueprint(3, 20, 1f);    // the upgrade kit, a new game's blueprint: (2) microchips + (1) power cell
        ss.cs.StoreItem(3, 43, 1, 3);
        ss.cs.StoreItem(3, 50, 1, 1);
        var crafting = Panel(canvas.Find("StationDocking/CraftingPanel"));
        crafting.Open();                                                            // the station's crafting screen, with the inventory
        crafting.SelectBlueprint(new GenericCargoItem(3, 20, 1), true);
        float xp = PChar.Char.currXP;
        crafting.Build(1);
        Assert.Equal(1, ss.cs.CheckCargoItemQuantity(3, 20, -1));
        Assert.Equal(1, ss.cs.CheckCargoItemQuantity(3, 43, -1));
        Assert.Equal(0, ss.cs.CheckCargoItemQuantity(3, 50, -1));
        Assert.True(PChar.Char.currXP > xp);
        Assert.False(canvas.Find("InfoPanel/Warning").gameObject.activeSelf);
        Assert.Empty(PlayerLoop.exceptions);
    }

    // the inventory's slot showing this cargo stack, clicked
    static void Select(Inventory inv, int itemType, int itemID, int rarity)
    {
        var cs = GameObject.FindGameObjectWithTag("Player").GetComponent<CargoSystem>();
        Transform list = inv.transform.Find("InventoryUI/ScrollView/Panel");
        list.Cast<Transform>().Select(t => t.GetComponent<InventorySlot>()).First(sl => sl.itemIndex >= 0 && cs.cargo[sl.itemIndex].itemType == itemType
            && cs.cargo[sl.itemIndex].itemID == itemID && cs.cargo[sl.itemIndex].rarity == rarity).SlotClick();
    }

    [Fact]
    public void TheInventoryScrapsEquipmentIntoPartsAndUpgradesAnotherWithAKit()
    {
        SpaceShip ss = Scene1.Start(1);
        Inventory inv = OpenInventory();
        ss.cs.StoreItem(2, 8, 1, 1);                   // a cargo bay upgrade (space 2)
        ss.cs.StoreItem(2, 3, 1, 1);                   // a primary generator
        ss.cs.StoreItem(3, 20, 1, 1);                  // an upgrade kit: up to tier 2
        inv.Open(1);
        Select(inv, 2, 8, 1);
        inv.ScrapItem();
        Assert.Equal(0, ss.cs.CheckCargoItemQuantity(2, 8, -1));
        Assert.Equal(3, ss.cs.CheckCargoItemQuantity(3, 1, -1));                 // 1 + its space in copper
        Assert.NotNull(PChar.Char.GetBlueprint(2, 8, false));                    // and a start on its blueprint
        Select(inv, 2, 3, 1);
        inv.UpgradeItem();
        Assert.Equal(1, ss.cs.cargo.Count(c => c.itemType == 2 && c.itemID == 3 && c.rarity == 2));
        Assert.Equal(0, ss.cs.CheckCargoItemQuantity(3, 20, -1));                // the kit is spent
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void TheWorkshopBuildsAShipEnhancementFromItsMaterials()
    {
        SpaceShip ss = Scene1.Start(1);
        OpenInventory();
        ss.cs.StoreItem(3, 43, 1, 3);                  // a rank 1 enhancement: (3) microchips + (1) computer board
        ss.cs.StoreItem(3, 44, 1, 1);
        Transform panel = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("StationDocking/CraftingPanel");
        ShipEnhancement workshop = Workshop(panel);
        workshop.Open();
        int id = ShipBonusDB.GetShipEnhancementBonusIDList().Single();         // the shipped one (ShipBonus/Enhancements/HullReinforcement)
        float hp = ss.baseHP;
        workshop.SelectShipBonus(id);
        workshop.Build(1);
        Assert.Equal(new[] { id }, GameData.data.spaceShipData.enhancements);
        Assert.Equal(0, ss.cs.CheckCargoItemQuantity(3, 43, -1) + ss.cs.CheckCargoItemQuantity(3, 44, -1));
        Assert.Equal(hp + 40, ss.baseHP);                                        // its hull bonus
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void TheWorkshopBuildsACustomWeaponFromAComponent()
    {
        SpaceShip ss = Scene1.Start(1);
        OpenInventory();
        Transform panel = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("StationDocking/CraftingPanel");
        Workshop(panel);
        Scene1.Frames(1);                                                        // the weapon screen sets itself up and closes the panel
        Station station = GameData.data.stationList[0];
        panel.parent.GetComponent<DockingUI>().station = station;               // docked there
        panel.gameObject.SetActive(true);
        Transform character = MenuTests.Make(panel.parent.parent, "Character/MainPanel").transform.Find("Character");
        character.gameObject.SetActive(true);                                    // the character screen has woken, closed
        character.Find("MainPanel").gameObject.SetActive(false);
        character.gameObject.SetActive(false);
        var weapons = panel.GetComponent<WeaponCrafting>();
        weapons.Open();
        ss.cs.StoreItem(3, 9, 1, 2);                   // the laser core: (2) titanium + (2) microchips
        ss.cs.StoreItem(3, 43, 1, 2);
        ss.cs.credits = 5000f;
        int count = GameData.data.weaponList.Count;
        weapons.SelectComponent(0, 0);
        weapons.AddComponent();
        weapons.BuildWeapon();
        Assert.Equal(count + 1, GameData.data.weaponList.Count);
        TWeapon made = GameData.data.weaponList[count];
        Assert.True(made.isCrafted && made.type == WeaponType.Energy && made.damage == 6);
        Assert.Equal(1, ss.cs.CheckCargoItemQuantity(1, count, -1));
        Assert.Equal(0, ss.cs.CheckCargoItemQuantity(3, 9, -1) + ss.cs.CheckCargoItemQuantity(3, 43, -1));
        Assert.True(ss.cs.credits < 5000f);

        Transform dialog = InputDialog.inst.transform.Find("Panel");             // renamed after an amount dialog was left empty
        InputDialog.inst.Open(4);
        dialog.Find("NumberInput").GetComponent<InputField>().text = "";
        InputDialog.inst.Close();
        InputDialog.inst.Open(10, count);                                        // the inventory's rename button, for the new weapon
        dialog.Find("TextInput").GetComponent<InputField>().text = "Mine";
        InputDialog.inst.Execute();
        Assert.Equal("Mine", made.name);
        Assert.Empty(PlayerLoop.exceptions);
    }
}
