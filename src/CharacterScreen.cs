/*
 * Drives the character sheet UI. Start looks up every text label and progress bar by its name in
 * the hierarchy and then hides all panels. Open(mode) blocks player input, fills the labels from
 * the static PChar data, and shows the main panel plus one sub-panel. While the skills panel is
 * visible, Update refreshes the labels every tenth of a second. Close reverses Open's input,
 * side-info and cover changes. ResetSkills spends a reset point and then rebuilds the ship's
 * stats, cargo and weapons.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterScreen : MonoBehaviour
{
    /// <summary>
    /// Prefab that InstantiatePerksPanel copies under this object. The copy is made in Start, or
    /// later by OpenPerksPanel if it is still missing.
    /// </summary>
    public GameObject perksPanelRef;

    /// <summary>
    /// These are resolved by name in Awake and Start rather than assigned in the Inspector.
    /// perksPanel stays null until the prefab is instantiated.
    /// </summary>
    [HideInInspector]
    public GameObject mainPanel, skillsPanel, statsPanel, knowledgePanel, perksPanel;

    /// <summary>
    /// Sized 5, and this length drives both loops over skill trees. The skills panel must therefore
    /// have children Panel0 to Panel4.
    /// </summary>
    private Text[] panelTittles = new Text[5];
    private Text[] skillPassives = new Text[5];
    private Text levelText, xpText, skillPointsText;
    private Text labelXp, labelStats, labelRep, techLevelText, resetPointsText, mainTitle;
    private Text spacePilotText, fleetCommanderText, fleetCommanderEffectText, explorerText, geologyText;
    private Transform progressTechLevel, progressSpacePilot, progressFleetCommander, progressGeology, progressExplorer;

    private PlayerControl pc;
    private Tooltip tooltip;
    /// <summary>
    /// Countdown in seconds to the next ShowData call from Update.
    /// </summary>
    private float timeCount;
    private InfoPanelControl ipc;

    void Awake()
    {
        // Only mainPanel is found in Awake, so it exists before any Start runs. Everything else is
        // looked up in Start.
        mainPanel = transform.Find("MainPanel").gameObject;
    }

    void Start()
    {
        skillsPanel = transform.Find("SkillsPanel").gameObject;
        resetPointsText = skillsPanel.transform.Find("ResetPointsText").GetComponent<Text>();

        knowledgePanel = transform.Find("KnowledgePanel").gameObject;

        // Creates the perks panel up front, hidden. CloseSubPanels and OpenPerksPanel can then
        // rely on it.
        if (perksPanel == null) InstantiatePerksPanel();

        // Each knowledge row must contain "Points" and "Progress" children. A missing name makes
        // Find return null and the chained call throw.
        techLevelText = knowledgePanel.transform.Find("TechLevel").Find("Points").GetComponentInChildren<Text>();
        spacePilotText = knowledgePanel.transform.Find("SpacePilot").Find("Points").GetComponentInChildren<Text>();
        explorerText = knowledgePanel.transform.Find("Explorer").Find("Points").GetComponentInChildren<Text>();
        geologyText = knowledgePanel.transform.Find("Geology").Find("Points").GetComponentInChildren<Text>();
        fleetCommanderText = knowledgePanel.transform.Find("FleetCommander").Find("Points").GetComponentInChildren<Text>();
        fleetCommanderEffectText = knowledgePanel.transform.Find("FleetCommander").Find("Effect").GetComponent<Text>();

        progressTechLevel = knowledgePanel.transform.Find("TechLevel").Find("Progress").transform;
        progressSpacePilot = knowledgePanel.transform.Find("SpacePilot").Find("Progress").transform;
        progressFleetCommander = knowledgePanel.transform.Find("FleetCommander").Find("Progress").transform;
        progressGeology = knowledgePanel.transform.Find("Geology").Find("Progress").transform;
        progressExplorer = knowledgePanel.transform.Find("Explorer").Find("Progress").transform;

        statsPanel = transform.Find("StatsPanel").gameObject;
        ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();

        for (int i = 0; i < panelTittles.Length; i++)
        {
            panelTittles[i] = skillsPanel.transform.Find("Panel" + i).Find("Tittle").GetComponent<Text>();
            skillPassives[i] = skillsPanel.transform.Find("Panel" + i).Find("Passive").GetComponentInChildren<Text>();
        }

        mainTitle = mainPanel.transform.Find("Title").GetComponent<Text>();

        levelText = mainPanel.transform.Find("LevelText").GetComponent<Text>();
        xpText = mainPanel.transform.Find("XPText").GetComponent<Text>();
        skillPointsText = mainPanel.transform.Find("SkillPointsText").GetComponent<Text>();

        labelXp = statsPanel.transform.Find("LabelXp").GetComponent<Text>();
        labelStats = statsPanel.transform.Find("LabelStats").GetComponent<Text>();
        labelRep = statsPanel.transform.Find("LabelRep").GetComponent<Text>();

        tooltip = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip").GetComponent<Tooltip>();
        pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();

        // All panels start hidden. They only become visible through Open.
        mainPanel.SetActive(false);
        skillsPanel.SetActive(false);
        knowledgePanel.SetActive(false);
        statsPanel.SetActive(false);
    }

    void Update()
    {
        // Only the skills tab is refreshed live. The other tabs keep whatever ShowData wrote when
        // Open ran.
        if (skillsPanel.activeSelf)
        {
            timeCount -= Time.deltaTime;
            if (timeCount <= 0)
            {
                ShowData();
                timeCount = 0.1f;
            }
        }
    }

    void ShowData()
    {
        mainTitle.text = PChar.Char.Name();
        levelText.text = Lang.Get(5, 41) + ": <b>" + PChar.Char.level + "</b>";
        xpText.text = Lang.Get(5, 42) + ": <b>" + PChar.Char.currXP.ToString("N0") + " / " + PChar.nextLevelXP.ToString("N0") + "</b>";
        resetPointsText.text = Lang.Get(0, 148, PChar.Char.resetSkillsPoints.ToString());

        // The count is drawn in cyan when points are left to spend and in gray at zero.
        if (PChar.Char.skillPoints > 0)
            skillPointsText.text = Lang.Get(5, 43) + ": <b><size=18>" + ColorSys.cyan + PChar.Char.skillPoints + "</color></size></b>";
        else
            skillPointsText.text = Lang.Get(5, 43) + ": <b><size=18>" + ColorSys.gray + PChar.Char.skillPoints + "</color></size></b>";

        for (int i = 0; i < panelTittles.Length; i++)
        {
            int skillLvl = PChar.Char.GetSkillTreeLevel(i);
            // Trees with at least one level show it highlighted in brackets. Otherwise the plain
            // text "(0)" is shown. Tree i takes its title from language entry 78 + i.
            if (skillLvl > 0)
                panelTittles[i].text = Lang.Get(0, 78 + i) + " (<b>" + ColorSys.infoPos + skillLvl + "</color></b>)";
            else
                panelTittles[i].text = Lang.Get(0, 78 + i) + " (0)";

            skillPassives[i].text = SkillDB.GetPassiveString(i);
        }

        string s1 = ColorSys.silver;
        string s2 = "";
        // In each knowledge row, s1 colours the base value and s2 adds the boosted extra. For
        // example, if the base is 3 and the boosted value is 5, qty is 2 and the row reads "3 +2".
        // When qty is zero or less, s2 stays empty.
        int qty = PChar.TechLevel() - PChar.techLevel;
        if (qty > 0) s2 = ColorSys.infoPos + " +" + qty + "</color>";
        techLevelText.text = s1 + PChar.techLevel + "</color>" + s2;
        // The bar is scaled on x only, so GetKnowledgeProgress acts as the fill fraction. Rows use
        // progress indices 0, 1, 2, 4 and 5.
        progressTechLevel.localScale = new Vector3(PChar.Char.GetKnowledgeProgress(0), 1, 1);

        s1 = ColorSys.darkGray;
        // Tech level is always silver. The other rows turn dark gray when their base value is
        // zero.
        if (PChar.SpacePilot() > 0) s1 = ColorSys.silver;
        qty = PChar.SpacePilot() - PChar.Char.fighterPilot;
        s2 = "";
        if (qty > 0) s2 = ColorSys.infoPos + " +" + qty + "</color>";
        spacePilotText.text = s1 + PChar.Char.fighterPilot + "</color>" + s2;
        progressSpacePilot.localScale = new Vector3(PChar.Char.GetKnowledgeProgress(1), 1, 1);


        s1 = ColorSys.darkGray;
        if (PChar.FleetCommander(false) > 0) s1 = ColorSys.silver;
        qty = PChar.FleetCommander(true) - PChar.Char.fleetCommander;
        s2 = "";
        if (qty > 0) s2 = ColorSys.infoPos + " +" + qty + "</color>";
        fleetCommanderText.text = s1 + PChar.Char.fleetCommander + "</color>" + s2;

        int fleetMoraleBonus = PChar.FleetCommander(true);
        // The boosted fleet value sets both bonuses. A value of 4 gives 2 and 1.6. With the "0.#"
        // format these print as "2" and "1.6".
        float captainBonus = (fleetMoraleBonus * 0.5f);
        float droneBonus = (fleetMoraleBonus * 0.4f);
        fleetCommanderEffectText.text = Lang.Get(0, 94, captainBonus.ToString("0.#"), droneBonus.ToString("0.#")); //Fleet
        progressFleetCommander.localScale = new Vector3(PChar.Char.GetKnowledgeProgress(2), 1, 1);

        s1 = ColorSys.darkGray;
        if (PChar.Geology(false) > 0) s1 = ColorSys.silver;
        qty = PChar.Geology(true) - PChar.Geology(false);
        s2 = "";
        if (qty > 0) s2 = ColorSys.infoPos + " +" + qty + "</color>";
        geologyText.text = s1 + PChar.Geology(false) + "</color>" + s2;
        progressGeology.localScale = new Vector3(PChar.Char.GetKnowledgeProgress(4), 1, 1);

        s1 = ColorSys.darkGray;
        if (PChar.Explorer(false) > 0) s1 = ColorSys.silver;
        qty = PChar.Explorer(true) - PChar.Explorer(false);
        s2 = "";
        if (qty > 0) s2 = ColorSys.infoPos + " +" + qty + "</color>";
        explorerText.text = s1 + PChar.Explorer(false) + "</color>" + s2;
        progressExplorer.localScale = new Vector3(PChar.Char.GetKnowledgeProgress(5), 1, 1);

        labelXp.text = PChar.GetXpStats();
        labelStats.text = PChar.GetGeneralStats();
        labelRep.text = PChar.GetReputationString();
    }

    public void ResetSkills()
    {
        if (Application.isEditor) PChar.Char.resetSkillsPoints++; //Infinite reset on editor
        // In the editor the line above adds a point first, so this check always passes there. In a
        // build, zero points shows a warning and nothing is reset.
        if (PChar.Char.resetSkillsPoints <= 0)
        {
            ipc.ShowWarning(Lang.Get(6, 17), 1, true);
            return;
        }
        else
            PChar.Char.ResetSkills(false);

        // Every registered skill slot redraws so it reflects the cleared skills.
        for (int i = 0; i < SkillSlot.listSlots.Count; i++)
            SkillSlot.listSlots[i].UpdateScreen();

        // These run after the skill reset, so the ship stats, cargo and equipment check, and
        // installed weapons all use the post-reset state.
        pc.CalculateShip(true);
        pc.GetComponent<SpaceShip>().VerifyShipCargoAndEquipment();
        pc.InstallWeapons();
        // Reached through the parent's "StationDocking/CraftingPanel" path, so that hierarchy must
        // exist.
        transform.parent.Find("StationDocking").Find("CraftingPanel").GetComponent<WeaponCrafting>().ResetWeapon();
    }

    public void MouseOverResetButton()
    {
        PChar.ShowTutorial(25, false);
    }

    public void ShowKnowledgeDetail(string knowledgeName)
    {
        // Clears the image and extras before the text is shown. A name that matches none of the
        // four strings leaves only this cleared tooltip.
        tooltip.sprite = null;
        tooltip.showExtras = false;
        tooltip.showImageText = false;

        if (knowledgeName == "Space Pilot") tooltip.ShowItem(PChar.GetSpacePilotBonus());
        if (knowledgeName == "Fleet Commander") tooltip.ShowItem(PChar.GetFleetCommanderBonus());
        if (knowledgeName == "Geology") tooltip.ShowItem(Mining.GetMiningChances(PChar.Geology(true)));
        if (knowledgeName == "Explorer") tooltip.ShowItem(PChar.GetExplorerBonus());
    }

    public void HideTooltip()
    {
        tooltip.gameObject.SetActive(false);
    }

    void CloseSubPanels()
    {
        skillsPanel.SetActive(false);
        knowledgePanel.SetActive(false);
        statsPanel.SetActive(false);
        // perksPanel may not exist yet, so it is tested before use.
        if (perksPanel) perksPanel.SetActive(false);
        tooltip.gameObject.SetActive(false);
    }

    void InstantiatePerksPanel()
    {
        // Parented to this screen with a fixed position and size. Its own close button is hidden
        // and it starts inactive.
        perksPanel = Instantiate(perksPanelRef, transform);
        perksPanel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -58.61f, 0);
        perksPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(1100, 522);
        perksPanel.transform.Find("BtnClose").gameObject.SetActive(false);
        perksPanel.SetActive(false);
    }

    void OpenPerksPanel()
    {
        // Creates the panel here if Start has not yet done so.
        if (perksPanel == null) InstantiatePerksPanel();

        perksPanel.SetActive(true);
        perksPanel.GetComponent<PerksPanel>().ShowCharPerks();
    }

    public void Open(int mode)
    {
        UICoverControl.inst.AdjustCoverSize(1);
        pc.BlockControls();
        SideInfo.SetDiscreet();

        // Data is filled before the panels are shown, so the first frame shows current values.
        ShowData();

        mainPanel.SetActive(true);
        // Hides every sub-panel so only the one picked by the switch is visible. A mode outside 1
        // to 4 leaves just the main panel showing.
        CloseSubPanels();

        switch (mode)
        {
            case 1:
                skillsPanel.SetActive(true);
                PChar.ShowTutorial(6);
                break;
            case 2:
                knowledgePanel.SetActive(true);
                PChar.ShowTutorial(7);
                break;
            case 3:
                OpenPerksPanel();
                break;
            case 4:
                statsPanel.SetActive(true);
                PChar.ShowTutorial(8);
                break;
        }
    }

    public void OpenClose(int mode)
    {
        // The test looks only at the skills panel. If another tab is open, this call switches tabs
        // through Open instead of closing.
        if (skillsPanel.activeSelf) Close();
        else Open(mode);
    }

    public void Close()
    {
        mainPanel.SetActive(false);
        CloseSubPanels();

        // Undoes the BlockControls, SetDiscreet and cover-size changes made in Open.
        pc.ReleaseControls();

        SideInfo.SetNormal();
        UICoverControl.inst.AdjustCoverSize(0);
    }
}
