using UnityEngine;
using UnityEngine.UI;

// InventorySlot of ShipInfo's equipment list: clicks and tooltips go to ShipInfo, by item type or as built-in equipment
public class EquipmentSlot : MonoBehaviour
{
    /// <summary>
    /// itemIndex, slotIndex and itemType are passed back to ShipInfo unchanged on click and hover.
    /// </summary>
    public int itemIndex;

    public int slotIndex;

    public int itemType;

    public bool isBuiltInEquipment;

    private ShipInfo info;

    // resolved when first needed: ShipInfo.AddItemSlot parents the slot after its Awake
    private ShipInfo shipInfo { get { if (info == null) info = GetComponentInParent<ShipInfo>(); return info; } }

    private Transform textTrans;

    private void Awake()
    {
        // The label path is fixed: the first child must hold EquipName, or textTrans ends up null.
        textTrans = transform.GetChild(0).Find("EquipName");
    }

    public void SlotClick()
    {
        if (isBuiltInEquipment) shipInfo.SelectBuiltInEquipment(itemIndex, slotIndex);
        else shipInfo.SelectItem(itemType, itemIndex, slotIndex, true, false);
    }

    public void SlotMouseEnter()
    {
        if (isBuiltInEquipment) shipInfo.ActivateTooltipBuiltInEquipment(itemIndex);
        else shipInfo.ActivateTooltip(itemType, itemIndex, slotIndex);
    }

    public void SlotMouseExit()
    {
        // Exit always clears the tooltip, for built-in equipment too.
        shipInfo.DeactivateTooltip();
    }

    public void SetTextAlignCenter()
    {
        textTrans.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        textTrans.localPosition = Vector3.zero;
        textTrans.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
    }

    // bigSpace: room for a wider image before the name
    public void SetTextAlignLeft(bool bigSpace)
    {
        float space = bigSpace ? 44f : 22f;
        textTrans.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;
        textTrans.localPosition = new Vector3(space, 0f, 0f);
        textTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(space, 0f);
    }
}
