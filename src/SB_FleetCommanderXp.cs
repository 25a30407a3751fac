/*
 * Raises a character's fleet commander XP multiplier by fleetCommanderXpMod times level and mod.
 * The tooltip prints a whole percent, so 0.1 at level 3 shows +30%.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Fleet Commander XP Mod")]
public class SB_FleetCommanderXp : ShipBonus {

    public float fleetCommanderXpMod = 0.1f;


    public override void ApplyBonus(BaseCharacter character, int level, float mod) {
        character.fleetCommanderXpMod += fleetCommanderXpMod* level* mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string prefix = "";
        if( fleetCommanderXpMod > 0 ) prefix = "+";
        return colorStr + Lang.Get(5, 311, prefix + (fleetCommanderXpMod*100*level*mod).ToString("0") + "%")/*Fleet Commander XP {0}*/;
    }

}
