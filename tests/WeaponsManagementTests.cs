using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The developer's weapon list (WeaponsManagement): a slot per predefined weapon, sorted by item level, refreshed twice a second.
public class WeaponsManagementTests : GameTest
{
    [Fact]
    public void TheListHasASlotForEachPredefinedWeapon()
    {
        new GameObject("GameManager").AddComponent<GameManager>().enabled = false;   // it reads the predefinitions
        var slot = MenuTests.Make(new GameObject("Slot").transform, "TextIL:Text TextTL:Text TextName:Text TextDmg:Text TextDPS:Text TextPrice:Text");
        slot.SetActive(false);                                                    // a prefab, not in the scene
        slot.AddComponent<WeaponManagementSlot>();
        var tool = MenuTests.Make(new GameObject("WeaponsManagement").transform, "ScrollView/Viewport/Panel:UnityEngine.RectTransform");
        var wm = tool.AddComponent<WeaponsManagement>();
        wm.ssPanel = tool.transform.Find("ScrollView/Viewport/Panel");
        wm.weapManagementSlot = slot;
        // Twice a second is every 30 frames at 60 a second, so 40 frames cover Start and at least
        // one refresh.
        PlayerLoop.Run(40);                                                       // Start, then a refresh
        TWeapon[] weapons = GameManager.predefinitions.weapons;
        // Every predefined weapon gets a slot, those of tech level 99 included.
        Assert.Equal(weapons.Length, wm.ssPanel.childCount);
        // Only slots of tech levels other than 99 hold a weapon; indices are sorted on both sides
        // so the item-level order doesn't matter.
        Assert.Equal(weapons.Where(w => w.techLevel != 99).Select(w => w.index).OrderBy(i => i),
            wm.ssPanel.Cast<Transform>().Select(t => t.GetComponent<WeaponManagementSlot>().weapon).Where(w => w != null).Select(w => w.index).OrderBy(i => i));
        Assert.Empty(PlayerLoop.exceptions);
    }
}
