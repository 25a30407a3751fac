/*
 * Handles one clickable row in an inventory list. Clicks and hovers go to the Inventory component
 * four parents up, along with the row's itemIndex, slotIndex and isFleet. The label can be
 * switched between a centered layout and a left-aligned, indented one.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour
{
    [Tooltip("Index in Cargo list / merc list. -1 == just an item tab, not interactable")]
    public int itemIndex;

    public int slotIndex;

    public bool isFleet;

    private Inventory inv;

    private Transform textTrans;

    private void Awake()
    {
        textTrans = transform.GetChild(0).Find("ItemName").transform;
    }

    // Start is called before the first frame update
    void Start()
    {
        Validate();

        transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
    }

    private void Validate()
    {
        if (inv == null)
        {
            // Looked up lazily and cached, so a click that arrives before Start still finds the
            // Inventory; the slot must sit exactly four levels below it.
            inv = transform.parent.parent.parent.parent.GetComponent<Inventory>();
        }
    }

    public void SlotClick()
    {
        Validate();
        inv.SelectItem(itemIndex, slotIndex, true);
    }

    public void ShowSelectImage()
    {
        transform.GetChild(0).Find("SelectImage").gameObject.SetActive(true);
    }

    public void SlotClickNoAutoActions()
    {
        Validate();
        // Identical to SlotClick except that it passes false where SlotClick passes true.
        inv.SelectItem(itemIndex, slotIndex, false);
    }

    public void SetTextAlignCenter()
    {
        textTrans.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        textTrans.localPosition = Vector3.zero;
        textTrans.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
    }

    public void SetTextAlignLeft()
    {
        textTrans.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;
        // Moves the label 22 units right and sets its sizeDelta to 22; SetTextAlignCenter undoes
        // this by setting both back to zero.
        textTrans.localPosition = new Vector3(22f, 0f, 0f);
        textTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(22f, 0f);
    }

    public void SlotMouseEnter()
    {
        inv.ActivateTooltip(itemIndex, isFleet);
    }

    public void SlotMouseExit()
    {
        inv.DeactivateTooltip();
    }
}
