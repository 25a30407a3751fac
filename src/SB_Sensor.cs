/*
 * Multiplies a ship's sensor power by 1 + sensorPowerBonus × level × mod and shows it as a
 * percentage; e.g. 0.5 at level 2, mod 1 doubles it and shows +100%.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Sensor Power")]
public class SB_Sensor : ShipBonus
{
	public float sensorPowerBonus = .5f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.sensorPower *= 1f + (sensorPowerBonus * level * mod);
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string mods = "";
		if(sensorPowerBonus > 0)
			mods = "+";

		return  colorStr + Lang.Get(05, 256) + ":</color> <b>" + mods +(sensorPowerBonus * 100f * level * mod).ToString("0") + "%</b>";
	}
}
