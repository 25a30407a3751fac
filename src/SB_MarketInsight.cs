using UnityEngine;
using System.Collections;

[CreateAssetMenu(menuName="ShipBonus/Market Insight")]
public class SB_MarketInsight : ShipBonus {

    public override void ApplyBonus(BaseCharacter character, int level, float mod) {
        // Set to 1 regardless of level or mod, so repeated applications change nothing.
        character.marketInsight = 1;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        return colorStr + Lang.Get(5, 250)/*You will see Max Stack and Current Stack information in each of Galaxy Markets*/ + "</color>";
    }

}
