/*
 * Describes one quest reward as a serializable value: a reward kind, four general integer slots
 * whose meaning depends on that kind, and an optional quest to start once the reward is picked.
 * Every slot carries the same Inspector tooltip, which lists for each kind what par1 to par4 hold,
 * in order. A designer finds the kind's heading and counts down that list to find the slot's
 * meaning. The enum at the end supplies the numeric codes that the tooltip headings use.
 */
using UnityEngine;

[System.Serializable]
public struct QuestReward
{
	/// <summary>
	/// Chooses how par1 to par4 are read; its numeric value matches the '== n' headings in each
	/// tooltip.
	/// </summary>
	public QuestRewardType type;
	/// <summary>
	/// First slot: usually the ID of what is given. For example, a Weapon reward with par1 = 12,
	/// par2 = 3 and par3 = 2 reads as weapon 12, rarity 3, quantity 2. For Credits it holds the
	/// amount, and for Generate the kind to roll.
	/// </summary>
	[Tooltip("== 0 - Credits " +
		"\nͼͼ Quantity " +
		"\n" +
		"\n== 1 - Weapon " +
		"\nWeapon ID " +
		"\nRarity " +
		"\nQuantity " +
		"\n" +
		"\n== 2 - Equipment " +
		"\nEquipment ID " +
		"\nRarity " +
		"\nQuantity " +
		"\n" +
		"\n== 3 - Item " +
		"\nItem ID, -, Quantity " +
		"\n(Blueprint: par1 == 8, par2: ItemType, par3: ItemID)" +
		"\n" +
		"\n== 4 - Spaceship " +
		"\nShip ID " +
		"\nRarity " +
		"\nQuantity " +
		"\nAuto equip it? " +
		"\n" +
		"\n== 5 - Generate " +
		"\ntype (-1 any, 0 credits, 1 weapon, 2 equip., 3 item, 4 ship)" +
		"\nrarity " +
		"\nquantity " +
		"\n" +
		"\n" +
		"\n== 6 - Knowledge " +
		"\nKnowledge Type " +
		"\nHow much points " +
		"\n" +
		"\n " +
		"\n" +
		"\n== 7 - Perk " +
		"\nPerk ID " +
		"\n " +
		"\n" +
		"\n " +
		"\n" +
		"\n") ]
	public int par1;
	/// <summary>
	/// Second slot: rarity for Weapon, Equipment, Spaceship and Generate, and points for Knowledge.
	/// Item leaves it unused unless par1 is 8, where it holds the blueprint's item type.
	/// </summary>
	[Tooltip("== 0 - Credits " +
		"\nͼͼ Quantity " +
		"\n" +
		"\n== 1 - Weapon " +
		"\nWeapon ID " +
		"\nRarity " +
		"\nQuantity " +
		"\n" +
		"\n== 2 - Equipment " +
		"\nEquipment ID " +
		"\nRarity " +
		"\nQuantity " +
		"\n" +
		"\n== 3 - Item " +
		"\nItem ID, -, Quantity " +
		"\n(Blueprint: par1 == 8, par2: ItemType, par3: ItemID)" +
		"\n" +
		"\n== 4 - Spaceship " +
		"\nShip ID " +
		"\nRarity " +
		"\nQuantity " +
		"\nAuto equip it? " +
		"\n" +
		"\n== 5 - Generate " +
		"\ntype (-1 any, 0 credits, 1 weapon, 2 equip., 3 item, 4 ship)" +
		"\nrarity " +
		"\nquantity " +
		"\n" +
		"\n" +
		"\n== 6 - Knowledge " +
		"\nKnowledge Type " +
		"\nHow much points " +
		"\n" +
		"\n " +
		"\n" +
		"\n== 7 - Perk " +
		"\nPerk ID " +
		"\n " +
		"\n" +
		"\n " +
		"\n" +
		"\n") ]
	public int par2;
	/// <summary>
	/// Third slot: quantity for Weapon, Equipment, Item, Spaceship and Generate, or the item ID for
	/// a blueprint.
	/// </summary>
	[Tooltip("== 0 - Credits " +
		"\nͼͼ Quantity " +
		"\n" +
		"\n== 1 - Weapon " +
		"\nWeapon ID " +
		"\nRarity " +
		"\nQuantity " +
		"\n" +
		"\n== 2 - Equipment " +
		"\nEquipment ID " +
		"\nRarity " +
		"\nQuantity " +
		"\n" +
		"\n== 3 - Item " +
		"\nItem ID, -, Quantity " +
		"\n(Blueprint: par1 == 8, par2: ItemType, par3: ItemID)" +
		"\n" +
		"\n== 4 - Spaceship " +
		"\nShip ID " +
		"\nRarity " +
		"\nQuantity " +
		"\nAuto equip it? " +
		"\n" +
		"\n== 5 - Generate " +
		"\ntype (-1 any, 0 credits, 1 weapon, 2 equip., 3 item, 4 ship)" +
		"\nrarity " +
		"\nquantity " +
		"\n" +
		"\n" +
		"\n== 6 - Knowledge " +
		"\nKnowledge Type " +
		"\nHow much points " +
		"\n" +
		"\n " +
		"\n" +
		"\n== 7 - Perk " +
		"\nPerk ID " +
		"\n " +
		"\n" +
		"\n " +
		"\n" +
		"\n") ]
	public int par3;
	/// <summary>
	/// Fourth slot: only Spaceship gives it a meaning, which is whether the ship is equipped
	/// automatically.
	/// </summary>
	[Tooltip("== 0 - Credits " +
		"\nͼͼ Quantity " +
		"\n" +
		"\n== 1 - Weapon " +
		"\nWeapon ID " +
		"\nRarity " +
		"\nQuantity " +
		"\n" +
		"\n== 2 - Equipment " +
		"\nEquipment ID " +
		"\nRarity " +
		"\nQuantity " +
		"\n" +
		"\n== 3 - Item " +
		"\nItem ID, -, Quantity " +
		"\n(Blueprint: par1 == 8, par2: ItemType, par3: ItemID)" +
		"\n" +
		"\n== 4 - Spaceship " +
		"\nShip ID " +
		"\nRarity " +
		"\nQuantity " +
		"\nAuto equip it? " +
		"\n" +
		"\n== 5 - Generate " +
		"\ntype (-1 any, 0 credits, 1 weapon, 2 equip., 3 item, 4 ship)" +
		"\nrarity " +
		"\nquantity " +
		"\n" +
		"\n" +
		"\n== 6 - Knowledge " +
		"\nKnowledge Type " +
		"\nHow much points " +
		"\n" +
		"\n " +
		"\n" +
		"\n== 7 - Perk " +
		"\nPerk ID " +
		"\n " +
		"\n" +
		"\n " +
		"\n" +
		"\n") ]
	public int par4;
	/// <summary>
	/// Zero means no follow-up, so a default-constructed reward starts nothing.
	/// </summary>
	[Tooltip("Quest 'ref Code' to start after picking this reward. 0 == none.")]
	public int followUpQuestRefCode;

}//end of QuestReward

/// <summary>
/// The codes match the Generate tooltip's type list, which adds -1 for any kind with no member
/// here.
/// </summary>
public enum QuestRewardType
{
	Credits = 0,
	Weapon = 1,
	Equipment = 2,
	/// <summary>
	/// Shares value 2 with Equipment, so both names denote the same value. A switch cannot label
	/// both, and a check such as type &lt;= ItemRarity covers Credits, Weapon and Equipment.
	/// </summary>
	ItemRarity = 2, //types up to here take the item rarity in par2
	Item = 3,
	Spaceship = 4,
	Generate = 5,
	Knowledge = 6,
	Perk = 7
}//end of QuestRewardType
