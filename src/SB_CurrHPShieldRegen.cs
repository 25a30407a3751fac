using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Shield Regen Current HP Based")] //battle ice core
public class SB_CurrHPShieldRegen : ShipBonus {
	public float shieldRegenHPBased = 0.1f;	//shield recharge based on a percentage of your current HP value

	public override void ApplyBonus( SpaceShip ss, int level, float mod)
	{
		ss.stats.shieldRechargeHPBased += shieldRegenHPBased * level * mod;
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		// "0.#" keeps one decimal: 0.1 at level 1 and mod 0.75 shows 7.5%.
		return colorStr + Lang.Get(5,353, "</color><b>" + (shieldRegenHPBased*100 * level * mod).ToString("0.#") + "%</b>" + colorStr) + "</color>";
	}
}
