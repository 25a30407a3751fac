/*
 * A purchasable contact row in the docking screen: it fills its child labels and purchase button
 * on request and forwards clicks to DockingUI with its own contactIndex.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactSlot : MonoBehaviour
{
    public int contactIndex;
    private DockingUI dockingUI;

    private void Start()
    {
        // The slot must sit exactly four levels below the DockingUI object, and SlotClick needs
        // this Start to have run first.
        this.dockingUI = base.transform.parent.parent.parent.parent.GetComponent<DockingUI>();
    }

    /// <summary>
    /// Children are found by name, so the prefab must keep Tittle, Price, Requirement and
    /// BtnPurchase; the button caption switches between two language entries along with its enabled
    /// state.
    /// </summary>
    public void ShowInfo(string tittle, string price, string requirement, bool btnEnabled)
    {
        base.transform.Find("Tittle").GetComponent<Text>().text = tittle;
        base.transform.Find("Price").GetComponent<Text>().text = price;
        base.transform.Find("Requirement").GetComponent<Text>().text = requirement;
        base.transform.Find("BtnPurchase").GetComponent<Button>().interactable = btnEnabled;
        if (btnEnabled)
        {
            base.transform.Find("BtnPurchase").GetComponentInChildren<Text>().text = Lang.Get(0, 158);
            return;
        }
        base.transform.Find("BtnPurchase").GetComponentInChildren<Text>().text = Lang.Get(0, 159);
    }

    public void SlotClick()
    {
        this.dockingUI.PurchaseContact(this.contactIndex);
    }
}
