/*
 * Adds a space pilot bonus rounded to a whole number; e.g. 1 at level 3, mod 0.6 gives
 * RoundToInt(1.8) = 2, and the tooltip shows the same rounded value.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Space Pilot Bonus")]
public class SB_SpacePilot : ShipBonus
{
	public int spacePilotBonus = 1;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.spacePilotBonus += Mathf.RoundToInt(spacePilotBonus * level * mod);
	}

	public override string GetStr(int level, float mod, string colorStr)
	{
		return  colorStr + Lang.Get(23, 100, (spacePilotBonus > 0 ? "+" : "") + Mathf.RoundToInt(spacePilotBonus * level * mod).ToString("0"));
	}
}
