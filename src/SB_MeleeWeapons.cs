/*
 * Overrides only GetStr, returning a fixed line that ignores level and mod.
 */
using UnityEngine;

[CreateAssetMenu( menuName = "ShipBonus/Melee Weapons")]
public class SB_MeleeWeapons : ShipBonus {

    public override string GetStr(int level, float mod, string colorStr) {
        return colorStr + Lang.Get(5, 247)/*Can use Melee weapons*/+ "</color>";
    }

}
