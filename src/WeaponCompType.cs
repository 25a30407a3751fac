using UnityEngine;

/// <summary>
/// Starts at 1, so default(WeaponCompType) is 0 and names no member.
/// </summary>
public enum WeaponCompType{
	WeaponObject = 1,
	BeamWeaponObject = 2,
	MissileObject = 3,
	MineObject = 4
}//end of enum WeaponCompType
