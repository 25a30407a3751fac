/*
 * Builds and queries station inventories as lists of MarketItem. Generators roll chances per
 * candidate, append entries and finish with SortMarket, which orders by type and then by
 * type-specific keys. The lookup, stock, price-string and trade-modifier helpers work on these
 * lists and use -1 for a missing entry or price. itemType 4 is used for ship models.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MarketItem
{
	// 1 weapon, 2 equipment, 3 item
	public int itemType;
	/// <summary>
	/// For weapons this is an index into the weapon list passed in or GameData.data.weaponList; for
	/// other types it is the database id.
	/// </summary>
	public int itemID;
	/// <summary>
	/// 1 is the base rarity; generators add rarer single-stock copies at 2 and 3, and the workshop
	/// uses 4.
	/// </summary>
	public int rarity = 1;
	public int stock;
	/// <summary>
	/// Copied from stock by the constructor; code that changes stock afterwards resets it
	/// explicitly.
	/// </summary>
	public int lastStockCount;
	/// <summary>
	/// Separates entries that share type and id, such as blueprints, through CI_Data.Matches.
	/// </summary>
	public CI_Data extraData;
	public MarketItem(int itemType, int itemID, int rarity, int stock, CI_Data extraData)
	{
		this.itemType = itemType;
		this.itemID = itemID;
		this.rarity = rarity;
		this.stock = stock;
		this.lastStockCount = stock;
		this.extraData = extraData;
	}
}

public class MarketSystem
{
	/// <summary>
	/// Rolls a station market for a player level and faction, in four passes: weapons, equipment,
	/// items and ships. Faction-locked goods only appear at their own faction; a factionIndex of 0
	/// or less on the goods means no restriction.
	/// </summary>
	public static List<MarketItem> GenerateMarket(int level, List<TWeapon> weaponlist, int factionIndex, System.Random rand)
	{
		List<MarketItem> list = new List<MarketItem>();
		list.Clear();
		int num = 0;
		// Without a generator, a fresh unseeded one is used, so the market is not reproducible.
		if (rand == null)
		{
			rand = new System.Random();
			Debug.Log((object)"rand == null. Generating new one.");
		}
		int extraWeapons = 2;
		for (int i = 0; i < weaponlist.Count; i++)
		{
			TWeapon tWeapon = weaponlist[i];
			bool flag = false;
			if (!tWeapon.tradable)
			{
				continue;
			}
			if (tWeapon.repReq.factionIndex <= 0 || tWeapon.repReq.factionIndex == factionIndex)
			{
				// Level window: at level 40, itemLevel 6 to 40 qualifies.
				if (tWeapon.itemLevel <= level && tWeapon.itemLevel > level - 35)
				{
					// Weapons up to itemLevel 5 are always offered; others need a 4 in 10 roll.
					if (tWeapon.itemLevel <= 5 || rand.Next(1, 11) <= 4)
					{
						MarketItem marketItem = new MarketItem(1, i, 1, rand.Next(3, 12), null);
						// Faction-locked or elite-and-above weapons get a single unit.
						if (tWeapon.repReq.factionIndex > 0 || tWeapon.dropLevel >= DropLevel.Elite)
						{
							marketItem.stock = 1;
						}
						list.Add(marketItem);
						// 6% chance of an added rarity 2 copy, and 2% for rarity 3 once the player
						// is more than 15 levels above the weapon.
						if (rand.Next(1, 101) <= 6)
						{
							marketItem = new MarketItem(1, i, 2, 1, null);
							list.Add(marketItem);
						}
						if (level > tWeapon.itemLevel + 15 && rand.Next(1, 101) <= 2)
						{
							marketItem = new MarketItem(1, i, 3, 1, null);
							list.Add(marketItem);
						}
						flag = true;
					}
				}
				// A weapon not already added, with itemLevel 1 to 6 above the player, is added
				// with a 10% roll while extraWeapons lasts, so at most two such extras appear.
				if (flag || extraWeapons <= 0 || rand.Next(1, 11) > 1 || tWeapon.itemLevel <= level || tWeapon.itemLevel > level + 6)
				{
					continue;
				}
				MarketItem marketItem2 = new MarketItem(1, i, 1, 1, null);
				list.Add(marketItem2);
				extraWeapons--;
			}
		}
		// sellChance is a percent roll; equipment above itemLevel 5 also needs 7 in 10.
		Equipment[] list2 = EquipmentDB.GetList(level);
		foreach (Equipment equipment in list2)
		{
			if (equipment.repReq.factionIndex <= 0 || equipment.repReq.factionIndex == factionIndex)
			{
				if (rand.Next(1, 101) <= equipment.sellChance && (equipment.itemLevel <= 5 || rand.Next(1, 11) <= 7))
				{
					MarketItem marketItem = new MarketItem(2, equipment.id, 1, rand.Next(5, 16), null);if (equipment.repReq.factionIndex > 0 || equipment.dropLevel >= DropLevel.Elite)
					{
						marketItem.stock = 1;
					}
					list.Add(marketItem);
					// Only equipment with positive rarityMod gets the 6% rarity 2 copy and the 3%
					// rarity 3 copy for players more than 15 levels above it.
					if (equipment.rarityMod > 0f)
					{
						if (rand.Next(1, 101) <= 6)
						{
							marketItem = new MarketItem(2, equipment.id, 2, 1, null);
							list.Add(marketItem);
						}
						if (level > equipment.itemLevel + 15 && rand.Next(1, 101) <= 3)
						{
							marketItem = new MarketItem(2, equipment.id, 3, 1, null);
							list.Add(marketItem);
						}
					}
				}
			}
		}
		// Walks item ids from 0 until GetItem returns null; tradeChance is indexed by faction.
		Item item = ItemDB.GetItem(num);
		while (item != null)
		{
			if (rand.Next(1, 101) <= item.tradeChance[factionIndex])
			{
				MarketItem marketItem = new MarketItem(3, item.id, item.rarity, 1, null);
				// At faction 1, crystals stock 1 or 2; other items stock from 10% of tradeQuantity
				// up to one less than it, e.g. 50 gives 5 to 49.
				if (factionIndex == 1 && item.type == ItemType.Crystal)
				{
					marketItem.stock = rand.Next(1, 3);
				}
				else
				{
					marketItem.stock = rand.Next((int)((float)item.tradeQuantity * 0.1f), item.tradeQuantity);
				}
				// Resynced because stock was set after the constructor copied it.
				marketItem.lastStockCount = marketItem.stock;
				list.Add(marketItem);
			}
			num++;
			item = ItemDB.GetItem(num);
		}
		bool flag2 = false;
		List<ShipModelData> entireList = ShipDB.GetEntireList();
		foreach (ShipModelData shipModelData in entireList)
		{
			flag2 = false;
			// Six percentage points off per rarity step above 1: rarity 3 gives 25 - 12 = 13% at
			// faction 0, and 10 - 12 leaves no chance elsewhere.
			int num2 = (shipModelData.rarity - 1) * 6;
			if (factionIndex == 0)
			{
				if (shipModelData.manufacturer == TFaction.Independent && rand.Next(1, 101) <= 25 - num2)
				{
					flag2 = true;
				}
			}
			else
			{
				// Ships made by the station's own faction are candidates without a roll, but still
				// face the sellChance roll below.
				if (shipModelData.manufacturer == (TFaction)factionIndex)
				{
					flag2 = true;
				}
				if (shipModelData.manufacturer == TFaction.Independent && rand.Next(1, 101) <= 10 - num2)
				{
					flag2 = true;
				}
			}
			if (flag2 && rand.Next(1, 101) > shipModelData.sellChance)
			{
				flag2 = false;
			}
			if (flag2)
			{
				// Ships of rarity 1 or less stock 1 to 3, others 1.
				MarketItem marketItem = new MarketItem(4, shipModelData.id, shipModelData.rarity, (shipModelData.rarity <= 1) ? rand.Next(1, 4) : 1, null);
				marketItem.lastStockCount = marketItem.stock;
				list.Add(marketItem);
			}
		}
		SortMarket(list);
		return list;
	}

	/// <summary>
	/// Workshop stock: rarity 4 weapons and equipment, blueprints and fixed items. Each pick is
	/// rerolled until its type, id and extra data are new to the list.
	/// </summary>
	public static List<MarketItem> GenerateWorkshopMarket(int level, System.Random rand)
	{
		List<MarketItem> list = new List<MarketItem>();
		if (rand == null)
		{
			rand = new System.Random();
			Debug.Log((object)"rand == null. Generating new one.");
		}
		// 2 plus 0 to 2 + level/14; at level 28 this gives 2 to 6 entries.
		int num = 2 + rand.Next(0, 3 + level / 14);
		for (int i = 0; i < num; i++)
		{
			TWeapon randomWeapon;
			while (true)
			{
				randomWeapon = GameData.data.GetRandomWeapon(99f, 0, level, WeaponType.None, DropLevel.Normal, -1, 0, rand);
				if (GetMarketItem(1, randomWeapon.index, list, null) == null)
				{
					break;
				}
			}
			MarketItem marketItem = new MarketItem(1, randomWeapon.index, 4, 1, null);
			list.Add(marketItem);
		}
		num = 2 + rand.Next(0, 3 + level / 14);
		for (int j = 0; j < num; j++)
		{
			Equipment randomEquipment;
			while (true)
			{
				randomEquipment = EquipmentDB.GetRandomEquipment(0f, 99f, 0, level, -1, ShipClassLevel.Kraken, -1, false, DropLevel.Normal, 0, rand);
				if (GetMarketItem(2, randomEquipment.id, list, null) == null)
				{
					break;
				}
			}
			MarketItem marketItem2 = new MarketItem(2, randomEquipment.id, 4, 1, null);
			list.Add(marketItem2);
		}
		// Blueprint level cap is level * 1.1 + 3, truncated; level 20 gives 25 and 6 to 9
		// blueprints.
		int num2 = (int)((float)level * 1.1f + 3f);
		num = 3 + rand.Next(0, 4) + level / 6;
		for (int k = 0; k < num; k++)
		{
			Blueprint randomBlueprint;
			CI_Data_Blueprint cI_Data_Blueprint;
			while (true)
			{
				randomBlueprint = Blueprint.GetRandomBlueprint(-1, num2, DropLevel.Boss, -1, 10, rand);
				// Every blueprint is item 54, so the duplicate check relies on the blueprint extra
				// data.
				cI_Data_Blueprint = new CI_Data_Blueprint(randomBlueprint.itemType, randomBlueprint.itemID);
				if (GetMarketItem(3, 54, list, cI_Data_Blueprint) == null)
				{
					break;
				}
			}
			list.Add(new MarketItem(3, 54, 1, 1, cI_Data_Blueprint));
		}
		// Item 42 is always added with 3 to 8 units; items 49, 47 and 48 follow with 20%, 30% and
		// 5% chances.
		list.Add(new MarketItem(3, 42, 1, rand.Next(3, 9), null));
		if (rand.Next(1, 11) <= 2)
		{
			list.Add(new MarketItem(3, 49, 1, 1, null));
		}
		if (rand.Next(1, 11) <= 3)
		{
			list.Add(new MarketItem(3, 47, 1, 1, null));
		}
		if (rand.Next(1, 21) <= 1)
		{
			list.Add(new MarketItem(3, 48, 1, 1, null));
		}
		SortMarket(list);
		return list;
	}

	/// <summary>
	/// One-entry market for itemID, stocked at 50% up to 150% of tradeQuantity, truncated; 40 gives
	/// 20 to 59.
	/// </summary>
	public static List<MarketItem> GenerateFactoryMarket(int itemID, System.Random rand)
	{
		List<MarketItem> list = new List<MarketItem>();
		if (rand == null)
		{
			rand = new System.Random();
			Debug.Log((object)"rand == null. Generating new one.");
		}
		int num = (int)((float)ItemDB.GetItem(itemID).tradeQuantity * (0.5 + rand.NextDouble()));
		list.Add(new MarketItem(3, itemID, 1, num, null));
		return list;
	}

	/// <summary>
	/// Arena variant that draws from UnityEngine.Random instead of a passed generator. Weapons have
	/// no lower level bound or faction check. Equipment comes from the full list with spawnInArena.
	/// Predefined arena items are all added. Ships up to the player level, or up to level 10, roll
	/// 30% minus 6 per rarity step.
	/// </summary>
	public static List<MarketItem> GenerateArenaMarket(int level, List<TWeapon> weaponlist)
	{
		List<MarketItem> list = new List<MarketItem>();
		list.Clear();
		for (int i = 0; i < weaponlist.Count; i++)
		{
			TWeapon tWeapon = weaponlist[i];
			if (tWeapon.tradable && tWeapon.itemLevel <= level && (tWeapon.itemLevel <= 5 || UnityEngine.Random.Range(1, 11) <= 4))
			{
				MarketItem marketItem = new MarketItem(1, i, 1, 1, null);
				marketItem.stock = UnityEngine.Random.Range(3, 12);
				marketItem.rarity = 1;
				// The rarity 3 roll comes second and can override a rolled rarity 2.
				if (UnityEngine.Random.Range(1, 101) <= 8)
				{
					marketItem.rarity = 2;
					marketItem.stock = 1;
				}
				if (UnityEngine.Random.Range(1, 101) <= 3)
				{
					marketItem.rarity = 3;
					marketItem.stock = 1;
				}
				marketItem.lastStockCount = marketItem.stock;
				list.Add(marketItem);
			}
		}
		Equipment[] list2 = EquipmentDB.GetList(999);
		foreach (Equipment equipment in list2)
		{
			// Equipment above the player level survives only a further 18% roll.
			if (!equipment.spawnInArena || UnityEngine.Random.Range(1, 101) > equipment.sellChance || (equipment.itemLevel > level && UnityEngine.Random.Range(1, 101) > 18))
			{
				continue;
			}
			MarketItem marketItem = new MarketItem(2, equipment.id, 1, 1, null);
			marketItem.stock = UnityEngine.Random.Range(8, 31);
			marketItem.rarity = 1;
			if (equipment.rarityMod > 0f)
			{
				if (UnityEngine.Random.Range(1, 101) <= 8)
				{
					marketItem.rarity = 2;
					marketItem.stock = 1;
				}
				if (UnityEngine.Random.Range(1, 101) <= 3)
				{
					marketItem.rarity = 3;
					marketItem.stock = 1;
				}
			}
			marketItem.lastStockCount = marketItem.stock;
			list.Add(marketItem);
		}
		foreach (Item item in GameManager.predefinitions.arenaItems)
		{
			MarketItem marketItem = new MarketItem(3, item.id, item.rarity, 1, null);
			// Items without tradeQuantity stock 2 to 5. Otherwise the float Range includes its
			// maximum and is truncated, so 50 gives 5 to 50.
			if (item.tradeQuantity == 0)
			{
				marketItem.stock = UnityEngine.Random.Range(2, 6);
			}
			else
			{
				marketItem.stock = (int)UnityEngine.Random.Range((float)item.tradeQuantity * 0.1f, item.tradeQuantity);
			}
			marketItem.lastStockCount = marketItem.stock;
			list.Add(marketItem);
		}
		bool flag = false;
		List<ShipModelData> entireList = ShipDB.GetEntireList();
		foreach (ShipModelData shipModelData in entireList)
		{
			if (shipModelData.level <= level || shipModelData.level <= 10)
			{
				flag = false;
				int num = (shipModelData.rarity - 1) * 6;
				if (UnityEngine.Random.Range(1, 101) <= 30 - num)
				{
					flag = true;
				}
				if (flag && UnityEngine.Random.Range(1, 101) > shipModelData.sellChance)
				{
					flag = false;
				}
				if (flag)
				{
					MarketItem item2 = new MarketItem(4, shipModelData.id, shipModelData.rarity, 1, null);
					list.Add(item2);
				}
			}
		}
		SortMarket(list);
		return list;
	}

	/// <summary>
	/// Linear search for the first entry with equal type and id and matching extra data; null if
	/// none.
	/// </summary>
	public static MarketItem GetMarketItem(int itemType, int itemID, List<MarketItem> market, CI_Data extraData)
	{
		foreach (MarketItem item in market)
		{
			if (item.itemType == itemType && item.itemID == itemID && CI_Data.Matches(item.extraData, extraData))
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Picks at random among quest-eligible items of the given rarity whose basePrice does not
	/// exceed maxPrice. Items present in forbiddenList are skipped unless their stock there is 0.
	/// Returns null when none qualify.
	/// </summary>
	public static Item GetItemForQuest(int rarity, float maxPrice, List<MarketItem> forbiddenList, System.Random rand)
	{
		List<Item> list = new List<Item>();
		for (int i = 0; i < ItemDB.count; i++)
		{
			Item item = ItemDB.GetItem(i);
			if (item.askedInQuests && item.rarity == rarity && !(item.basePrice > maxPrice))
			{
				if (forbiddenList == null)
				{
					list.Add(item);
				}
				else if (GetMarketItem(3, item.id, forbiddenList, null) == null)
				{
					list.Add(item);
				}
				else if (GetMarketItem(3, item.id, forbiddenList, null).stock == 0)
				{
					list.Add(item);
				}
			}
		}
		if (list.Count > 0)
		{
			return list[rand.Next(0, list.Count)];
		}
		return null;
	}

	/// <summary>
	/// Generates the station market on demand, then prices the first item entry with this id, or
	/// returns -1 if the station does not sell it.
	/// </summary>
	public static float GetMarketPriceByStation(Item item, Station station)
	{
		if (station.market == null)
		{
			station.GenerateMarket();
		}
		for (int i = 0; i < station.market.Count; i++)
		{
			if (station.market[i].itemType == 3 && station.market[i].itemID == item.id)
			{
				return item.GetPriceModified(station.market[i]);
			}
		}
		return -1f;
	}

	public static float GetMarketPrice(Item item, List<MarketItem> market)
	{
		for (int i = 0; i < market.Count; i++)
		{
			if (market[i].itemType == 3 && market[i].itemID == item.id)
			{
				return item.GetPriceModified(market[i]);
			}
		}
		return -1f;
	}

	/// <summary>
	/// Relies on GetMarketPrice, so an item missing from the market is shown as -1.0.
	/// </summary>
	public static string GetMarketPriceString(Item item, List<MarketItem> market)
	{
		float marketPrice = GetMarketPrice(item, market);
		string arg = ColorSys.money2;
		return arg + "ͼ " + marketPrice.ToString("N1") + "</color>";
	}

	/// <summary>
	/// Multiplies the unit price by quantity before formatting.
	/// </summary>
	public static string GetMarketPriceString(Item item, List<MarketItem> market, int quantity)
	{
		float marketPrice = GetMarketPrice(item, market);
		marketPrice *= (float)quantity;
		string arg = ColorSys.money2;
		return arg + "ͼ " + marketPrice.ToString("N1") + "</color>";
	}

	public static string GetSimplePriceString(float value, float multiplier)
	{
		string arg = ColorSys.money2;
		return arg + "ͼ " + (value * multiplier).ToString("N1") + "</color>";
	}

	/// <summary>
	/// The "00" format pads to two digits and rounds, e.g. 5 becomes 05.
	/// </summary>
	public static string GetQuestCreditsString(float value)
	{
		string arg = ColorSys.money2;
		return arg + "ͼ " + value.ToString("00") + " " + Lang.Get(5, 169) + "</color>";
	}

	public static string GetSimplePriceString(float value, bool integer = false)
	{
		if (integer)
		{
			string arg = ColorSys.money2;
			return arg + "ͼ " + value.ToString("N0") + "</color>";
		}
		string arg2 = ColorSys.money2;
		return arg2 + "ͼ " + value.ToString("N1") + "</color>";
	}

	/// <summary>
	/// Colors the price against the item's basePrice and priceVariation, with later checks
	/// overriding earlier ones. E.g. base 100, variation 0.4: below 90 infoPos2, below 80 infoPos,
	/// above 110 infoNeg2, above 120 infoNeg.
	/// </summary>
	public static string GetSimplePriceString2(float value, int itemID = -1)
	{
		if (itemID < 0)
		{
			string arg = ColorSys.money2;
			return arg + "ͼ " + value.ToString("N2") + "</color>";
		}
		Item item = ItemDB.GetItem(itemID);
		string text = ColorSys.neutral;
		if (value < item.basePrice * (1f - item.priceVariation * 0.25f))
		{
			text = ColorSys.infoPos2;
		}
		if (value < item.basePrice * (1f - item.priceVariation * 0.5f))
		{
			text = ColorSys.infoPos;
		}
		if (value > item.basePrice * (1f + item.priceVariation * 0.25f))
		{
			text = ColorSys.infoNeg2;
		}
		if (value > item.basePrice * (1f + item.priceVariation * 0.5f))
		{
			text = ColorSys.infoNeg;
		}
		return text + "ͼ " + value.ToString("N2") + "</color>";
	}

	/// <summary>
	/// Same thresholds as GetSimplePriceString2 with positive and negative colors swapped.
	/// </summary>
	public static string GetSimplePriceString3(float value, int itemID)
	{
		if (itemID < 0)
		{
			string arg = ColorSys.money2;
			return arg + "ͼ " + value.ToString("N2") + "</color>";
		}
		Item item = ItemDB.GetItem(itemID);
		string text = ColorSys.neutral;
		if (value < item.basePrice * (1f - item.priceVariation * 0.25f))
		{
			text = ColorSys.infoNeg2;
		}
		if (value < item.basePrice * (1f - item.priceVariation * 0.5f))
		{
			text = ColorSys.infoNeg;
		}
		if (value > item.basePrice * (1f + item.priceVariation * 0.25f))
		{
			text = ColorSys.infoPos2;
		}
		if (value > item.basePrice * (1f + item.priceVariation * 0.5f))
		{
			text = ColorSys.infoPos;
		}
		return text + "ͼ " + value.ToString("N2") + "</color>";
	}

	/// <summary>
	/// Turns a base price into what the player pays or receives; -1 passes through. Items scale
	/// with their price volatility. Other types use reputation rank and skills, with selling
	/// heavily discounted.
	/// </summary>
	public static float GetTradeModifier(float value, int itemType, int itemID, bool isSelling, int factionIndex, SpaceShip ss)
	{
		if (value == -1f)
		{
			return -1f;
		}
		float num = value;
		float num2;
		float num3 = (float)PChar.GetRepRank(factionIndex) * 0.03f;
		float num4 = 0f;
		float num5 = 0f;
		if (itemType == 3)
		{
			float num6 = 0.1f;
			// Volatility weight: priceVariation 0.05 gives 0.5; anything from 0.1 up is capped at
			// 1.
			float num7 = ItemDB.GetItem(itemID).priceVariation / num6;
			if (num7 > 1f)
			{
				num7 = 1f;
			}
			if (isSelling)
			{
				num2 = 0.9f;
				// Selling pays 90% plus bonuses, capped at 10%; with weight 1 and bonuses of 0.04,
				// a price of 100 sells for 94.
				num5 = (PChar.SKMod(19) + ss.stats.tradeMod) * num7;
				if (num5 > 0.1f)
				{
					num5 = 0.1f;
				}
				num *= num2 + num5;
			}
			else
			{
				// Buying adds 10% minus skill, discount and ship stat, times weight, never
				// negative; 0.03 in reductions makes 100 cost 107.
				num4 = (num6 - PChar.SKMod(17) - PChar.PriceDiscount() - ss.stats.tradeMod) * num7;
				if (num4 < 0f)
				{
					num4 = 0f;
				}
				num *= 1f + num4;
			}
		}
		else
		{
			if (isSelling)
			{
				// Selling pays 10% of value plus skill (30% for type 4), scaled by the ship bonus;
				// type 2 and below get a flat 60 added.
				num2 = ((itemType == 4) ? 0.3f : 0.1f);
				num *= num2 + PChar.SKMod(19);
				num *= 1f + ss.stats.tradeMod;
				if (itemType <= 2)
				{
					num += 60f;
				}
			}
			else
			{
				// Buying discount is 3% per reputation rank plus skill, then the ship stat; rank 2
				// alone turns 100 into 94.
				num4 = 0f - num3 - PChar.SKMod(17);
				num *= 1f + num4;
				num *= 1f - ss.stats.tradeMod;
			}
		}
		return num;
	}

	/// <summary>
	/// Stock changes only when itemID is not negative; the current stock is returned in both cases.
	/// </summary>
	public static int AlterItemStock(List<MarketItem> market, int index, int modify)
	{
		if (market[index].itemID >= 0)
		{
			market[index].stock += modify;
		}
		return market[index].stock;
	}

	/// <summary>
	/// Matches type, id and rarity, ignoring extra data; -1 when absent.
	/// </summary>
	public static int AlterItemStock(List<MarketItem> market, int itemType, int itemID, int rarity, int modify)
	{
		foreach (MarketItem item in market)
		{
			if (item.itemType == itemType && item.itemID == itemID && item.rarity == rarity)
			{
				return AlterItemStock(market, market.IndexOf(item), modify);
			}
		}
		return -1;
	}

	/// <summary>
	/// In-place pairwise swap sort over the whole list: itemType ascending, then weapons by price
	/// and equipment by type, first effect type and descending price. Items put the configured
	/// order type first, then same-type items by market price and other types ascending. Ships go
	/// by class, then price. Checks within one comparison run in turn, each seeing earlier swaps.
	/// </summary>
	public static void SortMarket(List<MarketItem> market)
	{
		// Item type that should lead the item section.
		ItemType marketOrder = (ItemType)GameOptions.GetMarketOrder(3);
		for (int i = 0; i < market.Count - 1; i++)
		{
			for (int j = i + 1; j < market.Count; j++)
			{
				if (market[i].itemType > market[j].itemType)
				{
					MarketItem marketItem = market[i];
					market[i] = market[j];
					market[j] = marketItem;
				}
				// Entries of different types are settled by the swap above.
				if (market[i].itemType != market[j].itemType)
				{
					continue;
				}
				if (market[i].itemType == 1)
				{
					TWeapon tWeapon = GameData.data.weaponList[market[i].itemID];
					TWeapon tWeapon2 = GameData.data.weaponList[market[j].itemID];
					if (tWeapon.price(market[i].rarity) > tWeapon2.price(market[j].rarity))
					{
						MarketItem marketItem = market[i];
						market[i] = market[j];
						market[j] = marketItem;
					}
				}
				if (market[i].itemType == 2)
				{
					Equipment equipment = EquipmentDB.GetEquipment(market[i].itemID);
					Equipment equipment2 = EquipmentDB.GetEquipment(market[j].itemID);
					if (equipment.type > equipment2.type)
					{
						MarketItem marketItem = market[i];
						market[i] = market[j];
						market[j] = marketItem;
					}
					if (equipment.type == equipment2.type)
					{
						if (equipment.effects[0].type > equipment2.effects[0].type)
						{
							MarketItem marketItem = market[i];
							market[i] = market[j];
							market[j] = marketItem;
						}
						if (equipment.effects[0].type == equipment2.effects[0].type && equipment.Price(market[i].rarity) < equipment2.Price(market[j].rarity))
						{
							MarketItem marketItem = market[i];
							market[i] = market[j];
							market[j] = marketItem;
						}
					}
				}
				if (market[i].itemType == 3)
				{
					Item item = ItemDB.GetItem(market[i].itemID);
					Item item2 = ItemDB.GetItem(market[j].itemID);
					if (item.type != marketOrder && item2.type == marketOrder)
					{
						MarketItem marketItem = market[i];
						market[i] = market[j];
						market[j] = marketItem;
					}
					if (item.type == item2.type)
					{
						// Same-type items compare by the price they have in this market.
						if (GetMarketPrice(item, market) > GetMarketPrice(item2, market))
						{
							MarketItem marketItem = market[i];
							market[i] = market[j];
							market[j] = marketItem;
						}
						continue;
					}
					if (item.type != marketOrder && item2.type != marketOrder && item.type > item2.type)
					{
						MarketItem marketItem = market[i];
						market[i] = market[j];
						market[j] = marketItem;
					}
				}
				if (market[i].itemType != 4)
				{
					continue;
				}
				ShipModelData model = ShipDB.GetModel(market[i].itemID);
				ShipModelData model2 = ShipDB.GetModel(market[j].itemID);
				if (model.shipClass > model2.shipClass)
				{
					MarketItem marketItem = market[i];
					market[i] = market[j];
					market[j] = marketItem;
				}
				if (model.shipClass == model2.shipClass && model.price > model2.price)
				{
					MarketItem marketItem = market[i];
					market[i] = market[j];
					market[j] = marketItem;
				}
			}
		}
	}
}
