using UnityEngine;

//WeaponImpact.mode of a hit FX: 0 single (small) hit, 1 big hit
public enum WeaponImpactSize{
	/// <summary>
	/// Cast directly into WeaponImpact.mode, so values must equal FX mode numbers.
	/// </summary>
	Small = 0
}//end of WeaponImpactSize
