/*
 * Ship bonus whose ApplyBonus changes no stats; it only supplies a fixed localized tooltip label.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Cloaking CoT")]
public class SB_CloakCoT : ShipBonus {
	public override void ApplyBonus( SpaceShip ss, int level, float mod)
	{}
	public override string GetStr( int level, float mod, string colorStr)
	{ 
		return colorStr + Lang.Get(5,344) + "</color>";
	}
}
