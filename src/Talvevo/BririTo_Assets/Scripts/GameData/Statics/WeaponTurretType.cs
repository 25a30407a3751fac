using UnityEngine;

public enum WeaponTurretType{
	Rotating = 0,
	limitedArch = 1
}//end of WeaponTurretType
