/*
 * Numbers weapon kinds 0 to 13, with None as 0 and therefore the default value.
 */
using UnityEngine;

public enum WeaponType{
	None = 0,
	Energy = 1,
	Cannon = 2,
	Vulcan = 3,
	Missile = 4,
	MiningLaser = 5,
	Booster = 6,
	Plasma = 7,
	Mine = 8,
    Torpedo = 9,
    Pulse = 10,
    Railgun = 11,
	Repair = 12,
	Kinetic = 13
}//end of enum WeaponType
