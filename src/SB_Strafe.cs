/*
 * Adds strafe speed proportional to ship mass: strafeBonus × level × mod × mass / 100, so 2 at
 * level 1, mod 1 on a mass-300 ship adds 6, while the text shows 2.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Strafe Speed")]
public class SB_Strafe : ShipBonus
{
	public float strafeBonus = 2;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.strafeSpeed += strafeBonus * level * mod * ss.stats.mass / 100f;
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string mods = "";
		string space = Lang.Get(05, 147);
		if(strafeBonus > 0)
			mods = "+";
		return  colorStr + Lang.Get(05, 255, mods +(strafeBonus * level * mod).ToString("0.#")) + " " + space;
	}
}
