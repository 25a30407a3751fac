/*
 * Drives the fleet panel and the orders the player gives to mercenary ships. LoadData fills a pool
 * of slot objects under the content transform in four groups: the live ships in pc.mercenaries,
 * then hangar-docked, station-docked and away members. Open, Close and Refresh decide visibility
 * and keep the open state in GameData.data.fleetControlPanel. The order methods push targets,
 * hold-fire, docking and follow distances into each AIMercenary, while LaunchFleet, CleanFleetSlot
 * and UnloadFleetCargo work through the slots. Hint and tooltip helpers block player controls on
 * mouse enter and release them on leave.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Rewired;

public class FleetControl : MonoBehaviour
{
    public GameObject slotObj;
    public FleetBehaviorControl behaviorControl;
    [HideInInspector] public static FleetControl instance;
    public PlayerControl pc;

    private GameObject mainPanel;
    private GameObject hintPanel;
    private Transform shipsTrans;

    private Image BG;
    private Tooltip tooltip;

    private Text titleText;
    private Text btnDistanceText;
    private Text hintPanelText;

    private DockingUI dockingUI;
    private CargoSystem playerCS;
    private Player player;

    /// <summary>
    /// Looked up on every access; it is null when the player ship has no CarrierControl, so callers
    /// test it before use.
    /// </summary>
    public CarrierControl carrierControl
    {
        get { return pc.GetComponent<CarrierControl>(); }
    }

    /// <summary>
    /// Guards the fleet-wide orders: a player control must exist and the fleet size must be above
    /// zero.
    /// </summary>
    private bool ValidateFleet
    {
        get { return pc != null && PChar.Char.GetFleetSize > 0; }
    }

    void Awake()
    {
        instance = this;
        mainPanel =         transform.Find("Panel").gameObject;
        behaviorControl =   transform.Find("Behavior").GetComponent<FleetBehaviorControl>();
        titleText =         mainPanel.transform.Find("Title").GetComponent<Text>();

        hintPanel =         transform.Find("HintPanel").gameObject;
        hintPanelText =     hintPanel.transform.Find("Text").GetComponent<Text>();

        btnDistanceText =   mainPanel.transform.Find("Buttons").Find("BtnDistance").Find("Text").GetComponent<Text>();

        shipsTrans =        mainPanel.transform.Find("Panel").Find("Content");
        BG =                mainPanel.transform.Find("BG").GetComponent<Image>();

        tooltip =           transform.parent.Find("Tooltip").GetComponent<Tooltip>();

        pc =                GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
        dockingUI =         transform.parent.transform.Find("StationDocking").GetComponent<DockingUI>();
        playerCS =          GameObject.FindGameObjectWithTag("Player").GetComponent<CargoSystem>();

        SetBGTransparency(SetupControl.uiTransparency);
        player = ReInput.players.GetPlayer(0);

        // Every panel starts hidden; only Open or Refresh shows the main panel.
        mainPanel.SetActive(false);
        hintPanel.SetActive(false);
        behaviorControl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the list with one running index i across all four groups, reusing existing slot
    /// children by index and instantiating only when i reaches childCount. Example: 2 live ships, 1
    /// hangar-docked, 0 station-docked and 1 away give i = 4, a content height of 120, and every
    /// child from index 4 on hidden.
    /// </summary>
    private void LoadData()
    {
        // Main fleet
        titleText.text = Lang.Get(23, 90) + " (" + PChar.Char.mercenaries.Count + ")";
        btnDistanceText.text = GameData.data.fleetDistanceFromBoss.ToString("0");

        int i = 0;
        for (; i < pc.mercenaries.Count; i++)
        {
            GameObject go = (i >= shipsTrans.childCount)
                ? Instantiate(slotObj, shipsTrans)
                : shipsTrans.GetChild(i).gameObject;
            // Live ships get their object and a null character; the other groups get the reverse.
            go.GetComponent<FleetMemberSlot>().Setup(pc.mercenaries[i], null);
            go.SetActive(true);
        }

        // Hangar docked
        List<AIMercenaryCharacter> aiList = PChar.Char.GetHangarDockedAIFleetMembers();
        for (int j = 0; j < aiList.Count; j++)
        {
            GameObject go = (i >= shipsTrans.childCount)
                ? Instantiate(slotObj, shipsTrans)
                : shipsTrans.GetChild(i).gameObject;
            go.GetComponent<FleetMemberSlot>().Setup(null, aiList[j]);
            go.SetActive(true);
            i++;
        }

        // Station docked
        aiList = PChar.Char.GetStationDockedAIFleetMembers();
        for (int j = 0; j < aiList.Count; j++)
        {
            GameObject go = (i >= shipsTrans.childCount)
                ? Instantiate(slotObj, shipsTrans)
                : shipsTrans.GetChild(i).gameObject;
            go.GetComponent<FleetMemberSlot>().Setup(null, aiList[j]);
            go.SetActive(true);
            i++;
        }

        // Away
        aiList = PChar.Char.GetAwayAIFleetMembers();
        for (int j = 0; j < aiList.Count; j++)
        {
            GameObject go = (i >= shipsTrans.childCount)
                ? Instantiate(slotObj, shipsTrans)
                : shipsTrans.GetChild(i).gameObject;
            go.GetComponent<FleetMemberSlot>().Setup(null, aiList[j]);
            go.SetActive(true);
            i++;
        }

        // Shrinking
        Vector2 vec = new Vector2(shipsTrans.GetComponent<RectTransform>().sizeDelta.x, i * 30);
        shipsTrans.GetComponent<RectTransform>().sizeDelta = vec;

        // Hide others
        for (; i < shipsTrans.childCount; i++)
        {
            shipsTrans.GetChild(i).gameObject.SetActive(false);
        }

        SetBGTransparency(SetupControl.uiTransparency);
        SetUIScale(SetupControl.uiScale);
    }

    /// <summary>
    /// A forced close is used when no mercenaries remain, so the saved open flag survives.
    /// Otherwise the panel refreshes, and it shows only if it is already open or the flag is set.
    /// </summary>
    public void VerifyClose()
    {
        // If no fleet ship exists, close down.
        if (pc && PChar.Char.mercenaries.Count == 0)
        {
            Close(true);
            return;
        }
        Refresh(false);
    }

    public void OpenClose()
    {
        if (mainPanel.activeSelf)
            Close(false);
        else
            Open();
        DeactivateTooltip();
    }

    /// <summary>
    /// Does nothing while the minimap status is 2 or the galaxy map is active. Otherwise forceOpen
    /// or the saved flag can show a closed panel.
    /// </summary>
    public void Refresh(bool forceOpen)
    {
        if (MinimapControl.instance.status == 2 || GalaxyMap.instance.active)
            return;

        if (mainPanel.activeSelf || forceOpen || GameData.data.fleetControlPanel)
        {
            LoadData();
            mainPanel.SetActive(true);
        }
    }

    /// <summary>
    /// This parameterless overload exists so RefreshDelayed can call it by name through Invoke,
    /// which passes no arguments.
    /// </summary>
    public void Refresh()
    {
        Refresh(false);
    }

    public void RefreshDelayed()
    {
        Invoke("Refresh", 0.1f);
    }

    /// <summary>
    /// The flag is set even when the minimap or galaxy map keeps the panel hidden, so a later
    /// Refresh can show it.
    /// </summary>
    public void Open()
    {
        if (pc)
        {
            LoadData();
            GameData.data.fleetControlPanel = true;
            if (MinimapControl.instance.status < 2 && !GalaxyMap.instance.active)
                mainPanel.SetActive(true);
        }
    }

    public void VerifyOpen()
    {
        // If fleet and allowed to open, do so; else fail silently
        if (GameData.data.fleetControlPanel && PChar.Char.GetFleetSize > 0)
        {
            Open();
        }
    }

    public void Close(bool forced)
    {
        mainPanel.SetActive(false);
        // Only a close by the user with a non-empty fleet clears the flag. Forced closes and empty
        // fleets keep it, so VerifyOpen or Refresh can bring the panel back.
        if (!forced && GameData.data != null && PChar.Char.GetFleetSize > 0)
            GameData.data.fleetControlPanel = false;

        MouseLeave();
        hintPanel.SetActive(false);
        behaviorControl.Close();
    }

    public void SetBGTransparency(float alpha)
    {
        Color col = BG.color;
        // The setting is transparency, so it is inverted: 0.25 gives an alpha of 0.75.
        col.a = 1f - alpha;
        BG.color = col;
    }

    public void SetUIScale(float scale)
    {
        transform.localScale = Vector3.one * scale;
    }

    public void SelectShip(Transform trans)
    {
        pc.SetTarget(trans);
    }

    /// <summary>
    /// A left click adds 20 and any other press subtracts 20, wrapping within 20 to 120. Example:
    /// 120 plus 20 gives 140, which exceeds 120 and becomes 20; 20 minus 20 gives 0, which becomes
    /// 120.
    /// </summary>
    public void ButtonDistancePress()
    {
        int newDistance = GameData.data.fleetDistanceFromBoss;
        newDistance += Input.GetMouseButtonDown(0) ? 20 : -20;

        if (newDistance <= 0)
            newDistance = 120;
        if (newDistance > 120)
            newDistance = 20;

        GameData.data.fleetDistanceFromBoss = newDistance;
        UpdatePositions(newDistance);
        btnDistanceText.text = newDistance.ToString("0");
        SoundSys.PlaySound(13, true);
        // Redraws the mode 5 hint so it shows the new distance.
        MouseEnter(5);
    }

    /// <summary>
    /// Zero or a negative value falls back to the stored distance. Each ship's list index is passed
    /// along with the distance.
    /// </summary>
    public void UpdatePositions(int distance)
    {
        if (distance <= 0)
            distance = GameData.data.fleetDistanceFromBoss;

        for (int i = 0; i < pc.mercenaries.Count; i++)
        {
            pc.mercenaries[i].GetComponent<AIMercenary>().DefineFollowPosition(distance, i);
        }
    }

    public void LaunchFleet()
    {
        if (!ValidateFleet)
            return;

        // Goes through every slot child, including those LoadData has hidden.
        for (int i = 0; i < shipsTrans.childCount; i++)
        {
            shipsTrans.GetChild(i).GetComponent<FleetMemberSlot>().OrderLaunch(null);
        }
    }

    public void CleanFleetSlot(AIMercenaryCharacter aiMercToRemove)
    {
        if (!ValidateFleet)
            return;

        for (int i = 0; i < shipsTrans.childCount; i++)
        {
            FleetMemberSlot slot = shipsTrans.GetChild(i).GetComponent<FleetMemberSlot>();
            // Matches by reference and stops at the first slot found.
            if (slot.aiMercChar == aiMercToRemove)
            {
                slot.CleanData();
                return;
            }
        }
    }

    /// <summary>
    /// Each ship tries the carrier hangar first and a station in range second; a ship that gets
    /// neither only sets a flag. A single warning covers all such ships. forceDock includes ships
    /// whose behavior does not dock with the player.
    /// </summary>
    public void DockFleet(bool forceDock)
    {
        if (!ValidateFleet)
            return;

        CarrierControl cControl = pc.GetComponent<CarrierControl>();
        Station st = FindStationInTrigger();

        bool drop = false;
        for (int i = 0; i < pc.mercenaries.Count; i++)
        {
            AIMercenary ai = pc.mercenaries[i].GetComponent<AIMercenary>();
            if (!forceDock && !ai.Char.behavior.dockWhenPlayerDocks)
                continue;

            if (cControl && cControl.RequestHangarDocking(ai.aiMercChar))
            {
                ai.SetCarrierDocking(true);
            }
            else if (st != null)
            {
                ai.SetTargetDocking(st.dockingControl, DockAction.Dock);
            }
            else
            {
                drop = true;
            }
        }

        if (drop)
            InfoPanelControl.inst.ShowWarning(Lang.Get(5, 289), 1, false);
    }

    public void UnloadFleetCargo()
    {
        if (!ValidateFleet)
            return;

        // Unloading works only while the player is in a station.
        if (!Inventory.instance.inStation)
        {
            InfoPanelControl.inst.ShowWarning(Lang.Get(0, 385), 4, false);
            return;
        }

        Station station = Inventory.instance.currStation;
        int totalUnloaded = 0;

        for (int i = 0; i < shipsTrans.childCount; i++)
        {
            AIMercenaryCharacter aiMercChar = shipsTrans.GetChild(i).GetComponent<FleetMemberSlot>().aiMercChar;
            // Only ships in the carrier hangar or docked at this station are unloaded.
            if (!aiMercChar.hangarDocked && aiMercChar.dockedStationID != station.id)
                continue;

            List<CargoItem> cargo = aiMercChar.shipData.cargo;
            int unloaded = 0;
            for (int j = 0; j < cargo.Count; j++)
            {
                CargoItem item = cargo[j];
                // Skips items already assigned to a stock, item types 4 and above, ammo and drone
                // parts.
                if (item.stockStationID != -1 || item.itemType >= 4 || item.isAmmo || item.isDronePart)
                    continue;

                int stockID;
                // Chooses the destination stock: type 1 goes to -3 and type 2 to -4. Type 3 goes
                // to -2 if the item can be stashed, else to the station. Anything else goes to the
                // station.
                switch (item.itemType)
                {
                    case 1:
                        stockID = -3;
                        break;
                    case 2:
                        stockID = -4;
                        break;
                    case 3:
                        stockID = ItemDB.GetItem(item.itemID).canBeStashed ? -2 : station.id;
                        break;
                    default:
                        stockID = station.id;
                        break;
                }

                playerCS.StoreItem(item.itemType, item.itemID, item.rarity, item.qnt, item.pricePaid, stockID, -1, item.extraData);
                unloaded += item.qnt;
                cargo.RemoveAt(j);
                // Steps the index back after removal so the item that moved into slot j is checked
                // next. Example: with [A, B], removing A moves B to index 0, and j returns to 0.
                j--;
            }

            if (unloaded > 0)
                SideInfo.AddMsg(Lang.Get(0, 386, aiMercChar.CommanderName(12), unloaded));
            totalUnloaded += unloaded;
        }

        // Sorting, the sound and the inventory refresh happen once, and only if something was
        // moved.
        if (totalUnloaded > 0)
        {
            playerCS.SortEverything();
            SoundSys.PlaySound(11, true);
            CargoItem selectedItem = null;
            if (Inventory.instance.isOpen)
                selectedItem = Inventory.instance.GetSelectedItemIndex();
            Inventory.instance.RefreshIfOpen(selectedItem, true, false);
        }
    }

    public void OrderFire()
    {
        if (pc.target != null)
            OrderFire(pc.target);
    }

    /// <summary>
    /// Only ships with the attacker role respond. Hold-fire and return-to-boss are cleared, and the
    /// timers are zeroed before SetNewTarget. changeTargetTime is set to 5 after the call.
    /// </summary>
    public void OrderFire(Transform newTarget)
    {
        for (int i = 0; i < pc.mercenaries.Count; i++)
        {
            AIMercenary aiMerc = pc.mercenaries[i].GetComponent<AIMercenary>();
            if (aiMerc.aiMercChar.behavior.role != BehaviorDB.roleAttacker)
                continue;

            aiMerc.holdingFire = false;
            aiMerc.returningToBoss = false;
            aiMerc.NotAttackingTime = 0;
            aiMerc.changeTargetTime = 0;
            aiMerc.target = null;
            aiMerc.targetEntity = null;
            aiMerc.mainTarget = newTarget;
            aiMerc.SetNewTarget(newTarget, true);
            aiMerc.changeTargetTime = 5;
        }
    }

    /// <summary>
    /// Every ship loses its main target and gets HoldFire(10). Holding Shift also sets holdingFire,
    /// which nothing here clears except OrderFire.
    /// </summary>
    public void OrderHoldFire()
    {
        bool keepHolding = player.GetButton("Shift");
        for (int i = 0; i < pc.mercenaries.Count; i++)
        {
            AIMercenary aiMerc = pc.mercenaries[i].GetComponent<AIMercenary>();
            aiMerc.mainTarget = null;
            if (keepHolding)
                aiMerc.holdingFire = true;
            aiMerc.HoldFire(10);
        }
    }

    /// <summary>
    /// Redirects only attackers with no current target. mainTarget and hold-fire stay as they are,
    /// and SetNewTarget gets false where OrderFire passes true.
    /// </summary>
    public void OrderIdleShipsToAttackTarget(Transform newTarget)
    {
        if (pc == null)
            return;

        for (int i = 0; i < pc.mercenaries.Count; i++)
        {
            AIMercenary aiMerc = pc.mercenaries[i].GetComponent<AIMercenary>();
            if (aiMerc.aiMercChar.behavior.role != BehaviorDB.roleAttacker || aiMerc.target != null)
                continue;

            aiMerc.NotAttackingTime = 0;
            aiMerc.changeTargetTime = 0;
            aiMerc.target = null;
            aiMerc.targetEntity = null;
            aiMerc.SetNewTarget(newTarget, false);
            aiMerc.changeTargetTime = 5;
        }
    }

    /// <summary>
    /// Reads key-down states, so it acts only when called in the frame a ship's key goes down. Dead
    /// members are skipped.
    /// </summary>
    public void CheckFleetOrders()
    {
        List<AIMercenaryCharacter> aiMercList = PChar.Char.mercenaries;
        bool shipFlag = false;

        for (int i = 0; i < aiMercList.Count; i++)
        {
            if (!aiMercList[i].alive)
                continue;

            // Launch & Attack
            if (Input.GetKeyDown(aiMercList[i].behavior.launchAndTargetKey))
            {
                shipFlag = true;

                // Hangar-docked ships go to the carrier's launch queue. Active ships are
                // retargeted. Any other ship is warped in through its matching slot.
                if (carrierControl && aiMercList[i].hangarDocked)
                {
                    carrierControl.AddToLaunchQueue(aiMercList[i], pc.target);
                }
                else if (aiMercList[i].IsActive())
                {
                    AIMercenary ai = pc.GetMercenary(aiMercList[i]);
                    if (ai != null)
                    {
                        ai.NotAttackingTime = 0;
                        ai.target = null;
                        ai.targetEntity = null;
                        ai.mainTarget = pc.target;
                        ai.SetNewTarget(pc.target, true);
                    }
                }
                else
                {
                    for (int j = 0; j < shipsTrans.childCount; j++)
                    {
                        FleetMemberSlot slot = shipsTrans.GetChild(j).GetComponent<FleetMemberSlot>();
                        if (slot.aiMercChar == aiMercList[i])
                            slot.WarpInFromAnotherSector(pc.target);
                    }
                }
            }

            // Dock
            if (Input.GetKeyDown(aiMercList[i].behavior.dockKey) && aiMercList[i].IsActive())
            {
                AIMercenary aiMerc = pc.GetMercenary(aiMercList[i]);
                if (aiMerc != null && carrierControl && carrierControl.RequestHangarDocking(aiMercList[i]))
                {
                    aiMerc.SetCarrierDocking(true);
                }
            }
        }

        // Mark target as hostile; target gets forced to player hostility
        if (shipFlag && pc.target != null)
            pc.target.GetComponent<Entity>().ffSys.FlagHostileToPlayer(true);
    }

    public void OpenShipBehavior(AIMercenaryCharacter newAiMercChar, FleetMemberSlot newSlotControl)
    {
        behaviorControl.OpenClose(newAiMercChar, newSlotControl);
    }

    public void MouseEnter()
    {
        pc.BlockControls(true);
    }

    /// <summary>
    /// Builds a two-part hint for the given mode. Mode 2 and unlisted modes show empty text, but
    /// controls are still blocked.
    /// </summary>
    public void MouseEnter(int mode)
    {
        pc.BlockControls(true);
        string txt1 = "";
        string txt2 = "";

        if (mode == 0)
            txt1 = Lang.Get(5, 298);     // Set formation distance from boss ship

        if (mode == 1)
        {
            txt1 = Lang.Get(5, 299);     // Launch ships and attack boss target to active ships. Dock non-active ships.
            txt2 = Lang.Get(0, 431);
        }
        
        if (mode == 3)
            txt1 = Lang.Get(5, 294);     // Launch ships and make them attack the target assigned to them

        if (mode == 4)
        {
            txt1 = Lang.Get(5, 287);        // Dock Fleet ships
            Station station = FindStationInTrigger();

            if (station != null)
            {
                string stColor = FactionDB.GetRelationColor(PChar.GetRep(station.factionIndex));
                txt2 += Lang.Get(5, 288, "<b>" + stColor + station.stationName + "</color></b>");  // Available at: [station]
            }
            else
                txt2 += ColorSys.neutral + Lang.Get(5, 289) + "</color>";  // "Not in the docking area of a base"
        }

        if (mode == 5)
        {
            txt1 = Lang.Get(5, 285);   // Set ships formation distance
            txt2 = Lang.Get(5, 286) + ": <b>" + GameData.data.fleetDistanceFromBoss + "</b>";
        }

        if (mode == 6)
        {
            txt1 = Lang.Get(0, 383);     // Bring back ships in the fleet to your location and unload their cargo.
            txt2 = Lang.Get(0, 384);     // Can be done only when in a station.
        }

        ShowHint(ColorSys.infoText3 + "<size=16>" + txt1 + "</size></color>\n\n" + txt2);
    }

    /// <summary>
    /// Returns the station from dockingUI only while the player is in station range; otherwise it
    /// returns null.
    /// </summary>
    public Station FindStationInTrigger()
    {
        if (pc && pc.inStationRange)
            return dockingUI.station;
        else
            return null;
    }

    /// <summary>
    /// Pairs with MouseEnter to release the controls it blocked.
    /// </summary>
    public void MouseLeave()
    {
        pc.ReleaseControls(false);
        hintPanel.SetActive(false);
        DeactivateTooltip();
    }

    public void ShowHint(string str)
    {
        hintPanelText.GetComponent<Text>().text = str;
        hintPanel.SetActive(true);
    }

    public void ActivateTooltip(string str, Sprite img)
    {
        tooltip.showExtras = false;
        tooltip.showImageText = false;
        tooltip.sprite = img;
        // The leading spaces are kept only when a sprite is set.
        string imgTxt = "               ";
        if (tooltip.sprite == null)
            imgTxt = "";

        tooltip.ShowItem(imgTxt + str, false, false);
    }

    public void DeactivateTooltip()
    {
        if (tooltip != null)
            tooltip.gameObject.SetActive(false);
        hintPanel.SetActive(false);
    }
}
