/*
 * Passive buff whose tooltip and icon text report the ship's gear charge count. It targets its own
 * ship, saves state and sets no cooldown here.
 */
using UnityEngine;

public class PB_ScavengersWit : PassiveBuff
{
    public override GameObject GetBaseBuffGO { get { return ObjManager.GetObj("Buffs/ScavengersWit"); } }
    protected override string BuffName { get { return Lang.Get(5, 429); } }
    public readonly int baseChance = 20;
    protected override string BuffDescription
    {
        get
        {
            // The bonus grows by 0.4% per charge, so 5 charges show "5 (+2% ...)" after a 20% base
            // chance.
            return Lang.Get(5, 430, "<b>" + baseChance + "%</b>", "<b>+0.4%</b>", ("<b>" + Lang.Get(5, 431) + "</b>"))
                + "\n\n" + Lang.Get(5, 432) + ": <b>" + ss.shipData.gearChargeCount + " (+" + (ss.shipData.gearChargeCount * 0.4f).ToString("0.#") + "% " + Lang.Get(23, 155) + ")</b>";
        }
    }
    protected override Sprite BuffImage { get { return ObjManager.GetSprite("Sprites/ScavengersWit"); } }

    public PB_ScavengersWit()
    {
        targetIsSelf = true;
        saveState = true;
    }

    public override void ShowBuffIconGO(string stringToShow = "", float countdown = 0)
    {
        // Ignores the passed text and shows the current charge count instead.
        base.ShowBuffIconGO(ss.shipData.gearChargeCount.ToString("0"), 0);
    }
}
