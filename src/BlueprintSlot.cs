/*
 * Shows one blueprint's item in the crafting list and forwards clicks and hovers on it to the
 * owning BlueprintCrafting. Awake caches the child name text, image and selection marker, which
 * Setup then fills from a GenericCargoItem built from the blueprint, so Setup must run after
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlueprintSlot : MonoBehaviour
{
    public int itemType;
    public int itemID;
    public int rarity;

	private BlueprintCrafting blueprintCrafting;
	private GenericCargoItem genItem;
	private Text itemName;
	private Image itemImage;
	private GameObject selectionImage;				//Notifies the player when this slot is selected

	//------------------
	private void Awake()
	{
		itemName = transform.Find("Button").Find("ItemName").GetComponent<Text>();
		itemImage = transform.Find("Button").Find("Image").GetComponent<Image>();
		selectionImage = transform.Find("Button").Find("SelectImage").gameObject;
	}

	//------------------
	public void Setup(Blueprint bp, BlueprintCrafting newBCrafting)
    {
		itemType = bp.itemType;
		itemID = bp.itemID;
        rarity = bp.level;

		blueprintCrafting = newBCrafting;

		// Items up to Equipment carry the blueprint level as their rarity; other types are built
		// at rarity 1, and only multi-level blueprints show the level as a rarity colour around
		// the raw name.
		if (itemType <= CargoItemType.Equipment)
		{
			genItem = new GenericCargoItem(itemType, itemID, rarity);
			itemName.text = genItem.name;
		} else
		{
			genItem = new GenericCargoItem(itemType, itemID, 1);
			if (bp.hasMultiLevel)
			{
				itemName.text = ItemDB.GetRarityColor(rarity) + genItem.rawName + "</color>";
			}
			else
			{
				itemName.text = genItem.name;
			}
		}
		itemImage.sprite = genItem.sprite;

		// Each slot starts unselected.
		selectionImage.SetActive(false);
    }

	//------------------
	//Select a slot
	public void SlotClick()
	{
		// The tooltip is closed after selecting so it does not stay over the chosen slot.
		blueprintCrafting.SelectBlueprint(genItem, true);
		blueprintCrafting.DeactivateTooltip();
	}

	//------------------
	public void SlotMouseEnter()
	{
		blueprintCrafting.ActivateTooltip(genItem);
	}

	//------------------
	public void SlotMouseExit()
	{
		blueprintCrafting.DeactivateTooltip();
	}
}
