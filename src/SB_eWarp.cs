/*
 * Adds e-warp repair scaled by level and mod, sets whether e-warp sickness is ignored, and lists
 * each active part in the tooltip.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/eWarp")]
public class SB_eWarp : ShipBonus
{
	[Tooltip("How much it repairs the ship, after e-warping.")]
	public float eWarpRepair = 0.1f;

	public bool ignoreEWarpSickness;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.eWarpRepair += eWarpRepair * level * mod;
		// The flag is assigned rather than combined, so the last bonus of this kind applied
		// decides it.
		ss.stats.ignoreEWarpSickness = ignoreEWarpSickness;
	}

	public override string GetStr(int level, float mod, string colorStr)
	{
		string str = string.Empty;
		if (eWarpRepair != 0)
		{
			string sPerc = Mathf.RoundToInt((eWarpRepair * 100f * level * mod)).ToString("0") + "%";
			str = colorStr + Lang.Get(23, 142, "</color><b>" + sPerc + "</b>" + colorStr) + "</color>";
		}
		if (ignoreEWarpSickness)
		{
			// The second line is tab-indented only when a repair line comes before it.
			if (str != string.Empty) str += "\n\t";
			str += colorStr + Lang.Get(23, 143) + "</color>";
		}

		return str;
	}
}
