/*
 * Raises weapon heat capacity by a flat amount and by a percentage. It works either directly on
 * each of the ship's slot caps or by adding into a weapon modifier set.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Weapon Heat Cap")]
public class SB_HeatCap : ShipBonus {

	public int heatCapBonus = 5;
	public float heatCapMod = 0.1f;


    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        for( int i = 0; i < ss.slotHeatCap.Length; i++) {
            if( heatCapBonus != 0 ) ss.slotHeatCap[ i ] += Mathf.RoundToInt(heatCapBonus* level* mod);
            // The flat bonus is added before the percentage, and each step rounds: cap 100, bonus
            // 5, mod 0.1 at level 2 gives 110, then 110 × 1.2 = 132.
            if( heatCapMod != 0 ) ss.slotHeatCap[i] = Mathf.RoundToInt( ss.slotHeatCap[i] * (1+heatCapMod * level * mod ));
        }
    }

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod) {
        if (heatCapBonus != 0) weaponMods.heatCapBonus += Mathf.RoundToInt(heatCapBonus * level * mod);
        // Here both parts are only added up; nothing is multiplied at this point.
        if (heatCapMod != 0) weaponMods.heatCapMod += heatCapMod* level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string s = "";
        if( heatCapBonus != 0 )
            s = colorStr + Lang.Get(5, 125)/*Ship Cooldown System*/ + ":</color> <b>" + (heatCapBonus > 0 ? "+" : "") + (heatCapBonus * level * mod).ToString("0") + "</b>";
        // heat cap percentage 
        if( heatCapMod != 0 ) {
            // Both parts share the same label and are split by a newline only when both are
            // nonzero.
            if (heatCapBonus != 0) s += "\n";
            s += colorStr + Lang.Get(5, 125)/*Ship Cooldown System*/ + ":</color> <b>" + (heatCapMod > 0 ? "+" : "") + (heatCapMod * 100 * level * mod).ToString("0.#") + "%</b>";
        }
        return s;
    }

}
