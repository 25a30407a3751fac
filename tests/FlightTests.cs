using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Flying the player's ship: the energy panel's arrows move the weapon, shield and thruster levels (PlayerControl.ChangeEnergyFocus);
// the ship screen's key button binds the selected equipment's hotkey (ShipInfo.ChangeItemKey, EquipInputControl); a text's
// <key=N> shows the key bound to action N (Lang.ReplaceInputKeys).
public class FlightTests : GameTest
{
    [Fact]
    public void TheKeyButtonBindsThePressedKeyToTheEquipmentAndCancelKeepsTheOldOne()
    {
        SpaceShip ss = Scene1.Start(1);
        Scene1.Install(ss, 13, KeyCode.None);                                       // a barrier projector, worked by its key
        Transform canvas = GameObject.FindGameObjectWithTag("MainCanvas").transform;
        // The prompt needs its Text child. InputControl is activated so EquipInputControl runs,
        // while its Panel stays hidden until asked for.
        MenuTests.Make(canvas, "InputControl/Panel/Text:Text");                     // the key prompt: its panel shows on demand
        canvas.Find("InputControl").gameObject.SetActive(true);
        var input = canvas.Find("InputControl").GetComponent<EquipInputControl>();
        ShipInfo info = Scene1.ShipScreen(CraftingTests.OpenInventory());
        // These are the active equipment slots of item type 2, narrowed to the barrier projector
        // (equipment 13).
        EquipmentSlot slot = info.transform.Find("ShipInfo/Equipments/ScrollView/Panel").Cast<Transform>().Select(t => t.GetComponent<EquipmentSlot>())
            .First(e => e.gameObject.activeSelf && e.itemType == 2 && ss.shipData.equipments[e.itemIndex].equipmentID == 13);
        InstalledEquipment barrier = ss.shipData.equipments[slot.itemIndex];
        KeyCode old = barrier.buttonCode;
        // Alpha5 must differ from the current key, or rebinding to it would prove nothing.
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
        // The prompt reads the pressed key on its next frame.
        Input.pressed = KeyCode.Alpha5;
        Scene1.Frames(1);                                                           // the prompt takes the pressed key
        Assert.Equal(KeyCode.Alpha5, barrier.buttonCode);
        Assert.Equal(KeyCode.Alpha5, ss.activeEquips.Single(a => a.id == 13).key);  // the key now works the projector
        Assert.Equal("5", slot.transform.Find("Button/ButtonName").GetComponent<Text>().text);
        Assert.False(canvas.Find("InputControl/Panel").gameObject.activeSelf);
        Assert.False(ss.GetComponent<PlayerControl>().blockKeyboard);

        var keyboard = Rewired.ReInput.players.GetPlayer(0).controllers.maps.GetFirstMapInCategory(Rewired.ControllerType.Keyboard, 0, 0);
        // The "8" in <key=8> is the id of Key.Character, bound here to Alpha6.
        keyboard.buttonMaps.Add(new Rewired.ActionElementMap { actionId = (int)Key.Character, keyCode = KeyCode.Alpha6 });   // the options' key-binding window
        try { Assert.Equal("Press 6 to open", Lang.ReplaceInputKeys("Press <key=8> to open")); }      // a text shows the bound key
        finally { keyboard.buttonMaps.Clear(); }
        Assert.Empty(PlayerLoop.exceptions);
    }

    /// <summary>
    /// Returns the first shot fired, or null when the weapon fires nothing.
    /// </summary>
    static ProjectileControl Fire(Weapon gun)   // as PlayerControl fires a weapon while its key is held
    {
        return Combat.Shots(() => gun.Fire(null, true)).FirstOrDefault();
    }

    [Fact]
    public void TheEnergyPanelMovesTheLevelsWithinTheirBoundsAndScalesTheShotsAndTheirCost()
    {
        SpaceShip ss = Scene1.Start(1);
        CraftingTests.OpenInventory();                                              // the ship screen, which shows the new stats
        var puc = GameObject.FindGameObjectWithTag("PlayerUI").GetComponent<PlayerUIControl>();
        Weapon gun = ss.weapons.First(w => w.wRef.energyCost > 0);
        // The levels are weapons, shields and thrusters, each running from -3 to +2.
        Assert.Equal(new[] { 0, -3, 0 }, ss.energyMmt.level);                       // the shuttle has no shield generator

        Scene1.Frames(120);                                                         // the weapons load
        float energy = ss.stats.currEnergy;
        float damage = Fire(gun).damage, cost = energy - ss.stats.currEnergy;
        // Three presses from 0 stop at the +2 cap.
        for (int i = 0; i < 3; i++) puc.EnergyControlUp(0);
        Assert.Equal(2, ss.energyMmt.level[0]);                                     // +2 at most
        Scene1.Frames(120);                                                         // the weapon cools down
        energy = ss.stats.currEnergy;
        // Two levels at +15% each give 1.3 times the base damage.
        Assert.Equal(damage * 1.3f, Fire(gun).damage, 3);                           // +15% a level
        // Two levels at +50% each give 1 + 2 × 0.5 = 2 times the base energy cost.
        Assert.Equal(cost * 2f, energy - ss.stats.currEnergy, 3);                   // +50% energy a level

        puc.EnergyControlUp(1);
        Assert.Equal(-3, ss.energyMmt.level[1]);                                    // no shield to power
        for (int i = 0; i < 4; i++) puc.EnergyControlDown(2);
        Assert.Equal(-3, ss.energyMmt.level[2]);                                    // -3 at most: the thrusters are off
        // At level -3 the thrusters' value multiplier is 0.
        Assert.Equal(0f, ss.energyMmt.valueMod(2));
        Assert.Equal(ss.energyMmt.level, ss.shipData.energyLevels);                 // kept in the ship's data
        // Six presses from +2 go past -3, which also checks the lower bound.
        for (int i = 0; i < 6; i++) puc.EnergyControlDown(0);
        Scene1.Frames(120);
        Assert.Null(Fire(gun));                                                     // weapons off: no shot
        Assert.Empty(PlayerLoop.exceptions);
    }
}
