/*
 * Adds one passive buff, chosen by ID, to a character; level and mod are ignored.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Passive Buff")]
public class SB_PassiveBuff : ShipBonus {

    // 1 == Debris Camouflage, 2 == Scavenger's Wit
    [Tooltip("1 == Debris Camouflage, 2 == Scavenger's Wit")]
    public int passiveBuffID = 1;


    public override void ApplyBonus(BaseCharacter character, int level, float mod) {
        character.AddPassiveBuff( passiveBuffID );
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string s = string.Empty;
        // Only IDs 1 and 2 have text; any other ID gives an empty line wrapped in color tags.
        switch( passiveBuffID ) {
            case 1: s = Lang.Get(5, 426);break;
            case 2: s = Lang.Get(5, 429);break;
        }
        return colorStr + s + "</color>";
    }


}
