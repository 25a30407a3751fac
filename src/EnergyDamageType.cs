using UnityEngine;

//WeaponImpact.mode values of continuous energy hits: 2 beam, 4 huge (spinal) beam (Entity.ShowFX)
public enum EnergyDamageType{
	/// <summary>
	/// Values must equal the WeaponImpact.mode numbers, so don't renumber them.
	/// </summary>
	DirectEnergy = 2,
	Particle = 4
}//end of EnergyDamageType
