using UnityEngine;

public enum VariableStatType
{
	/// <summary>
	/// Members count up from 0, so inserting one shifts every later value.
	/// </summary>
	CollectorRange=0,
	CollectorSpeed,
	BlueprintChance,
	LootSoundWarning,
	LootDetectStrong,
	CantBuyEquipmentOrShip,
	BasicBlueprints,//sell and manufacture
	RepairOnScavenge,
	BlueprintQuality
}//end of VariableStatType
