/*
 * Keeps the player HUD in sync with the player's ship. Awake caches child UI elements by hierarchy
 * path and finds the object tagged Player along with its cargo, rigidbody and controller. Other
 * code calls UpdateUI for bars and credits, UpdateTargetInfo when the target changes, and
 * UpdateEnergyPanel after energy focus changes. LateUpdate refreshes XP, the info text, steer
 * mode, heat meters and the target panel at most once per updateTime. The heat panel keeps one
 * slot per weapon slot and is rebuilt whenever the ship model id changes. Button handlers forward
 * to PlayerControl.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUIControl : MonoBehaviour
{
    public GameObject heatSlotObject;
    /// <summary>
    /// Indexed by the heat state worked out in LateUpdate: 0 ready, 1 heating, 2 overheat, 3 hot.
    /// It needs at least four entries.
    /// </summary>
    public Color[] heatColors = new Color[4];
    /// <summary>
    /// Seconds between LateUpdate refreshes. It is also the step added to the XP blink counter on
    /// each refresh.
    /// </summary>
    public float updateTime = 0.1f;
    public GameObject FloatingTextPrefab, PersistFloatingTextPrefab;

    /// <summary>
    /// Set only by the first instance to wake; later instances leave it pointing at that one.
    /// </summary>
    public static PlayerUIControl inst;
    Text creditsText, XPText;
    Transform HPBar, EnergyBar, ShieldBar, XPBar, bottomBuffIcons;
    int currLevelXP, nextLevelXP;
    Text infoText, targetName, ShieldText, ShieldText2, HPText, EnergyText, EnergyText2, SteerModeText;
    SpaceShip ss;
    CargoSystem cs;
    Rigidbody rb;
    float timeCount;
    Transform playerTrans, heatPanel;
    Transform energyBar0, energyBar1, energyBar2;
    Transform targetPanel;
    PlayerControl pc;
    float levelUpCount;
    /// <summary>
    /// Flips between 1 and -1 to blink the XP text; 1 means shown.
    /// </summary>
    int levelUpTextState = 1;
    Entity targetEntity;
    SpaceShip targetSS;
    string targetInfo = "";
    string targetDropInfo = "";
    TutorialControl tutControl;
    GameObject shortCutsPanel;
    Image imageShip;
    /// <summary>
    /// Starts at -1 so the first refresh differs from the ship's model id and builds the heat
    /// panel.
    /// </summary>
    int lastShipModelID = -1;
    bool showedEnergyTutorial;

    void Awake()
    {
        if (inst == null)
            inst = this;

        // Each lookup assumes the exact child names and order of the HUD and its parent. A missing
        // child throws here and leaves later fields unset.
        creditsText = transform.Find("Credits").GetChild(1).GetComponent<Text>();
        shortCutsPanel = transform.Find("ButtonsPanel").Find("ShortCutPanel").gameObject;
        HPBar = transform.Find("HPBar").GetChild(1);
        HPText = transform.Find("HPBar").GetChild(2).GetComponent<Text>();
        EnergyBar = transform.Find("EnergyBar").GetChild(1);
        EnergyText = transform.Find("EnergyBar").GetChild(2).GetComponent<Text>();
        EnergyText2 = transform.Find("EnergyBar").GetChild(3).GetComponent<Text>();
        ShieldBar = transform.Find("ShieldBar").GetChild(1);
        ShieldText = transform.Find("ShieldBar").GetChild(2).GetComponent<Text>();
        ShieldText2 = transform.Find("ShieldBar").GetChild(3).GetComponent<Text>();
        XPText = transform.Find("XPBar").GetChild(0).GetComponent<Text>();
        XPBar = transform.Find("XPBar").GetChild(2);
        infoText = transform.Find("InfoText").GetComponentInChildren<Text>();
        SteerModeText = transform.Find("SteerMode").GetChild(0).GetComponentInChildren<Text>();
        targetPanel = transform.parent.Find("Target");
        targetName = targetPanel.Find("TargetText").GetComponent<Text>();
        heatPanel = transform.Find("HeatControl").Find("Panel");
        imageShip = transform.Find("HeatControl").Find("ImageShip").GetComponent<Image>();
        energyBar0 = transform.Find("EnergyControl").Find("Bar0");
        energyBar1 = transform.Find("EnergyControl").Find("Bar1");
        energyBar2 = transform.Find("EnergyControl").Find("Bar2");
        tutControl = transform.parent.Find("Tutorial").GetComponent<TutorialControl>();
        bottomBuffIcons = transform.parent.Find("BuffIconsBottom");

        // Needs an object tagged Player with a SpaceShip already in the scene when this component
        // wakes.
        FindPlayer();
    }

    void Start()
    {
        UpdateEnergyPanel();
    }

    public void SetShortCutPanel(int mode)    
    {
        // Any mode other than OFF shows the panel. Modes with no case below keep whatever label
        // the panel had before.
        if (mode == (int)TEXT_MODE.OFF)
            shortCutsPanel.SetActive(false);
        else
            shortCutsPanel.SetActive(true);

        if (mode == (int)TEXT_MODE.GALAXYMAP)
            shortCutsPanel.GetComponentInChildren<Text>().text = Lang.Get(0, 149) + "<b> (G)</b>";
        if (mode == (int)TEXT_MODE.SECTORMAP)
            shortCutsPanel.GetComponentInChildren<Text>().text = Lang.Get(0, 73) + "<b> (C)</b>";
        if (mode == (int)TEXT_MODE.INVENTORY)
            shortCutsPanel.GetComponentInChildren<Text>().text = Lang.Get(0, 150) + "<b> (Tab)</b>";
        if (mode == (int)TEXT_MODE.CHARACTER)
            shortCutsPanel.GetComponentInChildren<Text>().text = Lang.Get(0, 165) + "<b> (M)</b>";
        if (mode == (int)TEXT_MODE.QUESTLOG)
            shortCutsPanel.GetComponentInChildren<Text>().text = Lang.Get(0, 189) + "<b> (U)</b>";
        if (mode == (int)TEXT_MODE.MARKET)
            shortCutsPanel.GetComponentInChildren<Text>().text = Lang.Get(0, (int)UISubtitle.Market);
        if (mode == (int)TEXT_MODE.MISSION)
            shortCutsPanel.GetComponentInChildren<Text>().text = Lang.Get(0, (int)UISubtitle.Missions);
        if (mode == (int)TEXT_MODE.WORMHOLE)
            shortCutsPanel.GetComponentInChildren<Text>().text = Lang.Get(0, (int)UISubtitle.Wormhole);
    }

    //call after a ship is loaded
    public void GenerateHeatPanel()
    {
        // Needs ss to be set. LateUpdate calls it whenever the ship model id changes.
        Transform weaponsContainer = ss.transform.Find("WeaponSlots");
        // A positive diff means surplus slots and a negative one means missing slots. For example,
        // 5 slots for 3 weapons gives 2, and the loop removes the last two. Destroy is deferred to
        // the end of the frame, so the positioning loop below only indexes slots below the weapon
        // count, which are the kept ones.
        int diff = heatPanel.childCount - weaponsContainer.childCount;
        
        // Remove out of bounds Heat Panel slots
        for (int i = 0; i < diff; i++)
            Destroy(heatPanel.GetChild(heatPanel.childCount - 1 - i).gameObject);

        // Spawn Heat Panel slots
        diff *= -1;
        // After negation, for example 2 slots for 5 weapons gives 3 new slots; a surplus turns
        // negative and spawns none.
        for (int i = 0; i < diff; i++)
        {
            GameObject newSlot = Instantiate(heatSlotObject);
            // false keeps the prefab's local layout instead of its world position.
            newSlot.transform.SetParent(heatPanel, false);
        }

        // Position Heat Panel slots as (relative) weapon positions
        float shipScale = ss.stats.modelData.drawScale;
        for (int i = 0; i < weaponsContainer.childCount; i++)
        {
            Vector3 wPos = weaponsContainer.GetChild(i).localPosition;
            WeaponTurret wt = weaponsContainer.GetChild(i).GetComponent<WeaponTurret>();
            Vector2 iconTranslate = wt != null ? wt.iconTranslate : Vector2.zero;
            // Maps the weapon's top-down x and z to panel x and y, scaled by drawScale and factors
            // 0.75 and 0.7. For example, x 2 with drawScale 10 gives 15.
            heatPanel.GetChild(i).localPosition = new Vector3((wPos.x + iconTranslate.x) * shipScale * 0.75f, (wPos.z + iconTranslate.y) * shipScale * 0.7f, 0);
        }

        // Change image ship
        imageShip.sprite = ShipDB.GetModel(ss.shipData.shipModelID).image;
    }

    public void BlinkHeatSlot(int slotIndex, float overheatTime)
    {
        heatPanel.GetChild(slotIndex).GetComponent<ColorBlink>().blinkTime = overheatTime;
        heatPanel.GetChild(slotIndex).GetComponent<ColorBlink>().enabled = true;
    }

    public void UpdateUI()
    {
        // Key UI update
        creditsText.text = "<b>" + MarketSystem.GetSimplePriceString2(cs.credits) + "</b>";

        // The bar's x scale is the HP fraction, for example 30 of 120 gives 0.25.
        HPBar.localScale = new Vector3(ss.currHP / ss.baseHP, 1, 1);
        HPText.text = ss.currHP.ToString("0") + " / " + ss.baseHP.ToString("0");

        if (ss.stats.baseEnergy > 0)
            EnergyBar.localScale = new Vector3(ss.stats.currEnergy / ss.stats.baseEnergy, 1, 1);
        else
            EnergyBar.localScale = new Vector3(0, 1, 1);
        
        EnergyText.GetComponent<Text>().text = string.Format("{0:0} / {1:0}", ss.stats.currEnergy, ss.stats.baseEnergy);
        // Energy balance plus the temporary expense. A positive value shows in white with "+", a
        // negative one in red with its own minus, and zero clears the text.
        float balance = ss.EnergyBalance() + ss.tempEnergyExpend;
        if (balance > 0) EnergyText2.text = "<color=white>+" + balance.ToString("0.#") + "</color>";
        else if (balance < 0) EnergyText2.text = "<color=red>" + balance.ToString("0.#") + "</color>";
        else EnergyText2.text = "";

        // Shown at most once per component lifetime, only after level 3 when the balance drops
        // below 2.
        if (!showedEnergyTutorial && PChar.Char.level > 3 && balance < 2)
        {
            PChar.ShowTutorial(Tutorial.energyControls);
            showedEnergyTutorial = true;
        }

        // The effective shield cap is base times the shield energy modifier. For example, base 200
        // with modifier 1.5 caps at 300, so 150 current fills half the bar. A zero cap empties the
        // bar and clears both texts.
        if (ss.stats.baseShield * ss.energyMmt.valueMod((int)SSEnergy.Shield) > 0)
        {
            ShieldBar.localScale = new Vector3(ss.stats.currShield / (ss.stats.baseShield * ss.energyMmt.valueMod((int)SSEnergy.Shield)), 1, 1);
            ShieldText.text = ss.stats.currShield.ToString("0.") + " / " + (ss.stats.baseShield * ss.energyMmt.valueMod((int)SSEnergy.Shield)).ToString("0.");
            if (ss.stats.shieldRecharge > 0)
                ShieldText2.text = "+" + (ss.stats.shieldRecharge * ss.energyMmt.valueMod((int)SSEnergy.Shield)).ToString("0.#");
            else ShieldText2.text = "";
        }
        else
        {
            ShieldBar.localScale = new Vector3(0, 1, 1);
            ShieldText.text = "";
            ShieldText2.text = "";
        }

        UpdateTargetInfo();
    }

    public void CallOpenInventory() { pc.CallOpenInventory(); }
    public void CallOpenCharacter() { pc.CallOpenCharacter(); }
    public void CallOpenSectorMap() { pc.CallOpenSectorMap(); }
    public void CallOpenGalaxyMap() { pc.CallOpenGalaxyMap(); }
    public void CallOpenQuestLog() { pc.CallOpenQuestLog(); }

    public static string GetWarpCooldownString (SpaceShip ss, string colorStr, bool lineBreakAllow)
    {
        string str = "";
        string lineBreak = "";
        // Uses a non-short-circuit & on two bools. The line break is added only when a tow
        // cooldown is running and the caller allows it.
        if (ss.towWarpCooldown > 0 & lineBreakAllow) lineBreak = "\n";
        // Percent of the cooldown that has elapsed, for example cooldown time 10 with 4 left gives
        // 60.
        float cooldownProgress = ((ss.stats.warpCooldownTime - ss.warpCooldown) / ss.stats.warpCooldownTime) * 100f;
        float towCooldownProgress = ((ss.towWarpTime - ss.towWarpCooldown) / ss.towWarpTime) * 100f;
        
        str = str + colorStr + Lang.Get(0, 140, lineBreak + cooldownProgress.ToString("0"));
        // The tow progress is always computed but only appended when towWarpTime is positive.
        if (ss.towWarpTime > 0)
            str = str + " / " + towCooldownProgress.ToString("0") + "%";
        
        return str;
    }

    void LateUpdate()
    {
        // rb comes from FindPlayer; without it the throttled refresh never runs.
        if (rb == null) return;

        // Counts down and refreshes when the timer reaches zero, then resets to updateTime. With
        // the default that is about every 0.1 s.
        timeCount -= Time.deltaTime;
        if (timeCount <= 0)
        {
            if (lastShipModelID != ss.stats.modelData.id)
            {
                GenerateHeatPanel();
                lastShipModelID = ss.stats.modelData.id;
            }

            //XP Text and bar
            if (PChar.Char.skillPoints > 0)
            {
                string keyStr = GameManager.instance.GetKeyBound((int)Key.Character, true);
                if (PChar.Char.level == 1)
                    XPText.text = Lang.Get(6, 15, keyStr);
                else
                    XPText.text = Lang.Get(6, 16, keyStr);

                // Adds updateTime rather than deltaTime because this runs once per refresh. At 0.1
                // the text toggles every fifth refresh, about twice a second.
                levelUpCount += updateTime;
                if (levelUpCount >= 0.5f)
                {
                    levelUpTextState *= -1;
                    levelUpCount = 0;
                }
                if (levelUpTextState == 1) XPText.enabled = true;
                else XPText.enabled = false;
            }
            else
            {
                // With no skill points to spend, the text stops blinking and stays visible.
                XPText.text = Lang.Get(5, (int)UISubtitle.Level) + " " + PChar.Char.level;
                XPText.enabled = true;
            }
            
            XPBar.localScale = new Vector3(PChar.GetXPProgress(), 1, 1);

            //Info bar text
            string stateStr = Lang.Get(0, 139) + ": <b>" + ColorSys.gray + Lang.Get(0, 142) + "</color></b>";
            // Defaults to the gray unavailable state. A ship that can warp shows either cooldown
            // progress or the ready text.
            if (ss.stats.warpDistance > 0)
            {
                stateStr = Lang.Get(0, 139) + ": ";
                if (ss.warpCooldown > 0 || ss.towWarpCooldown > 0)
                    stateStr += GetWarpCooldownString(ss, ColorSys.infoNeg2, true);
                else
                    stateStr = stateStr + ColorSys.infoPos2 + "<b>" + Lang.Get(0, 141) + "</b></color>";
            }

            string cargoStr = "<b>" + Lang.Get(0, 143) + "</b>";
            float cargoSpace = cs.GetUsedCargoSpace();
            if (cargoSpace > 0)
            {
                // A full hold replaces the numbers with a warning. Otherwise, for example, 30 of
                // 120 shows "30/120 (25%)". Empty cargo keeps the plain label.
                if (cs.FreeSpace(false) == 0)
                    cargoStr = ColorSys.infoNeg2 + "<b>" + Lang.Get(0, 144) + "</b></color>";
                else
                    cargoStr = cargoSpace.ToString("0.#") + "/" + cs.cargoSpace.ToString("0.#") + " (<b>" + ((cargoSpace / cs.cargoSpace) * 100f).ToString("0") + "%</b>)";
            }

            infoText.text = stateStr + "\n" +
                Lang.Get(0, 145) + ": <b>" + rb.velocity.magnitude.ToString("0.0") + "</b>\n" +
                Lang.Get(0, 146) + ": (<b>" + ((int)playerTrans.position.x) + ", " + ((int)playerTrans.position.z) + "</b>)\n" +
                Lang.Get(0, 147) + ": <b>" + cargoStr + "</b>";

            //Steer mode text
            int steerModeIndex = pc.steerMode;
            // Center aiming forces the drift label whatever steerMode holds; the label index is
            // 264 plus the mode.
            if (pc.aimMode == (int)AIM_MODE.AIM_CENTER) steerModeIndex = (int)STEER_MODE.DRIFT;
            SteerModeText.text = Lang.Get(5, 264 + steerModeIndex);

            //Heat control colors
            int cursorIndex = 0;
            // Needs at least as many heat panel children as weapon slots. Below half the cap a
            // slot is ready, or heating above 10. From half up it is overheat, and above 80% hot
            // overrides. With cap 100: heat 5 is ready, 30 heating, 60 overheat, 90 hot.
            for (int i = 0; i < ss.weaponSlotHeat.Length; i++)
            {
                heatPanel.GetChild(i).Find("HeatMeter").localScale = new Vector3(1, ss.weaponSlotHeat[i] / ss.slotHeatCap[i], 1);
                int index = 2; // default as overheat
                if (ss.weaponSlotHeat[i] < ss.slotHeatCap[i] * 0.5f)
                {
                    index = 0; //ready

                    if (ss.weaponSlotHeat[i] > 10f)
                        index = 1; //heating
                }
                if (ss.weaponSlotHeat[i] > ss.slotHeatCap[i] * 0.8f) index = 3; //hot
                heatPanel.GetChild(i).Find("HeatMeter").GetComponent<Image>().color = heatColors[index];

                // Keeps the highest state index across slots. The cursor gets it plus one, so a
                // value from 1 to 4.
                if (index > cursorIndex) cursorIndex = index;
            }

            pc.SetCursor((cursorIndex + 1));

            // Target panel
            if (pc.target != null)
            {
                // Only the HP and armor lines are rebuilt each refresh. The name and drop text
                // stay cached from UpdateTargetInfo.
                targetName.text = targetInfo + GetExtraTargetInfo() + targetDropInfo;
            }
            else
            {
                // Clearing the cache means a new target shows nothing until UpdateTargetInfo runs
                // again.
                targetInfo = "";
                targetName.text = "";
                targetPanel.Find("BtnHail").gameObject.SetActive(false);
            }

            timeCount = updateTime;
        }
    }

    string GetExtraTargetInfo()
    {
        string str = "";
        // A target may be both Entity and SpaceShip, in which case both lines appear, HP first.
        if (targetEntity != null)
        {
            str += "\n" + Lang.Get(0, 151) + ": <b>" + targetEntity.currHP.ToString("0") + " / " + targetEntity.baseHP.ToString("0") + "</b>";
        }
        if (targetSS != null)
        {
            str += "\n" + Lang.Get(0, 365) + ": <b>" + targetSS.TotalArmor + " (" + targetSS.DamageResistString(0) + "%)</b>";
        }
        return str;
    }

    public void UpdateTargetInfo()
    {
        // Call when the target changes. It caches the name, components and loot text so LateUpdate
        // only rebuilds the changing lines.
        if (pc.target == null) return;

        targetInfo = "<b><size=14>" + pc.target.name + "</size></b>";
        // Hidden first and shown again only if the checks below pass.
        targetPanel.Find("BtnHail").gameObject.SetActive(false);

        targetEntity = pc.target.GetComponent<Entity>();
        targetSS = pc.target.GetComponent<SpaceShip>();
        Asteroid asteroid = pc.target.GetComponent<Asteroid>();
        if (asteroid != null)
        {
            // Loot text appears only when the asteroid analyzer level is above zero.
            if (PChar.Char.asteroidAnalyzer > 0)
                targetDropInfo = asteroid.asteroidData.GetLootString(PChar.Geology(true), PChar.Char.asteroidAnalyzer);
            else
                targetDropInfo = "";
        }
        else { targetDropInfo = ""; }

        // Only show the Hail button if target is different than the DialogManager respective object. This way, we
        // avoid the player from trying to open 2 NPC dialogs at the same time (also avoids many other bugs).
        bool isStation = targetSS != null && pc.target.GetComponent<AIStationControl>() != null;
        if (targetSS != null && !isStation && NPCDialog.aic != pc.target.GetComponent<AIControl>())
            targetPanel.Find("BtnHail").gameObject.SetActive(true);

        targetName.text = targetInfo + GetExtraTargetInfo() + targetDropInfo;
    }

    public void HailTarget() { pc.HailTarget(); }

    #region EnergyPanelControl

    public void UpdateEnergyPanel()
    {
        // Start calls this, and ss is set in Awake, so it only skips if no player ship was found.
        if (ss == null) return;

        float uvControl = 1;

        energyBar0.Find("Text").GetComponent<Text>().text = ss.energyMmt.GetEnergyString(0);
        energyBar0.Find("Img").GetComponent<RawImage>().color = GetEnergyColor(ss.energyMmt.level[0]);
        // The level sets the image height to (level + 3) * 0.2, for example 0.6 at level 0 and 1.0
        // at level 2. The UV rect height of level + 3 grows with it, so a repeating texture tiles
        // rather than stretches.
        uvControl = (ss.energyMmt.level[0] + 3) * 0.2f;
        energyBar0.Find("Img").GetComponent<RawImage>().rectTransform.localScale = new Vector3(1f, uvControl, 1f);
        energyBar0.Find("Img").GetComponent<RawImage>().uvRect = new Rect(0f, 0f, 1f, (ss.energyMmt.level[0] + 3));

        energyBar1.Find("Text").GetComponent<Text>().text = ss.energyMmt.GetEnergyString(1);
        energyBar1.Find("Img").GetComponent<RawImage>().color = GetEnergyColor(ss.energyMmt.level[1]);
        uvControl = (ss.energyMmt.level[1] + 3) * 0.2f;
        energyBar1.Find("Img").GetComponent<RawImage>().rectTransform.localScale = new Vector3(1, uvControl, 1);
        energyBar1.Find("Img").GetComponent<RawImage>().uvRect = new Rect(0, 0, 1, ss.energyMmt.level[1] + 3);

        energyBar2.Find("Text").GetComponent<Text>().text = ss.energyMmt.GetEnergyString(2);
        energyBar2.Find("Img").GetComponent<RawImage>().color = GetEnergyColor(ss.energyMmt.level[2]);
        uvControl = (ss.energyMmt.level[2] + 3) * 0.2f;
        energyBar2.Find("Img").GetComponent<RawImage>().rectTransform.localScale = new Vector3(1, uvControl, 1);
        energyBar2.Find("Img").GetComponent<RawImage>().uvRect = new Rect(0, 0, 1, ss.energyMmt.level[2] + 3);
    }

    Color GetEnergyColor(int value)
    {
        // Level 0 or below gives the positive info color, 1 the second negative color, 2 red, and
        // anything higher white.
        if (value <= 0) return ColorSys.colInfoPos;
        else if (value == 1) return ColorSys.colInfoNeg2;
        else if (value == 2) return Color.red;
        return Color.white;
    }

    #endregion

    //used in pause and config menu
    public void SetUIAlpha(float transparency)
    {
        // A transparency of 0 is fully visible and 1 hides the HUD. The sibling Scanner fades with
        // it.
        GetComponent<CanvasGroup>().alpha = 1f - transparency;
        transform.parent.Find("Scanner").GetComponent<CanvasGroup>().alpha = 1f - transparency;
    }

    //used in config menu
    public void SetUIScale(float scale)
    {
        // Scales the HUD and two sibling panels together so they stay the same size.
        Vector3 scaleV3 = Vector3.one * scale;
        transform.localScale = scaleV3;
        bottomBuffIcons.localScale = scaleV3;
        targetPanel.localScale = scaleV3;
    }

    void FindPlayer()
    {
        // Every other method reads these cached references; it runs only from Awake.
        ss = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
        cs = ss.GetComponent<CargoSystem>();
        rb = ss.GetComponent<Rigidbody>();
        playerTrans = ss.transform;
        pc = playerTrans.GetComponent<PlayerControl>();
    }

    public void VerifyTutorial()
    {
        if (!tutControl.panelStatus)
            PChar.ShowTutorial(Tutorial.galaxyMapQuestLog);
    }

    public void MouseEnter()
    {
        bool blockControl = true;
        // While the pointer is over the HUD, controls are blocked, unless the player is in a
        // station or the inventory is open.
        if (Inventory.instance.inStation || Inventory.instance.isOpen) blockControl = false;
        pc.BlockControls(blockControl);
    }

    public void MouseLeave()
    {
        // Mirrors MouseEnter's condition. It also hides the shortcut panel whenever the pointer
        // leaves.
        if (!Inventory.instance.inStation && !Inventory.instance.isOpen)
            pc.ReleaseControls();
        
        shortCutsPanel.SetActive(false);
    }

    public void EnergyControlUp(int type)
    {
        pc.ChangeEnergyFocus(type, true);
        // Redraws at once so the bars show the new focus without waiting for another call.
        UpdateEnergyPanel();
    }

    public void EnergyControlDown(int type)
    {
        pc.ChangeEnergyFocus(type, false);
        UpdateEnergyPanel();
    }

    public void SwapSteering()
    {
        pc.SwapSteeringMode();
    }
}
