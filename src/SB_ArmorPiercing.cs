/*
 * Ship bonus adding armorPen × level × mod to armor penetration; the tooltip shows it as a
 * percent, e.g. 0.1 at level 3 reads +30%.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Armor Piercing")]
public class SB_ArmorPiercing : ShipBonus {
	public float armorPen = 0.1f;

	public override void ApplyBonus( SpaceShip ss, int level, float mod)
	{
		ss.stats.armorPenBonus += this.armorPen * level * mod;
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		var val = this.armorPen * level * mod;
		return colorStr + Lang.Get(5,418) + ":</color> <b>" + (val > 0 ? "+" : "") + (val * 100).ToString("0.#") + "%</b>";
	}
}
