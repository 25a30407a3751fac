/*
 * Shows one required crafting material in a blueprint's material list: its name, its icon, and the
 * quantity needed. The quantity is coloured by whether the player's cargo holds enough. Clicking a
 * craftable material whose blueprint the player owns opens that blueprint in the crafting window,
 * and hovering shows its tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingMaterialSlot : MonoBehaviour
{
    public Item item;
    public int qnt;

    private BlueprintCrafting blueprintCrafting;
    private Text itemName;
    private Text qntText;
    private Image itemImage;
    private GameObject selectionImage;

/// <summary>
/// The slot prefab needs a "Button" child holding ItemName, Quantity, Image and SelectImage.
/// </summary>
void Awake(){
    itemName = transform.Find("Button").Find("ItemName").GetComponent<Text>();
    qntText = transform.Find("Button").Find("Quantity").GetComponent<Text>();
    itemImage = transform.Find("Button").Find("Image").GetComponent<Image>();
    selectionImage = transform.Find("Button").Find("SelectImage").gameObject;
}

public void Setup(Item newItem, int newQnt, BlueprintCrafting newBCrafting){
    item = newItem;
    qnt = newQnt;
    blueprintCrafting = newBCrafting;

    itemName.text = ItemDB.GetItemNameModified(item);
    CargoSystem origin = blueprintCrafting.cs;
    // When docked, the stock is counted at the current station; otherwise stationID stays -1 and
    // the station flag is false.
    int stationID = -1;
    if(blueprintCrafting.inventory != null && blueprintCrafting.inventory.currStation != null){
        stationID = blueprintCrafting.inventory.currStation.id;
    }
    // For example, needing 5 when only 3 are held keeps the negative colour. Holding 5 or more
    // switches it to silver.
    string colorKey = ColorSys.infoNeg;
    if(origin.CheckCargoItemQuantity(3, item.id, stationID, stationID >= 0) >= qnt){
        colorKey = ColorSys.silver;
    }

    qntText.text = colorKey + "<b>" + qnt.ToString("0") + "</b></color>";

    itemImage.sprite = item.sprite;

    selectionImage.SetActive(false);
}

/// <summary>
/// Does nothing unless the item is craftable and the player has its goods blueprint. The crafting
/// window is opened first if it is closed.
/// </summary>
public void SlotClick(){
    if(item.craftable && PChar.Char.GetBlueprint(3, item.id, true) != null){
        if(!blueprintCrafting.isActive){
            blueprintCrafting.Open();
        }

        blueprintCrafting.SelectBlueprint(new GenericCargoItem(3, item.id, item.rarity), true);
    }
}

public void SlotMouseEnter(){
    blueprintCrafting.ActivateTooltip(new GenericCargoItem(3, item.id, item.rarity));
}

public void SlotMouseExit(){
    blueprintCrafting.DeactivateTooltip();
}
}
