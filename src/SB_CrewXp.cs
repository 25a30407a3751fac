/*
 * Ship bonus raising the crew XP modifier by xpModifier × level × mod; the default 0.5 at level 2
 * shows +100% in its text.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Crew Xp")]
public class SB_CrewXp : ShipBonus {
	public float xpModifier = 0.5f;

	public override void ApplyBonus( SpaceShip ss, int level, float mod)
	{
		ss.crew.crewXpMod += xpModifier * level * mod;
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		string plus = "";
		if ( xpModifier > 0)
			plus = "+";
		return colorStr + Lang.Get(23,72, plus + (xpModifier*100 * level * mod).ToString("0") + "%");
	}
}
