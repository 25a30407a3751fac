using UnityEngine;

public enum ShipStatusName{
	/// <summary>
	/// None is -1, so default(ShipStatusName) is Cloaked, not None.
	/// </summary>
	None = -1,       //not having a status

	Cloaked = 0,
	MovementImpaired = 1,
	Ambushing = 2
}//end of ShipStatusName
