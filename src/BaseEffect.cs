using System;

//One effect of an equipment: type is an EquipType id, value its strength, mod how much rarity changes it (ItemDB.GetRarityMod),
//uniqueLevel > 0 makes it conflict with installed effects of the same type (SpaceShipData.FindUniqueInstalledEquipment)
[Serializable]
public class BaseEffect
{
	public int type;

	public float value;

	public float mod = 1f;

	/// <summary>
	/// 0, the default, means the effect never conflicts with installed ones.
	/// </summary>
	public int uniqueLevel;
}
