/*
 * Drives the quest list and quest dialog UI, and the checks that move the player's active quests
 * from offer, through progress, to finish and reward. Several verification methods scan the shared
 * active-quest list from the character data. When one finds a quest complete, it calls
 * OpenQuestDialog with status 2 and writes status 2 back into the list if that call returns false.
 * OpenQuestDialog fills in text, rewards, objectives and two buttons whose actions are stored as
 * the codes btnPosCode and btnNegCode; BtnPositiveClick and BtnNegativeClick later switch on those
 * codes to accept, finish, decline or close. CompleteQuest pays out rewards, flushes the quest and
 * opens chained or follow-up quests, and UpdateMinimapIcons redraws the minimap, waypoint and
 * galaxy-map markers after most changes. Dialogs raised by the game rather than the player pause
 * time with Time.timeScale 0 until Close or a completion path sets it back to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using Steamworks;

/// <summary>
/// Used as one scene component reached through the static instance. Awake looks up many children
/// and tagged objects by name, so a renamed or missing object leaves a null and the next access on
/// it fails.
/// </summary>
public class QuestControl : MonoBehaviour {
    /// <summary>
    /// Set in Awake. A second component overwrites it after only logging an error.
    /// </summary>
    public static QuestControl instance;

    /// <summary> Equal to index in Station Quest list. -1 when it's not a station quest. </summary>
    [Tooltip("Equal to index in Station Quest list. -1 when it's not a station quest.")]
    public int isStationQuest = -1;
    /// <summary>
    /// Prefab cloned into the list panel whenever there are more active quests than slot children.
    /// </summary>
    public GameObject questSlot;			//Attribute in inspector
    /// <summary>
    /// Prefab used both for objective lines in the dialog and for the fixed XP, credits and
    /// reputation reward lines.
    /// </summary>
    public GameObject objectiveGO;			//Attribute in inspector
    /// <summary>
    /// Prefab for choosable reward slots, created by UpdateQuestSlots when a quest has more rewards
    /// than the panel has children.
    /// </summary>
    public GameObject chooseRewardGO;		//Attribute in inspector
    /// <summary>
    /// These three prefabs are cloned by UpdateMinimapIcons when more markers are needed than
    /// already exist.
    /// </summary>
    public GameObject minimapIcon;			//Attribute in inspector
    public GameObject galaxymapIcon;		//Attribute in inspector
    public GameObject waypointArrow;		//Attribute in inspector
    /// <summary>
    /// Overwritten in Awake by the ObjectiveTitle child of the main panel, whatever the inspector
    /// held.
    /// </summary>
    public GameObject objectiveTitle;		//Attribute in inspector
    [HideInInspector]
    public GameObject listPanel;
    [HideInInspector]
    public GameObject mainPanel;
    [HideInInspector]
    public GameObject abandonPanel;
    /// <summary>
    /// Indexed by quest.fontIndex to choose the dialog's main text font, so every index a quest
    /// uses must exist here.
    /// </summary>
    public Font[] fonts;                    //Attribute in inspector
    /// <summary>
    /// Polled by Update every half second: a value above 0 runs VerifyFactionQuests once, after
    /// which both fields are reset to -1 and 0, so the rank must already be set when the ID is
    /// read.
    /// </summary>
    public int verifyFactionID = -1;
    public int verifyFactionRank = 0;


    private Transform slotListPanel;
    private Transform objectivesPanel;
    private Transform chooseRewardsPanel;
    private Transform fixedRewardsPanel;
    private Transform minimapIconsGroup;
    private Transform galaxymapIconsGroup;
    private Transform waypointArrowsGroup;
    /// <summary>
    /// The quest shown in the main panel. Button handlers, CompleteQuest, AbandonQuest and Close
    /// all act on it, so OpenQuestDialog must have set it before they run.
    /// </summary>
    private Quest quest;
    private Text questTitle;
    private Text mainText;
    private Text questLevel;
    private Text timeToCompleteText;

    private GameObject btnPositive;
    private GameObject btnNegative;
    private GameObject questCompletedGO;
    private PlayerControl pc;
    private CargoSystem cs;
    /// <summary>
    /// Positive button action: 216 close, 217 accept, 219 finish, 0 hides the button. Read by
    /// AdjustScreen, BtnPositiveClick and for the button label.
    /// </summary>
    private int btnPosCode;
    /// <summary>
    /// Negative button action: 218 decline, 220 close without verification, 0 hides the button.
    /// </summary>
    private int btnNegCode;
    /// <summary>
    /// Holds the same list object as PChar.Char.activeQuests once Setup or any method that
    /// reassigns it has run, so element writes here change the character's quest data directly.
    /// </summary>
    private List<Quest> activeQuests;
    private Tooltip tooltip;
    private Tooltip tooltip2;
    private Inventory inventory;
    private InfoPanelControl ipc;
    private DockingUI dockingUI;
    private GalaxyMap galaxyMap;
    private MinimapControl mmc;
    private GameManager gm;


    /// <summary>
    /// Half-second timer for the background quest checks in Update; it starts at 1, so the first
    /// check waits one second.
    /// </summary>
    private float count = 1f;
    /// <summary>
    /// Tenth-of-a-second timer for refreshing the countdown of the open dialog.
    /// </summary>
    private float count2 = 1;



    /// <summary>
    /// True while either the list or the main quest panel is visible.
    /// </summary>
    public bool anyPanelActive {
        get { return listPanel.activeSelf || mainPanel.activeSelf; }
    }

    /// <summary>
    /// Caches every panel, text and button by hierarchy name, plus tagged scene objects, then hides
    /// both panels so nothing shows until a list or dialog is opened.
    /// </summary>
    void Awake() {
        if (instance != null && instance != this) { Debug.Log("ERROR: Double Instance of QuestControl"); }
        instance = this;

        listPanel = transform.Find("ListPanel").gameObject;
        slotListPanel = listPanel.transform.Find("ScrollView").Find("Panel").transform;

        mainPanel = transform.Find("MainPanel").gameObject;
        objectivesPanel = mainPanel.transform.Find("ObjectivesPanel");
        objectiveTitle = mainPanel.transform.Find("ObjectiveTitle").gameObject;
        chooseRewardsPanel = mainPanel.transform.Find("ChooseRewardsPanel");
        fixedRewardsPanel = mainPanel.transform.Find("FixedRewardsPanel");
        abandonPanel = mainPanel.transform.Find("AbandonPanel").gameObject;
        questTitle = mainPanel.transform.Find("QuestTitle").GetComponent<Text>();
        questLevel = mainPanel.transform.Find("QuestLevel").GetComponent<Text>();
        mainText = mainPanel.transform.Find("MainText").GetComponent<Text>();
        btnPositive = mainPanel.transform.Find("MainButtons").Find("BtnPositive").gameObject;
        btnNegative = mainPanel.transform.Find("MainButtons").Find("BtnNegative").gameObject;
        questCompletedGO = mainPanel.transform.Find("QuestCompletedText").gameObject;
        timeToCompleteText = mainPanel.transform.Find("TimeToComplete").GetComponent<Text>();

        // The player object must carry the Player tag and a PlayerControl. Its CargoSystem is used
        // for package space checks, item removal and reward storage.
        pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
        cs = pc.GetComponent<CargoSystem>();

        Transform mainCanv = GameObject.FindGameObjectWithTag("MainCanvas").transform;
        tooltip = mainCanv.Find("Tooltip").GetComponent<Tooltip>();
        tooltip2 = mainCanv.Find("Tooltip2").GetComponent<Tooltip>();
        inventory = mainCanv.Find("Inventory").GetComponent<Inventory>();

        waypointArrowsGroup = mainCanv.Find("MinimapTemp").Find("WaypointArrows");
        // Minimap quest icons sit under the TempObjects object, while their waypoint arrows sit on
        // the canvas; the same child index pairs an icon with its arrow.
        minimapIconsGroup = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("QuestIcons");
        galaxymapIconsGroup = GameObject.FindGameObjectWithTag("GalaxyMap").transform.Find("Objects").Find("QuestIcons");

        galaxyMap = GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>();
        mmc = GameObject.FindGameObjectWithTag("SecondaryCamera").GetComponent<MinimapControl>();
        gm = GameManager.instance;

        ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();
        dockingUI = transform.parent.Find("StationDocking").GetComponent<DockingUI>();

        mainPanel.SetActive(false);
        listPanel.SetActive(false);
    }

    /// <summary>
    /// VerifyQuestsByType also calls Setup, so whichever runs first binds the list and draws the
    /// markers.
    /// </summary>
    void Start() {
        Setup();
    }

    /// <summary>
    /// Binds activeQuests and draws the initial map markers only the first time; later calls do
    /// nothing. Other methods rebind the list directly from PChar.Char.
    /// </summary>
    private void Setup() {
        if (activeQuests == null) {
            activeQuests = PChar.Char.activeQuests;
            UpdateMinimapIcons();
        }
    }

    /// <summary> If mainPanel active, stick it next to the list panel </summary>
    private void AdjustScreen() {
        // With the list open, the whole control moves right to x 150. The main panel then drops
        // its own background and is at least 600 high so it sits beside the list. Otherwise it
        // returns to x 20 with its background and no minimum height.
        if (listPanel.activeSelf) {
            transform.localPosition = new Vector3(150f, 0, 0);
            mainPanel.transform.Find("BG").gameObject.SetActive(false);
            mainPanel.GetComponent<LayoutElement>().minHeight = 600f;

            // 216 is the close code, so a dialog that only offers Close loses that button while
            // the list is visible.
            if (btnPosCode == 216)
                btnPositive.SetActive(false);

        } else {
            transform.localPosition = new Vector3(20, 0, 0);
            mainPanel.GetComponent<LayoutElement>().minHeight = 0;
            mainPanel.transform.Find("BG").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Removes every active quest that has the given ref code and whose first objective's par1
    /// equals the sector index. Quests without objectives are kept.
    /// </summary>
    public void RemoveDistressSignalQuests(int questRef, int sectorIndex) {
        activeQuests = PChar.Char.activeQuests;

        for (int i = 0; i < activeQuests.Count; i++) {
            Quest aq = activeQuests[i];
            if (aq.refCode == questRef && aq.objectives != null && aq.objectives.Length > 0 && aq.objectives[0].par1 == sectorIndex) {
                activeQuests.RemoveAt(i);
                // Stepping back keeps the quest that slid into slot i from being skipped after
                // RemoveAt.
                i--;
            }
        }
    }

    /// <summary>
    /// Runs two timers. Every half second (the first after one second) it runs the elimination,
    /// timeout and pending faction checks. Every tenth of a second while the dialog is open it
    /// refreshes the countdown.
    /// </summary>
    void Update() {
        count -= Time.deltaTime;
        if (count <= 0) {
            // Elimination checks are skipped while a dialog is open, since they can open a dialog
            // of their own.
            if (pc != null && !mainPanel.activeSelf) { //verificar quests de eliminar npcs no radar, se for o player no principal
                VerifyClearEliminateQuests(pc.transform);
            }
            if (pc != null) { VerifyQuestTimeout(pc.transform); }
            // A faction check is pending; it runs once and the request is then cleared.
            if (verifyFactionID > 0) {
                VerifyFactionQuests();
                verifyFactionID = -1;
                verifyFactionRank = 0;
            }
            count = 0.5f;
        }

        if (mainPanel.activeSelf) {
            count2 -= Time.deltaTime;
            if (count2 <= 0) {
                UpdateActiveQuest();
                count2 = 0.1f;
            }
        }
    }

    /// <summary>
    /// Offers faction quests by ref code after a faction ID and rank have been reported. Nothing is
    /// offered unless the player holds at least one of perks 0, 1 or 2.
    /// </summary>
    public void VerifyFactionQuests() {
        bool joinedRaiders = PChar.HasPerk(0);
        bool joinedPirates = PChar.HasPerk(1);
        bool joinedAssassins = PChar.HasPerk(2);

        //Enemy Repeatable quests
        if (verifyFactionID == 4 || verifyFactionID == 5) {
            // For factions 4 or 5 at rank 1, quest 1606 is offered only when it is neither active
            // nor completed.
            if (verifyFactionRank == 1 && (joinedRaiders || joinedPirates || joinedAssassins)) {
                if (!PChar.Char.HasQuest(1606) && !PChar.Char.CompletedQuest(1606)) {
                    OpenQuestDialog(QuestDB.GetQuestRef(1606), 0, false); //Enemy of Enemy
                }
            }
        }
        // At rank 2 or higher, faction 4 offers quest 1000 and faction 5 offers quest 1200. Each
        // is opened as a game-raised offer, which pauses time.
        if (verifyFactionID == 4 && verifyFactionRank >= 2 && (joinedRaiders || joinedPirates || joinedAssassins)) {
            OpenQuestDialog(QuestDB.GetQuestRef(1000), 0, false); //Retake base
        }
        if (verifyFactionID == 5 && verifyFactionRank >= 2 && (joinedRaiders || joinedPirates || joinedAssassins)) {
            OpenQuestDialog(QuestDB.GetQuestRef(1200), 0, false); //Retake base
        }
    }

    /// <summary>
    /// Toggles the list. Closing also runs quest verification; opening rebuilds the slots and
    /// verifies.
    /// </summary>
    public void OpenCloseQuestList() {
        if (listPanel.activeSelf) {
            Close(true);
        } else {
            OpenQuestList(true);
        }
    }

    /// <summary>
    /// Rebuilds the list from the character's active quests, reusing slot children and creating
    /// more as needed, then sizes the scroll content and hides spare slots.
    /// </summary>
    public void OpenQuestList(bool verifyQuests) {
        activeQuests = PChar.Char.activeQuests;

        int i = 0;
        foreach (Quest aq in activeQuests) {
            if (i >= slotListPanel.childCount) {
                // A slot is created only when the panel holds fewer children than quests; existing
                // children are reused in order.
                Instantiate(questSlot, slotListPanel).transform.SetParent(slotListPanel, false);
            }

            string questColor = ColorSys.white;
            if (aq.type == QuestType.LocalQuest) { questColor = ColorSys.infoText2; } //light-blue
            if (aq.type == QuestType.SpecialQuest) { questColor = ColorSys.infoText3; } //red
            string questLabel = questColor + QuestDB.Name(aq) + "</color>";

            // Quests that can already be turned in get a check mark before their colored name.
            if (QuestDB.IsQuestReadyToTurnIn(aq, pc.transform)) {
                questLabel = ColorSys.infoPos + "<size=14>✓</size></color> " + questLabel;
            }

            slotListPanel.GetChild(i).GetComponent<QuestSlot>().Setup(i, aq, questLabel);
            slotListPanel.GetChild(i).gameObject.SetActive(true);
            i++;
        }

        listPanel.SetActive(true);
        // Each row takes 22 units plus a 5-unit margin; for example, 4 quests give a content
        // height of 4 * 22 + 5 = 93.
        Vector2 size = new Vector2(slotListPanel.GetComponent<RectTransform>().sizeDelta.x, (i * 22) + 5);
        slotListPanel.GetComponent<RectTransform>().sizeDelta = size;

        // i now equals the quest count, so every leftover slot from a longer earlier list is
        // hidden.
        for (; i < slotListPanel.childCount; i++) { slotListPanel.GetChild(i).gameObject.SetActive(false); }


        // With no dialog open, the first quest is shown in its in-progress state as a
        // player-called dialog, so time keeps running; OpenQuestDialog then calls AdjustScreen
        // itself. AdjustScreen is called directly only when no dialog is opened here.
        if (!mainPanel.activeSelf && activeQuests.Count > 0) {
            OpenQuestDialog(activeQuests[0], 1, true);
        } else {
            AdjustScreen();
        }

        if (verifyQuests) { VerifyAllQuests(pc.transform); }

        PChar.ShowTutorial(19, true);
        pc.BlockControls(false);
    }

    //closes the galaxy map and minimap, whichever is open
    private void VerifyClosePanels() {
        // The galaxy map is toggled only when its selection canvas exists and is visible.
        if (galaxyMap.selCanvas != null && galaxyMap.selCanvas.activeSelf) {
            galaxyMap.ShowHideGalaxyMap();
        }
        if (mmc.status == 2) { //set minimap back to small or off mode
            mmc.status = 1;
            mmc.UpdateMap(false, false);
        }
    }

    /// <summary>
    /// Refreshes the countdown of an accepted timed quest; a deliveryTime of 0 marks a quest with
    /// no time limit.
    /// </summary>
    private void UpdateActiveQuest() {
        if (!mainPanel.activeSelf) { return; }
        if (quest.status == 1 && quest.deliveryTime != 0) {
            ShowTimeLeftToComplete(quest, false);
        }
    }

    /// <summary>
    /// Shows either the full time allowed (baseTime, used for the offer) or the time still left,
    /// after a small two-line spacer, inside a localized template.
    /// </summary>
    private void ShowTimeLeftToComplete(Quest quest, bool baseTime) {
        timeToCompleteText.gameObject.SetActive(true);

        int timeLeft;
        string timeStr = "<size=10>\n\n</size>";
        if (baseTime) {
            timeLeft = (int)quest.deliveryTime;
            timeStr += QuestDB.GetBaseTimeToCompleteStr(quest, true);
        } else {
            timeLeft = QuestDB.GetTimeLeftToComplete(quest);
            timeStr += QuestDB.GetTimeLeftToCompleteStr(quest, true);
        }

        // More than 30 left uses the informational color, and 30 or less the warning color; for
        // example, 45 is informational and 20 is a warning.
        string color = (timeLeft > 30) ? ColorSys.infoText2 : ColorSys.infoNeg;
        timeToCompleteText.text = Lang.Get(5, 409, color + timeStr + "</color>");
    }

    /// <summary>
    /// Overload for dialogs that are not station quests; it passes -1 as the station index.
    /// </summary>
    public bool OpenQuestDialog(Quest newQuest, int status = 0, bool calledByPlayer = false) {
        return OpenQuestDialog(newQuest, status, calledByPlayer, -1);
    }


    /// <summary>
    /// Shows the main panel for a quest in state 0 (offer), 1 (in progress) or 2 (ready to finish).
    /// It returns true only when an auto-complete quest was completed on the spot. Every other path
    /// returns false, including a normal display, so callers treat false as the quest still sitting
    /// in the list.
    /// </summary>
    public bool OpenQuestDialog(Quest newQuest, int status, bool calledByPlayer, int stationQuestIndex) {

        /*WELCOME TO THE QUEST CONTROL*/
        isStationQuest = stationQuestIndex;

        // Resets what the previous dialog left behind: the countdown, abandon panel and completion
        // banner come back only if the branches below turn them on.
        pc.StopShake();
        VerifyClosePanels();
        questCompletedGO.SetActive(false);
        timeToCompleteText.gameObject.SetActive(false);
        abandonPanel.SetActive(false);

        //--Verify Quest--
        if (newQuest.refCode <= 0) {
            // A quest without a positive ref code is rejected, and time is set back to normal
            // speed so an earlier paused dialog cannot leave the game stopped.
            Debug.Log("ERROR, no Quest Ref Code");
            Time.timeScale = 1f;
            return false;
        }
        // A level of -1 means using the level of the current sector.
        if (newQuest.level == -1) {
            newQuest.level = GameData.data.GetCurrentSector().level;
        }

        // From here on, the verified quest returned by QuestDB is the dialog's quest.
        quest = QuestDB.VerifyGeneratedData(newQuest, -1, null);
        activeQuests = PChar.Char.activeQuests;
        // A quest stored as ready to finish is checked again. If it is still completed, the finish
        // state is shown; otherwise both the dialog and the quest fall back to in progress.
        if (quest.status == 2) {
            if (QuestDB.IsQuestCompleted(quest, pc.transform)) {
                status = 2;
            } else {
                status = 1;
                quest.status = 1;
            }
        }

        // Objective and reward children are sized before they are filled below; by default only
        // the Close button is shown.
        UpdateQuestSlots();
        btnPosCode = 216; //close
        btnNegCode = 0;

        //--Set basic Text--
        mainText.font = fonts[quest.fontIndex];
        string questTitleStr = QuestDB.Name(quest);
        questTitle.text = questTitleStr;
        // The level number is colored by GetDifficultyColor for the character, and quest ranks 1
        // and 2 append an extra label.
        string difColor = PChar.Char.GetDifficultyColor(quest.level);
        questLevel.text = Lang.Get(0, 232, difColor + "<b>" + quest.level + "</b></color>");
        if (quest.rank == 1) { questLevel.text += " (<b>" + Lang.Get(0, 287) + "</b>)"; } //Gold
        if (quest.rank == 2) { questLevel.text += " (<b>" + Lang.Get(0, 289) + "</b>)"; } //Platinum

        //--Set up based on Status--
        //start
        if (status == 0) {
            // Offer: an auto-accept quest is added at once and keeps only Close, and a failed
            // accept aborts without showing the panel. Other quests get Accept and Decline.
            SoundSys.PlaySound(6, false);

            if (quest.autoAccept) {
                if (!AcceptQuest(quest, true)) {
                    return false;
                }
            } else {
                btnPosCode = 217; //accept // quit
                btnNegCode = 218; // decline // about
            }
            ShowNPC(quest.startNPC, quest.spriteOverride1);
            mainText.text = QuestDB.StartText(quest);
            SetRewards(0);

            // The offer shows the full time allowed, not a remaining time.
            if (quest.deliveryTime != 0) {
                ShowTimeLeftToComplete(quest, true);
            }
        }

        //middle
        if (status == 1) {
            // In progress: the start NPC is shown again with the middle text, and only Close is
            // offered.
            SoundSys.PlaySound(13, false);
            ShowNPC(quest.startNPC, quest.spriteOverride1);
            mainText.text = QuestDB.MidText(quest);
            SetRewards(1);

            if (quest.deliveryTime != 0) {
                ShowTimeLeftToComplete(quest, false);
            }
        }

        //finish
        if (status == 2) {
            // An auto-complete quest that is really done skips the panel and pays out immediately,
            // returning true.
            if (quest.autoComplete && QuestDB.IsQuestCompleted(quest, pc.transform)) {
                CompleteQuest(-1);
                return true;
            }

            SoundSys.PlaySound(2, true);
            ShowNPC(quest.finishNPC, quest.spriteOverride2);
            // Finish. SetRewards clears this code again when one of several rewards must be
            // chosen.
            btnPosCode = 219; //finish
            mainText.text = QuestDB.EndText(quest);
            SetRewards(2);
            // A quest parameter named btnClose adds a second close button that skips quest
            // verification.
            if (QuestDB.ParamExists(quest, "btnClose")) {
                btnNegCode = 220; //close
            }

            // The completed banner appears only when the first objective is a real objective, not
            // NoObjective.
            if (quest.objectives == null || quest.objectives.Length == 0) {
                questCompletedGO.SetActive(false);
            } else {
                questCompletedGO.SetActive(quest.objectives[0].type != QuestObjectiveType.NoObjective);
            }
        }

        AdjustAbandonPanel(status);

        //setup Quest Objectives
        string[] objStr = QuestDB.GetObjectivesString(quest, pc.transform);
        // Each objective string fills the child with the same index; UpdateQuestSlots has already
        // matched the child count to the quest's objectives.
        for (int i = 0; i < objStr.Length; i++) {
            objectivesPanel.GetChild(i).GetComponent<QuestObjectiveSlot>()
                .Setup(quest, quest.objectives[i], objStr[i]);
        }

        // The objectives heading shows only when the first objective produced text.
        if (objStr.Length > 0 && objStr[0] != null) {
            objectiveTitle.SetActive(true);
        } else {
            objectiveTitle.SetActive(false);
        }

        //--Btn Names--
        if (btnPosCode != 0) {
            // Labels are set from the final codes, after SetRewards may have set the positive code
            // to 0.
            btnPositive.transform.GetChild(0).GetComponent<Text>().text = QuestDB.ButtonText(quest, btnPosCode);
            btnPositive.SetActive(true);
        } else {
            btnPositive.SetActive(false);
        }

        if (btnNegCode != 0) {
            btnNegative.SetActive(true);
            btnNegative.transform.GetChild(0).GetComponent<Text>().text = QuestDB.ButtonText(quest, btnNegCode);
        } else {
            btnNegative.SetActive(false);
        }

        //--Show Panel--
        mainPanel.SetActive(true);
        // AdjustScreen runs after the panel is active, so the layout matches whether or not the
        // list is open.
        AdjustScreen();
        pc.BlockControls(false);

        if (quest.blockKeyboard) {
            // The keyboard is blocked only at the offer or when the quest is finished; Close and
            // CompleteQuest release it.
            if (quest.status == 0 || QuestDB.IsQuestCompleted(quest, pc.transform)) {
                PlayerControl.inst.blockKeyboard = true;
                UICoverControl.inst.AdjustCoverSize(2);
            }
        }

        if (!calledByPlayer) {
            // Game-raised dialogs pause the game; Close and some paths in CompleteQuest set
            // timeScale back to 1.
            Time.timeScale = 0f;
        }
        InterfaceFade.inst.Finish();

        // A dialog that was shown returns false; callers then write status 2 into the list
        // themselves.
        return false;
    }
	
	///blank, string ou index
    private void ShowNPC(int index, string spriteOverride) {
        // A sprite override takes priority over the NPC index and shows the picture without a
        // name. A negative index with no override hides the NPC block.
        if (spriteOverride != string.Empty) {
            // The override is a resource path relative to Sprites/.
            mainPanel.transform.Find("NPC").Find("Image").GetComponent<Image>().sprite = ObjManager.GetSprite("Sprites/" + spriteOverride);
            mainPanel.transform.Find("NPC").Find("Name").GetComponent<Text>().text = string.Empty;
            mainPanel.transform.Find("NPC").gameObject.SetActive(true);
            return;
        }
        if (index >= 0) {
            BaseCharacter npc = GameData.data.NPCs[index];
            mainPanel.transform.Find("NPC").Find("Image").GetComponent<Image>().sprite = npc.GetImage();
            mainPanel.transform.Find("NPC").Find("Name").GetComponent<Text>().text = npc.Name();
            mainPanel.transform.Find("NPC").gameObject.SetActive(true);
            return;
        }
        mainPanel.transform.Find("NPC").gameObject.SetActive(false);
    }

    /// <summary>
    /// Decides which reward areas show. For example, three choosable rewards in the finish state
    /// show the choose-one heading, make the slots selectable and set btnPosCode to 0, so no Finish
    /// button appears. The same three rewards in the offer or middle state use the plain list
    /// heading.
    /// </summary>
    private void SetRewards(int status) {
        Transform txtReward = mainPanel.transform.Find("RewardTitle");
        Transform chooseReward = mainPanel.transform.Find("ChooseRewardsPanel");
        bool chooseOne = false;
        bool showFixedRewards = false;

        // Fixed rewards are shown when any of the XP, credits or reputation modifiers is nonzero.
        if (quest.xpRewardMod != 0 || quest.creditsRewardMod != 0 || quest.repRewardMod != 0) {
            showFixedRewards = true;
        }

        txtReward.gameObject.SetActive(false);
        chooseReward.gameObject.SetActive(false);

        if (quest.rewards.Length != 0 || showFixedRewards) {
            txtReward.gameObject.SetActive(true);
        }
        if (quest.rewards.Length > 0) {
            chooseReward.gameObject.SetActive(true);
        }

        //text "1 reward"/"choose 1 reward"
        if (quest.rewards.Length <= 1) {
            // Zero or one reward uses the single-reward heading.
            txtReward.GetComponent<Text>().text = Lang.Get(0, 226);
        }
        if (quest.rewards.Length > 1) {
            if (status < 2) {
                txtReward.GetComponent<Text>().text = Lang.Get(0, 228);
            } else {
                txtReward.GetComponent<Text>().text = Lang.Get(0, 227);
                chooseOne = true;
                // Setting this code to 0 takes effect only because OpenQuestDialog sets the button
                // labels after calling SetRewards.
                btnPosCode = 0;
            }
        }

        //setup rewards
        for (int i = 0; i < quest.rewards.Length; i++) {
            // Each slot gets its reward and its index, and with chooseOne set it is built as a
            // selectable choice.
            chooseRewardsPanel.GetChild(i).GetComponent<ChooseRewardSlot>().reward = quest.rewards[i];
            chooseRewardsPanel.GetChild(i).GetComponent<ChooseRewardSlot>().rewardIndex = i;
            chooseRewardsPanel.GetChild(i).GetComponent<ChooseRewardSlot>().Setup(chooseOne);
        }

        // An offer whose first objective is NoObjective hides the choosable rewards and shows the
        // heading only if fixed rewards exist.
        if (status == 0 && quest.objectives != null && quest.objectives.Length > 0 && quest.objectives[0].type == QuestObjectiveType.NoObjective) {
            chooseReward.gameObject.SetActive(false);
            txtReward.gameObject.SetActive(showFixedRewards);
            if (showFixedRewards) {
                txtReward.GetComponent<Text>().text = Lang.Get(0, 226);
            }
        }

        //fixed rewards
        fixedRewardsPanel.gameObject.SetActive(showFixedRewards);
        // Fixed reward lines fill children in the order XP, credits, reputation, creating children
        // when there are too few; c counts the lines used. Example: only credits and reputation
        // nonzero, with a faction, gives c = 2, so child 0 holds credits, child 1 holds
        // reputation, and the rest are hidden.
        if (showFixedRewards) {
            int c = 0;

            if (quest.xpRewardMod != 0) {
                if (c >= fixedRewardsPanel.childCount) {
                    Instantiate(objectiveGO, fixedRewardsPanel);
                }
                fixedRewardsPanel.GetChild(c).GetComponent<Text>().text
                    = "<b>" + QuestDB.GetXpReward(quest) + " " + Lang.Get(5, 0) + "</b>"; //xp
                fixedRewardsPanel.GetChild(c).gameObject.SetActive(true);
                fixedRewardsPanel.GetChild(c).GetComponent<QuestObjectiveSlot>().Setup();
                c++;
            }
            if (quest.creditsRewardMod != 0) {
                if (c >= fixedRewardsPanel.childCount) {
                    Instantiate(objectiveGO, fixedRewardsPanel);
                }
                fixedRewardsPanel.GetChild(c).GetComponent<Text>().text
                    = "<b>" + MarketSystem.GetQuestCreditsString(QuestDB.GetCreditsReward(quest)) + "</b>";
                fixedRewardsPanel.GetChild(c).gameObject.SetActive(true);
                fixedRewardsPanel.GetChild(c).GetComponent<QuestObjectiveSlot>().Setup();
                c++;
            }
            // Reputation is listed only when the quest belongs to a faction other than 0.
            if (quest.repRewardMod != 0 && quest.faction != 0) {
                if (c >= fixedRewardsPanel.childCount) {
                    Instantiate(objectiveGO, fixedRewardsPanel);
                }
                fixedRewardsPanel.GetChild(c).GetComponent<Text>().text
                    = "<b>" + ColorSys.reputation + QuestDB.GetReputationReward(quest) + " " + Lang.Get(5, 33) + "</color></b>"; //reputation
                fixedRewardsPanel.GetChild(c).gameObject.SetActive(true);
                fixedRewardsPanel.GetChild(c).GetComponent<QuestObjectiveSlot>().Setup();
                c++;
            }
            for (; c < fixedRewardsPanel.childCount; c++) {   //remove other slots
                fixedRewardsPanel.GetChild(c).gameObject.SetActive(false);
            }
        }
    }

	

    //method returns false when quest was not accepted because an available perk is required
    
    /// <summary> returns false when quest was not accepted because an available perk is required </summary>
    private bool AcceptQuest(Quest questToAdd, bool setAsCurrent) {
        // Returns false when a local quest with the same ref code is already active, when a
        // courier package does not fit in cargo, or when a close-on-accept quest has already
        // closed the dialog. True means the quest was added and the dialog is still open.
        if (questToAdd.type == QuestType.LocalQuest && PChar.Char.GetActiveQuestIndexByRefCode(questToAdd.refCode) >= 0) {
            return false;
        }
        // The cargo check below uses the verified quest data.
        questToAdd = QuestDB.VerifyGeneratedData(questToAdd, -1, null);
        if (questToAdd.objectives != null) {
            foreach (QuestObjective qo in questToAdd.objectives) {
                if (qo.type == QuestObjectiveType.LoadPackage) {  //if it's a courier package quest, verify cargo space for package
                    // The package item is the objective's par2, and its weight is compared with
                    // the free space CargoSystem reports for that item.
                    float packWeight = ItemDB.GetItem(qo.par2).weight;
                    if (packWeight > cs.FreeSpace(false, 3, qo.par2)) {
                        InfoPanelControl.inst.ShowWarning(Lang.Get(6, 112, packWeight.ToString("0.##")), 1, true); //{0}t cargo space required for package. Free up space and accept quest again.
                        return false;
                    } 
                }
            }
        }

        // A station quest is bought from the docking UI only after all checks have passed, and it
        // collects its chain quests. The index is then cleared, so a later accept is not treated
        // as a station purchase.
        if (isStationQuest >= 0) { //if is Station quest, get chain quests if any
            questToAdd.chainQuests = dockingUI.GetChainQuests(isStationQuest);
            dockingUI.PurchaseStationQuest(isStationQuest);
            isStationQuest = -1;
        }


        if (questToAdd.objectives != null) {
            foreach (QuestObjective qo in questToAdd.objectives) {
                if (qo.type == QuestObjectiveType.LoadPackage) {  //if it's a courier package quest, store the package
                    var cID = new CI_Data_Package(qo.par1);
                    // StoreItem returns how many packages went into the ship; 0 produces the
                    // stored-in-station message instead.
                    int storedPackages = cs.StoreItem(3, qo.par2, 1, 1, 0, -1, 0, cID);
                    string packageName = ItemDB.GetItemNameModified(ItemDB.GetItem(qo.par2), 0, false, cID);

                    if (storedPackages >= 1) {
                        SideInfo.AddMsg(Lang.Get(6, 8, packageName)); //{0} acquired
                    } else {
                        SideInfo.AddMsg(Lang.Get(6, 9, packageName)); //{0} stored in station
                    }
                }
            }
        }

        //calculate deadline
        if (questToAdd.deliveryTime != 0) {
            // The deadline is an absolute value on the GameData.timePlayed clock; for example,
            // timePlayed 1200 and deliveryTime 300 give a deadline of 1500.
            questToAdd.deadline = GameData.timePlayed + questToAdd.deliveryTime;
        }
        //--------------------------

        questToAdd.status = 1;
        // Only an accept from the dialog copies the returned id into the dialog's quest field,
        // which later finish and abandon steps use to find the entry.
        if (setAsCurrent) {
            quest.id = PChar.Char.AddQuest(questToAdd);
        } else {
            PChar.Char.AddQuest(questToAdd);
        }

        if (questToAdd.showAcceptLog) {
            SideInfo.AddMsg(Lang.Get(0, 221, QuestDB.Name(questToAdd, true))); //{0} accepted
        }

        UpdateMinimapIcons();

        // An open list is rebuilt so that it includes the new quest.
        if (listPanel.activeSelf) {
            OpenQuestList(true);
        }

        // This tutorial and the close-on-accept check read the dialog's quest field, not
        // questToAdd.
        if (quest.acceptedTutorial > 0) {
            PChar.ShowTutorial(quest.acceptedTutorial, false);
        }

        // Closing here without quest verification and returning false stops the caller from
        // closing again, and for auto-accept it stops the panel from being shown.
        if (quest.closeOnAccept) {
            Close(false);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Acts on the code chosen by OpenQuestDialog; 0 or any code not listed does nothing.
    /// </summary>
    public void BtnPositiveClick() {
        switch (btnPosCode) {
            case 216: { //close
                    Close(true);
                    break;
                }
            case 217: { //accept
                    SoundSys.PlaySound(2, true);
                    // Close runs only when AcceptQuest returned true; false means the accept was
                    // refused or the dialog was already closed.
                    if (AcceptQuest(quest, true)) {
                        Close(true);
                    }
                    break;
                }
            case 219: { //finish
                    CompleteQuest(-1);
                    break;
                }
        }
    }

    public void BtnNegativeClick() {
        // Decline opens the quest named by questOnDecline as a new offer when one is set, and
        // otherwise closes with verification.
        if (btnNegCode == 218) { //decline
            if (quest.questOnDecline > 0) {
                Quest q = QuestDB.GetQuestRef(quest.questOnDecline);
                OpenQuestDialog(q, 0, false);
            } else {
                Close(true);
            }
        } else {
            // The extra close button added by btnClose shuts the dialog without running quest
            // verification.
            if (btnNegCode == 220) {
                Close(false);
            }
        }
    }
	
	//when quests always produce the same result
	/// <summary> when quests always produce the same result </summary>
    private void ApplyHardCodedEvents(Quest quest) {
        // Quest 108 sets reputation to -1500 with factions 4 and 5, unlocks perks 1, 2 and 5, and
        // records a Steam stat through SteamUserStats, storing it immediately.
        if (quest.refCode == 108) { //the tutorial quest
            PChar.AddRep(4, -1500, false, -1, true);
            PChar.AddRep(5, -1500, false, -1, true);

            PerkDB.Unlock(1);
            PerkDB.Unlock(2);
            PerkDB.Unlock(5);

            SteamUserStats.SetStat("stat_completed_tutorial", 1);
            SteamUserStats.StoreStats();
        }

        // These ref codes lift any negative reputation with factions 4 and 5 back to zero; for
        // example, a value of -300 receives +300.
        if (quest.refCode == 113 || quest.refCode == 119 || quest.refCode == 124 || quest.refCode == 179) {
            if (PChar.Char.rep.value[4] < 0) {
                PChar.AddRep(4, -PChar.Char.rep.value[4], false, -1, false);
            }
            if (PChar.Char.rep.value[5] < 0) {
                PChar.AddRep(5, -PChar.Char.rep.value[5], false, -1, false);
            }
        }

        // Reputation with faction 3 is raised to at least 0, and factions 1 and 2 are pushed down
        // to at most -1000; a value of 250 receives -1250 and ends at -1000. Name labels,
        // hostility and minimap icons are refreshed afterwards.
        if (quest.refCode == 175) { //attack your patron
            if (PChar.Char.rep.value[3] < 0) { PChar.AddRep(3, -PChar.Char.rep.value[3], false, -1, false); }
            if (PChar.Char.rep.value[1] > -1000) { PChar.AddRep(1, -1000 - PChar.Char.rep.value[1], false, -1, false); }
            if (PChar.Char.rep.value[2] > -1000) { PChar.AddRep(2, -1000 - PChar.Char.rep.value[2], false, -1, false); }

            SetupControl.UpdateNameLabels();
            GameManager.instance.SetHostilityToPlayer(0);
            GameManager.instance.UpdateMinimapIcons();
        }
    }

    /// <summary>
    /// Pays out the dialog's quest. rewardChosen is the index of a choosable reward, or -1. If the
    /// quest is not actually complete, it plays a sound and reopens the in-progress dialog instead.
    /// </summary>
    public void CompleteQuest(int rewardChosen) {
        if (!QuestDB.IsQuestCompleted(quest, pc.transform)) {
            SoundSys.PlaySound(3, true);
            quest.status = 1;

            OpenQuestDialog(quest, 1, false);
            return;
        }

        if (quest.blockKeyboard) {   //maybe didn't need to test quest.blockKeyboard, this methods can be only called when the same flag is true
            PlayerControl.inst.blockKeyboard = false;
            UICoverControl.inst.StopBlockEverything();
        }

        //verify follow-up
        if (quest.nextQuests.Length > 0 && QuestDB.GetQuestRef(quest.nextQuests[0]).refCode == 0) { //was enough to fail only on the first nextQuest
            // If the first follow-up quest cannot be resolved, completion stops here before the
            // flush, so the quest stays in the list with no rewards paid, and time resumes.
            ipc.ShowWarning(Lang.Get(6, 53), 1, true); //"The quest continuation is not available."
            Time.timeScale = 1;
            return;
        }

        //remove Quest from list
        if (quest.id >= 0) {
            // From here on the quest is gone from the character's list, and every later step uses
            // the data still held in quest.
            PChar.Char.FlushQuest(quest.id);
        } else {
            Debug.Log("ERROR: Quest id == 0");
        }

        //reward -------------------------------
        int followUpQuestRefCode = 0;

        //sound
        if (quest.loudCompletion) {
            SoundSys.PlaySound(5, true);
        }

        //turorial
        if (quest.completedTutorial > 0) {
            PChar.ShowTutorial(quest.completedTutorial, false);
        }

        //Objectives
        for (int i = 0; i < quest.objectives.Length; i++) {
            // Objectives with their condition flag set take items back: ObtainItem consumes par4
            // units of item type par1 and id par2, using the docked station when there is one.
            QuestObjective qo = quest.objectives[i];
            if (qo.type == QuestObjectiveType.ObtainItem && qo.condition) {
                int station = -1;
                if (inventory.inStation) { station = inventory.currStation.id; }
                int invIndex = cs.ConsumeItem(qo.par1, qo.par2, qo.par4, station);

                var gci = new GenericCargoItem(qo.par1, qo.par2, qo.par3);
                string parStr = "";
                // A count prefix appears only for more than one unit; for example, par4 of 3 gives
                // "(3) ".
                if (qo.par4 > 1) { parStr = "(" + qo.par4 + ") "; }

                if (invIndex >= 0) {
                    SideInfo.AddMsg(Lang.Get(0, 229, parStr + gci.rawName)); //{0} removed
                }
            }

            if (qo.type == QuestObjectiveType.LoadPackage && qo.condition) {
                var cID = new CI_Data_Package(qo.par1);
                int station = -1;
                if (inventory.inStation) { station = inventory.currStation.id; }
                // The package is looked for in the docked station first, then in the ship, and one
                // unit is removed when found.
                int existingIndex = cs.ExistCargoItem(3, qo.par2, 1, station, cID);
                if (existingIndex < 0 && station != -1) { existingIndex = cs.ExistCargoItem(3, qo.par2, 1, -1, cID); }

                if (existingIndex >= 0) {
                    cs.RemoveItem(existingIndex, 1);
                    string packageName = ItemDB.GetItemNameModified(ItemDB.GetItem(qo.par2), 0, false, cID);
                    SideInfo.AddMsg(Lang.Get(0, 229, packageName)); //{0} removed
                }
            }
        }

        //xp
        if (quest.xpRewardMod > 0) {
            // Fixed rewards are paid only for positive modifiers, while SetRewards lists any
            // nonzero one.
            PChar.EarnXP(QuestDB.GetXpReward(quest), 6, -1);
        }

        //credits
        if (quest.creditsRewardMod > 0) {
            float credit = QuestDB.GetCreditsReward(quest);
            cs.credits += credit;
            SideInfo.AddMsg(Lang.Get(6, 8, "ͼ " + credit)); //"{0} acquired.", CR
        }

        //reputation
        if (quest.faction != 0 && quest.repRewardMod > 0) {
            float rep = QuestDB.GetReputationReward(quest);
            // The faction is cast to int and reflectReputationChange is passed straight to AddRep.
            PChar.AddRep((int)quest.faction, (int)rep, quest.reflectReputationChange, -1, true);
        }

        //events hard-coded
        ApplyHardCodedEvents(quest);

        //acquire perk
        if (quest.acquirePerkID != 0 && !PChar.HasPerk(quest.acquirePerkID)) {
            PerkDB.AcquirePerk(quest.acquirePerkID);
        }

        //reward
        if (rewardChosen >= 0 || quest.rewards.Length == 1) { //one = autoreward
            // With exactly one reward and no choice, that reward is given as index 0; with several
            // rewards and -1, no choosable reward is paid.
            if (rewardChosen == -1) { rewardChosen = 0; } //auto reward when there's only one
            QuestReward qr = quest.rewards[rewardChosen];
            if (qr.type == QuestRewardType.Credits) {
                float credit = qr.par1;
                cs.credits += credit;
                SideInfo.AddMsg(Lang.Get(6, 8, "ͼ " + credit));
            }
            if (qr.type == QuestRewardType.Spaceship || qr.type == QuestRewardType.Item || qr.type == QuestRewardType.Perk || qr.type == QuestRewardType.Weapon) {
                // A spaceship reward with par4 equal to 1 is equipped directly instead of being
                // stored.
                if (qr.type == QuestRewardType.Spaceship && qr.par4 == 1) { //equip spaceship
                    inventory.EquipSpaceShip(qr.par1, false);
                } else {
                    GenericCargoItem qrItem;

                    int q = 1; int u = 1;
                    // Item category 8 is a blueprint. It is stored as one unit of item type 3, id
                    // 54, carrying blueprint data built from par2 and par3.
                    if (qr.type == QuestRewardType.Item && qr.par1 == 8) {
                        var bluePrintID = new CI_Data_Blueprint(qr.par2, qr.par3);
                        qrItem = new GenericCargoItem(3, 54, 1, null, null, null, bluePrintID); //Tech Library
                    } else {
                        CI_Data ex = null;
                        // A spaceship reward carries a loadout generated from its ship id.
                        if (qr.type == QuestRewardType.Spaceship) { ex = CI_Data_ShipLoadout.Generate(qr.par1); }
                        qrItem = new GenericCargoItem((int)qr.type, qr.par1, qr.par2, null, null, null, ex); //Spaceship or other generic item
                        // For other rewards, par2 and par3 become the q and u arguments of
                        // StoreItem, and u is the total compared with the stored count.
                        q = qr.par2; u = qr.par3; //preload q e u
                    }

                    int stored = cs.StoreItem(qrItem.itemType, qrItem.itemID, q, u, 0, -1, -1, qrItem.extraData);
                    // Units not stored in the ship count as stockpiled. For example, u of 3 with 2
                    // stored reports "(2) name" as acquired and one unit as stored in the station
                    // or stockpiled in the ship.
                    int stockpiled = u - stored;

                    string qStr = "";
                    if (stored > 0) {
                        if (stored > 1) { qStr = "(" + stored + ") "; }
                        SideInfo.AddMsg(Lang.Get(6, 8, qStr + qrItem.rawName)); //{0} acquired.
                    }
                    if (stockpiled > 0) {
                        qStr = "";
                        if (stockpiled > 1) { qStr = "(" + stockpiled + ") "; }
                        if (inventory.inStation) {
                            SideInfo.AddMsg(Lang.Get(6, 9, qStr + qrItem.rawName)); //{0} stored in station.
                        } else {
                            SideInfo.AddMsg(Lang.Get(6, 10, qStr + qrItem.rawName)); //{0} stockpiled in ship. Go to a Station to transfer it.
                        }
                    }
                }
            }
            if (qr.type == QuestRewardType.Knowledge) {
                // Knowledge rewards raise the tech level par2 times.
                for (int i = 0; i < qr.par2; i++) {
                    PChar.TechLevelUp(0, PChar.Char.techLevelCount, 0f);
                }
            }
            // Perk rewards are skipped when the perk is already owned.
            if (qr.type == QuestRewardType.Perk && !PChar.HasPerk(qr.par1)) {
                PerkDB.AcquirePerk(qr.par1);
            }

            // A reward's follow-up quest replaces the offer of the first next quest below.
            followUpQuestRefCode = qr.followUpQuestRefCode;
        }

        //finish accepting rewards (remove window and other parts)
        mainPanel.SetActive(false);

        // The panel was hidden before this point, so the activeSelf check at the end can tell
        // whether any dialog was opened below.
        if (quest.deleteQuests != null) {
            for (int i = 0; i < quest.deleteQuests.Length; i++) { //remove other quests (that were previously refused)
                PChar.Char.AbandonQuestRef(quest.deleteQuests[i]);
            }
        }
        if (quest.generateEvents != null) { //generate game events (that appear when quest is finished)
            for (int i = 0; i < quest.generateEvents.Length; i++) {
                gm.GenerateGameEvent(quest.generateEvents[i], quest);
            }
        }

        // Chain quests from a station purchase take priority: the first one is taken from the
        // character, flushed and offered, and nextQuests is ignored.
        if (quest.chainQuests.Length > 0) {
            Quest cq = PChar.Char.GetChainQuest(quest.chainQuests[0]);
            PChar.Char.FlushChainQuest(quest.chainQuests[0]);
            OpenQuestDialog(cq, 0, false);
        } else {
            //nextQuests
            int[] nq = quest.nextQuests;
            //fazer aparecer os que não se aceita automaticamente
            for (int i = 0; i < nq.Length; i++) {
                // i == 0 && followUpQuestRefCode == 0 is just to be sure the sequence will prevale
                if (followUpQuestRefCode == 0 && i == 0) {
                    // Without a reward follow-up, the first next quest is offered with the
                    // finished quest's rank. Every other next quest, and the first one when a
                    // follow-up exists, is added silently if it is auto-accept.
                    Quest q = QuestDB.GetQuestRef(nq[i]);
                    q.rank = quest.rank;
                    OpenQuestDialog(q, 0, false);
                } else {
                    if (QuestDB.GetQuestRef(nq[i]).autoAccept) {
                        // Passing false leaves the dialog's quest id unchanged.
                        AcceptQuest(QuestDB.GetQuestRef(nq[i]), false);
                    }
                }
            }

            // The reward's follow-up is offered last and inherits the rank.
            if (followUpQuestRefCode > 0) {
                Quest q = QuestDB.GetQuestRef(followUpQuestRefCode);
                q.rank = quest.rank;
                OpenQuestDialog(q, 0, false);
            }
        }

        // If no new dialog was opened, an open list is refreshed; otherwise everything closes with
        // verification.
        if (!mainPanel.activeSelf) {
            if (listPanel.activeSelf) {
                OpenQuestList(true);
                VerifyAllQuests(pc.transform);
            } else {
                Close(true);
            }
        }
        // The inventory, map markers and an open docking quest list are refreshed to show removed
        // items, rewards and quest changes.
        inventory.LoadItems();

        UpdateMinimapIcons();
        if (dockingUI.dockingPanel.activeSelf) {
            dockingUI.ShowQuests();
        }
    }

    /// <summary>
    /// Abandon is offered only for local quests that are past the offer state.
    /// </summary>
    private void AdjustAbandonPanel(int status) {
        abandonPanel.SetActive(false);
        if (quest.type == QuestType.LocalQuest && status > 0) {
            abandonPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Used after a quest leaves the list: the list is rebuilt and the detail panel hidden, or,
    /// with no list open, all quest UI is closed.
    /// </summary>
    public void ReloadListIfOpen() {
        if (listPanel.activeSelf) { //reload list if open
            OpenQuestList(true);
            // OpenQuestList may open the first quest's dialog, so the main panel is hidden after
            // it.
            mainPanel.SetActive(false);
            SoundSys.PlaySound(8, true);
        } else {
            Close(true);
        }
    }

    /// <summary>
    /// Only local quests can be abandoned; any other quest returns with no change.
    /// </summary>
    public void AbandonQuest() {
        if (quest.type != QuestType.LocalQuest) { return; }
        PChar.Char.AbandonQuest(quest.id);
        ReloadListIfOpen();
        UpdateMinimapIcons();
    }

    /// <summary>
    /// Shuts all quest UI, releases controls and keyboard, removes the UI cover and sets time back
    /// to normal speed.
    /// </summary>
    public void Close(bool verifyQuests = true) { //called when MainPanel closes
        SoundSys.PlaySound(14, false);
        mainPanel.SetActive(false);
        listPanel.SetActive(false);
        pc.ReleaseControls(true);
        PlayerControl.inst.blockKeyboard = false;
        UICoverControl.inst.StopBlockEverything();
        Time.timeScale = 1f;

        // Tutorial 18 is requested on every close unless the dialog's quest is 100, 101 or 102.
        if (quest.refCode != 100 && quest.refCode != 101 && quest.refCode != 102) {
            PChar.ShowTutorial(18, false);
        }

        if (tooltip != null)
            tooltip.gameObject.SetActive(false);

        if (tooltip2 != null)
            tooltip2.gameObject.SetActive(false);


        //verify quests when closing the dialog, in case there is an empty Location or Shipment quest
        if (verifyQuests && pc != null) { VerifyAllQuests(pc.transform); }
    }

    //Icones do minimapa e galaxymapa
    private void UpdateMinimapIcons() {
        // Rebuilds all quest markers from scratch. minimapIndex and galaxyIndex count the markers
        // used; children are reused or created, and the rest are hidden at the end.
        TSector current = GameData.data.GetCurrentSector();
        TSector sect;
        int minimapIndex = 0;
        int galaxyIndex = 0;
        Vector3 minimapPos = Vector3.zero;
        Vector3 galaxyPos = Vector3.zero;
        // Reused for each objective, although DefeatNPC may replace it with a new list.
        List<Transform> chaList = new List<Transform>();
        for (int q = 0; q < activeQuests.Count; q++) {
            for (int o = 0; o < activeQuests[q].objectives.Length; o++) {
                QuestObjective qObj = activeQuests[q].objectives[o];
                bool minimap = false;
                bool galaxy = false;
                chaList.Clear();
                Transform chaTrans = null;

                // An objective gets a marker only when every earlier objective of its quest is
                // done, except Clear_Eliminate and DefeatNPC, which always show. For example,
                // objective 2 of type GoToStation appears only after objectives 0 and 1 are
                // complete.
                bool prev = true;
                if (o > 0 && qObj.type != QuestObjectiveType.Clear_Eliminate && qObj.type != QuestObjectiveType.DefeatNPC) {
                    for (int j = o - 1; j >= 0; j--) {
                        if (!QuestDB.IsObjectiveCompleted(activeQuests[q].objectives[j], pc.transform, activeQuests[q])) {
                            prev = false;
                        }
                    }
                }
                if (prev) {

                    // Coordinates in the current sector (par1) use par3 and par4 on the minimap;
                    // any other sector is marked on the galaxy map.
                    if (qObj.type == QuestObjectiveType.GoToCoordenates) {
                        if (GameData.data.currentSectorIndex == qObj.par1) {
                            minimapPos = new Vector3((float)qObj.par3, 0, (float)qObj.par4);
                            minimap = true;
                        } else {
                            sect = GameData.data.sectors[qObj.par1];
                            galaxyPos = new Vector3(sect.realX, 0, sect.realY);
                            galaxy = true;
                        }
                    }

                    if (qObj.type == QuestObjectiveType.GoToSector) {
                        // A sector given by grid coordinates par1 and par2 is marked only while
                        // the player is elsewhere; an unknown sector is logged and left unmarked.
                        if (current.x != qObj.par1 || current.y != qObj.par2) {
                            sect = GameData.data.GetExistingSector(qObj.par1, qObj.par2);
                            if (sect != null) {
                                galaxyPos = new Vector3(sect.realX, 0, sect.realY);
                                galaxy = true;
                            } else {
                                Debug.Log("ERROR: Sector for quest not found");
                            }
                        }
                    }

                    if (qObj.type == QuestObjectiveType.GoToStation) {
                        // Station par1 is shown at its x, y on the minimap when it is in this
                        // sector; otherwise its sector is marked on the galaxy map.
                        Station station = StationSystem.GetStation(qObj.par1, true);
                        if (station.sectorIndex == GameData.data.currentSectorIndex) {
                            minimapPos = new Vector3((float)station.x, 0, (float)station.y);
                            minimap = true;
                        } else {
                            sect = GameData.data.sectors[station.sectorIndex];
                            galaxyPos = new Vector3(sect.realX, 0, sect.realY);
                            galaxy = true;
                        }
                    }

                    if (qObj.type == QuestObjectiveType.Clear_Eliminate) {
                        // A par2 of 1 or less targets hideout par3 by its center. A par2 of 2
                        // targets AI character par3, which is followed live when its transform
                        // exists.
                        if (qObj.par1 != GameData.data.currentSectorIndex) {
                            sect = GameData.data.sectors[qObj.par1];
                            galaxyPos = new Vector3(sect.realX, 0, sect.realY);
                            galaxy = true;
                        } else {
                            TSector targetSector = GameData.data.sectors[qObj.par1];
                            if (qObj.par2 <= 1) {
                                Hideout hideout = targetSector.hideouts[qObj.par3];
                                minimapPos = new Vector3((float)hideout.centerX, 0, (float)hideout.centerY);
                                minimap = true;
                            }
                            if (qObj.par2 == 2) {
                                minimap = true;
                                chaTrans = GameManager.instance.GetAICharTransform(qObj.par3);
                                if (chaTrans != null) {
                                    chaList.Add(chaTrans);
                                }
                            }
                        }
                    }

                    if (qObj.type == QuestObjectiveType.DefeatNPC) {
                        AICharacter aiChar = null;
                        // par1 indexes the predefined characters. A marker is placed only when
                        // that character is listed in the current sector and has live transforms.
                        if (qObj.par1 < GameManager.predefinitions.Characters.Length) {
                            aiChar = GameManager.predefinitions.Characters[qObj.par1];
                        }
                        if (aiChar != null && current.NPCs != null && current.NPCs.Contains(qObj.par1)) {
                            chaList = GameManager.instance.GetAICharTransformList(aiChar);
                            minimap = (chaList.Count > 0);
                        }
                    }

                    // One marker per tracked character, but at least one; for example, three
                    // transforms give three icons and arrows, and none gives one fixed icon.
                    int loopNum = (chaList.Count > 1) ? chaList.Count : 1;

                    if (minimap) {
                        for (int i = 0; i < loopNum; i++) {
                            if (minimapIndex >= minimapIconsGroup.childCount) {
                                Instantiate(minimapIcon, minimapIconsGroup);
                            }
                            // Icons with a character follow it and show the target graphic; the
                            // others sit at minimapPos with the waypoint graphic.
                            if (i < chaList.Count && chaList[i] != null) {
                                minimapIconsGroup.GetChild(minimapIndex).position = chaList[i].position;
                                minimapIconsGroup.GetChild(minimapIndex).GetComponent<FollowPosition>().target = chaList[i];
                                minimapIconsGroup.GetChild(minimapIndex).GetComponent<FollowPosition>().enabled = true;
                                minimapIconsGroup.GetChild(minimapIndex).Find("IconTarget").gameObject.SetActive(true);
                                minimapIconsGroup.GetChild(minimapIndex).Find("IconWaypoint").gameObject.SetActive(false);
                            } else {
                                minimapIconsGroup.GetChild(minimapIndex).position = minimapPos;
                                minimapIconsGroup.GetChild(minimapIndex).GetComponent<FollowPosition>().enabled = false;
                                minimapIconsGroup.GetChild(minimapIndex).Find("IconTarget").gameObject.SetActive(false);
                                minimapIconsGroup.GetChild(minimapIndex).Find("IconWaypoint").gameObject.SetActive(true);
                            }

                            minimapIconsGroup.GetChild(minimapIndex).gameObject.SetActive(true);
                            Color iconColor = ColorSys.colGray;
                            if (activeQuests[q].type == QuestType.LocalQuest) { iconColor = ColorSys.colInfoText2; }
                            if (activeQuests[q].type == QuestType.SpecialQuest) { iconColor = ColorSys.colInfoText4; }
                            minimapIconsGroup.GetChild(minimapIndex).GetChild(0).GetComponent<SizeVariation>().SetColor(iconColor);

                            // Arrow children are created in step with icons, so minimapIndex
                            // addresses a matching pair, including in the cleanup loop below.
                            if (minimapIndex >= waypointArrowsGroup.childCount) {
                                Instantiate(waypointArrow, waypointArrowsGroup);
                            }
                            waypointArrowsGroup.GetChild(minimapIndex).GetComponent<WaypointArrowControl>().Setup(minimapIconsGroup.GetChild(minimapIndex), iconColor);
                            waypointArrowsGroup.GetChild(minimapIndex).gameObject.SetActive(true);

                            minimapIndex++;
                        }
                    }

                    if (galaxy) {
                        if (galaxyIndex >= galaxymapIconsGroup.childCount) {
                            Instantiate(galaxymapIcon, galaxymapIconsGroup);
                        }
                        galaxymapIconsGroup.GetChild(galaxyIndex).localPosition = galaxyPos;
                        galaxymapIconsGroup.GetChild(galaxyIndex).gameObject.SetActive(true);
                        Color iconColor = ColorSys.colGray;
                        if (activeQuests[q].type == QuestType.LocalQuest) { iconColor = ColorSys.colInfoText2; }
                        // Galaxy icons for special quests use colInfoText3, while minimap icons
                        // use colInfoText4.
                        if (activeQuests[q].type == QuestType.SpecialQuest) { iconColor = ColorSys.colInfoText3; }
                        galaxymapIconsGroup.GetChild(galaxyIndex).GetChild(0).GetComponent<SizeVariation>().SetColor(iconColor);
                        galaxyIndex++;

                        PChar.ShowTutorial(20, false);
                    }
                }
            }
        }

        //remove the other minimap and waypoint icons
        for (; minimapIndex < minimapIconsGroup.childCount; minimapIndex++) {
            minimapIconsGroup.GetChild(minimapIndex).gameObject.SetActive(false);
            waypointArrowsGroup.GetChild(minimapIndex).gameObject.SetActive(false);
        }
        //remove the other galaxy icons
        for (; galaxyIndex < galaxymapIconsGroup.childCount; galaxyIndex++) {
            galaxymapIconsGroup.GetChild(galaxyIndex).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Finds the first completed active quest and opens its finish dialog, unless the open dialog
    /// already shows a quest of status 2 or above. Only one quest is handled per call.
    /// </summary>
    public void VerifyAllQuests(Transform playerTrans) {
        for (int i = 0; i < activeQuests.Count; i++) {
            if (QuestDB.IsQuestCompleted(activeQuests[i], playerTrans)) {
                if (quest.status < 2 || !mainPanel.activeSelf) {
                    if (!OpenQuestDialog(activeQuests[i], 2, false)) {
                        if (i < activeQuests.Count) {
                            Quest q = activeQuests[i];
                            q.status = 2;
                            activeQuests[i] = q;
                        }
                    }
                    return;
                }
            }
        }
    }

    //Cancels quests where an NPC must be destroyed without a warning window popping up (used mainly by NPC buddies)
    public bool CancelEliminateNPCQuests(AICharacter aiChar) {
        // Abandons the first quest with a Clear_Eliminate objective (par2 of 2) whose par3 entry
        // in the current sector's aiChars is this character, and returns whether one was found.
        for (int q = 0; q < activeQuests.Count; q++) {
            for (int o = 0; o < activeQuests[q].objectives.Length; o++) { 
                QuestObjective questObj = activeQuests[q].objectives[o];
                if (questObj.type == QuestObjectiveType.Clear_Eliminate
                && questObj.par2 == 2
                && questObj.par1 == GameData.data.currentSectorIndex
                && GameData.data.sectors[questObj.par1].aiChars[questObj.par3] == aiChar)
                {
                    PChar.Char.AbandonQuest(activeQuests[q].id);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks timed quests that are not yet ready to finish. A timeoutAction of 0 fails and
    /// abandons the quest; 1 keeps it with a penalty. The list and markers reload once after the
    /// loop if anything changed.
    /// </summary>
    public void VerifyQuestTimeout(Transform playerTrans) {
        bool reload = false;
        bool reloadMap = false;
        for (int i = 0; i < activeQuests.Count; i++) {
            if (activeQuests[i].status != 2 && activeQuests[i].deliveryTime != 0) {
                if (QuestDB.GetTimeLeftToComplete(activeQuests[i]) <= 0) {
                    if (activeQuests[i].timeoutAction == 0) {
                        PChar.Char.AbandonQuest(activeQuests[i].id);
                        InfoPanelControl.inst.ShowWarning(Lang.Get(6, 108), 4, false); //Quest failed!
                        reload = true;
                        // Stepping i back checks this index again, which holds the next quest once
                        // the abandoned one has left the shared list.
                        i--;
                        continue;
                    }
                    if (activeQuests[i].timeoutAction == 1) {
                        Quest q = activeQuests[i];
                        // The penalty empties the choosable rewards, halves the credits modifier,
                        // removes reputation, and sets deliveryTime to 0 so the quest is not
                        // checked again; a modifier of 10 becomes 5.
                        q.rewards = new QuestReward[0];
                        q.creditsRewardMod /= 2;
                        q.repRewardMod = 0;
                        q.deliveryTime = 0;
                        activeQuests[i] = q;
                        SideInfo.AddMsg(Lang.Get(6, 110, QuestDB.Name(activeQuests[i], true))); //{0} timed out.
                        InfoPanelControl.inst.ShowWarning(Lang.Get(6, 109), 4, false); //Time Out! Reward penalized.
                        reloadMap = true;
                    }
                }
            }
        }
        if (reload || reloadMap) {
            ReloadListIfOpen();
            UpdateMinimapIcons();
        }
    }

    /// <summary>
    /// Runs from Update while the dialog is closed. For each met Clear_Eliminate objective, a fully
    /// complete quest not yet finished opens its finish dialog and ends the scan; otherwise the
    /// player is told to return, with key binding 20 in the text, and markers are refreshed.
    /// </summary>
    public void VerifyClearEliminateQuests(Transform playerTrans) {
        for (int q = 0; q < activeQuests.Count; q++) {
            for (int i = 0; i < activeQuests[q].objectives.Length; i++) {
                QuestObjective qObj = activeQuests[q].objectives[i];
                if (qObj.type == QuestObjectiveType.Clear_Eliminate && QuestDB.IsObjectiveCompleted(qObj, playerTrans, activeQuests[q])) {
                    if (QuestDB.IsQuestCompleted(activeQuests[q], playerTrans)) {
                        if (activeQuests[q].status < 2) {
                            if (!OpenQuestDialog(activeQuests[q], 2, false)) {
                                Quest qr = activeQuests[q];
                                qr.status = 2;
                                activeQuests[q] = qr;
                            }
                            return;
                        }
                    } else {
                        ipc.ShowWarning(Lang.Get(6, 54, GameManager.instance.GetKeyBound(20)), 5, true);
                        //Target destroyed! Go back to {0} to get your reward.
                        UpdateMinimapIcons();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Any quest with a GoToCoordenates or GoToSector objective that is now complete and below
    /// status 2 opens its finish dialog; one quest per call.
    /// </summary>
    public void VerifyLocationQuests(Transform playerTrans) {
        for (int q = 0; q < activeQuests.Count; q++) {
            for (int i = 0; i < activeQuests[q].objectives.Length; i++) {
                QuestObjective qObj = activeQuests[q].objectives[i];
                if (qObj.type == QuestObjectiveType.GoToCoordenates || qObj.type == QuestObjectiveType.GoToSector) {
                    if (QuestDB.IsQuestCompleted(activeQuests[q], playerTrans) && activeQuests[q].status < 2) {
                        if (!OpenQuestDialog(activeQuests[q], 2, false)) {
                            Quest qr = activeQuests[q];
                            qr.status = 2;
                            activeQuests[q] = qr;
                        }
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does the same check, limited to quests with a GoToStation objective for this station's id.
    /// </summary>
    public void VerifyStationQuests(Station station, Transform playerTrans) {
        for (int q = 0; q < activeQuests.Count; q++) {
            for (int i = 0; i < activeQuests[q].objectives.Length; i++) {
                if (activeQuests[q].objectives[i].type == QuestObjectiveType.GoToStation &&
                    activeQuests[q].objectives[i].par1 == station.id &&
                    QuestDB.IsQuestCompleted(activeQuests[q], playerTrans) && activeQuests[q].status < 2) {
                    if (!OpenQuestDialog(activeQuests[q], 2, false)) {
                        Quest qr = activeQuests[q];
                        qr.status = 2;
                        activeQuests[q] = qr;
                    }
                    return;
                }
            }
        }
    }


    /// <summary>
    /// Reacts to a cargo item whose type and id match an ObtainItem objective. If that objective is
    /// met, it finishes the quest, or warns and refreshes markers when other objectives remain.
    /// </summary>
    public void VerifyItemQuests(CargoItem ci, Transform playerTrans) {
        for (int q = 0; q < activeQuests.Count; q++) {
            for (int i = 0; i < activeQuests[q].objectives.Length; i++) {
                QuestObjective qObj = activeQuests[q].objectives[i];
                if (qObj.type == QuestObjectiveType.ObtainItem &&
                    qObj.par1 == ci.itemType &&
                    qObj.par2 == ci.itemID &&
                    QuestDB.IsObjectiveCompleted(qObj, playerTrans, activeQuests[q])
                ) {
                    if (QuestDB.IsQuestCompleted(activeQuests[q], playerTrans)) {
                        if (activeQuests[q].status < 2) {
                            if (!OpenQuestDialog(activeQuests[q], 2, false)) {
                                Quest qr = activeQuests[q];
                                qr.status = 2;
                                activeQuests[q] = qr;
                            }
                            return;
                        }
                    } else {
                        ipc.ShowWarning(Lang.Get(6, 54, GameManager.instance.GetKeyBound(20)), 5, true);
                        //Target destroyed! Go back to {0} to get your reward.
                        UpdateMinimapIcons();
                    }
                }
            }
        }
    }

    /// <summary>
    /// ReachLevel objectives finish their quest once the character level reaches par1.
    /// </summary>
    public void VerifyLevelReachQuests() {
        for (int q = 0; q < activeQuests.Count; q++) {
            for (int i = 0; i < activeQuests[q].objectives.Length; i++) {
                QuestObjective qObj = activeQuests[q].objectives[i];
                if (qObj.type == QuestObjectiveType.ReachLevel && PChar.Char.level >= qObj.par1
                    && QuestDB.IsQuestCompleted(activeQuests[q], pc.transform) && activeQuests[q].status < 2) {
                    if (!OpenQuestDialog(activeQuests[q], 2, false)) {
                        Quest qr = activeQuests[q];
                        qr.status = 2;
                        activeQuests[q] = qr;
                    }
                    return;
                }

                // Each call counts one level for every LevelXTimes objective by adding 1 to the
                // quest's par1, so two such objectives in one quest add 2 per call.
                if (qObj.type == QuestObjectiveType.LevelXTimes) {
                    Quest qr = activeQuests[q]; qr.par1++; activeQuests[q] = qr;
                    if (QuestDB.IsQuestCompleted(activeQuests[q], pc.transform) && activeQuests[q].status < 2) {
                        if (!OpenQuestDialog(activeQuests[q], 2, false)) {
                            qr = activeQuests[q];
                            qr.status = 2;
                            activeQuests[q] = qr;
                        }
                        return;
                    }
                }
            }
        }
    }

    public void VerifyReputationReachQuests_Delayed() {
        // Invoke calls the method by name, so renaming VerifyReputationReachQuests breaks this
        // delayed call. The delay runs on scaled time, so it waits while a dialog has paused the
        // game.
        Invoke("VerifyReputationReachQuests", 0.2f);
    }

    /// <summary>
    /// Met ReachReputation objectives finish their quest, or show the return warning when other
    /// objectives remain.
    /// </summary>
    public void VerifyReputationReachQuests() {
        for (int q = 0; q < activeQuests.Count; q++) {
            for (int i = 0; i < activeQuests[q].objectives.Length; i++) {
                QuestObjective qObj = activeQuests[q].objectives[i];
                if (qObj.type == QuestObjectiveType.ReachReputation
                    && QuestDB.IsObjectiveCompleted(qObj, pc.transform, activeQuests[q])) {
                    if (QuestDB.IsQuestCompleted(activeQuests[q], pc.transform)) {
                        if (activeQuests[q].status < 2) {
                            if (!OpenQuestDialog(activeQuests[q], 2, false)) {
                                Quest qr = activeQuests[q];
                                qr.status = 2;
                                activeQuests[q] = qr;
                            }
                            return;
                        }
                    } else {
                        ipc.ShowWarning(Lang.Get(6, 54, GameManager.instance.GetKeyBound(20)), 5, true);
                        UpdateMinimapIcons();
                    }
                }
            }
        }
    }

    public void VerifyQuestsByType(QuestObjectiveType type) {
        // Setup binds the list first, so this method can run before Start.
        Setup();
        for (int q = 0; q < activeQuests.Count; q++) {
            for (int i = 0; i < activeQuests[q].objectives.Length; i++) {
                QuestObjective qObj = activeQuests[q].objectives[i];
                if (qObj.type == type && QuestDB.IsObjectiveCompleted(qObj, pc.transform, activeQuests[q])) {
                    if (QuestDB.IsQuestCompleted(activeQuests[q], pc.transform)) {
                        if (activeQuests[q].status < 2) {
                            if (!OpenQuestDialog(activeQuests[q], 2, false)) {
                                Quest qr = activeQuests[q];
                                qr.status = 2;
                                activeQuests[q] = qr;
                            }
                            return;
                        }
                    } else {
                        ipc.ShowWarning(Lang.Get(6, 54, GameManager.instance.GetKeyBound(20)), 5, true);
                        UpdateMinimapIcons();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Forces the first active quest with this ref code to completion by marking every objective
    /// done, then opens its finish dialog; returns false if no such quest is active.
    /// </summary>
    public bool CompleteQuestIfActive(int questRefCode) {
        for (int q = 0; q < activeQuests.Count; q++) {
            if (activeQuests[q].refCode == questRefCode) {
                for (int i = 0; i < activeQuests[q].objectives.Length; i++) {
                    activeQuests[q].objectives[i].completed = true;
                }

                if (!OpenQuestDialog(activeQuests[q], 2, false)) {
                    Quest qr = activeQuests[q];
                    qr.status = 2;
                    activeQuests[q] = qr;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Grows or shrinks the list panel's children to the active quest count, destroying from the
    /// end or creating new slots; for example, 6 children for 4 quests destroys the last 2.
    /// </summary>
    private void UpdateListSlots() {
        int aqc = PChar.Char.activeQuests.Count;

        int dif = slotListPanel.childCount - aqc;

        for (int i = 0; i < dif; i++) {
            Destroy(slotListPanel.GetChild(slotListPanel.childCount - i - 1).gameObject);
        }
        // A negative difference becomes the number of children to add; in that case the loop above
        // did nothing.
        dif *= -1;
        for (int i = 0; i < dif; i++) {
            Instantiate(questSlot, slotListPanel);
        }
    }

    /// <summary>
    /// Matches the objective children to the quest's objectives and, when there are rewards, the
    /// reward children to the rewards; for example, 1 child and 3 objectives creates 2. With no
    /// rewards, the reward children are left as they are.
    /// </summary>
    private void UpdateQuestSlots() {
        int qoc = quest.objectives.Length;
        int dif = objectivesPanel.childCount - qoc;

        for (int i = 0; i < dif; i++) {
            Destroy(objectivesPanel.GetChild(objectivesPanel.childCount - i - 1).gameObject);
        }
        dif *= -1;
        for (int i = 0; i < dif; i++) {
            Instantiate(objectiveGO, objectivesPanel);
        }


        if (quest.rewards.Length > 0) {
            qoc = quest.rewards.Length;
            dif = chooseRewardsPanel.childCount - qoc;

            for (int i = 0; i < dif; i++) {
                Destroy(chooseRewardsPanel.GetChild(chooseRewardsPanel.childCount - i - 1).gameObject);
            }
            dif *= -1;
            for (int i = 0; i < dif; i++) {
                Instantiate(chooseRewardGO, chooseRewardsPanel);
            }
        }
    }
}
