/*
 * Ship bonus adding efficiencyBonus × level × mod to the solo global crew efficiency, shown as the
 * same product in percent, e.g. 0.05 at level 2 reads +10%.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Crew Efficiency Solo")]
public class SB_CrewEfficiencySolo : ShipBonus {
	[TooltipAttribute("Float. 0.01 == 1%")]
	public float efficiencyBonus = 0.0f;

	public override void ApplyBonus( SpaceShip ss, int level, float mod)
	{
		ss.stats.soloGlobalEfficiencyBonus += efficiencyBonus * level * mod;
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		float display = this.efficiencyBonus * mod * level;
		return "<b>" + (display > 0 ? "+" : "") + (efficiencyBonus * 100 * level * mod).ToString("0.#") + "%</b> " + colorStr + Lang.Get(23,156) + "</color>";
	}
}
