/*
 * Drives a docked station's market screen. Start caches the surrounding UI and the player's cargo,
 * ship and info panel, then hides the screen. OpenMarket binds the station's market list and shows
 * one item category. LoadItems fills reusable slot rows, and each row stores its index into the
 * full market list. MarketSlot rows call SelectItem and the tooltip methods. SelectItem works out
 * how many units the player can take and sets up the buy panel. BuyMarketItem charges credits,
 * stores the cargo, cuts stock and refreshes this screen, the inventory and the player UI.
 * selectedItem and lastMarketSlot carry the selection between these calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Market : MonoBehaviour
{
    private void Start()
    {
        // Start depends on a fixed hierarchy. The parent holds DockingUI and CraftingPanel, and
        // the grandparent holds Tooltip, Tooltip2 and Inventory. A renamed or moved child makes
        // these lookups fail.
        this.dockingUI = base.transform.parent.GetComponent<DockingUI>();
        this.ItemPanel = base.transform.Find("ScrollView").Find("Panel");
        this.tooltip = base.transform.parent.parent.Find("Tooltip").GetComponent<Tooltip>();
        this.tooltip2 = base.transform.parent.parent.Find("Tooltip2").GetComponent<Tooltip>();
        this.cs = GameObject.FindGameObjectWithTag("Player").GetComponent<CargoSystem>();
        this.ss = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
        this.ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();
        this.sortButton = base.transform.Find("ItemNamePanel").Find("SortButton").gameObject;
        this.inventory = base.transform.parent.parent.Find("Inventory");
        this.weaponCrafting = base.transform.parent.Find("CraftingPanel").GetComponent<WeaponCrafting>();
        this.shipDataScreen = this.inventory.Find("ShipDataScreen").gameObject;
        this.buyPanel = base.transform.Find("BuyPanel").gameObject;
        this.buyPanel.SetActive(false);
        this.extraPanel = this.buyPanel.transform.Find("ExtraPanel").gameObject;
        this.extraPanel.SetActive(false);
        // The object has to start active so that Start runs and caches everything. It then hides
        // itself until OpenMarket reactivates it.
        base.gameObject.SetActive(false);
    }

    public void OpenMarket()
    {
        // The station's list object is used directly, with no copy, so stock changes made through
        // this.market show up in the station's data.
        this.market = this.dockingUI.station.market;
        this.CheckItemCount();
        // A currItemType of 0 means no category has been chosen yet, so the first opening shows
        // type 3.
        if (this.currItemType == 0)
        {
            this.currItemType = 3;
        }
        this.LoadItems(this.currItemType);
        base.gameObject.SetActive(true);
        this.DeselectItems();
    }

    public void LoadItems(int itemType)
    {
        // selectedItem indexes the whole market list, so a selection from another category would
        // leave the buy panel showing the wrong item.
        if (this.currItemType != itemType)
        {
            this.DeselectItems();
        }
        this.currItemType = itemType;
        // j counts the visible rows. Rows are reused by position, a new Slot is created only when
        // j runs past the existing children, and leftover rows are hidden after the loop.
        int j = 0;
        int defaultAsGoodCA = 0;
        foreach (global::MarketItem marketItem in this.market)
        {
            if (marketItem.itemType == itemType && marketItem.stock > 0)
            {
                GenericCargoItem gci = new GenericCargoItem(marketItem.itemType, marketItem.itemID, marketItem.rarity, this.market, null, null, marketItem.extraData);
                // The same trade modifier is applied in SelectItem and BuyMarketItem, so the
                // listed price, the buy-panel price and the amount charged all agree.
                gci.unitPrice = MarketSystem.GetTradeModifier(gci.unitPrice, marketItem.itemType, marketItem.itemID, false, this.dockingUI.station.factionIndex, this.ss);
                if (j >= this.ItemPanel.childCount)
                {
                    UnityEngine.Object.Instantiate<GameObject>(this.Slot).transform.SetParent(this.ItemPanel, false);
                }
                this.ItemPanel.GetChild(j).transform.GetChild(0).GetComponentInChildren<Text>().text = gci.name;
                this.ItemPanel.GetChild(j).transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = gci.sprite;
                // The item id is passed as the second argument only when marketInsight is 1, and
                // only the type 3 branch below uses it; otherwise it is -1.
                defaultAsGoodCA = -1;
                if (PChar.Char.marketInsight == 1)
                {
                    defaultAsGoodCA = marketItem.itemID;
                }
                if (marketItem.itemType == 3)
                {
                    this.ItemPanel.GetChild(j).transform.GetChild(0).GetChild(3).GetComponent<Text>().text = MarketSystem.GetSimplePriceString2(gci.unitPrice, defaultAsGoodCA);
                }
                else if (marketItem.itemType == 4)
                {
                    this.ItemPanel.GetChild(j).transform.GetChild(0).GetChild(3).GetComponent<Text>().text = MarketSystem.GetSimplePriceString(gci.unitPrice, true);
                }
                else
                {
                    this.ItemPanel.GetChild(j).transform.GetChild(0).GetChild(3).GetComponent<Text>().text = MarketSystem.GetSimplePriceString(gci.unitPrice, false);
                }
                // The LblParam column header is rewritten for every row, but all rows share one
                // itemType, so it ends up matching the category. Types 1 and 2 show cargo space;
                // types 3 and 4 show stock.
                switch (marketItem.itemType)
                {
                    case 1:
                        base.transform.Find("LblParam").GetComponent<Text>().text = "Space";
                        this.ItemPanel.GetChild(j).transform.GetChild(0).GetChild(4).GetComponent<Text>().text = gci.space.ToString();
                        break;
                    case 2:
                        base.transform.Find("LblParam").GetComponent<Text>().text = "Space";
                        this.ItemPanel.GetChild(j).transform.GetChild(0).GetChild(4).GetComponent<Text>().text = gci.space.ToString();
                        break;
                    case 3:
                    case 4:
                        base.transform.Find("LblParam").GetComponent<Text>().text = "Stock";
                        if (marketItem.stock <= 0)
                        {
                            this.ItemPanel.GetChild(j).transform.GetChild(0).GetChild(4).GetComponent<Text>().text = ColorSys.infoNeg + "0</color>";
                        }
                        else
                        {
                            this.ItemPanel.GetChild(j).transform.GetChild(0).GetChild(4).GetComponent<Text>().text = marketItem.stock.ToString();
                        }
                        break;
                }
                // This stores the position in the full market list, not the row number, so
                // SelectItem and ActivateTooltip can index this.market directly.
                this.ItemPanel.GetChild(j).GetComponent<MarketSlot>().itemIndex = this.market.IndexOf(marketItem);
                this.ItemPanel.GetChild(j).gameObject.SetActive(true);
                j++;
            }
        }
        // Each row is 18 units tall, plus 5 of padding. For example, 7 visible rows give a height
        // of 7 * 18 + 5 = 131.
        Vector2 sizeDelta = new Vector2(this.ItemPanel.GetComponent<RectTransform>().sizeDelta.x, (float)(j * 18 + 5));
        this.ItemPanel.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        for (; j < this.ItemPanel.childCount; j++)
        {
            this.ItemPanel.GetChild(j).gameObject.SetActive(false);
        }
        base.transform.Find("Tittle").GetComponent<Text>().text = Lang.Get(0, 180) + " " + this.dockingUI.station.level + "</size>";
        this.ShowShipInfo();
        // Only category 3 shows the sort button. Its label text id is 190 plus the stored market
        // order option.
        if (this.currItemType == 3)
        {
            this.sortButton.transform.Find("ItemType").GetComponent<Text>().text = Lang.Get(0, 190 + GameOptions.GetMarketOrder(3));
            this.sortButton.SetActive(true);
        }
        else
        {
            this.sortButton.SetActive(false);
        }
        InputDialog.inst.Close();
        CrewAssignDialog.inst.Close();
    }

    /// <summary>
    /// Makes the number of child rows equal itemCount for the type. A positive difference destroys
    /// rows from the end. A negative one is flipped and that many Slots are created. For example,
    /// 10 children with a count of 7 destroys 3, and the second loop runs 0 times.
    /// </summary>
    private void UpdateSlotsNumber(int itemType)
    {
        int num = this.ItemPanel.childCount - this.itemCount[itemType];
        for (int i = 0; i < num; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount does not change inside
            // this loop. The offset i is what steps back through the last children.
            UnityEngine.Object.Destroy(this.ItemPanel.GetChild(this.ItemPanel.childCount - i - 1).gameObject);
        }
        num *= -1;
        for (int j = 0; j < num; j++)
        {
            UnityEngine.Object.Instantiate<GameObject>(this.Slot).transform.SetParent(this.ItemPanel, false);
        }
        Vector2 sizeDelta = new Vector2(this.ItemPanel.GetComponent<RectTransform>().sizeDelta.x, (float)(this.itemCount[itemType] * 18 + 5));
        this.ItemPanel.GetComponent<RectTransform>().sizeDelta = sizeDelta;
    }

    public void ShowShipInfo()
    {
        this.shipDataScreen.GetComponentInChildren<Text>().text = this.ss.stats.GetStats(this.ss);
        this.shipDataScreen.SetActive(true);
    }

    /// <summary>
    /// Recounts the items first, then redraws the current category. Because the type is unchanged,
    /// LoadItems keeps the current selection.
    /// </summary>
    public void ReloadItems()
    {
        this.CheckItemCount();
        this.LoadItems(this.currItemType);
    }

    private void CheckItemCount()
    {
        // Indexed directly by itemType, so every market item type must lie between 0 and 5. Type 3
        // items are counted even when out of stock; other types are counted only when stock is
        // above 0.
        this.itemCount = new int[6];
        if (this.market != null)
        {
            foreach (global::MarketItem marketItem in this.market)
            {
                if (marketItem.itemType == 3 || marketItem.stock > 0)
                {
                    int[] array = this.itemCount;
                    int itemType = marketItem.itemType;
                    int num = array[itemType];
                    array[itemType] = num + 1;
                }
            }
        }
    }

    public void SelectItem(MarketSlot marketSlot, bool allowAutoActions)
    {
        // A null slot means "refresh the last selection". BuyMarketItem uses this path after a
        // partial purchase. Rows without an index, or with a negative item id, are ignored.
        if (marketSlot == null)
        {
            marketSlot = this.lastMarketSlot;
        }
        if (marketSlot == null)
        {
            return;
        }
        if (marketSlot.itemIndex == -1)
        {
            return;
        }
        if (this.market[marketSlot.itemIndex].itemID < 0)
        {
            return;
        }
        this.DeselectItems();
        marketSlot.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        this.selectedItem = marketSlot.itemIndex;
        global::MarketItem marketItem = this.market[marketSlot.itemIndex];
        GenericCargoItem gci = new GenericCargoItem(marketItem.itemType, marketItem.itemID, marketItem.rarity, this.market, null, null, marketItem.extraData);
        gci.unitPrice = MarketSystem.GetTradeModifier(gci.unitPrice, marketItem.itemType, marketItem.itemID, false, this.dockingUI.station.factionIndex, this.ss);
        // num is the largest quantity the player can buy. It starts at 100 for items that take no
        // space, or free space divided by space per unit otherwise. It is then capped by stock and
        // by credits divided by unit price. For example, free space 50 and space 4 give 12; stock
        // 8 gives 8; 300 credits at price 50 gives 6.
        int num = 100;
        if (gci.space > 0f)
        {
            num = (int)((float)this.cs.FreeSpace(marketItem.itemType == 5, marketItem.itemType, marketItem.itemID) / gci.space);
        }
        if (num > this.market[this.selectedItem].stock)
        {
            num = this.market[this.selectedItem].stock;
        }
        if ((float)num > this.cs.credits / (float)gci.unitPrice)
        {
            num = (int)(this.cs.credits / (float)gci.unitPrice);
        }
        // Even after capping, num is forced to 0 when a single unit is unaffordable or does not
        // fit.
        if (this.cs.credits < (float)gci.unitPrice || (float)this.cs.FreeSpace(marketItem.itemType == 5, marketItem.itemType, marketItem.itemID) < gci.space)
        {
            num = 0;
        }
        int defaultAsGoodCA = -1;
        if (marketItem.itemType == 3 && PChar.Char.marketInsight == 1)
        {
            defaultAsGoodCA = marketItem.itemID;
        }
        this.buyPanel.transform.Find("PriceBuy").GetComponent<Text>().text = MarketSystem.GetSimplePriceString2(gci.unitPrice, defaultAsGoodCA);
        this.buyPanel.transform.Find("ButtonBuy").GetComponentInChildren<Text>().text = Lang.Get(0, 181);
        this.buyPanel.transform.Find("ButtonBuy").GetComponentInChildren<Button>().interactable = true;
        this.extraPanel.SetActive(false);
        this.extraPanel.transform.Find("ButtonBuyMax").GetComponent<Button>().gameObject.SetActive(false);
        this.extraPanel.transform.Find("TextBuyMax").GetComponent<Text>().text = "";
        this.extraPanel.transform.Find("PriceBuyMax").GetComponent<Text>().text = "";
        // The buy-max row appears only for type 3 items with more than one unit available. Its
        // price is the unit price times num.
        if (num > 0)
        {
            if (num > 1 && marketItem.itemType == 3)
            {
                this.extraPanel.transform.Find("ButtonBuyMax").GetComponent<Button>().gameObject.SetActive(true);
                this.extraPanel.transform.Find("TextBuyMax").GetComponent<Text>().text = Lang.Get(0, 182, new object[]
                {
                    num.ToString()
                });
                this.extraPanel.transform.Find("PriceBuyMax").GetComponent<Text>().text = MarketSystem.GetSimplePriceString2(gci.unitPrice * num, -1);
                this.extraPanel.SetActive(true);
            }
        }
        else if (this.market[this.selectedItem].stock > 0)
        {
            if (this.cs.credits < (float)gci.unitPrice)
            {
                this.buyPanel.transform.Find("ButtonBuy").GetComponentInChildren<Button>().interactable = false;
            }
            else
            {
                this.buyPanel.transform.Find("ButtonBuy").GetComponentInChildren<Text>().text = Lang.Get(0, 183);
                this.buyPanel.transform.Find("ButtonBuy").GetComponentInChildren<Button>().interactable = true;
            }
        }
        else
        {
            this.buyPanel.transform.Find("ButtonBuy").GetComponentInChildren<Text>().text = Lang.Get(0, 181);
            this.buyPanel.transform.Find("ButtonBuy").GetComponentInChildren<Button>().interactable = false;
        }
        // With perk 324, the panel stays hidden for types up to 2 and for type 4. BuyMarketItem
        // refuses those same types with a warning.
        bool flag = PChar.HasPerk(324);
        if ((marketItem.itemType <= 2 || marketItem.itemType == 4) && flag)
        {
            this.buyPanel.SetActive(false);
        }
        else
        {
            this.buyPanel.SetActive(true);
        }
        this.lastMarketSlot = marketSlot;
        if (marketItem.itemType == 1)
        {
            this.weaponCrafting.SetWeaponCompareText(marketItem.itemID, marketItem.rarity);
        }
        if (marketItem.itemType <= 2 && gci.techLevel > PChar.TechLevel())
        {
            PChar.ShowTutorial(16, false);
        }
        // Shift-click buys one unit straight away. BuyMarketItem re-selects with allowAutoActions
        // false, so holding Shift does not keep triggering more purchases.
        if (allowAutoActions && Input.GetKey(KeyCode.LeftShift))
        {
            this.BuyMarketItem(1);
        }
        InputDialog.inst.Close();
        CrewAssignDialog.inst.Close();
    }

    private void VerifyMarketPurchaseReputationGain(float value)
    {
        // The spend is divided by 12 plus twice the player's level, rounded, and capped at 500.
        // For example, at level 4 the divisor is 20, so 3000 spent gives 150.
        int num = Mathf.RoundToInt(value / (12f + (float)PChar.Char.level * 2f));
        if (num > 500)
        {
            num = 500;
        }
        if (num > 0)
        {
            // At a faction 2 station, faction 2 gets double. At any other station, that station's
            // faction and faction 2 each get the base amount.
            if (this.dockingUI.station.factionIndex == 2)
            {
                PChar.AddRep(2, num * 2, false, 1, true);
                return;
            }
            PChar.AddRep(this.dockingUI.station.factionIndex, num, false, 1, true);
            PChar.AddRep(2, num, false, 1, true);
        }
    }

    public void BuyX()
    {
        InputDialog.inst.Open(0, 0);
    }

    /// <summary>
    /// A qnt of 0 means "as many as fit in free space"; a negative qnt does nothing. After the
    /// space step, qnt is capped by stock and credits, just as in SelectItem.
    /// </summary>
    public void BuyMarketItem(int qnt)
    {
        if (this.selectedItem == -1 || this.market[this.selectedItem].stock <= 0)
        {
            return;
        }
        global::MarketItem marketItem = this.market[this.selectedItem];
        GenericCargoItem gci = new GenericCargoItem(marketItem.itemType, marketItem.itemID, marketItem.rarity, this.market, null, null, marketItem.extraData);
        gci.unitPrice = MarketSystem.GetTradeModifier(gci.unitPrice, marketItem.itemType, marketItem.itemID, false, this.dockingUI.station.factionIndex, this.ss);
        bool flag = PChar.HasPerk(324);
        if ((marketItem.itemType <= 2 || marketItem.itemType == 4) && flag)
        {
            this.ipc.ShowWarning(Lang.Get(5, 423), 1, true);
            return;
        }
        // A missing reputation requirement blocks the purchase unless gameMode is 1.
        if (!gci.hasReputationReq && GameData.data.gameMode != 1)
        {
            string factionName = FactionDB.GetFaction(gci.reputationReq.factionIndex).factionName;
            this.ipc.ShowWarning(Lang.Get(6, 42, new object[]
            {
                factionName
            }), 1, true);
            return;
        }
        // This returns before any change when even one unit costs more than the player's credits.
        if (qnt < 0 || (float)gci.unitPrice > this.cs.credits)
        {
            return;
        }
        if (qnt == 0)
        {
            qnt = (int)((float)this.cs.FreeSpace(marketItem.itemType == 5, marketItem.itemType, marketItem.itemID) / gci.space);
        }
        if (qnt > this.market[this.selectedItem].stock)
        {
            qnt = this.market[this.selectedItem].stock;
        }
        if ((float)qnt > this.cs.credits / (float)gci.unitPrice)
        {
            qnt = (int)(this.cs.credits / (float)gci.unitPrice);
        }
        if (qnt < 1)
        {
            return;
        }
        // Credits are taken before the item is stored and before stock is reduced.
        this.cs.credits -= (float)(gci.unitPrice * qnt);
        if (marketItem.itemType == 3)
        {
            this.VerifyMarketPurchaseReputationGain((float)(gci.unitPrice * qnt));
        }
        // The storage target passed to StoreItem starts as the current station's id. Later
        // assignments override earlier ones. For example, a type 1 item becomes -3, then -1 if the
        // whole quantity fits in cargo. A type 4 ship of the same or higher class than the current
        // ship is sent back to the station id.
        int num = Inventory.instance.currStation.id;
        if (marketItem.itemType == 1)
        {
            num = -3;
        }
        if (marketItem.itemType == 2)
        {
            num = -4;
        }
        if (this.cs.FreeSpace(false, marketItem.itemType, marketItem.itemID) >= gci.space * (float)qnt)
        {
            num = -1;
        }
        if (marketItem.itemType == 4 && (int)ShipDB.GetModel(marketItem.itemID).shipClass >= this.ss.shipClass)
        {
            num = Inventory.instance.currStation.id;
        }
        if (marketItem.itemType == 5 && this.cs.FreeSpace(true) >= gci.space * (float)qnt)
        {
            num = -1;
        }
        this.cs.StoreItem(marketItem.itemType, marketItem.itemID, marketItem.rarity, qnt, gci.unitPrice, num, -1, marketItem.extraData);
        this.cs.SortEverything();
        // When AlterItemStock returns 0, nothing is left to select, so the selection is cleared
        // and the market is re-sorted. Otherwise the last slot is re-selected to refresh the
        // quantities, without the Shift auto-buy.
        if (MarketSystem.AlterItemStock(this.market, this.selectedItem, -qnt) == 0)
        {
            this.DeselectItems();
            MarketSystem.SortMarket(this.market);
        }
        else
        {
            this.SelectItem(this.lastMarketSlot, false);
        }
        this.ReloadItems();
        // Child 0 of the buy panel is the buy button. It stays usable only while one more unit is
        // affordable.
        if (this.cs.credits >= (float)gci.unitPrice)
        {
            this.buyPanel.transform.GetChild(0).GetComponent<Button>().interactable = true;
        }
        else
        {
            this.buyPanel.transform.GetChild(0).GetComponent<Button>().interactable = false;
        }
        this.inventory.GetComponent<Inventory>().LoadItems();
        this.inventory.GetComponent<Inventory>().SelectItem(-2, -2, false);
        PChar.Char.codex.AddMarketPrices(this.dockingUI.station);
        base.transform.parent.parent.Find("PlayerUI").GetComponent<PlayerUIControl>().UpdateUI();
        this.inventory.GetComponent<Inventory>().UpdateCredits();
        if (marketItem.itemType <= 2)
        {
            PChar.ShowTutorial(31, false);
        }
        if (marketItem.itemType == 4)
        {
            PChar.ShowTutorial(71, false);
            // In permadeath runs outside gameMode 1, buying a ship also unlocks that model through
            // GenData.
            if (GameData.data.permadeath && GameData.data.gameMode != 1)
            {
                GenData.UnlockShip(marketItem.itemID);
                GenData.FlushTempStuff();
            }
        }
        // This deed is recorded only once.
        if (marketItem.itemType <= 2 || marketItem.itemType == 4)
        {
            if (!GameData.HasDeed("BoughtEquipmentOrShip"))
            {
                GameData.data.AddDeed("BoughtEquipmentOrShip");
            }
        }
        SoundSys.PlaySound(13, true);
    }

    /// <summary>
    /// Clears the highlight child in every row. SelectItem turns on that same child and
    /// MarketSlot.Start turns it off. Clearing selectedItem here makes BuyMarketItem do nothing
    /// until the next selection.
    /// </summary>
    private void DeselectItems()
    {
        for (int i = 0; i < this.ItemPanel.childCount; i++)
        {
            this.ItemPanel.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
        }
        this.selectedItem = -1;
        this.buyPanel.SetActive(false);
    }

    public void ActivateTooltip(int itemIndex)
    {
        if (this.market[itemIndex].itemID < 0)
        {
            return;
        }
        global::MarketItem marketItem = this.market[itemIndex];
        // Unlike the list and the buy panel, the tooltip item is built with the player's ship and
        // model data, so it can show values relative to them.
        GenericCargoItem gci = new GenericCargoItem(marketItem.itemType, marketItem.itemID, marketItem.rarity, this.market, this.ss.stats.modelData, this.ss, marketItem.extraData);
        GenericCargoItem genericCargoItem = null;
        // For equipment, the installed unique piece is loaded as the comparison item when there is
        // one. For ships, the comparison item is the player's current ship.
        if (marketItem.itemType == 2)
        {
            InstalledEquipment uniqueEquipmentInstalled = GameData.data.spaceShipData.GetUniqueEquipmentInstalled(EquipmentDB.GetEquipment(marketItem.itemID), true);
            if (uniqueEquipmentInstalled != null)
            {
                genericCargoItem = new GenericCargoItem(2, uniqueEquipmentInstalled.equipmentID, uniqueEquipmentInstalled.rarity, this.market, this.ss.stats.modelData, this.ss, null);
            }
        }
        if (marketItem.itemType == 4)
        {
            gci.UpdateStringForSpaceship(this.ss.stats.modelData, this.market, null);
            genericCargoItem = new GenericCargoItem(4, this.ss.stats.modelData.id, this.ss.stats.modelData.rarity, null, null, this.ss, null);
            if (ShipDB.GetModel(marketItem.itemID).hangarShipSpace > 0)
            {
                PChar.ShowTutorial(77, false);
            }
        }
        Tooltip.ShowTooltipGlobal(gci, genericCargoItem, this.tooltip, this.tooltip2);
        if (marketItem.itemType == 1)
        {
            // Weapons get an extra line showing their cargo space, plus their weapon type.
            string extraStr = ColorSys.gray + Lang.Get(5, 151) + ": </color><b>" + gci.space + "</b>";
            this.tooltip.ShowExtras(extraStr, GameData.data.weaponList[marketItem.itemID].GetWeaponType(ColorSys.infoText2), "\n");
        }
        if (gci.itemType == 2)
        {
            Equipment equipment = EquipmentDB.GetEquipment(gci.itemID);
            this.tooltip.ShowExtras("", equipment.GetEquipmentType(ColorSys.infoText2), "\n");
        }
    }

    public void DeactivateTooltip()
    {
        // Either tooltip may be missing, so each one is checked before it is hidden.
        if (this.tooltip != null)
        {
            this.tooltip.gameObject.SetActive(false);
        }
        if (this.tooltip2 != null)
        {
            this.tooltip2.gameObject.SetActive(false);
        }
    }

    public GameObject Slot;

    /// <summary>
    /// -1 means no item is selected; any other value is an index into market.
    /// </summary>
    private int selectedItem = -1;

    public List<global::MarketItem> market;

    private int[] itemCount;

    /// <summary>
    /// 0 means unset; OpenMarket replaces it with 3.
    /// </summary>
    private int currItemType;

    private DockingUI dockingUI;

    private Transform ItemPanel;

    private GameObject buyPanel;

    private GameObject shipDataScreen;

    private GameObject extraPanel;

    private CargoSystem cs;

    private SpaceShip ss;

    private Tooltip tooltip;

    private Tooltip tooltip2;

    private Transform inventory;

    /// <summary>
    /// The slot to re-select when SelectItem receives null.
    /// </summary>
    private MarketSlot lastMarketSlot;

    private InfoPanelControl ipc;

    private GameObject sortButton;

    private WeaponCrafting weaponCrafting;
}
