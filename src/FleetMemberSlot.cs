/*
 * One row of the fleet list that mirrors a single AI mercenary and issues launch, dock, refit and
 * role commands for it. Setup binds the row either to a spawned ship (mercTrans given) or to a
 * character with no ship, and whether aiSS and aiMercControl are set afterwards decides which
 * bars, buttons and status text appear. While the character is alive, Update redraws the bars
 * every 0.1 s. Once it dies, the row hides itself and calls FleetControl.VerifyClose. The hover
 * handlers fill a hint panel and a cargo tooltip and pair FleetControl's MouseEnter with
 * MouseLeave.
 */
using UnityEngine;
using UnityEngine.UI;

public class FleetMemberSlot : MonoBehaviour
{
    /// <summary>
    /// Non-null only when Setup received a ship transform. UpdateButtons, OrderDock, SelectShip and
    /// ChangeRole branch on this.
    /// </summary>
    public AIMercenary aiMercControl;
    public SpaceShip aiSS;
    [HideInInspector]
    public AIMercenaryCharacter aiMercChar;

    GameObject HPBar, HPBg, SPBar, ENBar, silverStar, goldStar, hintPanel, btnRefit, tooltipGO;

    Transform btnLaunchDock, btnRole;
    Text nameText, levelText, HPText, SPText, ENText, hintPanelText, statusText, tooltipText;
	Image shipImage, cargoIndicator, cargoIndicatorBG;
	FleetControl fleetControl;
    CargoSystem aiCS;

    /// <summary>
    /// Seconds left until the next bar refresh. Setup sets it to zero so the first Update redraws
    /// at once.
    /// </summary>
    float count;

    void Validate()
    {
        // nameText acts as the "already resolved" flag. FleetControl is looked up four parents up,
        // so the row must stay at that depth in the hierarchy. Tooltip, hint panel and refit
        // button start hidden.
        if (nameText == null)
        {
            nameText = transform.Find("Name").GetComponent<Text>();
            statusText = transform.Find("Status").GetComponent<Text>();
            btnLaunchDock = transform.Find("BtnLaunchDock");
            levelText = transform.Find("Level").GetComponent<Text>();
            shipImage = transform.Find("ShipPortrait").Find("Mask").Find("Image").GetComponent<Image>();
            btnRole = transform.Find("BtnRole");
            btnRefit = transform.Find("BtnRefit").gameObject;
            silverStar = transform.Find("SilverStar").gameObject;
            goldStar = transform.Find("GoldStar").gameObject;
            cargoIndicator = transform.Find("CargoIndicator").GetComponent<Image>();
            cargoIndicatorBG = transform.Find("CargoIndicatorBG").GetComponent<Image>();

            HPBar = transform.Find("Bars").Find("HPBar").gameObject;
            HPBg = transform.Find("Bars").Find("HPBg").gameObject;
            HPText = transform.Find("Bars").Find("HPText").GetComponent<Text>();
            SPBar = transform.Find("Bars").Find("SPBar").gameObject;
            SPText = transform.Find("Bars").Find("SPText").GetComponent<Text>();
            ENBar = transform.Find("Bars").Find("ENBar").gameObject;
            ENText = transform.Find("Bars").Find("ENText").GetComponent<Text>();

            hintPanel = transform.Find("HintPanel").gameObject;
            hintPanelText = hintPanel.transform.Find("Text").GetComponent<Text>();
            fleetControl = transform.parent.parent.parent.parent.GetComponent <FleetControl>();

            tooltipGO = transform.Find("Tooltip").gameObject;
            tooltipText = tooltipGO.transform.Find("Text").GetComponent<Text>();
            tooltipGO.SetActive(false);

            hintPanel.SetActive(false);
            btnRefit.SetActive(false);
        }
    }
    void Update()
    {
        if (aiMercChar.alive)
        {
            count -= Time.deltaTime;
            if (count <= 0)
            {
                UpdateBars();
                count = 0.1f;
            }
        }
        else
        {
            // Hide deactivates this object, so Update stops running until the row is activated
            // again.
            Hide();
        }
    }
    public void CleanData()
    {
        // Clears every member reference. Update reads aiMercChar.alive, so the row must stay
        // inactive until Setup binds it again.
        aiMercControl = null;
        aiMercChar = null;
        aiSS = null;
        aiCS = null;
        hintPanel.SetActive(false);
    }
    void Hide()
    {
        gameObject.SetActive(false);
        hintPanel.SetActive(false);
        tooltipGO.SetActive(false);
        fleetControl.VerifyClose();
    }

    void UpdateBars()
    {
        if (aiSS)
        {
            // The bar's x scale is the fraction of base HP left, so 150 of 300 gives 0.5.
            HPBar.transform.localScale = new Vector3(aiSS.currHP / aiSS.baseHP, 1, 1);
            HPText.text = aiSS.currHP.ToString("0");

            // The indicators are switched on only when coming from the shipless state, which turns
            // them off.
            if (!cargoIndicator.enabled)
            {
                cargoIndicator.enabled = true;
                cargoIndicatorBG.enabled = true;
            }
            float freeSpace = aiCS.FreeSpace(false);
            // Red when no space is free, white when more than 1 unit is free, and the warning
            // color in between, for example 0.5 free.
            cargoIndicator.color = ((freeSpace <= 0) ? Color.red : (freeSpace > 1 ? Color.white : ColorSys.colInfoNeg2));

            if (aiSS.stats.baseShield > 0)
            {
                // Both values are rounded, and the maximum is scaled by energyMmt.valueMod(1). For
                // example, a shield of 40 against round(50 × 1.2) = 60 gives a scale of about
                // 0.67.
                float currShieldAmt = Mathf.Round(aiSS.stats.currShield);
                float baseShieldAmt = Mathf.Round(aiSS.stats.baseShield * aiSS.energyMmt.valueMod(1));
                SPBar.transform.localScale = new Vector3(currShieldAmt / baseShieldAmt, 1, 1);
                SPText.text = currShieldAmt.ToString();
            }
            else
            {
                SPText.text = "";
            }

            ENBar.transform.localScale = new Vector3(aiSS.stats.currEnergy / aiSS.stats.baseEnergy, 1, 1);
            ENText.text = aiSS.stats.currEnergy.ToString("0");

            ENBar.SetActive(true);
            SPBar.SetActive(aiSS.stats.baseShield > 0);
            HPBar.SetActive(true);
            HPBg.SetActive(true);

            statusText.text = "";

            btnRefit.SetActive(false);
        }
        else
        {
            // Without a spawned ship, only a hangar-docked member below full HP gets a status line
            // with its HP percent. For example, 0.734 shows 73%.
            statusText.text = "";
            if (aiMercChar.hangarDocked)
            {
                float hpPercent = aiMercChar.shipData.HPPercent;
                if (hpPercent < 1)
                {
                    statusText.text = Lang.Get(23, 134) + " <b>" + (hpPercent * 100).ToString("0") + "%</b>";
                }
            }

            HPBar.SetActive(false);
            HPBg.SetActive(false);
            HPText.text = "";
            SPBar.SetActive(false);
            SPText.text = "";
            ENBar.SetActive(false);
            ENText.text = "";

            // Refit is offered only to a PlayerFleetMember, and only while Inventory reports being
            // in a station.
            if (!(aiMercChar is PlayerFleetMember))
            {
                btnRefit.SetActive(false);
            }
            else
            {
                btnRefit.SetActive(Inventory.instance.inStation);
            }

            if (cargoIndicator.enabled)
            {
                cargoIndicator.enabled = false;
                cargoIndicatorBG.enabled = false;
            }
        }
    }

    public void Setup(Transform mercTrans, AIMercenaryCharacter aiMercCharacter)
    {
        // When mercTrans is given, the character comes from its AIMercenary component and
        // aiMercCharacter is ignored. Without a ship, the name is shown in gray.
        Validate();

        string nameColor = ColorSys.silver;
        if (mercTrans != null)
        {
            aiMercControl = mercTrans.GetComponent<AIMercenary>();
            aiMercChar = aiMercControl.aiMercChar;
            aiSS = aiMercControl.GetComponent<SpaceShip>();
            aiCS = aiMercControl.GetComponent<CargoSystem>();
            shipImage.sprite = aiSS.stats.modelData.image;
        }
        else
        {
            aiMercChar = aiMercCharacter;
            aiMercControl = null;
            aiSS = null;
            aiCS = null;
            shipImage.sprite = aiMercCharacter.ModelData().image;
            nameColor = ColorSys.mediumGray;
        }

        nameText.text = nameColor + "<b>" + aiMercChar.CommanderName(14, false) + "</b></color>";
        levelText.text = aiMercChar.level.ToString();
        silverStar.SetActive(aiMercChar.rank == 1);
        goldStar.SetActive(aiMercChar.rank == 2);

        // Draws the row at once. count = 0 makes the next Update refresh the bars again.
        UpdateBars();
        UpdateButtons();
        hintPanel.SetActive(false);
        count = 0;
	}

    public void LaunchDockShip()
    {
        // Routing for the single launch/dock button. A hangar-docked member, or one in this sector
        // that is station-docked, is launched. One flying in this sector is docked. One in another
        // sector goes through OrderLaunch, which warps it in.
        if (aiMercChar.InCurrentSector() || aiMercChar.hangarDocked)
        {
            if (aiMercChar.hangarDocked || (aiMercChar.dockedStationID >= 0))
            {
                OrderLaunch(null);
            }
            else
            {
                OrderDock();
            }
        }
        else
        {
            OrderLaunch(null);
        }
    }
    public void OrderLaunch(Transform focusTarget)
    {
        // Any fleet-ship editing for this member is stopped first. focusTarget reaches the carrier
        // launch queue or the warp-in, while a station launch passes null. A member in this sector
        // that is not station-docked is left alone.
        if (aiMercChar != null)
        {
            Inventory.instance.CallStopEditingFleetShip(aiMercChar);
            if (aiMercChar.hangarDocked)
            {
                CarrierControl cc = fleetControl.carrierControl;
                if (cc)
                {
                    cc.AddToLaunchQueue(aiMercChar, focusTarget);
                }
            }
            else if (aiMercChar.InCurrentSector())
            {
                if (aiMercChar.dockedStationID >= 0)
                {
                    GameManager.instance.LaunchPlayerFleetMember(aiMercChar, null);
                }
            }
            else
            {
                WarpInFromAnotherSector(focusTarget);
            }
        }
    }
    public void WarpInFromAnotherSector(Transform focusTarget)
    {
        // Without a warp drive nothing launches. The warning names the member and the coordinates
        // of the sector at its sectorIndex.
        if (aiMercChar.HasWarpDrive())
        {
            GameManager.instance.LaunchPlayerFleetMember(aiMercChar, focusTarget);
        }
        else
        {
            string ainame = aiMercChar.CommanderName(16);
            string currentSector = "<b>" + GameData.data.sectors[aiMercChar.sectorIndex].coords + "</b>";
            InfoPanelControl.inst.ShowWarning(Lang.Get(23, 129, ainame, currentSector), 4, false);
        }
    }
    public void OrderDock()
    {
        CarrierControl cc = fleetControl.carrierControl;
        // Only a member flying in this sector can dock. The carrier is tried first. If it refuses
        // or is absent, the station in FleetControl's trigger is used, and failing that a warning
        // is shown.
        if (aiMercChar.dockedStationID == -1 && aiMercChar.InCurrentSector() && !aiMercChar.hangarDocked)
        {
            if (cc && cc.RequestHangarDocking(aiMercChar))
            {
                aiMercControl.SetCarrierDocking(true);
            }
            else
            {
                Station station = fleetControl.FindStationInTrigger();
                if (station != null)
                {
                    aiMercControl.SetTargetDocking(station.dockingControl, DockAction.Dock);
                }
                else
                {
                    InfoPanelControl.inst.ShowWarning(Lang.Get(5, 289), 1, false);
                }
            }
        }
    }
    public void CallRefitShip()
    {
        // Refit is opened only for a member that IsActive reports as inactive.
        if (aiMercChar != null && !aiMercChar.IsActive())
        {
            Inventory.instance.CallEditFleetShip(aiMercChar);
        }
    }
    

    public void ChangeRole()
    {
        // Cycles the role 0 → 1 → 2 → 0. It then refreshes the icons, redraws the behavior panel
        // for whichever member that panel holds, and reshows the role hint (mode 1). A spawned
        // ship is also switched to HoldFire refill mode.
        int newRole = aiMercChar.behavior.role + 1;
        if (newRole > 2)
        {
            newRole = 0;
        }
        aiMercChar.behavior.role = newRole;

        UpdateButtons();
        fleetControl.behaviorControl.ShowData();
        ButtonEnter(1);
        fleetControl.MouseEnter();
        if (aiMercControl != null)
            aiMercControl.HoldFire((int)AutoAttack.HoldFireMode.refill);
    }
    
    public void OpenConfigureBehavior()
    {
        if (aiMercChar != null)
        {
            fleetControl.OpenShipBehavior(aiMercChar, this);
        }
    }

    public void UpdateButtons()
    {
        // A spawned ship shows the dock icon and a 124-wide name field. Otherwise the row shows
        // the launch icon and a 185-wide name.
        if (aiMercControl != null)
        {
            nameText.GetComponent<RectTransform>().sizeDelta = new Vector2(124, 18);
            btnLaunchDock.Find("ImgDock").gameObject.SetActive(true);
            btnLaunchDock.Find("ImgLaunch").gameObject.SetActive(false);
            btnRefit.SetActive(false);
        }
        else
        {
            nameText.GetComponent<RectTransform>().sizeDelta = new Vector2(185, 18);
            btnLaunchDock.Find("ImgDock").gameObject.SetActive(false);
            btnLaunchDock.Find("ImgLaunch").gameObject.SetActive(true);
            // Refit is switched on only for a shipless member in this sector. This branch never
            // hides it.
            if (aiMercChar.InCurrentSector())
                btnRefit.SetActive(true);
        }

        // Exactly one of the first three role children is active, matching role 0, 1 or 2.
        btnRole.GetChild(0).gameObject.SetActive(aiMercChar.behavior.role == 0);
        btnRole.GetChild(1).gameObject.SetActive(aiMercChar.behavior.role == 1);
        btnRole.GetChild(2).gameObject.SetActive(aiMercChar.behavior.role == 2);
    }

    public void SelectShip()
    {
        if (aiMercControl != null)
        {
            fleetControl.SelectShip(aiMercControl.transform);
        }
    }


    public void ButtonEnter()
    {
        fleetControl.MouseEnter();
    }
    public void ShowShipTooltipInfo()
    {
        // The tooltip appears only for a spawned ship. For example, 12.5 used of 50 reads "12.5/50
        // (25%)".
        if (aiSS != null)
        {
            string text = "<b>" + aiMercChar.CommanderName(14, true) + "</b>\n\n";

            float freeSpace = aiCS.FreeSpace(false);
            float usedSpace = aiCS.GetUsedCargoSpace();

            text += "<b>" + Lang.Get(5, 323) + "</b>:";
            if (freeSpace <= 0)
            {
                text += " <b>" + ColorSys.infoNeg2 + Lang.Get(0, 144) + "</color></b>";
            }
            if (usedSpace == 0)
            {
                text += " <b>" + ColorSys.infoPos + Lang.Get(0, 143) + "</color></b>";
            }

            text += " " + usedSpace.ToString("0.#") + "/" + aiCS.cargoSpace.ToString("0.#") + " (<b>" 
                + (usedSpace / aiCS.cargoSpace * 100).ToString("0") + "%</b>)";

            tooltipText.text = text;
            tooltipGO.SetActive(true);
        }
    }


    /// <summary>
    /// mode selects the hint: 1 role, 2 and 4 fixed texts, 3 a text that follows the LaunchDockShip
    /// routing. Each mode also places the panel. Any other mode shows the panel with its previous
    /// text.
    /// </summary>
    public void ButtonEnter(int mode)
    {
        ButtonEnter();
        if (mode == 1)
        {
            string roleString = Lang.Get(23, 114 + aiMercChar.behavior.role);
            hintPanelText.text = Lang.Get(23, 112, "<b>" + roleString + "</b>");
            hintPanel.transform.localPosition = new Vector3(-30, -15, 0);
        }
        if (mode == 2)
        {
            hintPanelText.text = Lang.Get(23, 104);
            hintPanel.transform.localPosition = new Vector3(0, -15, 0);
        }
        if (mode == 3)
        {
            // Same cases as LaunchDockShip: launch when hangar- or station-docked here, dock when
            // flying here, warp in when elsewhere.
            if (aiMercChar.hangarDocked || (aiMercChar.dockedStationID >= 0 && aiMercChar.InCurrentSector()))
            {
                hintPanelText.text = Lang.Get(5, 295);
            }
            else
            {
                if (aiMercChar.InCurrentSector())
                {
                    hintPanelText.text = Lang.Get(5, 290);
                }
                else
                {
                    hintPanelText.text = Lang.Get(5, 308);
                }
            }
            hintPanel.transform.localPosition = new Vector3(30, -15, 0);
        }
        if (mode == 4)
        {
            hintPanelText.text = Lang.Get(5, 371);
            hintPanel.transform.localPosition = new Vector3(-60, -15, 0);
        }
        hintPanel.SetActive(true);
    }
    public void ButtonExit()
    {
        // Undoes every hover effect: FleetControl's enter state and tooltip, the hint panel and
        // the cargo tooltip.
        fleetControl.MouseLeave();
        fleetControl.DeactivateTooltip();
        hintPanel.SetActive(false);
        tooltipGO.SetActive(false);
    }
}
