//Cargo item type of a cargo slot (1 weapon, 2 equipment, 3 item)
public enum SlotType{
	/// <summary>
	/// Must stay 3 so that it matches the item code used for stored cargo slot types.
	/// </summary>
	miscNoType = 3
}//end of enum SlotType
