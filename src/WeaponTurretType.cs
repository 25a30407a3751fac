using UnityEngine;

/// <summary>
/// Values are explicit, so reordering members keeps each stored number unchanged.
/// </summary>
public enum WeaponTurretType{
	Rotating = 0,
	limitedArch = 1,
	dorsalVentral = 2
}//end of WeaponTurretType
