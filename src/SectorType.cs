using UnityEngine;

/// <summary>
/// Explicit numbers keep stored sector values stable if members are rearranged.
/// </summary>
public enum SectorType{
	Normal = 0,
	Nebula = 1,
	AsteroidRush = 2,
	PitchBlack = 3,
	ShipGraveyard = 4
}//end of SectorType
