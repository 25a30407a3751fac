/*
 * Grants extra ship enhancement slots. The scaled count is rounded to a whole number in both the
 * applied stat and the tooltip, so the two agree.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Ship Enhancement Slot")]
public class SB_EnhancementSlot : ShipBonus {

    [Tooltip("Extra Enhancement slots")]
    public int extraSlots = 1;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        // Example: extraSlots 1, level 1, mod 1.5 gives RoundToInt(1.5) = 2, because Unity rounds
        // halves to even.
        ss.stats.extraShipEnhancement += Mathf.RoundToInt(extraSlots* level* mod);
    }

    public override string GetStr(int level, float mod, string colorStr) {
        return colorStr + Lang.Get(5, 377)/*Extra Ship Enhancement Slot*/ + ":</color> <b>" + (extraSlots > 0 ? "+" : "") + Mathf.RoundToInt(extraSlots* level* mod).ToString("0") + "</b>";
    }

}
