/*
 * Drives the ship enhancement screen. Awake caches the UI children, the inventory's ShipInfo and
 * the player's SpaceShip and CargoSystem. The screen lists the ship's enhancement slots and the
 * bonuses that can be added; SelectShipBonus stores the chosen bonus in currShipBonusID and
 * currShipBonus, which LoadMaterials and Build both read. Build checks slot and tier limits, pays
 * with materials or gear charges, awards XP and appends the bonus ID, while
 * RemoveEnhancementFromShipModel removes one; both finish with RefreshEverything, which
 * recalculates the ship and redraws the inventory and this screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShipEnhancement : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake; if several instances wake, the last one wins.
    /// </summary>
    public static ShipEnhancement inst;
    public GameObject shipEnhanceSlot;
    public GameObject shipEnhanceShipBonusSlot;
    public GameObject craftMatSlot;

    [HideInInspector]
    public CargoSystem cs;
    /// <summary>
    /// -1 means nothing is selected; Build returns early until SelectShipBonus stores a
    /// non-negative ID.
    /// </summary>
    int currShipBonusID = -1;

    GameObject weaponsGO, blueprintsGO, shipEnhancementGO, btnBuildWithCharges;
    
    Text shipModelText, bonusText, gearChargeText;
    Transform slotsPanel, shipBonusPanel, shipBonusItemPanel, matsPanel, bonusInfoPanel;

    ShipInfo shipInfo;
    SpaceShip ss;
    ShipBonus currShipBonus;
    BlueprintCrafting blueprintCrafting;

    void Awake()
    {
        inst = this;

        weaponsGO = transform.Find("Weapons").gameObject;
        blueprintsGO = transform.Find("Blueprints").gameObject;
        blueprintCrafting = transform.GetComponent<BlueprintCrafting>();

        shipEnhancementGO = transform.Find("ShipEnhancement").gameObject;
        shipModelText = shipEnhancementGO.transform.Find("ModelText").GetComponent<Text>();
        slotsPanel = shipEnhancementGO.transform.Find("SlotsPanel");

        shipBonusPanel = shipEnhancementGO.transform.Find("ShipBonusPanel");
        shipBonusItemPanel = shipBonusPanel.Find("ScrollView").Find("Panel");
        bonusInfoPanel = shipBonusPanel.Find("BonusInfo");
        bonusText = bonusInfoPanel.Find("BonusText").GetComponent<Text>();
        gearChargeText = bonusInfoPanel.Find("GearChargeText").GetComponent<Text>();
        btnBuildWithCharges = bonusInfoPanel.Find("BtnBuildWithCharges").gameObject;
        matsPanel = bonusInfoPanel.Find("Materials").Find("ScrollView").Find("Panel");
        // The bonus details stay hidden until SelectShipBonus shows them.
        bonusInfoPanel.gameObject.SetActive(false);

        // ShipInfo is looked up two levels above this object, under "Inventory"; its
        // editingFleetShip decides the title suffix.
        shipInfo = transform.parent.parent.Find("Inventory").GetComponent<ShipInfo>();
        ss = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
        cs = ss.GetComponent<CargoSystem>();
    }

    void LoadModelSlots()
    {
        SpaceShipData shipData = GameData.data.spaceShipData;
        ShipModelData data = shipData.GetShipModelData();

        // Slot count is 3 plus the ship stat; Build computes maxEnhancements the same way, so the
        // two must stay in step.
        int qntSlots = 3; // Maximum possible slots
        qntSlots += ss.stats.extraShipEnhancement;

        // Set the name, if editing a fleet ship, show it
        string cS = ItemDB.GetRarityColor(data.rarity);
        string fleetS = string.Empty;
        if (shipInfo.editingFleetShip != null)
        {
            fleetS += " <b>(" + shipInfo.editingFleetShip.CommanderName(0xC) + ")</b>";
        }
        shipModelText.text = cS + "<b>" + data.modelName + "</b></color>" + fleetS;
        shipModelText.text += " " + Lang.Get(5, 376); // 'Enhancement'

        // Count how many enhancements the player has
        int enhancementCount = (shipData.enhancements != null) ? shipData.enhancements.Count : 0;

        int x = 0;
        // Child slots are pooled: existing children are reused, new ones are instantiated only
        // when the panel runs short, and leftovers are hidden below. Slots past the installed
        // count get -1, shown as empty.
        for(int i = 0;i < qntSlots;i++)
        {
            if(x >= slotsPanel.childCount)
                Instantiate(shipEnhanceSlot).transform.SetParent(slotsPanel, false);
            slotsPanel.GetChild(x).gameObject.SetActive(true);
            if (i >= enhancementCount)
                slotsPanel.GetChild(x).GetComponent<ShipEnhancementSlot>().Setup(-1, 1, this);
            else
                slotsPanel.GetChild(x).GetComponent<ShipEnhancementSlot>().Setup(shipData.enhancements[i], 1, this);
            x++;
        }
        for (; x < slotsPanel.childCount; x++)
            slotsPanel.GetChild(x).gameObject.SetActive(false);


        // Adjust the Height of the ship selectionPanel
        RectTransform selPanelRT = shipBonusPanel.GetComponent<RectTransform>();
        // Height shrinks with slot count; with 3 slots, sizeDelta.y = -(80 + 3*36) = -188.
        selPanelRT.sizeDelta = new Vector2(selPanelRT.sizeDelta.x, -(80 + (qntSlots * 36)));        
    }

    void LoadEnhanceBonuses()
    {
        // If player has no ShipEnhancements, return.
        List<int> bonusList = ShipBonusDB.GetShipEnhancementBonusIDList();
        // On a null list the method returns before touching the panel, so rows from an earlier
        // load stay visible.
        if (bonusList == null)
            return;

        int x = 0;
        foreach (int bonusID in bonusList)
        {
            if(x >= shipBonusItemPanel.childCount)
                Instantiate(shipEnhanceShipBonusSlot).transform.SetParent(shipBonusItemPanel, false);
            shipBonusItemPanel.GetChild(x).gameObject.SetActive(true);
            shipBonusItemPanel.GetChild(x).GetComponent<ShipEnhancementSlot>().Setup(bonusID, 2, this);
            x++;
        }

        // Resize the ContentList
        Vector2 buttonSize = new Vector2(shipBonusItemPanel.GetComponent<RectTransform>().sizeDelta.x, x * 30);
        shipBonusItemPanel.GetComponent<RectTransform>().sizeDelta = buttonSize;

        // Disables what is not used
        for (; x < shipBonusItemPanel.childCount; x++)
            shipBonusItemPanel.GetChild(x).gameObject.SetActive(false);
    }

    void LoadMaterials()
    {        
        // With no selection the materials panel keeps whatever it showed before.
        if (currShipBonus == null)
            return;

        List<CraftMaterial> mats = Crafting.GetShipBonusCraftingMaterials(currShipBonus);
        int x = 0;
        Item item;

        foreach(CraftMaterial mat in mats)
        {
            item = ItemDB.GetItem(mat.itemID);
            if (x >= matsPanel.childCount)
                Instantiate(craftMatSlot).transform.SetParent(matsPanel, false);

            matsPanel.GetChild(x).gameObject.SetActive(true);
            matsPanel.GetChild(x).GetComponent<CraftingMaterialSlot>().Setup(item, mat.quantity, blueprintCrafting);
            x++;
        }

        // Resize the Panel
        Vector2 buttonSize = new Vector2(matsPanel.GetComponent<RectTransform>().sizeDelta.x, x * 18 + 5);
        matsPanel.GetComponent<RectTransform>().sizeDelta = buttonSize;

        // Disables what is not used
        for (; x < matsPanel.childCount; x++)
            matsPanel.GetChild(x).gameObject.SetActive(false);

        // Display extra option to build with gear chips
        if(ss.GetPassiveBuff(2) != null)
        {
            int chargeCost = Crafting.GetShipBonusCraftingCostWithGearCharges(currShipBonus);
            gearChargeText.text = Lang.Get(5, 434, "<b>" + chargeCost + "</b>");
            btnBuildWithCharges.SetActive(true);
        }
        else
        {
            gearChargeText.text = string.Empty;
            btnBuildWithCharges.SetActive(false);
        }
    }

    public void RefreshScreen()
    {
        LoadModelSlots();
        LoadEnhanceBonuses();
        LoadMaterials();
    }

    // When opening the screen
    public void Open()
    {
        // Activate Panel
        shipEnhancementGO.SetActive(true);
        blueprintsGO.SetActive(false);
        weaponsGO.SetActive(false);
        // LoadMaterials is not called here; the materials list refreshes on the next
        // SelectShipBonus or RefreshScreen.
        LoadModelSlots();
        LoadEnhanceBonuses();        
        Inventory.instance.Open(2);
    }

    // When closing the screen
    public void Close()
    {
        // Deactivate Panel
        shipEnhancementGO.SetActive(false);
        Inventory.instance.Close();
    }

    public void SelectShipBonus(int shipBonusID)
    {
        if (shipBonusID < 0)
            return;

        ShipBonus.hideFleetShipGainText = false;
        currShipBonusID = shipBonusID;
        currShipBonus = ShipBonusDB.Get(shipBonusID);        

        int rankColor = currShipBonus.shipEnhancementRank;
        string rColor = ItemDB.GetRarityColor(rankColor) + "<b>[" + Lang.Get(23, 71, rankColor) + "]</b></color> ";

        // Bonus text is scaled by 1 plus the ship's enhancement mod; a 0.2 mod gives a 1.2
        // multiplier.
        bonusText.text = rColor + currShipBonus.GetStr(1, 1f + ss.stats.enhancementModBonus, ColorSys.infoText3);
        bonusInfoPanel.gameObject.SetActive(true);

        LoadMaterials();
    }

    /// <summary>
    /// Counts installed enhancements whose bonus has the given rank; it expects a non-null list,
    /// and Build calls it only inside its null check.
    /// </summary>
    int GetEnhancementsForTier(int tier)
    {
        SpaceShipData shipData = GameData.data.spaceShipData;
        int total = 0;
        for(int i = 0; i < shipData.enhancements.Count; i++)
        {
            if (ShipBonusDB.Get(shipData.enhancements[i]).shipEnhancementRank == tier)
                total++;
        }
        return total;
    }

    public void Build(int mode)
    {
        // Needs a prior SelectShipBonus; currShipBonus is read below.
        if (currShipBonusID < 0)
            return;

        SpaceShipData shipData = GameData.data.spaceShipData;
        ShipModelData sm = shipData.GetShipModelData();

        int maxEnhancements = 3; // Maximum possible slots
        maxEnhancements += ss.stats.extraShipEnhancement;

        // Check if it already has all the maximum enhancements
        if (shipData.enhancements != null)
        {
            // Limits apply only when the list exists; a null list means nothing is installed, so
            // neither limit can be reached.
            if (shipData.enhancements.Count >= maxEnhancements)
            {
                // Enhancement slots are full, warning the player
                InfoPanelControl.inst.ShowWarning(Lang.Get(5, 380));
                return;
            }

            // There's a limit to how much of same tier ship can be slotted
            int tier = currShipBonus.shipEnhancementRank;
            // Per-tier caps: rank 1 or lower is effectively unlimited at 99, rank 2 allows 2, rank
            // 3 and above allow 1.
            int sameTierLimit = 99;
            if (tier > 1)
                sameTierLimit = (tier == 2) ? 2 : 1;
            int sameTierQnt = GetEnhancementsForTier(tier);

            // If it is already at the limit, stop crafting.
            if(sameTierQnt >= sameTierLimit)
            {
                InfoPanelControl.inst.ShowWarning(Lang.Get(5, 381, "<b>" + sameTierLimit + "</b>", "<b>" + tier + "</b>"));                
                return;
            }
        }

        // Player may request to build using items in station or player inventory, in this case, better check this here
        Station station = null;
        // When docked, the station ID lets cargo checks and consumption include station storage;
        // otherwise -1 is passed.
        bool inStation = Inventory.instance.inStation;
        if (inStation)
            station = Inventory.instance.currStation;

        List<CraftMaterial> mats = Crafting.GetShipBonusCraftingMaterials(currShipBonus);

        // Mode 1 = crafting via mats;
        if (mode == 1)
        {
            // Every material is checked before any is consumed, so a shortfall leaves cargo
            // untouched.
            bool hasEverything = true;
            foreach (CraftMaterial mat in mats)
            {
                if (cs.CheckCargoItemQuantity(CargoItemType.Item, mat.itemID, station != null ? station.id : -1, inStation) < mat.quantity)
                    hasEverything = false;
            }

            if (!hasEverything)
            {
                InfoPanelControl.inst.ShowWarning(Lang.Get(5, 379));
                return;
            }

            // Consume from player inventory
            foreach (CraftMaterial mat in mats)
                cs.ConsumeItem(CargoItemType.Item, mat.itemID, mat.quantity, station != null ? station.id : -1);
        }
        else // Craft using gear chips
        {
            // Any mode other than 1 pays with gear charges instead of materials.
            int gearCost = Crafting.GetShipBonusCraftingCostWithGearCharges(currShipBonus);
            if(ss.shipData.gearChargeCount < gearCost)
            {
                InfoPanelControl.inst.ShowWarning(Lang.Get(6, 113));
                return;
            }

            // Consume from player
            ss.shipData.gearChargeCount -= gearCost;
        }

        // Give XP        
        float xp = 400f + (300f * Mathf.Pow(2, currShipBonus.shipEnhancementRank));
        PChar.EarnXP(xp, 0, PChar.Char.level);

        // SoundSys
        SoundSys.PlaySound(11);
                
        // Add it to the player SpaceShip
        if (shipData.enhancements == null)
            shipData.enhancements = new List<int>();        
        shipData.enhancements.Add(currShipBonusID);
        
        RefreshEverything();
    }

    public void RemoveEnhancementFromShipModel(int shipBonusID)
    {
        SpaceShipData shipData = GameData.data.spaceShipData;
        if (shipData.enhancements == null)
            return;

        // Find the enhancement ID on the List
        for(int i = 0; i < shipData.enhancements.Count; i++)
        {
            // Only the first matching ID is removed; the break stops further matches from being
            // taken.
            if(shipData.enhancements[i] == shipBonusID)
            {
                // Remove from spaceShipData
                shipData.enhancements.RemoveAt(i);
                break;
            }
        }

        // SFX
        SoundSys.PlaySound(11);

        RefreshEverything();
    }

    /// <summary>
    /// Ship stats are recalculated first so the inventory, energy panel and this screen all show
    /// values that include the change.
    /// </summary>
    public void RefreshEverything()
    {
        ss.GetComponent<PlayerControl>().CalculateShip();
        Inventory.instance.DeselectItems();
        Inventory.instance.LoadItems();
        PlayerUIControl.inst.UpdateEnergyPanel();
        RefreshScreen();
        cs.UpdateAmmoBuffers();
    }
}
