using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Crafting: the blueprints the character learns (PlayerCharacter.AddBlueprint/GetBlueprint), the materials things take
// (GenericCargoItem.GetCraftingMaterials, Crafting), and the blueprint panel (BlueprintCrafting) that builds from the cargo.
public class CraftingTests : GameTest
{
    [Fact]
    public void BlueprintPanelListsTheMaterialsAndRefusesToBuildWithoutThem()
    {
        var cs = MarketTests.NewGame().cs;
        PChar.Char.AddBlueprint(3, 7, 1f);   // supplies: (3) alloy plates + (1) circuitry make 2
        var canvas = MenuTests.Make(new GameObject("MainCanvas") { tag = "MainCanvas" }.transform,
            "Tooltip:Tooltip Inventory:Inventory InfoPanel/Text:Text InfoPanel/Warning:Text InfoPanel:InfoPanelControl").transform;
        cs.StoreItem(3, 6, 1, 5);
        var matSlot = MenuTests.Make(new GameObject("CraftMatSlot").transform,
            "Button/ItemName:Text Button/Quantity:Text Button/Image:Image Button/SelectImage").AddComponent<CraftingMaterialSlot>();
        var panel = MenuTests.Make(new GameObject("CraftingPanel").transform, "Weapons ShipEnhancement " +
            "Blueprints/BlueprintsPanel/ScrollView/Panel:UnityEngine.RectTransform Blueprints/Item/Materials/ScrollView/Panel:UnityEngine.RectTransform " +
            "Blueprints/Item/ItemText:Text Blueprints/Item/ItemText/Image:Image Blueprints/QuantityText:Text Blueprints/TierPanel/TierText:Text " +
            "Blueprints/Toggles/BtnWeapons/Selection Blueprints/Toggles/BtnEquipment/Selection Blueprints/Toggles/BtnItems/Selection Blueprints/Toggles/BtnShips/Selection");
        var crafting = panel.AddComponent<BlueprintCrafting>();
        crafting.craftMatSlot = matSlot.gameObject;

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
}
