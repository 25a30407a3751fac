/*
 * Ship bonus whose only override here returns a fixed localized label, ignoring level and mod.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ShipBonus/Ammo Replicator")]
public class SB_AmmoReplicator : ShipBonus
{
	public override string GetStr( int level, float mod, string colorStr)
	{
		return colorStr + Lang.Get(5,230);
	}
}
