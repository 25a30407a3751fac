/*
 * Multiplies a ship's turn speed by 1 + turnSpeedMod × level × mod; the default 0.1 at level 2,
 * mod 1 gives ×1.2, shown as +20%.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Turn Speed")]
public class SB_TurnSpeed : ShipBonus
{
	public float turnSpeedMod = .1f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.turnSpeed *= 1f + (turnSpeedMod * level * mod);
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		float value = turnSpeedMod * level * mod;
		return  colorStr + Lang.Get(05, 10) + ":</color> <b>" + (value > 0 ? "+" : "") + (value * 100f).ToString("0.#") + "%</b>";
	}
}
