/*
 * Raises the ship's maximum flux charges by the scaled bonus rounded to an integer. The tooltip
 * shows the same number, with a plus only when positive, so 1.5 × 2 × 1 reads +3.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Max Flux Charges")]
public class SB_Flux : ShipBonus {

    public float bonusFluxCharges;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.maxFluxCharges += Mathf.RoundToInt(bonusFluxCharges * level * mod);
    }

    public override string GetStr(int level, float mod, string colorStr) {
        int fluxBonus = Mathf.RoundToInt( bonusFluxCharges * level * mod);
        return colorStr + Lang.Get(5, 411)/*Max Flux Charges*/ + ":</color> <b>" + ( fluxBonus > 0 ? "+" : "" ) + fluxBonus + "</b>";
    }

}
