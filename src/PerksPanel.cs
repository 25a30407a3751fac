/*
 * Fills a grid of reusable PerkControl slots with perks, unlocked starting ships or unlocked crew
 * members, and routes a slot's pick back to the control that opened the panel. Each Show method
 * reuses existing children, instantiates perkGO for any shortfall, hides leftovers and resizes the
 * panel. The Open methods fill the panel, activate it and hide the main menu panel; showOnly
 * decides whether picks are accepted and whether Close brings the main menu back. A successful
 * pick hands the choice to the stored AddPerkControl, StartingShipControl or StartingCrewControl
 * and closes the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PerksPanel : MonoBehaviour {
	public GameObject perkGO;

	/// <summary>
	/// Set in the inspector or by ShowCharPerks. When false, Validate looks up the main menu panel
	/// two levels up.
	/// </summary>
	public bool inGame;
	private Transform panel;
	private GameObject mainMenuPanel;
	/// <summary>
	/// True for the browse-all view, where picks are refused and Close restores the main menu.
	/// </summary>
	private bool showOnly;
	private AddPerkControl apc;
	private StartingShipControl ssc;
	private StartingCrewControl scc;
	private Text title;

	/// <summary>
	/// Finds the child references again on every call.
	/// </summary>
	private void Validate()
	{
		panel = transform.Find ("Panel");
		title = transform.Find ("Title").GetComponent<Text> ();
		if (!inGame) {
			mainMenuPanel = transform.parent.parent.Find ("Panel").gameObject;
		}
	}

	private void ShowPerks(PerkType[] requestType, AddPerkControl apc, bool justUnlocked)
	{
		Validate ();

		int n = PerkDB.totalPerks;
		int ind = 0;
		for (int j = 0; j < n; j++) {
			Perk perk = PerkDB.GetByIndex (j);
			// A null request lists every perk; otherwise only perks of the requested types that
			// aren't already among the new game's selected perks.
			if (requestType == null || IsPerkTypeInList(perk.type, requestType)) {
				if (requestType == null || !PerkAlreadySelected(perk)) { //se a requisacao for para pegar Perks da galaxia e o perk ja foi selecionado, ele nao entra
					if (ind >= panel.childCount) {
						Instantiate (perkGO, panel);
					}

					// Slots get no AddPerkControl; picks reach apc through this panel.
					panel.GetChild (ind).GetComponent<PerkControl> ().Setup (perk, this, null, justUnlocked, null);
					panel.GetChild (ind).gameObject.SetActive (true);
					ind++;
				}
			}
		}

		AdjustPanelSize (ind);
		// Hides reused slots beyond the ones filled this time.
		for (; ind < panel.childCount; ind++) {
			panel.GetChild (ind).gameObject.SetActive (false);
		}
		title.text = GetTitle (requestType);
	}

	/// <summary>
	/// Height is 172 plus 76 per row, with (count-1)/10 rows and at least one. E.g. 25 items give 2
	/// rows and a height of 324. Any count from 0 to 20 gives 248, since integer division truncates
	/// -1/10 to 0.
	/// </summary>
	private void AdjustPanelSize(int count)
	{
		int lineCount = ((count - 1) / 10);
		if (lineCount < 1) {
			lineCount = 1;
		}
		Vector2 size = new Vector2 (GetComponent<RectTransform>().sizeDelta.x, 172 + (lineCount * 76));
		GetComponent<RectTransform>().sizeDelta = size;
	}

	private string GetTitle(PerkType[] requestType)
	{
		// The first Background or Experience entry picks the title; other lists get the generic
		// title.
		if (requestType != null) {
			for (int j = 0; j < requestType.Length; j++) {
				if (requestType[j] == PerkType.Background) {
					return Lang.Get (0, 253);
				} else if (requestType[j] == PerkType.Experience) {
					return Lang.Get (0, 254);
				}
			}
		} else {
			return Lang.Get (0, 251);
		}
		return Lang.Get (0, 259);
	}

	/// <summary>
	/// Shows the player character's perks in game. The slots get no panel, so they can't be
	/// clicked, and the panel isn't resized.
	/// </summary>
	public void ShowCharPerks()
	{
		inGame = true;
		Validate ();

		if (PChar.Char.perks == null) {
			return;
		}

		int n = PChar.Char.perks.Count;
		int ind = 0;
		for (int j = 0; j < n; j++) {
			// Stored perk ids are looked up in PerkDB each time.
			Perk perk = PerkDB.Get (PChar.Char.perks [j].perkID);
			if (ind >= panel.childCount) {
				Instantiate (perkGO, panel);
			}

			panel.GetChild (ind).GetComponent<PerkControl> ().Setup (perk, null, null, true, PChar.Char.perks [j]);
			panel.GetChild (ind).gameObject.SetActive (true);
			ind++;
		}
		for (; ind < panel.childCount; ind++) {
			panel.GetChild (ind).gameObject.SetActive (false);
		}
	}

	private void ShowShips(StartingShipControl startingShipControl)
	{
		Validate ();

		// Kept so PickShip can hand the chosen id back.
		ssc = startingShipControl;

		List<int> unlockedShips = GenData.GetUnlockedShips ();
		int n = unlockedShips.Count;
		int ind = 0;
		for (int j = 0; j < n; j++) {
			ShipModelData shipModel = ShipDB.GetModel (unlockedShips[j]);
			if (ind >= panel.childCount) {
				Instantiate (perkGO, panel);
			}

			panel.GetChild (ind).GetComponent<PerkControl> ().SetupShip (shipModel, this);
			panel.GetChild (ind).gameObject.SetActive (true);
			ind++;
		}

		AdjustPanelSize (ind);
		for (; ind < panel.childCount; ind++) {
			panel.GetChild (ind).gameObject.SetActive (false);
		}
		title.text = Lang.Get (0, 269);
	}

	private void ShowCrewMembers(StartingCrewControl startingCrewControl)
	{
		Validate ();

		scc = startingCrewControl;

		List<int> unlockedCM = GenData.GetUnlockedCrewMembers ();
		int n = unlockedCM.Count;
		int ind = 0;
		for (int j = 0; j < n; j++) {
			CrewMember crewMember = CrewDB.GetPredefinedCrewMember (unlockedCM[j]);
			if (ind >= panel.childCount) {
				Instantiate (perkGO, panel);
			}

			panel.GetChild (ind).GetComponent<PerkControl> ().SetupCrewman (crewMember, this);
			panel.GetChild (ind).gameObject.SetActive (true);
			ind++;
		}

		AdjustPanelSize (ind);
		for (; ind < panel.childCount; ind++) {
			panel.GetChild (ind).gameObject.SetActive (false);
		}
		title.text = Lang.Get (23, 159);
	}

	private bool PerkAlreadySelected(Perk perk)
	{
		return NewGameSetupControl.selectedPerks != null && NewGameSetupControl.selectedPerks.Contains(perk);
	}


	/// <summary>
	/// Returns false and keeps the panel open in browse mode or when apc rejects the perk. With no
	/// apc, a pick just closes the panel.
	/// </summary>
	public bool PickPerk(Perk perk)
	{
		if (showOnly) {
			return false;
		}
		if (apc != null) {
			if (!apc.AddPerk (perk)) {
				return false;
			}

		}
		Close ();
		return true;
	}

	public bool PickShip(int shipID)
	{
		if (showOnly) {
			return false;
		}
		if (ssc != null) {
			if (!ssc.AddShip(shipID)) {
				return false;
			}

		}
		Close ();
		return true;
	}

	public bool PickCrewman(int crewMemberID)
	{
		if (showOnly) {
			return false;
		}
		if (scc != null) {
			if (!scc.AddCrewman (crewMemberID)) {
				return false;
			}

		}
		Close ();
		return true;
	}



	private bool IsPerkTypeInList(PerkType type, PerkType[] list)
	{
		for (int j = 0; j < list.Length; j++) {
			if (list [j] == type) {
				return true;
			}
		}
		return false;
	}

	public void Open(PerkType[] requestType, AddPerkControl newApc, bool justUnlocked)
	{
		ShowPerks (requestType, apc, justUnlocked);

		this.gameObject.SetActive (true);
		mainMenuPanel.SetActive (false);
		// A null request opens the browse-only view with no receiver; a typed request sends picks
		// to newApc.
		if (requestType == null) {
			showOnly = true;
			apc = null;
		} else {
			showOnly = false;
			apc = newApc;
		}
	}

	public void OpenShips(StartingShipControl ssc)
	{
		ShowShips (ssc);
		// The panel accepts every ship and crew pick; the receiving control decides.
		showOnly = false;

		this.gameObject.SetActive (true);
		mainMenuPanel.SetActive (false);
	}

	public void OpenCrewMembers(StartingCrewControl scc)
	{
		ShowCrewMembers (scc);
		showOnly = false;

		this.gameObject.SetActive (true);
		mainMenuPanel.SetActive (false);
	}


	public void Close()
	{
		this.gameObject.SetActive (false);
		// The main menu panel comes back only after browse mode outside the game. After a pick, or
		// in game, it stays as it is.
		if (showOnly && !inGame) {
			mainMenuPanel.SetActive (true);
		}
	}

	/// <summary>
	/// Hides the panel without touching the main menu panel.
	/// </summary>
	public void ClosePanelOnly()
	{
		this.gameObject.SetActive (false);
	}
}
