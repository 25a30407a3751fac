/*
 * Holds one equipment's data as a ScriptableObject and derives values from it using a rarity the
 * caller supplies. Price, mass and energy cost go through ItemDB's rarity tables, and names are
 * wrapped in the rarity colour. GetCraftingMaterials uses the listed materials when there are any.
 * Otherwise it builds a list through Crafting from the item level, space, drop level and
 * reputation requirement.
 */
using System.Collections.Generic;
using UnityEngine;

public class Equipment : ScriptableObject
{
	public int id;

	public string refName;

	public EquipType type;

	[HideInInspector]
	public string equipName;

	[HideInInspector]
	public string description;

	public Sprite sprite;

	public int techLevel = 1;

	public float price = 100f;

	public float space = 1f;

	[Tooltip("How much rarity changes the effects (0: no rarity)")]
	public float rarityMod = 1f;

	[Tooltip("Energy cost per second, and what each ship class above the first adds to it")]
	public float energyCost;

	public float energyCostPerClass;

	public int massFlat;

	public ShipClassLevel minShipClass = ShipClassLevel.Shuttle;

	public DropLevel dropLevel;

	public ReputationRequisite repReq;

	[Tooltip("Chance to be sold in a market")]
	public int sellChance = 100;

	public bool spawnInArena;

	[Header("Active Equipment")]
	public bool activated;

	public int activeEquipmentIndex = -1;

	public KeyCode defaultKey = KeyCode.None;

	public bool enableChangeKey = true;

	[Tooltip("Can't be removed from the ship")]
	public bool permanent;

	[Tooltip("Replaces a conflicting unique equipment when installed")]
	public bool uniqueReplacement;

	public int requiredItemID = -1;

	public int addCargoSpaceForReqItem;

	public List<Effect> effects = new List<Effect>();

	[Header("Blueprint Crafting:")]
	[Tooltip("Materials, if predefined. If not, will be auto generated.")]
	public List<CraftMaterial> craftingMaterials;

	public int itemLevel
	{
		get
		{
			// Example: tech level 2 and price 660 give 2 + round(3) = 5.
			return techLevel + Mathf.RoundToInt(price / 220f);
		}
	}

	public bool IsDrone
	{
		get
		{
			// Only the first effect decides, and an equipment with no effects is never a drone.
			return effects.Count > 0 && (effects[0].type == (int)EquipType.AttackDrone || effects[0].type == (int)EquipType.RepairDrone);
		}
	}

	public string GetNameModified(int rarity, int mode = 0, bool allowColorblindMode = true)
	{
		if (mode == 1)
		{
			return ItemDB.GetRarityColor(rarity, allowColorblindMode) + "<b>" + equipName + "</b></color>";
		}
		return ItemDB.GetRarityColor(rarity, allowColorblindMode) + equipName + "</color>";
	}

	public float Price(int rarity)
	{
		return price * ItemDB.GetRarityPriceMultiplier(rarity);
	}

	public int TechLevel(int rarity)
	{
		return techLevel;
	}

	//better rarity makes it lighter
	public float MassFlat(int rarity)
	{
		return massFlat / ItemDB.GetRarityMod(rarity, rarityMod);
	}

	//better rarity makes it spend less
	public float EnergyCost(int shipClass, int rarity)
	{
		// Example: cost 2, 0.5 per class, ship class 3 gives 2 + 0.5 * 2 = 3, which is then
		// divided by the rarity mod.
		return (energyCost + energyCostPerClass * (shipClass - 1)) / ItemDB.GetRarityMod(rarity, rarityMod);
	}

	public BaseEffect GetEffect(int effectType)
	{
		return effects.Find(x => x.type == effectType);
	}

	public bool CheckReputationRequisite()
	{
		// A repNeeded of 0 means no requirement, so no faction rank is looked up.
		return repReq.repNeeded == 0 || PChar.GetRepRank(repReq.factionIndex) >= repReq.repNeeded;
	}

	public string GetEquipmentType(string colorStr)
	{
		return colorStr + "<size=12><b>" + type + "</b></size></color>";
	}

	public List<CraftMaterial> GetCraftingMaterials()
	{
		List<CraftMaterial> list = new List<CraftMaterial>();
		// A predefined list takes precedence, and no special component is added to it.
		if (craftingMaterials != null && craftingMaterials.Count > 0)
		{
			for (int i = 0; i < craftingMaterials.Count; i++)
			{
				Crafting.AddMaterialToList(craftingMaterials[i].itemID, craftingMaterials[i].quantity, list);
			}
			return list;
		}
		Crafting.AddBaseComponentForLevel(itemLevel, space, list);
		int num = 0;
		// Special components: 1 for elite drops, 3 for Boss or DontDrop (both at least 2), plus 1
		// when the faction index is above 0. A boss drop with a faction requirement therefore
		// needs 4.
		if ((int)dropLevel >= 1)
		{
			num = 1;
			if ((int)dropLevel >= 2)
			{
				num = 3;
			}
		}
		if (repReq.factionIndex > 0)
		{
			num++;
		}
		if (num > 0)
		{
			list.Add(new CraftMaterial(Crafting.GetSpecialComponentID(2, id), num));
		}
		return list;
	}
}
