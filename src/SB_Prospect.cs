/*
 * Adds a special metal bonus fraction, scaled by level and mod, to the ship stats.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Prospect")]
public class SB_Prospect : ShipBonus {

    public float prospectBonus = 0.02f; // Prospect skills

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.stats.specialMetalBonus += prospectBonus * level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        // The returned text starts without colorStr and only reopens it after the bold percent;
        // 0.02 at level 3 reads +6%.
        string prefix = "";
        if( prospectBonus > 0 ) prefix = "+";
        // "Establish the Provenance of {0}% of Special Metals you mine"
        return Lang.Get(5, 238, "<b>" + prefix + (prospectBonus * 100 * level * mod).ToString("0") + "%</b>"+colorStr) + "</color>";
    }

}
