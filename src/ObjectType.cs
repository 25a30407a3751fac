using UnityEngine;

//Index of GameManager.objPool (FX pools); None spawns nothing
public enum ObjectType
{
	/// <summary>
	/// None is -1, so SingleHitFX maps to pool index 0.
	/// </summary>
	None = -1,
	SingleHitFX,
	BigHitFX,
	BeamHitFX,
	RepairFX,
	beamHugeFX,
	ShieldHitFX,
	VenghiShieldHitFX,
	AsteroidHitFX,
	ExplodeSmallFX,
	ExplodeLargeFX
}
