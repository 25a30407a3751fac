/*
 * Ship bonus asset that adds agilityBonus × level × mod to a character's agility and shows that
 * same product in its tooltip.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ShipBonus/Agility")]
public class SB_Agility : ShipBonus {
	public float agilityBonus = 1f;

	public override void ApplyBonus( BaseCharacter character, int level, float mod)
	{
		character.agility += agilityBonus * level * mod;
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		string plusStr = "";
		// Negative values already print their own minus sign.
		if ( agilityBonus > 0)
			plusStr = "+";
		return colorStr + Lang.Get(5,111) + ":</color> <b>" + plusStr + (agilityBonus * level * mod).ToString("0") + "</b>";
	}
}
