/*
 * Runs both the title-screen menu and the in-game escape menu: starting, saving, loading and
 * deleting games, opening sub-panels, pausing, and showing the death screen. A component with
 * menuMode 1 sets up the title screen in Start. With menuMode 2 it binds to gameplay objects that
 * ValidateObjects finds by tag and path and keeps in static fields, so static calls such as
 * ClosePanels, OpenEscMenu and ShowDeathPanel work from any script. Saving and loading take two
 * steps: a Prepare method checks the preconditions, shows InfoText and sets a frame counter, and
 * Update runs SaveGame or LoadGame when that counter reaches zero. Pausing works by setting
 * Time.timeScale to 0 while the escape panel is open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using Rewired;
using Rewired.UI.ControlMapper;

public class MenuControl : MonoBehaviour
{
    [HeaderAttribute("Game Version Info")]
    public string gameVersionName = "Early Access";
    /// <summary>
    /// Placed after the dash in the version label that Start builds.
    /// </summary>
    public string gameVersionData = "09-15-2018";
    public GameObject setupPanelGO;
    public GameObject helpPanelGO;
    public GameObject creditsPanelGO;
    public GameObject newGamePanelGO;
    public GameObject loadGamePanelGO;
    public ControlMapper controlMapper;
    public bool isBeta;
    public Text gameVersionText;
    /// <summary>
    /// Static, so every instance shares it. Opening the escape menu sets it true; closing it,
    /// Start, NewGame and QuitToMainMenu set it false.
    /// </summary>
    public static bool inEscMenu;
    /// <summary>
    /// Selects which branch of Start runs, and whether Cancel, F1 and the permadeath save and load
    /// guards apply.
    /// </summary>
    public int menuMode = 1;  // 1 = Main Menu, 2 = Game Esc Menu
    /// <summary>
    /// Awake replaces any Inspector value with the "GeneralInfoText" child, so that child must
    /// exist.
    /// </summary>
    public GameObject InfoText;

    private GameData gameData;
    private GameManager gameManager;
    private InfoPanelControl ipc;
    private ArenaControl arenaControl;
    private ConfirmLoadGameDialog confirmLoadGame;
    private Player player;
    /// <summary>
    /// These static caches are filled lazily by ValidateObjects. Unity treats destroyed objects as
    /// null, so after a scene change the stale references fail their null checks and are found
    /// again.
    /// </summary>
    private static AimControl aimControl;
    private static PlayerControl pc;
    private static ShipInfo shipInfo;
    private static DockingUI dockingUI;
    private static CharacterScreen charScreen;
    private static GameObject escMenu;
    private static GameObject setupPanel;
    private static GameObject helpPanel;
    private static GameObject deathPanel;
    private static GameObject creditsPanel;
    private static GameObject quitConfirmPanel;
    private static TutorialControl tutorial;
    private static Transform mainCanvas;
    private static PlayerUIControl puc;
    private static GalaxyMap galaxyMap;
    private static MinimapControl mmc;
    private static MenuControl menuControl;
    private static GameObject tooltip;
    /// <summary>
    /// Frame countdowns: 0 means idle, and the Prepare methods set them to 2.
    /// </summary>
    private int callLoadGame = 0;
    private int callSaveGame = 0;

    void Awake()
    {
        InfoText = transform.Find("GeneralInfoText").gameObject;
        // Rewired player 0 supplies the Quick Load, Quick Save and Cancel buttons read in Update.
        player = ReInput.players.GetPlayer(0);
    }

    void Start()
    {
        if (menuMode == 1)
        {
            inEscMenu = false;
            Cursor.visible = true;
            Music.Play(0);
            Music.battleMusicTimer = 0f;
            // Loads the arrow texture by resource path and uses its top-left corner as the
            // hotspot.
            Cursor.SetCursor(ObjManager.GetTexture("Texture/mouseArrow"), Vector2.zero, CursorMode.Auto);
            newGamePanelGO.SetActive(false);
            loadGamePanelGO.SetActive(false);

            // Check for new Dev messages -------------------------------
            if (Lang.Get(6, 55) != "" && DevMessageControl.opened == false)
            {
                // When a message is shown, the main button panel is hidden so that the two panels
                // do not overlap.
                transform.Find("DevMessage").GetComponent<DevMessageControl>().Open();
                transform.Find("Panel").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("DevMessage").gameObject.SetActive(false);
                transform.Find("Panel").gameObject.SetActive(true);
            }

            if (gameVersionText != null)
            {
                // The label format is "[ name <b>version beta</b> - data ]". For example, with
                // isBeta false and verStr "1.0", it reads "[ Early Access <b>1.0</b> - " followed
                // by gameVersionData and " ]".
                string verStr = GameData.GetVersionText(GameData.currVersion, true);
                string betaStr = "";
                if (isBeta)
                    betaStr = " <color=yellow>beta</color>";
                gameVersionText.text = "[ " + gameVersionName + " <b>" + verStr + betaStr + "</b> - " + gameVersionData + " ]";
            }
            // Steam stats are initialized only when they are not already active, so returning to
            // the menu does not initialize them twice.
            if (!SteamStats.active)
                SteamStats.Initialize();
        }

        if (menuMode == 2)
        {
            // Must run before escMenu is read on the next line, because that static may still be
            // null or stale.
            ValidateObjects();

            // The pause state follows whatever the escape panel's active flag is when the scene
            // starts.
            if (escMenu.activeSelf == true)
            {
                Time.timeScale = 0f;
                inEscMenu = true;
            }
            else
            {
                Time.timeScale = 1f;
                inEscMenu = false;
            }
            ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();
            // deathPanel and quitConfirmPanel are assigned only in mode 2. Update null-checks
            // deathPanel for this reason.
            deathPanel = transform.Find("DeathPanel").gameObject;
            quitConfirmPanel = transform.Find("QuitConfirmation").gameObject;
            quitConfirmPanel.SetActive(false);
            pc.SetCursor(0);

            // fullSaveGamePath depends on the save type last set through GameData.SetSaveType, so
            // this checks the file of whichever type is current.
            if (GameData.data.permadeath || !File.Exists(GameData.fullSaveGamePath))
            {
                transform.Find("Panel").Find("BtnLoad").GetComponent<Button>().interactable = false;
            }
            else
            {
                transform.Find("Panel").Find("BtnLoad").GetComponent<Button>().interactable = true;
            }
            // In permadeath, manual saves are disabled. Saving then happens only through the
            // automatic path that QuitToMainMenu starts.
            transform.Find("Panel").Find("BtnSave").GetComponent<Button>().interactable = !GameData.data.permadeath;

            if (GameData.data.gameMode == (int)GameMode.Tournament)
            {
                // PrepareSaveGame uses this reference to hand manual saves to the arena in
                // Tournament mode.
                arenaControl = GameObject.FindGameObjectWithTag("Arena").GetComponent<ArenaControl>();
            }
        }
        gameManager = GameManager.instance;
        gameData = GameManager.instance.GetComponent<GameData>();
        // These run in both modes. Each Start creates fresh panel copies under this menu and
        // stores them in statics, so the most recent MenuControl to start owns them.
        setupPanel = Instantiate(setupPanelGO, transform);
        helpPanel = Instantiate(helpPanelGO, transform);
        creditsPanel = Instantiate(creditsPanelGO, transform);

        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraControl>().AdjustBackgroundToResolution();
    }

    /// <summary>
    /// Each reference is found only when its cache is null. The order matters: mainCanvas must
    /// exist before the lookups beneath it, and puc before charScreen, which is found through puc's
    /// parent.
    /// </summary>
    private static void ValidateObjects()
    {
        if (mainCanvas == null)
            mainCanvas = GameObject.FindGameObjectWithTag("MainCanvas").transform;

        if (escMenu == null)
            escMenu = GameObject.FindGameObjectWithTag("EscMenu").transform.Find("Panel").gameObject;

        if (menuControl == null)
            menuControl = GameObject.FindGameObjectWithTag("EscMenu").GetComponent<MenuControl>();

        if (puc == null)
            puc = mainCanvas.Find("PlayerUI").GetComponent<PlayerUIControl>();

        if (charScreen == null)
            charScreen = puc.transform.parent.Find("Character").GetComponent<CharacterScreen>();

        if (galaxyMap == null)
            galaxyMap = GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>();

        if (shipInfo == null)
            shipInfo = mainCanvas.transform.Find("Inventory").GetComponent<ShipInfo>();

        if (dockingUI == null)
            dockingUI = mainCanvas.Find("StationDocking").GetComponent<DockingUI>();

        if (tutorial == null)
            tutorial = mainCanvas.Find("Tutorial").GetComponent<TutorialControl>();

        if (mmc == null)
            mmc = GameObject.FindGameObjectWithTag("SecondaryCamera").GetComponent<MinimapControl>();

        if (aimControl == null)
            aimControl = mainCanvas.transform.Find("AimControl").GetComponent<AimControl>();

        if (tooltip == null)
            tooltip = mainCanvas.transform.Find("Tooltip").gameObject;

        // pc is set only when a Player-tagged object exists, so it stays null in scenes without a
        // player.
        if (pc == null && GameObject.FindGameObjectWithTag("Player"))
            pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
    }

    void Update()
    {
        // Starting from 2, the first frame lowers the counter to 1 and the second frame lowers it
        // to 0 and runs LoadGame. At least one frame therefore renders with the loading InfoText
        // visible.
        if (callLoadGame > 0)
        {
            callLoadGame--;
            if (callLoadGame == 0)
                LoadGame();
        }

        if (callSaveGame > 0)
        {
            callSaveGame--;
            if (callSaveGame == 0)
                SaveGame();
        }

        // Analise all possible pressed keys ---------------------------
        if (player.GetButtonDown("Quick Load"))
        {
            // Checked before the death-panel return, so quick load still works while the ship is
            // dead.
            PrepareLoadGame(true);
        }

        if (deathPanel != null && deathPanel.activeSelf)  // No access to game if ship is dead
            return;

        if (player.GetButtonDown("Quick Save"))
        {
            PrepareSaveGame(true);
        }

        // Handled only in the in-game mode. A blocked keyboard returns from Update, which also
        // skips the F1 check below.
        if (player.GetButtonDown("Cancel") && menuMode == 2)
        {
            if (pc.blockKeyboard)
                return;

            ValidateObjects();
            // ClosePanels returns 0 only when nothing closed. For example, with the inventory
            // open, the first Cancel closes it (result 2) and a second Cancel opens the escape
            // menu.
            controlMapper.Close(true);
            int closeRes = ClosePanels(true);
            if (closeRes == 0)
            {
                if (escMenu.activeSelf)
                {
                    CloseEscMenu();
                    // Runs after CloseEscMenu has already called Close on these panels if they
                    // were active.
                    setupPanel.SetActive(false);
                    helpPanel.SetActive(false);
                }
                else
                    OpenEscMenu();
            }
        }

        // F1 reads Unity's Input directly rather than the Rewired player.
        if (Input.GetKeyDown(KeyCode.F1) && menuMode == 2)
        {
            if (pc.blockKeyboard)
                return;

            ValidateObjects();

            if (escMenu.activeSelf)
                helpPanel.GetComponent<HelpControl>().Open();
            else
            {
                // Passing false affects only how the quest panels close. All other open panels
                // close the same way.
                ClosePanels(false);
                OpenEscMenu();
                helpPanel.GetComponent<HelpControl>().Open();
            }
        }
    }

    /// <summary>
    /// Checks the same panels as ClosePanels and returns true on the first open one. The tutorial,
    /// captain dialog, tooltip and fleet behaviour panel are not checked.
    /// </summary>
    public static bool IsAnyPanelOpen()
    {
        ValidateObjects();
        if (dockingUI.transform.GetChild(0).gameObject.activeSelf)
            return true;
        if (shipInfo.transform.Find("ShipInfo").gameObject.activeSelf)
            return true;
        if (charScreen.mainPanel.activeSelf)
            return true;
        if (galaxyMap.selCanvas.activeSelf)
            return true;
        // A minimap status of 2 counts as an open panel; ClosePanels returns it to status 1.
        if (mmc.status == 2)
            return true;
        if (escMenu.activeSelf)
            return true;
        if (QuestControl.instance.listPanel.activeSelf || QuestControl.instance.mainPanel.activeSelf)
            return true;
        return false;
    }

    /// <summary>
    /// Result codes: 0 means nothing closed, and 8 means quest panels were closed, with an early
    /// return that leaves the other panels untouched. Otherwise the result is the code of the last
    /// panel closed in this order. For example, with the inventory and the escape menu both open,
    /// it returns 6.
    /// </summary>
    public static int ClosePanels(bool forceCloseAll)
    {
        ValidateObjects();
        int res = 0;

        // The captain dialog and the tooltip are always closed and never affect the result.
        AssignCaptainDialog.inst.Close();

        tooltip.SetActive(false);

        if (QuestControl.instance.anyPanelActive)
        {
            // The quest panels receive the inverse of forceCloseAll.
            QuestControl.instance.Close(!forceCloseAll);
            SoundSys.PlaySound(14);
            return 8;
        }

        if (dockingUI.transform.GetChild(0).gameObject.activeSelf)
        {
            dockingUI.CloseDockingStation();
            res = 1;
        }
        if (shipInfo.transform.Find("ShipInfo").gameObject.activeSelf)
        {
            shipInfo.Close(true);
            res = 2;
        }
        if (charScreen.mainPanel.activeSelf)
        {
            charScreen.Close();
            res = 3;
        }
        if (galaxyMap.selCanvas.activeSelf)
        {
            galaxyMap.ShowHideGalaxyMap();
            res = 4;
        }
        if (mmc.status == 2)
        {
            mmc.status = 1;
            mmc.UpdateMap(false, false);
            res = 5;
        }
        if (escMenu.activeSelf)
        {
            CloseEscMenu();
            res = 6;
        }
        if (tutorial.transform.GetChild(0).gameObject.activeSelf)
        {
            // Closing the tutorial does not change the result, so Cancel can close it and open the
            // escape menu on the same press.
            tutorial.Close();
        }
        // Close is called every time; the result becomes 9 only when it returns true.
        if (FleetControl.instance.behaviorControl.Close())
        {
            res = 9;
        }

        // Plays one sound when nothing closed and a different one when something did.
        if (res == 0)
            SoundSys.PlaySound(13);
        else
            SoundSys.PlaySound(14);

        return res;
    }

    public static void CloseStationPanels()
    {
        ValidateObjects();
        if (dockingUI.transform.GetChild(0).gameObject.activeSelf)
        {
            dockingUI.CloseDockingStation();
        }
    }

    /// <summary>
    /// Time.timeScale 0 stops scaled time, which pauses the game while the menu is shown.
    /// </summary>
    public static void OpenEscMenu()
    {
        ValidateObjects();
        if (escMenu != null)
        {
            Time.timeScale = 0f;
            if (pc != null)
                pc.BlockControls(false);
            escMenu.SetActive(true);
            inEscMenu = true;
        }
    }

    /// <summary>
    /// Resumes time even when escMenu is missing, then closes the sub-panels and the quit
    /// confirmation before returning controls to the player.
    /// </summary>
    public static void CloseEscMenu()
    {
        ValidateObjects();
        Time.timeScale = 1f;
        if (escMenu != null)
            escMenu.SetActive(false);
        if (setupPanel.activeSelf)
            setupPanel.GetComponent<SetupControl>().Close();
        if (helpPanel.activeSelf)
            helpPanel.GetComponent<HelpControl>().Close();
        if (quitConfirmPanel != null)
            quitConfirmPanel.SetActive(false);
        pc.ReleaseControls(true);
        inEscMenu = false;
    }

    public void ContinueGame()
    {
        CloseEscMenu();
    }

    public void NewGame(NewGameSetup gameSetup)
    {
        // Chosen before gameData.NewGame runs, so the new game is tied to the first free save
        // slot.
        GameData.gameFileIndex = GetNextSaveGameIndex();
        gameData.NewGame(gameSetup);
        GameData.timeGameStarted = Time.time;
        GameData.timePlayed = 0f;
        gameData.GetPredefinedData();
        gameData.CreateDefaultChar(gameSetup);
        inEscMenu = false;

        if (gameSetup.gameMode != (int)GameMode.Tournament)
        {
            gameData.CreateGalaxy();
            GameManager.lastSaveGameTime = System.DateTime.Now;
            // A startQuestCode of 100 sends the new game to the "Intro" scene; every other code
            // loads "Scene_1".
            if(gameSetup.startQuestCode == 100)
                SceneManager.LoadScene("Intro");
            else
                SceneManager.LoadScene("Scene_1");
        }

        if (gameSetup.gameMode == (int)GameMode.Tournament)
        {
            // Tournament games skip galaxy creation. They build a single sector, place the player
            // at (0, -85), mark the first station as discovered with a generated market, and load
            // "Arena".
            gameData.CreateInitialSector();
            GameData.data.arenaData = new ArenaPlayerData();
            GameData.data.playerPosX = 0f;
            GameData.data.playerPosZ = -85f;
            GameData.data.stationList[0].discovered = true;
            GameData.data.stationList[0].market = MarketSystem.GenerateMarket(1, GameData.data.weaponList, 0, GameData.data.stationList[0].genRand);

            SceneManager.LoadScene("Arena");
        }
    }

    /// <summary>
    /// Returns the smallest slot from 1 to 99 that has no save file; for example, if slots 1 and 2
    /// exist, it returns 3. Returns -1 when all 99 slots are used.
    /// </summary>
    private int GetNextSaveGameIndex()
    {
        for (int i = 1; i < 100; i++)
        {
            if (!GameData.ExistsAnySaveFile(i))
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Gates, in order: the game must be running, the keyboard must not be blocked, and a manual
    /// save in permadeath from the escape menu is refused. In Tournament mode, manual saves go to
    /// the arena. Manual saves require the player to be safe; automatic saves skip that check here,
    /// but SaveGame checks it again.
    /// </summary>
    public void PrepareSaveGame(bool manualSave)
    {
        if (!GameManager.instance.inGame)
            return;
        if (PlayerControl.inst.blockKeyboard)
            return;
        if (menuMode == 2 && manualSave && GameData.data.permadeath)
            return;

        if (GameData.data.gameMode == (int)GameMode.Tournament && manualSave == true)
        {
            arenaControl.CallSaveGame();
            return;
        }
        if (!gameManager.CheckPlayerSafe() && manualSave)
        {
            ipc.ShowWarning(Lang.Get(6, 14), 1, true);
            return;
        }
        if (InfoText != null && GameData.data.gameMode != (int)GameMode.Tournament)
        {
            InfoText.GetComponentInChildren<Text>().text = Lang.Get(6, 50);
            InfoText.SetActive(true);
        }
        // Update runs SaveGame two frames later. The save type is set below, in the same call, so
        // it is in place before then.
        callSaveGame = 2;
        GameData.SetSaveType(manualSave ? GameData.SaveType.Manual : GameData.SaveType.Automatic);
    }

    public void SaveGame()
    {
        // Fleet-ship editing is stopped before any data is gathered for the save.
        Inventory.instance.CallStopEditingFleetShip();
        // Tournament games save whether or not the player is safe.
        if (gameManager.CheckPlayerSafe() || GameData.data.gameMode == (int)GameMode.Tournament)
        {
            // Verify position of mercenaries ------------------------
            for (int i = 0; i < pc.mercenaries.Count; i++)
            {
                pc.mercenaries[i].GetComponent<AIMercenary>().SaveCharPositions();
            }

            GameData.data.totalTimePlayed = GameData.timePlayed;
            // Runs before gameData.SaveGame, so temporary data is flushed before the file is
            // written.
            GenData.FlushTempStuff();

            if (gameData.SaveGame() == true)
                ipc.ShowWarning(Lang.Get(6, 13), 2);  // Game Saved
            else
                ipc.ShowWarning(Lang.Get(6, 93), 1);  // error saving game

            CloseEscMenu();
            transform.Find("Panel").Find("BtnLoad").GetComponent<Button>().interactable = true;

            // Reset timer
            if (GameData.saveType != "")
                GameManager.timeToSaveGame = GameManager.timeBetweenAutoSave;
            else
                GameManager.lastSaveGameTime = System.DateTime.Now;

            // Restarts the time reference, as NewGame and LoadGame also do.
            GameData.timeGameStarted = Time.time;
        }
        else
        {
            ipc.ShowWarning(Lang.Get(6, 14), 1, true);  // Game not Saved
            CloseEscMenu();
        }
        // Hidden whether or not the save succeeded.
        InfoText.SetActive(false);

        // In permadeath, every save ends the session. QuitToMainMenu calls PrepareSaveGame(false),
        // which passes the manual-save gate; two frames later SaveGame runs and then this leaves
        // for the menu.
        if (GameData.data.permadeath)
        {
            QuitToMainMenuPermadeathMode(); // force to leave game
        }
    }

    public void OpenConfirmLoadGameDialog()
    {
        if (confirmLoadGame == null)
        {
            // The dialog is created from Resources on first use and reused after that.
            confirmLoadGame = Instantiate(Resources.Load<GameObject>("UI/ConfirmLoadGame"), transform).GetComponent<ConfirmLoadGameDialog>();
        }

        confirmLoadGame.Open();
    }
    public void CloseConfirmLoadGameDialog()
    {
        if (confirmLoadGame == null)
            return;

        confirmLoadGame.Close();
    }

    public void PrepareLoadGame(bool manualSave)
    {
        if (menuMode == 2 && GameData.data.permadeath)
        {
            return;
        }

        // Set before the file check, because fullSaveGamePath depends on the save type. Quick load
        // therefore looks for the manual save.
        GameData.SetSaveType(manualSave ? GameData.SaveType.Manual : GameData.SaveType.Automatic);
        if (!File.Exists(GameData.fullSaveGamePath))
            return;

        if (InfoText != null)
        {
            InfoText.GetComponentInChildren<Text>().text = Lang.Get(6, 51);
            InfoText.SetActive(true);
        }
        callLoadGame = 2;
    }

    public void LoadGame()
    {
        if (menuMode == 2 && GameData.data.permadeath)
        {
            return;
        }

        // CrewDB is finished before loading. If the load fails, only InfoText is hidden and the
        // current scene stays.
        CrewDB.Finish();
        if (!gameData.LoadGame())
        {
            InfoText.SetActive(false);
            return;
        }
        else
        {
            GameData.timeGameStarted = Time.time;
            gameData.GetPredefinedData();

            // Reset timer
            if (GameData.saveType != "")
                GameManager.timeToSaveGame = GameManager.timeBetweenAutoSave;
            else
                GameManager.lastSaveGameTime = System.DateTime.Now;

            // The scene is chosen from the game mode of the data that was just loaded.
            if (GameData.data.gameMode != (int)GameMode.Tournament)
                SceneManager.LoadScene("Scene_1");
            if (GameData.data.gameMode == (int)GameMode.Tournament)
                SceneManager.LoadScene("Arena");
        }
    }

    public void OpenLoadGameDialog()
    {
        loadGamePanelGO.GetComponent<LoadGameControl>().Open();
        SoundSys.PlaySound(13);
    }

    /// <summary>
    /// Deletes the manual and automatic saves of the current slot by switching the save type
    /// between the two deletions, then deletes the info and backup files. The save type is left as
    /// Automatic. On the title screen, the load list is reopened to refresh it.
    /// </summary>
    public void DeleteSaveGame()
    {
        if (GameData.ExistsAnySaveFile(GameData.gameFileIndex) == false)
            return;

        GameData.SetSaveType(GameData.SaveType.Manual);
        File.Delete(GameData.fullSaveGamePath);

        GameData.SetSaveType(GameData.SaveType.Automatic);
        File.Delete(GameData.fullSaveGamePath);

        File.Delete(GameData.fullSaveInfoPath);
        File.Delete(GameData.fullSaveGameBackupPath);

        if (menuMode == 1)
            loadGamePanelGO.GetComponent<LoadGameControl>().Open();
    }

    /// <summary>
    /// Deletes the automatic save only when a manual save exists. If it returns early, the save
    /// type stays Manual.
    /// </summary>
    public void DeleteAutoSaveGame()
    {
        GameData.SetSaveType(GameData.SaveType.Manual);
        if (!File.Exists(GameData.fullSaveGamePath))
            return;

        GameData.SetSaveType(GameData.SaveType.Automatic);
        File.Delete(GameData.fullSaveGamePath);
    }

    public void VerifyAutoSave()
    {
        // The HP threshold uses integer division. For example, with baseHP 150 the threshold is
        // 37, so currHP 37 allows an autosave and 36 does not.
        if (pc != null && GameOptions.AutoSave() && GameManager.timeToSaveGame <= 0f && gameManager.CheckPlayerSafe() &&
            pc.GetComponent<SpaceShip>().currHP >= (int)(pc.GetComponent<SpaceShip>().baseHP / 4))
        {
            PrepareSaveGame(false);
            PChar.ShowTutorial(Tutorial.autoSave);
        }
    }

    public void OpenSetup()
    {
        setupPanel.GetComponent<SetupControl>().Open();
        SoundSys.PlaySound(13);
    }

    public void OpenHelp()
    {
        helpPanel.GetComponent<HelpControl>().Open();
        SoundSys.PlaySound(13);
    }

    public void OpenControlBinding()
    {
        controlMapper.Open();
    }

    /// <summary>
    /// Shows InfoText and then calls OpenPerks by name through Invoke after 0.01 seconds, so the
    /// string must match the method name.
    /// </summary>
    public void PrepareOpenPerks()
    {
        if (InfoText != null)
        {
            InfoText.GetComponentInChildren<Text>().text = Lang.Get(6, 59);
            InfoText.SetActive(true);
        }
        Invoke("OpenPerks", 0.01f);
    }

    public void OpenPerks()
    {
        // When PerkDB.Open returns false, InfoText stays visible.
        if (PerkDB.Open())
        {
            InfoText.SetActive(false);
            SoundSys.PlaySound(13);
        }
    }

    public void OpenCredits()
    {
        creditsPanel.GetComponent<HelpControl>().Open();
        SoundSys.PlaySound(13);
    }

    public void OpenNewGameSetup(int mode)
    {
        newGamePanelGO.GetComponent<NewGameSetupControl>().Open(mode);
        SoundSys.PlaySound(13);
    }

    public void QuitToMainMenuPermadeathMode()
    {
        // Stopping GameData's thread functions inside threadSaveLock keeps the shutdown from
        // interleaving with code that holds the same lock.
        lock (GameData.threadSaveLock)
        {
            GameData.StopThreadFunctions();
        }
        GameData.data = null;
        GameManager.instance.inGame = false;
        CrewDB.Finish();
        SceneManager.LoadScene("Menu");
    }

    /// <summary>
    /// Permadeath always goes straight to QuitToMainMenu. Otherwise a confirmation appears when the
    /// slot has no save or more than 30 seconds have passed since the last save.
    /// </summary>
    public void PrepareQuitToMenu()
    {
        if(GameData.data.permadeath)
        {
            QuitToMainMenu();
            return;
        }

        if (!GameData.ExistsAnySaveFile(GameData.gameFileIndex) ||
           GameManager.secondsSinceLastSave > 30.0)
        {
            quitConfirmPanel.SetActive(true);
        }
        else
            QuitToMainMenu();
    }

    /// <summary>
    /// In permadeath, quitting is refused during combat. A living player is saved first, and
    /// SaveGame then leaves for the menu. A dead player falls through and quits directly.
    /// </summary>
    public void QuitToMainMenu()
    {
        if (GameData.data.permadeath)
        {
            if (gameManager.IsPlayerInCombat())
            {
                ipc.ShowWarning(Lang.Get(6, 83), 1);
                return;
            }
            if (pc.alive)
            {
                PrepareSaveGame(false);
                return;
            }
        }


        inEscMenu = false;
        lock (GameData.threadSaveLock)
        {
            GameData.StopThreadFunctions();
        }
        // GameData.data is cleared only after the threads have stopped. The menu scene is then
        // loaded with inGame false, so PrepareSaveGame returns early from then on.
        GameData.data = null;
        GameManager.instance.inGame = false;
        CrewDB.Finish();
        SceneManager.LoadScene("Menu");
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// First resets the death panel to its default state, with the load button shown and the RIP
    /// parts hidden. It then sets the title; in Tournament mode the title also includes the arena's
    /// final score.
    /// </summary>
    public static void ShowDeathPanel()
    {
        ClosePanels(true);
        FleetControl.instance.Close(true);
        aimControl.Set(false);
        deathPanel.transform.Find("BtnLoad").gameObject.SetActive(true);
        deathPanel.transform.Find("RIPText").gameObject.SetActive(false);
        deathPanel.transform.Find("RIPPanel").gameObject.SetActive(false);
        deathPanel.transform.Find("Space").gameObject.SetActive(false);

        string finalTitle = ColorSys.infoNeg + "<b>" + Lang.Get(0, 23) + "</b></color>";
        if (GameData.data.gameMode != (int)GameMode.Tournament)
            deathPanel.transform.Find("Title").GetComponent<Text>().text = finalTitle;

        if (GameData.data.gameMode == (int)GameMode.Tournament)
        {
            string textStats = GameObject.FindGameObjectWithTag("Arena").GetComponent<ArenaControl>().GetDeathFinalScore();
            textStats = finalTitle + "\n\n" + ColorSys.silver + textStats + "</color>";
            deathPanel.transform.Find("Title").GetComponent<Text>().text = textStats;
        }

        if (GameData.data.permadeath)
        {
            // ShowRIPPanel is an instance method, so it is reached through the cached menuControl.
            menuControl.ShowRIPPanel();
        }

        deathPanel.SetActive(true);
    }

    /// <summary>
    /// Replaces the load button with the RIP parts and fills in the character's name, level, ship
    /// image and stats. It then deletes the current slot's saves, so the run cannot be reloaded,
    /// and takes a screenshot.
    /// </summary>
    private void ShowRIPPanel()
    {
        deathPanel.transform.Find("BtnLoad").gameObject.SetActive(false);
        deathPanel.transform.Find("RIPText").gameObject.SetActive(true);
        deathPanel.transform.Find("Space").gameObject.SetActive(true);
        Transform ripPanel = deathPanel.transform.Find("RIPPanel");
        ripPanel.gameObject.SetActive(true);

        ripPanel.Find("TextName").GetComponent<Text>().text = PChar.Char.name;
        ripPanel.Find("TextLevel").GetComponent<Text>().text = Lang.Get(5, 41) + " <b>" + PChar.Char.level + "</b>";

        ShipModelData model = ShipDB.GetModel(GameData.data.spaceShipData.shipModelID);
        ripPanel.Find("ImageShip").GetComponent<Image>().sprite = model.image;

        string ripTextStats = "";
        ripTextStats += Lang.Get(0, 24) + ": <b>" + MarketSystem.GetSimplePriceString2(GameData.data.credits) + "</b>\n\n";
        ripTextStats += Lang.Get(0, 87) + ": <b>" + PChar.TechLevel() + "</b>\n";
        ripTextStats += Lang.Get(0, 90) + ": <b>" + PChar.SpacePilot() + "</b>\n";
        ripTextStats += Lang.Get(0, 93) + ": <b>" + PChar.FleetCommander() + "</b>\n";
        ripTextStats += Lang.Get(0, 96) + ": <b>" + PChar.Geology() + "</b>\n\n";
        ripTextStats += Lang.Get(0, 99) + ": <b>" + PChar.Explorer() + "</b>\n\n";
        ripTextStats += Lang.Get(0, 321, GameData.data.GetDeedCount("DefeatedHigherLevelEnemy")) + "\n";
        ripTextStats += Lang.Get(0, 322, GameData.data.GetDeedCount("DefeatedHigherLevelBoss"));
        ripPanel.Find("TextStats").GetComponent<Text>().text = ripTextStats;

        // Runs on the escape-menu instance, where menuMode is 2, so DeleteSaveGame does not reopen
        // the load list.
        menuControl.DeleteSaveGame();
        GameManager.instance.TakeScreenshot();
    }
}
