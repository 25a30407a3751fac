using UnityEngine;

//WeaponImpact.textMode: 1 floating text per hit (hull), 2 persistent text
public enum WeaponImpactType{
	/// <summary>
	/// Cast directly into WeaponImpact.textMode, so values must equal text mode numbers.
	/// </summary>
	Hull = 1
}//end of WeaponImpactType
