/*
 * Adds to a character's XP modifier; the sign check uses xpModifier × mod, so 0.5 at level 1, mod
 * 1 shows +50%.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Xp")]
public class SB_Xp : ShipBonus
{
	public float xpModifier = 0.5f;

	public override void ApplyBonus(BaseCharacter character, int level, float mod)
	{
		character.xpMod += xpModifier * level * mod;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string mods = "";
		if(xpModifier * mod > 0)
			mods = "+";
		return  colorStr + Lang.Get(05, 244, mods +(xpModifier * 100f * level * mod).ToString("0") + "%");
	}
}
