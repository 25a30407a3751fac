/*
 * Runs the blueprint crafting screen. Awake caches the UI nodes and the player's cargo and
 * inventory. Open lists the discovered blueprints for the current category filter, and
 * SelectBlueprint fills in the item text, yield, tier pointer and material list for one of them.
 * The tier buttons and category toggles change state, then rebuild the view through
 * ReselectItemIfAny or RefreshScreen. Build checks and consumes materials, stores the crafted
 * items, grants XP and advances crafting quests, then refreshes. The selected item, its blueprint,
 * the current tier and the category filter persist between these calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlueprintCrafting : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so it points to the most recently awakened instance.
    /// </summary>
    public static BlueprintCrafting inst;
    public GameObject blueprintSlot;
    public GameObject craftMatSlot;
    /// <summary>
    /// Tier of the item to craft. TierMinus and TierPlus keep it between 1 and currBlueprint.level,
    /// and SelectBlueprint with setTier true sets it to the blueprint level.
    /// </summary>
    private int currTier = 1;

    // references
    [HideInInspector]
    public CargoSystem cs;
    [HideInInspector]
    public Inventory inventory;

    private GameObject weaponsGO;
    private GameObject blueprintsGO;
    private GameObject shipEnhancementGO;
    private GameObject materialsGO; 
    private GameObject tierPanel;
    private GameObject toggleWeaponSel;
    private GameObject toggleEquipSel;
    private GameObject toggleItemSel;
    private GameObject toggleShipSel;
    private Transform itemPanel;
    private Transform matsPanel;
    private Tooltip tooltip;
    private Text itemText;
    private Text qntBuildText;
    private Text tierText;
    private Image itemImage;

    // info
    private GenericCargoItem selGenItem;
    /// <summary>
    /// Assigned only by SelectBlueprint. TierPlus reads its level, so a blueprint must be selected
    /// before the tier buttons are used.
    /// </summary>
    private Blueprint currBlueprint;
    private int category; // 0 = all, 1 = weapons, 2 = equipment, 3 = items, 4 = ship enhancement

    /// <summary>
    /// Tracks the blueprints panel, which Open and Close show and hide.
    /// </summary>
    public bool isActive { get { return blueprintsGO.activeSelf; } }

    /// <summary>
    /// Every lookup goes by child name or tag, so renaming a node in the scene hierarchy breaks
    /// this chain. The list, materials and tier panels start hidden until Open and SelectBlueprint
    /// show them.
    /// </summary>
    void Awake()
    {
        inst = this;
        weaponsGO = transform.Find("Weapons").gameObject;
        blueprintsGO = transform.Find("Blueprints").gameObject;
        shipEnhancementGO = transform.Find("ShipEnhancement").gameObject;
        itemPanel = blueprintsGO.transform.Find("BlueprintsPanel").Find("ScrollView").Find("Panel");
        materialsGO = blueprintsGO.transform.Find("Item").Find("Materials").gameObject;
        matsPanel = materialsGO.transform.Find("ScrollView").Find("Panel");
        itemText = blueprintsGO.transform.Find("Item").Find("ItemText").GetComponent<Text>();
        qntBuildText = blueprintsGO.transform.Find("QuantityText").GetComponent<Text>();
        tierPanel = blueprintsGO.transform.Find("TierPanel").gameObject;
        Transform togglesGO = blueprintsGO.transform.Find("Toggles");
        toggleWeaponSel = togglesGO.Find("BtnWeapons").Find("Selection").gameObject;
        toggleEquipSel = togglesGO.Find("BtnEquipment").Find("Selection").gameObject;
        toggleItemSel = togglesGO.Find("BtnItems").Find("Selection").gameObject;
        toggleShipSel = togglesGO.Find("BtnShips").Find("Selection").gameObject;
        tierText = tierPanel.transform.Find("TierText").GetComponent<Text>();
        // The item image is expected to be the first child of the item text object.
        itemImage = itemText.transform.GetChild(0).GetComponent<Image>();
        itemImage.enabled = false;
        tooltip = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip").GetComponent<Tooltip>();

        inventory = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Inventory").GetComponent<Inventory>();

        cs = GameObject.FindGameObjectWithTag("Player").GetComponent<CargoSystem>();

        blueprintsGO.SetActive(false);
        materialsGO.SetActive(false);
        tierPanel.SetActive(false);

    }
	
    /// <summary>
    /// The list and the reselection are rebuilt before the inventory opens in set 2.
    /// </summary>
    public void Open()
    {
        blueprintsGO.SetActive(true);
        weaponsGO.SetActive(false);
        shipEnhancementGO.SetActive(false);
        LoadData();
        ReselectItemIfAny();
        inventory.Open(2, false); // open blueprints screen set
    }

    public void Close()
    {
        blueprintsGO.SetActive(false);
        inventory.Close(false);
    }

    /// <summary>
    /// Treats the children of itemPanel as a pool. For each blueprint that matches the category and
    /// has a level of at least 1, it activates the next child, instantiating one only when the pool
    /// runs short, and calls Setup on it. A null blueprint list returns before any slot, size or
    /// toggle changes.
    /// </summary>
    private void LoadData()
    {
        List<Blueprint> blueprints = PChar.Char.blueprints;
        if (blueprints == null)
            return;
        int panelCount = 0;
        foreach (Blueprint blue in blueprints)
        {
            // check for category
            if (category == 0 || blue.itemType == category)
            {
                // only show discovered blueprint
                if (blue.level >= 1)
                {
                    // With 3 existing children and 5 blueprints to show, new slots are created on
                    // the 4th and 5th pass.
                    if (panelCount >= itemPanel.childCount)
                    {
                        GameObject panelCopy = Instantiate(blueprintSlot) as GameObject;
                        panelCopy.transform.SetParent(itemPanel, false);
                    }

                    itemPanel.GetChild(panelCount).gameObject.SetActive(true);
                    itemPanel.GetChild(panelCount).GetComponent<BlueprintSlot>().Setup(blue, this);
                    panelCount++;
                }
            }
        }
        // resize item panel
        Vector2 newPanelSize = new Vector2(itemPanel.GetComponent<RectTransform>().sizeDelta.x, panelCount * 18 + 5);
        // The height is 18 per row plus 5, so 4 rows give 77. The width is kept.
        itemPanel.GetComponent<RectTransform>().sizeDelta = newPanelSize;

        // toggles selection
        toggleWeaponSel.SetActive(category == 0 || category == 1);
        // With category 0 every toggle shows its selection mark; otherwise only the matching one
        // does.
        toggleEquipSel.SetActive(category == 0 || category == 2);
        toggleItemSel.SetActive(category == 0 || category == 3);
        toggleShipSel.SetActive(category == 0 || category == 4);

        // remaining panels must be deactivated
        for (; panelCount < itemPanel.childCount; panelCount++)
        {
            // Slots left over from an earlier, longer list are hidden rather than destroyed, so
            // later loads can reuse them.
            itemPanel.GetChild(panelCount).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same pooling as LoadData over the selected item's materials at currTier. Each slot
    /// gets the item from ItemDB and the required quantity. It returns untouched when nothing is
    /// selected.
    /// </summary>
    private void LoadMaterials()
    {
        if (selGenItem == null)
            return;

        // load materials of the selected genItem
        List<CraftMaterial> mats = selGenItem.GetCraftingMaterials(currTier);
        Item it;
        int panelCount = 0;
        foreach (CraftMaterial mat in mats)
        {
            // load item
            it = ItemDB.GetItem(mat.itemID);
            // instantiate panel if needed
            if (panelCount >= matsPanel.childCount)
            {
                GameObject panelCopy = Instantiate(craftMatSlot) as GameObject;
                panelCopy.transform.SetParent(matsPanel, false);
            }
            // activate panel 
            matsPanel.GetChild(panelCount).gameObject.SetActive(true);
            matsPanel.GetChild(panelCount).GetComponent<CraftingMaterialSlot>().Setup(it, mat.quantity, this);
            panelCount++;
        }
        // resize material panel
        Vector2 newPanelSize = new Vector2(matsPanel.GetComponent<RectTransform>().sizeDelta.x, panelCount * 18 + 5);
        // Uses the same 18-per-row plus 5 sizing as the blueprint list.
        matsPanel.GetComponent<RectTransform>().sizeDelta = newPanelSize;

        // remaining panels must be deactivated
        for (; panelCount < matsPanel.childCount; panelCount++)
        {
            matsPanel.GetChild(panelCount).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the list and then reapplies the current selection, without reopening the inventory.
    /// </summary>
    public void RefreshBlueprints()
    {
        LoadData();
        ReselectItemIfAny();
    }

    /// <summary>
    /// Recreates the selected item at currTier so its text, yield and materials match the tier,
    /// then reruns SelectBlueprint without resetting the tier.
    /// </summary>
    public void ReselectItemIfAny()
    {
        if (selGenItem != null)
        {
            selGenItem = new GenericCargoItem(selGenItem.itemType, selGenItem.itemID, currTier);
            SelectBlueprint(selGenItem, false);
        }
    }

    /// <summary>
    /// genItem becomes the selection before the blueprint lookup, so if the lookup returns null the
    /// selection still changes while the panels keep their previous content.
    /// </summary>
    public void SelectBlueprint(GenericCargoItem genItem, bool setTier)
    {
        selGenItem = genItem;
        Blueprint blueprint = PChar.Char.GetBlueprint(selGenItem.itemType, selGenItem.itemID, true);
        if (blueprint == null)
            return;
        currBlueprint = blueprint;
        // selected item
        itemImage.sprite = genItem.sprite;
        // The leading spaces leave room for the sprite drawn over the start of the text. With no
        // sprite they are dropped and the image is hidden.
        string spaces = "               ";
        if (genItem.sprite == null)
        {
            spaces = "";
            itemImage.enabled = false;
        }
        else
            itemImage.enabled = true;
        itemText.text = spaces + genItem.str;

        if (genItem.itemType == 4)
        { // ship enhancement
            // For type 4 the str text is replaced by the name followed by a fixed trailer.
            itemText.text = spaces + genItem.name + "\n\n\n<b>...</b>\n\n";
        }

        if (genItem.itemType == 1)
        {   // weapon
            // Weapons append a gray label from Lang with their space value in bold.
            string spaceReq = ColorSys.gray + Lang.Get(5, 151) + ": </color><b>" + genItem.space + "</b>";
            itemText.text += "\n\n" + spaceReq;
        }

        // set tier pointer to the blueprint level
        if (setTier)
            currTier = blueprint.level;
        // With setTier false, currTier keeps its value. ShowTier runs in both cases.
        ShowTier();

        // The panel shows for item types of 2 or below.
        tierPanel.SetActive(blueprint.itemType <= 2); // tier pointer only appears with weapons and equipment

        // qnt build
        qntBuildText.text = Lang.Get(5, 358) + ":\n<b>" + genItem.craftingYield + "</b>";
        if (blueprint.level > 1 && blueprint.levelAffectsYield)
        {
            // The bonus shown is the rarity-scaled yield minus the base, based on the blueprint
            // level rather than currTier. With a base of 10 and a modifier of 1.25 this is 12.5 -
            // 10 = 2.5, which Mathf.RoundToInt rounds to the even 2.
            int realYield = Mathf.RoundToInt((genItem.craftingYield * ItemDB.GetRarityMod(blueprint.level, 1f)) - genItem.craftingYield);
            qntBuildText.text += (ColorSys.infoPos + " + " + realYield + "</color>");
        }

        LoadMaterials();
        // activate panel
        materialsGO.SetActive(true);
        // deactivate tooltip
        DeactivateTooltip();
    }

    /// <summary>
    /// The tier stops at 1. The label is redrawn even when the value does not change.
    /// </summary>
    public void TierMinus()
    {
        if (currTier > 1)
        {
            currTier--;
            SoundSys.PlaySound(13, false);
            ReselectItemIfAny();
        }
        ShowTier();
    }
    /// <summary>
    /// The tier stops at the blueprint level, which is the highest tier this blueprint can craft.
    /// </summary>
    public void TierPlus()
    {
        if (currTier < currBlueprint.level)
        {
            currTier++;
            SoundSys.PlaySound(13, false);
            ReselectItemIfAny();
        }
        ShowTier();
    }

    /// <summary>
    /// The label is colored by the rarity color of currTier.
    /// </summary>
    private void ShowTier()
    {
        string tierColor = ItemDB.GetRarityColor(currTier);
        tierText.text = tierColor + Lang.Get(23, 71, currTier) + "</color>";
    }

    /// <summary>
    /// Also reopens the inventory so the shown cargo matches after a build or a filter change.
    /// </summary>
    public void RefreshScreen()
    {
        LoadData();
        if (selGenItem != null)
            ReselectItemIfAny();
        inventory.Open(2, false);
    }

    /// <summary>
    /// Attempts up to times builds using one material list fetched at currTier, and stops at the
    /// first failed build. Each success grants tech-level progress and adds 0.4 + 0.1 × currTier to
    /// the blueprint, so tier 3 adds 0.7.
    /// </summary>
    public void Build(int times)
    {
        if (selGenItem == null)
            return;

        Blueprint blueprint = PChar.Char.GetBlueprint(selGenItem.itemType, selGenItem.itemID, true);
        if (blueprint == null)
            return;
        
        List<CraftMaterial> mats = selGenItem.GetCraftingMaterials(currTier);
        int buildedTimes = 0;
        for (int i=0; i<times; i++)
        {
            // build
            if (!Build(blueprint, selGenItem, mats))
                break;

            buildedTimes++;

            // tech level up
            PChar.TechLevelUp(selGenItem.itemLevel, 0, -0.3f + PChar.Char.techLevelXpMod);

            // add blueprint prop
            PChar.Char.AddBlueprint(blueprint.itemType, blueprint.itemID, 0.4f + currTier * 0.1f);
        }
        // With no successes there is no sound, message, quest progress or refresh. The warning
        // from the inner Build is the only feedback.
        if (buildedTimes == 0)
            return;
        
        // notification
        SoundSys.PlaySound(11, true);
        // The " x N" suffix is added only when more than one item was built.
        string timesTxt = buildedTimes > 1 ? (" x " + buildedTimes) : "";
        SideInfo.AddMsg(Lang.Get(6, 68, "<b>" + selGenItem.name + timesTxt + "</b>"));

        // look for quests
        for (int b=0; b<buildedTimes; b++)
        {
            // The lookup runs once per built item. Each pass bumps par1 on the first matching
            // active quest, then verifies crafting quests.
            int qIndex = PChar.Char.GetFirstActiveQuestWithUnfinishedObjectiveAndParameters(QuestObjectiveType.CraftAnItem, selGenItem.itemType, selGenItem.itemID, selGenItem.rarity);
            if (qIndex >= 0)
            {
                Quest q = PChar.Char.activeQuests[qIndex];
                q.par1++;
                // The entry is read, incremented and stored back, so the change holds even if
                // Quest is a value type.
                PChar.Char.activeQuests[qIndex] = q;
                QuestControl.instance.VerifyQuestsByType(QuestObjectiveType.CraftAnItem);
            }
        }


        RefreshScreen();
    }

    /// <summary>
    /// Materials are counted as type 3 cargo, using the station id when docked and -1 otherwise.
    /// Any shortfall shows the warning and returns false before anything is consumed.
    /// </summary>
    private bool Build(Blueprint blueprint, GenericCargoItem genItem, List<CraftMaterial> mats)
    {
        Station currStation = null;
        bool inStation = Inventory.instance.inStation;
        if (inStation)
            currStation = Inventory.instance.currStation;

        // check if has all materials
        bool hasAllMaterials = true;
        foreach (CraftMaterial cm in mats)
        {
            if (cs.CheckCargoItemQuantity(3, cm.itemID, currStation != null ? currStation.id : -1, inStation) < cm.quantity)
                hasAllMaterials = false;
        }
        // do nothing if doesn't have
        if (!hasAllMaterials)
        {
            InfoPanelControl.inst.ShowWarning(Lang.Get(5, 379), 1, true); // not enough resources
            return false; // not builded
        }

        // time to modify resources
        
        // qnt to build and its space
        int craftingYield = genItem.craftingYield;
        if (blueprint.level > 1 && blueprint.levelAffectsYield)
            craftingYield = Mathf.RoundToInt((genItem.craftingYield * ItemDB.GetRarityMod(blueprint.level, 1f)));
        // Space needed is the yield times the space per unit, so 5 units at 2 each need 10.
        float totalSpace = craftingYield * genItem.space;
        
        // increase tier if player has reputation in station
        int createdTier = currTier;
        // Skill slot 34 at 1, plus a reputation rank of at least 1 with the docked station's
        // faction, raises the tier by one. The cap below keeps a tier-4 craft at 4.
        if (PChar.Char.SK[34] == 1 && currStation != null && PChar.GetRepRank(currStation.factionIndex) >= 1)
            createdTier += 1;
        if (createdTier > 4)
            createdTier = 4;
        
        // remove mats from inventory
        foreach (CraftMaterial cm in mats)
        {
            // The check above has already confirmed every quantity, so consumption runs
            // unconditionally.
            cs.ConsumeItem(3, cm.itemID, cm.quantity, currStation != null ? currStation.id : -1);
        }

        // xp
        PChar.EarnXP(craftingYield * genItem.unitPrice * 0.18f, 0, genItem.itemLevel);

        // store item in player inventory
        int stationId = -1;
        // When docked, the output goes to station storage unless the ship's free space covers
        // totalSpace. In that case -1 sends it to ship cargo.
        if (currStation != null)
            stationId = currStation.id;
        if (cs.FreeSpace(false) >= totalSpace)
            stationId = -1;
        genItem = new GenericCargoItem(genItem.itemType, genItem.itemID, createdTier);
        cs.StoreItem(genItem.itemType, genItem.itemID, createdTier, craftingYield, 0f, stationId);
        return true; // builded
    }

    public void SetToggleWeapons()
    {
        // Pressing the toggle of the active category returns the filter to 0 (all); pressing any
        // other toggle selects that category.
        category = category == 1 ? 0 : 1;
        SoundSys.PlaySound(13, false);
        RefreshScreen();
    }
    public void SetToggleEquipment()
    {
        // Follows the same toggle rule, for category 2.
        category = category == 2 ? 0 : 2;
        SoundSys.PlaySound(13, false);
        RefreshScreen();
    }
    public void SetToggleItems()
    {
        // Follows the same toggle rule, for category 3.
        category = category == 3 ? 0 : 3;
        SoundSys.PlaySound(13, false);
        RefreshScreen();
    }
    public void SetToggleShips()
    {
        // Follows the same toggle rule, for category 4.
        category = category == 4 ? 0 : 4;
        SoundSys.PlaySound(13, false);
        RefreshScreen();
    }

    // gen item tooltip
    public void ActivateTooltip(GenericCargoItem genItem)
    {
        // Both flags are cleared first. With a null genItem, clearing them is all this method
        // does.
        tooltip.showExtras = false;
        tooltip.showImageText = false;
        if (genItem != null)
        {
            tooltip.sprite = genItem.sprite;
            string spaces = "               ";
            if (tooltip.sprite == null)
                spaces = "";
            bool upperLine = false;
            bool showSprite = false;
            // Only ship enhancements show the sprite and the upper line.
            if (genItem.itemType == 4)
            { // ship enhancement
                upperLine = true;
                showSprite = true;
            }
            tooltip.ShowItem(spaces + genItem.str, showSprite, upperLine);
            if (genItem.itemType == 1)
            {   // weapon
                string spaceReq = ColorSys.gray + Lang.Get(5, 151) + ": </color><b>" + genItem.space + "</b>";
                // The weapon type text comes from GameData's weapon list, indexed by itemID.
                TWeapon weapon = GameData.data.weaponList[genItem.itemID];
                tooltip.ShowExtras(spaceReq, weapon.GetWeaponType(ColorSys.infoText2), "\n\n");
            }
            if (genItem.itemType == 2)
            {   // equipment
                
                // Equipment shows its type with an empty first extra and a single newline
                // separator.
                Equipment equipment = EquipmentDB.GetEquipment(genItem.itemID);
                tooltip.ShowExtras("", equipment.GetEquipmentType(ColorSys.infoText2), "\n");
            }
        }
    }

    /// <summary>
    /// Hides the whole tooltip object, and does nothing if the tooltip was never found.
    /// </summary>
    public void DeactivateTooltip()
    {
        if (tooltip != null)
            tooltip.gameObject.SetActive(false);
    }

}
