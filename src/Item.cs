/*
 * Defines an item asset with its trading, crafting and upgrade data, plus helpers that derive its
 * level, its stock-dependent price and its crafting recipe.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Objects/Item")]
public class Item : ScriptableObject
{
	public int id;
	public string refName;
	public ItemType type;
	public GameObject gameObj;
	public Sprite sprite;
	public bool canBeStashed;

	[HideInInspector]
	public string itemName;
	[HideInInspector]
	public string description;

	[HeaderAttribute("Special parameters")]
	[Tooltip("(1 to 5) Can upgrade equipment up to X rarity.")]
	public ItemRarity canUpgradeToTier;

	[HeaderAttribute("Crafting")]
	public bool craftable;
	public int craftingYield;
	public bool craftingLevelAffectsYield;
	[Tooltip("Materials, if predefined. If not, will be auto generated.")]
	public System.Collections.Generic.List<CraftMaterial> craftingMaterials;
	public int[] teachItemBlueprints;

	public int itemLevel
	{
		get
		{
			// Example: a basePrice of 340 rounds to 3, and adding levelPlus 1 gives level 4.
			return (Mathf.RoundToInt(basePrice / 100f)) + levelPlus;
		}
	}

	public int rarity = 1;
	public int levelPlus = 1;
	public float weight = 1;
	public float basePrice = 1;
	public float priceVariation = 0.2f;
	public int[] tradeChance = new int[7]; //index 0 should be 0.
	public int tradeQuantity = 200;
	public bool askedInQuests = true;

	[HeaderAttribute("Manufacturing")]
	[Tooltip("Is the item manufactured? -1 == no, 0+ references the factory model")]
	public int factoryIndex = -1;

	public float GetPriceModified(MarketItem mi)
	{
		float maxquan = tradeQuantity;
		if (maxquan < 20) { maxquan = 20; }

		// Maps stock onto a price swing of ±priceVariation. With tradeQuantity 200, stock 50 and
		// variation 0.2, percent is 0.75, then 0.75*0.4-0.2 = 0.1, so the price is 10% over base.
		// Full stock or more gives the lowest price, and empty stock gives the highest.
		float percent = 1 - (mi.lastStockCount / maxquan);
		if (percent < 0)
			percent = 0;

		percent = (percent * (priceVariation * 2)) - priceVariation;

		return basePrice * (1 + percent);
	}

	public System.Collections.Generic.List<CraftMaterial> GetCraftingMaterials()
	{
		var b = new System.Collections.Generic.List<CraftMaterial>();

		// Predefined materials are passed through Crafting.AddMaterialToList rather than being
		// copied straight into the result.
		if (craftingMaterials != null && craftingMaterials.Count > 0)
		{
			//Convert to list
			for (int i = 0; i < craftingMaterials.Count; i++)
			{
				Crafting.AddMaterialToList(craftingMaterials[i].itemID, craftingMaterials[i].quantity, b);
			}
			return b;
		}

		//else return default (scrap)
		b.Add(new CraftMaterial(42, 3));
		return b;
	}
}
