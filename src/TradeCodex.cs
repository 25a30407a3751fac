/*
 * Remembers each station's latest item prices and aggregates them across stations. AddMarketPrices
 * copies the modified prices of a station's item entries into its StationMarketRecord, creating it
 * on first visit. GetAvgPrice averages one item over stations that recorded it. It also stores the
 * lowest and highest prices and their station ids in the public fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TradeCodex
{
	public int enabled;
	public float lastMinPrice;
	public float lastMaxPrice;
	public int minPriceStationID;
	public int maxPriceStationID;
	private List<StationMarketRecord> records;
	
	public TradeCodex()
	{
		records = new List<StationMarketRecord>();
	}

	/// <summary>
	/// Needs a generated station.market; new prices overwrite old ones, so only the latest visit
	/// counts.
	/// </summary>
	public void AddMarketPrices(Station station)
	{
		StationMarketRecord stationRecord = GetStationRecord(station.id, createWhenNull: true);
		for (int i = 0; i < station.market.Count; i++)
		{
			MarketItem marketItem = station.market[i];
			if (marketItem.itemType == 3)
			{
				Item item = ItemDB.GetItem(marketItem.itemID);
				stationRecord.RecordItem(marketItem.itemID, item.GetPriceModified(marketItem));
			}
		}
	}

	/// <summary>
	/// With createWhenNull, an unknown station gets a new empty record instead of null.
	/// </summary>
	private StationMarketRecord GetStationRecord(int stationID, bool createWhenNull)
	{
		for (int i = 0; i < records.Count; i++)
		{
			if (records[i].stationID == stationID)
			{
				return records[i];
			}
		}
		if (createWhenNull)
		{
			StationMarketRecord stationMarketRecord = new StationMarketRecord();
			stationMarketRecord.stationID = stationID;
			records.Add(stationMarketRecord);
			return stationMarketRecord;
		}
		return null;
	}

	/// <summary>
	/// Stations lacking the item (price -1) are skipped. Prices 10 and 30 give 20, with min 10 and
	/// max 30. With no prices it returns -1, leaves min at 10000 and max at 0, and keeps the
	/// previous station ids.
	/// </summary>
	public float GetAvgPrice(int itemID, out int numStations)
	{
		int num = 0;
		float num2 = 0f;
		float num3 = 0f;
		float num4 = 10000f;
		float num5 = 0f;
		for (int i = 0; i < records.Count; i++)
		{
			num3 = records[i].GetPrice(itemID);
			if (num3 >= 0f)
			{
				num2 += num3;
				num++;
				if (num3 < num4)
				{
					num4 = num3;
					minPriceStationID = records[i].stationID;
				}
				if (num3 > num5)
				{
					num5 = num3;
					maxPriceStationID = records[i].stationID;
				}
			}
		}
		numStations = num;
		lastMinPrice = num4;
		lastMaxPrice = num5;
		if (num < 1)
		{
			return -1f;
		}
		return num2 / (float)num;
	}
}

[Serializable]
public class StationMarketRecord
{
	public int stationID;
	private List<MarketItemRecord> items;

	public StationMarketRecord()
	{
		items = new List<MarketItemRecord>();
    }

	/// <summary>
	/// Creates the item record if missing and overwrites its price.
	/// </summary>
	public void RecordItem(int itemID, float value)
	{
		GetItemRecord(itemID, createWhenNull: true).price = value;
	}

	private MarketItemRecord GetItemRecord(int itemID, bool createWhenNull)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].itemID == itemID)
			{
				return items[i];
			}
		}
		if (createWhenNull)
		{
			MarketItemRecord marketItemRecord = new MarketItemRecord();
			marketItemRecord.itemID = itemID;
			items.Add(marketItemRecord);
			return marketItemRecord;
		}
		return null;
	}

	/// <summary>
	/// -1 means this station has no price recorded for the item.
	/// </summary>
	public float GetPrice(int itemID)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].itemID == itemID)
			{
				return items[i].price;
			}
		}
		return -1f;
	}
}

[Serializable]
public class MarketItemRecord
{
	public int itemID;
	public float price;
}
