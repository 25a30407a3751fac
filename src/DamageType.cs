using UnityEngine;

//Order follows TWeapon's damage-type checks. player: the weapon-type key (0) that SpaceShip.DamageMod gives drones, only all-weapon bonuses.
public enum DamageType{
	Normal = 0,
	ShieldsOnly = 1,
	IgnoreShields = 2,
	AsteroidBonus = 3,
	Repair = 4,
	/// <summary>
	/// Shares 0 with Normal, so the two compare equal.
	/// </summary>
	player = 0
}//end of DamageType
