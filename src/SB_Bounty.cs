/*
 * Ship bonus raising the ship's bounty; its tooltip picks one of two texts by sign.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ShipBonus/Bounty")]
public class SB_Bounty : ShipBonus {
	public int extraBounty = 1;

	public override void ApplyBonus( SpaceShip ss, int level, float mod)
	{
		// E.g. extraBounty 1 at difficulty 2 truncates 1.5 to 1.
		int boost = (int)(extraBounty * (1 + GameData.data.difficulty * 0.25f));
		ss.stats.bounty += Mathf.RoundToInt(boost * level * mod);
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		if( extraBounty * level * mod > 0)
			return colorStr + Lang.Get(6,79) + "</color>";
		else
			return colorStr + Lang.Get(6,80) + "</color>";
	}
}
