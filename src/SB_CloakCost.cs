/*
 * Ship bonus changing the cloak energy cost modifier; the default -0.5 at level 1, mod 1 adds -0.5
 * and its text reads -50%.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Cloaking Energy Cost")]
public class SB_CloakCost : ShipBonus {
	public float cloakEnergyCostMod = -0.5f;
	
	public override void ApplyBonus( SpaceShip ss, int level, float mod)
	{
		ss.stats.cloakEnergyCostMod += cloakEnergyCostMod * level * mod;
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		return colorStr + Lang.Get(5,248, (cloakEnergyCostMod*100 * level * mod).ToString("0") + "%");
	}
}
