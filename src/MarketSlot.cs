/*
 * Forwards one market row's click and hover events to the Market three levels up its hierarchy. It
 * passes itself on a click, and passes the market-list index that Market.LoadItems writes into
 * itemIndex on hover.
 */
using UnityEngine;

public class MarketSlot : MonoBehaviour
{
    private void Start()
    {
        this.market = base.transform.parent.parent.parent.GetComponent<Market>();
        base.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
    }

    public void SlotClick()
    {
        this.market.SelectItem(this, true);
    }

    public void SlotMouseEnter()
    {
        this.market.ActivateTooltip(this.itemIndex);
    }

    public void SlotMouseExit()
    {
        this.market.DeactivateTooltip();
    }

    public int itemIndex;

    private Market market;
}
