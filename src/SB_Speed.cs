/*
 * Adds a flat amount to a character's speed through the character overload, not the ship one, and
 * shows it signed and rounded to whole units.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Speed")]
public class SB_Speed : ShipBonus
{
	public float speedBonus = 1f;

	public override void ApplyBonus(BaseCharacter character, int level, float mod)
	{
		character.speed += speedBonus * level * mod;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string mods = "";
		if(speedBonus > 0)
			mods = "+";

		return  colorStr + Lang.Get(05, 110) + ":</color> <b>" + mods +(speedBonus * level * mod).ToString("0") + "</b>";
	}
}
