/*
 * Builds and runs the playable space sector as one persistent MonoBehaviour that other code
 * reaches through the static instance. SetupGame caches the scene's group transforms and then
 * hands off to PrepareNormalGame or PrepareArenaGame. The spawn helpers read currSector and parent
 * new objects under those cached groups, so SetupGame must run before any spawn call. Update runs
 * countdown timers that refill ships, roll hostile fleets through CreateEnemy and its coroutine,
 * regrow asteroid fields and move attack fleets. Quest GameEvents, cutscene preparation, fleet
 * launches and collision-free placement are public methods that other components call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.PostProcessing;
using Random = UnityEngine.Random;

public class GameManager: MonoBehaviour {

	public PlanetSystemData planets; 

	/// <summary>
	/// asteroids and asteroidMats work as a pair. Asteroid model m takes its material from slots
	/// m*3 to m*3+2, so asteroidMats must hold three materials per model. For example, model 2 with
	/// type 1 uses material 7.
	/// </summary>
	public GameObject[] asteroids;
	public Material[] asteroidMats;
	public Sprite[] knowledgeIcons;
	public GameObject bigAsteroidBase;
	public GameObject BackgroundAsteroidsBase;
	public GameObject BackgroundDebrisFieldBase;
	public GameObject nebulaCloudBase;
	public GameObject[] debrisFieldObjects;
	public GameObject[] crystals;
	public GameObject debrisFieldObj;
	public GameObject[] poiObjects;
	public GameObject spaceShipBaseObj;
	public GameObject sentinelBaseObj;
	public GameObject marauderBaseObj;
	public GameObject mercenaryBaseObj;
	public GameObject demoShipObj;
	public GameObject gladiatorShipObj;
	public GameObject fleetMemberBaseObj;
	public GameObject[] attackDroneBaseObj;
	public GameObject[] repairDroneBaseObj;
	/// <summary>
	/// Indexed by faction. Each entry supplies the station prefabs (picked by a station's
	/// modelIndex) and an optional relay prefab, which PrepareNormalGame spawns only when it is not
	/// null.
	/// </summary>
	public StationGOArray[] stationModel;
	public GameObject workshopModel;
	public GameObject[] ancientRuinModels;
	public GameObject[] factoryModel;
	public GameObject fowObj;
	public GameObject fleetObj;
	public GameObject nebulaObj;
	public GameObject nebulaDense;
	/// <summary>
	/// SpawnFX casts an ObjectType to int to pick a pool, so the order of this array must match
	/// that enum. ValidateFXPool gives each pool fxObjGroup as its parent the first time that group
	/// is found.
	/// </summary>
	public ObjectPoolSystem[] objPool;
	public GameObject jumpGateObj;
	public GameObject hideoutObj;

	public GameObject shipImage3DGO;

	public MusicData musicData;

	public PostProcessingProfile postProcessingProfile;

	/// <summary>
	/// PrepareNormalGame writes this drag onto the Rigidbody of every asteroid prefab before any
	/// field is spawned, so all asteroids instantiated afterwards start with it. AsteroidRush then
	/// sets drag to 0 on its own clones.
	/// </summary>
	public float asteroidDrag = 1f;
	/// <summary>
	/// Intervals in seconds for Update's countdowns. spawnEnemyTime is special: CreateEnemy and
	/// CreateEnemyRoutine also rewrite it, so the gap between enemy rolls changes with each
	/// outcome.
	/// </summary>
	public float populateTime = 0.5f;
	public float movingObjUpdateTime = 60f;
	public float spawnEnemyTime = 30f;
	public float asteroidRushTime = 0.05f;
	/// <summary>
	/// Works as the live music countdown rather than a setting, because Update decrements it and
	/// resets it to 0.1 after each check.
	/// </summary>
	public float musicCheckTime = 0.1f;
	public float fleetUpdateTime = 20f;

	/// <summary>
	/// Scales discovery and exploration XP. Discoverable objects get 40 + level * exploreXP * 10,
	/// so a level 10 sector with the default 5 gives 540 XP. DestroyFOWTile uses 19 + level *
	/// exploreXP instead.
	/// </summary>
	public float exploreXP = 5f;
	/// <summary>
	/// Running countdown for quest trigger checks; Update resets it to 0.1 after each check.
	/// </summary>
	public float frequentCount = 0.1f;
	[Tooltip("Time it takes to auto save, in seconds. Default: 240 (4 minutes).")]
	public static float timeBetweenAutoSave = 240f;
	[Tooltip("How many seconds left until it should auto-save")]
	public static float timeToSaveGame = timeBetweenAutoSave;
	public static DateTime lastBackupSaved = new DateTime();
	public static DateTime lastSaveGameTime = new DateTime();
	/// <summary>
	/// Recomputed from wall-clock time on every read. While lastSaveGameTime still holds the
	/// default DateTime, the result is very large.
	/// </summary>
	public static double secondsSinceLastSave => (DateTime.Now - lastSaveGameTime).TotalSeconds;

	/// <summary>
	/// Singleton handle assigned in Awake. predefinitions is also static, so it is loaded only once
	/// per run.
	/// </summary>
	public static GameManager instance;
	public static Predefinitions predefinitions;
	/// <summary>
	/// First enemy roll comes 60 seconds after a sector is entered, because PrepareNormalGame
	/// resets this to 60. After each roll, Update reloads it from spawnEnemyTime.
	/// </summary>
	private float spawnEnemyCount = 60;
	private float oneSecUpdateCount = 1f;
	/// <summary>
	/// The first SectorUpdate runs after 20 seconds; Update then restarts this countdown at 30.
	/// </summary>
	private float sectorUpdateCount = 20f;
	/// <summary>
	/// Other code sets this to a positive delay. Update counts it down and calls
	/// PChar.VerifyLevelPerkUnlocks once when it crosses zero, then leaves it at 0 until set again.
	/// </summary>
	public float checkLevelUpCount; 
	public bool inGame;
	public bool spawnedTheExiled;

	public GameObject Player;
	/// <summary>
	/// Index of the asteroid field being spawned. SpawnAsteroid and the crystal loop copy it into
	/// the objects they create. After SpawnAsteroidFields it keeps the last field's index.
	/// </summary>
	private int currAsteroidField = -1;
	private Transform asteroidsGroup;
	private Transform asteroidFieldsGroup;
	private Transform spaceshipsGroup;
	private Transform stationsGroup;
	private Transform fowGroup;
	private Transform debrisFieldsGroup;
	private Transform dronesGroup;
	private Transform planetsGroup;
	private Transform collectiblesGroup;
	private Transform bigAsteroidsGroup;
	private Transform backgroundAsteroidsGroup;
	private Transform hideoutsGroup;
	private Transform nebulaCloudsGroup;
	private Transform otherObjsGroup;
	private Transform fxObjGroup;
	private Transform backgroundDebrisFieldGroup;
	private Transform poiGroup;
	/// <summary>
	/// Set only by PrepareNormalGame. Update stops after its screenshot and music handling while
	/// this is null, so arena mode never runs the sector timers.
	/// </summary>
	private TSector currSector;
	private GameObject canvasGO;
	private Camera minimapCamera;
	private DockingUI dockingUI;
	private Player player;
	/// <summary>
	/// timeCount and timeCount3 count down to zero, while timeCount2 counts up to
	/// movingObjUpdateTime.
	/// </summary>
	private float timeCount = 0;
	private float timeCount2 = 0;
	private float timeCount3 = 0;
	private float fleetUpdateCount;
	/// <summary>
	/// Extra percent added to the next enemy roll. CreateEnemy raises it by 5 after each failed
	/// roll and clears it after a success.
	/// </summary>
	private int spawnEnemyPlusChance = 0;
	/// <summary>
	/// Holds the quest code for the pending delayed CompleteSpecialQuest call. Only one code is
	/// kept, so a second event that arrives before the delay ends replaces the first.
	/// </summary>
	private int completeSpecialQuestRefCode;
	/// <summary>
	/// Set by TakeScreenshot so that the next Update restores the UI after the capture.
	/// lastMinimapState holds the minimap camera state to restore.
	/// </summary>
	private bool savedScreenShot;
	private bool lastMinimapState;
	[Tooltip("0 == Normal mode, 1 == Arena mode, 2 == Casual")]
	private int gameMode;

	/// <summary>
	/// Coordinate the enemy fleet coroutine. performingSpawnFleet blocks a second CreateEnemy while
	/// one wave is running. Setting cancelSpawnFleet makes the running wave stop at its next check.
	/// </summary>
	private bool performingSpawnFleet;
	private bool cancelSpawnFleet;

	/// <summary>
	/// Only the first GameManager survives: it is marked DontDestroyOnLoad and stored in instance.
	/// Any later copy destroys its own GameObject, so scene reloads keep a single manager and its
	/// static state.
	/// </summary>
	private void Awake() {
		if (instance == null) {
			DontDestroyOnLoad(gameObject);
			instance = this;

			if (predefinitions == null) {
				GetBasePredefinitions();
			}
		} else if (instance != this) {
			Destroy(gameObject);
		}
	}
		
	void Start() {
		// Caches the Rewired player 0, which GetKeyBound and the screenshot input read.
		player = ReInput.players.GetPlayer(0);
		Music.Setup();
		Physics.IgnoreLayerCollision(9, 14);
		Physics.IgnoreLayerCollision(13, 14);
		// Quits the application when SteamAPI.Init reports failure, so the rest of the game runs
		// only with Steam initialised.
		VerifyUser();
	}


	/// <summary>
	/// Shorthand for the plain, unbolded key name.
	/// </summary>
	public string GetKeyBound(int actionIndex) {
		return GetKeyBound(actionIndex, false);
	}

	/// <summary>
	/// Clamps the running countdown down to a shorter interval but never extends it. With 200
	/// seconds left and a new interval of 120, the countdown becomes 120; with a new interval of
	/// 300, it stays at 200.
	/// </summary>
	public static void AdjustAutoSaveTime(int newTimeInSeconds) {
		timeBetweenAutoSave = newTimeInSeconds;

		if (timeToSaveGame > timeBetweenAutoSave) {
			timeToSaveGame = newTimeInSeconds;
		}
	}
	
	public string GetKeyBound(int actionIndex, bool bold) {
		// Reads only the first keyboard map in category 0 and layout 0. Each failure returns a
		// readable error string instead of throwing, so callers that embed the result in UI text
		// keep working.
		ControllerMap playerKeyMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, 0);

		if (playerKeyMap == null) {
			return "ERROR getting controllerMap on index " + actionIndex;
		}

		ActionElementMap keyMap = playerKeyMap.GetFirstButtonMapWithAction(actionIndex);

		if (keyMap == null) {
			return "ERROR getting key bind on index " + actionIndex;
		}

		string key = keyMap.keyCode.ToString();
		// PChar.ModifyKey rewrites Unity's KeyCode name before it is shown; bold wraps it in
		// rich-text b tags.
		key = PChar.ModifyKey(key);
		if (bold) {
			key = "<b>" + key + "</b>";
		}

		return key;
	}

	public void Set3DShipImage(int modelID) {
		// The 3D ship viewer is loaded from Resources on first use and parked at y = 2000, away
		// from the play area. Later calls reuse it and only change the model.
		if (shipImage3DGO == null) {
			shipImage3DGO = (GameObject)Instantiate(Resources.Load("UI/3DShipView"));
			shipImage3DGO.transform.position = new Vector3(0, 2000, 0);
		}
		shipImage3DGO.GetComponent<ShipImageControl>().Setup(modelID);
		shipImage3DGO.SetActive(true);
	}

	public void Hide3DShipImage() {
		if (shipImage3DGO != null) {
			shipImage3DGO.SetActive(false);
		}
	}

	public void GetBasePredefinitions() {
		predefinitions = (Predefinitions)Instantiate(Resources.Load("Predefinitions"));
		// Gives every predefined character its own array index in ind, so code holding only the
		// character can find its slot again.
		for (int i = 0; i < predefinitions.Characters.Length; i++) {
			predefinitions.Characters[i].ind = i;
		}
	}

	private void RefreshTimePlayed() {
		if (Player != null) {
			// Total time is the saved total plus the time since this session started. With 3600
			// saved seconds, a start at Time.time 10 and now 70, timePlayed is 3660. It is updated
			// only while a Player object exists.
			GameData.timePlayed = GameData.data.totalTimePlayed + (Time.time - GameData.timeGameStarted);
		}
	}

	private void VerifyUser() {
		if (!SteamAPI.Init()) {
			Application.Quit();
		}
	}
	
	public Transform GetDronesGroup() {
		if (dronesGroup == null) {
			// Found lazily under the TempObjects tag and cached. SetupGame also fills it, so
			// either path can run first.
			dronesGroup = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Drones").transform;
		}
		return dronesGroup;
	}


	public void CheckMouseOver() {
		// Runs the pointer check now and once more 0.005 seconds later, so EventTriggers that
		// appear under the cursor right after this call still get their enter event.
		CheckPointerEnter();
		Invoke("CheckPointerEnter", 0.005f);
	}


	public void CheckPointerEnter() {
		// Raycasts the UI at the mouse position and calls OnPointerEnter on every hit that has an
		// EventTrigger, not only the topmost one.
		PointerEventData pointer = new PointerEventData(EventSystem.current) {
			position = Input.mousePosition
		};
		List<RaycastResult> raycastResults = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointer, raycastResults);
		for (int i = 0; i < raycastResults.Count; i++) {
			EventTrigger eventTrigger = raycastResults[i].gameObject.GetComponent<EventTrigger>();
			if (eventTrigger) {
				eventTrigger.OnPointerEnter(pointer);
			}
		}
	}

	public void SetupGame() {
		// Must run after a game scene loads and before any spawn method, because every spawn
		// helper parents to the group transforms cached here.
		Player = GameObject.FindGameObjectWithTag("Player");

		Transform tempObjects = GameObject.FindGameObjectWithTag("TempObjects").transform;

		// Each group is looked up only when its reference is null. Unity reports a destroyed
		// object as null, so references left from the previous scene are found again after a
		// reload.
		if (tempObjects != null) {
			if (planetsGroup == null) {
				planetsGroup = tempObjects.Find("Planets");
			}
			if (asteroidsGroup == null) {
				asteroidsGroup = tempObjects.Find("Asteroids");
			}
			if (asteroidFieldsGroup == null) {
				asteroidFieldsGroup = tempObjects.Find("AsteroidFields");
			}
			if (spaceshipsGroup == null) {
				spaceshipsGroup = tempObjects.Find("Spaceships");
			}
			if (stationsGroup == null) {
				stationsGroup = tempObjects.Find("Stations");
			}
			if (fowGroup == null) {
				fowGroup = tempObjects.Find("FOW");
			}
			if (debrisFieldsGroup == null) {
				debrisFieldsGroup = tempObjects.Find("DebrisFields");
			}
			if (dronesGroup == null) {
				dronesGroup = tempObjects.Find("Drones");
			}
			if (collectiblesGroup == null) {
				collectiblesGroup = tempObjects.Find("Collectibles");
			}
			if (bigAsteroidsGroup == null) {
				bigAsteroidsGroup = tempObjects.Find("BigAsteroids");
			}
			if (backgroundAsteroidsGroup == null) {
				backgroundAsteroidsGroup = tempObjects.Find("BackgroundAsteroids");
			}
			if (backgroundDebrisFieldGroup == null) {
				backgroundDebrisFieldGroup = tempObjects.Find("BackgroundDebrisField");
			}
			if (hideoutsGroup == null) {
				hideoutsGroup = tempObjects.Find("Hideouts");
			}
			if (nebulaCloudsGroup == null) {
				nebulaCloudsGroup = tempObjects.Find("NebulaClouds");
			}
			if (otherObjsGroup == null) {
				otherObjsGroup = tempObjects.Find("Other");
			}
			if (poiGroup == null) {
				poiGroup = tempObjects.Find("POIs");
			}

			// The FX pools need fxObjGroup, so they are set up before any content is spawned.
			ValidateFXPool();

			canvasGO = GameObject.FindGameObjectWithTag("MainCanvas").gameObject;
			minimapCamera = GameObject.FindGameObjectWithTag("SecondaryCamera").GetComponent<Camera>();
			// canvasGO, minimapCamera and dockingUI are needed later by screenshots and
			// DestroyStation.
			dockingUI = canvasGO.transform.Find("StationDocking").GetComponent<DockingUI>();
		}

		RefreshTimePlayed();
		// Keeps GameData.timePlayed current ten times a second; the first refresh above makes it
		// valid immediately.
		InvokeRepeating("RefreshTimePlayed", 0.5f, 0.1f);

		spawnedTheExiled = false;
		gameMode = GameData.data.gameMode;

		// Any mode except 1 builds a normal sector. cancelSpawnFleet is set so that an enemy wave
		// coroutine left running from before stops at its next check instead of spawning here.
		if (gameMode != 1) {
			PrepareNormalGame(tempObjects);
			GameData.StartThreadFunctions();
			cancelSpawnFleet = true;
		}

		if (gameMode == 1) {
			PrepareArenaGame();
		}
	}

	private void PrepareArenaGame() {
		Music.SetSectorTypeMusic(2, true);
		SpawnPlayerFleet(false);
	}

	private void PrepareNormalGame(Transform tempObjects) {
		// Spawn the sector contents

		int currSectorIndex = GameData.data.currentSectorIndex;
		// A negative sector index skips all sector building, leaving currSector unchanged.
		if (currSectorIndex >= 0) {
			currSector = GameData.data.sectors[currSectorIndex];
			// The first visit records the two deeds, checks VisitSectors quests and grants
			// explorer progress at sector level minus 2, before the sector is marked discovered
			// and spotted.
			if (!currSector.discovered) {
				GameData.data.AddDeed("VisitedUnexploredSector");
				GameData.data.AddDeed("ExploredNewSector");
				QuestControl.instance.VerifyQuestsByType(QuestObjectiveType.VisitSectors);
				PChar.ExplorerUp(currSector.level - 2, 0, 0f);
			}
			currSector.discovered = true;
			currSector.spotted = true;

			// A size of 0 is treated as unset and becomes 4 before anything reads it for placement
			// limits.
			if (currSector.size == 0) { currSector.SetSectorSize(4); }

			if (currSector.type == SectorType.Normal) { PChar.ShowTutorial(0, true); }

			if (currSector.type == SectorType.Nebula) {
				// The template is deactivated before Instantiate, so the clone starts inactive and
				// is enabled only after its particle colour and parent are set.
				nebulaObj.SetActive(false);
				GameObject go = (GameObject)Instantiate(nebulaObj, Player.transform.position, new Quaternion(0, 0, 0, 0));
				ParticleSystem.MainModule nebulaMain = go.transform.Find("NebulaFX").GetComponent<ParticleSystem>().main;
				nebulaMain.startColor = currSector.bg.bgColor.GetFadedColor();
				go.transform.SetParent(tempObjects);
				go.SetActive(true);

				SpawnNebulaDense();
				PChar.ShowTutorial(10, false);
			}

			if (currSector.type == SectorType.PitchBlack) {
				PChar.ShowTutorial(11, false);
			}

			if (currSector.type == SectorType.ShipGraveyard) {
				PChar.ShowTutorial(78, false);
			}
			
			// The background and lighting are set before content spawns, so every object appears
			// under the sector's final lighting.
			SetBackground();

			for (int i = 0; i < currSector.planets.Count; i++) {
				SpawnPlanet(currSector.planets[i]);
			}
			
			for (int i = 0; i < currSector.stationIDs.Count; i++) {
				SpawnStation(StationSystem.GetStation(currSector.stationIDs[i], false));
			}

			// Drag is set on the prefabs here, before SpawnAsteroidFields and
			// SpawnAsteroidClusters instantiate from them.
			for (int i = 0; i < asteroids.Length; i++) {
				asteroids[i].GetComponent<Rigidbody>().drag = asteroidDrag;
			}

			SpawnAsteroidFields();

			if (currSector.debrisFields != null) {
				// Run before the fields are spawned, so each field's HP is adjusted for the time
				// spent away before its objects are built.
				currSector.UpdateDebrisFields(null); // Make unimportant fields last longer
				for (int i = 0; i < currSector.debrisFields.Count; i++) {
					SpawnDebrisField(currSector.debrisFields[i]);
				}
			}

			for (int i = 0; i < currSector.jumpGates.Count; i++) {
				SpawnJumpGate(currSector.jumpGates[i]);
			}

			// A negative faction control falls back to faction 5 when the sector has one of its
			// stations, and to 0 otherwise. The result indexes stationModel only to decide whether
			// and which relay to spawn.
			int facControl = currSector.factionControl;
			if (facControl < 0) {
				if (currSector.HasStationOfFaction(5)) {
					facControl = 5;
				} else {
					facControl = 0;
				}
			}
			if (stationModel[facControl].relay != null) {
				SpawnRelay(facControl);
			}

			for (int i = 0; i < currSector.hideouts.Count; i++) {
				SpawnHideout(currSector.hideouts[i]);
			}

			if (currSector.type == SectorType.AsteroidRush) {
				// Pre-fills the rush with 200 asteroids. Passing false spreads them over the whole
				// 1600 by 1600 area around the player, not only the right-hand band used by the
				// timed spawns.
				for (int i = 0; i < 200; i++) {
					AsteroidRush(false);
				}
			}

			SpawnAsteroidClusters();

			for (int i = 0; i < currSector.bigAsteroids.Count; i++) {
				SpawnBigAsteroid(currSector.bigAsteroids[i]);
			}
			if (currSector.backgroundAsteroids != null) {
				for (int i = 0; i < currSector.backgroundAsteroids.Count; i++) {
					SpawnBackgroundAsteroid(currSector.backgroundAsteroids[i]);
				}
			}
			if (currSector.backgroundDebrisField != null) {
				for (int i = 0; i < currSector.backgroundDebrisField.Count; i++) {
					SpawnBackgroundDebrisField(currSector.backgroundDebrisField[i]);
				}
			}
			for (int i = 0; i < currSector.nebulaClouds.Count; i++) {
				SpawnNebulaCloud(currSector.nebulaClouds[i]);
			}

			if (currSector.fow != null) {
				for (int i = 0; i < currSector.fow.Count; i++) {
					SpawnFOW(currSector.fow[i], fowGroup);
				}
			}

			// Drifting objects and general POIs are generated on first entry and then kept in the
			// sector data, so later visits reuse the same list.
			if (currSector.driftingObjects == null) {
				currSector.CreateDriftingObjects();
			}
			for (int i = 0; i < currSector.driftingObjects.Count; i++) {
				SpawnDriftingObject(currSector.driftingObjects[i]);
			}

			if (currSector.generalPOI == null) {
				currSector.CreateDistressSignals();
			}
			for (int i = 0; i < currSector.generalPOI.Count; i++) {
				SpawnGeneralPOI(currSector.generalPOI[i]);
			}

			// Towed objects follow the player across sectors. Each one is placed at a
			// collision-free spot near the player using its own area, added to the sector's
			// drifting list, and spawned. The list is then cleared so nothing is placed twice.
			if (GameData.data.towedObjects != null && GameData.data.towedObjects.Count > 0) {
				foreach (var item in GameData.data.towedObjects) {
					Vector3 sPos = GetSafePosition(Player.transform.position, item.area);
					item.driftingObject.x = (int)sPos.x;
					item.driftingObject.y = (int)sPos.z;
					AddDriftingObject(item.driftingObject);
					SpawnDriftingObject(item.driftingObject);
				}
				GameData.data.towedObjects.Clear();
			}

			if (currSector.boss == null) {
				currSector.VerifyAddBossShip();
			}

			// SpawnNPCShip returns without spawning when the boss is no longer alive.
			SpawnNPCShip(currSector.boss);

			SpawnPlayerFleet(false);
			
			if (currSector.aiChars != null) {
				// SpawnAIChar gets the index, so it reads currSector.aiChars[i] itself; the i--
				// keeps the loop from skipping the entry that slides into a removed slot.
				for (int i = 0; i < currSector.aiChars.Count; i++) {
					if (currSector.aiChars[i].alive) {
						Vector3 location = new Vector3(currSector.aiChars[i].posX, 0, currSector.aiChars[i].posZ);
						SpawnAIChar(location, i);
					} else {
						// If dead for some reason, it will be removed from the list, keeping the order of destruction of ships, so that the station isn't dependent on all of them
						currSector.aiChars.RemoveAt(i);
						i--;
					}
				}
			}

			// NPCs are permanently in the game, but depending on distance of the player, will be in stasis or moving.
			if (currSector.NPCs != null) {
				for (int i = 0; i < currSector.NPCs.Count; i++) {
					// NPC ids that fall outside the predefinitions array are skipped instead of
					// throwing.
					if (currSector.NPCs[i] < GameManager.predefinitions.Characters.Length) {
						AICharacter c = GameManager.predefinitions.Characters[currSector.NPCs[i]];
						if (c != null) {
							Vector3 location = new Vector3(c.posX, 0, c.posZ);
							SpawnAIChar(location, c, null);
						}
					}
				}
			}
			
			if (currSector.attackers != null) {
				for (int i = 0; i < currSector.attackers.Count; i++) {
					SpawnAttackFleet(currSector.attackers[i]);
					PChar.ShowTutorial(35, false);
				}
			}
			
			// Arriving from an Asteroid Rush sector awards perk 310.
			if (GameData.data.lastSector != null && GameData.data.lastSector.type == SectorType.AsteroidRush) {
				PerkDB.AcquirePerk(310);
			}

			// Setup sector music
			if (currSector.type == SectorType.Normal || currSector.type == SectorType.Nebula) {
				Music.SetSectorTypeMusic(2, true);
			}
			if (currSector.type == SectorType.PitchBlack || currSector.type == SectorType.ShipGraveyard) {
				Music.SetSectorTypeMusic(3, true);
			}
			if (currSector.type == SectorType.AsteroidRush) {
				Music.SetSectorTypeMusic(4, true);
			}

			// Make sure an equilibrium is found at the start of the game and after leaving a building/ventures sector
			PopulateSector(false, false, false);

			// Start tutorial special quest
			if (GameData.data.startQuestCode == 1) {
				GameData.data.startQuestCode = 100;
			}
			int startQuestCode = GameData.data.startQuestCode;
			if (startQuestCode > 0) {
				int activeQuestIndex = PChar.Char.GetActiveQuestIndexByRefCode(startQuestCode);
				if (activeQuestIndex < 0 && !PChar.Char.CompletedQuest(startQuestCode)) {
					GameData.data.AddQuestTrigger(startQuestCode, 1);
				}
			}

			// Runs only while character 21 is in the fleet and quest 169 is active. If the quest's
			// objectives are already met it completes immediately; otherwise trigger 173 is queued
			// when predefined NPC 20 is not in this sector.
			if (PChar.IsCharacterInTheFleet(21) >= 0) {
				int activeQuestIndex = PChar.Char.GetActiveQuestIndexByRefCode(169);
				if (activeQuestIndex >= 0 && !PChar.Char.CompletedQuest(169)) {
					Quest q = PChar.Char.activeQuests[activeQuestIndex];
					if (QuestDB.IsQuestCompleted(q, Player.transform)) {
						q.autoComplete = true;
						PChar.Char.activeQuests[activeQuestIndex] = q;
						QuestControl.instance.CompleteQuestIfActive(169);
					} else if (currSector.NPCs == null || !currSector.NPCs.Contains(20)) {
						GameData.data.AddQuestTrigger(173, 1);
					}
				}
			}

			// Restarts the enemy roll delay at one minute on every sector entry.
			spawnEnemyCount = 60;
		} // end normal mode
	}
	
	private void SpawnPlayerFleet(bool warpIn) {
		// Each active fleet member is tied to this sector, skips asteroid avoidance when bump
		// damage is off, and is spawned within 100 units of the player. A stored posX and posZ
		// inside SpawnMercenary can still override that spot.
		Vector3 location;
		var fleet = PChar.Char.GetActiveAIFleetMembers();
		for (int i = 0; i < fleet.Count; i++) {
			fleet[i].ignoreAsteroidObstacles = GameData.data.bumpDamage == 0;
			fleet[i].sectorIndex = GameData.data.currentSectorIndex;
			location = Player.transform.position + new Vector3(Random.Range(-100, 101), 0, Random.Range(-100, 101));
			SpawnMercenary(location, new Quaternion(), fleet[i], Player.transform, warpIn, null, null);
		}
		// The fleet panel is redrawn only when the player has mercenaries and the panel option is
		// on.
		if (PChar.Char.mercenaries.Count > 0 && GameData.data.fleetControlPanel) {
			FleetControl.instance.Refresh(true);
		}
	}
	
	private void PopulateSector(bool avoidNearPlayer, bool avoidSpike, bool warpIn) {
		// Tops up the ship count toward the sector density plus extra demand. Each missing ship is
		// placed by GetCoordenatesAroundPoint and given a random faction, and some are escorted by
		// a mercenary group.
		Vector2 spawnAt;
		Vector3 spawnPos;
		Vector2 playerPos = new Vector3();
		int extraSpawns = 0;

		if (Player != null) {
			// PosChange is non-zero when the player is within 500 of the sector edge.
			if (currSector.PosChange(Player.transform.position, 500) != Vector2.zero) {
				return; // Sector will change in the next frame, don't spawn new ships
			}
			playerPos = new Vector2(Player.transform.position.x, Player.transform.position.z);
			// Extra demand is added for each player mercenary, 2 for each station with
			// militaryLevel above 1, 1 for each living hideout character, 2 per jump gate when a
			// faction controls the sector, and the living ships of each attack fleet.
			extraSpawns += Player.GetComponent<PlayerControl>().mercenaries.Count;
		} else {
			playerPos = Vector2.zero;
		}

		for (int i = 0; i < currSector.stationIDs.Count; i++) {
			if (GameData.data.stationList[currSector.stationIDs[i]].militaryLevel > 1) {
				extraSpawns += 2;
			}
		}

		for (int i = 0; i < currSector.hideouts.Count; i++) {
			for (int j = 0; j < currSector.hideouts[i].aiChars.Count; j++) {
				if (currSector.hideouts[i].aiChars[j].alive) {
					extraSpawns++;
				}
			}
		}

		if (currSector.factionControl >= 0) {
			extraSpawns += currSector.jumpGates.Count * 2;
		}

		if (currSector.attackers != null) {
			for (int i = 0; i < currSector.attackers.Count; i++) {
				int c = currSector.attackers[i].GetAliveShips();
				// GetAliveShips returns -1 for a broken attack record. That record is dropped
				// here, and i-- keeps the next entry from being skipped.
				if (c == -1) {
					Debug.Log("ERROR: Null attack fleet. Removing from memory.");
					currSector.attackers.RemoveAt(i);
					i--;
				} else {
					extraSpawns += c;
				}
			}
		}

		// Example: density 8 plus 11 extra gives a target of 19. With 15 ships present, dif is 4,
		// and it is cut to 2 when avoidSpike is true, so timed refills add at most two ships per
		// call.
		int spaceshipCount = spaceshipsGroup.childCount;
		int spaceshipQuantity = currSector.GetSectorShipDensity() + extraSpawns;
		int dif = spaceshipQuantity - spaceshipCount;

		if (avoidSpike && dif > 2) {
			dif = 2;
		}

		if (spaceshipCount < spaceshipQuantity) {
			for (int i = 0; i < dif; i++) {
				spawnAt = GetCoordenatesAroundPoint(avoidNearPlayer, playerPos);
				spawnPos = new Vector3(spawnAt.x, 0, spawnAt.y);
				int fIndex = currSector.factions.GetRandomFaction();

				Transform newShipTrans = SpawnShip(spawnPos, false, fIndex, null, warpIn, false);
				int newShipLevel = newShipTrans.GetComponent<AIControl>().Char.level;
				// Faction 6 ships always bring an escort. Other ships at level 10 or higher have a
				// 2 in 10 chance, since Random.Range(1, 11) returns 1 to 10.
				if (fIndex == 6 || (newShipLevel >= 10 && Random.Range(1, 11) <= 2)) { // Spawn a group of mercenaries
					// Size of the group is small, 1-4 ships.
					// They all warp in at once, around the same spot.
					int modelStrength = newShipLevel - Random.Range(1, 5);
					if (modelStrength < 1) {
						modelStrength = 1;
					}
					// The int Random.Range excludes its upper bound, so groups hold 1 to 3 ships;
					// faction 6 always gets 4.
					int grouping = Random.Range(1, 4);
					if (fIndex == 6) { grouping = 4; }
					for (int j = 0; j < grouping; j++) {
						// Escorts appear within 30 units of the leader, warp in, guard the new
						// ship, cannot be hired and leave when that ship is gone.
						spawnPos = new Vector3(spawnAt.x + Random.Range(-30, 31), 0, spawnAt.y + Random.Range(-30, 31));
						AIMercenaryCharacter merc = new AIMercenaryCharacter();
						merc.canBeHired = false;
						merc.factionIndex = fIndex;
						merc.level = modelStrength;
						merc.cut = 0;
						merc.maxBossLevel = 0;
						merc.leaveWhenNoBoss = true;
						merc.posX = spawnPos.x;
						merc.posZ = spawnPos.z;
						SpawnMercenary(spawnPos, new Quaternion(), merc, newShipTrans, true, null, null);
					}
				}
			}
		}
	}

	public Vector2 GetCoordenatesAroundPoint(bool avoidNearPoint, Vector2 centerPoint) {
		// Picks a random point in a 2400 by 2400 square around centerPoint. When avoidNearPoint is
		// set, it keeps retrying until the point lies outside the player's scanner range, capped
		// at 900 (200 without a player), so spawns stay off the radar.
		Vector2 spawnPoint = new Vector2();
		float rDist = 200f;
		if (Player != null) {
			rDist = Player.GetComponent<SpaceShip>().stats.scannerPower;
			if (rDist > 900) {
				rDist = 900;
			}
		}
		bool conditionReached = false;
		while (!conditionReached) {
			spawnPoint.x = centerPoint.x + Random.Range(-1200, 1200);
			spawnPoint.y = centerPoint.y + Random.Range(-1200, 1200);
			if (avoidNearPoint) {
				if (Vector2.Distance(spawnPoint, centerPoint) < rDist) {
					conditionReached = false;
				} else {
					conditionReached = true;
				}
			} else {
				conditionReached = true;
			}
		}
		return spawnPoint;
	}

	public static void AdjustProjectileLights(bool mode) {
		// Loads every prefab under Resources/Projectiles and toggles its "Point light" child. This
		// changes the loaded prefabs, so it affects projectiles created afterwards.
		GameObject[] orbAreas = Resources.LoadAll<GameObject>("Projectiles");
		for (int i = 0; i < orbAreas.Length; i++) {
			if (orbAreas[i].transform.Find("Point light")) {
				orbAreas[i].transform.Find("Point light").gameObject.SetActive(mode);
			}
		}
	}

	private void SetBackground() {
		// Applies the sector's background image set, reflection source, sun and ambient light to
		// the scene. The background quad is the first child of the main camera.
		int setIndex = currSector.bg.imageSetIndex;
		int index = currSector.bg.imageIndex;
		Light mlight = GameObject.Find("Sun").GetComponent<Light>();
		Light alight = mlight.transform.Find("AmbientLight").GetComponent<Light>();
		Texture image = ImageSetDB.GetImage(setIndex, index);
		Transform gp = Camera.main.transform.GetChild(0);
		Material mat = gp.GetComponent<MeshRenderer>().material;
		mat.mainTexture = image;
		RenderSettings.customReflection = ImageSetDB.GetReflectionProbe(setIndex);
		// Ambient render light is forced to black, so all scene lighting comes from the two Light
		// components set below.
		RenderSettings.ambientLight = Color.black;

		// PitchBlack sectors ignore the stored colours: gray backdrop, ambient light at 0 and a
		// nearly black sun.
		if (currSector.type != SectorType.PitchBlack) {
			mat.color = currSector.bg.bgColor.GetColor();
			alight.intensity = currSector.bg.bgColor.a;
			mlight.color = currSector.bg.sunColor.GetSunColor();
			mlight.intensity = 1.0f + currSector.bg.sunIntensity;
		} else {
			mat.color = ColorSys.colGray;
			alight.intensity = 0f;
			mlight.color = new Color(0.04f, 0.04f, 0.04f);
		}

		// The ambient Light is disabled whenever its intensity is not positive.
		alight.enabled = alight.intensity > 0;

		// A negative imageRotate turns the backdrop 90 degrees around z; any other value resets
		// it.
		if (currSector.bg.imageRotate < 0) {
			gp.localEulerAngles = new Vector3(0, 0, 90);
		} else {
			gp.localEulerAngles = new Vector3(0, 0, 0);
		}
	}
	
	// FX Objects
	private void ValidateFXPool() {
		// Runs the pool setup only once, when fxObjGroup is first found, so SpawnFX can call this
		// on every spawn cheaply.
		if (fxObjGroup == null) {
			fxObjGroup = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("FXObjects");
			for (int i = 0; i < objPool.Length; i++) {
				objPool[i].Setup(fxObjGroup);
			}
		}
	}

	public Transform SpawnFX(ObjectType type, Vector3 point, bool soundEnabled = true) {
		ValidateFXPool();
		// Returns a pooled instance placed at point; the pool object is chosen by the ObjectType
		// value.
		return objPool[(int)type].GetPooledObject(point, soundEnabled).transform;
	}

	private void SpawnFOW(FOWTile fowTile, Transform fowGroup) {
		// Each fog tile gets its own object, whose FOWControl keeps a reference back to the tile
		// data.
		Vector3 pos = new Vector3(fowTile.x, 0, fowTile.y);
		GameObject fowGO = (GameObject)Instantiate(fowObj, pos, new Quaternion(0, 0, 0, 0));

		fowGO.name = "FOWObject";
		fowGO.transform.SetParent(fowGroup);
		fowGO.GetComponent<FOWControl>().fowTile = fowTile;
	}

	private void SpawnJumpGate(JumpGate jumpGate) {
		GameObject jumpGateGO = Instantiate(jumpGateObj, stationsGroup);
		Vector3 pos = new Vector3(jumpGate.x, 0, jumpGate.y);

		jumpGateGO.transform.position = pos;
		jumpGateGO.transform.Rotate(0, jumpGate.yRotation, 0);
		// The control and the data point at each other, so other code can reach either side.
		jumpGateGO.GetComponent<JumpGateControl>().jumpGate = jumpGate;
		jumpGateGO.GetComponent<JumpGateControl>().discoveryXP = (int)(40 + currSector.level * (exploreXP * 10));
		jumpGateGO.GetComponent<JumpGateControl>().level = currSector.level;
		jumpGate.jumpGateControl = jumpGateGO.GetComponent<JumpGateControl>();
		// In a faction-controlled sector each gate is guarded by two sentinels, 80 units to either
		// side on x, at the sector level but never below 5.
		if (currSector.factionControl >= 0) {
			int stationLevel = currSector.level;
			if (stationLevel < 5) {
				stationLevel = 5;
			}
			pos.x += 80;
			SpawnSentinel(pos, currSector.factionControl, stationLevel, null);
			pos.x -= 160;
			SpawnSentinel(pos, currSector.factionControl, stationLevel, null);
		}
	}
	
	private void SpawnRelay(int relayIndex) {
		// Places the relay at random inside plus or minus size * 600 on x and z, 100 units below
		// the play plane. A size 4 sector gives -2400 to 2399.
		GameObject relayGO = Instantiate(stationModel[relayIndex].relay, stationsGroup);
		int limit = currSector.size * 600;
		Vector3 pos = new Vector3(Random.Range(-limit, limit), -100, Random.Range(-limit, limit));
		relayGO.transform.position = pos;
	}

	public void SpawnDebrisField(DebrisField debrisField) {
		GameObject debrisFieldGO = Instantiate(debrisFieldObj, debrisFieldsGroup);

		debrisFieldGO.GetComponent<DebrisFieldControl>().debrisField = debrisField;
		debrisFieldGO.name = "DebrisField [" + debrisField.level + "]";
		debrisField.debrisFieldControl = debrisFieldGO.GetComponent<DebrisFieldControl>();
		debrisFieldGO.GetComponent<DebrisFieldControl>().discoveryXP = (int)(40 + currSector.level * (exploreXP * 10));

		Vector3 spawnPos = new Vector3(debrisField.centerX, 0, debrisField.centerY);
		Vector2 spawnPos2;
		// One shared random shift moves the whole scatter, so a field's objects are not centred
		// exactly on its stored point.
		Vector2 areaShift = new Vector2(Random.Range(-60, 60), Random.Range(-60, 60));

		debrisFieldGO.transform.position = spawnPos;
		for (int i = 0; i < debrisField.objects.Count; i++) {
			spawnPos2 = Random.insideUnitCircle * debrisField.size * (debrisField.special?2:1) + areaShift;
			// The first object always sits at the field's local origin, 3 units down. The others
			// scatter inside the field radius, doubled for special fields, at 0 to 14 units below
			// the plane.
			spawnPos = (i == 0) ? new Vector3(0, -3, 0) : new Vector3(spawnPos2.x, -Random.Range(0, 15), spawnPos2.y);
			SpawnDebrisFieldObject(debrisField.objects[i], debrisFieldGO.transform, spawnPos);
		}

		// Spawn mines
		if (debrisField.traps > 0) {
			Transform miscGroup = debrisFieldGO.transform.Find("Objects");
			// Mine damage is 30 + level * 10 and doubles above level 50, so level 60 gives 1260.
			// Mines are placed around the stored centre without the object shift, kept clear of
			// other objects, and given a lifetime of 99999.
			float mineDmg = 30 + currSector.level * 10;
			if (currSector.level > 50) {
				mineDmg *= 2;
			}
			for (int i = 0; i < debrisField.traps; i++) {
				GameObject mine = Instantiate(ObjManager.GetProj("Projectiles/Mine_1"), miscGroup);
				spawnPos2 = Random.insideUnitCircle * debrisField.size;
				spawnPos = new Vector3(debrisField.centerX+spawnPos2.x, 0, spawnPos2.y+debrisField.centerY);
				spawnPos = GetSafePosition(spawnPos, 5);
				mine.transform.position = spawnPos;
				ProjectileControl pc = mine.GetComponent<ProjectileControl>();
				pc.timeToDestroy = 99999;
				pc.damage = mineDmg;
			}
		}
	}

	private void SpawnDebrisFieldObject(DebrisFieldObject obj, Transform parentGO, Vector3 pos) {
		// Objects are parented under the field's "Objects" child, so the localPosition computed by
		// the caller is relative to the field centre.
		Transform objs = parentGO.Find("Objects");
		GameObject ob = Instantiate(debrisFieldObjects[obj.index], objs);
		ob.name = "DebrisFieldObj";
		ob.transform.localPosition = pos;
		ob.transform.rotation = Random.rotation;
	}

	private void SpawnPlanet(PlanetData planetData) {
		// Planets are placed up to 50 units from their stored coordinates on each axis, and the
		// offset is rolled again on every visit.
		Vector3 pos = new Vector3(planetData.x + Random.Range(-50, 51), 0, planetData.y + Random.Range(-50, 51));
		GameObject go = Instantiate(PlanetSystem.data.basePlanet, planetsGroup);
		go.transform.localPosition = pos;
		go.GetComponent<PlanetControl>().SetupPlanet(planetData, currSector);
	}

	private void SpawnAsteroidFields() {
		// For each field, builds a root object with an AsteroidFieldControl, an "Asteroids" child
		// and a "Crystals" child, linking field data and control both ways. The root's name
		// "AsteroidField" + (g + 1) is what SectorUpdate later looks up.
		if (currSector.asteroidFields == null) {
			return;
		}
		for (int g = 0; g < currSector.asteroidFields.Count; g++) {
			AsteroidField af = currSector.asteroidFields[g];
			af.fieldGroupIndex = g;
			currAsteroidField = g;
			GameObject asteroidFieldGO = new GameObject("AsteroidField" + (g + 1));

			AsteroidFieldControl afCtrl = asteroidFieldGO.AddComponent<AsteroidFieldControl>();
			afCtrl.asteroidField = af;
			af.asteroidFieldControl = asteroidFieldGO.GetComponent<AsteroidFieldControl>();
			afCtrl.discoveryXP = (int)(40 + currSector.level * (exploreXP * 10));
			afCtrl.level = currSector.level;
			asteroidFieldGO.transform.SetParent(asteroidFieldsGroup);

			// Refreshed before the spawn loop, because asteroidsLeft decides how many asteroids
			// are created.
			af.RefreshAsteroids();

			GameObject asteroidsGO = new GameObject("Asteroids");
			asteroidsGO.transform.SetParent(asteroidFieldGO.transform);

			Vector3 pos = new Vector3(af.centerX, 0, af.centerY);
			asteroidFieldGO.transform.position = pos;

			Vector2 spawnPos;
			for (int i = 0; i < af.asteroidsLeft; i++) {
				// Each asteroid gets a random point within the field radius and is pushed off any
				// overlap with a 13-unit clearance. Asteroid data is made fresh each visit, so
				// positions are not kept between visits.
				spawnPos = Random.insideUnitCircle * af.size;
				spawnPos.x += af.centerX;
				spawnPos.y += af.centerY;
				pos = new Vector3(spawnPos.x, 0, spawnPos.y);
				pos = GetSafePosition(pos, 13);
				AsteroidData ad = new AsteroidData(pos.x, pos.z, currSector.mineralLevel);
				SpawnAsteroid(ad, false, asteroidsGO.transform);
			}

			GameObject crystalsGO = new GameObject("Crystals");
			crystalsGO.transform.SetParent(asteroidFieldGO.transform);
			// Crystals use their stored positions and never expire. They carry their field index
			// and id so that CollectCrystal can remove the right record.
			for (int i = 0; i < af.crystals.Count; i++) {
				CrystalData crys = af.crystals[i];
				pos = new Vector3(crys.x, 0, crys.y);
				GameObject g2 = Instantiate(crystals[crys.type], pos, new Quaternion(0, 0, 0, 0), crystalsGO.transform);
				g2.GetComponent<Collectible>().timeToDestroy = -1;
				g2.GetComponent<Collectible>().asteroidFieldIndex = currAsteroidField;
				g2.GetComponent<Collectible>().crystalID = crys.id;
			}
		}
	}
	
	private void SpawnAsteroidClusters() {
		// Clusters are generated once when missing; GenerateAsteroidClusters receives -1.
		if (currSector.asteroidClusters == null) {
			currSector.GenerateAsteroidClusters(-1);
		}

		// Spawn remaining asteroids that weren't put into fields by the generation method
		AsteroidCluster cluster;
		for (int i = 0; i < currSector.asteroidClusters.Count; i++) {
			cluster = currSector.asteroidClusters[i];

			Vector3 pos;
			// All of a cluster's asteroids start at the cluster point, and GetSafePosition spreads
			// them outward as earlier ones fill the space.
			for (int j = 0; j < cluster.asteroidsLeft; j++) {
				pos = new Vector3(cluster.x, 0, cluster.y);
				pos = GetSafePosition(pos, 13);
				AsteroidData ad = new AsteroidData(pos.x, pos.z, currSector.mineralLevel);
				SpawnClusterAsteroid(ad, cluster, asteroidsGroup);
			}
		}
	}

	private void SpawnClusterAsteroid(AsteroidData asteroid, AsteroidCluster cluster, Transform parentGO) {
		// Works like SpawnAsteroid, but links the asteroid to its cluster so DestroyAsteroid can
		// lower that cluster's count.
		Vector3 pos = new Vector3(asteroid.x, 0, asteroid.y);
		GameObject go = Instantiate(asteroids[asteroid.model], pos, new Quaternion(0, 0, 0, 0));
		int matInd = asteroid.model * 3 + asteroid.type;
		go.transform.GetChild(0).GetComponent<MeshRenderer>().material = asteroidMats[matInd];
		go.name = Lang.Get(0, 160); // Asteroid
		go.GetComponent<Asteroid>().asteroidData = asteroid;
		go.GetComponent<Asteroid>().soloMode = false;
		go.GetComponent<Asteroid>().level = currSector.level;
		go.GetComponent<Asteroid>().cluster = cluster;
		go.transform.SetParent(parentGO);
	}

	private void SpawnAsteroid(AsteroidData asteroid, bool soloMode, Transform parentGO) {
		Vector3 pos = new Vector3(asteroid.x, 0, asteroid.y);
		GameObject go = Instantiate(asteroids[asteroid.model], pos, new Quaternion(0, 0, 0, 0));
		// The material is chosen as model * 3 + type. Solo asteroids are not tagged with a field
		// index.
		int matInd = asteroid.model * 3 + asteroid.type;
		go.transform.GetChild(0).GetComponent<MeshRenderer>().material = asteroidMats[matInd];
		go.name = Lang.Get(0, 160); // Asteroid
		if (!soloMode) {
			go.GetComponent<Asteroid>().asteroidFieldIndex = currAsteroidField;
		}
		go.GetComponent<Asteroid>().asteroidData = asteroid;
		go.GetComponent<Asteroid>().soloMode = soloMode;
		go.GetComponent<Asteroid>().level = currSector.level;
		go.transform.SetParent(parentGO);
	}

	private void SpawnBigAsteroid(BigAsteroid bigAsteroid) {
		Vector3 pos = new Vector3(bigAsteroid.centerX, 0, bigAsteroid.centerY);
		GameObject bigAsteroidGO = Instantiate(bigAsteroidBase, pos, Quaternion.Euler(0, 0, 0));
		bigAsteroidGO.GetComponent<BigAsteroidControl>().bigAsteroid = bigAsteroid;
		bigAsteroidGO.transform.SetParent(bigAsteroidsGroup);
	}

	public GameObject SpawnDriftingObject(DriftingObject driftObj) {
		// Builds a collectible from saved drifting data. Generic cargo is the default template,
		// droids use their own item object, and crystals use item 14. The copy is linked back to
		// its data through a DriftingObjectControl, so pickups can update the sector list.
		Vector3 pos = new Vector3(driftObj.x, 0, driftObj.y);
		string gName = "";
		if (driftObj.itemType == 5) { // Crystal
			gName = Lang.Get(23, 80); // Crystal Cluster
		} else {
			GenericCargoItem gci = new GenericCargoItem(driftObj.itemType, driftObj.itemID, driftObj.rarity, null, null, null, driftObj.extraData);
			gName = gci.rawName;
		}
		GameObject t = ItemDB.GetItem(5).gameObj; // GenericCargo
		if (driftObj.itemType == 3) { // Droids
			t = ItemDB.GetItem(driftObj.itemID).gameObj;
		}
		if (driftObj.itemType == 5) {
			t = ItemDB.GetItem(14).gameObj;
		}
		// The template is made active before cloning so the copy starts active.
		t.SetActive(true);
		GameObject go = Instantiate(t, pos, this.transform.rotation);
		go.transform.SetParent(collectiblesGroup);
		Collectible c = go.GetComponent<Collectible>();
		c.itemType = driftObj.itemType;
		c.itemID = driftObj.itemID;
		c.rarity = driftObj.rarity;
		c.qnt = driftObj.qnt;
		c.shipLoadoutID = driftObj.shipLoadoutID;
		c.detected = driftObj.detected;
		c.timeToDestroy = -1;
		go.AddComponent<DriftingObjectControl>();
		go.GetComponent<DriftingObjectControl>().driftObj = driftObj;
		c.SetDriftingObjectControl(go.GetComponent<DriftingObjectControl>());
		go.name = gName;
		return go;
	}

	private void SpawnGeneralPOI(GeneralPOI poi) {
		Vector3 pos = new Vector3(poi.centerX, 0, poi.centerY);
		GameObject poiGO = Instantiate(poiObjects[poi.PrefabIndex], pos, Quaternion.Euler(0, 0, 0));
		poiGO.GetComponent<POIControl>().Setup(poi);
		poiGO.transform.SetParent(poiGroup);
	}

	public void AddDriftingObject(DriftingObject driftObj) {
		// The list is created on first use. Remove ignores objects that are not in the list.
		if (currSector.driftingObjects == null) {
			currSector.driftingObjects = new List<DriftingObject>();
		}
		currSector.driftingObjects.Add(driftObj);
	}
		
	public void RemoveDriftingObject(DriftingObject driftObj) {
		if (currSector.driftingObjects != null) {
			currSector.driftingObjects.Remove(driftObj);
		}
	}

	private void SpawnBackgroundAsteroid(BackgroundAsteroid backgroundAsteroid) {
		Vector3 pos = new Vector3(backgroundAsteroid.centerX, 0, backgroundAsteroid.centerY);
		GameObject bgAsteroidGO = Instantiate(BackgroundAsteroidsBase, pos, Quaternion.Euler(0, 0, 0));
		bgAsteroidGO.GetComponent<BackgroundAsteroidsControl>().backgroundAsteroid = backgroundAsteroid;
		bgAsteroidGO.transform.SetParent(backgroundAsteroidsGroup);
	}

	private void SpawnBackgroundDebrisField(BackgroundDebrisField backgroundDebrisField) {
		Vector3 pos = new Vector3(backgroundDebrisField.centerX, 0, backgroundDebrisField.centerY);
		GameObject bgDebrisFieldGO = Instantiate(BackgroundDebrisFieldBase, pos, Quaternion.Euler(0, 0, 0));
		bgDebrisFieldGO.GetComponent<BackgroundDebrisFieldControl>().backgroundDebrisField = backgroundDebrisField;
		bgDebrisFieldGO.transform.SetParent(backgroundDebrisFieldGroup);
	}

	private void SpawnNebulaCloud(NebulaCloud nebulaCloud) {
		Vector3 pos = new Vector3(nebulaCloud.centerX, 0, nebulaCloud.centerY);
		GameObject cloudGO = Instantiate(nebulaCloudBase, pos, Quaternion.Euler(0, 0, 0));
		cloudGO.GetComponent<NebulaCloudControl>().SpawnCloudParts(nebulaCloud);
		cloudGO.transform.SetParent(nebulaCloudsGroup);
	}

	private void SpawnNebulaDense() {
		// The dense cloud material is set to the sector background colour at 70% alpha. Writing to
		// sharedMaterial changes the material that all these clouds share.
		Color c = currSector.bg.bgColor.GetColor();
		c.a = 0.7f;
		nebulaDense.transform.GetComponent<MeshRenderer>().sharedMaterial.color = c;
		// Covers a grid from -shift to shift on both axes, spaced 750 on x and 500 on z. Size 4
		// gives shift 5 and 121 clouds, each 501 to 749 units below the plane at a random yaw.
		int shift = currSector.size + 1;
		for (int i = -shift; i <= shift; i++) {
			for (int j = -shift; j <= shift; j++) {
				int axisX = i * 750;
				int axisZ = j * 500;
				int angle = Random.Range(1, 360);
				int axisY = -500 - Random.Range(1, 250);
				GameObject cloudGO = Instantiate(nebulaDense, new Vector3(axisX, axisY, axisZ), Quaternion.Euler(0, angle, 0));
				cloudGO.transform.SetParent(nebulaCloudsGroup);
			}
		}
	}

	private void SpawnHideout(Hideout hideout) {
		Vector3 pos = new Vector3(hideout.centerX, 0, hideout.centerY);
		GameObject hideoutGO = Instantiate(hideoutObj, pos, Quaternion.Euler(0, 0, 0));
		hideoutGO.GetComponent<HideoutControl>().hideout = hideout;
		hideout.hideoutControl = hideoutGO.GetComponent<HideoutControl>();
		// Hideout discovery XP uses the hideout's own level, not the sector level.
		hideoutGO.GetComponent<HideoutControl>().discoveryXP = (int)(40 + hideout.level * (exploreXP * 10));
		hideoutGO.transform.SetParent(hideoutsGroup);
		// Hideout crews start within 100 units of the hideout unless their saved position
		// overrides it, and they stay linked to the hideout's control.
		for (int i = 0; i < hideout.aiChars.Count; i++) {
			Vector3 p = pos + new Vector3(Random.Range(-100, 101), 0, Random.Range(-100, 101));
			SpawnAIChar(p, hideout.aiChars[i], hideoutGO.GetComponent<HideoutControl>());
		}
	}

	public void ClearedHideout(Hideout hideout) {
		// Removes from every station in the sector any offered quest whose Clear_Eliminate
		// objective targets this hideout's index. j-- keeps the next quest from being skipped
		// after a removal.
		int hideoutIndex = currSector.hideouts.IndexOf(hideout);
		QuestObjective obj;
		Station station = null;
		bool targetFound = false;
		for (int i = 0; i < currSector.stationIDs.Count; i++) {
			station = StationSystem.GetStation(currSector.stationIDs[i]);
			if (station.quests != null) {
				for (int j = 0; j < station.quests.Count; j++) {
					targetFound = false;
					for (int k = 0; k < station.quests[j].quest.objectives.Length; k++) {
						obj = station.quests[j].quest.objectives[k];
						if (obj.type == QuestObjectiveType.Clear_Eliminate && obj.par3 == hideoutIndex) {
							targetFound = true;
						}
					}
					if (targetFound) {
						station.quests.RemoveAt(j);
						j--;
					}
				}
			}
		}
	}

	private void SpawnStation(Station station) {
		// Missing or destroyed stations are not built.
		if (station == null || station.destroyed) { return; }
		Vector3 pos = new Vector3(station.x, 0, station.y);
		// Workshops and factories use their own prefabs; other stations use their faction's model
		// list at modelIndex.
		GameObject model = station is Workshop ? workshopModel : (station is Factory ? factoryModel[station.modelIndex] : stationModel[station.factionIndex].model[station.modelIndex]);
		// The prefab is switched off so the clone starts inactive while its docking data is filled
		// in, then both are switched back on.
		model.SetActive(false);
		GameObject go = Instantiate(model, pos, Quaternion.Euler(0, 0, 0));
		go.name = station.stationName;
		go.transform.SetParent(stationsGroup);
		go.transform.Find("DockingControl").GetComponent<DockingControl>().station = station;
		go.transform.Find("DockingControl").GetComponent<DockingControl>().discoveryXP = (int)(40 + currSector.level * (exploreXP * 10));
		station.dockingControl = go.transform.Find("DockingControl").GetComponent<DockingControl>();
		go.transform.Rotate(0, station.yRotation, 0);
		go.SetActive(true);
		model.SetActive(true);

		// Stations of military factions get a fresh sentinel list and two sentinels, 80 units
		// either side on x, at the station level but never below 5.
		if (FactionDB.GetFaction(station.factionIndex).military) {
			go.GetComponent<AIStationControl>().sentinels = new List<AISentinel>();
			int stationLevel = station.level;
			if (stationLevel < 5) {
				stationLevel = 5;
			}
			pos.x += 80;
			SpawnSentinel(pos, station.factionIndex, stationLevel, go.GetComponent<AIStationControl>());
			pos.x -= 160;
			SpawnSentinel(pos, station.factionIndex, stationLevel, go.GetComponent<AIStationControl>());
		}
	}

	public void UpdateStationNames() {
		if (stationsGroup != null) {
			for (int i = 0; i < stationsGroup.childCount; i++) {
				// Only children with a DockingControl are stations; jump gates and relays in the
				// same group are skipped.
				if (stationsGroup.GetChild(i).Find("DockingControl")) {
					stationsGroup.GetChild(i).Find("DockingControl").GetComponent<DockingControl>().SetLabelName();
				}
			}
		}
	}

	public void SetHostilityToPlayer(int mode) { // 0 friendly to player, 1 hostile to player
		// Mode 0 makes every AI that is targeting the player forget it. Mode 1 makes every AI not
		// already on the player target it. Children without AIControl are skipped.
		if (spaceshipsGroup != null) {
			AIControl aic;
			for (int i = 0; i < spaceshipsGroup.childCount; i++) {
				aic = spaceshipsGroup.GetChild(i).GetComponent<AIControl>();
				if (aic != null) {
					bool isTargetingPlayer = (aic.target != null && aic.target.CompareTag("Player"));
					if (isTargetingPlayer && mode == 0) {
						aic.ForgetTarget(false);
					}
					if (!isTargetingPlayer && mode == 1) {
						aic.SetNewTarget(Player.transform, true);
					}
				}
			}
		}
	}

	public void UpdateMinimapIcons() {
		if (spaceshipsGroup != null) {
			for (int i = 0; i < spaceshipsGroup.childCount; i++) {
				// Assumes every child of the ships group has a SpaceShip component.
				spaceshipsGroup.GetChild(i).GetComponent<SpaceShip>().AdjustMinimapIcon(1);
			}
		}
	}

	public void SpawnMovingObjects(bool firstTime) {
		// Percent chance per timed check is 11 + 0.3 * level in most sectors, 15 + 0.7 * level in
		// Asteroid Rush and 23 + 0.9 * level in Nebula. Level 20 normal gives 17.
		int chance = 11 + (int)(currSector.level * 0.3f);
		if (currSector.type == SectorType.AsteroidRush) {
			chance = 15 + (int)(currSector.level * 0.7f);
		}
		if (currSector.type == SectorType.Nebula) {
			chance = 23 + (int)(currSector.level * 0.9f);
		}

		// On the first pass the count is sizeMod * chance * 4 / 100, rounded. For example, sizeMod
		// 4 with chance 17 gives 2.72, which rounds to 3.
		int q = Mathf.RoundToInt(currSector.sizeMod * ((chance * 4f) / 100f));

		// Spawn movingObj outside player's radar
		float minRange = Player.GetComponent<SpaceShip>().stats.scannerPower * 1.5f;
		// Items must appear at least 1.5 times the scanner range from the player, capped at
		// maxXRange - 100 so a point far enough away can still exist. Scanner 400 gives 600.
		if (minRange > currSector.maxXRange - 100) {
			minRange = currSector.maxXRange - 100;
		}
		Vector3 spawnPos = new Vector3(Random.Range(currSector.minXRange, currSector.maxXRange), 0, Random.Range(currSector.minYRange, currSector.maxYRange));

		if (firstTime) {
			for (int i = 0; i < q; i++) {
				spawnPos = new Vector3(Random.Range(currSector.minXRange, currSector.maxXRange), 0, Random.Range(currSector.minYRange, currSector.maxYRange));
				while (Vector3.Distance(Player.transform.position, spawnPos) < minRange) {
					spawnPos = new Vector3(Random.Range(currSector.minXRange, currSector.maxXRange), 0, Random.Range(currSector.minYRange, currSector.maxYRange));
				}
				Instantiate(ObjManager.GetObj("Effects/MovingItem"), collectiblesGroup).transform.position = spawnPos;
			}
		} else {
			spawnPos = new Vector3(Random.Range(currSector.minXRange, currSector.maxXRange), 0, Random.Range(currSector.minYRange, currSector.maxYRange));
			// Timed calls spawn at most one item. The roll is 1 to 100 and must be below chance,
			// so a chance of 17 succeeds 16% of the time.
			if (Random.Range(1, 101) < chance) {
				while (Vector3.Distance(Player.transform.position, spawnPos) < minRange) {
					spawnPos = new Vector3(Random.Range(currSector.minXRange, currSector.maxXRange), 0, Random.Range(currSector.minYRange, currSector.maxYRange));
				}
				Instantiate(ObjManager.GetObj("Effects/MovingItem"), collectiblesGroup).transform.position = spawnPos;
			}
		}
	}

	public void DiscoverStation(int id) {
		DockingControl dc;
		// Marks the docking control of the station with this id as discovered and skips children
		// without docking controls.
		for (int i = 0; i < stationsGroup.childCount; i++) {
			if (!stationsGroup.GetChild(i).Find("DockingControl")) {
				continue;
			}
			dc = stationsGroup.GetChild(i).Find("DockingControl").GetComponent<DockingControl>();
			if (dc.station.id == id) {
				dc.Discover(false);
			}
		}
	}
	
	void Update() {
		// The auto-save countdown runs every frame, before any check below, including outside a
		// game.
		timeToSaveGame -= Time.deltaTime;

		// FPS Count Enabled by pressing F11
		if (Input.GetKeyDown(KeyCode.F11)) {
			if (!GetComponent<FPS_Counter>().enabled) {
				GetComponent<FPS_Counter>().enabled = true;
				GetComponent<FPS_Counter>().Reset(false);
			} else {
				GetComponent<FPS_Counter>().enabled = false;
			}
		}

		// Maintain the music file correctly
		musicCheckTime -= Time.deltaTime;
		// Every 0.1 seconds, starts the next track if none is playing and winds down battle music.
		// The battle timer loses twice the current frame's deltaTime per check. Once it is at or
		// below 1, the volume is multiplied by it each check, so the track fades out before sector
		// music takes over.
		if (musicCheckTime <= 0) {
			if (!Music.IsPlaying()) {
				Music.PlayNext();
			}
			if (Music.battleMusicTimer > 0) {
				Music.battleMusicTimer -= Time.deltaTime * 2;
				if (Music.battleMusicTimer <= 1) {
					Music.AS.volume *= Music.battleMusicTimer;
				}
				if (Music.battleMusicTimer <= 0) {
					Music.PlaySectorTypeMusic();
				}
			}
			musicCheckTime = 0.1f;
		}

		// The restore runs one frame after TakeScreenshot, because the capture happens at the end
		// of the frame in which the UI was hidden.
		if (savedScreenShot) {
			savedScreenShot = false;
			if (inGame) {
				canvasGO.SetActive(true);
				minimapCamera.enabled = lastMinimapState;
				GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>().ShowWarning("Screenshot saved on folder /Screenshot", 2, false);
			}
		}

		if (player.GetButtonDown("Screenshot")) {
			TakeScreenshot();
		}

		// Everything below needs a built sector and an active game.
		if (currSector == null || !inGame) return; // If for some reason there is no sector data - shouldn't happen

		oneSecUpdateCount -= Time.deltaTime;
		if (oneSecUpdateCount <= 0) {
			PChar.VerifyTimedUpdates();
			oneSecUpdateCount = 1;
		}

		// Normal mode functions
		if (gameMode != 1) {
			// Quest triggers are checked every 0.1 seconds, level-ups after the delay set in
			// checkLevelUpCount, and attack fleets every fleetUpdateTime seconds.
			frequentCount -= Time.deltaTime;
			if (frequentCount <= 0) {
				GameData.data.VerifyQuestTriggers();
				frequentCount = 0.1f; // How often QuestTriggers are verified (every 0.1s)
			}

			if (checkLevelUpCount > 0) {
				checkLevelUpCount -= Time.deltaTime;
				if (checkLevelUpCount <= 0) {
					PChar.VerifyLevelPerkUnlocks();
					checkLevelUpCount = 0;
				}
			}

			fleetUpdateCount -= Time.deltaTime;
			if (fleetUpdateCount <= 0) {
				UpdateAttackFleets();
				fleetUpdateCount = fleetUpdateTime;
			}
		
			// Sector populating: Replenish ships around the player
			timeCount -= Time.deltaTime;
			// Periodic refills pass true for every flag: ships spawn outside scanner range, at
			// most two per call, and with a warp-in effect.
			if (timeCount <= 0) {
				if (Player != null) {
					PopulateSector(true, true, true);
				}
				timeCount = populateTime;
			}

			// Moving Objects
			timeCount2 += Time.deltaTime;
			if (timeCount2 >= movingObjUpdateTime) {
				if (Player != null) {
					SpawnMovingObjects(false);
				}
				timeCount2 = 0;
			}

			// Spawn Enemy
			spawnEnemyCount -= Time.deltaTime;
			// CreateEnemy may rewrite spawnEnemyTime before it is read on the next line, so the
			// outcome of each roll sets the wait before the next one.
			if (spawnEnemyCount <= 0) {
				if (Player != null) {
					CreateEnemy(Random.Range(0.01f, 0.1f));
				}
				spawnEnemyCount = spawnEnemyTime;
			}

			// Sector Asteroid Rush type
			if (currSector.type == SectorType.AsteroidRush) {
				// While in an Asteroid Rush sector, one asteroid enters from the right every
				// asteroidRushTime seconds.
				timeCount3 -= Time.deltaTime;
				if (timeCount3 <= 0) {
					AsteroidRush(true);
					timeCount3 = asteroidRushTime;
				}
			}

			sectorUpdateCount -= Time.deltaTime;
			if (sectorUpdateCount <= 0) {
				SectorUpdate();
				sectorUpdateCount = 30;
			}
		}
	}

	private void SectorUpdate() { // function to maintain stuff in the sector globally
		// Every 30 seconds, regrows asteroid fields that are more than 600 units from the player
		// and ages the debris fields. Without a player, distances are measured from the origin.
		Vector3 pPos = Vector3.zero;
		if (Player != null) {
			pPos = Player.transform.position;
		}
		if (currSector.asteroidFields != null) {
			AsteroidField af;
			Transform asteroidsGroup;
			Vector3 pos;
			for (int i = 0; i < currSector.asteroidFields.Count; i++) {
				af = currSector.asteroidFields[i];
				if (Vector3.Distance(af.posV3, pPos) > 600) {
					// A field starts its regrowth timer the first time it is seen out of range.
					// Each full 90 seconds of play since its last refresh gives one regrowth try,
					// at most 10. For example, 400 seconds gives 4 tries.
					if (af.timeCountOnLastRefresh == 0) {
						af.timeCountOnLastRefresh = GameData.timePlayed;
					}
					int c = (int)((GameData.timePlayed - af.timeCountOnLastRefresh) / 90);
					if (c > 0) {
						if (c > 10) {
							c = 10;
						}
						asteroidsGroup = asteroidFieldsGroup.Find("AsteroidField" + (i + 1)).Find("Asteroids");
						for (int j = 0; j < c; j++) {
							// Each try has a 5 in 10 chance and only runs while the field holds
							// fewer than half its size in asteroids, so fields never grow back
							// beyond that half.
							if (af.asteroidsLeft < af.size / 2 && Random.Range(1, 11) <= 5) {
								af.asteroidsLeft++;
								pos = new Vector3(af.centerX, 0, af.centerY);
								pos = GetSafePosition(pos, 13f);
								AsteroidData ad = new AsteroidData(pos.x, pos.z, currSector.mineralLevel);
								SpawnAsteroid(ad, false, asteroidsGroup);
							}
						}
						// The refresh time moves only when at least one try happened, so partial
						// 90-second periods carry over.
						af.timeCountOnLastRefresh = GameData.timePlayed;
					}
				}
			}
		}

		currSector.UpdateDebrisFields(Player != null ? Player.transform : null); // update HP of DebrisFields, so they won't always die after the sector re-popultes
	}

	public void TakeScreenshot() {
		// Screenshots go to a "Screenshots" folder in the working directory, which is created when
		// missing.
		if (!Directory.Exists("Screenshots")) {
			Directory.CreateDirectory("Screenshots");
		}
		// Holding Shift in game hides the main canvas and minimap for a clean capture. Update puts
		// both back on the next frame.
		if (player.GetButton("Shift") && inGame) {
			canvasGO.SetActive(false);
			lastMinimapState = minimapCamera.enabled;
			minimapCamera.enabled = false;
		}
		// The file name is Capture_DD-MM-YYYY_HHMMSSmmm.png, with zero-padded parts. For example,
		// the 5th of March at 09:04:07.032 gives Capture_05-03-YYYY_090407032.png.
		ScreenCapture.CaptureScreenshot(Directory.GetCurrentDirectory() + "/Screenshots/Capture_" + System.DateTime.Now.Day.ToString("D2") + "-" + System.DateTime.Now.Month.ToString("D2") + "-" + System.DateTime.Now.Year + "_" +
		                                System.DateTime.Now.Hour.ToString("D2") + System.DateTime.Now.Minute.ToString("D2") + System.DateTime.Now.Second.ToString("D2") + System.DateTime.Now.Millisecond.ToString("D3") + ".png");
		savedScreenShot = true;
	}

	private void RequestMilitarySupport(Station station) {
		// Sends every ship of the attacked station's faction in the sector to a random point
		// within 80 units of the station at travel speed 1. Sentinels also move their guard
		// position so they stay there.
		AIControl aic = null;
		for (int i = 0; i < spaceshipsGroup.childCount; i++) {
			aic = spaceshipsGroup.GetChild(i).GetComponent<AIControl>();
			if (aic && aic.Char.factionIndex == station.factionIndex) {
				Vector3 stationPos = new Vector3(station.x + Random.Range(-80, 80), 0, station.y + Random.Range(-80, 80));
				if (aic is AISentinel) {
					(aic as AISentinel).guardPosition = stationPos;
					(aic as AISentinel).destination = stationPos;
					(aic as AISentinel).Char.travelSpeed = 1f;
				} else {
					aic.destination = stationPos;
					aic.Char.travelSpeed = 1f;
				}
			}
		}
	}

	private void AsteroidRush(bool toTheRight) {
		// The default offset spans -800 to 800 on x. Timed spawns pass true and use only 400 to
		// 800, so new rocks appear ahead on the right and drift left.
		if (Player != null) {// Create near the player, going to the left and to the sides, in a 1600x1600 area
			int q = Random.Range(-800, 801);
			if (toTheRight) {
				q = Random.Range(400, 801);
			}
			Vector3 pos = Player.transform.position + new Vector3(q, 0, Random.Range(-800, 801));
			// Picks a random model from the first three and one of its three materials, so index c
			// * 3 + matInd stays within that model's block.
			int c = Random.Range(0, 3);
			int matInd = Random.Range(0, 3);
			int i = c * 3 + matInd;
			GameObject aster = Instantiate(asteroids[c], pos, new Quaternion(0, 0, 0, 0));
			aster.transform.GetChild(0).GetComponent<MeshRenderer>().material = asteroidMats[i];
			aster.name = "Asteroid";
			aster.GetComponent<Asteroid>().asteroidData = new AsteroidData(pos.x, pos.y, 1.5f);
			aster.GetComponent<Asteroid>().asteroidRush = true;
			aster.GetComponent<Asteroid>().asteroidData.sizeMultiplier = Random.Range(1.5f, 3.5f);
			aster.transform.SetParent(asteroidsGroup);
			// Drag is removed so the asteroid keeps its leftward speed of 80 to 120 units per
			// second.
			aster.GetComponent<Rigidbody>().drag = 0;
			aster.GetComponent<Rigidbody>().velocity = new Vector3(-80 + Random.Range(-40, 1), 0, 0);
		}
	}

	private void ShowAlarmWithSound() {
		// The same warning text is shown either with or without sound; the event handler invokes
		// these by name after a one-second delay.
		InfoPanelControl.inst.ShowWarning(Lang.Get(6, 100), 7, true);
	}

	private void ShowAlarmMuted() {
		InfoPanelControl.inst.ShowWarning(Lang.Get(6, 100), 7, false);
	}

	/* Handles a game event triggered by a quest
	 * par1 = either character predefinition or quest index in predefinitions array
	 * par2 = either qnt of spawns or faction index
	 */
	public void GenerateGameEvent(GameEvent ge, Quest baseQuest) {
		// Each event type is checked in its own if block. Type 0 spawns the predefined character
		// par1 as an ally next to the player, caps its boss level at player level + par2, adds it
		// to the player's mercenaries and refreshes the fleet panel.
		if (ge.type == 0) {		// Sector Event: Spawn ally
			if (ge.par1 >= 0) { // Spawn Ally
				AIMercenaryCharacter merc = new AIMercenaryCharacter(predefinitions.Characters[ge.par1]);
				merc.cut = 0;
				merc.maxBossLevel = PChar.Char.level + ge.par2;
				Vector3 spawnPos = Player.transform.position + new Vector3(60, 0, 60);
				merc.posX = spawnPos.x;
				merc.posZ = spawnPos.z;
				SpawnMercenary(spawnPos, new Quaternion(), merc, Player.transform, true, null, null);
				merc.dockedStationID = -1;
				merc.sectorIndex = GameData.data.currentSectorIndex;
				merc.behavior.avoidShipCollision = 1;
				PChar.Char.mercenaries.Add(merc);
				FleetControl.instance.UpdatePositions(-1);
				FleetControl.instance.Refresh(true);
			}
		}
		if (ge.type == GameEventType.SpawnEnemy) {	// Sector Event: Spawn enemy
			if (ge.par1 == -1) { // Use quest as base
				// Quest-based enemies come from the sector's enemy faction, falling back to 0 when
				// there is none. The alarm plays with sound only when the quest level is at least
				// the player's level.
				int facIndex = currSector.factions.GetEnemyFaction();
				if (facIndex == -1) {
					facIndex = 0; // Marauders
				}

				if (baseQuest.level >= PChar.Char.level) {
					Invoke("ShowAlarmWithSound", 1);
				} else {
					Invoke("ShowAlarmMuted", 1);
				}

				// Spawns par2 ships at the quest's level and rank within 100 units of the player,
				// kept clear of the player's scale + 5. The first two, or every one for faction 0,
				// get behaviour 0 and the rest get 1. Each warps in over 3 to 5 seconds and
				// targets the player.
				for (int j = 0; j < ge.par2; j++) {
					AICharacter c = new AICharacter();
					c.level = baseQuest.level;
					c.rank = baseQuest.rank;
					c.factionIndex = facIndex;
					bool mainShip = j < 2 || facIndex == 0; // Marauders always have a main ship
					c.SetBehaviour(mainShip?0:1);
					Vector3 sPos = Player.transform.position + new Vector3(Random.Range(-100, 100), 0, Random.Range(-100, 100));
					sPos = GetSafePosition(sPos, Player.transform.localScale.x + 5);
					c.posX = sPos.x;
					c.posZ = sPos.z;
					Transform enemyTrans = SpawnShip(sPos, true, c.factionIndex, c, true, true);
					enemyTrans.GetComponent<WarpIn>().warpInTime = Random.Range(3f, 5f);
				}
			} else {
				if (ge.par1 < GameManager.predefinitions.Characters.Length) { // Use predefined character as base
					// par2 == 1 warps the character in near the player quickly. Otherwise it
					// appears without warping at a clean point from GetCleanCoordenatesV3. The
					// predefinition entry itself receives the quest level and position and is
					// registered as a sector NPC.
					bool warp = ge.par2 == 1;
					AICharacter c = GameManager.predefinitions.Characters[ge.par1];
					c.level = baseQuest.level;
					Vector3 spawnPos = warp ? Player.transform.position + new Vector3(Random.Range(-100, 100), 0, Random.Range(-100, 100)) : currSector.GetCleanCoordenatesV3(true, Player.transform.position);
					spawnPos = GetSafePosition(spawnPos, Player.transform.localScale.x + 5);
					c.posX = spawnPos.x;
					c.posZ = spawnPos.z;
					Transform enemyTrans = SpawnShip(spawnPos, true, c.factionIndex, c, warp, true);
					if (warp) {
						enemyTrans.GetComponent<WarpIn>().warpInTime = Random.Range(0.9f, 1.2f);
					}
					currSector.AddNPC(c);
					// Character 15 also brings two agents from predefinition 20, within 50 units,
					// guarding the new ship.
					if (ge.par1 == 15) { // Spawn Agents
						for (int j = 0; j < 2; j++) {
							AIMercenaryCharacter merc = new AIMercenaryCharacter(predefinitions.Characters[20]);
							spawnPos.x = c.posX + Random.Range(-50f, 50f);
							spawnPos.z = c.posZ + Random.Range(-50f, 50f);
							SpawnMercenary(spawnPos, new Quaternion(), merc, enemyTrans, false, null, null);
						}
					}
				}
			}
		}
		if (ge.type == GameEventType.SpawnEnemyGroup) {	// Sector Event: Spawn enemy with characteristics
			// Spawns par2 copies within 250 units. All of them share the same predefinition
			// object, whose position is overwritten for each ship and which is added to the
			// sector's NPCs on each pass.
			if (ge.par1 < GameManager.predefinitions.Characters.Length) {
				AICharacter c = GameManager.predefinitions.Characters[ge.par1];
				c.level = baseQuest.level;
				for (int j = 0; j < ge.par2; j++) {
					Vector3 spawnPos = Player.transform.position + new Vector3(Random.Range(-250, 250), 0, Random.Range(-250, 250));
					spawnPos = GetSafePosition(spawnPos, Player.transform.localScale.x + 5);
					c.posX = spawnPos.x;
					c.posZ = spawnPos.z;
					Transform enemyTrans = SpawnShip(spawnPos, true, c.factionIndex, c, true, true);
					enemyTrans.GetComponent<WarpIn>().warpInTime = Random.Range(.7f, 1.5f);
					currSector.AddNPC(c);
				}
			}
		}
		if (ge.type == GameEventType.StartSpecialQuest) {
			// Special quests 12 and 13 inherit faction, rank, par1, start and finish NPCs from the
			// parent quest and use its next story text.
			if (ge.par1 == 12 || ge.par1 == 13) {
				Quest q = QuestDB.GetQuestRef(ge.par1);
				// Copy data from parent quest
				q.faction = baseQuest.faction;
				q.rank = baseQuest.rank;
				q.par1 = baseQuest.par1;
				q.startNPC = baseQuest.startNPC;
				q.finishNPC = baseQuest.finishNPC;
				q.textIndex = baseQuest.textIndex + 1; // Use the next available story from the parent quest for this quest

				if (ge.par1 == 12) {
					// Quest 12 targets a new AI character in this sector at level q.level + 1 +
					// rank. The Independent parent with par1 0 turns it into AIType 7 with a fixed
					// name, and the character is spawned at a clean point before the dialog opens.
					q.level = currSector.level;
					q.objectives[0].par1 = GameData.data.currentSectorIndex;
					q.objectives[0].par2 = 2;
					int aucIndex = currSector.CreateAICharacter(q.level + 1 + q.rank, q.par1, q.rank, -1, 0.6f);
					q.objectives[0].par3 = aucIndex;

					if (baseQuest.faction == TFaction.Independent && q.par1 == 0) {
						currSector.aiChars[aucIndex].AIType = 7;
						currSector.aiChars[aucIndex].name = Lang.Get(5, 162);
					}
					q.generateEvents[0].par2 = ge.par2;
					Vector3 sPos = currSector.GetCleanCoordenatesV3(true, Player.transform.position);
					SpawnAIChar(sPos, currSector.aiChars[aucIndex], null);
					QuestControl.instance.OpenQuestDialog(q, 0, false);
				}
				if (ge.par1 == 13) {
					q.level = baseQuest.level;
					// Quest 13 sends the player to a random station of the parent's faction. At
					// rank 2 the three rewards get rolled rarities; otherwise each reward's par2
					// is 2 + rank.
					q.objectives[0].par1 = StationSystem.GetRandomStation((int)baseQuest.faction, q.level, 0, 4, 0, currSector, false, 1).id;
					if (q.rank == 2) {
						q.rewards[0].par2 = ItemDB.RandomizeRarity(300, false, 4);
						q.rewards[1].par2 = ItemDB.RandomizeRarity(300, false, 4);
						q.rewards[2].par2 = ItemDB.RandomizeRarity(300, false, 4);
					} else {
						q.rewards[0].par2 = q.rewards[1].par2 = q.rewards[2].par2 = 2 + q.rank;
					}
					QuestControl.instance.OpenQuestDialog(q, 0, false);
				}
			}

			// Secret Lab Signal
			if (ge.par1 == 1605) {
				// Event 1605 stores item type 4, id 67, tagged with a found station's id in the
				// player's cargo, refreshes that sector's map tile and points quest 1605 at the
				// station. It only logs an error when no station matches.
				Station signalStation = StationSystem.GetRandomStation(0, -1, 20, 30, 0, currSector, false, 10);
				if (signalStation != null) {
					TSector destSector = GameData.data.sectors[signalStation.sectorIndex];
					Player.GetComponent<CargoSystem>().StoreItem(4, 67, 3, 1, 0f, signalStation.id, -1);
					GalaxyMap.instance.UpdateSectorTile(destSector);
					Quest c = QuestDB.GetQuestRef(1605);
					c.objectives[0].par1 = signalStation.id;
					QuestControl.instance.OpenQuestDialog(c, 0, false);
				} else {
					Debug.Log("ERROR: Couldn't find station");
				}
			}

			// Event 1620 runs only while the sector boss lives. It creates a player-following
			// trigger that fires after 1.6 seconds and is destroyed after use.
			if (ge.par1 == 1620 && currSector.boss != null && currSector.boss.alive) {
				bool sam = PChar.IsSamHoloInTheFleet() >= 0;

				GameObject findControl = Instantiate(Resources.Load("UI/QuestTrigger")) as GameObject;
				findControl.GetComponent<QuestTrigger>().questRefCode = (sam ? 1622 : 1620); // 1622 when Sam Holo is in the fleet
				findControl.GetComponent<QuestTrigger>().timeToEnable = 1.6f;
				findControl.GetComponent<QuestTrigger>().stickToPlayer = true;
				findControl.GetComponent<QuestTrigger>().destroyAfterUse = true;
			}
		}
		if (ge.type == GameEventType.Other) {	// Other
			// Other events: 1 launches Sam Holo if it is in the fleet but not active, 2 sets its
			// boss level to 1, 3 removes fleet character 21, and 4 shows a delayed friendly warp
			// warning.
			if (ge.par1 == 1) { // Launch Sam Holo if it is docked
				int index = PChar.IsSamHoloInTheFleet();
				if (index >= 0 && !PChar.Char.mercenaries[index].IsActive()) {
					LaunchPlayerFleetMember(PChar.Char.mercenaries[index], null);
				}
			}
			if (ge.par1 == 2) {
				int index = PChar.IsSamHoloInTheFleet();
				if (index >= 0) {
					PChar.Char.mercenaries[index].maxBossLevel = 1;
					FleetControl.instance.UpdatePositions(-1);
					FleetControl.instance.Refresh(true);
				}
			}
			if (ge.par1 == 3) { // Remove the agent from the player fleet
				int index = PChar.IsCharacterInTheFleet(21);
				if (index >= 0) {
					// A spawned agent vanishes over 0.2 seconds; one with no ship in the scene is
					// removed from the mercenary list directly.
					Transform agentTrans = GetAICharTransform((AICharacter)PChar.Char.mercenaries[index]);
					if (agentTrans != null) {
						agentTrans.GetComponent<AIControl>().VanishInvoked(0.2f);
					} else {
						PChar.Char.mercenaries.RemoveAt(index);
					}
					FleetControl.instance.UpdatePositions(-1);
					FleetControl.instance.Refresh(true);
				}
			}

			if (ge.par1 == 4) {
				Invoke("ShowFriendlyWarpInWarning", 0.6f);
			}
		}
		if (ge.type == GameEventType.CompleteSpecialQuest) {
			// The code is kept in a field because Invoke cannot pass arguments; par2 is the delay
			// in seconds.
			completeSpecialQuestRefCode = ge.par1;
			Invoke("CompleteSpecialQuest", ge.par2);
		}
		if (ge.type == GameEventType.UnlockSpecialCrewman) {
			GenData.UnlockCrewMember(ge.par1);
		}
		if (ge.type == GameEventType.StartQuestDelayed) {
			GameData.data.AddQuestTrigger(ge.par1, ge.par2);
		}
		if (ge.type == GameEventType.LoadCutscene) {
			// Before a cutscene, every collectible within 250 units of the player is picked up, so
			// nothing lying nearby is lost in the scene change.
			CargoSystem cs = Player.GetComponent<CargoSystem>();
			for (int i = 0; i < collectiblesGroup.childCount; i++) {
				if (Vector3.Distance(Player.transform.position, collectiblesGroup.GetChild(i).position) < 250) {
					cs.CollectItem(collectiblesGroup.GetChild(i).gameObject);
				}
			}
			PrepareCutScene(ge.par1);
		}
	}

	public void PrepareCutScene(int code) {
		// Negative codes do nothing. Code 1 strips and moves the player to a station, code 2 saves
		// state, and any other non-negative code just loads CutScene_0.
		if (code < 0) { return; }
		int cutsceneIndex = 0;
		if (code == 1) {
			cutsceneIndex = 1;
			// Code 1 picks a station of any faction with reputation above -999, or of faction 0 if
			// none, and generates that station's sector data first if needed.
			int faction = PChar.GetAnyFactionWithMinReputation(-999);
			if (faction == -1) {
				faction = 0;
			}
			Station station = StationSystem.GetRandomStation(faction, PChar.Char.level, 1, 30, 0, currSector, false, 1);
			TSector tempSectorData = GameData.data.sectors[station.sectorIndex];
			if (!tempSectorData.generated) {
				tempSectorData.GenerateSectorData(2);
			}
			// STORE PLAYER INVENTORY INTO DESTINATION STATION
			SpaceShipData ssd = GameData.data.spaceShipData;
			CargoItem cargoItem;
			// Fitted weapons become cargo tagged -3 and installed equipment becomes cargo tagged
			// -4, merging with existing entries of the same id and rarity. Crew members become
			// station-stocked type 5 cargo unless an entry already exists.
			for (int i = 0; i < ssd.weapons.Count; i++) {
				var eqwp = ssd.weapons[i];
				cargoItem = ssd.cargo.Find(c => c.itemType == 1 && c.itemID == eqwp.weaponIndex && c.rarity == eqwp.rarity && c.stockStationID == -3);
				if (cargoItem != null) {
					cargoItem.qnt++;
				} else {
					ssd.cargo.Add(new CargoItem(1, eqwp.weaponIndex, eqwp.rarity, 1, -3));
				}
			}
			ssd.weapons.Clear();
			for (int i = 0; i < ssd.equipments.Count; i++) {
				var eq = ssd.equipments[i];
				cargoItem = ssd.cargo.Find(c => c.itemType == 2 && c.itemID == eq.equipmentID && c.rarity == eq.rarity && c.stockStationID == -4);
				if (cargoItem != null) {
					cargoItem.qnt += eq.qnt;
				} else {
					ssd.cargo.Add(new CargoItem(2, eq.equipmentID, eq.rarity, eq.qnt, -4));
				}
			}
			ssd.equipments.Clear();
			for (int i = 0; i < ssd.members.Count; i++) {
				var acm = ssd.members[i];
				cargoItem = ssd.cargo.Find(c => c.itemType == 5 && c.itemID == acm.crewMemberID && c.stockStationID == station.id);
				if (cargoItem == null) {
					ssd.cargo.Add(new CargoItem(5, acm.crewMemberID, 1, 1, station.id));
				}
			}
			ssd.members.Clear();
			// Every untagged (-1) cargo item that is not a blueprint moves into the destination
			// station's stock. Items of types other than 4 and 5 merge into an existing station
			// entry, and i-- keeps the loop aligned after each removal.
			for (int i = 0; i < ssd.cargo.Count; i++) {
				cargoItem = ssd.cargo[i];
				if (!cargoItem.isBlueprint && cargoItem.stockStationID == -1) {
					var pc = ssd.cargo.Find(c => c.itemType == cargoItem.itemType && c.itemID == cargoItem.itemID && c.rarity == cargoItem.rarity && c.stockStationID == station.id);
					if (pc != null && cargoItem.itemType != 4 && cargoItem.itemType != 5) {
						pc.qnt += cargoItem.qnt;
						ssd.cargo.RemoveAt(i);
						i--;
					} else {
						cargoItem.stockStationID = station.id;
					}
				}
			}
			ssd.cargo.RemoveAll(c => c.itemType == 5 && c.itemID == 11); // Remove Holobot if there is one in the cargo, since it will be given a special ship
			if (ssd.enhancements != null) {
				ssd.enhancements.Clear();
			}
			// The ship is reset to model 83 with empty energy levels and enhancements and a fixed
			// loadout, and the player is moved to the chosen station.
			ssd.energyLevels[0] = 0;
			ssd.energyLevels[1] = 0;
			ssd.energyLevels[2] = 0;
			ssd.shipModelID = 83;
			// Add prize!
			ssd.weapons.Add(new EquipedWeapon(11, 0, KeyCode.Mouse0, 0, 2));
			ssd.equipments.Add(new InstalledEquipment(28, 2, 2, KeyCode.None));
			ssd.equipments.Add(new InstalledEquipment(40, 2, 1, KeyCode.None));
			ssd.equipments.Add(new InstalledEquipment(12, 3, 1, KeyCode.None));
			ssd.equipments.Add(new InstalledEquipment(102, 2, 1, KeyCode.None));
			ssd.equipments.Add(new InstalledEquipment(190, 3, 1, KeyCode.None));
			GetComponent<GameData>().MovePlayerToStation(station);
		}
		if (code == 2) {
			cutsceneIndex = 1;
			// Code 2 drops the holobot cargo entry, calls GetGameData(false), and saves each
			// active mercenary's character data before the scene changes.
			GameData.data.spaceShipData.cargo.RemoveAll(c => c.itemType == 5 && c.itemID == 11);
			GetComponent<GameData>().GetGameData(false);
			AIMercenary ai = null;
			for (int i = 0; i < PlayerControl.inst.mercenaries.Count; i++) {
				ai = PlayerControl.inst.mercenaries[i].GetComponent<AIMercenary>();
				if (ai != null) {
					ai.SaveCharData();
				}
			}
		}

		// inGame is cleared first so that Update stops the sector timers during the scene change.
		inGame = false;
		SceneManager.LoadScene("CutScene_" + cutsceneIndex);
	}

	private void ShowFriendlyWarpInWarning() {
		InfoPanelControl.inst.ShowWarning(Lang.Get(6, 114), 8, false);
		SoundSys.PlaySound(27, true);
	}

	private void CompleteSpecialQuest() {
		// Advances par1 of the active quest with the stored code and re-checks all quests. Nothing
		// happens if that quest is no longer active.
		int q = PChar.Char.GetActiveQuestIndexByRefCode(completeSpecialQuestRefCode);
		if (q >= 0) {
			Quest aq = PChar.Char.activeQuests[q];
			aq.par1++;
			PChar.Char.activeQuests[q] = aq;
			QuestControl.instance.VerifyAllQuests(Player.transform);
		}
	}

	public void ExtendSpawnEnemyTime() {
		// Only on difficulty below 1 with bounty under 10, adds 150 + rank * 50 seconds to the
		// enemy roll interval using the controlling faction's rank. Rank 2 gives 250. A negative
		// rank with that faction returns without change.
		int bounty = Player.GetComponent<SpaceShip>().stats.bounty;
		TSector sector = GameData.data.GetCurrentSector();
		int avgFacRank = 0;
		if (sector.factionControl > 0) {
			avgFacRank = PChar.GetRepRank(sector.factionControl);
			if (avgFacRank < 0) {
				return;
			}
		}

		if (GameData.data.difficulty < 1 && bounty < 10) {
			spawnEnemyTime += (150 + avgFacRank * 50);
		}
	}

	public void CreateEnemy(float spawnInterval) {
		// Rolls whether a hostile fleet comes and, on success, starts CreateEnemyRoutine. It never
		// runs during another wave or in a starter sector, and non-criminals are spared at low
		// levels on easy difficulties.
		if (Player == null) {
			Player = GameObject.FindGameObjectWithTag("Player");
		}

		if (Player == null || performingSpawnFleet || currSector.isStarterSector) {
			return;
		}

		int diff = GameData.data.difficulty;
		int pLevel = PChar.Char.level;

		int bounty = Player.GetComponent<SpaceShip>().stats.bounty;

		if (bounty <= 0) { // Not criminal
			if (diff == -1 && pLevel < 5) {
				return;
			}
			if (diff == 0 && pLevel < 3) {
				return;
			}
		}

		// Decide which faction sends the ship fleet, then send it
		int factionThatWillSendFleet = -1;
		// A controlling faction at reputation -1000 or lower always sends the fleet.
		if (PChar.GetRep(currSector.factionControl) <= -1000) { // Very hostile factions sends a fleet no matter the circumstance
			factionThatWillSendFleet = currSector.factionControl;
		} else {
			int plusChance = bounty;
			// Otherwise the extra marauder chance starts at the bounty. Uncontrolled or faction-0
			// sectors first ask for an enemy faction; with none, they add 20 plus 15 per active
			// marauder hideout. Ship graveyards add 20 more.
			if (currSector.factionControl <= 0) {
				factionThatWillSendFleet = currSector.factions.GetEnemyFaction();
				if (factionThatWillSendFleet == -1) {
					plusChance += 20 + currSector.GetHideoutQuantity(HideoutType.Marauder, true) * 15;
				}
				if (currSector.type == SectorType.ShipGraveyard) {
					plusChance += 20; // Extra 20% to spawn extra marauders on Ship Graveyards!
				}
			}
			// Faction 0 control adds 12 per marauder hideout. Other controlled sectors lose 10
			// (floored at 0) and add 5 per hideout. For example, bounty 0, faction 0, no enemy
			// faction and 2 hideouts gives 20 + 30 + 24 = 74%.
			if (currSector.factionControl == 0) {
				plusChance += currSector.GetHideoutQuantity(HideoutType.Marauder, true) * 12; // +12% chance for each Marauder Outpost
			}
			if (currSector.factionControl > 0) {
				plusChance -= 10; // -10% base chance
				if (plusChance < 0) {
					plusChance = 0;
				}
				plusChance += currSector.GetHideoutQuantity(HideoutType.Marauder, true) * 5; // +5% chance for each Marauder Outpost
			}
			if (factionThatWillSendFleet == -1) {
				if (Random.Range(1, 101) <= plusChance) { // Roll for extra chance to spawn a Marauder ship, if no fleet was decided yet
					factionThatWillSendFleet = 0;
				}
			}
		}
		

		// With no fleet chosen, the next roll comes in 120 seconds, because Update reloads the
		// countdown from spawnEnemyTime.
		if (factionThatWillSendFleet == -1) {
			spawnEnemyTime = 120;
			return;
		}

		// Decide the strength of the fleet
		int diffLevel = PChar.Char.level - currSector.level;
		// Players below the sector level count only half the gap. Player 8 in a level 12 sector
		// gives -4 / 2 = -2.
		if (PChar.Char.level < currSector.level) {
			diffLevel /= 2;
		}
		int reduceChancePerc = (int)(PChar.SKMod(16) * 5);
		// The base threshold is 50 - 5 * level gap - 5 * skill 16. Player 12 in level 10 with no
		// skill gives 40 and chanceExtra -10. Failed-roll bonus and bounty are added next, with a
		// negative bounty counted twice.
		int chanceThreashold = 50 - diffLevel * 5 - reduceChancePerc;
		int chanceExtra = chanceThreashold - 50;
		chanceThreashold += spawnEnemyPlusChance; // +5 every time failed
		chanceThreashold += bounty > 0 ? bounty : bounty * 2; // +1 for each bounty point, x2 if negative

		if (Random.Range(1, 101) <= chanceThreashold) {
			// Success sets the next roll to 200 - chanceExtra seconds, never below 120. The 40
			// threshold example waits 210 seconds.
			spawnEnemyTime = 200 - chanceExtra;
			spawnEnemyPlusChance = 0; // resets to 0, after succesfully spawning a group
			if (spawnEnemyTime < 120) {
				spawnEnemyTime = 120;
			}
		} else { // Failed to spawn a ship
			// Failure retries in 30 seconds with a 5% higher chance. The bonus is capped at 55
			// minus the skill reduction.
			spawnEnemyTime = 30;
			spawnEnemyPlusChance += 5;
			if (spawnEnemyPlusChance > 55 - reduceChancePerc) {
				spawnEnemyPlusChance = 55 - reduceChancePerc;
			}
			return;
		}

		StartCoroutine(CreateEnemyRoutine(spawnInterval, factionThatWillSendFleet));
	}

	private IEnumerator FindNearestSector() {
		yield return null;
	}

	private IEnumerator CreateEnemyRoutine(float spawnInterval, int factionIndex) {
		// Records the starting sector so that a sector change during the waits cancels the rest of
		// the wave.
		int currSectorIndex = GameData.data.currentSectorIndex;
		performingSpawnFleet = true;
		cancelSpawnFleet = false;

		int bounty = Player.GetComponent<SpaceShip>().stats.bounty;
		// Difficulty adds 4 bounty points per level. Because of left-to-right evaluation the
		// reputation term is (-rep) / 1500 with integer division: rep -3000 adds 2, rep -1000 adds
		// 0, and positive rep subtracts. The total is floored at 0.
		bounty += GameData.data.difficulty * 4;
		int repValue = PChar.GetRep(factionIndex) * -1;
		int strengthBoost = bounty + PChar.GetRep(factionIndex) * -1 / 1500;
		if (strengthBoost < 0) {
			strengthBoost = 0;
		}

		// No wave is sent while the player is in a safe zone; performingSpawnFleet is still
		// cleared at the end.
		if (!TargetInSafeZone(Player.transform, -1)) {
			Debug.Log("Creating enemy! strengthBoost: " + strengthBoost);
			InfoPanelControl.inst.ShowWarning(Lang.Get(6, 100), 7, strengthBoost > 5); // Alert Player - Incoming Enemy Fleet
			yield return new WaitForSeconds(2f); // Give a time after the warning before the enemies come

			// After the two-second warning, a sector change or cancel flag aborts the wave and
			// pushes the next roll back 120 seconds.
			if (GameData.data.currentSectorIndex != currSectorIndex || cancelSpawnFleet) {
				performingSpawnFleet = false;
				cancelSpawnFleet = false;
				spawnEnemyTime += 120;
				yield break;
			}

			// Every 6 points of strength add one level to the leader's roll.
			int bonusLevel = (int)strengthBoost / 6;
			float rotationY = Random.Range(0, 359);
			bool allowNonCombatRoleShips = true;
			if (currSector.level >= 52) {
				allowNonCombatRoleShips = false;
			}

			// Lead ship generation, takes into account what level to be, and if it's a rare elite.
			AICharacter leader = new AICharacter();
			leader.level = RandomizeShipLevel(0f, bonusLevel);
			leader.factionIndex = factionIndex;
			leader.rotationY = rotationY;
			leader.SetBehaviour(0);

			// Elite rank 2 needs a roll of (strength - 10) * 3 or less, so strength 20 gives 30%.
			// Failing that, rank 1 needs strength * 12 or less, which is certain from strength 9
			// up.
			if (Random.Range(1, 101) <= (strengthBoost - 10) * 3) {
				leader.rank = 2;
			} else if (Random.Range(1, 101) <= strengthBoost * 12) {
				leader.rank = 1;
			}

			Vector2 spawnPos = GetCoordenatesNearPlayer();
			Vector3 spawnPos3 = new Vector3(spawnPos.x, 0, spawnPos.y);
			leader.posX = spawnPos3.x;
			leader.posZ = spawnPos3.z;
			// Escort count is (bounty + sqrt(rep * 0.003) + rep * 0.0001) / 2. With bounty 6 and
			// repValue 3000 that is (6 + 3 + 0.3) / 2, which truncates to 4.
			int extraSpawns = (int)(((bounty + Mathf.Sqrt(repValue * 0.003f) + repValue * 0.0001f)) / 2);

			// Wave style is mode 0 (normal, 60% of the escorts), mode 1 (small ships sized 2 to 3,
			// all escorts) or mode 2 (30% of the escorts, and sizes 4 to 6 for leaders above level
			// 15 when the minimum is lower).
			int waveMode = Random.Range(0, 3); //0,1,2
			int minSize = Mathf.Clamp((int)(strengthBoost * 0.1f), 2, 5);
			int maxSize = Mathf.Clamp((int)(strengthBoost * 0.15f), 3, 6);
			if (waveMode == 0) { // Normal Mode, next ships will be normal size but will spawn much more
				extraSpawns = (int)(extraSpawns * 0.6f);
			} else if (waveMode == 1) { // Alpha Strike!! Small ships
				minSize = 2;
				maxSize = 3;
			} else { // Elite Waves! Ships will be of much bigger size, and will spawn less ships.
				extraSpawns = (int)(extraSpawns * 0.3f);
				if (leader.level > 15 && minSize < 4) { // If over level 15, size of ship needs to be greater than 3
					minSize = 4;
					maxSize = 6;
				}
			}

			// Faction 0 leaves the ship model to the marauder prefab; other factions get a random
			// combat model in the size range.
			if (factionIndex > 0) {
				ShipModelData modelData = ShipDB.GetRandomModel(minSize, maxSize, factionIndex, 99, false, true, allowNonCombatRoleShips);
				leader.shipData = new SpaceShipData();
				leader.shipData.shipModelID = modelData.id;
			}

			yield return null;

			// Only faction ships above level 20 that are not role 1 are set as main targets here.
			bool warpIn2 = factionIndex > 0 && leader.level > 20 && leader.behavior.role != 1;

			SpawnShip(spawnPos3, true, factionIndex, leader, true, warpIn2);
			yield return new WaitForSeconds(spawnInterval);

			if (extraSpawns > 0) {
				// Escort size ranges depend on the wave style. With strength 8, mode 0 gives sizes
				// 1 to 2.
				if (waveMode == 0) {
					minSize = Mathf.Clamp((int)(strengthBoost * 0.05f), 1, 2);
					maxSize = Mathf.Clamp((int)(strengthBoost * 0.06f), 2, 4);
				} else if (waveMode == 1) {
					minSize = 1;
					maxSize = Mathf.Clamp((int)(strengthBoost * 0.04f), 1, 2);
				} else {
					minSize = Mathf.Clamp((int)(strengthBoost * 0.06f), 3, 5);
					maxSize = Mathf.Clamp((int)(strengthBoost * 0.07f), 3, 6);
				}

				for (int i = 0; i < extraSpawns; i++) {
					if (GameData.data.currentSectorIndex != currSectorIndex || cancelSpawnFleet) {
						performingSpawnFleet = false;
						cancelSpawnFleet = false;
						spawnEnemyTime += 120;
						yield break; // The fleet fails to spawn
					}
					leader = new AICharacter();
					leader.level = RandomizeShipLevel(0f, bonusLevel - 2);
					leader.factionIndex = factionIndex;
					leader.rotationY = rotationY;

					// Each escort steps a random distance from the previous one, so the group
					// drifts outward. The step range grows with the escort count: 4 escorts allow
					// 54 units per axis.
					spawnPos3 += new Vector3(Random.Range(-50 - extraSpawns, 50 + extraSpawns), 0, Random.Range(-50 - extraSpawns, 50 + extraSpawns));

					leader.posX = spawnPos3.x;
					leader.posZ = spawnPos3.z;

					int behaviourIndex = 0;
					// Faction escorts have a 3 in 10 chance of behaviour 1. Role 1 ships are
					// limited to model size 3, are not flagged as enemies and are never main
					// targets.
					if (factionIndex > 0 && Random.Range(1, 11) <= 3) {
						behaviourIndex = 1;
					}
					leader.SetBehaviour(behaviourIndex);

					warpIn2 = factionIndex > 0 && leader.level > 20 && leader.behavior.role != 1;

					int modelRolledMax = 0;

					if (leader.behavior.role == 1) {
						modelRolledMax = 3;
					} else {
						modelRolledMax = maxSize;
					}

					if (factionIndex == 0) {
						leader.AIType = 1; // Marauder
					} else {
						leader.AIType = 2; // Enemy
					}

					if (Random.Range(1, 101) <= (strengthBoost - 10) * 3) {
						leader.rank = 2;
					} else if (Random.Range(1, 101) <= strengthBoost * 10) {
						leader.rank = 1;
					}

					if (factionIndex > 0) {
						ShipModelData modelData = ShipDB.GetRandomModel(minSize, modelRolledMax, factionIndex, 99, false, behaviourIndex == 0, allowNonCombatRoleShips);
						leader.shipData = new SpaceShipData();
						leader.shipData.shipModelID = modelData.id;
					}
					SpawnShip(spawnPos3, leader.behavior.role != 1, factionIndex, leader, true, (warpIn2 && leader.behavior.role == 0));
					yield return new WaitForSeconds(spawnInterval);
				}
			}

			// A finished wave delays the next roll by 12 seconds per strength point.
			spawnEnemyTime += strengthBoost * 12;
			PChar.ShowTutorial(1, true);
		}
		
		performingSpawnFleet = false;
	}

	private Transform SpawnShip(Vector3 location, bool isEnemy, int factionIndex, AICharacter aiChar, bool warpIn, bool setAsMainTarget) {
		// Faction-0 enemies use the marauder prefab unless their character is AIType 6 or higher.
		GameObject baseObj = spaceShipBaseObj;
		bool factionShip = aiChar != null && aiChar.AIType >= 6;
		bool isMarauder = isEnemy && factionIndex == 0 && !factionShip;
		if (isMarauder) {
			baseObj = marauderBaseObj;
		}
		location = GetSafePosition(location, 10);
		// The prefab is switched off so the clone starts inactive while its AI data is set, then
		// both are switched back on.
		baseObj.SetActive(false);
		GameObject go = Instantiate(baseObj, location, new Quaternion());
		if (spaceshipsGroup != null) {
			go.transform.SetParent(spaceshipsGroup);
		}
		go.name = baseObj.name;

		AIControl ai = go.GetComponent<AIControl>();

		int level = 1;
		bool assignExtraStats = false;
		if (aiChar != null) {
			ai.Char = aiChar;
			level = aiChar.level;
			go.transform.eulerAngles = new Vector3(0, aiChar.rotationY, 0);
			assignExtraStats = true;
		} else {
			// Ships without a character get a level from the player's distance to the origin, a
			// random yaw and a 7 in 10 chance of behaviour 0.
			level = RandomizeShipLevel(Vector3.Distance(Player.transform.position, Vector3.zero), 0);
			ai.Char.level = level;
			ai.Char.factionIndex = factionIndex;
			go.transform.eulerAngles = new Vector3(0, Random.Range(0, 359), 0);
			ai.Char.SetBehaviour(Random.Range(1, 11) > 3 ? 0 : 1);
		}

		ai.shipType = FactionDB.GetFaction(factionIndex).GetRandomShipType();

		if (isEnemy) {
			if (factionIndex == 0 && !factionShip) { // Marauders
				ai.Char.AIType = 1; // Marauder
				// On difficulty below 1, marauders are capped at player level + 1. A rolled 12
				// against a level 8 player becomes 9.
				if (level > PChar.Char.level + 1 && GameData.data.difficulty < 1) {
					ai.Char.level = PChar.Char.level+1;
				}

				ai.shipType = FactionDB.GetFaction(0).shipTypes[0];
			}

			if (aiChar.behavior.role != 1) {
				ai.target = Player.transform;
				ai.targetEntity = Player.GetComponent<Entity>();
			}
			ai.destination = Player.transform.position;
			if (setAsMainTarget) {
				ai.mainTarget = Player.transform;
			}

			if (!assignExtraStats) { // Extra stats: Innate Protection for Some Ships when level is over 10
				// Ships built without a character have a 5 + level / 2 percent chance of protected
				// rank 1 in sectors above level 10. Level 20 gives 15%.
				if (currSector.level > 10 && aiChar.rank == 0) {
					int chance = 5 + currSector.level / 2;
					if (Random.Range(1, 101) <= chance) {
						ai.Char.rank = 1; // Protected Rank
					}
				}
			}
			
			ai.aiStartedFight = true;
		}

		// WarpIn is added while the clone is still inactive, so it is present when the ship first
		// activates.
		if (warpIn) {
			go.AddComponent<WarpIn>();
		}

		go.SetActive(true);
		baseObj.SetActive(true);

		return go.transform;
	}

	public void LaunchFleetShip(AIMercenaryCharacter aiMercChar, CarrierControl carrier, Transform focusTarget) {
		// Launches from the player's carrier go through the player fleet path; any other carrier
		// uses the AI path.
		if (carrier.isPlayer) {
			LaunchPlayerFleetMember(aiMercChar, focusTarget);
		} else {
			LaunchAIShipFromCarrier(aiMercChar, carrier);
		}
	}
	

	
	public void LaunchPlayerFleetMember(AIMercenaryCharacter aiMercChar, Transform focusTarget) {
		// A fleet member that is not alive is not launched.
		if (!aiMercChar.alive) {
			Debug.Log("ERROR: Station destroyed or merc is dead");
			return;
		}

		aiMercChar.ignoreAsteroidObstacles = GameData.data.bumpDamage == 0;

		bool warpInEffect = false;
		Vector3 location = new Vector3();
		Quaternion rot = new Quaternion();
		// Clearance is 6 times the model's size scale plus 12. A ship with scale 2 needs 24 units.
		float area = 6;
		if (aiMercChar.ModelData() != null) {
			area *= aiMercChar.ModelData().sizeScale;
		}
		area += 12; // Basic area around the player/station so that ships won't collide when launching in the same place

		CarrierControl cc = Player.GetComponent<CarrierControl>();
		// Hangar-docked ships leave from the player's hangar without a warp effect. The others
		// come from their docking station in this sector, or warp in beside the player when that
		// station is destroyed or they are in another sector.
		if (aiMercChar.hangarDocked) {
			if (cc.hangar != null) {
				location = cc.hangar.position;
				rot = cc.hangar.rotation;
			} else {
				location = GetSafePosition(Player.transform.position, area);
			}
			warpInEffect = false;
		} else {
			if (aiMercChar.InCurrentSector()) {
				if (aiMercChar.dockedStationID >= 0) {
					Station station = StationSystem.GetStation(aiMercChar.dockedStationID);
					if (station.destroyed) {
						location = Player.transform.position;
						warpInEffect = true;
					} else {
						location = new Vector3(station.x, 0, station.y);
					}
				} else {
					// A member in this sector that is not docked at a station is already out, so
					// nothing is spawned.
					return;
				}
			} else {
				location = Player.transform.position;
				warpInEffect = true;
			}
			location = GetSafePosition(location, area);
		}

		// In arena mode, non-hangar launches always appear at (0, 0, -143).
		if (gameMode == 1 && !aiMercChar.hangarDocked) {
			location = new Vector3(0, 0, -143);
		}
		aiMercChar.posX = location.x;
		aiMercChar.posZ = location.z;
		if (aiMercChar.hangarDocked) {
			cc.RemoveDockedShip(aiMercChar);
		}
		// The hangar is passed as the launch pod, which skips GetSafePosition. Afterwards the
		// member is marked undocked and tied to this sector.
		SpawnMercenary(location, rot, aiMercChar, Player.transform, warpInEffect, cc != null ? cc.hangar : null, focusTarget);
		aiMercChar.dockedStationID = -1;
		aiMercChar.sectorIndex = GameData.data.currentSectorIndex;
		aiMercChar.hangarDocked = false;
		FleetControl.instance.UpdatePositions(-1);
		FleetControl.instance.RefreshDelayed();
		Inventory.instance.RefreshIfOpen(null, true, false);
		PChar.ShowTutorial(75, false);
	}
	
	public void LaunchAIShipFromCarrier(AIMercenaryCharacter aiMercChar, CarrierControl carrierControl) {
		if (!aiMercChar.alive) {
			Debug.Log("ERROR: AI merc is dead");
			return;
		}
		Vector3 location = Vector3.zero;
		Quaternion rot = new Quaternion();
		float area = 3;
		if (aiMercChar.ModelData() != null) {
			area *= aiMercChar.ModelData().sizeScale;
		}

		// Carrier launches copy the hangar's position and rotation when the carrier has one,
		// otherwise a clear spot 3 times the model scale around it. The ship then guards the
		// carrier.
		if (carrierControl.hangar != null) {
			location = carrierControl.hangar.position;
			rot = carrierControl.hangar.rotation;
		} else {
			location = GetSafePosition(carrierControl.transform.position, area);
		}
		aiMercChar.posX = location.x;
		aiMercChar.posZ = location.z;

		carrierControl.RemoveDockedShip(aiMercChar);
		SpawnMercenary(location, rot, aiMercChar, carrierControl.transform, false, carrierControl.hangar, null);
		aiMercChar.dockedStationID = -1;
		aiMercChar.hangarDocked = false;
	}

	// The base function that sets up a PlayerFleetMember. When the player first acquires mercenary, or reactives a DockedFleetMember
	public void CreatePlayerFleetMember(CrewMember crewMember) {
		// The new member gets a clear spot next to the player sized to its model. Ship stats,
		// cargo checks and the inventory are then recalculated, because the fleet affects the
		// player's ship.
		PlayerFleetMember pfm = new PlayerFleetMember(crewMember.aiChar, crewMember);
		PChar.Char.mercenaries.Add(pfm);

		float area = 3;
		if (pfm.ModelData() != null) {
			area *= pfm.ModelData().sizeScale;
		}

		Vector3 sPos = GetSafePosition(Player.transform.position, area);
		SpawnMercenary(sPos, new Quaternion(), pfm, Player.transform, false, null, null);

		FleetControl.instance.RefreshDelayed();
		PChar.ShowTutorial(74, false);
		Player.GetComponent<PlayerControl>().CalculateShip(false);
		Player.GetComponent<SpaceShip>().VerifyShipCargoAndEquipment();
		Inventory.instance.RefreshIfOpen(null, true, true);
	}

	public void AddXpToFleet(float amount) {
		// Gives XP to the captain of every current fleet ship. Commander stats update when GainXP
		// reports a change, and ships that went up a level get a floating "Level" label and a
		// fleet panel refresh.
		List<AIMercenary> pfm = Player.GetComponent<PlayerControl>().GetCurrentFleet(false);
		PlayerFleetMember cfm;
		CrewMember cm;
		ShipCrew crew;
		int lvl;
		bool updateFleet = false;
		for (int i = 0; i < pfm.Count; i++) {
			cfm = pfm[i].aiMercChar as PlayerFleetMember;
			SpaceShip cs = pfm[i].GetComponent<SpaceShip>();
			crew = cs.crew;
			cm = CrewDB.GetCrewMember(cfm.crewMemberID);
			lvl = cm.aiChar.level;
			if (cm.GainXP(amount, CrewPosition.Captain, crew)) {
				cfm.UpdateCommanderStats(cm);
			}
			cfm.level = cm.aiChar.level;
			if (cm.aiChar.level > lvl) {
				cs.CallUpdateBar();
				updateFleet = true;
				cs.hpBarControl.ShowFloatingText("<size=16>" + Lang.Get(5, 6) + "</size>", 5, 1.5f); // LevelV
			}
		}

		if (updateFleet) {
			FleetControl.instance.Refresh();
		}
	}

	private AIMercenary SpawnMercenary(Vector3 location, Quaternion rotation, AIMercenaryCharacter aiChar, Transform guardTarget, bool warpIn, Transform launchPod, Transform focusTarget) {
		// A stored position other than -1 overrides the requested location, so saved mercenaries
		// return to where they were.
		if (aiChar.posX != -1f && aiChar.posZ != -1f) {
			location = new Vector3(aiChar.posX, 0, aiChar.posZ);
		}

		// Launch-pod spawns keep the exact hangar position; all others are pushed 10 units clear
		// of overlaps.
		if (launchPod == null) {// Not a pod launch with a destination, use GetSafePosition
			location = GetSafePosition(location, 10);
		}

		aiChar.sectorIndex = GameData.data.currentSectorIndex;
		mercenaryBaseObj.SetActive(false);
		GameObject go = Instantiate(mercenaryBaseObj, location, rotation);

		AIMercenary ai = go.GetComponent<AIMercenary>();
		// Pod launches get an initial push at speed 80; other spawns take the character's saved
		// yaw.
		if (launchPod != null) {
			ai.SetInitialMovement(1f, 80f);
		} else { // Replicates the assigned rotation, used in game events
			go.transform.eulerAngles = new Vector3(0, aiChar.rotationY, 0);
		}

		// Characters without set-up behaviour get 0 with a 7 in 10 chance, otherwise 1.
		if (!aiChar.behavior.initiated) {
			aiChar.SetBehaviour(Random.Range(1, 11) > 3 ? 0 : 1);
		}

		ai.Char = aiChar;
		ai.aiMercChar = aiChar;
		ai.hc = null;
		go.name = aiChar.name;
		if (focusTarget != null) {
			ai.mainTarget = focusTarget;
		}

		// Normal mode parents to the ships group; arena mode uses the "Mercenaries" child of the
		// object tagged Arena.
		if (gameMode != 1 && spaceshipsGroup != null) {
			go.transform.SetParent(spaceshipsGroup);
		}
		if (gameMode == 1) {
			go.transform.SetParent(GameObject.FindGameObjectWithTag("Arena").transform.Find("Mercenaries"));
		}

		if (warpIn) {
			// Sam Holo warps in within 0.2 seconds; other mercenaries use WarpIn's default time.
			if (aiChar != null && aiChar.IsSamHolo) {
				go.AddComponent<WarpIn>().warpInTime = 0.2f; // Use a faster warpIn.
			} else {
				go.AddComponent<WarpIn>();
			}
		}

		go.SetActive(true);
		mercenaryBaseObj.SetActive(true);
		// The guard target is assigned after activation, together with the character's cut.
		ai.SetGuardTarget(guardTarget, 0, aiChar.cut);

		return ai;
	}
	
	private int RandomizeShipLevel(float distanceFromCenter, int bonus) {
		// The roll covers sector level - 1 + half the distance bonus up to sector level + 1 + the
		// full bonus (the int upper bound is excluded), where each 1000 units from the origin adds
		// 1. The bonus is then added and the result clamped to 1 through 50 plus half the bonus,
		// at most 60. Level 10 at the origin gives 9 to 11.
		int distanceBonus = (int)(distanceFromCenter / 1000f);
		int q = currSector.level - 1 + distanceBonus / 2;
		int z = currSector.level + 2 + distanceBonus;
		int extraCap = bonus / 2;
		if (extraCap > 10) {
			extraCap = 10;
		}
		return Mathf.Clamp(Random.Range(q, z) + bonus, 1, 50 + extraCap);
	}

	private Transform SpawnNPCShip(AIBossCharacter NPCChar) {
		if (!NPCChar.alive) {
			return null; // Already dead so don't spawn it when entering the sector
		}

		GameObject baseObj = spaceShipBaseObj;
		// Faction-0 bosses use the marauder prefab and guard their spawn point, attacking within
		// 250 and returning beyond 350.
		if (NPCChar.factionIndex == 0) {
			baseObj = marauderBaseObj;
		}
		Vector3 location = new Vector3(NPCChar.posX, 0, NPCChar.posZ);
		baseObj.SetActive(false);
		GameObject go = Instantiate(baseObj, location, new Quaternion());
		if (spaceshipsGroup != null) {
			go.transform.SetParent(spaceshipsGroup);
		}
		go.name = baseObj.name;

		go.GetComponent<AIControl>().Char = NPCChar;
		go.GetComponent<AIControl>().shipType = new ShipType();
		go.GetComponent<AIControl>().shipType.combatPower = 1;
		if (NPCChar.factionIndex == 0) {
			go.GetComponent<AIMarauder>().guardPosition = location;
			go.GetComponent<AIMarauder>().attackDistance = 250;
			go.GetComponent<AIMarauder>().returnDistance = 350;
		}

		go.SetActive(true);
		baseObj.SetActive(true);

		// Spawn guardians around it
		for (int i = 0; i < NPCChar.guardians.Count; i++) {
			// Each guardian starts within 50 units of the boss and guards it.
			location.x = NPCChar.posX + Random.Range(-50f, 50f);
			location.z = NPCChar.posZ + Random.Range(-50f, 50f);
			SpawnMercenary(location, new Quaternion(), NPCChar.guardians[i], go.transform, false, null, null);
		}

		return go.transform;
	}
	
	private Transform SpawnNPCShip(Vector3 location, AICharacter aiChar, bool isEnemy, bool warpIn, float warpInTime) {
		// Spawns a single character as a standard ship, optionally hostile toward the player and
		// with a set warp-in time.
		if (aiChar.posX != -1f && aiChar.posZ != -1f) {
			location = new Vector3(aiChar.posX, 0, aiChar.posZ);
		}
		location = GetSafePosition(location, 10);
		spaceShipBaseObj.SetActive(false);
		GameObject go = Instantiate(spaceShipBaseObj, location, new Quaternion());

		AIControl ai = go.GetComponent<AIControl>();
		ai.Char = aiChar;
		go.transform.eulerAngles = new Vector3(0, aiChar.rotationY, 0);
		go.name = aiChar.name;
		if (gameMode != 1 && spaceshipsGroup != null) {
			go.transform.SetParent(spaceshipsGroup);
		}

		if (isEnemy) {
			ai.target = Player.transform;
			ai.targetEntity = Player.GetComponent<Entity>();
			ai.destination = Player.transform.position;
		}

		if (warpIn) {
			go.AddComponent<WarpIn>().warpInTime = warpInTime;
		}

		go.SetActive(true);
		spaceShipBaseObj.SetActive(true);

		return go.transform;
	}

	// The Exiled
	public void SpawnTheExile() {
		// The Exiled appears only for player levels 15 to 25, only if special crew 1 was never
		// used, once per sector setup, and never after the deeds for defeating or destroying it.
		if (PChar.Char.level < 15 || PChar.Char.level > 25) {
			return;
		}

		if (GameData.data.specialCrewUsed != null && GameData.data.specialCrewUsed.Contains(1)) {
			return;
		}

		if (!spawnedTheExiled && !GameData.HasDeed("DefeatedTheExiled") && !GameData.HasDeed("DestroyedTheExiled")) {
			bool questFound = PChar.Char.HasQuest(1603);
			// Without quest 1603 the intro quest 1602 opens, and a trigger follows the player to
			// start 1603 after 1.5 seconds.
			if (!questFound) {
				QuestControl.instance.OpenQuestDialog(QuestDB.GetQuestRef(1602), 0, false);
			}

			CrewMember cm = GameManager.predefinitions.crewMembers[2];
			Vector3 spawnPos = GetSafePosition(Player.transform.position, 100);
			Component ai = SpawnNPCShip(spawnPos, cm.aiChar, true, true, 0.5f);

			ai.GetComponent<AIControl>().mainTarget = Player.transform;
			// Dropping to 35% HP counts as a defeat. The ship warps away, completes quest 1603,
			// adds the deed and drops the type 5, id 1, rarity 3 item.
			NPCDefeatVerify ndv = ai.gameObject.AddComponent<NPCDefeatVerify>();
			ndv.questIDtoComplete = 1603;
			ndv.actionWhenDefeated = NPCDefeatedAction.WarpAway;
			ndv.dropSpecialLootQnt = 1;
			ndv.HPthreashold = 0.35f;
			ndv.deedToAddOnDefeat = "DefeatedTheExiled";
			ndv.drop = new LootStruct();
			ndv.drop.itemType = 5;
			ndv.drop.itemID = 1;
			ndv.drop.rarity = 3;

			if (!questFound) {
				GameObject go = (GameObject)Instantiate(Resources.Load("UI/QuestTrigger"));
				go.GetComponent<QuestTrigger>().questRefCode = 1603;
				go.GetComponent<QuestTrigger>().timeToEnable = 1.5f;
				go.GetComponent<QuestTrigger>().stickToPlayer = true;
				go.GetComponent<QuestTrigger>().destroyAfterUse = true;
			}

			spawnedTheExiled = true;
		}
	}

	public void CheckCharacterDeath(AIControl aiControl, float playerDmgPerc) {
		// Matches by reference against the Exile's predefined character. Destroying it abandons
		// quest 1603 and records the destroyed deed.
		if (aiControl.Char == GameManager.predefinitions.crewMembers[2].aiChar) { // The Exile
			PChar.Char.AbandonQuestRef(1603);
			GameData.data.AddDeed("DestroyedTheExiled");
		}
	}

	// Arena Stuff
	public void SpawnArenaShip(AICharacter aiChar, bool onlyAttackPlayer) {
		if (Player == null) { return; } // Shouldn't spawn if there is no player

		// Gladiators appear at random within x -180 to 179 and z -90 to 89. With onlyAttackPlayer
		// they lock on to the player immediately.
		Vector3 location = new Vector3(Random.Range(-180, 180), 0, Random.Range(-90, 90));
		gladiatorShipObj.SetActive(false);
		GameObject go = Instantiate(gladiatorShipObj, location, new Quaternion());
		if (spaceshipsGroup != null) {
			go.transform.SetParent(spaceshipsGroup);
		}
		go.name = gladiatorShipObj.name;

		AIGladiator aie = go.GetComponent<AIGladiator>();
		aie.Char = aiChar;
		aie.onlyAttackPlayer = onlyAttackPlayer;

		if (onlyAttackPlayer) {
			aie.target = Player.transform;
			aie.targetEntity = Player.GetComponent<Entity>();
			aie.destination = Player.transform.position;
		}

		aie.aiStartedFight = true;

		go.SetActive(true);
		gladiatorShipObj.SetActive(true);
	}
	
	public void SpawnArenaMercenary(Vector3 location, AIMercenaryCharacter aiChar, Transform groupTrans, bool guardsPlayer) {
		// Arena mercenaries hold their spawn point and guard the player only when asked.
		mercenaryBaseObj.SetActive(false);
		GameObject go = Instantiate(mercenaryBaseObj, location, new Quaternion());
		go.GetComponent<AIMercenary>().Char = aiChar;
		go.GetComponent<AIMercenary>().hc = null;
		go.name = aiChar.name;
		go.transform.SetParent(groupTrans);
		
		go.GetComponent<AIMercenary>().destination = location;

		go.SetActive(true);
		mercenaryBaseObj.SetActive(true);

		if (guardsPlayer) {
			go.GetComponent<AIMercenary>().SetGuardTarget(Player.transform, 0, aiChar.cut);
		}
	}
	
	public Transform SpawnDemoShip(Vector3 location, int level, int factionIndex, sbyte demoMode, AICharacter aiChar) {
		demoShipObj.SetActive(false);
		GameObject go = Instantiate(demoShipObj, location, new Quaternion());
		go.name = demoShipObj.name;

		if (aiChar != null) {
			go.GetComponent<AIDemoControl>().Char = aiChar;
		}
		go.GetComponent<AIDemoControl>().Char.level = level;
		go.GetComponent<AIDemoControl>().Char.factionIndex = factionIndex;

		go.GetComponent<AIDemoControl>().demoMode = demoMode;

		// Demo ships have a 1 in 10 chance of rank 1 or 2. Mode 1 gives a random yaw and mode 2 a
		// fixed 45 degrees.
		if (UnityEngine.Random.Range(1, 11) == 2) {
			go.GetComponent<AIDemoControl>().Char.rank = UnityEngine.Random.Range(1, 3);
		}

		if (spaceshipsGroup == null) {
			spaceshipsGroup = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Spaceships").transform;
		}
		if (spaceshipsGroup != null) {
			go.transform.SetParent(spaceshipsGroup);
		}

		if (demoMode == 1) {
			go.transform.eulerAngles = new Vector3(0, Random.Range(0, 359), 0);
		}
		if (demoMode == 2) {
			go.transform.eulerAngles = new Vector3(0, 45, 0);
		}

		go.SetActive(true);
		demoShipObj.SetActive(true);

		return go.transform;
	}

	private void SpawnSentinel(Vector3 location, int factionIndex, int stationLevel, AIStationControl aisc) {
		// Sentinels guard their spawn point at the given level and are registered with the station
		// control when one is passed.
		sentinelBaseObj.SetActive(false);
		GameObject go = Instantiate(sentinelBaseObj, location, new Quaternion());
		go.name = sentinelBaseObj.name;

		go.GetComponent<AISentinel>().Char = new AICharacter();
		go.GetComponent<AISentinel>().Char.level = stationLevel;
		go.GetComponent<AISentinel>().Char.AIType = 3; // Sentinel
		go.GetComponent<AISentinel>().Char.factionIndex = factionIndex;
		go.GetComponent<AISentinel>().shipType = FactionDB.GetFaction(factionIndex).shipTypes[0];
		go.GetComponent<AISentinel>().guardPosition = location;
		go.GetComponent<AISentinel>().destination = location;
		go.GetComponent<AISentinel>().aisc = aisc;
		if (spaceshipsGroup != null) {
			go.transform.SetParent(spaceshipsGroup);
		}
		if (aisc) {
			aisc.sentinels.Add(go.GetComponent<AISentinel>());
		}
		// Stations below level 10 make the clamp's upper bound 0, so their sentinels stay rank 0;
		// from level 10, rank is 0 or 1 at equal odds.
		go.GetComponent<AISentinel>().Char.rank = Mathf.Clamp(Random.Range(0, 2), 0, stationLevel/10);

		go.SetActive(true);
		sentinelBaseObj.SetActive(true);
	}

	public Transform GetAICharTransform(int index) { // Get Transform from the AIChar in index on CurrSector AIChar List
		// Looks up the character at this index in the sector's AI list and finds its ship by
		// reference.
		if (currSector.aiChars == null) {
			Debug.Log("ERROR, no aiChars list");
			return null;
		}
		AICharacter aiChar = currSector.aiChars[index];

		return GetAICharTransform(aiChar);
	}

	public Transform GetAICharTransform(AICharacter aiChar) { // Get Transform from the AIChar reference
		// The match is on the character reference, so copies of a character do not match; the
		// first match wins.
		for (int i = 0; i < spaceshipsGroup.childCount; i++) {
			if (spaceshipsGroup.GetChild(i).GetComponent<AIControl>().Char == aiChar) {
				return spaceshipsGroup.GetChild(i);
			}
		}
		return null;
	}

	public List<Transform> GetAICharTransformList(AICharacter aiChar) { // Get Transform from the AIChar reference
		List<Transform> tList = new List<Transform>();
		// Collects every ship that shares the character reference, such as the shared
		// predefinition used by SpawnEnemyGroup.
		for (int i = 0; i < spaceshipsGroup.childCount; i++) {
			if (spaceshipsGroup.GetChild(i).GetComponent<AIControl>().Char == aiChar) {
				tList.Add(spaceshipsGroup.GetChild(i));
			}
		}
		return tList;
	}

	public void SpawnAttackFleet(AttackOnSector attData) {
		// A fleet record made in this session has no position yet, so it is given attack
		// coordinates from the current sector.
		if (attData.currPos == null) { // if creating an attack fleet in the same game session, there won't be a currPos yet, so this is created if that's the case and deleted when exiting the game
			attData.currPos = GameData.data.GetCurrentSector().GetCoordsForAttackFleet();
		}

		bool flagKeepAttacking = false;

		// A fleet built here is new, and flagKeepAttacking is passed to SpawnFleetShip as the
		// warp-in flag, so only freshly created fleets warp in.
		if (attData.fleet == null) { // No fleet exists, create it and get all the ships with the factionType, level, and rank
			attData.fleet = new MilitaryFleet(attData.factionIndex, attData.level, attData.currPos);
			flagKeepAttacking = true;
		}

		// A fleet without a ship list is dropped from the sector.
		if (attData.fleet.ships == null) {
			currSector.attackers.Remove(attData);
			Debug.Log("ERROR: AttackOnSector has no fleet. Removing it.");
			return;
		}

		// If the fleet sits exactly on its target station, it is moved back 100 units on both axes
		// so the ships do not spawn inside the station.
		if (attData.currStationTarget != null && attData.currPos.AsVector3 == attData.currStationTarget.posV3) {
			attData.currPos.x -= 100;
			attData.currPos.y -= 100;
		}

		// Spawn the ships on the fleet
		AICharacter aic = null;
		for (int i = 0; i < attData.fleet.ships.Count; i++) {
			aic = attData.fleet.ships[i];
			if (aic.alive) {
				SpawnFleetShip(aic, attData.fleet.leaderChar, attData, flagKeepAttacking);
			}
		}
		

		// Spawn player friendly response fleet
		int stationIndex = attData.FindNearestStationIndex(currSector);
		// The nearest station becomes the fleet's target and launches three warping ships of its
		// own faction within 100 units.
		if (stationIndex > -1) {
			Station st = GameData.data.stationList[currSector.stationIDs[stationIndex]];
			attData.currStationTarget = st;

			Vector3 stPos = new Vector3(st.x + Random.Range(-100, 100), 0, st.y + Random.Range(-100, 100));
			if (st != null) {
				for (int i = 0; i < 3; i++) {
					SpawnShip(stPos, false, st.factionIndex, null, true, false);
				}
			}
		}

		if (fleetObj != null) {
			// The galaxy map flag keeps its world position. It is tinted red for factions the
			// player ranks negative with, green for positive and yellow for neutral, and turned
			// toward the target.
			attData.iconGO = (GameObject)Instantiate(fleetObj, attData.currPos.AsVector3, new Quaternion());
			attData.iconGO.transform.SetParent(otherObjsGroup, true); // Worldpositionstays: sets fleet object in a different group that won't adjust the position to the parent's. It is locked to the galaxy map position
			int a = PChar.GetRepRank(attData.factionIndex);
			Color baseColor = Color.yellow;
			if (a < 0) {
				baseColor = Color.red;
			}
			if (a > 0) {
				baseColor = new Color(0, 0.75f, 0);
			}
			attData.iconGO.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_TintColor", baseColor);
			attData.iconGO.transform.localEulerAngles = new Vector3(0, attData.GetTargetAngle(), 0);
		}
	}

	private Transform SpawnFleetShip(AICharacter aiChar, AICharacter leaderChar, AttackOnSector attData, bool warpIn) {// Launch from wormhole
		if(!aiChar.alive) {
			return null;
		}
		// Each ship takes the fleet's next formation slot for its class, offset from the fleet
		// position, and keeps its leader and fleet data for AIFleetMember.
		Vector3 offset = attData.fleet.GetNextFormationPosition((int)ShipDB.GetModel(aiChar.shipData.shipModelID).shipClass);
		fleetMemberBaseObj.SetActive(false);
		GameObject go = Instantiate(fleetMemberBaseObj, offset + attData.currPos.AsVector3, new Quaternion());
		if (spaceshipsGroup != null) {
			go.transform.SetParent(spaceshipsGroup);
		}
		go.GetComponent<AIFleetMember>().Char = aiChar;
		go.GetComponent<AIFleetMember>().leaderChar = leaderChar;
		go.GetComponent<AIFleetMember>().attData = attData;
		go.GetComponent<AIFleetMember>().formationPosition = offset;
		go.name = aiChar.name;
		if (warpIn) {
			go.AddComponent<WarpIn>();
		}
		go.SetActive(true);
		fleetMemberBaseObj.SetActive(true);
		return go.transform;
	}
		
	
	public void UpdateAttackFleets() {
		// For each attacker: fleets not yet spawned are spawned and announced, positions advance
		// with time, and a targeted station calls for local support.
		if (Player == null) { return; }

		if (currSector.attackers != null) {
			for (int i = 0; i < currSector.attackers.Count; i++) {
				if (currSector.attackers[i].fleet == null) { // A sector might load this in a frame, so this is just to make sure that an attacker will still show up
					SpawnAttackFleet(currSector.attackers[i]);
					string t = Lang.Get(6, 81, FactionDB.GetFaction(currSector.attackers[i].factionIndex).factionName); // A fleet from [x] is coming to attack [sectorname]
					GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>().ShowWarning(t, 5, true); // Alert player
					SideInfo.AddMsg(ColorSys.cyan + t + "</color>");
					PChar.ShowTutorial(35, false);
				}
				Station attStation = currSector.attackers[i].UpdateFleetPosition(currSector); // Update with the time the entity takes to move.
				if (attStation != null) {
					RequestMilitarySupport(attStation); // Call backup
				} else {
					// Removing an attacker returns immediately, so the remaining attackers are
					// updated on the next call.
					if (currSector.attackers[i].currStationTarget == null) { // There are no more stations for a fleet to move to, either because they're all destroyed or they've all been given to other faction
						Destroy(currSector.attackers[i].iconGO);
						currSector.attackers.RemoveAt(i);
						return;
					}
				}
				// The map flag is moved and re-tinted on every update, because both position and
				// reputation may have changed.
				currSector.attackers[i].iconGO.transform.position = currSector.attackers[i].currPos.AsVector3; // Update the flag in the galaxy map
				int a = PChar.GetRepRank(currSector.attackers[i].factionIndex);
				Color baseColor = Color.yellow;
				if (a < 0) {
					baseColor = Color.red;
				}
				if (a > 0) {
					baseColor = new Color(0, 0.75f, 0);
				}
				currSector.attackers[i].iconGO.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_TintColor", baseColor);
				currSector.attackers[i].iconGO.transform.localEulerAngles = new Vector3(0, currSector.attackers[i].GetTargetAngle(), 0);
			}
		}
	}

	public void VerifyAttackFleet(AttackOnSector attData) {
		// The attack ends when no ship in the fleet is alive. The map flag is destroyed, the
		// record removed, map tiles refreshed and the player told.
		bool fleetIsDestroyed = true;
		for (int i = 0; i < attData.fleet.ships.Count && fleetIsDestroyed != false; i++) {
			if (attData.fleet.ships[i].alive) {
				fleetIsDestroyed = false;
			}
		}
		if (fleetIsDestroyed) {
			attData.TerminateAttack();
			string t = Lang.Get(6, 82, FactionDB.GetFaction(attData.factionIndex).factionName); // The fleet from [x] has been destroyed!
			Destroy(attData.iconGO);
			currSector.attackers.Remove(attData);
			GalaxyMap.refreshMapTiles = true;
			GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>().ShowWarning(t, 5, true);
			SideInfo.AddMsg(ColorSys.cyan + t + "</color>");
		}
	}

	public bool StationIsFleetTarget(Station station) {
		// True when any attacker currently targets this station, compared by reference.
		if (currSector.attackers != null) {
			for (int i = 0; i < currSector.attackers.Count; i++) {
				if (currSector.attackers[i].currStationTarget == station) {
					return true;
				}
			}
		}
		return false;
	}
	
	public void SpawnAIChar(Vector3 location, AICharacter aiChar, HideoutControl hc) { // Spawn characters related to quests and Hideouts
		GameObject go = null;
		// A stored position other than -1 overrides location, and the ship is kept 20 units clear.
		if (aiChar.posX != -1f && aiChar.posZ != -1f) {
			location = new Vector3(aiChar.posX, 0, aiChar.posZ);
		}
		location = GetSafePosition(location, 20);
		// Hideout crews use the marauder or mercenary prefab and guard their spawn point with a
		// link to the hideout. Characters without a hideout use the standard ship prefab.
		if (hc != null) {
			if(hc.hideout.type == HideoutType.Marauder) { // Marauder Hideout
				marauderBaseObj.SetActive(false);
				go = Instantiate(marauderBaseObj, location, new Quaternion());
				go.GetComponent<AIMarauder>().Char = aiChar;
				go.GetComponent<AIMarauder>().hc = hc;
				go.GetComponent<AIMarauder>().guardPosition = location;
				go.GetComponent<AIMarauder>().destination = location;
				go.name = aiChar.name;
			}
			if (hc.hideout.type == HideoutType.Mercenary) {
				mercenaryBaseObj.SetActive(false);
				go = Instantiate(mercenaryBaseObj, location, new Quaternion());
				go.GetComponent<AIMercenary>().Char = aiChar;
				go.GetComponent<AIMercenary>().hc = hc;
				go.GetComponent<AIMercenary>().destination = location;
				go.name = aiChar.name;
			}
		} else { // Marauder Mini-Boss
			spaceShipBaseObj.SetActive(false);
			go = Instantiate(spaceShipBaseObj, location, new Quaternion());
			go.GetComponent<AIControl>().Char = aiChar;
			go.name = aiChar.name;
		}
		// Every ship spawned here uses faction 0's first ship type, whatever its faction.
		go.GetComponent<AIControl>().shipType = FactionDB.GetFaction(0).shipTypes[0];
		if (spaceshipsGroup != null) {
			go.transform.SetParent(spaceshipsGroup);
		}

		go.SetActive(true);
		// All three prefabs are switched back on, because the method does not track which one was
		// turned off.
		marauderBaseObj.SetActive(true);
		mercenaryBaseObj.SetActive(true);
		spaceShipBaseObj.SetActive(true);
	}

	public void SpawnAIChar(Vector3 location, int aiCharIndex) {
		// Out-of-range indexes only log an error.
		if (aiCharIndex < currSector.aiChars.Count) {
			SpawnAIChar(location, currSector.aiChars[aiCharIndex], null);
		} else {
			Debug.Log("ERROR spawning AI Char");
		}
	}

	private Vector2 GetCoordenatesNearPlayer() {
		// Picks a point on a ring around the player, from 125 to 225 units wide, each bound grown
		// by 20 times the player's scale (capped at 175). Scale 1 gives a ring from 145 to 245
		// units.
		if (Player == null) {
			return Vector2.zero;
		}
		Vector2 spawnPoint = new Vector2();
		Vector2 p = new Vector2(Player.transform.position.x, Player.transform.position.z);
		bool conditionReached = false;
		float scaleBonus;
		while (!conditionReached) {
			scaleBonus = 20f * Player.transform.localScale.x;
			if (scaleBonus > 175) {
				scaleBonus = 175;
			}
			spawnPoint = Random.insideUnitCircle * (225 + scaleBonus);
			spawnPoint.x += Player.transform.position.x;
			spawnPoint.y += Player.transform.position.z;
			if (Vector2.Distance(spawnPoint, p) < 125 + scaleBonus) {
				conditionReached = false;
			} else {
				conditionReached = true;
			}
		}
		return spawnPoint;
	}

	// will move an ship further away if it's in the same position of other objects
	public static Vector3 GetSafePosition(Vector3 pos, float radius, bool ignoreStations = false) {
		// Retries random points until nothing on the masked layers overlaps the sphere. Each retry
		// widens the square by 10, so the first retry spans plus or minus 20 and the hundredth
		// plus or minus 1010. After 100 retries the last candidate is returned even if it still
		// overlaps.
		Vector3 safePos = pos;
		int layerMask = 1792; // Layers 8, 9 and 10
		// Unless ignoreStations is set, one more layer bit is added to the mask.
		if (!ignoreStations) {
			layerMask += 8192;
		}
		float shift = 10;
		int passes = 0;
		while (Physics.OverlapSphere(safePos, radius, layerMask).Length != 0) {
			passes++;
			shift += 10;
			safePos = pos + new Vector3(Random.Range(-shift, shift), 0, Random.Range(-shift, shift));
			if (passes >= 100) {
				break;
			}
		}
		// More than 50 retries is logged with the start point and radius.
		if (passes > 50) {
			Debug.Log(passes + " passes to find Safe Position! pos: " + pos + ", area: " + radius);
		}
		return safePos;
	}

	public static void MakeSafePosition(Vector3 pos, float area) {
		// Pushes every distinct entity near pos 80 units diagonally in a random direction along
		// its local axes. Colliders tagged "Collider" are resolved to their owning entity, so a
		// ship with several colliders moves once.
		int layerMask = 512; // Player
		List<Entity> targets = new List<Entity>();
		Entity target;
		Collider[] colliders = Physics.OverlapSphere(pos, area, layerMask);
		for (int i = 0; i < colliders.Length; i++) {
			if (colliders[i].CompareTag("Collider")) {
				target = colliders[i].GetComponent<ColliderControl>().ownerEntity;
			} else {
				target = colliders[i].GetComponent<Entity>();
			}
			if (!targets.Contains(target)) {
				targets.Add(target);
			}
		}
		for (int i = 0; i < targets.Count; i++) {
			int shiftx = 80 * (Random.Range(0, 2) == 0 ?  1 : -1);
			int shiftz = 80 * (Random.Range(0, 2) == 0 ?  1 : -1);
			targets[i].transform.Translate(shiftx, 0, shiftz);
		}
	}

	public void EnemiesForgetPlayer() {
		// Every AI currently targeting the player drops that target.
		AIControl ai;
		for (int i = 0; i < spaceshipsGroup.childCount; i++) {
			ai = spaceshipsGroup.GetChild(i).GetComponent<AIControl>();
			if (ai && ai.target == Player.transform) {
				ai.ForgetTarget(false);
			}
		}
	}

	public void UpdateJumpgates() {
		if (stationsGroup != null) {
			for (int i = 0; i < stationsGroup.childCount; i++) {
				// Only children with a JumpGateControl are updated; stations in the same group are
				// skipped.
				JumpGateControl jc = stationsGroup.GetChild(i).GetComponent<JumpGateControl>();
				if (jc) {
					jc.AdjustLabelColor();
				}
			}
		}
	}

	public bool TargetInSafeZone(Transform target, int ignoreFactionIndex) {
		// In arena mode nothing is a safe zone. Otherwise a target is safe within 200 of a
		// standing station, or within 120 of a jump gate, unless that faction is
		// ignoreFactionIndex.
		if (target == null || currSector == null || GameData.data.gameMode == 1) {
			return false;
		}
		Vector2 pPos = new Vector2(target.position.x, target.position.z);
		Station station;
		for (int i = 0; i < currSector.stationIDs.Count; i++) {
			station = StationSystem.GetStation(currSector.stationIDs[i], false);
			if (station != null) {
				Vector2 sPos = new Vector2(station.x, station.y);
				if (!station.destroyed && Vector2.Distance(pPos, sPos) < 200 && station.factionIndex != ignoreFactionIndex) {
					// The player counts as safe only at non-negative reputation rank. Near a
					// faction-0 station, holding perk 305 makes the player unsafe immediately. Any
					// other target is always safe there.
					if (target.CompareTag("Player")) { // Player is involved: the rep must be bellow Neutral (0) to be attacked
						if (station.factionIndex == 0 && PChar.HasPerk(305)) {
							return false;
						}
						if (PChar.GetRepRank(station.factionIndex) >= 0) {
							return true; // Consider safe
						}
					} else {
						return true; // NPCs always dock
					}
				}
			}
		}

		// Jump gates use the sector's controlling faction for both the ignore check and the
		// reputation rank.
		for (int i = 0; i < currSector.jumpGates.Count; i++) {
			JumpGate jumpGate = currSector.jumpGates[i];
			Vector2 jPos = new Vector2(jumpGate.x, jumpGate.y);
			if (Vector2.Distance(pPos, jPos) < 120 && currSector.factionControl != ignoreFactionIndex) {
				if (target.CompareTag("Player")) {
					if (PChar.GetRepRank(currSector.factionControl) >= 0) {
						return true;
					}
				} else {
					return true; // NPCs always dock
				}
			}
		}
		
		return false;
	}

	public bool CheckPlayerSafe() {
		// The editor, difficulty -1 and permadeath count as safe everywhere; otherwise the safe
		// zone is checked while ignoring faction 8.
		if (Application.isEditor || GameData.data.difficulty == -1 || GameData.data.permadeath) {
			return true;
		}
		return TargetInSafeZone(Player.transform, 8);
	}

	public bool IsPlayerInCombat() {
		// True when any AI targeting the player is within 500 units.
		if (Player == null) return false;

		bool flag = false;
		AIControl ai;
		for (int i = 0; i < spaceshipsGroup.childCount; i++) {
			ai = spaceshipsGroup.GetChild(i).GetComponent<AIControl>();
			if (ai && ai.target == Player.transform && Vector3.Distance(ai.transform.position, Player.transform.position) < 500) {
				return true;
			}
		}
		return flag;
	}

	public bool IsPositionNearADebrisField(Vector3 pos, float distanceThreshold) {
		// Distances are measured to each field's root position; the first field within the
		// threshold returns true.
		if (debrisFieldsGroup != null) {
			for (int i = 0; i < debrisFieldsGroup.childCount; i++) {
				if (Vector3.Distance(pos, debrisFieldsGroup.GetChild(i).position) <= distanceThreshold) {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsPositionNearAsteroidField(Vector3 pos, float distanceThreshold) {
		if (asteroidFieldsGroup != null) {
			for (int i = 0; i < asteroidFieldsGroup.childCount; i++) {
				if (Vector3.Distance(pos, asteroidFieldsGroup.GetChild(i).position) <= distanceThreshold) {
					return true;
				}
			}
		}
		return false;
	}

	public bool DestroyAsteroid(int asteroidFieldIndex, AsteroidCluster cluster) {
		// Lowers the field count and clears the field when ReduceAsteroid reports it empty, then
		// lowers the cluster count. The return value is false on every path.
		if (asteroidFieldIndex >= 0) {
			AsteroidField af = currSector.asteroidFields[asteroidFieldIndex];
			if (af.ReduceAsteroid(1)) {
				currSector.ClearAsteroidField(af);
			}
		}
		if (cluster != null) {
			cluster.asteroidsLeft--;
		}
		return false;
	}

	public bool CollectCrystal(int asteroidFieldIndex, int crystalID) {
		// Removes the crystal record with this id from the field and returns whether one was
		// found.
		List<CrystalData> crys = currSector.asteroidFields[asteroidFieldIndex].crystals;
		for (int i = 0; i < crys.Count; i++) {
			if (crys[i].id == crystalID) {
				crys.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public bool DestroyFOWTile(FOWTile fowTile, bool xpEnabled) {
		// Exploration XP is 19 + level * exploreXP, so level 10 with the default gives 69. It is
		// granted only when the sector actually removed the tile.
		if (currSector.DestroyFOWTile(fowTile)) {
			if (xpEnabled) {
				PChar.EarnXP(19f + currSector.level * exploreXP, 2, currSector.level);
			}
			return true;
		} else {
			return false;
		}
	}

	public void DestroyStation(int stationID) { // Station might be a sub type of the destroyed station
		// The faction's sector presence is split evenly across its standing stations, counted
		// before this one is destroyed, and one share is removed. Presence 90 across 3 stations
		// removes 30.
		int fIdx = StationSystem.GetStation(stationID).factionIndex;
		Station st = null;
		if (Player) {
			Player.GetComponent<CargoSystem>().DestroyItemsInStation(stationID);
		}

		// Check how many stations the faction have on sector
		int fStationCount = 0;
		for (int i = 0; i < currSector.stationIDs.Count; i++) {
			st = GameData.data.stationList[currSector.stationIDs[i]];
			if (st.factionIndex == fIdx && !st.destroyed) {
				fStationCount++;
			}
		}
		int subtract = currSector.factions.GetPresence(fIdx) / fStationCount;
		if (!StationSystem.DestroyStation(stationID)) {
			Debug.Log("Problem destroying station!");
		}
		currSector.factions.ReducePresence(fIdx, subtract);

		// Verify if the sector still belongs to the destroyed station's faction
		bool ownedByDestroyedSectorFaction = true;
		// Only when the destroyed station's faction controlled the sector does the code check
		// whether it still has a standing station there.
		if (currSector.factionControl == fIdx) {
			ownedByDestroyedSectorFaction = false;
			for (int i = 0; i < currSector.stationIDs.Count; i++) {
				st = GameData.data.stationList[currSector.stationIDs[i]];
				if (st != null && !st.destroyed && st.factionIndex == fIdx) {
					ownedByDestroyedSectorFaction = true;
				}
			}
		}
		GalaxyMap galMap = GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>(); // It can be different from the actual currentSector
		// A lost sector announces the loss and passes control to the faction of the last standing
		// station in the list. It stays at -1 when none remain.
		if (!ownedByDestroyedSectorFaction) {
			currSector.factionControl = -1;
			string fName = FactionDB.GetFaction(fIdx).factionName;

			SideInfo.AddMsg(ColorSys.cyan + "<b>" + Lang.Get(6, 77, fName) + "</b></color>");
			SoundSys.PlaySound(19);
			// Look for another station owned by other faction to take the sector
			for (int i = 0; i < currSector.stationIDs.Count; i++) {
				st = GameData.data.stationList[currSector.stationIDs[i]];
				if (st != null && !st.destroyed) {
					currSector.factionControl = st.factionIndex;
				}
			}
			galMap.ApplyCharacterChanges();
		}

		// The docking panel closes if it shows the destroyed station. Quests tied to destroyed
		// stations are abandoned, attack fleets retarget, and the map tile is refreshed.
		if (dockingUI.dockingPanel.activeSelf && dockingUI.station.id == stationID) {
			dockingUI.CloseDockingStation();
		}
		// Check Quests
		PChar.Char.AbandonQuestsWithDestroyedStations();
		UpdateAttackFleets();
		GalaxyMap.instance.UpdateSectorTile(currSector);
	}

	public void PreparePlayerDeath() {
		// The 1.5-second delay lets the player's ship finish being destroyed before the death
		// panel check.
		Invoke("PlayerDeath", 1.5f);
	}

	private void PlayerDeath() {
		// The death panel, default cursor and hidden player UI apply only when the Player object
		// is gone by then.
		if (Player == null) {
			MenuControl.ShowDeathPanel();
			Cursor.SetCursor(ObjManager.GetTexture("Texture/mouseArrow"), Vector2.zero, CursorMode.Auto);
			GameObject.FindGameObjectWithTag("PlayerUI").SetActive(false);
		}
	}
}
