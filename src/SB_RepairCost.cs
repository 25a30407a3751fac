using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Repair Cost")]
public class SB_RepairCost : ShipBonus {

    [Tooltip("default == 1.2 (20% more expensive). 1 == no change.")]
    public float repairCost = 1.2f; // setting it to value higher than 1 makes repair more expensive

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        // The factor compounds per level rather than adding. Example: 1.2 at level 2 gives 1.44. A
        // value of 1 leaves the cost unchanged.
        ss.stats.repairCost *= Mathf.Pow( repairCost, level * mod);
    }

    public override string GetStr(int level, float mod, string colorStr) {
        return GetStr( level, mod, colorStr,false );
    }

    public override string GetStr(int level, float mod, string colorStr, bool useTabOnSecondBonus) {
        // Must match the factor used in ApplyBonus so the text agrees with the applied cost.
        float val = Mathf.Pow(repairCost, level * mod);
        float val2 = val-1; // positive bonus
        string s = colorStr + Lang.Get(5, 414)/*Repair Cost:*/ + "</color> <b>" + (val2 > 0 ? "+" : "") + (val2 * 100).ToString("0") + "%</b>\n";
        // trying to display in versa (if it's 20+%, it will become -16%)
        val2 = -( 1-1/val );

        // Only tabbed when nested, e.g. under a fleet-ship header.
        if (useTabOnSecondBonus) s += "\t";
        s += colorStr + Lang.Get(5, 415)/*Spare Part Cost:*/ + "</color> <b>" + (val2 > 0 ? "+" : "") + (val2 * 100).ToString("0") + "%</b>";
        return s;
    }


}
