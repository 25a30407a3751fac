/*
 * Runs the new-game setup screen: it resets a NewGameSetup for the chosen mode, lets the player
 * set difficulty, permadeath, galaxy size, perks, starting ship and special crewman, and then
 * hands the finished setup to MenuControl.NewGame. Open calls PrepareNewGame, which rebuilds the
 * shared perk lists and the UI state. Every change that affects the point budget calls
 * ShowStartingPoints, which recomputes all category totals through CalculateTotalStartingPoints.
 * Pressing continue runs CallControllerSelection, which runs VerifyBasicThings; that step can add
 * a default background perk and ship before validating the budget and the crewman. The
 * control-mode panel then enables CreateGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class NewGameSetupControl : MonoBehaviour
{
	/// <summary>
	/// Static and shared, so perk widgets can reach them without a reference to this component;
	/// both are null until PrepareNewGame first runs.
	/// </summary>
	public static List<Perk> selectedPerks;
	public static List<AddPerkControl> apcList;

	public NewGameSetup newGameSetup;
	public AddPerkControl backgroundPerkGO;
	public StartingShipControl startingShipGO;
	public StartingCrewControl startingCrewmanGO;

	GameObject menuPanel;

	//Elements of the main panel
	GameObject difPanel;
	GameObject bgRelaxed;
	GameObject bgNormal;
	GameObject bgHardcore;
	Text charNameText;
	Text startingPointsText;
	Text backgroundText;
	Text experienceText;
	Text spaceShipText;
	Text otherPerksText;
	Text crewmanText;
	Image charNameBG;
	MenuInfoPanelControl menuInfoPanel;

	/// <summary>
	/// Totals that CalculateTotalStartingPoints rewrites on every call; ShowStartingPoints and
	/// ValidateMaxShipSize read them right after that call, so they are only current directly after
	/// it.
	/// </summary>
	int startingPoints;
	int backgroundPoints;
	int experiencePoints;
	int spaceshipPoints;
	int otherPerksPoints;
	int crewmanPoints;

	GameObject errorPanel;
	GameObject controlSelectionPanel;
	GameObject selBG1;
	GameObject selBG2;
	GameObject btnContinue;
	GameObject textObs1;
	GameObject textObs2;
	Tooltip tooltip;

	/// <summary>
	/// Read from the Steam stat in modes other than 1; mode 1 keeps it true. It gates hardcore
	/// difficulty, permadeath and the tutorial toggle.
	/// </summary>
	bool completedTutorial;

	/// <summary>
	/// Caches the UI hierarchy by child names; any missing child makes the chained Find calls
	/// throw. The error and control-selection panels start hidden.
	/// </summary>
	void Awake ()
	{
		menuPanel = transform.parent.Find ("Panel").gameObject;

		difPanel = transform.Find ("DifficultyPanel").gameObject;
		bgRelaxed = difPanel.transform.Find ("BtnRelaxed").Find ("BG").gameObject;
		bgNormal = difPanel.transform.Find ("BtnNormal").Find ("BG").gameObject;
		bgHardcore = difPanel.transform.Find ("BtnHardcore").Find ("BG").gameObject;
		charNameText = transform.Find ("InputField").Find ("Text").GetComponent<Text> ();
		startingPointsText = transform.Find ("PerksPanel").Find ("StartingPointsText").GetComponent<Text> ();
		backgroundText = transform.Find ("PerksPanel").Find ("Background").Find ("Title").GetComponent<Text> ();
		experienceText = transform.Find ("PerksPanel").Find ("Experience").Find ("Title").GetComponent<Text> ();
		spaceShipText = transform.Find ("PerksPanel").Find ("Spaceship").Find ("Title").GetComponent<Text> ();
		otherPerksText = transform.Find ("PerksPanel").Find ("Others").Find ("Title").GetComponent<Text> ();
		crewmanText = transform.Find ("PerksPanel").Find ("Crewman").Find ("Title").GetComponent<Text> ();
		charNameBG = transform.Find ("InputField").GetComponent<Image> ();
		menuInfoPanel = GameObject.Find ("InfoPanel").GetComponent<MenuInfoPanelControl> ();

		errorPanel = transform.Find ("ErrorPanel").gameObject;
		tooltip = transform.parent.Find ("Tooltip").GetComponent<Tooltip> ();

		errorPanel.SetActive (false);

		controlSelectionPanel = transform.Find ("ControlSelection").gameObject;
		controlSelectionPanel.SetActive (false);
		selBG1 = controlSelectionPanel.transform.Find ("SelBG1").gameObject;
		selBG1.SetActive (false);
		selBG2 = controlSelectionPanel.transform.Find ("SelBG2").gameObject;
		selBG2.SetActive (false);
		btnContinue = controlSelectionPanel.transform.Find ("BtnContinue").gameObject;
		textObs1 = controlSelectionPanel.transform.Find ("TextObs1").gameObject;
		textObs2 = controlSelectionPanel.transform.Find ("TextObs2").gameObject;
	}
	/// <summary>
	/// The error panel is shown whenever the Steam API is inactive.
	/// </summary>
	void PrepareNewGame (int mode)
	{
		if (SteamStats.active) {
			errorPanel.SetActive (false);
		} else
			errorPanel.SetActive (true);

		// A fresh setup each time, so choices from an earlier visit don't carry over; difficulty 0
		// matches the Normal background activated below.
		newGameSetup = new NewGameSetup ();
		newGameSetup.gameMode = mode;
		newGameSetup.charName = "Character";
		newGameSetup.bumpDamage = 0.4f;
		newGameSetup.galaxySize = 15;

		controlSelectionPanel.SetActive (false);
		newGameSetup.steerMode = 0;
		newGameSetup.aimMode = 0;
		newGameSetup.difficulty = 0;
		newGameSetup.crewMemberID = -1;

		bgRelaxed.SetActive (false);
		bgNormal.SetActive (true);
		bgHardcore.SetActive (false);

		selBG1.SetActive (false);
		selBG2.SetActive (false);

		btnContinue.SetActive (false);
		textObs1.SetActive (false);
		textObs2.SetActive (false);

		transform.Find ("MainTitle").GetComponent<Text> ().text = Lang.Get (0, 1) + " - " + GameOptions.GetGameMode (mode);

		// The lists are recreated here, which discards any perks left from a previous opening of
		// the screen.
		selectedPerks = new List<Perk> ();
		apcList = new List<AddPerkControl> ();

		completedTutorial = true;
		// The tutorial toggle is forced on and locked until the tutorial stat equals 1. After that
		// it starts off and can be changed, and the bump-damage toggle is unlocked at the same
		// time.
		if (mode != 1) {
			//Steamworks
			int ct = 0;
			SteamUserStats.GetStat ("stat_completed_tutorial", out ct);
			completedTutorial = (ct == 1);
			transform.Find ("PlayTutorial").GetComponent<Toggle> ().isOn = !completedTutorial;
			transform.Find ("PlayTutorial").GetComponent<Toggle> ().interactable = completedTutorial;
			transform.Find ("BumpDamage").GetComponent<Toggle> ().interactable = completedTutorial;

			transform.Find ("GalaxySize").gameObject.SetActive (true);

			UpdateGalaxySizeOnSlider ();
			transform.Find ("GalaxySizeSlider").gameObject.SetActive (true);
			transform.Find ("GalaxySizeSlider").GetComponent<Slider> ().value = newGameSetup.galaxySize;
		}
		if (mode == 1) {
			//No tutorial on Adventure Mode
			transform.Find ("PlayTutorial").GetComponent<Toggle> ().isOn = false;
			transform.Find ("PlayTutorial").GetComponent<Toggle> ().interactable = false;

			//No importance to galaxy size on Adventure Mode
			transform.Find ("GalaxySize").gameObject.SetActive (false);
			transform.Find ("GalaxySizeSlider").gameObject.SetActive (false);
		}

		transform.Find ("BumpDamage").GetComponent<Toggle> ().isOn = false;
		newGameSetup.permadeath = false;
		transform.Find ("Permadeath").GetComponent<Toggle> ().isOn = false;
		// Permadeath can be toggled in mode 1, or in mode 0 once the tutorial is done; mode 2
		// always leaves it locked.
		transform.Find ("Permadeath").GetComponent<Toggle> ().interactable = ((mode == 0 && completedTutorial) || mode == 1);

		spaceShipText.text = Lang.Get (0, 255);

		// Clears the background, ship and crewman widgets so they match the empty perk list and
		// the reset crewMemberID.
		backgroundPerkGO.RemovePerk ();
		startingShipGO.RemoveShip ();
		startingCrewmanGO.RemoveCrewman (true);

		ShowStartingPoints ();
	}
	/// <summary>
	/// When mode is true, removes the perk from each widget whose types include anything other than
	/// Experience; widgets that hold only Experience types are kept.
	/// </summary>
	public void ResetPerks (bool mode)
	{
		if (mode) {
			//Remove painel
			for (int i = 0; i < apcList.Count; i++) {
				bool hasAnotherType = false;
				for (int t = 0; t < apcList [i].types.Length; t++) {
					if (apcList [i].types [t] != PerkType.Experience)
						hasAnotherType = true;
				}

				if (hasAnotherType)
					apcList [i].RemovePerk ();
			}
		}
	}

	/* -------------------------------------------------------------------------------*/
	//Prepares before the game controller selection panel
	public void CallControllerSelection ()
	{
		// An empty name blinks the input field and stops here, before any validation.
		if (charNameText.text == "") {
			StartCoroutine ("BlinkInput");
			return;
		}
		if (!VerifyBasicThings ())
			return;

		// With no joystick connected, the gamepad button is disabled and mode 0 is preselected,
		// which also shows the continue button; otherwise continue stays hidden until
		// SelectControlMode is called.
		if (Input.GetJoystickNames ().Length == 0) {
			//No joystick
			controlSelectionPanel.transform.Find ("BtnGamepad").GetComponent<Button> ().interactable = false;
			SelectControlMode (0);
		} else
			controlSelectionPanel.transform.Find ("BtnGamepad").GetComponent<Button> ().interactable = true;
		
		controlSelectionPanel.SetActive (true);
	}
	/// <summary>
	/// mode is -1, 0 or 1, drawn as the Relaxed, Normal or Hardcore highlight. Difficulty 1 is
	/// refused in game mode 2, and in game mode 0 until the tutorial is done, the same cases that
	/// DifficultyHover reports.
	/// </summary>
	public void SetDifficulty (int mode)
	{
		if (newGameSetup.gameMode == 2 && mode == 1)
			return;
		//Must complete tutorial in Adventure Mode to play in Hardcore
		if (!completedTutorial && newGameSetup.gameMode == 0 && mode == 1)
			return;

		//Apply
		newGameSetup.difficulty = mode;

		bgRelaxed.SetActive (mode == -1);
		bgNormal.SetActive (mode == 0);
		bgHardcore.SetActive (mode == 1);

		ShowStartingPoints ();

		//Sound
		SoundSys.PlaySound (7, false);
	}
	public void SetPermadeath ()
	{
		// Only switching permadeath on is blocked; switching it off always goes through. The &
		// operators evaluate both sides, but the result is the same as with &&.
		bool onoff = !newGameSetup.permadeath;

		if (newGameSetup.gameMode == 2 & onoff)
			return;
		if ((!completedTutorial && newGameSetup.gameMode == 0) & onoff)
			return;
		
		//Apply
		newGameSetup.permadeath = onoff;
		transform.Find ("Permadeath").GetComponent<Toggle> ().isOn = onoff;
		
		ShowStartingPoints ();
		
		//Sound
		SoundSys.PlaySound (7, false);
	}

	//On the final selection panel
	public void SelectControlMode (int mode)
	{
		// aimMode 0 selects the first highlight and note; every other value selects the second
		// pair.
		newGameSetup.aimMode = mode;

		if (mode == 0) {
			selBG1.SetActive (true);
			selBG2.SetActive (false);
			textObs1.SetActive (true);
			textObs2.SetActive (false);
		} else {
			selBG1.SetActive (false);
			selBG2.SetActive (true);
			textObs1.SetActive (false);
			textObs2.SetActive (true);
		}
		btnContinue.SetActive (true);
	}
	//On the final selection panel
	public void SelectSteerMode (int mode)
	{
		newGameSetup.steerMode = mode;
	}

	//When button is clicked
	public void CreateGame ()
	{
		//Determine things
		newGameSetup.charName = charNameText.text;

		// Bump damage and permadeath are read again from the toggles here, so the toggle state is
		// what the new game gets.
		newGameSetup.bumpDamage = (transform.Find ("BumpDamage").GetComponent<Toggle> ().isOn) ? 0.4f : 0f;
		newGameSetup.permadeath = transform.Find ("Permadeath").GetComponent<Toggle> ().isOn;
		newGameSetup.levelUnlocks = true;
		newGameSetup.perkUnlocks = true;

		// The setup takes the current list object. selectedPerks is then pointed at a new list
		// before the widgets are cleared, so removals made through the static field can't reach
		// the list already handed over.
		newGameSetup.startingPerks = selectedPerks;
		DefineStartQuest (newGameSetup.startingPerks);

		//Clear perks
		selectedPerks = new List<Perk> ();
		for (int i = 0; i < apcList.Count; i++) {
			apcList [i].RemovePerk ();
		}
		apcList.Clear ();

		//Start the game!
		transform.parent.GetComponent<MenuControl> ().NewGame (newGameSetup);
	}
	public void SetGalaxySize (float newSize)
	{
		// The slider value is truncated to an int, so 14.9 becomes 14.
		newGameSetup.galaxySize = (int)newSize;
		UpdateGalaxySizeOnSlider ();
	}
	void UpdateGalaxySizeOnSlider ()
	{
		// Picks the label band for the size, for example 15 falls in the 14–18 band. At 31 or
		// more, only a neutral-coloured label is shown, without the number.
		int v = newGameSetup.galaxySize;
		string str = "";
		if (v <= 9) {
			str = v + (" - " + Lang.Get (0, 302));
		}
		if (v >= 10 && v <= 13) {
			str = v + (" - " + Lang.Get (0, 303));
		}
		if (v >= 14 && v <= 18) {
			str = v + (" - " + Lang.Get (0, 304));
		}
		if (v >= 19 && v <= 24) {
			str = v + (" - " + Lang.Get (0, 305));
		}
		if (v >= 25 && v <= 30) {
			str = v + (" - " + Lang.Get (0, 306));
		}
		if (v >= 31) {
			str = ColorSys.neutral + Lang.Get (0, 307) + "</color>";
		}
		transform.Find ("GalaxySize").GetComponent<Text> ().text = Lang.Get (0, 301, str);
	}

	/* -------------------------------------------------------------------------------*/
	//Selects the perks, to be added in the list
	public bool AddPerk (Perk perk)
	{
		//Verify if the perk is already selected
		if (selectedPerks.Contains (perk))
			return false;

		selectedPerks.Add (perk);

		SortPerks ();

		ShowStartingPoints ();

		return true;
	}

	//Sorts the selected perks by type
	private void SortPerks ()
	{
		//No need to sort
		if (selectedPerks.Count < 2)
			return;

		//SortPerks
		Perk p;
		// An in-place exchange sort by ascending type. Equal types can end up in a different
		// relative order.
		for (int i = 0; i < selectedPerks.Count - 1; i++)
			for (int j = i + 1; j < selectedPerks.Count; j++) {
				if (selectedPerks [i].type > selectedPerks [j].type) {
					p = selectedPerks [j];
					selectedPerks [j] = selectedPerks [i];
					selectedPerks [i] = p;
				}
			}
	}
	//Validates if there is at least a background
	bool VerifyBasicThings ()
	{
		// Credits are recomputed from scratch on every call, then summed from all selected perks;
		// a negative total is clamped to 0 below.
		newGameSetup.startingCredits = 0;

		bool bkFound = false;
		for (int i = 0; i < selectedPerks.Count; i++) {
			
			//Starting credits
			newGameSetup.startingCredits += selectedPerks [i].startingCredits;

			if (selectedPerks [i].type == PerkType.Background)
				bkFound = true;
		}
		if (!bkFound) {
			
			//Add the adventurer while the tutorial is mandatory
			if (!transform.Find ("PlayTutorial").GetComponent<Toggle> ().interactable) {
				AddPerk (PerkDB.Get (0));
				newGameSetup.startingCredits += 100;
			} else {
				menuInfoPanel.ShowError (Lang.Get (6, 62));
				return false;
			}
		}
		//Avoid negative
		if (newGameSetup.startingCredits < 0)
			newGameSetup.startingCredits = 0;

		//Default spaceship if none is selected
		if (newGameSetup.shipID == 0 && !SetStartingShip (53))
			return false;

		if (!ValidateMaxShipSize (newGameSetup.shipID))
			return false;

		if (!ValidateSpecialCrewman ())
			return false;

		return true;
	}

	/// <summary>
	/// Builds the budget from difficulty and permadeath bonuses plus all perk values. For example,
	/// Relaxed (+5) with permadeath (+1), perks worth -3, a ship with class 3 and rarity 2 (-(2+1)
	/// = -3) and a special crewman (-2) gives -2. Per-category totals are kept in the fields for
	/// display.
	/// </summary>
	int CalculateTotalStartingPoints ()
	{
		//Start
		startingPoints = (newGameSetup.difficulty == -1) ? 5 : ((newGameSetup.difficulty == 1) ? 2 : 0);
		startingPoints += (newGameSetup.permadeath == true) ? 1 : 0;

		//Clear
		backgroundPoints = 0;
		experiencePoints = 0;
		spaceshipPoints = 0;
		otherPerksPoints = 0;
		crewmanPoints = 0;
		//Perks
		for (int i = 0; i < selectedPerks.Count; i++) {
			
			startingPoints += selectedPerks [i].startingPoints;

			if (selectedPerks [i].type == PerkType.Background) {
				backgroundPoints += selectedPerks [i].startingPoints;
			}
			if (selectedPerks [i].type == PerkType.Experience) {
				experiencePoints += selectedPerks [i].startingPoints;
			}
			// Feat and Karma perks share the "other perks" total; perk types not checked here
			// still count toward startingPoints.
			if (selectedPerks [i].type == PerkType.Feat || selectedPerks [i].type == PerkType.Karma) {
				otherPerksPoints += selectedPerks [i].startingPoints;
			}
		}
		//Spaceship
		if (newGameSetup.shipID > 0) {
			//Calculate shipSize
			ShipModelData data = ShipDB.GetModel (newGameSetup.shipID);
			// spaceshipPoints was zeroed above, so it ends up as the negative sum of class and
			// rarity, each minus one.
			spaceshipPoints -= (int)data.shipClass - 1 + (int)data.rarity - 1;
			startingPoints += spaceshipPoints;
		}
		//Special crewman
		if (newGameSetup.crewMemberID != -1) {
			crewmanPoints = -2;
			startingPoints += crewmanPoints;
		}

		return startingPoints;
	}
	bool ValidateMaxShipSize (int shipID)
	{
		//Validate and add the validation result to the points
		CalculateTotalStartingPoints ();
		// A negative total after recomputing blocks the game and shows an error.
		if (startingPoints < 0) {
			menuInfoPanel.ShowError (Lang.Get (0, 420));
			return false;
		}
		return true;
	}
	//Checks forbidden perks
	bool ValidateSpecialCrewman ()
	{
		//Gets the special crewman
		CrewMember crewManSpecial = CrewDB.GetPredefinedCrewMember (newGameSetup.crewMemberID);
		//Verifies if this crewman has forbidden perks
		if (crewManSpecial != null && crewManSpecial.forbiddenPerks != null)
			for (int i = 0; i < crewManSpecial.forbiddenPerks.Length; i++) {
				//Search each perk.. if found then don't allow to go on
				if (selectedPerks.Find (p => p.id == crewManSpecial.forbiddenPerks [i]) != null) {
					string fPName = ColorSys.silver + "<b>" + PerkDB.Get (crewManSpecial.forbiddenPerks [i]).Name () + "</b></color>";
					menuInfoPanel.ShowError (Lang.Get (6, 117, fPName, "<b>" + crewManSpecial.GetNameModified (18, false) + "</b>"));
					return false;
				}
			}

		return true;
	}

	//Only shows the starting points, instead of adding to the StartingPoints parameter
	public void ShowStartingPoints ()
	{
		CalculateTotalStartingPoints ();

		// Colour rule for every category: negative is infoNeg, positive is infoPos with a "+"
		// prefix, zero is silver. The overall total below gets no "+".
		string col = (backgroundPoints < 0) ? ColorSys.infoNeg : ((backgroundPoints > 0) ? ColorSys.infoPos + "+" : ColorSys.silver);
		backgroundText.text = Lang.Get (0, 253) + " (<b>" + col + backgroundPoints + "</color></b>)";
		col = (experiencePoints < 0) ? ColorSys.infoNeg : ((experiencePoints > 0) ? ColorSys.infoPos + "+" : ColorSys.silver);
		experienceText.text = Lang.Get (0, 254) + " (<b>" + col + experiencePoints + "</color></b>)";
		col = (spaceshipPoints < 0) ? ColorSys.infoNeg : ((spaceshipPoints > 0) ? ColorSys.infoPos + "+" : ColorSys.silver);
		spaceShipText.text = Lang.Get (0, 255) + " (<b>" + col + spaceshipPoints + "</color></b>)";
		col = (otherPerksPoints < 0) ? ColorSys.infoNeg : ((otherPerksPoints > 0) ? ColorSys.infoPos + "+" : ColorSys.silver);
		otherPerksText.text = Lang.Get (0, 259) + " (<b>" + col + otherPerksPoints + "</color></b>)";
		col = (crewmanPoints < 0) ? ColorSys.infoNeg : ((crewmanPoints > 0) ? ColorSys.infoPos + "+" : ColorSys.silver);
		crewmanText.text = Lang.Get (23, 40) + " (<b>" + col + crewmanPoints + "</color></b>)";
		col = (startingPoints < 0) ? ColorSys.infoNeg : ((startingPoints > 0) ? ColorSys.infoPos : ColorSys.silver);
		startingPointsText.text = Lang.Get (0, 419, col + "<b>" + startingPoints + "</b></color>");
	}
	/// <summary>
	/// Both setters always return true; they exist to store the id and refresh the point display in
	/// one step.
	/// </summary>
	public bool SetStartingShip (int shipID)
	{
		newGameSetup.shipID = shipID;
		ShowStartingPoints ();
		return true;
	}
	public bool SetStartingCrewman (int crewMemberID)
	{
		newGameSetup.crewMemberID = crewMemberID;
		ShowStartingPoints ();
		return true;
	}


	//Discovers the starting background perk
	int GetStartingBackgroundPerk ()
	{
		// Returns the id of the first Background perk in the list, or -1 when there is none.
		for (int i = 0; i < selectedPerks.Count; i++) {
			if (selectedPerks [i].type == PerkType.Background) {
				return selectedPerks [i].id;
			}
		}
		return -1;
	}
	//Discovers the initial Quest
	void DefineStartQuest (List<Perk> perks)
	{
		// Quest 100 is used while the tutorial toggle is on. Otherwise the default is 0, and
		// background perks 0, 6 and 7 select their own start quests.
		newGameSetup.startQuestCode = 100;

		//If first mission then start from scratch. Otherwise only using the Tutorial Mission
		if (!transform.Find ("PlayTutorial").GetComponent<Toggle> ().isOn) {
			newGameSetup.startQuestCode = 0;

			int bgPerk = GetStartingBackgroundPerk ();
			if (bgPerk == 0) {
				newGameSetup.startQuestCode = 135;
			}
			if (bgPerk == 6) {
				newGameSetup.startQuestCode = 1201;
			}
			if (bgPerk == 7) {
				newGameSetup.startQuestCode = 1001;
			}
		}
	}

	/* -------------------------------------------------------------------------------*/
	//Tooltip for Difficulty settings
	public void DifficultyHover (int mode)
	{
		// The text key steps by two per mode: -1 gives 316, 0 gives 318 and 1 gives 320.
		string str = Lang.Get (0, 318 + (mode * 2), ColorSys.infoPos, ColorSys.infoNeg);
		string plusminus = "";
		if (mode == 1/*Hardcore*/) {
			//Additional
			plusminus = "\n" + ColorSys.neutral + "- " + Lang.Get (6, 105) + "</color>";
			plusminus += "\n" + ColorSys.infoNeg + "- " + Lang.Get (6, 79) + "</color>";
			//Plus
			plusminus += "\n" + ColorSys.infoPos + "- " + Lang.Get (0, 419, "<b>+2</b>") + "</color>";
		}
		if (mode == -1/*Relaxed*/) {
			plusminus += "\n" + ColorSys.infoPos + "- " + Lang.Get (0, 419, "<b>+5</b>") + "</color>";
		}
		str = "<size=14>" + str + plusminus + "\n</size>";

		// For Hardcore, the whole tooltip is replaced by a lock message in the same cases where
		// SetDifficulty refuses the change.
		if (mode == 1/*Hardcore*/) {
			if (newGameSetup.gameMode == 2/*Hardcore mode*/) {
				str = "<size=16>" + ColorSys.infoText2 + Lang.Get (6, 103, Lang.Get (0, 373)) + "</color></size>\n";
			}
			if (newGameSetup.gameMode == 0/*Adventure mode*/ && !completedTutorial) {
				str = "<size=16>" + ColorSys.infoText2 + Lang.Get (6, 104) + "</color></size>\n";
			}
		}

		ActivateTooltip (str);
	}
	public void PermadeathHover ()
	{
		string str = Lang.Get (0, 346, ColorSys.infoPos, ColorSys.infoNeg);
		//Plus
		str += "\n" + ColorSys.infoPos + "- " + Lang.Get (0, 419, "<b>+1</b>") + "</color>";
		str = "<size=14>" + str + "\n</size>";

		// These lock messages match the cases where SetPermadeath refuses to switch permadeath on.
		if (newGameSetup.gameMode == 2/*Hardcore mode*/) {
			str = "<size=16>" + ColorSys.infoText2 + Lang.Get (6, 103, Lang.Get (0, 373)) + "</color></size>\n";
		}
		if (newGameSetup.gameMode == 0/*Adventure mode*/ && !completedTutorial) {
			str = "<size=16>" + ColorSys.infoText2 + Lang.Get (6, 104) + "</color></size>\n";
		}

		ActivateTooltip (str);
	}
	void ActivateTooltip (string str)
	{
		// Clears any image and extras left by an earlier tooltip before showing plain text.
		tooltip.sprite = null;
		tooltip.showExtras = false;
		tooltip.showImageText = false;
		tooltip.ShowItem (str, false, false);
	}
	public void DeactivateTooltip ()
	{
		if (tooltip != null)
			tooltip.gameObject.SetActive (false);
	}

	//Blinks a little bit when user cannot press next (because it didn't insert the name)
	IEnumerator BlinkInput ()
	{
		// Three hide-and-show cycles of 0.05 s each, about 0.3 s in total, ending with the
		// background visible.
		for (int i = 0; i < 3; i++) {
			charNameBG.gameObject.SetActive (false);
			yield return new WaitForSeconds (0.05f);
			charNameBG.gameObject.SetActive (true);
			yield return new WaitForSeconds (0.05f);
		}
		charNameBG.enabled = true;
	}

	/* -------------------------------------------------------------------------------*/
	public void Open (int mode)
	{
		// The screen is activated before PrepareNewGame so its UI children are live when they are
		// reset.
		gameObject.SetActive (true);
		menuPanel.SetActive (false);

		PrepareNewGame (mode);
	}
	public void Close ()
	{		
		//Clear perks
		for (int i = 0; i < apcList.Count; i++) {
			apcList [i].RemovePerk ();
		}
		apcList.Clear ();

		//Return to Start
		gameObject.SetActive (false);
		menuPanel.SetActive (true);

		PerkDB.ClosePanelOnly ();
	}
	public void ClosePerksPanel ()
	{
		PerkDB.ClosePanelOnly ();
	}
}
