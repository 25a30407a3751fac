/*
 * Raises how many fleet ships the ship can control, by the rounded product of bonus, level and
 * mod. The tooltip shows the same count, with a plus sign when the base bonus is positive.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Fleet Commander Bonus")]
public class SB_FleetCommander : ShipBonus {

	public int fleetCommanderBonus = 1;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.fleetCommanderBonus += Mathf.RoundToInt( fleetCommanderBonus * level* mod );
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string prefix = "";
        if( fleetCommanderBonus > 0 ) prefix = "+";
        return colorStr + Lang.Get(23, 99, prefix + Mathf.RoundToInt( fleetCommanderBonus* level* mod ).ToString("0") )/*Fleet Control +{0} Ships*/;
    }

}
