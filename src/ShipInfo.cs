/*
 * Runs the ship refit and info panel. It fills a pooled list of rows with the weapons, equipment
 * or crew of whatever SpaceShipData is bound to the player's SpaceShip, places weapon-slot markers
 * over the ship picture, and handles selecting, rebinding, upgrading, moving and removing items.
 * The current selection is held in selItemType, selItemIndex, selSlotIndex and
 * selectedIsBuiltInEquipment, and every action method reads those fields after SelectItem or
 * SelectBuiltInEquipment has set them. Most changes follow one order: mutate ss.shipData,
 * recalculate through PlayerControl, rebuild the list with LoadData, then select the item again.
 * Fleet editing swaps GameData.data.spaceShipData for a fleet ship's data and restores the
 * player's data when editing stops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class ShipInfo : MonoBehaviour
{
    /// <summary>
    /// Singleton handle that Awake assigns. If more than one instance wakes, it points at the last
    /// one.
    /// </summary>
    public static ShipInfo inst;
    /// <summary>
    /// Prefab for one weapon-slot marker. LoadWeaponPlacementSlots instantiates it only when the
    /// pool under shipWeaponSlots has fewer children than the player has weapon slots.
    /// </summary>
    public GameObject weaponSlotPlacement;
    /// <summary>
    /// Prefab for one list row, added to itemPanel by AddItemSlot. Rows are reused between rebuilds
    /// and are never destroyed here.
    /// </summary>
    public GameObject equipmentSlot;
    public AudioClip weaponSlotSelectSound;
    /// <summary>
    /// Frame countdown for rebuilding the weapon-slot markers. LoadData(true) sets it to 2, and
    /// Update builds the markers when it reaches 0.
    /// </summary>
    public int loadWeaponSlotsCount;
    /// <summary>
    /// When set, Update calls ReselectItem right after the markers are rebuilt. SwitchGearMode,
    /// RemoveItem, RemoveAllItems and Close clear it so that an old selection is not restored.
    /// </summary>
    public bool reselectOnReload;
    /// <summary>
    /// Chooses which branch of LoadData fills the list and which tab shows the highlight. Change it
    /// through SwitchGearMode, which also resets the selection.
    /// </summary>
    public int gearMode; //0-weaps 1-equips 2-crew

    [System.NonSerialized]
    public AIMercenaryCharacter editingFleetShip;

    private GameObject shipInfoGO;
    private GameObject shipWeaponSlots;
    private GameObject stationDocking;
    private GameObject btnRevertEditing;
    private GameObject Player;
    private SpaceShip ss;
    /// <summary>
    /// Looks up the model again on every read: the first child under the player's ShipModel
    /// transform. It is valid only after Start has set Player and while that child exists.
    /// </summary>
    private ShipModel shipModel
    {
        get
        {
            return Player.transform.Find("ShipModel").GetChild(0).GetComponent<ShipModel>();
        }
    }

    private Image shipImage;
    private RawImage shipImage3D;
    private Text shipModelName;
    private Tooltip tooltip;
    private Tooltip tooltip2;
    private Transform itemPanel;
    private Transform equipGO;
    private Transform weaponTrans;
    private GameObject itemMainPanel;
    private GameObject shipDataScreen;
    private AudioSource audioS;
    private Inventory inventory;
    private CargoSystem cs;
    private InfoPanelControl ipc;
    private EquipInputControl eic;
    private Image crewImage;

    WeaponCrafting weaponCrafting;

    /// <summary>
    /// Together with selSlotIndex and selItemIndex this is the selection that every action method
    /// works on. The value 5 comes from crew rows, and the seat rows built in crew mode use 0.
    /// </summary>
    int selItemType; // 0-spacer, 1-weapon, 2-equipment, 5-crew
    /// <summary>
    /// Row index in itemPanel of the selected entry. -1 means nothing is selected, and the action
    /// methods return early on a negative value.
    /// </summary>
    int selSlotIndex = -1;
    /// <summary>
    /// Index into ss.shipData.weapons, equipments or members, matching selItemType. For built-in
    /// equipment it holds the equipment ID instead of an index.
    /// </summary>
    int selItemIndex = -1;
    /// <summary>
    /// True when the selection comes from the built-in equipment rows. Several methods branch on it
    /// first, because selItemIndex then holds an ID and not a list position.
    /// </summary>
    bool selectedIsBuiltInEquipment;
    int numWeapons;
    int numEquipments;
    /// <summary>
    /// Set only while a fleet ship is loaded. It must be restored into GameData.data.spaceShipData
    /// by StopEditingFleetShip, or the player's own data stays swapped out.
    /// </summary>
    SpaceShipData tempSpaceShipData; //for commander fleet editing
    LootfilterControl lootfilterControl;

    void Awake()
    {
        // Assigned in Awake and not in Start, so other scripts' Start methods can already reach
        // the panel through inst.
        inst = this;
    }

    // Use this for initialization
    void Start()
    {
        // Resolves every reference by tag and fixed child names. If an object is renamed or moved
        // in the hierarchy, Find returns null and the chained calls throw. A GameObject tagged
        // Player must exist when this runs.
        Player = GameObject.FindGameObjectWithTag("Player");
        ss = Player.GetComponent<SpaceShip>();
        cs = Player.GetComponent<CargoSystem>();

        inventory = transform.GetComponent<Inventory>();
        audioS = Player.GetComponent<AudioSource>();
        stationDocking = transform.parent.Find("StationDocking").Find("DockingPanel").gameObject;
        weaponCrafting = transform.parent.Find("StationDocking").Find("CraftingPanel").GetComponent<WeaponCrafting>();
        ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();
        shipInfoGO = transform.Find("ShipInfo").gameObject;
        lootfilterControl = transform.Find("Lootfilter").GetComponent<LootfilterControl>();

        btnRevertEditing = shipInfoGO.transform.Find("BtnEndEditing").gameObject;
        shipImage = shipInfoGO.transform.Find("ShipView").Find("ShipImage").GetComponent<Image>();
        shipImage.gameObject.SetActive(true);
        shipImage3D = shipInfoGO.transform.Find("ShipView").Find("3DShipView").GetComponent<RawImage>();
        shipWeaponSlots = shipInfoGO.transform.Find("ShipView").Find("WeaponSlotPlaces").gameObject;
        weaponTrans = Player.transform.Find("Weapons");
        shipModelName = shipInfoGO.transform.Find("ShipView").Find("ShipName").GetComponent<Text>();

        shipDataScreen = transform.Find("ShipDataScreen").gameObject;

        equipGO = shipInfoGO.transform.Find("Equipments");
        itemPanel = equipGO.Find("ScrollView").GetChild(0);

        crewImage = equipGO.Find("Selection").Find("BtnCrew").Find("Image").GetComponent<Image>();

        itemMainPanel = shipInfoGO.transform.Find("Equipments").gameObject;

        tooltip = transform.parent.Find("Tooltip").GetComponent<Tooltip>();
        tooltip2 = transform.parent.Find("Tooltip2").GetComponent<Tooltip>();
        eic = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("InputControl").GetComponent<EquipInputControl>();

        // The panel starts hidden. Open makes it visible, and ShowShipInfo checks
        // shipInfoGO.activeSelf to decide whether to refresh stats.
        shipInfoGO.SetActive(false);
        shipWeaponSlots.SetActive(false);
        itemMainPanel.SetActive(true);
        btnRevertEditing.SetActive(false);

        // The loot filter window stays closed until OpenLootfilterSetup opens it.
        lootfilterControl.gameObject.SetActive(false);
    }

    public void StartEditingFleetShip(AIMercenaryCharacter aiMercChar)
    {
        // When switching straight from one fleet ship to another, the player's data is restored
        // first. That keeps tempSpaceShipData holding the player's ship and never a second fleet
        // ship.
        if (editingFleetShip != null && aiMercChar != editingFleetShip)
        {
            StopEditingFleetShip();
        }

        // Save player ship data
        GameData.data.spaceShipData.HPstatus = ss.currHP;
        GameData.data.spaceShipData.energyStatus = ss.stats.currEnergy;
        GameData.data.spaceShipData.energyBase = ss.stats.baseEnergy;
        GameData.data.spaceShipData.shieldStatus = ss.stats.currShield;
        GameData.data.spaceShipData.shieldBase = ss.stats.baseShield;
        GameData.data.spaceShipData.powerChargeCount = ss.fluxChargeSys.charges;

        // Stores the player's data, including the live values written just above, before the next
        // line replaces the active ship data. StopEditingFleetShip puts it back from here.
        tempSpaceShipData = GameData.data.spaceShipData;
        GameData.data.spaceShipData = aiMercChar.shipData;

        // Make the player and other ship station items on cargo are shared.
        GameData.data.TransferStationAndBankItems(tempSpaceShipData.cargo, GameData.data.spaceShipData.cargo);

        // Set before LoadNewRefitShip because LoadData reads editingFleetShip to append the
        // commander name and to build the fleet captain row.
        editingFleetShip = aiMercChar;
        btnRevertEditing.SetActive(true);

        LoadNewRefitShip();

        SoundSys.PlaySound(20, true);
    }

    public void StopEditingFleetShip()
    {
        // Does nothing when no fleet ship is being edited, so Close(true) can call it every time.
        if (editingFleetShip == null)
        {
            return;
        }

        // Make the player and other ship station items on cargo are shared. Copy all other changes before exiting.
        GameData.data.TransferStationAndBankItems(GameData.data.spaceShipData.cargo, tempSpaceShipData.cargo);

        // Puts the player's data back as the active ship data. Station and bank items were moved
        // over on the line above, so changes made during fleet editing carry over.
        GameData.data.spaceShipData = tempSpaceShipData;

        // Cleared before LoadNewRefitShip so the rebuilt list no longer shows the commander name
        // and the crew branch takes the player-character path.
        editingFleetShip = null;
        btnRevertEditing.SetActive(false);

        LoadNewRefitShip();
    }

    /// <summary>
    /// Pushes the active GameData ship data into the live SpaceShip and CargoSystem, then refreshes
    /// everything built on them. The data must be assigned before CalculateShip, and CalculateShip
    /// must run before LoadData, so the rows and stats reflect the newly loaded ship.
    /// </summary>
    void LoadNewRefitShip()
    {
        ss.shipData = GameData.data.spaceShipData;

        cs.cargo = GameData.data.spaceShipData.cargo;
        ss.currHP = GameData.data.spaceShipData.HPstatus;
        ss.baseHP = GameData.data.spaceShipData.HPbase;
        ss.stats.currEnergy = GameData.data.spaceShipData.energyStatus;
        ss.stats.baseEnergy = GameData.data.spaceShipData.energyBase;
        ss.stats.currShield = GameData.data.spaceShipData.shieldStatus;
        ss.stats.baseShield = GameData.data.spaceShipData.shieldBase;
        ss.fluxChargeSys.charges = GameData.data.spaceShipData.powerChargeCount;
        // The true argument is the same one UpgradeItem and RemoveAllItems pass after changing
        // equipment.
        Player.GetComponent<PlayerControl>().CalculateShip(true);

        // Clears inventory selection and closes the loot filter before reloading the inventory, so
        // nothing stays selected from the previous ship's cargo.
        inventory.DeselectItems();
        lootfilterControl.Close();
        inventory.LoadItems();

        // Passing true schedules a rebuild of the weapon-slot markers, which is needed because the
        // new ship can have a different slot layout.
        LoadData(true);
        ShowShipInfo(false);

        PlayerUIControl.inst.UpdateEnergyPanel();
        ShipEnhancement.inst.RefreshScreen();
        cs.UpdateAmmoBuffers();
    }

    void Update()
    {
        // Example: LoadData(true) sets the count to 2. The next Update lowers it to 1, and the one
        // after lowers it to 0 and builds the markers, two frames after the request.
        if (loadWeaponSlotsCount > 0)
        {
            loadWeaponSlotsCount--;

            // The Player check guards against building markers once the player object is gone.
            if (loadWeaponSlotsCount == 0 && Player != null)
            {
                LoadWeaponPlacementSlots();

                // Reselection waits until the markers exist, because SelectItem for a weapon
                // lights the marker at ew.slotIndex.
                if (reselectOnReload)
                {
                    ReselectItem();
                }
            }
        }
    }

    /// <summary>
    /// Lets other code choose the entry to select again after the next marker rebuild. It does not
    /// change selectedIsBuiltInEquipment, so a built-in selection still takes priority in
    /// ReselectItem.
    /// </summary>
    public void DefineItemToReselect(int itemType, int itemIndex, int slotIndex)
    {
        reselectOnReload = true;
        selItemType = itemType;
        selItemIndex = itemIndex;
        selSlotIndex = slotIndex;
    }

    void ReselectItem()
    {
        // Built-in equipment is reselected by its equipment ID and row index, whether or not the
        // panel is active.
        if (selectedIsBuiltInEquipment)
        {
            SelectBuiltInEquipment(selItemIndex, selSlotIndex);
            return;
        }

        // Crew selections (type 5) are not restored here. Type 0 passes this check, but SelectItem
        // has no branch for it.
        if (gameObject.activeSelf && selItemType < 3) //1-weapon //2-equipment
        {
            // Skips indices that fell off the end, for example selItemIndex 3 after a removal
            // leaves three weapons (indices 0 to 2).
            if ((selItemType == 1 && selItemIndex >= ss.shipData.weapons.Count) || (selItemType == 2 && selItemIndex >= ss.shipData.equipments.Count))
            {
                return;
            }
            // Both flags false: reselection never triggers shift-removal and never makes the
            // marker blink.
            SelectItem(selItemType, selItemIndex, selSlotIndex, false, false);
        }
    }

    void AddItemSlot()
    {
        GameObject go = Instantiate(equipmentSlot) as GameObject;
        // The false argument keeps the prefab's local layout instead of preserving its world
        // position under the new parent.
        go.transform.SetParent(itemPanel, false);
    }

    /// <summary>
    /// Fills one row. btnTrans is the row's button child, and the EquipmentSlot sits on its parent
    /// row. itemType is -1 for header rows, -2 for a fleet captain, 0 for crew seat headers, and 1,
    /// 2 or 5 for items. The call always resets isBuiltInEquipment to false, so built-in rows must
    /// set it again afterwards.
    /// </summary>
    void AdjustItemSlot(Transform btnTrans, bool interact, string strName, string strKey, bool alignCenter, bool enableImage, bool bigSpace, int itemType)
    {
        btnTrans.Find("EquipName").GetComponent<Text>().text = strName;

        if (alignCenter)
        {
            btnTrans.parent.GetComponent<EquipmentSlot>().SetTextAlignCenter();
        }
        else
        {
            btnTrans.parent.GetComponent<EquipmentSlot>().SetTextAlignLeft(bigSpace);
        }

        btnTrans.Find("ButtonName").GetComponent<Text>().text = strKey;
        btnTrans.Find("Image").GetComponent<Image>().enabled = enableImage;
        btnTrans.GetComponent<Button>().interactable = interact;
        btnTrans.parent.GetComponent<EquipmentSlot>().itemType = itemType;
        btnTrans.parent.GetComponent<EquipmentSlot>().isBuiltInEquipment = false;
    }

    /// <summary>
    /// Rebuilds the item list for the current gearMode. Pooled rows are reused from index 0,
    /// AddItemSlot adds rows when the pool runs out, and unused rows are hidden at the end.
    /// slotIndex counts the rows written, and every branch starts with a non-interactive header
    /// row.
    /// </summary>
    public void LoadData(bool loadSlots)
    {
        ShipModelData smData = ss.stats.modelData;

        shipImage.sprite = smData.image;

        string modelColor = ItemDB.GetRarityColor(smData.rarity);
        string commanderDesc;
        // Rarity colour wraps the bold model name, and the fleet commander name is appended only
        // while editing a fleet ship.
        string shipTextName = modelColor + "<b>" + smData.modelName + "</b></color>";

        if (editingFleetShip != null)
        {
            commanderDesc = editingFleetShip.CommanderName(12);
            shipTextName += " <b>(" + commanderDesc + ")</b>";
        }

        shipModelName.text = shipTextName;

        shipInfoGO.transform.Find("ShipView").Find("HelpText").gameObject.SetActive(false);
        // Clears any previous selection and tooltip, because row indices may shift after the
        // rebuild.
        DeselectItems();
        DeactivateTooltip();

        if (loadSlots)
        {
            loadWeaponSlotsCount = 2; //2 wait frames for instantiated weapons to do Awake()
        }

        // Markers are hidden now. Weapon mode turns them back on below, and their positions are
        // refreshed later by Update when a rebuild was requested.
        shipWeaponSlots.SetActive(false);

        string s;
        int slotIndex = 0;
        float space = 0;
        Sprite spr;

        if (gearMode == 0)
        {
            // slotIndex is still 0 here, so a row is added only when the pool is empty.
            if (slotIndex >= itemPanel.childCount)
            {
                //create a new button
                AddItemSlot();
            }

            itemPanel.GetChild(slotIndex).gameObject.SetActive(true);

            space = ss.shipData.CheckWeaponSpaceOcupied();
            string color = ColorSys.mediumGray;

            // The branches pass 1 for weapons and 2 for equipment, matching the item type codes.
            // The used-space number switches from grey to the neutral colour when the check is
            // true.
            if (ss.shipData.CheckSpaceOverCap(1))
            {
                color = ColorSys.neutral;
            }

            // Space uses the "0.#" format, so 6.0 shows as "6" and 6.5 as "6.5".
            s = ColorSys.mediumGray + "<size=15>" + Lang.Get(5, 113) + " (" + color + space.ToString("0.#") + "</color>/" + ss.shipData.weaponSpace.ToString("0.#") + ")</size></color>";
            // Header row: not interactable, centred, no icon, and type -1 so clicks and tooltips
            // ignore it.
            AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), false, s, "", true, false, false, -1);

            slotIndex++;

            Weapon weapon = null;
            EquipedWeapon eqW = null;

            // Index i addresses both shipData.weapons and weaponTrans, so the Weapon children must
            // be in the same order as the weapon list.
            for (int i = 0; i < ss.shipData.weapons.Count; i++)
            {
                eqW = ss.shipData.weapons[i];

                if (slotIndex >= itemPanel.childCount)
                {
                    //create a new button
                    AddItemSlot();
                }

                itemPanel.GetChild(slotIndex).gameObject.SetActive(true);

                TWeapon wp = GameData.data.weaponList[eqW.weaponIndex];

                s = wp.GetNameModified(eqW.rarity, 0);

                spr = ObjManager.GetSprite("Sprites/" + wp.spriteName);
                // When no sprite is found, the row keeps its old sprite but the image is disabled
                // through enableImage below.
                if (spr != null)
                {
                    itemPanel.GetChild(slotIndex).transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = spr;
                }

                string textKey = PChar.ModifyKey(eqW.key.ToString());

                weapon = weaponTrans.GetChild(i).GetComponent<Weapon>();
                if (weapon != null)
                {
                    // A manned weapon shows the manned label in the key column instead of its fire
                    // key.
                    if (weapon.manned)
                    {
                        textKey = ColorSys.infoText3 + Lang.Get(23, 75) + "</color>"; //Manned
                    }
                }

                AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), true, s, textKey, false, spr != null, false, 1); //itemType: 0-spacer, 1-weapon, 2-equipment

                // Stored as the list index that SelectItem and ActivateTooltip later use to index
                // ss.shipData.weapons.
                itemPanel.GetChild(slotIndex).GetComponent<EquipmentSlot>().itemIndex = ss.shipData.weapons.IndexOf(eqW);
                // The row's own index, so a click hands back the row whose selection image
                // SelectItem should switch on.
                itemPanel.GetChild(slotIndex).GetComponent<EquipmentSlot>().slotIndex = slotIndex;

                slotIndex++;
            }

            // Weapon mode uses the flat ship image because the slot markers are placed over it.
            shipImage.gameObject.SetActive(true);
            shipImage3D.gameObject.SetActive(false);

            shipWeaponSlots.SetActive(true);
        }

        if (gearMode == 1)
        {
            if (slotIndex >= itemPanel.childCount)
            {
                //create a new button
                AddItemSlot();
            }

            itemPanel.GetChild(slotIndex).gameObject.SetActive(true);
            // Unlike the weapon version, this space check receives the model data, and the
            // capacity is printed without the "0.#" format.
            space = ss.shipData.CheckEquipmentSpaceOcupied(smData);
            string color = ColorSys.mediumGray;

            if (ss.shipData.CheckSpaceOverCap(2))
            {
                color = ColorSys.neutral;
            }

            s = ColorSys.mediumGray + "<size=15>" + Lang.Get(5, 114) + " (" + color + space.ToString("0.#") + "</color>/" + ss.shipData.equipmentSpace + ")</size></color>";
            AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), false, s, "", true, false, false, -1);
            slotIndex++;

            foreach (var e in ss.shipData.equipments)
            {
                if (slotIndex >= itemPanel.childCount)
                {
                    //create a new button
                    AddItemSlot();
                }

                itemPanel.GetChild(slotIndex).gameObject.SetActive(true);

                Equipment eq = EquipmentDB.GetEquipment(e.equipmentID);

                string color2 = GameOptions.GetColorblindTier(e.rarity);

                string itemName = eq.GetNameModified(e.rarity, 0);

                // Stacked equipment gets a count prefix: qnt 3 shows "(3) Name", while qnt 1 shows
                // just the name.
                s = color2 + (e.qnt > 1 ? "(" + e.qnt + ") " + itemName : itemName);

                string key;
                // A key is shown only for activated equipment that allows rebinding. Passive items
                // leave the key column empty.
                if (eq.activated && eq.enableChangeKey)
                {
                    key = PChar.ModifyKey(e.buttonCode.ToString());
                }
                else
                {
                    key = "";
                }

                spr = eq.sprite;
                if (spr != null)
                {
                    itemPanel.GetChild(slotIndex).transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = spr;
                }

                AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), true, s, key, false, spr != null, false, 2); //itemType: 0-spacer, 1-weapon, 2-equipment

                itemPanel.GetChild(slotIndex).GetComponent<EquipmentSlot>().itemIndex = ss.shipData.equipments.IndexOf(e);
                itemPanel.GetChild(slotIndex).GetComponent<EquipmentSlot>().slotIndex = slotIndex;

                slotIndex++;
            }

            //Checks for non installed equips
            if (PChar.Char.builtInEquipment.Count > 0)
            {
                //Header only if there is non installed equips
                Equipment eq;
                BuiltInEquipmentData bieq;
                // The first pass only counts built-in equipment that GetUniqueEquipmentInstalled
                // does not report as installed. Its sole purpose is to decide whether the header
                // and the rows after it appear.
                int nonInstalledCnt = 0;
                
                foreach (var bie in PChar.Char.builtInEquipment)
                {
                    eq = EquipmentDB.GetEquipment(bie);
                    if (ss.shipData.GetUniqueEquipmentInstalled(eq, true) == null)
                    {
                        nonInstalledCnt++;
                    }
                }

                if (nonInstalledCnt > 0)
                {
                    if (slotIndex >= itemPanel.childCount)
                    {
                        //create a new button
                        AddItemSlot();
                    }

                    itemPanel.GetChild(slotIndex).gameObject.SetActive(true);

                    s = ColorSys.mediumGray + "<size=15>" + Lang.Get(5, 370) + "</size></color>";
                    AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), false, s, "", true, false, false, -1);
                    slotIndex++;

                    // This second pass lists every entry of PChar.Char.builtInEquipment, including
                    // those the first pass found installed.
                    foreach (var bie in PChar.Char.builtInEquipment)
                    {
                        if (slotIndex >= itemPanel.childCount)
                        {
                            //create a new button
                            AddItemSlot();
                        }

                        itemPanel.GetChild(slotIndex).gameObject.SetActive(true);

                        // Rarity and key come from the ship's per-equipment record, looked up by
                        // ID. The same lookup is used by the selection, key and upgrade code.
                        bieq = ss.shipData.GetBuiltInEquipmentData(bie);

                        eq = EquipmentDB.GetEquipment(bie);

                        s = eq.GetNameModified(bieq.rarity, 0);

                        string key = PChar.ModifyKey(bieq.key);

                        spr = eq.sprite;
                        if (spr != null)
                        {
                            itemPanel.GetChild(slotIndex).transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = spr;
                        }

                        AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), true, s, key, false, spr != null, false, 2); //itemType: 0-spacer, 1-weapon, 2-equipment

                        // itemIndex holds the equipment ID, not a list index. The built-in flag is
                        // set after AdjustItemSlot because that method resets it to false.
                        itemPanel.GetChild(slotIndex).GetComponent<EquipmentSlot>().itemIndex = bie;
                        itemPanel.GetChild(slotIndex).GetComponent<EquipmentSlot>().slotIndex = slotIndex;
                        itemPanel.GetChild(slotIndex).GetComponent<EquipmentSlot>().isBuiltInEquipment = true;

                        slotIndex++;
                    }
                }
            }

            // Equipment mode shows the 3D view instead of the flat image.
            shipImage.gameObject.SetActive(false);
            shipImage3D.gameObject.SetActive(true);
        }

        if (gearMode == 2)
        {
            if (slotIndex >= itemPanel.childCount)
            {
                //create a new button
                AddItemSlot();
            }

            itemPanel.GetChild(slotIndex).gameObject.SetActive(true);
            // The first count is one more than ss.crew.count. Example: 3 crew and a total space of
            // 6 display "(4/6)".
            s = ColorSys.mediumGray + "<size=15>" + Lang.Get(0, 184) + " (" + (ss.crew.count + 1) + "/" + smData.TotalCrewSpace() + ")</size></color>"; //Crew:
            AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), false, s, "", true, false, true, -1);
            slotIndex++;

            ShipModelData shipData = ss.stats.modelData;

            if (slotIndex >= itemPanel.childCount)
            {
                //create a new button
                AddItemSlot();
            }

            itemPanel.GetChild(slotIndex).gameObject.SetActive(true);
            s = ColorSys.mediumGray + "<size=14>" + ss.crew.GetFirstSeatString() + "</size></color>";

            AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), false, s, "", false, false, true, -1);
            slotIndex++;

            if (slotIndex >= itemPanel.childCount)
            {
                //create a new button
                AddItemSlot();
            }

            itemPanel.GetChild(slotIndex).gameObject.SetActive(true);
            // Third row is the ship's commander. The player's name and portrait are used when the
            // data belongs to the player character.
            s = PChar.Char.Name();

            if (ss.shipData.isPlayerCharacter)
            {
                AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), false, s, "", false, true, true, -1);
                itemPanel.GetChild(slotIndex).GetChild(0).GetChild(2).GetComponent<Image>().sprite = PortraitDB.Get(PChar.Char.imgIndex);
            }
            else
            {
                // Fleet ship: the name comes from the fleet character. The row is clickable only
                // for a PlayerFleetMember, whose type -2 makes ActivateTooltip show the captain.
                s = editingFleetShip.CommanderName(14);

                bool isPlayerFleetShip = editingFleetShip != null && editingFleetShip is PlayerFleetMember;
                AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), isPlayerFleetShip, s, "", false, true, true, isPlayerFleetShip ? -2 : -1);

                // A fixed portrait index is used unless the fleet member maps to a crew record
                // with its own portrait.
                int imgIndex = 8;
                if (isPlayerFleetShip)
                {
                    imgIndex = CrewDB.GetCrewMember(((PlayerFleetMember)editingFleetShip).crewMemberID).aiChar.imgIndex;
                }
                itemPanel.GetChild(slotIndex).GetChild(0).GetChild(2).GetComponent<Image>().sprite = PortraitDB.Get(imgIndex);
            }


            slotIndex++;

            // One flag per crew position 0 to 3. A flag stays false when the model's CrewSpace
            // lists no seat for that position, and such positions get a row after the seat loop.
            bool[] crewPosFilled = new bool[4];

            foreach (CrewSeat seat in shipData.CrewSpace())
            {
                if (slotIndex >= itemPanel.childCount)
                {
                    //create a new button
                    AddItemSlot();
                }

                itemPanel.GetChild(slotIndex).gameObject.SetActive(true);
                // Members currently assigned to this seat's position. Their count drives the
                // colour and the member rows below.
                List<AssignedCrewMember> spaceMembers = ss.crew.GetAssignedMembers(seat.position);

                string strMinimum = "";
                string extraColor = ColorSys.mediumGray;

                // Colour rule: fewer members than required gives the negative colour plus a
                // minimum note; requirement met and above 0 gives cyan; otherwise grey. Example:
                // minRequired 2 with 1 member gives "(1/space - Min 2)" in the negative colour.
                if (seat.minRequired > spaceMembers.Count)
                {
                    strMinimum = " - " + Lang.Get(23, 9, "<b>" + seat.minRequired + "</b>"); //Min
                    extraColor = ColorSys.infoNeg;
                }
                else if (seat.minRequired > 0)
                {
                    extraColor = ColorSys.cyan;
                }

                // The label key is 10 plus twice the position, so position 0 uses key 10 and
                // position 3 uses key 16. The empty-position rows below use the same formula.
                s = ColorSys.mediumGray + "<size=14>" + Lang.Get(23, 10 + ((int)seat.position * 2)) + " (" //Officers - Enlisted
                    + extraColor + spaceMembers.Count + "/" + seat.space + "</color>" + strMinimum + ")</size></color>";

                if ((int)seat.position < 4) //Captain does not have efficiency
                {
                    // Efficiency is stored as a fraction per position. 0.875 becomes 87.5 and
                    // shows "87.5%", and the colour is picked from the rounded value 88.
                    float efficiency = ss.crew.efficiency[(int)seat.position] * 100;
                    extraColor = ColorSys.GetCrewEfficiencyColor(Mathf.RoundToInt(efficiency));

                    s += " : " + extraColor + "<b>" + efficiency.ToString("0.#") + "%</b></color>";
                }

                AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), true, s, "", false, false, true, 0); //itemType: 0-spacer, 1-weapon, 2-equipment, 5
                // Seat rows encode 50 plus the position, so position 2 gives 52. ActivateTooltip
                // treats 50 to 53 as seat headers, showing their efficiency and tutorial text.
                itemPanel.GetChild(slotIndex).GetComponent<EquipmentSlot>().itemIndex = 50 + (int)seat.position;

                if ((int)seat.position < 4) crewPosFilled[(int)seat.position] = true;

                slotIndex++;

                string info2;
                // One row per assigned member follows its seat header.
                foreach (AssignedCrewMember crew in spaceMembers)
                {
                    if (slotIndex >= itemPanel.childCount)
                    {
                        //create a new button
                        AddItemSlot();
                    }

                    itemPanel.GetChild(slotIndex).gameObject.SetActive(true);

                    CrewMember cm = CrewDB.GetCrewMember(crew.crewMemberID);

                    s = cm.GetNameModified(-1, false, true);

                    spr = cm.aiChar.GetImage();

                    bool extraUse = false;
                    info2 = "";

                    // Gunner rows show the control mode in the key column, read from text key 85
                    // plus control. Control -1 reads key 84, and 0 reads key 85 in the highlight
                    // colour.
                    if (crew.position == CrewPosition.Gunner)
                    {
                        extraUse = true;

                        if (crew.control <= 0)
                        {
                            info2 = Lang.Get(23, 85 + crew.control); //AI Control

                            if (crew.control == 0)
                            {
                                info2 = ColorSys.infoText3 + info2 + "</color>";
                            }
                        }
                        else
                        {
                            info2 = Lang.Get(23, 85 + crew.control);
                        }
                    }

                    AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), true, s, info2, false, true, extraUse, 5);
                    itemPanel.GetChild(slotIndex).transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = spr;
                    // Index into ss.shipData.members, which SelectItem, SetGunnerControl and
                    // ChangeGunnerSlot use for type 5.
                    itemPanel.GetChild(slotIndex).GetComponent<EquipmentSlot>().itemIndex = ss.shipData.members.IndexOf(crew);
                    itemPanel.GetChild(slotIndex).GetComponent<EquipmentSlot>().slotIndex = slotIndex;

                    slotIndex++;
                }
            }

            //Empty positions (due to max living crew limitation)
            bool headerDone = false;
            // Positions with no seat in this model still get a row, showing their efficiency,
            // after a single blank separator row.
            for (int i = 0; i < crewPosFilled.Length; i++)
            {
                if (crewPosFilled[i] == false)
                {
                    if (!headerDone)
                    {
                        //Header

                        if (slotIndex >= itemPanel.childCount)
                        {
                            //create a new button
                            AddItemSlot();
                        }

                        itemPanel.GetChild(slotIndex).gameObject.SetActive(true);
                        // The separator row has empty text and is added only once, guarded by
                        // headerDone.
                        AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), false, "", "", false, false, true, -1);
                        slotIndex++;

                        headerDone = true;
                    }

                    if (slotIndex >= itemPanel.childCount)
                    {
                        //create a new button
                        AddItemSlot();
                    }

                    itemPanel.GetChild(slotIndex).gameObject.SetActive(true);

                    s = ColorSys.mediumGray + "<size=14>" + Lang.Get(23, 10 + (i * 2)) + "</size></color>";

                    float efficiency = ss.crew.efficiency[i] * 100;
                    string extraColor = ColorSys.GetCrewEfficiencyColor(Mathf.RoundToInt(efficiency));

                    s += " : " + extraColor + "<b>" + efficiency.ToString("0.#") + "%</b></color>";


                    AdjustItemSlot(itemPanel.GetChild(slotIndex).GetChild(0), true, s, "", false, false, true, 0); //itemType: 0-spacer, 1-weapon, 2-equipment, 5
                    // Same 50-plus-position encoding as the seat rows, so the tooltip shows this
                    // position's efficiency.
                    itemPanel.GetChild(slotIndex).GetComponent<EquipmentSlot>().itemIndex = 50 + i;

                    slotIndex++;
                }
            }

            shipImage.gameObject.SetActive(false);
            shipImage3D.gameObject.SetActive(true);
        }

        // Row height is 18 plus 5 padding. Example: 12 rows give a content height of 221.
        Vector2 sizePanel = new Vector2(itemPanel.GetComponent<RectTransform>().sizeDelta.x, slotIndex * 18 + 5);
        itemPanel.GetComponent<RectTransform>().sizeDelta = sizePanel;

        // Hides pooled rows left over from a longer previous list, starting after the last row
        // written.
        for (; slotIndex < itemPanel.childCount; slotIndex++)
        {
            itemPanel.GetChild(slotIndex).gameObject.SetActive(false);
        }

        // All three tab highlights are cleared and then only the current mode's highlight is
        // turned on.
        equipGO.Find("Selection").Find("BtnWeapons").Find("Selection").gameObject.SetActive(false);
        equipGO.Find("Selection").Find("BtnEquipment").Find("Selection").gameObject.SetActive(false);
        equipGO.Find("Selection").Find("BtnCrew").Find("Selection").gameObject.SetActive(false);

        if (gearMode == 0)
        {
            equipGO.Find("Selection").Find("BtnWeapons").Find("Selection").gameObject.SetActive(true);
        }
        if (gearMode == 1)
        {
            equipGO.Find("Selection").Find("BtnEquipment").Find("Selection").gameObject.SetActive(true);
        }
        if (gearMode == 2)
        {
            equipGO.Find("Selection").Find("BtnCrew").Find("Selection").gameObject.SetActive(true);
        }

        bool blink = false;

        // The crew tab blinks if any position is at or below 30% efficiency. Example: efficiencies
        // [0.9, 0.25, 1, 1] turn blinking on and show the tutorial.
        for (int i = 0; i < ss.crew.efficiency.Length; i++)
        {
            float effic = ss.crew.efficiency[i];

            if (effic <= 0.3f)
            {
                blink = true;
            }
        }

        if (blink)
        {
            crewImage.GetComponent<ColorLerpAnimated>().Activate();
            PChar.ShowTutorial(70); // Crew efficiency is below 30%
        }
        else
        {
            crewImage.GetComponent<ColorLerpAnimated>().Deactivate();
        }

        // The 3D view is refreshed with the current model ID on every rebuild, since fleet editing
        // can switch models.
        GameManager.instance.Set3DShipImage(ss.shipData.shipModelID);

        // With false, the stats refresh only while the panel is open.
        ShowShipInfo(false);

        GameManager.instance.CheckMouseOver();
    }

    public void SwitchGearMode(int mode)
    {
        // Selecting the tab that is already open does nothing, so the current selection survives.
        if (gearMode == mode)
        {
            return;
        }

        DeselectItems();

        // Pending reselection and the built-in flag are cleared before LoadData, so an item from
        // the old mode is never restored with the new mode's indices.
        reselectOnReload = false;
        selectedIsBuiltInEquipment = false;

        gearMode = mode;

        bool showShip3D = true;

        // Modes 0 and 1 share the item removal labels. Crew mode swaps in crew removal labels.
        if (mode < 2)
        {
            equipGO.Find("BtnRemove").GetComponentInChildren<Text>().text = Lang.Get(0, 174);
            equipGO.Find("BtnRemoveAll").GetComponentInChildren<Text>().text = Lang.Get(0, 175);
        }
        else
        {
            equipGO.Find("BtnRemove").GetComponentInChildren<Text>().text = Lang.Get(23, 59); //Remove crew
            equipGO.Find("BtnRemoveAll").GetComponentInChildren<Text>().text = Lang.Get(23, 60); //Remove crew
        }

        LoadData(true);

        // Opening the weapons tab queues the first weapon for reselection: list index 0 at row 1,
        // because row 0 is the header. It is selected once Update has rebuilt the markers.
        if (mode == 0)
        {
            if (ss.shipData.weapons.Count > 0)
            {
                reselectOnReload = true;
                selItemType = 1;
                selItemIndex = 0;
                selSlotIndex = 1;
            }

            showShip3D = false;
        }

        // Overrides the image choice LoadData made, so only weapon mode shows the flat image.
        shipImage.gameObject.SetActive(!showShip3D);
        shipImage3D.gameObject.SetActive(showShip3D);
    }


    public void ShowShipInfo(bool forced)
    {
        // forced refreshes and shows the stats screen even while the ship panel is hidden.
        if (shipInfoGO.activeSelf || forced)
        {
            shipDataScreen.GetComponentInChildren<Text>().text = ss.stats.GetStats(ss);
            shipDataScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Builds tooltip text for one weapon slot: turret stats first, then each installed weapon's
    /// adjusted DPS, then the gunner. wt is null for slots without a turret, which skips the turret
    /// and gunner sections and the turret damage factors.
    /// </summary>
    public string GetTurretSlotString(int turretIndex, WeaponTurret wt)
    {
        string info = "";
        string extraInfo = "";

        WeaponStatsModifier weaponMods = null;

        float addCritChance = 0;
        float addCritDamage = 0;

        //Add turret stats on tooltip
        if (wt != null)
        {
            weaponMods = wt.weaponMods;
            addCritChance += weaponMods.criticalChanceBonus;
            addCritDamage += weaponMods.criticalDamageBonus;

            info += wt.GetStats();

            if (wt.extraBarrels != null && wt.extraBarrels.Length > 0)
            {
                // A turret with extra barrels appends a multiplier after each DPS value. Two extra
                // barrels add " x 3".
                extraInfo = " x " + (wt.extraBarrels.Length + 1);
            }

            if (info != "")
            {
                info += "<size=20>" + ColorSys.tooltipBar + "————————————————</color></size>\n";
            }
        }

        //Flux charge bonus
        if (ss.fluxChargeSys.charges > 0)
        {
            // Flux critical bonuses are added only while at least one charge is stored.
            addCritChance += ss.stats.flux_critChanceBonus;
            addCritDamage += ss.stats.flux_critDamageBonus;
        }

        //Weapon line
        info += ColorSys.mediumGray + Lang.Get(0, 120) + "</color>\n"; //Weapon

        List<EquipedWeapon> installedWeaponsOnSlot = ss.shipData.GetInstalledWeaponsOnSlot(turretIndex);

        TWeapon tWeapon;

        string colorDmg = ColorSys.gray;
        string colorDps = ColorSys.infoPos;

        for (int i = 0; i < installedWeaponsOnSlot.Count; i++)
        {
            tWeapon = GameData.data.weaponList[installedWeaponsOnSlot[i].weaponIndex];

            // The multiplier is the ship's damage mod for the weapon type, times the turret's type
            // mod, times the charged boost when the turret has a charge time, times 1 plus the
            // heavy bonus (space 4 or more) or the light bonus. Example: 1.1 × 1.2 × (1 + 0.1)
            // gives 1.452.
            float mod = ss.DamageMod((int)tWeapon.type);

            if (weaponMods != null)
            {
                mod *= weaponMods.DamageMod((int)tWeapon.type);

                if (weaponMods.chargeTime > 0)
                {
                    mod *= weaponMods.weaponChargedBaseDamageBoost;
                }
            }

            if (tWeapon.space >= 4)
            {
                mod *= 1 + ss.stats.heavyWeaponBonus;
            }
            else
            {
                mod *= 1 + ss.stats.lightWeaponBonus;
            }

            // Weapons without an energy cost ignore the energy management modifier.
            float energyMod = tWeapon.energyCost == 0 ? 1 : (ss.energyMmt.valueMod(0));

            info += tWeapon.GetNameModified(installedWeaponsOnSlot[i].rarity, 0);
            float dps = tWeapon.DPS(installedWeaponsOnSlot[i].rarity, false, ss, addCritChance, addCritDamage + ss.stats.weaponCritDamageBonus);

            // Displayed value is DPS × energyMod × mod, formatted "0.#", with the barrel
            // multiplier text after it.
            info += " (" + colorDmg + Lang.Get(5, 137) + ":</color> <b><size=14>" + colorDps + (dps * energyMod * mod).ToString("0.#") + extraInfo + "</color></size></b>)";

            info += "\n";
        }

        if (installedWeaponsOnSlot.Count == 0)
        {
            // An empty slot shows a dash so the weapon section is never blank.
            info += "-\n";
        }

        //Gunner line
        if (wt != null)
        {
            info += "<size=20>" + ColorSys.tooltipBar + "————————————————</color></size>\n";
            info += ColorSys.mediumGray + Lang.Get(23, 18) + "</color>\n"; //Gunner
            // The gunner is looked up by turret index, the same index used to find the installed
            // weapons above.
            AssignedCrewMember mem = ss.crew.GetGunner(turretIndex);

            if (mem != null)
            {
                CrewMember cm = CrewDB.GetCrewMember(mem.crewMemberID);
                info += cm.GetString(mem.position, ss, true, CrewPosition.Gunner);

            }
            else
            {
                info += "-";
            }
        }

        return info;
    }

    /// <summary>
    /// Creates or reuses one marker per child of the player's WeaponSlots transform. Each marker is
    /// positioned from the slot's local x and z plus the turret's icon offset, scaled by the
    /// model's draw scale and fixed factors. Example: x 2, offset 0, scale 10 gives 2 × 10 × 1.25 =
    /// 25. It needs shipModel, so the model must already exist.
    /// </summary>
    void LoadWeaponPlacementSlots()
    {
        Transform slotsPlace = Player.transform.Find("WeaponSlots");

        float scaleFactor = shipModel.data.drawScale;

        Vector2 slotTranslate = Vector2.zero;

        int ct = 0;

        // The loop index i becomes weaponPlaceSlotIndex, so marker ct and slot child i line up as
        // long as ct advances with i.
        for (sbyte i = 0; i < slotsPlace.childCount; i++)
        {
            WeaponTurret wt = slotsPlace.GetChild(i).GetComponent<WeaponTurret>();

            Vector3 pos = slotsPlace.GetChild(i).transform.localPosition;

            if (ct >= shipWeaponSlots.transform.childCount)
            {
                //create a new button
                Instantiate(weaponSlotPlacement, shipWeaponSlots.transform);
            }

            shipWeaponSlots.transform.GetChild(ct).gameObject.SetActive(true);

            slotTranslate = wt != null ? wt.iconTranslate : Vector2.zero;

            shipWeaponSlots.transform.GetChild(ct).localPosition = new Vector3((pos.x + slotTranslate.x) * scaleFactor * 1.25f, (pos.z + slotTranslate.y) * scaleFactor * 1.2f, 0);

            // A turret rotates only its inner button by its base degree. A plain slot rotates the
            // whole marker by the negated y angle of the slot.
            if (wt)
            {
                shipWeaponSlots.transform.GetChild(ct).Find("Button").eulerAngles = new Vector3(0, 0, -wt.baseDegree);
            }
            else
            {
                shipWeaponSlots.transform.GetChild(ct).eulerAngles = new Vector3(0, 0, -slotsPlace.GetChild(i).localEulerAngles.y);
            }

            shipWeaponSlots.transform.GetChild(ct).GetComponent<WeaponPlaceSlot>().weaponPlaceSlotIndex = i;
            shipWeaponSlots.transform.GetChild(ct).GetComponent<WeaponPlaceSlot>().Setup(wt);

            // The capacity label appears only in weapon mode and only on turrets with totalSpace
            // above 0, as free over total, for example "2/6". Its rotation is reset to zero so it
            // stays level on a rotated marker.
            if (gearMode == 0)
            {
                bool showCapacity = false;

                if (wt)
                {
                    showCapacity = wt.totalSpace > 0;
                }

                shipWeaponSlots.transform.GetChild(ct).Find("Capacity").gameObject.SetActive(showCapacity);
                if (showCapacity)
                {
                    shipWeaponSlots.transform.GetChild(ct).Find("Capacity").GetComponentInChildren<Text>().text = wt.GetFreeSpace() + "/" + wt.totalSpace;
                }

                shipWeaponSlots.transform.GetChild(ct).Find("Capacity").transform.eulerAngles = Vector3.zero;
            }
            else
            {
                shipWeaponSlots.transform.GetChild(ct).Find("Capacity").gameObject.SetActive(false);
            }

            ct++;
        }

        // Hides markers left from a ship with more slots.
        for (; ct < shipWeaponSlots.transform.childCount; ct++)
        {
            shipWeaponSlots.transform.GetChild(ct).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the free/total labels in place without rebuilding the markers. It uses marker index
    /// i for slot child i, the same pairing LoadWeaponPlacementSlots creates.
    /// </summary>
    void UpdateWeaponSlotsCapacity()
    {
        Transform slotsPlace = Player.transform.Find("WeaponSlots");

        for (sbyte i = 0; i < slotsPlace.childCount; i++)
        {
            WeaponTurret wt = slotsPlace.GetChild(i).GetComponent<WeaponTurret>();

            if (wt != null)
            {
                shipWeaponSlots.transform.GetChild(i).Find("Capacity").GetComponentInChildren<Text>().text = wt.GetFreeSpace() + "/" + wt.totalSpace;
            }
        }
    }

    /// <summary>
    /// Describes the current selection as a cargo item with its rarity raised by plusRarity: 0 to
    /// look up upgrade material, 1 to name the upgraded result. Returns null when the type or index
    /// does not match the ship's lists.
    /// </summary>
    GenericCargoItem GetSelectedItemAsGenericCargoItem(int plusRarity)
    {
        if (ss != null && ss.shipData != null)
        {
            if (selectedIsBuiltInEquipment)
            {
                BuiltInEquipmentData bieq = ss.shipData.GetBuiltInEquipmentData(selItemIndex);
                return new GenericCargoItem(2, bieq.equipmentID, bieq.rarity + plusRarity);
            }
            else if (selItemType == 1 && selItemIndex < ss.shipData.weapons.Count)
            {
                EquipedWeapon ew = ss.shipData.weapons[selItemIndex];
                return new GenericCargoItem(1, ew.weaponIndex, ew.rarity + plusRarity);
            }
            else if (selItemType == 2 && selItemIndex < ss.shipData.equipments.Count)
            {
                InstalledEquipment ie = ss.shipData.equipments[selItemIndex];
                return new GenericCargoItem(2, ie.equipmentID, ie.rarity + plusRarity);
            }
        }

        return null;
    }

    /// <summary>
    /// Raises the selected item's rarity by one. Weapons change in place. Equipment takes one unit
    /// out of its stack and installs a new entry at rarity + 1, then sorts, so selItemIndex may no
    /// longer point at it. Example: a stack of 3 at rarity 1 becomes 2 at rarity 1 plus one at
    /// rarity 2.
    /// </summary>
    void IncreaseSelectedItemRarity()
    {
        if (selectedIsBuiltInEquipment)
        {
            BuiltInEquipmentData bieq = ss.shipData.GetBuiltInEquipmentData(selItemIndex);

            Equipment eq = EquipmentDB.GetEquipment(bieq.equipmentID);

            if (eq.activated && eq.activeEquipmentIndex >= 0)
            {
                // Activated equipment that owns an active slot flags the ship so its active
                // equipment list is rebuilt with the new rarity.
                ss.changeActiveEquipment = true;
            }

            bieq.rarity++;
            return;
        }

        if (selItemType == 1)
        {
            ss.shipData.weapons[selItemIndex].rarity++;
            return;
        }

        if (selItemType == 2)
        {
            InstalledEquipment ie = ss.shipData.equipments[selItemIndex];

            Equipment eq = EquipmentDB.GetEquipment(ie.equipmentID);

            if (ie.qnt > 1)
            {
                ie.qnt--;
            }
            else
            {
                ss.shipData.equipments.RemoveAt(selItemIndex);
            }

            GameData.data.InstallEquipment(eq, ie.rarity + 1, ie.buttonCode);


            if (eq.activated && eq.activeEquipmentIndex >= 0)
            {
                ss.changeActiveEquipment = true;
            }

            ss.shipData.SortEquipments();
        }
    }

    /// <summary>
    /// Returns the cargo index of an item that can raise the selection to the next rarity, or -1
    /// when nothing is selected or nothing matches. When docked, the search uses the current
    /// station's list.
    /// </summary>
    int TierUpgradePossible()
    {
        if (selSlotIndex < 0)
        {
            return -1;
        }

        GenericCargoItem gci = GetSelectedItemAsGenericCargoItem(0);
        if (gci == null)
        {
            Debug.Log("ERROR on GetSelectedItemAsGenericCargoItem()");
            return -1;
        }

        int desiredRarity = gci.rarity + 1;

        return cs.GetUpgradeItemForTier(desiredRarity, inventory.inStation ? inventory.currStation.id : -1, inventory.inStation);
    }

    public void ShowUpgradeTooltip()
    {
        // The tooltip is shown only when upgrade material exists for the current selection.
        int cargoIndex = TierUpgradePossible();

        if (cargoIndex < 0)
        {
            return;
        }

        int itemID = cs.cargo[cargoIndex].itemID;
        Item i = ItemDB.GetItem(itemID);

        // Passing 1 gives the name at the rarity the item would have after the upgrade.
        GenericCargoItem gci = GetSelectedItemAsGenericCargoItem(1);
        if (gci == null)
        {
            Debug.Log("ERROR on ShowUpgradeTooltip()");
            return;
        }

        string s = "<b>" + Lang.Get(5, 364) + "</b>\n\n"; //Upgrade item
        s += Lang.Get(5, 365, ItemDB.GetItemNameModified(i, 1), "<b>" + gci.name + "</b>");

        tooltip.sprite = null;
        tooltip.showExtras = false;
        tooltip.showImageText = false;
        tooltip.ShowItem(s, false, false);
    }

    public void OpenItemSetup()
    {
        if (selSlotIndex < 0)
        {
            return;
        }

        // Only equipment carrying effect 60 has a setup window, and that window is the loot
        // filter. Other types do nothing.
        if (selItemType == 2)
        {
            Equipment eq = EquipmentDB.GetEquipment(ss.shipData.equipments[selItemIndex].equipmentID);
            BaseEffect effect = eq.GetEffect(60); // Loot filter

            if (effect != null)
            {
                OpenLootfilterSetup();
                return;
            }
            
        }
    }

    public void OpenLootfilterSetup()
    {
        lootfilterControl.Open();
    }

    /// <summary>
    /// Consumes one upgrade item and raises the selection's rarity. The order matters: the material
    /// is consumed first, then rarity rises, the ship is recalculated, cargo is checked and sorted,
    /// and the list rebuilds without rebuilding markers before the item is selected again. Quest
    /// progress for upgrading items is counted last.
    /// </summary>
    public void UpgradeItem()
    {
        if (selSlotIndex < 0)
        {
            return;
        }

        int list;
        bool stationOnly = false;

        // In a station, both the search and the consumption use the station's list. Otherwise they
        // use list -1 without restricting to the station.
        if (inventory.inStation)
        {
            stationOnly = true;
            list = inventory.currStation.id;
        }
        else
        {
            list = -1;
        }

        GenericCargoItem gci = GetSelectedItemAsGenericCargoItem(0);

        if (gci == null)
        {
            Debug.Log("ERROR on ShowUpgradeTooltip()");
            return;
        }

        int cargoIndex = cs.GetUpgradeItemForTier(gci.rarity + 1, list, stationOnly);

        if (cargoIndex < 0)
        {
            return;
        }

        int itemID = cs.cargo[cargoIndex].itemID;

        // Consumes one unit from the same list the material was found in.
        cs.ConsumeItem(3, itemID, 1, list);

        IncreaseSelectedItemRarity();

        Player.GetComponent<PlayerControl>().CalculateShip(true);
        ss.VerifyShipCargoAndEquipment();
        cs.SortEverything();
        // The inventory opens on cargo mode 0 for weapons and equipment, and 1 for crew.
        inventory.SwitchCargoMode(selItemType < 5 ? 0 : 1);

        inventory.DeselectItems();

        LoadData(false);
        ReselectItem();
        ShowShipInfo(false);

        SoundSys.PlaySound(5, true);

        // The quest is copied out, incremented and written back, so the change is kept even if
        // Quest is a value type.
        int qstIndex = PChar.Char.GetFirstActiveQuestWithUnfinishedObjective(QuestObjectiveType.UpgradeAnItem);
        if (qstIndex >= 0)
        {
            Quest qst = PChar.Char.activeQuests[qstIndex];
            qst.par1++;
            PChar.Char.activeQuests[qstIndex] = qst;

            QuestControl.instance.VerifyQuestsByType(QuestObjectiveType.UpgradeAnItem);
        }
    }

    /// <summary>
    /// Selects a built-in equipment row. selItemIndex receives the equipment ID, and the remove
    /// button stays hidden because these rows cannot be removed here.
    /// </summary>
    public void SelectBuiltInEquipment(int equipmentID, int slotIndex)
    {
        Equipment eq = EquipmentDB.GetEquipment(equipmentID);

        DeselectItems();

        itemPanel.GetChild(slotIndex).Find("Button").Find("SelectImage").gameObject.SetActive(true);

        shipWeaponSlots.SetActive(false);
        shipInfoGO.transform.Find("ShipView").Find("HelpText").gameObject.SetActive(false);
        DeselectWeaponSlots();

        if (eq.activated && eq.enableChangeKey)
        {
            equipGO.Find("BtnChangeKey").gameObject.SetActive(true);
        }

        equipGO.Find("BtnRemove").gameObject.SetActive(false);

        // Selection fields are set before the upgrade check on the line after them, because
        // TierUpgradePossible reads them.
        selSlotIndex = slotIndex;
        selItemIndex = equipmentID;
        selItemType = 2; // 2-equipment
        selectedIsBuiltInEquipment = true;

        equipGO.Find("BtnUpgrade").gameObject.SetActive(TierUpgradePossible() >= 0);

        shipImage.gameObject.SetActive(false);
        shipImage3D.gameObject.SetActive(true);
    }

    /// <summary>
    /// Highlights a row and shows only the action buttons that fit it. The weapon marker is lit for
    /// weapons and gunners, and the flat or 3D ship view is chosen. Every branch starts with
    /// DeselectItems and then turns on what applies. A slotIndex of -1 ignores the call.
    /// </summary>
    public void SelectItem(int itemType, int itemIndex, int slotIndex, bool allowAutoActions, bool blinkSlot)
    {
        if (slotIndex == -1)
        {
            return;
        }

        //Shows ship image (SHS) or ship 3D (S3D)
        bool showShip3D = true;

        selectedIsBuiltInEquipment = false;

        if (itemType == 1) //weapons
        {
            EquipedWeapon ew = ss.shipData.weapons[itemIndex];
            if (ew != null)
            {
                DeselectItems();

                itemPanel.GetChild(slotIndex).Find("Button").Find("SelectImage").gameObject.SetActive(true);
                shipWeaponSlots.SetActive(true);

                // Marker index equals the weapon's slotIndex because the markers are built in
                // WeaponSlots child order.
                shipWeaponSlots.transform.GetChild(ew.slotIndex).GetComponent<WeaponPlaceSlot>().ShowSelectedButton(blinkSlot);

                shipInfoGO.transform.Find("ShipView").Find("HelpText").gameObject.SetActive(true);

                // An automatic delay above 0 shows in seconds with the "0.0#" format, so 0.5 shows
                // "0.5" and 1.25 shows "1.25".
                if (ew.delayTime > 0)
                {
                    equipGO.Find("TextDelay").GetComponent<Text>().text = Lang.Get(0, 186) + ": " + ColorSys.cyan + "<b>" + ew.delayTime.ToString("0.0#") + "</b></color>"; //Automatic delay
                }
                else
                {
                    equipGO.Find("TextDelay").GetComponent<Text>().text = Lang.Get(0, 186) + ": " + ColorSys.mediumGray + "<b>" + Lang.Get(0, 188) + "</b></color>"; //Automatic med
                }

                // Live Weapon objects are found by the same list index, relying on weaponTrans
                // children being in weapon list order.
                Weapon w = weaponTrans.GetChild(itemIndex).GetComponent<Weapon>();

                if (w != null)
                {
                    if (w.manned)
                    {
                        equipGO.Find("BtnChangeKey").gameObject.SetActive(false);
                    }
                    else
                    {
                        equipGO.Find("BtnChangeKey").gameObject.SetActive(true);
                    }

                    // The control button appears only when a gunner sits on this weapon's slot.
                    if (ss.crew.GetGunner(ew.slotIndex) != null)
                    {
                        equipGO.Find("BtnSetControl").gameObject.SetActive(true);
                    }
                    else
                    {
                        equipGO.Find("BtnSetControl").gameObject.SetActive(false);
                    }
                }

                equipGO.Find("BtnChangeDelay").gameObject.SetActive(true);
                equipGO.Find("BtnRemove").gameObject.SetActive(true);

                weaponCrafting.SetWeaponCompareText(ew.weaponIndex, ew.rarity);

                showShip3D = false;
            }
        }

        if (itemType == 2) //equipments
        {
            InstalledEquipment ie = ss.shipData.equipments[itemIndex];

            if (ie != null)
            {
                Equipment eq = EquipmentDB.GetEquipment(ie.equipmentID);

                DeselectItems();

                itemPanel.GetChild(slotIndex).Find("Button").Find("SelectImage").gameObject.SetActive(true);

                shipWeaponSlots.SetActive(false);
                shipInfoGO.transform.Find("ShipView").Find("HelpText").gameObject.SetActive(false);
                DeselectWeaponSlots();

                if (eq.activated && eq.enableChangeKey)
                {
                    equipGO.Find("BtnChangeKey").gameObject.SetActive(true);
                }

                if (eq.GetEffect(60) != null) // loot filter
                {
                    equipGO.Find("BtnSetup").gameObject.SetActive(true);
                }

                // Permanent equipment cannot be removed, so its remove button stays hidden.
                equipGO.Find("BtnRemove").gameObject.SetActive(!eq.permanent);
            }

            showShip3D = true;
        }

        if (itemType == 5)
        {
            // Crew selection lights the gunner's marker and the control button only for gunners.
            // Other positions show the 3D view.
            AssignedCrewMember cm = ss.shipData.members[itemIndex];
            if (cm != null)
            {
                CrewMember c = CrewDB.GetCrewMember(cm.crewMemberID);

                DeselectItems();

                itemPanel.GetChild(slotIndex).Find("Button").Find("SelectImage").gameObject.SetActive(true);

                shipInfoGO.transform.Find("ShipView").Find("HelpText").gameObject.SetActive(false);
                equipGO.Find("BtnChangeKey").gameObject.SetActive(false);
                equipGO.Find("BtnRemove").gameObject.SetActive(true);

                if (cm.position == CrewPosition.Gunner)
                {
                    shipWeaponSlots.SetActive(true);

                    shipWeaponSlots.transform.GetChild(cm.slot).GetComponent<WeaponPlaceSlot>().ShowSelectedButton(blinkSlot);

                    equipGO.Find("BtnSetControl").gameObject.SetActive(true);
                    showShip3D = false;
                }
                else
                {
                    shipWeaponSlots.SetActive(false);
                    equipGO.Find("BtnSetControl").gameObject.SetActive(false);
                    showShip3D = true;
                }

                // The set-all control button appears only when more than one gunner is assigned.
                bool gunnerCount = ss.crew.GetAssignedMembers(CrewPosition.Gunner).Count > 1;
                equipGO.Find("BtnSetControlAll").gameObject.SetActive(gunnerCount);
            }
            else
            {
                showShip3D = true;
            }
        }

        // Removal is allowed when docked or when difficulty is not 1. Otherwise weapons and
        // equipment lose their remove buttons, while crew keep theirs.
        bool removeChanges = Inventory.instance.inStation || GameData.data.difficulty != 1;

        if (itemType <= 2 && !removeChanges)
        {
            equipGO.Find("BtnRemove").gameObject.SetActive(false);
            equipGO.Find("BtnRemoveAll").gameObject.SetActive(false);
        }

        shipImage.gameObject.SetActive(!showShip3D);
        shipImage3D.gameObject.SetActive(showShip3D);

        // The selection is stored before the upgrade check below, which reads these fields.
        selSlotIndex = slotIndex;
        selItemIndex = itemIndex;
        selItemType = itemType;

        if (itemType <= 2)
        {
            equipGO.Find("BtnUpgrade").gameObject.SetActive(TierUpgradePossible() >= 0);
        }
        else
        {
            equipGO.Find("BtnUpgrade").gameObject.SetActive(false);
        }

        // Shift-click removes the item at once, but only for callers that allow auto actions.
        // Reselection passes false.
        if (allowAutoActions && Input.GetKey(KeyCode.LeftShift))
        {
            RemoveItem();
        }
    }

    /// <summary>
    /// Cycles the gunner control mode for the selected weapon's gunner or the selected gunner.
    /// Example: -1 becomes 0, and 0 becomes 1, which wraps to -1. With all set, every gunner
    /// receives the same value. The list then rebuilds and the item is selected again with a
    /// blinking marker.
    /// </summary>
    public void SetGunnerControl(bool all)
    {
        if (selSlotIndex < 0)
        {
            return;
        }

        AssignedCrewMember acm = null;

        if (selItemType == 1)
        {
            EquipedWeapon ew = ss.shipData.weapons[selItemIndex];
            acm = ss.crew.GetGunner(ew.slotIndex);
        }
        if (selItemType == 5)
        {
            acm = ss.shipData.members[selItemIndex];
        }

        if (acm == null)
        {
            return;
        }

        CrewMember cm = CrewDB.GetCrewMember(acm.crewMemberID);
        acm.control++;
        if (acm.control >= 1)
        {
            acm.control = -1;
        }

        if (all)
        {
            List<AssignedCrewMember> gunners = ss.crew.GetAssignedMembers(CrewPosition.Gunner);
            for (int i = 0; i < gunners.Count; i++)
            {
                gunners[i].control = acm.control;
            }
        }

        Player.GetComponent<PlayerControl>().CalculateShip(true);

        LoadData(false);
        SelectItem(selItemType, selItemIndex, selSlotIndex, false, true);
    }

    /// <summary>
    /// Moves the selected crew member to weapon slot index. This works only in crew mode. A gunner
    /// already on that slot takes the mover's old slot. Example: mover on 2, other gunner on 5,
    /// target 5 leaves the mover on 5 and the other on 2. Every weapon reloads afterwards to pick
    /// up its gunner.
    /// </summary>
    public void ChangeGunnerSlot(sbyte index)
    {
        if (selSlotIndex < 0 || gearMode != 2)
        {
            return;
        }

        AssignedCrewMember acm = ss.shipData.members[selItemIndex];
        AssignedCrewMember gunner = ss.crew.GetGunner(index);

        if (gunner != null)
        {
            gunner.slot = acm.slot;
        }

        acm.slot = index;

        Player.GetComponent<PlayerControl>().CalculateShip(false);
        for (int i = 0; i < weaponTrans.childCount; i++)
        {
            weaponTrans.GetChild(i).GetComponent<Weapon>().Load(true);
        }

        audioS.PlayOneShot(weaponSlotSelectSound, SoundSys.SFXvolume);

        UpdateWeaponSlotsCapacity();
        LoadData(false);
        SelectItem(selItemType, selItemIndex, selSlotIndex, false, false);
    }

    /// <summary>
    /// Reloads only the weapons whose slot index matches, so each re-reads its slot settings.
    /// </summary>
    public void ChangeAlternateExtraFireOnSlot(sbyte index)
    {
        for (int i = 0; i < weaponTrans.childCount; i++)
        {
            if (weaponTrans.GetChild(i).GetComponent<Weapon>().weaponSlotIndex == index)
            {
                weaponTrans.GetChild(i).GetComponent<Weapon>().Load(true);
            }
        }
    }

    /// <summary>
    /// Moves the selected weapon to slot index. Only weapon mode with a valid selection gets past
    /// the guard. Turrets must have enough free space, for example free 2 against weapon space 4
    /// gives a warning. Slots without a turret are not checked.
    /// </summary>
    public void ChangeWeaponSlot(sbyte index)
    {
        if (selSlotIndex < 0 || gearMode != 0 || selItemIndex < 0 || ss.shipData.weapons.Count == 0)
        {
            return;
        }

        EquipedWeapon ew = ss.shipData.weapons[selItemIndex];
        if (ew != null)
        {
            Transform targetSlot = Player.transform.Find("WeaponSlots").GetChild(index);
            WeaponTurret wt = targetSlot.GetComponent<WeaponTurret>();
            TWeapon tWeapon = GameData.data.weaponList[ew.weaponIndex];

            if (wt != null && wt.GetFreeSpace() < tWeapon.space)
            {
                ipc.ShowWarning(Lang.Get(6, 48), 1, true); //Not enough space in turret
                return;
            }

            // The data is updated first. The matching live Weapon objects are then pointed at the
            // new slot and reloaded, so nothing needs reinstalling.
            ew.slotIndex = index;


            audioS.PlayOneShot(weaponSlotSelectSound, SoundSys.SFXvolume);

            for (int i = 0; i < weaponTrans.childCount; i++)
            {
                if (weaponTrans.GetChild(i).GetComponent<Weapon>().equipedWeaponDataIndex == selItemIndex)
                {
                    weaponTrans.GetChild(i).GetComponent<Weapon>().weaponSlot = targetSlot;
                    weaponTrans.GetChild(i).GetComponent<Weapon>().weaponSlotIndex = index;

                    if (wt != null)
                    {
                        weaponTrans.GetChild(i).GetComponent<Weapon>().turretMounted = wt.turretIndex;
                    }
                    else
                    {
                        // -1 marks a weapon that is not on a turret.
                        weaponTrans.GetChild(i).GetComponent<Weapon>().turretMounted = -1;
                    }

                    weaponTrans.GetChild(i).GetComponent<Weapon>().Load(true);
                }
            }

            DeselectWeaponSlots();
            reselectOnReload = true;

            LoadData(false);

            // Lights the select child of the target marker so the new slot shows as selected.
            shipWeaponSlots.transform.GetChild(index).GetChild(0).GetChild(0).gameObject.SetActive(true); //Button select

            UpdateWeaponSlotsCapacity();
            SelectItem(selItemType, selItemIndex, selSlotIndex, false, false);
        }
    }

    /// <summary>
    /// Applies the key chosen in the input panel to the selection. It updates the stored data,
    /// every live active equipment entry with the same ID and rarity, and the row's key label,
    /// without a full list rebuild. Weapons are reinstalled so their fire keys refresh.
    /// </summary>
    public void SetItemKey(KeyCode key)
    {
        if (selectedIsBuiltInEquipment)
        {
            BuiltInEquipmentData bieq = ss.shipData.GetBuiltInEquipmentData(selItemIndex);

            bieq.key = key;

            if (ss.activeEquips != null)
            {
                for (int i = 0; i < ss.activeEquips.Count; i++)
                {
                    if (ss.activeEquips[i].id == selItemIndex && ss.activeEquips[i].rarity == bieq.rarity)
                    {
                        ss.activeEquips[i].key = key;
                    }
                }
            }

            itemPanel.GetChild(selSlotIndex).transform.GetChild(0).Find("ButtonName").GetComponent<Text>().text = PChar.ModifyKey(key.ToString());

            return;
        }

        if (selItemType == 1)
        {
            ss.shipData.weapons[selItemIndex].key = key;
            Player.GetComponent<PlayerControl>().InstallWeapons();

            itemPanel.GetChild(selSlotIndex).transform.GetChild(0).Find("ButtonName").GetComponent<Text>().text = PChar.ModifyKey(key.ToString());
        }
        if (selItemType == 2)
        {
            int eqIndex = ss.shipData.equipments[selItemIndex].equipmentID;
            int rarity = ss.shipData.equipments[selItemIndex].rarity;
            ss.shipData.equipments[selItemIndex].buttonCode = key;

            if (ss.activeEquips != null)
            {
                for (int i = 0; i < ss.activeEquips.Count; i++)
                {
                    if (ss.activeEquips[i].id == eqIndex && ss.activeEquips[i].rarity == rarity)
                    {
                        ss.activeEquips[i].key = key;
                    }
                }
            }

            itemPanel.GetChild(selSlotIndex).transform.GetChild(0).Find("ButtonName").GetComponent<Text>().text = PChar.ModifyKey(key.ToString());
        }
    }

    /// <summary>
    /// Opens the key input panel, titled with the selected item's name. SetItemKey receives the
    /// result.
    /// </summary>
    public void ChangeItemKey()
    {
        if (selSlotIndex < 0)
        {
            return;
        }

        if (selectedIsBuiltInEquipment)
        {
            string name = EquipmentDB.GetEquipment(selItemIndex).equipName;
            eic.ShowInputPanel(name, 1);
            return;
        }

        if (selItemType == 1)
        {
            int windex = ss.shipData.weapons[selItemIndex].weaponIndex;
            string name = GameData.data.weaponList[windex].name;
            eic.ShowInputPanel(name, 1);
        }

        if (selItemType == 2)
        {
            string name = EquipmentDB.GetEquipment(ss.shipData.equipments[selItemIndex].equipmentID).equipName;
            eic.ShowInputPanel(name, 1);
        }
    }

    public void ChangeWeaponDelay()
    {
        if (selSlotIndex < 0)
        {
            return;
        }

        if (selItemType == 1)
        {
            // A left click pressed this frame steps the delay forward. Any other trigger steps it
            // back. Weapons are reinstalled so the new delay applies.
            float delay = ss.shipData.weapons[selItemIndex].SetNextDelayTime(Input.GetMouseButtonDown(0) ? 1 : -1);
            Player.GetComponent<PlayerControl>().InstallWeapons();

            if (delay > 0) //Automatic
            {
                equipGO.Find("TextDelay").GetComponent<Text>().text = Lang.Get(0, 186) + ": " + ColorSys.cyan + "<b>" + delay.ToString("0.0#") + "</b></color>";
            }
            else //delay = 0 //Automatic med
            {
                equipGO.Find("TextDelay").GetComponent<Text>().text = Lang.Get(0, 186) + ": " + ColorSys.mediumGray + "<b>" + Lang.Get(0, 188) + "</b></color>";
            }
        }
    }

    /// <summary>
    /// Removes everything in the current tab into storage, under the same in-flight rule as
    /// RemoveItem. An empty list returns before the refresh and the sound. The weapon and crew
    /// lists are cleared after storing.
    /// </summary>
    public void RemoveAllItems()
    {
        if (!Inventory.instance.inStation && GameData.data.difficulty == 1)
        {
            InfoPanelControl.inst.ShowWarning(Lang.Get(6, 105), 4); //Can't remove crew while flying
            return;
        }

        SpaceShipData ssData = ss.shipData;

        reselectOnReload = false;

        if (gearMode == 0) // weapons
        {
            if (ssData.weapons.Count == 0)
            {
                return;
            }

            for (int i = 0; i < ssData.weapons.Count; i++)
            {
                cs.StoreItem(1, ssData.weapons[i].weaponIndex, ssData.weapons[i].rarity, 1, 0, -3, -1); //-3 stands for the weapon section
            }

            ssData.weapons.Clear();

            Player.GetComponent<PlayerControl>().InstallWeapons();
        }

        if (gearMode == 1)
        {
            if (ssData.equipments.Count == 0)
            {
                return;
            }

            // Only non-permanent equipment is stored and removed. The i-- after RemoveAt keeps the
            // loop on the element that shifted down. Example: [A permanent, B, C] removes B at i
            // 1, steps back to 0, and then removes C at the new index 1.
            for (int i = 0; i < ssData.equipments.Count; i++)
            {
                if (ssData.equipments[i].AsEquipment.permanent == false)
                {
                    cs.StoreItem(2, ssData.equipments[i].equipmentID, ssData.equipments[i].rarity, ssData.equipments[i].qnt, 0, -4, -1);
                    ssData.equipments.RemoveAt(i);
                    i--;
                }
            }
        }

        if (gearMode == 2) //crew
        {
            if (ssData.members.Count == 0)
            {
                return;
            }

            for (int i = 0; i < ssData.members.Count; i++)
            {
                CrewMember cm = CrewDB.GetCrewMember(ssData.members[i].crewMemberID);

                // Crew go to the current station's list when docked, otherwise to -1.
                int station = -1;

                if (inventory.currStation != null)
                {
                    station = inventory.currStation.id;
                }

                cs.StoreItem(5, cm.id, cm.rarity, 1, 0, station, -1);
            }

            ssData.members.Clear();
        }

        Player.GetComponent<PlayerControl>().CalculateShip(true);

        LoadData(false);
        cs.SortEverything();
        inventory.SwitchCargoMode(gearMode < 2 ? 0 : 1);

        inventory.DeselectItems();
        ShowShipInfo(false);

        SoundSys.PlaySound(11, true);
    }

    /// <summary>
    /// Removes the selected item into cargo or station storage and rebuilds the list. Weapons and
    /// equipment fall back to the shipyard lists when cargo lacks space while docked, and warn when
    /// in flight. Equipment needs full hull HP and must not be permanent. Crew need a station or
    /// one free crew space.
    /// </summary>
    public void RemoveItem()
    {
        // 1 - weapons, 2 - equip, 5 - crew
        bool removeChanges = Inventory.instance.inStation || GameData.data.difficulty != 1;

        if (selItemType <= 2 && !removeChanges) // can't remove 
        {
            InfoPanelControl.inst.ShowWarning(Lang.Get(6, 105), 4); //Can't remove crew while flying
            return;
        }

        if (selSlotIndex < 0)
        {
            return;
        }

        reselectOnReload = false;

        if (selItemType == 1)
        {
            EquipedWeapon ew = ss.shipData.weapons[selItemIndex];
            int weaponIndex = ew.weaponIndex;
            TWeapon tWeapon = GameData.data.weaponList[weaponIndex];

            //-1 normal
            //-2 sold item
            //-3 shipyard list (weap)
            //-4 shipyard list (equip)
            //-5 shipyard list (crew)            
            int list = -1;
            // Example: free space 2 against weapon space 4 sends the weapon to list -3 when
            // docked, and shows a warning otherwise.
            if (cs.FreeSpace() < tWeapon.space)
            {
                if (inventory.currStation != null)
                {
                    list = -3;
                }
                else
                {
                    ipc.ShowWarning(Lang.Get(6, 35), 1, true);
                    return;
                }
            }

            cs.StoreItem(1, weaponIndex, ew.rarity, 1, 0, list, -1);

            ss.shipData.weapons.RemoveAt(selItemIndex);
            Player.GetComponent<PlayerControl>().InstallWeapons();

            LoadData(true);
        }

        if (selItemType == 2)
        {
            // Equipment can only be removed at full hull HP.
            if (ss.currHP < ss.baseHP)
            {
                ipc.ShowWarning(Lang.Get(6, 40), 1, true);
                return;
            }

            InstalledEquipment ie = ss.shipData.equipments[selItemIndex];

            Equipment equip = ie.AsEquipment;

            if (equip.permanent)
            {
                ipc.ShowWarning(Lang.Get(5, 416), 1, true); // Can't remove this component
                return;
            }

            int list = -1;
            if (cs.FreeSpace() < equip.space)
            {
                if (inventory.currStation != null)
                {
                    list = -4;
                }
                else
                {
                    ipc.ShowWarning(Lang.Get(6, 35), 1, true);
                    return;
                }
            }

            cs.StoreItem(2, ie.equipmentID, ie.rarity, 1, 0, list, -1);

            // A stack loses one unit and keeps its row, so it is selected again. Removing the last
            // unit drops the entry and sorts the list, so no reselection follows.
            if (ie.qnt > 1)
            {
                ie.qnt--;
                LoadData(false);
                SelectItem(selItemType, selItemIndex, selSlotIndex, false, true);
            }
            else
            {
                ss.shipData.equipments.RemoveAt(selItemIndex);
                ss.shipData.SortEquipments();
                LoadData(false);
            }

            if (equip.activated && equip.activeEquipmentIndex >= 0)
            {
                ss.changeActiveEquipment = true;
            }

            Player.GetComponent<PlayerControl>().CalculateShip(true);
            ss.VerifyShipCargoAndEquipment();
        }

        if (selItemType == 5)
        {
            CrewMember cm = CrewDB.GetCrewMember(ss.shipData.members[selItemIndex].crewMemberID);

            //-1 normal
            //-2 sold item
            //-3 shipyard list (weap)
            //-4 shipyard list (equip)
            //-5 shipyard list (crew)            
            int list;
            // When docked, the crew member goes to the station's list by station ID. In flight it
            // needs at least one free space in cargo.
            if (inventory.currStation != null)
            {
                list = inventory.currStation.id;
            }
            else if (cs.FreeSpace(true) >= 1)
            {
                list = -1;
            }
            else
            {
                ipc.ShowWarning(Lang.Get(6, 35), 1, true);
                return;
            }

            cs.StoreItem(5, cm.id, cm.rarity, 1, 0, list, -1);

            // After the crew member leaves, weapons are reinstalled so manned weapons update.
            ss.crew.RemoveCrewMember(cm.id);

            Player.GetComponent<PlayerControl>().CalculateShip(false);
            Player.GetComponent<PlayerControl>().InstallWeapons();

            LoadData(true);
        }

        cs.SortEverything();
        // The inventory opens on cargo mode 0 for weapons and equipment, and 1 for crew.
        inventory.SwitchCargoMode(selItemType < 5 ? 0 : 1);

        inventory.DeselectItems();
        ShowShipInfo(false);

        SoundSys.PlaySound(20, true);

    }

    public void Open(int mode)
    {
        // Mode 1 shows the close button and background and opens the inventory in mode 1. Any
        // other mode hides both, opens inventory mode 2, and shows the remove-all button.
        if (mode == 1) //refit mode
        {
            shipInfoGO.transform.Find("BtnClose").gameObject.SetActive(true);
            shipInfoGO.GetComponent<Image>().enabled = true;
            inventory.Open(1);
            equipGO.Find("BtnRemoveAll").gameObject.SetActive(false);
        }
        else // "consultation" mode
        {
            shipInfoGO.transform.Find("BtnClose").gameObject.SetActive(false);
            shipInfoGO.GetComponent<Image>().enabled = false;
            inventory.Open(2);
            equipGO.Find("BtnRemoveAll").gameObject.SetActive(true);
        }

        shipInfoGO.SetActive(true);
        // Sets up player controls and the minimap with fixed arguments, and LoadData(true) queues
        // the marker rebuild.
        Player.GetComponent<PlayerControl>().BlockControls(false);
        GameObject.FindGameObjectWithTag("SecondaryCamera").GetComponent<MinimapControl>().status = 1;
        GameObject.FindGameObjectWithTag("SecondaryCamera").GetComponent<MinimapControl>().UpdateMap(true, false);

        LoadData(true);

        itemMainPanel.SetActive(true);
        ShowShipInfo(false);

        // The vertical position depends on whether the docking panel is open.
        AdjustPosition();
    }

    public void AdjustPosition()
    {
        Vector3 pos = transform.localPosition;

        if (stationDocking.activeSelf)
        {
            // The panel sits 87.5 units lower while the docking panel is visible, and at 0
            // otherwise.
            pos.y = -87.5f;
        }
        else
        {
            pos.y = 0;
        }

        transform.localPosition = pos;
    }

    /// <summary>
    /// Hides the panel and its helper windows. Only when blockRelease is true does it give controls
    /// back and end fleet editing, which restores the player's ship data.
    /// </summary>
    public void Close(bool blockRelease)
    {
        DeactivateTooltip();

        shipInfoGO.SetActive(false);

        inventory.Close();
        lootfilterControl.Close();
        shipDataScreen.SetActive(false);

        GameManager.instance.Hide3DShipImage();
        // Cleared so a marker rebuild still counting down cannot select an item after closing.
        reselectOnReload = false;
        InputDialog.inst.Close();
        CrewAssignDialog.inst.Close();

        if (blockRelease)
        {
            Player.GetComponent<PlayerControl>().ReleaseControls(true);
            SideInfo.SetNormal();
            StopEditingFleetShip();
        }

        AdjustPosition();
    }

    /// <summary>
    /// Opening from the toggle always uses mode 1, and closing always releases controls.
    /// </summary>
    public void OpenClose()
    {
        if (!shipInfoGO.activeSelf)
        {
            Open(1);
        }
        else
        {
            Close(true);
        }
    }

    public void ShowShipModel()
    {
        string s = ShipDB.GetModelString(shipModel.data.id, shipModel.data, false, true, ss.shipData); //Show crew
        tooltip.sprite = null;
        tooltip.showExtras = false;
        tooltip.showImageText = false;
        tooltip.ShowItem(s, true, true);
    }

    /// <summary>
    /// Hides each row's selection image (the first child of its button) and every action button.
    /// The select methods then turn back on only what applies. Markers also stop blinking.
    /// </summary>
    void DeselectItems()
    {
        for (int i = 0; i < itemPanel.childCount; i++)
        {
            itemPanel.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
        }

        DeselectWeaponSlots();

        equipGO.Find("TextDelay").GetComponent<Text>().text = "";

        equipGO.Find("BtnChangeDelay").gameObject.SetActive(false);
        equipGO.Find("BtnChangeKey").gameObject.SetActive(false);
        equipGO.Find("BtnUpgrade").gameObject.SetActive(false); //Tier upgrade
        
        equipGO.Find("BtnSetup").gameObject.SetActive(false); // Loot filer
        equipGO.Find("BtnRemove").gameObject.SetActive(false);
        equipGO.Find("BtnSetControl").gameObject.SetActive(false);
        equipGO.Find("BtnSetControlAll").gameObject.SetActive(false);
    }

    void DeselectWeaponSlots()
    {
        for (int i = 0; i < shipWeaponSlots.transform.childCount; i++)
        {
            shipWeaponSlots.transform.GetChild(i).GetComponent<WeaponPlaceSlot>().StopBlink();
        }
    }

    /// <summary>
    /// Builds the tooltip for a built-in equipment row from the ship's record for that equipment
    /// ID. The leading spaces make room for the icon and are dropped when there is no sprite.
    /// </summary>
    public void ActivateTooltipBuiltInEquipment(int equipmentID)
    {
        BuiltInEquipmentData ie = ss.shipData.GetBuiltInEquipmentData(equipmentID);

        Equipment eq = EquipmentDB.GetEquipment(equipmentID);

        string s = EquipmentDB.GetEquipmentString(eq.id, ie.rarity, (int)shipModel.data.shipClass, false); // Don't show pos/neg

        tooltip.sprite = eq.sprite;
        string tabSpace = "               ";

        if (tooltip.sprite == null)
        {
            tabSpace = "";
        }

        tooltip.ShowItem(tabSpace + s, false, false);
    }

    /// <summary>
    /// Shows the tooltip for a row by type: 0 seat headers with tutorial text, 1 weapons with
    /// turret mods, 2 equipment, 5 crew, and -2 the fleet captain. Header rows of type -1 match no
    /// branch and show nothing.
    /// </summary>
    public void ActivateTooltip(int itemType, int itemIndex, int slotIndex)
    {
        tooltip.showExtras = false;
        tooltip.showImageText = false;

        //Spacer
        string s = "";

        if (itemType == 0)
        {
            s = "<b>" + ColorSys.silver + Tutorial.GetTitle(itemIndex) + "</color></b>";

            // Seat header indices 50 to 53 map to efficiency slots 0 to 3, so 51 reads
            // efficiency[1].
            if (itemIndex >= 50 && itemIndex <= 53)
            {
                float gunnerEfficiency = ss.crew.efficiency[itemIndex - 50] * 100f;

                string extraColor = ColorSys.GetCrewEfficiencyColor(Mathf.RoundToInt(gunnerEfficiency));

                s += " (" + Lang.Get(23, 79) + ": " + extraColor + "<b>" + gunnerEfficiency.ToString("0.#") + "%</b></color>)";
            }

            s += "\n\n" + Tutorial.GetText(itemIndex, ColorSys.infoText2);

            tooltip.sprite = null;
            tooltip.ShowItem(s ?? "", false, false);
        }

        //Weapons
        if (itemType == 1)
        {
            EquipedWeapon ew = ss.shipData.weapons[itemIndex];
            TWeapon wp = GameData.data.weaponList[ew.weaponIndex];
            WeaponStatsModifier weaponMods = null;

            //Get turret mods
            WeaponTurret wt = ss.weaponSlots.GetChild(ew.slotIndex).GetComponent<WeaponTurret>();

            if (wt != null)
            {
                weaponMods = wt.weaponMods;
            }

            if (ew != null)
            {
                s = TWeapon.GetWeaponString(GameData.data.weaponList[ew.weaponIndex], ew.rarity, true, false, ss, weaponMods, false);
                tooltip.sprite = ObjManager.GetSprite("Sprites/" + wp.spriteName);

                string tabSpace = "               ";

                if (tooltip.sprite == null)
                {
                    tabSpace = "";
                }

                tooltip.ShowItem(tabSpace + s, false, false);

                // Extra lines show the weapon's space and type under the main text.
                string extraInfo = ColorSys.gray + Lang.Get(5, 151) + ": </color><b>" + wp.space + "</b>"; //Space
                tooltip.ShowExtras(extraInfo, wp.GetWeaponType(ColorSys.infoText2), "\n\n");
            }
        }

        //Equipments
        if (itemType == 2)
        {
            InstalledEquipment ie = ss.shipData.equipments[itemIndex];

            if (ie != null)
            {
                Equipment eq = EquipmentDB.GetEquipment(ie.equipmentID);

                s = EquipmentDB.GetEquipmentString(eq.id, ie.rarity, (int)shipModel.data.shipClass, false);

                tooltip.sprite = eq.sprite;
                string tabSpace = "               ";

                if (tooltip.sprite == null)
                {
                    tabSpace = "";
                }

                tooltip.ShowItem(tabSpace + s, false, false);

                tooltip.ShowExtras("", eq.GetEquipmentType(ColorSys.infoText2), "\n");
            }
        }

        //Crew
        if (itemType == 5)
        {
            AssignedCrewMember cm = ss.shipData.members[itemIndex];

            if (cm != null)
            {
                CrewMember c = CrewDB.GetCrewMember(cm.crewMemberID);
                s = c.GetString(cm.position, ss);

                tooltip.sprite = c.aiChar.GetImage();
                string tabSpace = "               ";

                if (tooltip.sprite == null)
                {
                    tabSpace = "";
                }

                tooltip.ShowItem(tabSpace + s, false, false);

                // Crew tooltips always trigger tutorial 48, then 47 for members with a gunner
                // skill rank of 0 or more, and 46 otherwise.
                PChar.ShowTutorial(48);

                if (c.GetSkillRank(CrewPosition.Gunner) >= 0)
                {
                    PChar.ShowTutorial(47);
                }
                else
                {
                    PChar.ShowTutorial(46);
                }
            }
        }

        //Captain fleet ship
        if (itemType == -2 && editingFleetShip != null && editingFleetShip is PlayerFleetMember)
        {
            CrewMember c = CrewDB.GetCrewMember(((PlayerFleetMember)editingFleetShip).crewMemberID);

            s = c.GetString(CrewPosition.Captain, ss);

            tooltip.sprite = c.aiChar.GetImage();
            string tabSpace = "               ";

            if (tooltip.sprite == null)
            {
                tabSpace = "";
            }

            tooltip.ShowItem(tabSpace + s, false, false);
        }
    }

    public void DeactivateTooltip()
    {
        // Each tooltip is checked for null separately, so a missing reference does not stop the
        // other from hiding.
        if (tooltip != null)
            tooltip.gameObject.SetActive(false);

        if (tooltip2 != null)
            tooltip2.gameObject.SetActive(false);
    }
}
