/*
 * Ship bonus that raises the credit loot modifier only for player characters; any other character
 * is left unchanged.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Credit Loot Mod")]
public class SB_CreditLoot : ShipBonus {
	public float creditLootMod = 0.5f; // Float

	public override void ApplyBonus( BaseCharacter character, int level, float mod)
	{
		if( character is PlayerCharacter)
			(character as PlayerCharacter).creditLootMod += creditLootMod * level * mod;
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		string plus = "";
		if( creditLootMod > 0)
			plus = "+";
		// The colored text opens after the bold value and is closed after the whole localized
		// sentence.
		return Lang.Get(5,281,"<b>"+ plus + (creditLootMod*100 * level * mod).ToString("0") + "%</b>"+colorStr) + "</color>";
	}
}
