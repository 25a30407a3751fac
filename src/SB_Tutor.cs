/*
 * Overrides only GetStr, so every apply call falls through to the empty base versions.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Tutor")]
public class SB_Tutor : ShipBonus
{
	public override string GetStr( int level, float mod, string colorStr )
	{
		return  colorStr + Lang.Get(05, 279) + "</color>";
	}
}
