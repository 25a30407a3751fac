/*
 * Raises reputation gain by repModifier times level and mod, shown as a whole percent.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Reputation")]
public class SB_Reputation : ShipBonus {

    public float repModifier = 0.2f; // +20% reputation from all sources

    public override void ApplyBonus(BaseCharacter character, int level, float mod) {
        // Only a PlayerCharacter has this modifier; any other character is left unchanged.
        if( character is PlayerCharacter ) (character as PlayerCharacter).reputationMod += repModifier * level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string prefix = "";
        if( repModifier > 0 ) prefix = "+";
        return colorStr + Lang.Get(5, 347, prefix + (repModifier * 100 * level * mod).ToString("0") + "%")/*Reputation gain {0}*/;
    }

}
