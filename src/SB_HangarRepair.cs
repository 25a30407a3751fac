/*
 * Adds a repair speed bonus for ships in the hangar, rounded to a whole number before it is added.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Hangar Repair")]
public class SB_HangarRepair : ShipBonus {

    public float hangarRepairBonus;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.hangarRepairBonus += Mathf.Round( hangarRepairBonus* level* mod );
    }

    public override string GetStr(int level, float mod, string colorStr) {
        // The display rounds the same product with ToString("0"), and the sign comes from the base
        // field.
        return colorStr +Lang.Get( 23, 145, "</color><b>"+ (hangarRepairBonus > 0 ? "+" : "")+ (hangarRepairBonus*level*mod).ToString("0")+"</b>") /*Hangar HP and Shield Repair Speed {0}/s for Ships in Hangar*/;

    }

}
