/*
 * A station that trades in one manufactured item: the constructor picks the factory model from
 * that item and turns off every service except the market, which is generated around the item.
 */
using UnityEngine;

[System.Serializable]
public class Factory : Station
{
	public int itemID;

	public override string stationName
	{
		get
		{
			return Lang.Get(0, 421, "(" + ItemDB.GetItem(itemID).itemName) + ")";
		}
	}

	public Factory(int level, Coordenates coords, int newFactionIndex, int newItemID)
		: base(level, coords, newFactionIndex)
	{
		itemID = newItemID;
		Item it = ItemDB.GetItem(itemID);
		modelIndex = it.factoryIndex; //Get factory model for this item
		// Items with a factoryIndex of -1 or 0 fall back to model 1.
		if (modelIndex <= 0) { modelIndex = 1; }

		hasMarket = true;
		hasContacts = false;
		hasQuests = false;
		hasCrewForHire = false;
	}


	public override void GenerateMarket()
	{
		if (!hasMarket) return;

		market = MarketSystem.GenerateFactoryMarket(itemID, genRand);
	}
}
