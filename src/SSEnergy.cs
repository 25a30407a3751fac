using UnityEngine;

//Energy channels of EnergyManagement.level/valueMod: 0 weapons, 1 shields, 2 engines
public enum SSEnergy{
	/// <summary>
	/// Shield lines up with channel 1. LifeSupport shares number 2 with the engines channel, and
	/// channel 0 has no member here.
	/// </summary>
	Shield = 1,
	LifeSupport = 2
}//end of SSEnergy
