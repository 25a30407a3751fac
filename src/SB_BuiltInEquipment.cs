/*
 * Ship bonus granting a character a built-in equipment item by ID, plus the serializable record of
 * each such item's ID, rarity and activation key.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ShipBonus/Built-in (active) Equipment")]
public class SB_BuiltInEquipment : ShipBonus
{
	public int equipmentID;

	/// <summary>
	/// Level and mod are ignored; the equipment is added as-is.
	/// </summary>
	public override void ApplyBonus( BaseCharacter character, int level, float mod)
	{
		character.AddBuiltInEquipment( equipmentID);
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		string eq = EquipmentDB.GetEquipment(equipmentID).GetNameModified(1,1);
		return colorStr + Lang.Get(5,370) + ": </color>" + eq;
	}
}

// How character stores each built-in equipment
[System.Serializable]
public class BuiltInEquipmentData{
	public int equipmentID;
	public int rarity; // play these values with care
	public KeyCode key = KeyCode.Alpha1;

	public BuiltInEquipmentData( int newID, int newRarity)
	{
		equipmentID = newID;
		rarity = newRarity;
	}
}
