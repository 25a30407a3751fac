/*
 * Raises a character's geology XP multiplier by geologyXpMod times level and mod. It is shown as a
 * whole percent, with a plus when the base value is positive, so 0.1 at level 2 reads +20%.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Geology XP Mod")]
public class SB_GeologyXp : ShipBonus {

    public float geologyXpMod = 0.1f;

    public override void ApplyBonus(BaseCharacter character, int level, float mod) {
        character.geologyXpMod += geologyXpMod * level * mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string prefix = "";
        if( geologyXpMod > 0 ) prefix = "+";
        return colorStr + Lang.Get(5, 312, prefix+(geologyXpMod*100*level*mod).ToString("0")+"%")/*Geology XP {0}*/;
    }

}
