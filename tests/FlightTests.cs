using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Flying the player's ship: the energy panel's arrows move the weapon, shield and thruster levels (PlayerControl.ChangeEnergyFocus);
// the ship screen's key button binds the selected equipment's hotkey (ShipInfo.ChangeItemKey, EquipInputControl).
public class FlightTests : GameTest
{
    // the ship screen's equipment tab, as PlayerShipTests opens it
    static ShipInfo ShipScreen(Inventory inv)
    {
        MenuTests.Make(inv.transform, "ShipInfo:Image ShipInfo/BtnClose ShipDataScreen/Text:Text ShipInfo/ShipView/HelpText ShipInfo/Equipments/TextDelay:Text " +
            "ShipInfo/Equipments/BtnRemove/Text:Text ShipInfo/Equipments/BtnRemoveAll/Text:Text ShipInfo/Equipments/BtnChangeDelay ShipInfo/Equipments/BtnChangeKey " +
            "ShipInfo/Equipments/BtnUpgrade ShipInfo/Equipments/BtnSetup ShipInfo/Equipments/BtnSetControl ShipInfo/Equipments/BtnSetControlAll " +
            "ShipInfo/Equipments/Selection/BtnWeapons/Selection ShipInfo/Equipments/Selection/BtnEquipment/Selection ShipInfo/Equipments/Selection/BtnCrew/Selection");
        inv.transform.Find("ShipInfo/Equipments/Selection/BtnCrew/Image").gameObject.AddComponent<ColorLerpAnimated>();
        var info = inv.GetComponent<ShipInfo>();
        info.equipmentSlot = MenuTests.Make(new GameObject("EquipmentSlot").transform, "Button/SelectImage Button/EquipName:UnityEngine.RectTransform:Text Button/Image:Image Button/ButtonName:Text");
        Object.DontDestroyOnLoad(info.equipmentSlot);
        info.equipmentSlot.transform.Find("Button").gameObject.AddComponent<Button>();
        info.equipmentSlot.AddComponent<EquipmentSlot>();
        info.Open(0);
        info.SwitchGearMode(1);
        return info;
    }

    [Fact]
    public void TheKeyButtonBindsThePressedKeyToTheEquipmentAndCancelKeepsTheOldOne()
    {
        SpaceShip ss = Scene1.Start(1);
        ss.shipData.equipments.Add(new InstalledEquipment(13, 1, 1));               // a barrier projector, worked by its key
        ss.changeActiveEquipment = true;
        ss.GetComponent<PlayerControl>().CalculateShip(true);
        Transform canvas = GameObject.FindGameObjectWithTag("MainCanvas").transform;
        MenuTests.Make(canvas, "InputControl/Panel/Text:Text");                     // the key prompt: its panel shows on demand
        canvas.Find("InputControl").gameObject.SetActive(true);
        var input = canvas.Find("InputControl").GetComponent<EquipInputControl>();
        ShipInfo info = ShipScreen(CraftingTests.OpenInventory());
        EquipmentSlot slot = info.transform.Find("ShipInfo/Equipments/ScrollView/Panel").Cast<Transform>().Select(t => t.GetComponent<EquipmentSlot>())
            .First(e => e.gameObject.activeSelf && e.itemType == 2 && ss.shipData.equipments[e.itemIndex].equipmentID == 13);
        InstalledEquipment barrier = ss.shipData.equipments[slot.itemIndex];
        KeyCode old = barrier.buttonCode;
        Assert.NotEqual(KeyCode.Alpha5, old);

        slot.SlotClick();
        info.ChangeItemKey();                                                       // BtnChangeKey
        Assert.True(canvas.Find("InputControl/Panel").gameObject.activeSelf);
        Assert.Equal(Lang.Get(6, 65, EquipmentDB.GetEquipment(13).equipName), canvas.Find("InputControl/Panel/Text").GetComponent<Text>().text);
        Assert.True(ss.GetComponent<PlayerControl>().blockKeyboard);                // the key goes to the prompt, not to the ship
        input.CloseInputPanel();                                                    // Cancel
        Assert.False(canvas.Find("InputControl/Panel").gameObject.activeSelf);
        Assert.Equal(old, barrier.buttonCode);

        info.ChangeItemKey();
        typeof(EquipInputControl).GetMethod("ReturnKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(input, new object[] { KeyCode.Alpha5 });                        // what its Update does with a pressed key
        Assert.Equal(KeyCode.Alpha5, barrier.buttonCode);
        Assert.Equal(KeyCode.Alpha5, ss.activeEquips.Single(a => a.id == 13).key);  // the key now works the projector
        Assert.Equal("5", slot.transform.Find("Button/ButtonName").GetComponent<Text>().text);
        Assert.False(canvas.Find("InputControl/Panel").gameObject.activeSelf);
        Assert.False(ss.GetComponent<PlayerControl>().blockKeyboard);
        Assert.Empty(PlayerLoop.exceptions);
    }

    static ProjectileControl Fire(Weapon gun)   // as PlayerControl fires a weapon while its key is held
    {
        var before = PlayerLoop.sceneObjects.ToList();
        gun.Fire(null, true);
        return PlayerLoop.sceneObjects.Except(before).Select(g => g.GetComponent<ProjectileControl>()).FirstOrDefault(p => p != null);
    }

    [Fact]
    public void TheEnergyPanelMovesTheLevelsWithinTheirBoundsAndScalesTheShotsAndTheirCost()
    {
        SpaceShip ss = Scene1.Start(1);
        CraftingTests.OpenInventory();                                              // the ship screen, which shows the new stats
        var puc = GameObject.FindGameObjectWithTag("PlayerUI").GetComponent<PlayerUIControl>();
        Weapon gun = ss.weapons.First(w => w.wRef.energyCost > 0);
        Assert.Equal(new[] { 0, -3, 0 }, ss.energyMmt.level);                       // the shuttle has no shield generator

        Scene1.Frames(120);                                                         // the weapons load
        float energy = ss.stats.currEnergy;
        float damage = Fire(gun).damage, cost = energy - ss.stats.currEnergy;
        for (int i = 0; i < 3; i++) puc.EnergyControlUp(0);
        Assert.Equal(2, ss.energyMmt.level[0]);                                     // +2 at most
        Scene1.Frames(120);                                                         // the weapon cools down
        energy = ss.stats.currEnergy;
        Assert.Equal(damage * 1.3f, Fire(gun).damage, 3);                           // +15% a level
        Assert.Equal(cost * 2f, energy - ss.stats.currEnergy, 3);                   // +50% energy a level

        puc.EnergyControlUp(1);
        Assert.Equal(-3, ss.energyMmt.level[1]);                                    // no shield to power
        for (int i = 0; i < 4; i++) puc.EnergyControlDown(2);
        Assert.Equal(-3, ss.energyMmt.level[2]);                                    // -3 at most: the thrusters are off
        Assert.Equal(0f, ss.energyMmt.valueMod(2));
        Assert.Equal(ss.energyMmt.level, ss.shipData.energyLevels);                 // kept in the ship's data
        for (int i = 0; i < 6; i++) puc.EnergyControlDown(0);
        Scene1.Frames(120);
        Assert.Null(Fire(gun));                                                     // weapons off: no shot
        Assert.Empty(PlayerLoop.exceptions);
    }
}
