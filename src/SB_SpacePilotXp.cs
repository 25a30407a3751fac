/*
 * Acts on a character rather than a ship, adding to its space pilot XP modifier; e.g. 0.1 at level
 * 2, mod 1 adds 0.2, shown as +20% in the text.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Space Pilot XP Mod")]
public class SB_SpacePilotXp : ShipBonus
{
	public float spacePilotXpMod = 0.1f;

	public override void ApplyBonus(BaseCharacter character, int level, float mod)
	{
		character.spacePilotXpMod += spacePilotXpMod * level * mod;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		float value = spacePilotXpMod * level * mod;
		return  colorStr + Lang.Get(05, 310, (value > 0 ? "+" : "") + (value * 100f).ToString("0") + "%");
	}
}
