/*
 * Adds to a character's tech-level XP modifier, scaled by level and mod; e.g. the default 0.1 at
 * level 3, mod 1 adds 0.3, which the text shows as +30%.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Tech Level XP Mod")]
public class SB_TechLevelXp : ShipBonus
{
	public float techLevelXpMod = .1f;

	public override void ApplyBonus(BaseCharacter character, int level, float mod)
	{
		character.techLevelXpMod += techLevelXpMod * level * mod;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string str;
		string mods = "";
		if(techLevelXpMod > 0)
			mods = "+";
		str = colorStr + Lang.Get(05, 309, mods +(techLevelXpMod * 100f * level * mod).ToString("0") + "%");

		return str;
	}
}
