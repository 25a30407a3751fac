/*
 * Raises a character's explorer XP multiplier, not a ship stat, by explorerXpMod times level and
 * mod. The tooltip shows it as a percent, so 0.1 at level 2 reads +20%.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Explorer XP Mod")]
public class SB_ExplorerXp : ShipBonus {

    public float explorerXpMod = 0.1f;

    public override void ApplyBonus(BaseCharacter character, int level, float mod) {
        character.explorerXpMod += explorerXpMod* level* mod;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        return colorStr + Lang.Get(5, 391, (explorerXpMod > 0 ? "+" : "") + (explorerXpMod*100 *level * mod).ToString("0") + "%")/*Explorer XP +{0}*/;
    }

}
