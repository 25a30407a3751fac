/*
 * Runs the ship inventory window. It lists the player's cargo, passengers or fleet ships in
 * reusable slot rows under itemPanel and tracks one selected row. Its button handlers equip, load,
 * unload, stash, sell, scrap, upgrade, jettison or destroy the selected entry through the player's
 * CargoSystem and the global PChar and GameData state. Start must run before any handler, because
 * it caches every UI child and player component by hierarchy name. selectedItem (an index into
 * cs.cargo, or into PChar.Char.mercenaries in fleet mode) and selectedSlot (a row index) are
 * shared by all handlers. After changing the data, most handlers rebuild the rows with LoadItems
 * and then reselect by item keys or by row position.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Rewired;

/// <summary>
/// Per-scene singleton UI controller. A non-null currStation switches it into station mode, which
/// adds station stock and stash sections plus load, unload and sell actions.
/// </summary>
public class Inventory : MonoBehaviour {
	/// <summary>
	/// Row prefab that AddItemSlot clones whenever the list needs more rows than exist. Rows are
	/// reused and hidden afterwards, never destroyed here.
	/// </summary>
	public GameObject Slot;
	/// <summary>
	/// -1 means nothing is selected. Otherwise it indexes cs.cargo in modes 0 and 1 and
	/// PChar.Char.mercenaries in mode 2. RemoveItem and sorting can shift entries, so handlers
	/// reselect after every change.
	/// </summary>
	private int selectedItem = -1;
	/// <summary>
	/// Row under itemPanel. Row 0 is always the space header written by UpdateCargoSpace, so item
	/// rows start at 1.
	/// </summary>
	private int selectedSlot = -1;
	/// <summary>
	/// Set by Open. When false, the ShipInfo panel is not reloaded or switched by equip, refresh or
	/// confirm actions.
	/// </summary>
	private bool updateShipInfo = true;
	
	[HideInInspector]
	public Station currStation;

	/// <summary>
	/// Unseen-entry counters for the three tabs. UpdateNewItemsCount shows them as "+n" badges on
	/// the other tabs, and LoadItems zeroes the counter of the tab being shown.
	/// </summary>
	public int newItemCount;
	public int newCrewCount;
	public int newFleetCount;
	
	/// <summary>
	/// Assigned in Awake so that other scripts can reach the window before its Start has run.
	/// </summary>
	public static Inventory instance;
	private GameObject invGO;
	private GameObject btnEquip, btnLoad, btnLoadX, btnLoadAll, btnDestroy, btnDestroyAll;
	private GameObject btnUpgradeItem, btnScrapItem, btnJettison, btnJettisonX, btnAddToFleet, btnRename;
	private GameObject btnStashMaterials;
	private Transform itemPanel, btnCargo, btnPassengers, btnFleet;
	/// <summary>
	/// True exactly when a station was passed in through Open mode 2.
	/// </summary>
	public bool inStation {
		get { return currStation != null; }
	}
	/// <summary>
	/// Stays false until Start has found InventoryUI; after that it follows the panel's active
	/// state.
	/// </summary>
	public bool isOpen {
		get { return invGO != null && invGO.activeSelf; }
	}
	private GameObject Player;
	private GameObject confirmPanel;
	private PlayerControl pc;
	private SpaceShip ss;
	private Tooltip tooltip, tooltip2;
	private CargoSystem cs;
	private GameObject sellPanel;
	private Market marketComponent;
	private InfoPanelControl ipc;
	private PlayerUIControl puc;
	private ShipInfo shipInfo;
	private WeaponCrafting weaponCrafting;
	
	/// <summary>
	/// One-shot flag. Confirm sets it so that the next SellCargoItem on a ship goes ahead instead
	/// of reopening the confirm dialog, and SellCargoItem clears it when it is used.
	/// </summary>
	private bool shipSellConfirm;
	/// <summary>
	/// Which action Confirm runs: 1 discards a ship entry, 2 removes all items through ShipInfo, 3
	/// takes a ship out of the fleet; 0 after the dialog is cancelled.
	/// </summary>
	private int confirmDialogMode;

	private Player pControl;
	/// <summary>
	/// Active tab: 0 lists cargo except type 5, 1 lists only type-5 entries (the passengers tab), 2
	/// lists fleet ships. Only SwitchCargoMode changes it, and it starts at 0.
	/// </summary>
	private int cargoMode;

	void Awake ()
	{
		// Done in Awake rather than Start so the static reference exists before any other
		// component's Start asks for it.
		instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		// Every lookup below goes by child name or tag. Renaming a node in the hierarchy makes
		// Find return null and throws here, which leaves the window without its references.
		invGO = transform.Find ("InventoryUI").gameObject;

		//Tabs
		btnCargo = invGO.transform.Find ("Selection").Find ("BtnCargo");
		btnPassengers = invGO.transform.Find ("Selection").Find ("BtnPassengers");
		btnFleet = invGO.transform.Find ("Selection").Find ("BtnFleet");
		//Item action buttons
		btnEquip = invGO.transform.Find ("BtnEquip").gameObject;
		btnLoad = invGO.transform.Find ("BtnLoad").gameObject;
		btnLoadX = invGO.transform.Find ("BtnLoadX").gameObject;
		btnLoadAll = invGO.transform.Find ("BtnLoadAll").gameObject;
		btnStashMaterials = invGO.transform.Find ("BtnStashMaterials").gameObject;
		btnDestroy = invGO.transform.Find ("BtnDestroy").gameObject;
		btnDestroyAll = invGO.transform.Find ("BtnDestroyAll").gameObject;
		btnAddToFleet = invGO.transform.Find ("BtnAddToFleet").gameObject;
		btnRename = invGO.transform.Find ("BtnRename").gameObject;
		btnUpgradeItem = invGO.transform.Find ("BtnUpgrade").gameObject;
		btnScrapItem = invGO.transform.Find ("BtnScrap").gameObject;
		btnJettison = invGO.transform.Find ("BtnJettison").gameObject;
		btnJettisonX = invGO.transform.Find ("BtnJettisonX").gameObject;
		itemPanel = invGO.transform.Find ("ScrollView").Find ("Panel");
		ipc = GameObject.FindGameObjectWithTag ("InfoPanel").GetComponent<InfoPanelControl> ();
		puc = ipc.transform.parent.Find ("PlayerUI").GetComponent<PlayerUIControl> ();
		// Picks the Market by child position 2 of StationDocking, so reordering that node's
		// children breaks the lookup.
		marketComponent = transform.parent.Find ("StationDocking").GetChild (2).GetComponent<Market> ();
		tooltip = transform.parent.Find ("Tooltip").GetComponent<Tooltip> ();
		tooltip2 = transform.parent.Find ("Tooltip2").GetComponent<Tooltip> ();
		weaponCrafting = transform.parent.Find ("StationDocking").Find ("CraftingPanel").GetComponent<WeaponCrafting> ();
		Player = GameObject.FindGameObjectWithTag ("Player");
		shipInfo = transform.GetComponent<ShipInfo> ();
		pc = Player.GetComponent<PlayerControl> ();
		ss = Player.GetComponent<SpaceShip> ();
		cs = Player.GetComponent<CargoSystem> ();
		confirmPanel = transform.Find ("ConfirmPanel").gameObject;
		// Both panels start hidden; SelectItem shows the sell panel only when a sellable entry is
		// selected in a station.
		confirmPanel.SetActive (false);
		sellPanel = invGO.transform.Find ("SellPanel").gameObject;
		sellPanel.SetActive (false);
		
		// Rewired player 0.
		pControl = ReInput.players.GetPlayer (0);

		// The window starts closed and outside any station; Open sets both again.
		invGO.SetActive (false);
		currStation = null;
	}
	
	/// <summary>
	/// Rebuilds the list only while the window is visible. resetScreen clears the selection first.
	/// alsoUpdateShipInfo additionally reloads ShipInfo, but only if updateShipInfo was left on by
	/// Open. Closed windows ignore the call entirely.
	/// </summary>
	public void RefreshIfOpen (CargoItem ci, bool resetScreen = false, bool alsoUpdateShipInfo = false) {
		if (isOpen) {
			if (resetScreen)
				ResetScreen ();
			LoadItems ();
			if (updateShipInfo && alsoUpdateShipInfo) {
				shipInfo.ShowShipInfo (true);
				shipInfo.LoadData (false);
			}
			// Reselection by type, ID, rarity and station only makes sense for cargo rows, so it
			// is skipped in fleet mode and when no item is passed.
			if (cargoMode < 2 && ci != null)
				TryToSelectItem (ci.itemType, ci.itemID, ci.rarity, ci.stockStationID);
		}
	}
	
	/// <summary>
	/// Returns the selected CargoItem itself, not an index, or null when nothing is selected. It is
	/// only valid in cargo modes, since in fleet mode selectedItem points into the mercenaries
	/// list.
	/// </summary>
	public CargoItem GetSelectedItemIndex () {
		if (selectedItem != -1)
			return cs.cargo [selectedItem];
		else
			return null;
	}

	/// <summary>
	/// Selects a row and decides which action buttons, labels and sell prices apply to it.
	/// itemIndex and slotIndex of -2 reuse the current selection, which lets callers refresh the
	/// buttons in place. allowAutoActions enables the Shift-click shortcuts at the end.
	/// </summary>
	public void SelectItem (int itemIndex, int slotIndex, bool allowAutoActions) {
		confirmPanel.SetActive (false);
		AssignCaptainDialog.inst.Close ();

		if (itemIndex == -2) { //for numbers
			itemIndex = selectedItem;
		}
		if (slotIndex == -2) { //for numbers
			slotIndex = selectedSlot;
		}

		// Clearing first hides every action button and resets selectedItem. The code below only
		// switches on the buttons that apply, so any button it leaves alone stays hidden.
		DeselectItems ();

		// An index of -1, or a cargo index past the end of the list, leaves everything deselected.
		// Fleet indexes are not bounds-checked here.
		if (itemIndex == -1 || (cargoMode < 2 && itemIndex >= cs.cargo.Count)) {
			return;
		}

		int iCategory = 0;
		// iCategory stays 0 in fleet mode, so none of the item-category branches below fire for
		// fleet rows.
		if (cargoMode <= 1)
			iCategory = cs.cargo [itemIndex].itemType;

		// Outside a station with difficulty 1, equip actions are blocked; the exceptions are
		// applied further down.
		bool isAvToShop = inStation || GameData.data.difficulty != 1;
		// Entries with a negative itemID get no buttons at all. Fleet mode takes the separate
		// branch below.
		if (cargoMode < 2 && cs.cargo [itemIndex].itemID >= 0) {
			btnDestroy.SetActive (true);
			btnDestroyAll.SetActive (true);
			btnJettison.SetActive (true);
			btnJettisonX.SetActive (true);

			// The sell panel appears only while docked, and never for type-5 entries, which are
			// released through DestroyCargoItem instead.
			if (currStation != null && cs.cargo [itemIndex].itemType != 5) {
				CargoItem ci = cs.cargo [itemIndex];
				ShipModelData smd = ss.stats.modelData;
				GenericCargoItem gci = new GenericCargoItem (ci.itemType, ci.itemID, ci.rarity, currStation.market, smd, null, ci.extraData);
				// A unit price of -1 from GenericCargoItem means this station's market does not
				// buy the item.
				bool ssSelling = (gci.unitPrice != -1);
				// For a ship entry, the value of its stored loadout equipment is added before the
				// trade modifier, so the modifier also scales the equipment value.
				if (iCategory == 4)
					gci.unitPrice += cs.cargo [itemIndex].GetShipLoadout ().GetEquipmentValue (currStation);
				gci.unitPrice = MarketSystem.GetTradeModifier (gci.unitPrice, ci.itemType, ci.itemID, true, currStation.factionIndex, ss);
				int qnt = cs.cargo [itemIndex].qnt;
				//Sell All
				sellPanel.transform.Find ("ButtonSellAll").GetComponent<Button> ().gameObject.SetActive (false);
				sellPanel.transform.Find ("TextSellAll").GetComponent<Text> ().text = "";
				sellPanel.transform.Find ("PriceSellAll").GetComponent<Text> ().text = "";
				if (ssSelling) {
					int marketInsightID = -1;
					// For type-3 items with marketInsight equal to 1, the price is formatted with
					// GetSimplePriceString3 and the item ID instead of the plain string.
					if (ci.itemType == 3 && PChar.Char.marketInsight == 1)
						marketInsightID = ci.itemID;
					//Sell
					sellPanel.transform.Find ("ButtonSell").GetComponent<Button> ().interactable = true;
					sellPanel.transform.Find ("ButtonSellX").GetComponent<Button> ().interactable = true;
					if (marketInsightID >= 0) {
						sellPanel.transform.Find ("PriceSell").GetComponent<Text> ().text = MarketSystem.GetSimplePriceString3 (gci.unitPrice, marketInsightID);
					} else {
						sellPanel.transform.Find ("PriceSell").GetComponent<Text> ().text = MarketSystem.GetSimplePriceString (gci.unitPrice);
					}
					if (qnt > 1) {
						sellPanel.transform.Find ("ButtonSellAll").GetComponent<Button> ().gameObject.SetActive (true);
						sellPanel.transform.Find ("TextSellAll").GetComponent<Text> ().text = Lang.Get (0, 166);
						// Shows the whole stack's value. For example, a unit price of 120 with qnt
						// 4 shows 480.
						sellPanel.transform.Find ("PriceSellAll").GetComponent<Text> ().text = MarketSystem.GetSimplePriceString (gci.unitPrice * qnt);
					}
				} else {
					//Not Sell
					sellPanel.transform.Find ("ButtonSell").GetComponent<Button> ().interactable = false;
					sellPanel.transform.Find ("ButtonSellX").GetComponent<Button> ().interactable = false;
					sellPanel.transform.Find ("PriceSell").GetComponent<Text> ().text = Lang.Get (0, 167);
				}
				sellPanel.SetActive (true);
			} else {
				sellPanel.SetActive (false);
			}
			if (iCategory == 1) {
				CargoItem ci = cs.cargo [itemIndex];
				weaponCrafting.SetWeaponCompareText (ci.itemID, ci.rarity);
			}
			// Categories 0 to 2 and 5 get Equip and Scrap buttons. Type-2 items with IDs 94 to 96
			// get no Equip button, and type 5 gets a different Equip label.
			if (iCategory <= 2 || iCategory == 5) {
				if (iCategory == 2 && cs.cargo [itemIndex].itemID >= 94 && cs.cargo [itemIndex].itemID <= 96) {
					btnEquip.SetActive (false);
				} else {
					btnEquip.SetActive (true);
				}
				btnEquip.GetComponentInChildren<Text> ().text = Lang.Get (0, 168);
				if (iCategory == 5)
					btnEquip.GetComponentInChildren<Text> ().text = Lang.Get (23, 58);
				btnScrapItem.SetActive (true);
			}
			bool btnEquipForBlueprint = false;
			// A type-3 item 54 whose extraData carries a genItem is handled as a blueprint. Its
			// Equip button learns the blueprint and is hidden once that blueprint is already at
			// max level.
			if (iCategory == 3 && cs.cargo [itemIndex].itemID == 54 && cs.cargo [itemIndex].extraData != null) {
				GenericCargoItem gci = cs.cargo [itemIndex].extraData.genItem;
				Blueprint bp = null;
				if (gci != null)
					bp = PChar.Char.GetBlueprint (gci.itemType, gci.itemID);
				if (bp == null || !bp.atMaxLevel) {
					btnEquip.SetActive (true);
					btnEquip.GetComponentInChildren<Text> ().text = Lang.Get (5, 368);
					btnEquipForBlueprint = true;
				} else {
					btnEquip.SetActive (false);
				}
			}
			// Ship entries get the swap-ship button only in a station while no fleet ship is being
			// edited. They never get Destroy, and instead get the fleet button, which
			// ButtonFleetPress routes to the captain dialog.
			if (iCategory == 4) {
				if (currStation != null && shipInfo.editingFleetShip == null) {
					btnEquip.SetActive (true);
				}
				btnEquip.GetComponentInChildren<Text> ().text = Lang.Get (0, 169);
				btnAddToFleet.SetActive (true);
				btnAddToFleet.GetComponentInChildren<Text> ().text = Lang.Get (23, 92);
				btnDestroy.SetActive (false);
				btnDestroyAll.SetActive (false);
			}
			// Type 5 always keeps its button and triggers tutorial 43. Otherwise, when shopping is
			// not available, Equip is hidden unless it is the blueprint action.
			if (iCategory == 5) {
				PChar.ShowTutorial (43);
			} else if (!isAvToShop && !btnEquipForBlueprint) {
				btnEquip.SetActive (false);
			}
			// Outside a station nothing can be loaded or unloaded. Type-5 entries also lose Scrap
			// and Destroy there.
			if (currStation == null) {
				btnLoad.SetActive (false);
				btnLoadX.SetActive (false);
				btnLoadAll.SetActive (false);
				if (iCategory == 5) {
					btnScrapItem.SetActive (false);
					btnDestroy.SetActive (false);
					btnDestroyAll.SetActive (false);
				} else {
					btnDestroy.GetComponentInChildren<Text> ().text = Lang.Get (0, 71);
				}
			} else {
				// stockStationID -1 means the entry sits in ship cargo. Any other value (a station
				// ID of 0 or more, or the stash values -2 to -4) means it is stored, so the button
				// loads it into the ship.
				if (cs.cargo [itemIndex].stockStationID >= 0 || cs.cargo [itemIndex].stockStationID <= -2) {
					if (iCategory == 5) {
						btnLoad.GetComponentInChildren<Text> ().text = Lang.Get (23, 76); //Dock
					} else {
						btnLoad.GetComponentInChildren<Text> ().text = Lang.Get (0, 170);
					}
					// The arrow image is rotated +90 for loading and -90 for unloading, so it
					// points the way the transfer goes.
					btnLoad.transform.Find ("Image").GetComponent<RectTransform> ().eulerAngles = new Vector3 (0, 0, 90);
					btnLoadAll.GetComponentInChildren<Text> ().text = Lang.Get (0, 171);
					btnLoadAll.transform.Find ("Image").GetComponent<RectTransform> ().eulerAngles = new Vector3 (0, 0, 90);
				} else {
					if (iCategory == 5) {
						btnLoad.GetComponentInChildren<Text> ().text = Lang.Get (23, 77); //Undock
					} else {
						btnLoad.GetComponentInChildren<Text> ().text = Lang.Get (0, 172);
					}
					btnLoad.transform.Find ("Image").GetComponent<RectTransform> ().eulerAngles = new Vector3 (0, 0, -90);
					btnLoadAll.GetComponentInChildren<Text> ().text = Lang.Get (0, 173);
					btnLoadAll.transform.Find ("Image").GetComponent<RectTransform> ().eulerAngles = new Vector3 (0, 0, -90);
				}

				// Type-5 entries move one at a time, so Load alone is widened to 110 to fill the
				// space left by the hidden Load X and Load All buttons. Other types use width 85
				// beside them.
				if (iCategory == 5) {
					btnLoad.SetActive (true);
					btnLoad.GetComponent<RectTransform> ().sizeDelta = new Vector2 (110, 30);
					btnLoadX.SetActive (false);
					btnLoadAll.SetActive (false);
					btnScrapItem.SetActive (false);
					btnDestroy.GetComponentInChildren<Text> ().text = Lang.Get (23, 78);
					btnDestroyAll.SetActive (false);
				} else {
					btnLoad.SetActive (true);
					btnLoad.GetComponent<RectTransform> ().sizeDelta = new Vector2 (85, 30);
					btnLoadX.SetActive (true);
					btnLoadAll.SetActive (true);
					btnDestroy.GetComponentInChildren<Text> ().text = Lang.Get (0, 71);
				}
			}
			// Turns on the row's highlight image (the first child of the row's first child);
			// DeselectItems turns all of these off.
			itemPanel.GetChild (slotIndex).GetChild (0).GetChild (0).gameObject.SetActive (true);
			selectedItem = itemIndex;
			selectedSlot = slotIndex;
			// Must come after selectedItem is set, because TierUpgradePossible reads it to find an
			// upgrade material.
			btnUpgradeItem.SetActive (TierUpgradePossible () >= 0);

			// Rename is offered for type-1 items with ID 60 or above and for every type-5 entry,
			// each with its own label.
			if ((iCategory == 1 && cs.cargo [itemIndex].itemID >= 60) || iCategory == 5) {
				if (iCategory == 5) {
					btnRename.GetComponentInChildren<Text> ().text = Lang.Get (5, 318);
				} else {
					btnRename.GetComponentInChildren<Text> ().text = Lang.Get (5, 319);
				}
				btnRename.SetActive (true);
			}

		} else if (cargoMode == 2) {
			// Fleet mode: itemIndex indexes PChar.Char.mercenaries, as set by LoadItems.
			AIMercenaryCharacter es = PChar.Char.mercenaries [itemIndex];
			itemPanel.GetChild (slotIndex).GetChild (0).GetChild (0).gameObject.SetActive (true);
			selectedItem = itemIndex;
			selectedSlot = slotIndex;

			if (inStation) {
				// In a station, the edit button appears for player fleet members other than the
				// one already being edited.
				if (shipInfo.editingFleetShip != null || (es is PlayerFleetMember)) {
					if (shipInfo.editingFleetShip != es && es is PlayerFleetMember) {
						btnEquip.SetActive (true);
						btnEquip.GetComponentInChildren<Text> ().text = Lang.Get (5, 371);
					}
				}
			}
			
			btnLoad.GetComponent<RectTransform> ().sizeDelta = new Vector2 (110, 30);
			// A ship docked at any station or in a hangar shows Undock, which LoadUnloadCargo
			// turns into a launch.
			if (es.dockedStationID >= 0 || es.hangarDocked) {
				btnLoad.GetComponentInChildren<Text> ().text = Lang.Get (5, 295); //Undock
				btnLoad.SetActive (true);
				if (inStation && es is PlayerFleetMember) {
					// Remove-from-fleet is offered only when the ship is docked at this station or
					// in a hangar, the same rule RemoveFromFleet and ShowConfirmDialog mode 3
					// check.
					if (es.dockedStationID == currStation.id || es.hangarDocked) {
						btnAddToFleet.SetActive (true);
						btnAddToFleet.GetComponentInChildren<Text> ().text = Lang.Get (23, 94);
					} else
						btnAddToFleet.gameObject.SetActive (false);
				} else
					btnAddToFleet.gameObject.SetActive (false);
			} else {
				// A ship in flight gets the dock command, which is only shown while in a station.
				btnLoad.GetComponentInChildren<Text> ().text = Lang.Get (5, 290);
				btnLoad.SetActive (currStation != null);
				btnAddToFleet.gameObject.SetActive (false);
			}
			btnRename.GetComponentInChildren<Text> ().text = Lang.Get (5, 318);
			btnRename.SetActive (es is PlayerFleetMember);
			btnLoadX.SetActive (false);
			btnLoadAll.SetActive (false);
			sellPanel.SetActive (false);
			btnScrapItem.SetActive (false);
			btnDestroy.SetActive (false);
			btnDestroyAll.SetActive (false);
		}
		// Any open quantity or crew dialog refers to the old selection, so it is closed.
		InputDialog.inst.Close ();
		CrewAssignDialog.inst.Close ();
		DeactivateTooltip ();
		// Shift shortcuts fire on the mouse-button release of the click that selected the row:
		// left equips, right sells the whole stack (quantity 0) and middle moves the whole stack.
		if (allowAutoActions && Input.GetKey (KeyCode.LeftShift)) {
			if (Input.GetMouseButtonUp (0)) {
				EquipItem ();
			}
			if (Input.GetMouseButtonUp (1)) {
				SellCargoItem (0);
			}
			if (Input.GetMouseButtonUp (2)) {
				LoadUnloadCargo (true);
			}
		}
	}

	/// <summary>
	/// In cargo modes it moves one unit, or the whole stack when allCargo is set, between ship
	/// cargo and storage. In fleet mode it launches a docked ship or orders a flying one to dock
	/// here. Nothing happens without a selection and a station.
	/// </summary>
	public void LoadUnloadCargo (bool allCargo) {
		if (selectedItem == -1 || currStation == null)
			return;

		if (cargoMode < 2) {
			CargoItem ci = cs.cargo [selectedItem];
			int qnt = 1;

			if (allCargo) {
				qnt = ci.qnt;
				// Only loading into the ship is capped by free space; unloading to the station
				// moves the whole stack.
				if (ci.stockStationID != -1) {
					//check the available cargo space
					float avSpace = cs.FreeSpace (ci.itemType == 5, ci.itemType, ci.itemID);
					GenericCargoItem gci = new GenericCargoItem (ci.itemType, ci.itemID, ci.rarity, null, null, null, ci.extraData);
					if (qnt * gci.space > avSpace) {
						// For example, with 7.5 free space, a unit space of 2 and a stack of 10:
						// 20 is more than 7.5, so qnt becomes (int)3.75, which is 3.
						qnt = (int)(avSpace / gci.space);
					}
					// At least one unit is always attempted. If even that does not fit, LoadCargo
					// shows the no-space warning and stops.
					if (qnt < 1)
						qnt = 1;
				}
			}
			// Passes a clone because LoadCargo and UnloadCargo rewrite qnt and stockStationID on
			// the entry they receive and may add it to the cargo list as a new entry.
			if (ci.stockStationID == -1) //unload
				UnloadCargo (ci.Clone (), qnt);
			else //load
				LoadCargo (ci.Clone (), qnt);
		} else if (cargoMode == 2) {
			AIMercenaryCharacter es = PChar.Char.mercenaries [selectedItem];
			// A docked ship is launched. If it is open in the ship editor, editing stops first so
			// the editor does not keep a ship that has left.
			if (es.dockedStationID >= 0 || es.hangarDocked) {
				if (shipInfo.editingFleetShip == es) {
					shipInfo.StopEditingFleetShip ();
				}
				
				GameManager.instance.LaunchPlayerFleetMember (es, null);
			} else if (currStation == null) {
				InfoPanelControl.inst.ShowWarning (Lang.Get (5, 289), 1, false); //Ships can only be commanded to dock inside friendly station docks.
			} else {
				AIMercenary aiMerc;
				// Finds the spawned object whose AIMercenary belongs to the selected character and
				// points it at this station's docking control.
				for (int i = 0; i < pc.mercenaries.Count; i++) {
					aiMerc = pc.mercenaries [i].GetComponent<AIMercenary> ();
					if (aiMerc.aiMercChar == es) {
						aiMerc.SetTargetDocking (currStation.dockingControl);
					}
				}
			}
		}
		CrewAssignDialog.inst.Close ();
	}
	
	/// <summary>
	/// Moves every stashable type-3 stack from ship cargo to the stash (stockStationID -2) in one
	/// pass, then rebuilds the list and tries to reselect the previously selected entry by its
	/// keys.
	/// </summary>
	public void StashAllMaterials () {
		if (!inStation)
			return;
		//keep the selected item
		CargoItem itemSelected = GetSelectedItemIndex ();
		int count = 0;
		CargoItem ci;
		for (int i = 0; i < cs.cargo.Count; i++) {
			ci = cs.cargo [i];
			// Only entries currently in ship cargo (-1) qualify, so already stored items are not
			// moved again.
			if (ci.stockStationID == -1 && ci.itemType == 3 && ci.asItem.canBeStashed) {
				cs.StoreItem (ci.itemType, ci.itemID, ci.rarity, ci.qnt, ci.pricePaid, -2, -1, ci.extraData);
				count += ci.qnt;
				cs.cargo.RemoveAt (i);
				// RemoveAt shifts the next entry into index i, so i is stepped back to check it on
				// the next loop pass.
				i--;
			}
		}
		// If nothing was moved, the list and selection stay as they were and no sound plays.
		if (count > 0) {
			newItemCount = 0;
			cs.SortEverything ();
			SoundSys.PlaySound (11);
			DeselectItems ();
			LoadItems ();
			if (itemSelected != null)
				TryToSelectItem (itemSelected.itemType, itemSelected.itemID, itemSelected.rarity, itemSelected.stockStationID);
		}
	}

	/// <summary>
	/// Asks InputDialog for a quantity in mode 1, the sell mode.
	/// </summary>
	public void PrepareSellX () {
		InputDialog.inst.Open (1);
	}

	public void PrepareLoadUnloadX () {
		if (selectedItem == -1 || currStation == null)
			return;

		// Mode 2 asks for a quantity to unload from ship cargo; mode 3 asks for a quantity to load
		// from storage.
		if (cs.cargo [selectedItem].stockStationID == -1)
			InputDialog.inst.Open (2);
		else
			InputDialog.inst.Open (3);
	}

	/// <summary>
	/// Asks InputDialog for a quantity in mode 4, the jettison mode.
	/// </summary>
	public void PrepareJettisonX () {
		InputDialog.inst.Open (4);
	}

	/// <summary>
	/// Applies a typed quantity. It is clamped to the stack size, and when loading, further cut to
	/// what fits in the free space, with the same rounding and one-unit minimum as LoadUnloadCargo.
	/// </summary>
	public void LoadUnloadX (int qnt) {
		if (selectedItem == -1 || currStation == null)
			return;
		CargoItem ci = cs.cargo [selectedItem];
		if (ci.stockStationID == -1) { //unload
			if (qnt > ci.qnt)
				qnt = ci.qnt;
			UnloadCargo (ci.Clone (), qnt);
		} else { //load
			if (qnt > ci.qnt)
				qnt = ci.qnt;
			//check the available cargo space
			float avSpace = cs.FreeSpace (ci.itemType == 5, ci.itemType, ci.itemID);
			GenericCargoItem gci = new GenericCargoItem (ci.itemType, ci.itemID, ci.rarity, null, null, null, ci.extraData);
			if (qnt * gci.space > avSpace) {
				qnt = (int)(avSpace / gci.space);
			}
			if (qnt < 1)
				qnt = 1;
			LoadCargo (ci.Clone (), qnt);
		}
	}

	/// <summary>
	/// Moves qnt units of the selected stored entry into ship cargo. ci must be a clone of
	/// cs.cargo[selectedItem], since it may be added as a new entry. It needs currStation to be
	/// set, and it refuses when the space is short or, for ships, when the model's class is not
	/// below the current ship's class.
	/// </summary>
	public void LoadCargo (CargoItem ci, int qnt) {
		int itemUpdate = -1;
		int consolidatedItemIndex;
		GenericCargoItem loadGI = new GenericCargoItem (ci.itemType, ci.itemID, ci.rarity, currStation.market, ss.stats.modelData, null, ci.extraData);
		if (cs.FreeSpace (ci.itemType == 5, ci.itemType, ci.itemID) < loadGI.space * qnt) {
			ipc.ShowWarning (Lang.Get (6, 35), 1, true); //cannot transport any more cargo
			return;
		} else if (ci.itemType == 4 && (int)ShipDB.GetModel (ci.itemID).shipClass >= ss.shipClass) {
			ipc.ShowWarning (Lang.Get (6, 37), 1, true); //cannot handle this weight
			return;
		}
		// Removes the units from the stored entry first. The return value decides below whether
		// the same row can be reselected or the screen must be rebuilt.
		itemUpdate = cs.RemoveItem (selectedItem, qnt);
		// Looks for an existing ship-cargo stack (station -1) with the same type, ID, rarity and
		// extraData to merge into.
		consolidatedItemIndex = cs.ExistCargoItem (ci.itemType, ci.itemID, ci.rarity, -1, ci.extraData);
		// Ship entries are never merged, because each one owns its own loadout.
		if (consolidatedItemIndex >= 0 && ci.itemType != 4) {
			CargoItem cargoAux = cs.cargo [consolidatedItemIndex];
			// For type-3 items, a merge keeps a quantity-weighted average price, with a price of 0
			// replaced by the base price first. For example, 5 units paid 10 joining 5 units paid
			// 20 give (50 + 100) / 10 = 15.
			if (ci.itemType == 3 && ci.pricePaid != cargoAux.pricePaid) {
				if (ci.pricePaid == 0)
					ci.pricePaid = ci.asItem.basePrice;
				if (cargoAux.pricePaid == 0)
					cargoAux.pricePaid = ci.asItem.basePrice;
				float valueTotal = ci.pricePaid * qnt + cargoAux.pricePaid * cargoAux.qnt;
				cargoAux.pricePaid = valueTotal / (cargoAux.qnt + qnt);
			} else {
				// Other types, or equal prices, simply take the incoming price.
				cargoAux.pricePaid = ci.pricePaid;
			}
			cargoAux.qnt += qnt;
		} else {
			ci.stockStationID = -1;
			ci.qnt = qnt;
			cs.cargo.Add (ci);
			// LoadItems lists ship cargo before the station section, so a new ship-cargo row
			// pushes the source row, still present, one place down.
			if (itemUpdate == 0)
				selectedSlot++;
		}
		// Sorting before LoadItems keeps row order in line with cs.cargo order, which the reselect
		// below depends on.
		cs.SortEverything ();
		// A return of 0 is treated as the source entry still being at the same index, so it is
		// reselected in place. Otherwise the screen is reset and the row at the old slot, or the
		// one above it, is selected.
		if (itemUpdate == 0) {
			LoadItems ();
			SelectItem (selectedItem, selectedSlot, false);
		} else {
			ResetScreen ();
			LoadItems ();
			TryToSelectNextItem (selectedSlot);
		}
		// Ammo totals are recounted because moved items can be ammunition.
		cs.UpdateAmmoBuffers ();
		if (pc) {
			// Loaded items can finish item-collection quests, so they are checked here, with
			// delayed actions enabled on the cargo system first.
			cs.delayedActions = true;
			QuestControl.instance.VerifyItemQuests (ci, Player.transform);
		}
	}

	/// <summary>
	/// Moves qnt units of the selected ship-cargo entry into storage. Stashable type-3 items go to
	/// -2, type 1 to -3, type 2 to -4, and everything else to the current station's ID. Merging,
	/// averaging and reselection follow LoadCargo.
	/// </summary>
	public void UnloadCargo (CargoItem ci, int qnt) {
		int consolidatedItemIndex;
		int stockStationID = currStation.id;
		if (ci.itemType == 3 && ci.asItem.canBeStashed)
			stockStationID = -2;
		if (ci.itemType == 1)
			stockStationID = -3;
		if (ci.itemType == 2)
			stockStationID = -4;
		int itemUpdate = cs.RemoveItem (selectedItem, qnt);
		consolidatedItemIndex = cs.ExistCargoItem (ci.itemType, ci.itemID, ci.rarity, stockStationID, ci.extraData);
		// Merges only with a stack stored at the same destination; ship entries always get their
		// own entry.
		if (consolidatedItemIndex >= 0 && ci.itemType != 4) {
			CargoItem cargoAux = cs.cargo [consolidatedItemIndex];
			if (ci.itemType == 3 && ci.pricePaid != cargoAux.pricePaid) {
				if (ci.pricePaid == 0)
					ci.pricePaid = ci.asItem.basePrice;
				if (cargoAux.pricePaid == 0)
					cargoAux.pricePaid = ci.asItem.basePrice;
				float valueTotal = ci.pricePaid * qnt + cargoAux.pricePaid * cargoAux.qnt;
				cargoAux.pricePaid = valueTotal / (cargoAux.qnt + qnt);
			} else {
				cargoAux.pricePaid = ci.pricePaid;
			}
			cargoAux.qnt += qnt;
		} else {
			ci.stockStationID = stockStationID;
			ci.qnt = qnt;
			cs.cargo.Add (ci);
		}
		cs.SortEverything ();
		// Same reselect rule as LoadCargo, but without the slot shift, because stored rows are
		// listed after ship cargo.
		if (itemUpdate == 0) {
			LoadItems ();
			SelectItem (selectedItem, selectedSlot, false);
		} else {
			ResetScreen ();
			LoadItems ();
			TryToSelectNextItem (selectedSlot);
		}
		cs.UpdateAmmoBuffers ();
	}

	/// <summary>
	/// Stops fleet-ship editing unconditionally.
	/// </summary>
	public void CallStopEditingFleetShip () {
		shipInfo.StopEditingFleetShip ();
	}

	/// <summary>
	/// Stops editing only if the given character is the one being edited, so other callers cannot
	/// end someone else's edit session.
	/// </summary>
	public void CallStopEditingFleetShip (AIMercenaryCharacter aiMercChar) {
		if (shipInfo.editingFleetShip == aiMercChar)
			shipInfo.StopEditingFleetShip ();
	}

	/// <summary>
	/// Starts editing a player fleet member, but only in a station and only if it is not already
	/// being edited.
	/// </summary>
	public void CallEditFleetShip (AIMercenaryCharacter aiMercChar) {
		if (!inStation || !(aiMercChar is PlayerFleetMember) || shipInfo.editingFleetShip == aiMercChar)
			return;
		// The ship must be docked at this station or in a hangar; otherwise a warning is shown.
		if (aiMercChar.dockedStationID == currStation.id || aiMercChar.hangarDocked) {
			shipInfo.StartEditingFleetShip (aiMercChar);
		} else {
			InfoPanelControl.inst.ShowWarning (Lang.Get (5, 374), 4, false);
		}
	}

	/// <summary>
	/// Performs the primary action for the selected entry: installs a weapon or equipment, learns a
	/// blueprint, swaps to a stored ship, opens crew assignment, or toggles fleet-ship editing. It
	/// then refreshes ship panels and advances equip quests.
	/// </summary>
	public void EquipItem () {
		if (selectedItem == -1)
			return;
		// With difficulty 1 and outside a station, only type-5 entries and blueprints can be used.
		if (cs.cargo [selectedItem].itemType != 5 && !(cs.cargo [selectedItem].itemType == 3 && cs.cargo [selectedItem].itemID == 54) && !inStation && GameData.data.difficulty == 1) {
			InfoPanelControl.inst.ShowWarning (Lang.Get (6, 105), 4, false); //Equip: not possible with current game difftculty
			return;
		}
		// In fleet mode this toggles editing: selecting the ship already being edited, or a
		// non-player mercenary while editing, stops editing. A docked player ship starts editing,
		// and an undocked one gives a warning. Fleet mode never reaches the item code below.
		if (cargoMode == 2 && inStation) {
			AIMercenaryCharacter es = PChar.Char.mercenaries [selectedItem];
			if (shipInfo.editingFleetShip == es || (shipInfo.editingFleetShip != null && !(es is PlayerFleetMember))) {
				shipInfo.StopEditingFleetShip ();
				return;
			}
			if (es.dockedStationID == currStation.id || es.hangarDocked) {
				if (es is PlayerFleetMember) {
					shipInfo.StartEditingFleetShip (es);
					return;
				}
			} else {
				InfoPanelControl.inst.ShowWarning (Lang.Get (5, 374), 4, false);
				return;
			}
			return;
		}
		// Captured before any RemoveItem call so the gear-mode switch and the quest check at the
		// end still know what was equipped.
		int rarity = cs.cargo [selectedItem].rarity;
		int itemType = cs.cargo [selectedItem].itemType;
		int itemID = cs.cargo [selectedItem].itemID;
		if (cargoMode <= 1) {
			int type = cs.cargo [selectedItem].itemType;
			if (type == 1) {
				int weaponID = cs.cargo [selectedItem].itemID;
				// Weapon space is checked twice: first against total weapon capacity, then against
				// the slot that GetLeastUsedWeaponSlot picks.
				float space = GameData.data.weaponList [weaponID].space;
				if (GameData.data.CheckWeaponSpace () >= space) {
					TWeapon w = GameData.data.weaponList [weaponID];
					// The player must know both the weapon's item level and the tech level for
					// this rarity. Otherwise the warning names both levels and tutorial 16 is
					// shown.
					if (!PChar.CanEquipItem (w.itemLevel, w.TechLevel (rarity))) {
						ipc.ShowWarning (Lang.Get (6, 101, "<b>" + w.itemLevel + "</b>", "<b>" + w.techLevel + "</b>"), 1, true); //You need to have acquired knowledge of item levels %ItemLevel% and tech level %TechLevel% to use this item
						PChar.ShowTutorial (16);
						return;
					}
					ShipModelData smd = ShipDB.GetModel (ss.shipData.shipModelID);
					sbyte slot = ss.GetLeastUsedWeaponSlot (space, smd);
					if (ss.shipData.GetFreeSpaceOnWeaponsOnSlot (slot) < space) {
						ipc.ShowWarning (Lang.Get (6, 37), 1, true); //cannot handle this weight
						return;
					}
					// Only after EquipWeapon succeeds is one unit removed from cargo and the
					// weapons rebuilt.
					if (GameData.data.EquipWeapon (weaponID, slot, KeyCode.Mouse0, cs.cargo [selectedItem].rarity)) {
						if (cs.RemoveItem (selectedItem, 1) == 0) {
							LoadItems ();
							SelectItem (selectedItem, selectedSlot, false);
						} else {
							ResetScreen ();
							LoadItems ();
						}
						pc.InstallWeapons ();
						// Tells ShipInfo to reselect the last weapon, the one just added, when it
						// reloads.
						if (shipInfo.gameObject.activeSelf)
							shipInfo.DefineItemToReselect (1, ss.shipData.weapons.Count - 1, ss.shipData.weapons.Count);
						if (updateShipInfo)
							shipInfo.LoadData (true);
						SoundSys.PlaySound (11);
						if (ss.weaponSlots.childCount > 1)
							PChar.ShowTutorial (36);
					}
				} else
					ipc.ShowWarning (Lang.Get (6, 37), 1, true); //cannot handle this weight
			} else if (type == 2) {
				// Equipment checks run in order: the minimum ship class, item and tech knowledge,
				// a unique conflict, free space, and then the install itself.
				Equipment eq = EquipmentDB.GetEquipment (cs.cargo [selectedItem].itemID);
				if (eq.minShipClass > ss.stats.modelData.shipClass) {
					ipc.ShowWarning (Lang.Get (6, 38), 1, true); //Your ship is not able to handle this equipment item
					return;
				}
				if (!PChar.CanEquipItem (eq.itemLevel, eq.TechLevel (rarity))) {
					ipc.ShowWarning (Lang.Get (6, 101, "<b>" + eq.itemLevel + "</b>", "<b>" + eq.techLevel + "</b>"), 1, true); //You need to have acquired knowledge of item levels %ItemLevel% and tech level %TechLevel% to use this item
					PChar.ShowTutorial (16);
					return;
				}
				// Looks for an already installed item that clashes with this one, first among the
				// active ones and then including the unavailable ones. A match found only in the
				// second search is marked eiUnavailable and may always be replaced.
				InstalledEquipment ei = GameData.data.spaceShipData.GetUniqueEquipmentInstalled (eq, false);
				bool eiUnavailable = false;
				if (ei == null) {
					ei = GameData.data.spaceShipData.GetUniqueEquipmentInstalled (eq, true);
					if (ei != null)
						eiUnavailable = true;
				}
				// Zero-space equipment always fits. Otherwise the free space, counting the
				// conflicting item's space, must cover it.
				if (GameData.data.CheckEquipmentSpace (ei, ss.stats.modelData, eq.IsDrone) >= eq.space || eq.space == 0) {
					if (ei != null) {
						// Replacing requires full HP. The old item is removed, and unless it is
						// permanent it is stored back: at -4 when in a station, or into ship cargo
						// (-1) when outside one.
						if (eq.uniqueReplacement || eiUnavailable) {
							if (ss.currHP < ss.baseHP) {
								ipc.ShowWarning (Lang.Get (6, 40), 1, true); //Repair your ship before removing equipment
								return;
							}
							GameData.data.spaceShipData.equipments.Remove (ei);
							if (!ei.AsEquipment.permanent) {
								int eqError = -4; //n x avail in ship
								if (currStation == null)
									eqError = -1;
								cs.StoreItem (2, ei.equipmentID, ei.rarity, 1, 0f, eqError, -1);
							}
						} else {
							Equipment eqOld = EquipmentDB.GetEquipment (ei.equipmentID);
							ipc.ShowWarning (Lang.Get (6, 39) + ": <b>" + eqOld.equipName + "</b>", 1, true); //This item conflicts with the equipment
							return;
						}
					}
					// One unit leaves cargo only after InstallEquipment returns true.
					if (GameData.data.InstallEquipment (eq, cs.cargo [selectedItem].rarity, eq.defaultKey)) {
						if (cs.RemoveItem (selectedItem, 1) == 0) {
							LoadItems ();
							SelectItem (selectedItem, selectedSlot, false);
						} else {
							cs.SortEverything ();
							ResetScreen ();
							LoadItems ();
						}
						// Activated equipment with an active slot index sets changeActiveEquipment
						// on the ship.
						if (eq.activated && eq.activeEquipmentIndex >= 0)
							ss.changeActiveEquipment = true;
						GameData.data.spaceShipData.SortEquipments ();
						if (updateShipInfo)
							shipInfo.LoadData (false);

						// An energy level at -3 or below for the matching system is reset to 0
						// when a charger or generator is installed, so the new part is not left at
						// that level.
						if (eq.effects [0].type == (int)EquipType.Charger && ss.energyMmt.level [2] <= -3)
							ss.energyMmt.level [2] = 0;
						if (eq.effects [0].type == (int)EquipType.EnergyGenerator && ss.energyMmt.level [1] <= -3)
							ss.energyMmt.level [1] = 0;
						puc.UpdateEnergyPanel ();
						pc.CalculateShip (true);
						ss.VerifyShipCargoAndEquipment ();
						// A trade codex installed while docked records this station's market
						// prices at once.
						if (currStation != null && eq.effects [0].type == (int)EquipType.TradeCodex)
							PChar.Char.codex.AddMarketPrices (currStation);
						SoundSys.PlaySound (11);
					}
				} else
					ipc.ShowWarning (Lang.Get (6, 37), 1, true); //cannot handle this weight
			} else if (type == 3 && cs.cargo [selectedItem].itemID == 54) {
				// Learns one blueprint level and consumes the item. The Equip button was hidden
				// for a blueprint already at max level, and the same check is repeated here.
				if (cs.cargo [selectedItem].extraData != null) {
					GenericCargoItem gciBP = cs.cargo [selectedItem].extraData.genItem;
					Blueprint bp = PChar.Char.GetBlueprint (gciBP.itemType, gciBP.itemID);
					if (bp == null || !bp.atMaxLevel) {
						PChar.Char.AddBlueprint (gciBP.itemType, gciBP.itemID, 1);
						if (cs.RemoveItem (selectedItem, 1) == 0) {
							LoadItems ();
							SelectItem (selectedItem, selectedSlot, false);
						} else {
							cs.SortEverything ();
							ResetScreen ();
							LoadItems ();
						}
					}
				}
			} else if (type == 4) {
				// Ship swaps require full HP.
				if (ss.currHP < ss.baseHP) {
					ipc.ShowWarning (Lang.Get (6, 40), 1, true); //Repair your ship before equip or unequip ships in hangars!
					return;
				}
				if (currStation != null && shipInfo.editingFleetShip == null) {
					// Hangar-docked fleet ships are moved to the station before the swap, then the
					// selected stored ship becomes the active one.
					PChar.Char.RelocateHangarDockedShipsToStation (currStation.id);
					EquipSpaceShip (cs.cargo [selectedItem].itemID, true);
					SelectItem (selectedItem, selectedSlot, false);
					LoadItems ();
					if (updateShipInfo)
						shipInfo.LoadData (true);
					
					// Hides the ship and sets DockingUI.swappedShip, which also triggers the
					// pilot-spaceship quest check below.
					ss.HideShip ();
					DockingUI.swappedShip = true;
				} else {
					return;
				}
			} else if (type == 5) {
				// Opens the crew position picker; the actual assignment happens in
				// AssignCrewMember.
				CrewAssignDialog.inst.Open ();
			}
		}
		// These refreshes run for every item path that did not return early, even when the install
		// itself failed.
		if (updateShipInfo) {
			shipInfo.ShowShipInfo (false);
			marketComponent.ShowShipInfo ();
		}
		// While docked, the ship is regenerated after any gear change.
		if (currStation != null)
			ss.Regenerate (false);
		UpdateCargoSpace ();
		if (updateShipInfo) {
			if (itemType == 1)
				shipInfo.SwitchGearMode (0);
			if (itemType == 2)
				shipInfo.SwitchGearMode (1);
			if (itemType == 5)
				shipInfo.SwitchGearMode (2);
		}
		//quest progress for EquipItem
		int questIndex = PChar.Char.GetFirstActiveQuestWithUnfinishedObjectiveAndParameters (
			QuestObjectiveType.EquipAnItem, itemType, itemID, rarity);
		// The quest entry is read, incremented and stored back into the list, which keeps the
		// change whether Quest is a struct or a class.
		if (questIndex >= 0) {
			Quest q = PChar.Char.activeQuests [questIndex];
			q.par1 ++;
			PChar.Char.activeQuests [questIndex] = q;
			QuestControl.instance.VerifyQuestsByType (QuestObjectiveType.EquipAnItem);
		}
		if (DockingUI.swappedShip) {
			QuestControl.instance.VerifyQuestsByType (QuestObjectiveType.PilotSpaceship);
		}
		PChar.ShowTutorial (37);
	}

	/// <summary>
	/// Assigns the selected type-5 entry's crew member to the given position, removes it from
	/// cargo, recalculates the ship and then reselects at the same index and row. Entries of any
	/// other type are ignored.
	/// </summary>
	public void AssignCrewMember (CrewPosition position) {
		if (cs.cargo [selectedItem].itemType != 5)
			return;
		int crewMemberID = cs.cargo [selectedItem].itemID;
		ss.crew.AssignCrewMember (crewMemberID, position);
		cs.RemoveItem (selectedItem, 1);
		ResetScreen ();
		LoadItems ();
		pc.CalculateShip (true);
		if (updateShipInfo)
			shipInfo.LoadData (true);
		SelectItem (selectedItem, selectedSlot, false);	
	}

	/// <summary>
	/// With affectCargo false, only the model ID changes. With affectCargo true, the selected
	/// stored ship is swapped with the active ship, including loadouts and charges, and the old
	/// ship is stored at the current station. Both paths restore full HP, reinstall weapons and
	/// clear the selection.
	/// </summary>
	public void EquipSpaceShip (int shipModelID, bool affectCargo) {
		int shipModelIDAux = ss.shipData.shipModelID;
		if (!affectCargo) {
			ss.shipData.shipModelID = shipModelID;
			pc.CalculateShip (true);
		}
		// HP is set to the new base HP, so a swap always starts at full health.
		ss.currHP = ss.baseHP;
		GameObject.FindGameObjectWithTag ("PlayerUI").GetComponent<PlayerUIControl> ().UpdateUI ();
		ss.CallUpdateBar ();

		if (affectCargo) {
			cs.cargo [selectedItem].GetShipLoadout ();
			int shipLoadoutIDAux = cs.cargo [selectedItem].shipLoadoutID;
			cs.RemoveItem (selectedItem, 1);
			//transfer loadout info
			GameData.data.spaceShipData.powerChargeCount = ss.fluxChargeSys.GetCharges ();
			SpaceShipData swapLoadout = GameData.data.spaceShipData;
			// A swap in three steps: the active data becomes the stored loadout, and the old
			// active data is written into that same loadout slot.
			GameData.data.spaceShipData = GameData.data.GetShipLoadout (shipLoadoutIDAux);
			ss.fluxChargeSys.SetCharges (GameData.data.spaceShipData.powerChargeCount);
			GameData.data.SetShipLoadout (swapLoadout, shipLoadoutIDAux);
			// Moves station and bank items kept in the old loadout's cargo list into the new
			// active loadout's cargo list.
			GameData.data.TransferStationAndBankItems (swapLoadout.cargo, GameData.data.spaceShipData.cargo);
			// Only the active loadout carries the player-character flag.
			swapLoadout.isPlayerCharacter = false;
			GameData.data.spaceShipData.isPlayerCharacter = true;
			// After recalculating, the old model is stored as a type-4 entry at the current
			// station, pointing to the loadout slot that now holds its data. This path needs
			// currStation.
			pc.CalculateShip (true);
			//store the old ship
			cs.StoreItem (4, shipModelIDAux, 1, 1, 0, currStation.id, shipLoadoutIDAux);
		}
		// Cargo and equipment are checked against the new ship's limits.
		ss.VerifyShipCargoAndEquipment ();
		pc.InstallWeapons ();
		SoundSys.PlaySound (9);
		DeselectItems ();
		ShipEnhancement.inst.RefreshScreen ();
		// Also requests another ship recalculation for later.
		pc.calculateShipASAP = true;
	}
	
	/// <summary>
	/// Prepares the confirm text for the mode and shows the panel. Mode 2 bails out with a warning
	/// when the ship is damaged, and mode 3 when the fleet ship is dead, not docked here or not a
	/// player fleet member; in those cases the panel is not shown.
	/// </summary>
	public void ShowConfirmDialog (int mode) {
		confirmDialogMode = mode;
		if (mode == 1) {
			ShipModelData smd = ShipDB.GetModel (cs.cargo [selectedItem].itemID);
			SpaceShipData sdata = cs.cargo [selectedItem].GetShipLoadout ();
			string add = "";
			int fleetCount = sdata.members != null ? sdata.members.Count : 0;
			// Counts weapons, cargo, fleet members and non-permanent equipment of the stored
			// loadout. Only a positive count adds the extra warning sentence.
			int itemCount = sdata.weapons.Count + sdata.cargo.Count + fleetCount + sdata.GetNonPermanentInstalledEquipmentCount ();
			if (itemCount > 0)
				add = " " + Lang.Get (6, 70, itemCount); //This ship comes with additional %ItemCount% items, which will all also be discarded forever!
			confirmPanel.transform.Find ("MainText").GetComponent<Text> ().text = Lang.Get (6, 69, smd.modelName, add); //Are you sure you want to discard %ShipModel% forever%Items%?
		}
		if (mode == 2) {
			if (ss.currHP < ss.baseHP) {
				ipc.ShowWarning (Lang.Get (6, 40), 1, true); //Repair your ship before removing equipment!
				return;
			}
			confirmPanel.transform.Find ("MainText").GetComponent<Text> ().text = Lang.Get (6, 75);
		}
		if (mode == 3) {
			AIMercenaryCharacter es = PChar.Char.mercenaries [selectedItem];
			// Mode 3 reads selectedItem as a mercenaries index, so it must only be reached from
			// fleet mode.
			if (!es.alive || (!es.hangarDocked && es.dockedStationID != currStation.id) || !(es is PlayerFleetMember)) {
				Debug.Log ("ERROR: Ship isn't docked here or is a mercenary. Alive? " + es.alive);
				return;
			}
			string captainName = es.CommanderName (14);
			string modelName = es.ModelData ().GetModelNameModified (1);
			confirmPanel.transform.Find ("MainText").GetComponent<Text> ().text = Lang.Get (23, 95, captainName, modelName); //Are you sure you want to take %SpaceShipName% away from %CrewMemberName%?
		}
		// The panel shows even when mode matches none of the cases above, with its previous text.
		confirmPanel.SetActive (true);
	}
	
	/// <summary>
	/// Runs the action matching confirmDialogMode. Mode 1 re-enters SellCargoItem with
	/// shipSellConfirm set, so the ship is actually discarded this time.
	/// </summary>
	public void Confirm () {
		if (confirmDialogMode == 1) {
			shipSellConfirm = true;
			SellCargoItem (1);
		}
		if (confirmDialogMode == 2 && updateShipInfo)
			shipInfo.RemoveAllItems ();
		if (confirmDialogMode == 3)
			RemoveFromFleet ();
		confirmPanel.SetActive (false);
	}
	
	/// <summary>
	/// Resetting the mode to 0 makes a later Confirm do nothing.
	/// </summary>
	public void CloseConfirmDialog () {
		confirmDialogMode = 0;
		confirmPanel.SetActive (false);
	}

	/// <summary>
	/// Turns the selected player fleet member back into stored items at the current station: its
	/// ship becomes a new type-4 entry with its own loadout, and its captain becomes a type-5
	/// entry. The fleet slot, mercenary record and spawned object are then removed.
	/// </summary>
	private void RemoveFromFleet () {
		if (currStation == null) {
			Debug.Log ("ERROR: Not in a station.");
			return;
		}
		if (PChar.Char.mercenaries [selectedItem] is PlayerFleetMember) {
			PlayerFleetMember pfm = PChar.Char.mercenaries [selectedItem] as PlayerFleetMember;
			ShipModelData shipModel = pfm.ModelData ();
			SpaceShipData ssd = pfm.shipData;
			
			// Refused unless the ship is at 99% HP or more.
			if (ssd.HPPercent < 0.99f) {
				InfoPanelControl.inst.ShowWarning (Lang.Get (5, 296), 1, true); //Can't do that now. Ship is incapacitated or being repaired.
				return;
			}
			if (shipInfo.editingFleetShip == pfm) {
				shipInfo.StopEditingFleetShip ();
			}

			// A fresh loadout slot is created to hold the fleet ship's data, so the stored ship
			// keeps its fittings.
			int shipLoadoutID = GameData.data.NewShipLoadout (null);
			GameData.data.SetShipLoadout (ssd, shipLoadoutID);
			cs.StoreItem (4, ssd.shipModelID, shipModel.rarity, 1, 0f, currStation.id, shipLoadoutID);
                    
			CrewMember crewMem = CrewDB.GetCrewMember (pfm.crewMemberID);
			crewMem.aiChar.behavior = pfm.behavior; //save the old captain behavior for when he's recovered to captain another ship
			//RECOVER THE CAPTAIN
			cs.StoreItem (5, crewMem.id, crewMem.rarity, 1, 0f, currStation.id, -1);

			// The fleet slot is cleared before the character leaves the mercenaries list.
			FleetControl.instance.CleanFleetSlot (pfm);
			PChar.Char.mercenaries.Remove (pfm);
			pc.RemoveMercenaryGO (pfm);
			pc.CalculateShip (false);

			// The screen is reset and rebuilt after the removal, because selectedItem pointed into
			// the list that just changed.
			RefreshIfOpen (null, true, true);
			ResetScreen ();
			LoadItems ();
			FleetControl.instance.Refresh (false);
			SoundSys.PlaySound (11);
		} else {
			Debug.Log ("ERROR: Not PlayerFleetMember");
		}
	}

	/// <summary>
	/// Sells qnt units of the selected cargo entry to the station; 0, or more than the stack, sells
	/// everything. Type-5 entries are released instead, and ship entries first need confirmation.
	/// The market stock, credits, XP and codex prices are all updated.
	/// </summary>
	public void SellCargoItem (int qnt) {
		if (selectedItem == -1 || currStation == null || qnt < 0 || cargoMode == 2)
			return;
		bool ssSelling = false;
		CargoItem ci = cs.cargo [selectedItem];

		if (ci.itemType == 5) {
			// Releasing a type-5 entry with an ID below 1000 that is in specialCrewUsed takes that
			// ID out of the list before the entry is destroyed.
			if (ci.itemID < 1000 && GameData.data.specialCrewUsed.Contains (ci.itemID)) { //recover special crew for hire
				GameData.data.specialCrewUsed.Remove (ci.itemID);
			}
			DestroyCargoItem (true);
			return;
		}
		// The price is built exactly as in SelectItem, so the shown price and the credited price
		// match.
		GenericCargoItem gci = new GenericCargoItem (ci.itemType, ci.itemID, ci.rarity, currStation.market, null, null, ci.extraData);
		ssSelling = (gci.unitPrice != -1);
		if (cs.cargo [selectedItem].itemType == 4)
			gci.unitPrice += cs.cargo [selectedItem].GetShipLoadout ().GetEquipmentValue (currStation);
		gci.unitPrice = MarketSystem.GetTradeModifier (gci.unitPrice, ci.itemType, ci.itemID, true, currStation.factionIndex, ss);
		// For example, qnt 0 on a stack of 7 sells 7, and qnt 9 also sells 7.
		if (qnt == 0 || qnt > ci.qnt)
			qnt = ci.qnt;
		// The first call on a ship opens confirm mode 1 and returns. Confirm then calls back with
		// the flag set, and the ship's stored loadout is deleted before the sale.
		if (ci.itemType == 4) {
			if (shipSellConfirm) {
				shipSellConfirm = false;
				GameData.data.DeleteShipLoadout (ci.shipLoadoutID);
			} else {
				//Are you sure you want to discard this %ShipModel% forever??
				ShowConfirmDialog (1);
				return;
			}
		}
		if (ssSelling) { //sell selected
			// Here RemoveItem runs before credits are added, but ci is still held by reference, so
			// its values stay readable.
			if (cs.RemoveItem (selectedItem, qnt) == 0) {
				SelectItem (selectedItem, selectedSlot, false);
				LoadItems ();
			} else {
				MarketSystem.SortMarket (currStation.market);
				ResetScreen ();
				LoadItems ();
			}
			// If the market does not buy the item, nothing is removed and no credits are paid.
			cs.credits += gci.unitPrice * qnt;
			bool blueprintSold = false;
			if (ci.itemType == 3) {
				// A single type-3 sale worth more than 20000, with reputation rank 2 or higher in
				// factions 1 and 2, one of perks 1 or 2 and difficulty 0 or above, starts quest
				// 126.
				if (gci.unitPrice * qnt > 20000 && PChar.GetRepRank (1) >= 2 && PChar.GetRepRank (2) >= 2) {
					if (PChar.HasPerk (1) || PChar.HasPerk (2)) {
						if (GameData.data.difficulty >= 0)
							QuestDB.StartQuest (126); //Buying Black Market Items
					}
				}
				blueprintSold = ci.itemID == 54;
				float pricePaid = ci.pricePaid;
				bool isDiff = true;
				if (pricePaid == 0) {
					pricePaid = ItemDB.GetItem (ci.itemID).basePrice;
					isDiff = false;
				}
				// XP equals half the profit, reduced by 1% per character level. For example,
				// selling 3 at 100 that cost 60 gives (300 - 180) × 0.5 = 60, which becomes 54 at
				// level 10. A price of 0 uses the base price and halves the XP.
				float diffValue = gci.unitPrice * qnt - pricePaid * qnt;
				diffValue *= 0.5f;
				if (diffValue > 0) { //xp bonus for good deal selling
					int deltaXP;
					deltaXP = Mathf.RoundToInt (diffValue * (1 - (PChar.Char.level) * 0.01f));
					if (!isDiff)
						deltaXP = deltaXP / 2;
					PChar.EarnXP (deltaXP, 4, -1);
				}
			}
			// The units are added to the market stock. A negative result means the market had no
			// such entry, so items of rarity 1 or higher are added to it as a new entry.
			// Blueprints never change the stock.
			if (!blueprintSold && MarketSystem.AlterItemStock (currStation.market, ci.itemType, ci.itemID, ci.rarity, qnt) < 0) {
				if (ci.rarity >= 1) { //Sold an item not in the market. Put it to the market.
					MarketItem newItem = new MarketItem (ci.itemType, ci.itemID, ci.rarity, 1, ci.extraData);
					currStation.market.Add (newItem);
					MarketSystem.SortMarket (currStation.market);
				}
			}
			DeactivateTooltip ();
			if (marketComponent.gameObject.activeSelf) {
				marketComponent.ReloadItems ();
				marketComponent.SelectItem (null, false);
			}
			cs.UpdateAmmoBuffers ();
			if (currStation != null) {
				PChar.Char.codex.AddMarketPrices (currStation);
			}
			transform.parent.Find ("PlayerUI").GetComponent<PlayerUIControl> ().UpdateUI ();
			UpdateCredits ();
			PChar.ShowTutorial (37);
			SoundSys.PlaySound (20);
			// Selects the row at the old slot, or the one above it, so repeated selling can
			// continue.
			TryToSelectNextItem (selectedSlot);
		}
	}

	/// <summary>
	/// Credits label with the formatted credit amount in bold.
	/// </summary>
	public void UpdateCredits () {
		invGO.transform.Find ("Credits").GetComponent<Text> ().text = Lang.Get (0, 24) + ": <b>" + MarketSystem.GetSimplePriceString2 (cs.credits) + "</b>";
	}

	/// <summary>
	/// Destroys one unit, or the whole stack when destroyAll is set. Type-5 entries are also
	/// removed from CrewDB, and item 26 adds to the DestroyedJunk deed and may roll junk treasure.
	/// </summary>
	public void DestroyCargoItem (bool destroyAll) {
		if (selectedItem == -1)
			return;

		CargoItem ci = cs.cargo [selectedItem];
		int qntUpdate = 1;
		if (destroyAll) {
			qntUpdate = cs.cargo [selectedItem].qnt;
		}
		
		if (ci.itemType == 5) {
			CrewDB.RemoveCrewMember (ci.itemID);
		}
		
		// The quantity counted is what is destroyed: 1, or the full stack.
		if (ci.itemType == 3 && ci.itemID == 26) {
			GameData.data.AddDeed ("DestroyedJunk", qntUpdate);
			if (ss.stats.junkTreasureMod > 0) {
				LootSystem.CreateJunkTreasure (ss.stats.junkTreasureMod, qntUpdate);
			}
		}
		
		if (cs.RemoveItem (selectedItem, qntUpdate) == 0) {
			SelectItem (selectedItem, selectedSlot, false);
			LoadItems ();
		} else {
			ResetScreen ();
			LoadItems ();
		}
		cs.UpdateAmmoBuffers ();
		// Tries first to reselect what is left of the same stack, then falls back to the row at
		// the old slot or the one above it.
		if (!TryToSelectItem (ci.itemType, ci.itemID, ci.rarity, ci.stockStationID)) {
			TryToSelectNextItem (selectedSlot);
		}
	}

	/// <summary>
	/// Ejects qnt units (0 or too many means the whole stack) into space through AirlockItem, then
	/// removes them from cargo and reselects like DestroyCargoItem.
	/// </summary>
	public void JettisonItem (int qnt) {
		if (selectedItem == -1)
			return;
		
		CargoItem ci = cs.cargo [selectedItem];
		if (qnt == 0 || qnt > ci.qnt)
			qnt = ci.qnt;

		// The drop distance grows with ship scale: 30 + 20 × scale.x, so a scale of 2 gives 70.
		cs.AirlockItem (ci.itemType, ci.itemID, ci.rarity, qnt, ci.pricePaid, 30 + 20 * ss.transform.localScale.x, ci.shipLoadoutID, ci.extraData);
		if (cs.RemoveItem (selectedItem, qnt) == 0) {
			SelectItem (selectedItem, selectedSlot, false);
			LoadItems ();
		} else {
			ResetScreen ();
			LoadItems ();
		}
		cs.UpdateAmmoBuffers ();
		if (!TryToSelectItem (ci.itemType, ci.itemID, ci.rarity, ci.stockStationID)) {
			TryToSelectNextItem (selectedSlot);
		}
	}

	/// <summary>
	/// New rows are parented without keeping world position, so they take the panel's layout.
	/// </summary>
	void AddItemSlot () {
		Instantiate (Slot).transform.SetParent (itemPanel, false);
	}

	/// <summary>
	/// Writes the capacity header into row 0 for the active tab (used/total cargo space, passenger
	/// seats or fleet space) and makes that row a non-clickable label with itemIndex -1, which
	/// selection code treats as no item.
	/// </summary>
	void UpdateCargoSpace () {
		string space = "";
		if (cargoMode == 0) {
			string strCS = cs.cargoSpace.ToString ("0.0#");
			// The cargo capacity is shown in the negative colour when crew efficiency[3] is 0.8 or
			// lower.
			if (ss.crew.efficiency [3] <= 0.8f)
				strCS = ColorSys.infoNeg + cs.cargoSpace.ToString ("0.0#") + "</color>";
			space = ColorSys.mediumGray + "<size=15>" + Lang.Get (0, 176) +  " (" + cs.GetUsedCargoSpace ().ToString ("0.0#") + "/" + strCS + ")</size></color>";
		}
		if (cargoMode == 1)
			space = ColorSys.mediumGray + "<size=15>" + Lang.Get (0, 185) + " (" + cs.GetUsedPassengerSeat ().ToString ("0") + "/" + cs.passengerSpace.ToString ("0") + ")</size></color>";
		if (cargoMode == 2)
			space = ColorSys.mediumGray + "<size=15>" + Lang.Get (5, 293) + " (" + PChar.GetFleetSpaceOcupied () + "/" + PChar.FleetCommander (true) + ")</size></color>";
		// Creates row 0 the first time, so later code can always use GetChild(0).
		if (itemPanel.childCount == 0) {
			AddItemSlot ();
		}
		itemPanel.GetChild (0).gameObject.SetActive (true);
		itemPanel.GetChild (0).transform.GetChild (0).GetComponentInChildren<Text> ().text = space;
		itemPanel.GetChild (0).GetComponent<InventorySlot> ().SetTextAlignCenter ();
		itemPanel.GetChild (0).transform.GetChild (0).GetChild (2).GetComponent<Image> ().enabled = false;
		itemPanel.GetChild (0).transform.GetChild (0).GetComponent<Button> ().interactable = false;
		itemPanel.GetChild (0).GetComponent<InventorySlot> ().itemIndex = -1;
		itemPanel.GetChild (0).GetComponent<InventorySlot> ().isFleet = false;
	}

	/// <summary>
	/// Rebuilds every row for the active tab in sections: ship cargo, passengers or fleet ships
	/// first, then hangar-docked ships. In a station it adds a header and the station's own stock,
	/// and in cargo mode three stash headers with their contents. Rows are reused from top to
	/// bottom, the rest are hidden, and the panel height, tab badges and free-space label are
	/// refreshed.
	/// </summary>
	public void LoadItems () {
		UpdateCargoSpace ();
		string categoryText = "";
		// Starts at 1, because row 0 belongs to UpdateCargoSpace.
		int idx = 1;
		if (cargoMode < 2) {
			foreach (CargoItem ci in cs.cargo) {
				// Type-5 entries appear only in mode 1 and all other types only in mode 0, so this
				// test lets each entry into exactly one of the two tabs.
				if (ci.stockStationID == -1 && (ci.itemType == 5) != (cargoMode == 0)) {
					if (idx >= itemPanel.childCount) {
						AddItemSlot ();
					} else {
						itemPanel.GetChild (idx).gameObject.SetActive (true);
					}
					InventorySlot isc = itemPanel.GetChild (idx).GetComponent<InventorySlot> ();
					itemPanel.GetChild (idx).transform.GetChild (0).GetComponentInChildren<Text> ().text = ci.GetNameWithQnt ();
					isc.SetTextAlignLeft ();
					itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().sprite = ci.GetSprite ();
					itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().enabled = true;
					itemPanel.GetChild (idx).transform.GetChild (0).GetComponent<Button> ().interactable = true;
					// itemIndex is the entry's position in cs.cargo, not the row number, because
					// rows skip filtered and stored entries.
					isc.itemIndex = cs.cargo.IndexOf (ci);
					isc.slotIndex = idx;
					isc.isFleet = false;
					idx ++;
				}
			}
		} 
		// Spawned fleet ships come from pc.mercenaries, and each row is linked back to its
		// character's index in PChar.Char.mercenaries.
		if (cargoMode == 2) {
			AIMercenary aiMerc;
			SpaceShip mercSS;
			foreach (Transform merc in pc.mercenaries) {
				aiMerc = merc.GetComponent<AIMercenary> ();
				mercSS = merc.GetComponent<SpaceShip> ();
				if (idx >= itemPanel.childCount) {
					AddItemSlot ();
				} else {
					itemPanel.GetChild (idx).gameObject.SetActive (true);
				}
				InventorySlot isc = itemPanel.GetChild (idx).GetComponent<InventorySlot> ();
				itemPanel.GetChild (idx).transform.GetChild (0).GetComponentInChildren<Text> ().text = aiMerc.aiMercChar.CommanderName (14, false);
				isc.SetTextAlignLeft ();
				itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().sprite = mercSS.stats.modelData.image;
				itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().enabled = true;
				itemPanel.GetChild (idx).transform.GetChild (0).GetComponent<Button> ().interactable = true;
				isc.itemIndex = PChar.Char.mercenaries.IndexOf (aiMerc.aiMercChar);
				isc.slotIndex = idx;
				isc.isFleet = true;
				idx++;
			}
		}
		List<AIMercenaryCharacter> ships;
		if (cargoMode == 2) {
			// Hangar-docked ships get their own header with carrier space used/total, but only if
			// the list is not empty.
			ships = PChar.Char.GetHangarDockedAIFleetMembers ();
			if (ships.Count > 0) {
				if (idx >= itemPanel.childCount) {
					AddItemSlot ();
				} else {
					itemPanel.GetChild (idx).gameObject.SetActive (true);
				}
				InventorySlot isc = itemPanel.GetChild (idx).GetComponent<InventorySlot> ();
				string occupied = " (" + PChar.GetCarrierSpaceOcupied () + "/" + PChar.CarrierSpace () + ")";
				categoryText = ColorSys.mediumGray + "<size=15>" + Lang.Get (23, 136) + occupied + "</size></color>";
				itemPanel.GetChild (idx).transform.GetChild (0).GetComponentInChildren<Text> ().text = categoryText;
				isc.SetTextAlignCenter ();
				itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().enabled = false;
				itemPanel.GetChild (idx).transform.GetChild (0).GetComponent<Button> ().interactable = false;
				isc.itemIndex = -1;
				isc.isFleet = false;
				
				idx++;
				foreach (AIMercenaryCharacter aiMercChar in ships) {
					if (aiMercChar.hangarDocked) {
						if (idx >= itemPanel.childCount) {
							AddItemSlot ();
						} else {
							itemPanel.GetChild (idx).gameObject.SetActive (true);
						}
						isc = itemPanel.GetChild (idx).GetComponent<InventorySlot> ();
						itemPanel.GetChild (idx).transform.GetChild (0).GetComponentInChildren<Text> ().text = aiMercChar.CommanderName (14, false);
						isc.SetTextAlignLeft ();
						itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().sprite = aiMercChar.ModelData ().image;
						itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().enabled = true;
						itemPanel.GetChild (idx).transform.GetChild (0).GetComponent<Button> ().interactable = true;
						isc.itemIndex = PChar.Char.mercenaries.IndexOf (aiMercChar);
						isc.slotIndex = idx;
						isc.isFleet = true;
						idx++;
					}
				}
			}
		}
		// Everything from here is station-only and listed after the ship's own rows.
		if (currStation != null) {
			if (idx >= itemPanel.childCount) {
				AddItemSlot ();
			} else {
				itemPanel.GetChild (idx).gameObject.SetActive (true);
			}
			InventorySlot isc = itemPanel.GetChild (idx).GetComponent<InventorySlot> ();
			categoryText = ColorSys.mediumGray + "<size=15>" + Lang.Get (0, 177) + "</size></color>";
			itemPanel.GetChild (idx).transform.GetChild (0).GetComponentInChildren<Text> ().text = categoryText;
			isc.SetTextAlignCenter ();
			itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().enabled = false;
			itemPanel.GetChild (idx).transform.GetChild (0).GetComponent<Button> ().interactable = false;
			isc.itemIndex = -1;
			isc.isFleet = false;
			idx++;
			if (cargoMode < 2) {
				foreach (CargoItem ci in cs.cargo) {
					// Stock at this station, filtered by tab in the same way as ship cargo.
					if (ci.stockStationID == currStation.id && (ci.itemType == 5) != (cargoMode == 0)) {
						if (idx >= itemPanel.childCount) {
							AddItemSlot ();
						}
						isc = itemPanel.GetChild (idx).GetComponent<InventorySlot> ();
						// An entry of type 99 still takes up a row number, but that row is hidden.
						if (ci.itemType != 99) {
							itemPanel.GetChild (idx).gameObject.SetActive (true);
							itemPanel.GetChild (idx).transform.GetChild (0).GetComponentInChildren<Text> ().text = ci.GetNameWithQnt ();
							isc.SetTextAlignLeft ();
							itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().sprite = ci.GetSprite ();
							itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().enabled = true;
							itemPanel.GetChild (idx).transform.GetChild (0).GetComponent<Button> ().interactable = true;
							isc.itemIndex = cs.cargo.IndexOf (ci);
							isc.slotIndex = idx;
							isc.isFleet = false;
						} else {
							itemPanel.GetChild (idx).gameObject.SetActive (false);
						}
						idx ++;
					}
				}
			}
			// Fleet ships docked at this station, listed after the station header.
			if (cargoMode == 2) {
				ships = PChar.Char.GetStationDockedAIFleetMembers ();
				foreach (AIMercenaryCharacter aiMercChar in ships) {
					if (aiMercChar.dockedStationID == currStation.id) {
						if (idx >= itemPanel.childCount) {
							AddItemSlot ();
						} else {
							itemPanel.GetChild (idx).gameObject.SetActive (true);
						}
						isc = itemPanel.GetChild (idx).GetComponent<InventorySlot> ();
						itemPanel.GetChild (idx).transform.GetChild (0).GetComponentInChildren<Text> ().text = aiMercChar.CommanderName (14, false);
						isc.SetTextAlignLeft ();
						itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().sprite = aiMercChar.ModelData ().image;
						itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().enabled = true;
						itemPanel.GetChild (idx).transform.GetChild (0).GetComponent<Button> ().interactable = true;
						isc.itemIndex = PChar.Char.mercenaries.IndexOf (aiMercChar);
						isc.slotIndex = idx;
						isc.isFleet = true;
						idx++;
					}
				}
			}
		}
		// Three stash sections in cargo mode only, with labels 353 to 355.
		if (currStation != null && cargoMode == 0) {
			for (int i = 1; i < 4; i++) {
				if (idx >= itemPanel.childCount) {
					AddItemSlot ();
				} else {
					itemPanel.GetChild (idx).gameObject.SetActive (true);
				}
				InventorySlot isc = itemPanel.GetChild (idx).GetComponent<InventorySlot> ();
				categoryText = ColorSys.mediumGray + "<size=15>" + Lang.Get (0, 352 + i) + "</size></color>";
				itemPanel.GetChild (idx).transform.GetChild (0).GetComponentInChildren<Text> ().text = categoryText;
				isc.SetTextAlignCenter ();
				itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().enabled = false;
				itemPanel.GetChild (idx).transform.GetChild (0).GetComponent<Button> ().interactable = false;
				isc.itemIndex = -1;
				isc.isFleet = false;
				idx++;
				// i = 1, 2, 3 gives stockStationID -2, -3, -4, matching where UnloadCargo stores
				// stashable materials, weapons and equipment.
				int stationId = (i + 1) * -1;
				foreach (CargoItem ci in cs.cargo) {
					if (ci.stockStationID == stationId) {
						if (idx >= itemPanel.childCount) {
							AddItemSlot ();
						} else {
							itemPanel.GetChild (idx).gameObject.SetActive (true);
						}
						isc = itemPanel.GetChild (idx).GetComponent<InventorySlot> ();
						itemPanel.GetChild (idx).transform.GetChild (0).GetComponentInChildren<Text> ().text = ci.GetNameWithQnt ();
						isc.SetTextAlignLeft ();
						itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().sprite = ci.GetSprite ();
						itemPanel.GetChild (idx).transform.GetChild (0).GetChild (2).GetComponent<Image> ().enabled = true;
						itemPanel.GetChild (idx).transform.GetChild (0).GetComponent<Button> ().interactable = true;
						isc.itemIndex = cs.cargo.IndexOf (ci);
						isc.slotIndex = idx;
						isc.isFleet = false;
						idx ++;
					}
				}
			}
		}
		// Each row is 18 units tall, plus 5. For example, 10 rows used (idx = 10) gives a height
		// of 185.
		Vector2 panelSize = new Vector2 (itemPanel.GetComponent<RectTransform> ().sizeDelta.x, idx * 18 + 5);
		itemPanel.GetComponent<RectTransform> ().sizeDelta = panelSize;
		// Rows past the last one used are hidden, not destroyed, so later rebuilds can reuse them.
		for (; idx < itemPanel.childCount; idx++) {
			itemPanel.GetChild (idx).gameObject.SetActive (false);
		}
		// Badges are refreshed before the active tab's counter is zeroed below, and
		// UpdateNewItemsCount already hides the active tab's badge.
		UpdateNewItemsCount ();
		btnCargo.Find ("Selection").gameObject.SetActive (false);
		btnPassengers.Find ("Selection").gameObject.SetActive (false);
		btnFleet.Find ("Selection").gameObject.SetActive (false);
		// Free space shown: cargo space with two decimals, passenger seats, or free fleet space as
		// whole numbers.
		if (cargoMode == 0) {
			newItemCount = 0;
			categoryText = cs.FreeSpace (false).ToString ("0.0#");
			btnCargo.Find ("Selection").gameObject.SetActive (true);
			btnCargo.Find ("ItemCount").gameObject.SetActive (false);
		}
		if (cargoMode == 1) {
			newCrewCount = 0;
			categoryText = cs.FreeSpace (true).ToString ("0");
			btnPassengers.Find ("Selection").gameObject.SetActive (true);
			btnPassengers.Find ("ItemCount").gameObject.SetActive (false);
		}
		if (cargoMode == 2) {
			newFleetCount = 0;
			categoryText = PChar.GetFreeFleetSpace ().ToString ("0");
			btnFleet.Find ("Selection").gameObject.SetActive (true);
			btnFleet.Find ("ItemCount").gameObject.SetActive (false);
			CloseConfirmDialog ();
		}
		invGO.transform.Find ("FreeSpace").GetComponent<Text> ().text = Lang.Get (0, 179) + ": " + categoryText;
		// After the rows change, GameManager.CheckMouseOver is called again.
		GameManager.instance.CheckMouseOver ();
		btnStashMaterials.SetActive (inStation);
	}

	/// <summary>
	/// Shows a "+n" badge on each tab other than the active one that has unseen entries.
	/// </summary>
	public void UpdateNewItemsCount () {
		if (newItemCount > 0 && cargoMode != 0) {
			btnCargo.Find ("ItemCount").GetComponent<Text> ().text = "+" + newItemCount;
			btnCargo.Find ("ItemCount").gameObject.SetActive (true);
		} else
			btnCargo.Find ("ItemCount").gameObject.SetActive (false);

		if (newCrewCount > 0 && cargoMode != 1) {
			btnPassengers.Find ("ItemCount").GetComponent<Text> ().text = "+" + newCrewCount;
			btnPassengers.Find ("ItemCount").gameObject.SetActive (true);
		} else
			btnPassengers.Find ("ItemCount").gameObject.SetActive (false);

		if (newFleetCount > 0 && cargoMode != 2) {
			btnFleet.Find ("ItemCount").GetComponent<Text> ().text = "+" + newFleetCount;
			btnFleet.Find ("ItemCount").gameObject.SetActive (true);
		} else
			btnFleet.Find ("ItemCount").gameObject.SetActive (false);
	}

	/// <summary>
	/// The selection is cleared before the mode changes, because selectedItem would otherwise index
	/// the wrong list.
	/// </summary>
	public void SwitchCargoMode (int mode) {
		DeselectItems ();
		cargoMode = mode;
		CrewAssignDialog.inst.Close ();
		LoadItems ();
	}

	/// <summary>
	/// Breaks one unit of a weapon or equipment entry (type 1 or 2) into materials. It grants XP,
	/// may raise tech level and advance a scrap quest, and may add blueprint progress. The list is
	/// rebuilt and the selection follows the remaining stack if any.
	/// </summary>
	public void ScrapItem () {
		if (selectedItem == -1 || cs.cargo [selectedItem].itemType > 2)
			return;
		int itemLevel = 0, blueprintLevel = 0;
		int techLevel = 0;
		int rarity = cs.cargo [selectedItem].rarity;
		int techBonus = 0;
		string qntStr = "";
		int techLevelPevious = PChar.TechLevel ();
		CargoItem tempCI = cs.cargo [selectedItem];
		// The unit is removed first. tempCI still references the entry, so its fields are read
		// afterwards.
		cs.RemoveItem (selectedItem, 1);
		bool isScrapping = true;
		bool bpa = false;

		if (tempCI.itemType == 1) { //weapon
			TWeapon w = GameData.data.weaponList [tempCI.itemID];
			float factor = 0;
			foreach (CraftMaterial m in w.materials) {
				// Each material returns its quantity divided by 5, truncated. For example, a
				// quantity of 12 gives 2 units. A factor below 1 becomes 1 when the random roll is
				// below it.
				factor = m.quantity / 5;
				if (factor < 1 && Random.Range (0f, 1f) < factor) {
					factor = 1;
				}
				if ((int)factor > 0) {
					cs.StoreItem (3, m.itemID, 1, (int)factor, 0, -1, -1);
					if ((int)factor > 1)
						qntStr = "(" + (int)factor + ") ";
					else
						qntStr = "";
					SideInfo.AddMsg (Lang.Get (6, 18, qntStr + ItemDB.GetItemNameModified (m.itemID, 2))); //You have recovered %ItemName%
				}
			}
			// A weapon's XP level comes from its rarity-modified item level, and its blueprint
			// level from the base item level.
			itemLevel = (int)w.ItemLevelModified (rarity);
			blueprintLevel = (int)w.itemLevel;
			techLevel = w.TechLevel (rarity);
			// Crafted weapons give materials and XP but no tech-level progress and no blueprint.
			isScrapping = !w.isCrafted;
			if (!w.isCrafted)
				bpa = true;
		}
		if (tempCI.itemType == 2) { //equipment
			Equipment eq = EquipmentDB.GetEquipment (tempCI.itemID);
			// Equipment level is the base level plus rarity minus 1. For example, level 4 at
			// rarity 3 gives 6.
			itemLevel = eq.itemLevel + rarity - 1;
			blueprintLevel = eq.itemLevel;
			techLevel = eq.TechLevel (rarity);
			if (eq.effects [0].type == (int)EquipType.TechLevel)
				techBonus = (int)eq.effects [0].value;
			// Equipment always returns type-3 item 1, one more than its truncated space. For
			// example, space 2.5 gives 3 units.
			int space = 1 + (int)eq.space;
			cs.StoreItem (3, 1, 1, space, 0, -1, -1);
			if (space > 1)
				qntStr = "(" + space + ") ";
			else
				qntStr = "";
			SideInfo.AddMsg (Lang.Get (6, 18, qntStr + ItemDB.GetItemNameModified (1, 2))); //You have recovered %ItemName%

			bpa = true;
		}
		// XP is 50 + 40 × item level. For example, item level 3 gives 170.
		PChar.EarnXP (50 + itemLevel * 40, 5, blueprintLevel + 2);

		// The scrap quest only advances when GetRelevantLevelRank reports a rank above 0 for this
		// tech level.
		if (isScrapping && PChar.Char.GetRelevantLevelRank (PChar.techLevel, techLevel, techBonus, 0) > 0) {
			int questIndex = PChar.Char.GetFirstActiveQuestWithUnfinishedObjective (QuestObjectiveType.ScrapItemToImproveTechLevel);
			if (questIndex >= 0) {
				Quest q = PChar.Char.activeQuests [questIndex];
				q.par1 ++;
				PChar.Char.activeQuests [questIndex] = q;
				QuestControl.instance.VerifyQuestsByType (QuestObjectiveType.ScrapItemToImproveTechLevel);
			}
		}
		
		if (isScrapping)
			PChar.TechLevelUp (techLevel, techBonus, 0);

		SoundSys.PlaySound (11);
		// Blueprint progress is only given when the tech level before scrapping was at least the
		// item's tech level. The amount is 0.4 + 0.1 × rarity, so rarity 2 gives 0.6.
		if (bpa && techLevelPevious >= techLevel)
			PChar.Char.AddBlueprint (tempCI.itemType, tempCI.itemID, 0.4f + tempCI.rarity * 0.1f);
		
		cs.SortEverything ();
		ResetScreen ();
		LoadItems ();
		cs.UpdateAmmoBuffers ();
		if (!TryToSelectItem (tempCI.itemType, tempCI.itemID, tempCI.rarity, tempCI.stockStationID)) {
			TryToSelectNextItem (selectedSlot);
		}
	}

	/// <summary>
	/// Raises the selected weapon or equipment entry by one rarity tier. It consumes one material
	/// unit found by GetUpgradeItemForTier and stores the upgraded unit in the same place as the
	/// original.
	/// </summary>
	public void UpgradeItem () {
		if (selectedItem == -1)
			return;
		CargoItem itemSel = cs.cargo [selectedItem];
		int shipLoadoutIDAux = -1;
		if (currStation != null) {
			shipLoadoutIDAux = currStation.id;
		}
		// Returns the cargo index of a material usable for the next tier, or a negative value when
		// none is available here.
		int itemIndex = cs.GetUpgradeItemForTier (itemSel.rarity + 1, shipLoadoutIDAux, inStation);
		if (itemIndex < 0)
			return;
		// The material's ID is read before RemoveItem, which could change the indexes.
		int itemIDAux = cs.cargo [itemIndex].itemID;
		int itemTypeAux = itemSel.itemType;
		int itemIDAux2 = itemSel.itemID;
		int rarityAux = itemSel.rarity;
		int stockStationIDAux = itemSel.stockStationID;
		cs.RemoveItem (selectedItem, 1);
		// In a station, the material may be consumed from that station's stock; outside one, -1 is
		// passed.
		cs.ConsumeItem (3, itemIDAux, 1, shipLoadoutIDAux);
		// Stored as a separate entry with rarity + 1, keeping the price paid and location.
		cs.StoreItem (itemSel.itemType, itemSel.itemID, itemSel.rarity + 1, 1, itemSel.pricePaid, itemSel.stockStationID, -1);
		SoundSys.PlaySound (5);
		cs.SortEverything ();
		LoadItems ();
		int questIndex = PChar.Char.GetFirstActiveQuestWithUnfinishedObjective (QuestObjectiveType.UpgradeAnItem);
		if (questIndex >= 0) {
			Quest q = PChar.Char.activeQuests [questIndex];
			q.par1 ++;
			PChar.Char.activeQuests [questIndex] = q;
			QuestControl.instance.VerifyQuestsByType (QuestObjectiveType.UpgradeAnItem);
		}
		// Selects the new higher-rarity entry, or falls back to the old row position.
		if (!TryToSelectItem (itemTypeAux, itemIDAux2, rarityAux + 1, stockStationIDAux)) {
			TryToSelectNextItem (selectedSlot);
		}
	}

	/// <summary>
	/// The same button adds a stored ship to the fleet in cargo modes and removes a ship from the
	/// fleet in fleet mode.
	/// </summary>
	public void ButtonFleetPress () {
		if (cargoMode < 2) {
			OpenAssignCaptainDialog ();
		} else {
			ShowConfirmDialog (3);
		}
	}
	
	/// <summary>
	/// Renaming uses InputDialog mode 10 with the weapon ID for weapons, and mode 12 with the crew
	/// member ID for type-5 entries and for player fleet members.
	/// </summary>
	public void ButtonRenamePress () {
		if (cargoMode < 2) {
			int type = cs.cargo [selectedItem].itemType;
			if (type == 1) {
				InputDialog.inst.Open (10, cs.cargo [selectedItem].itemID);
			}
			if (type == 5) {
				InputDialog.inst.Open (12, cs.cargo [selectedItem].itemID);
			}
		} else if (cargoMode == 2) {
			AIMercenaryCharacter es = PChar.Char.mercenaries [selectedItem];
			if (es is PlayerFleetMember) {
				InputDialog.inst.Open (12, ((PlayerFleetMember)es).crewMemberID);
			}
		}
	}

	/// <summary>
	/// Only ship entries open the captain dialog.
	/// </summary>
	public void OpenAssignCaptainDialog () {
		if (cs.cargo [selectedItem].itemType != 4)
			return;
		SpaceShipData shipLoadoutAux = GameData.data.GetShipLoadout (cs.cargo [selectedItem].shipLoadoutID);
		// The ship is flagged as over capacity when its stored loadout exceeds the cap for either
		// check 1 or check 2.
		bool shipIsOverCap = shipLoadoutAux.CheckSpaceOverCap (1) || shipLoadoutAux.CheckSpaceOverCap (2);
		AssignCaptainDialog.inst.ShowDialog (ShipDB.GetModel (cs.cargo [selectedItem].itemID), shipIsOverCap); //assign captain
	}

	/// <summary>
	/// Turns the selected stored ship into a player fleet member commanded by captain. It checks
	/// fleet space, hands the ship's loadout to the captain, deletes the stored loadout slot,
	/// consumes the captain's type-5 entry and spawns the fleet member.
	/// </summary>
	public void AddToFleet (CrewMember captain) {
		if (selectedItem < 0 || selectedItem >= cs.cargo.Count || cs.cargo [selectedItem].itemType != 4 || captain == null)
			return;
		ShipModelData ship = ShipDB.GetModel (cs.cargo [selectedItem].itemID);
		// For example, with 2 free fleet space and a ship needing 3, the warning shows the current
		// occupancy plus 3 against the fleet limit, and nothing changes.
		if (PChar.GetFreeFleetSpace () < ship.fleetSpaceOcupied) {
			int fleetOccupied = PChar.GetFleetSpaceOcupied () + ship.fleetSpaceOcupied;
			//You cannot set more captains than the limit of %Type%. CAPACITY: %Occupied%/%Total%
			string add = Lang.Get (23, 97, "<b>" + Lang.Get (0, 93) + "</b>", "<b>" + fleetOccupied + "</b>", "<b>" + PChar.FleetCommander (true) + "</b>");
			InfoPanelControl.inst.ShowWarning (add, 1, true);
			DeactivateTooltip ();
			PChar.ShowTutorial (73);
			return;
		}
		// The loadout is read before the cargo entry is removed and its slot deleted, so the
		// captain keeps the ship's fittings.
		captain.aiChar.shipData = cs.cargo [selectedItem].GetShipLoadout ();
		int landedShipIndex = cs.cargo [selectedItem].shipLoadoutID;
		captain.aiChar.shipData.shipModelID = ship.id;
		cs.RemoveItem (selectedItem, 1);
		GameData.data.DeleteShipLoadout (landedShipIndex);
		int shipLoadoutIDAux = -1;
		if (currStation != null) {
			shipLoadoutIDAux = currStation.id;
		}
		// The captain is consumed from this station's stock when docked, or from ship cargo
		// otherwise.
		cs.ConsumeItem (5, captain.id, 1, shipLoadoutIDAux);
		GameManager.instance.CreatePlayerFleetMember (captain);
		FleetControl.instance.UpdatePositions (-1);
		FleetControl.instance.Refresh (false);
		// The new ship counts toward the fleet tab's unseen badge.
		newFleetCount++;
		ResetScreen ();
		LoadItems ();
	}

	/// <summary>
	/// Scans the visible rows for a cargo entry matching all four keys and clicks it as a user
	/// would. It returns false when no row matches, including in fleet mode, where rows point into
	/// a different list.
	/// </summary>
	public bool TryToSelectItem (int itemType, int itemID, int rarity, int stationID) {
		CargoItem ci = null;
		InventorySlot isc = null;
		for (int i = 0; i < itemPanel.childCount; i ++) {
			if (itemPanel.GetChild (i).gameObject.activeSelf) {
				isc = itemPanel.GetChild (i).GetComponent<InventorySlot> ();
				// Header rows (itemIndex -1) and out-of-range indexes are skipped.
				if (isc.itemIndex >= 0 && isc.itemIndex < cs.cargo.Count) {
					ci = cs.cargo [isc.itemIndex];
					if (ci.itemType == itemType && ci.itemID == itemID && ci.rarity == rarity && ci.stockStationID == stationID) {
						// SlotClick is expected to go back through SelectItem for this row;
						// ShowSelectImage then turns on its highlight.
						isc.SlotClick ();
						isc.ShowSelectImage ();
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// After a row disappears, selects the row now at the same position, or else the one directly
	/// above it, skipping headers. Auto actions are not triggered, so a held Shift does not repeat
	/// an action.
	/// </summary>
	public bool TryToSelectNextItem (int slotIndex) {
		InventorySlot isc = null;
		if (itemPanel.GetChild (slotIndex) != null && itemPanel.GetChild (slotIndex).gameObject.activeSelf) {
			isc = itemPanel.GetChild (slotIndex).GetComponent<InventorySlot> ();
			if (isc.itemIndex == -1)
				isc = null;
		}
		if (isc == null) {
			int i = slotIndex - 1;
			if (i >= 0 && itemPanel.GetChild (i) != null && itemPanel.GetChild (i).gameObject.activeSelf) {
				isc = itemPanel.GetChild (i).GetComponent<InventorySlot> ();
				if (isc.itemIndex == -1)
					isc = null;
			}
		}
		if (isc != null && isc.itemIndex != -1) {
			isc.SlotClickNoAutoActions ();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Leaves the sell button off and clears the selection before a rebuild.
	/// </summary>
	private void ResetScreen () {
		sellPanel.transform.GetChild (0).GetComponent<Button> ().interactable = false;
		DeselectItems ();
	}

	/// <summary>
	/// Removes every row highlight, clears selectedItem and hides all action buttons. The stash
	/// button stays visible in a station. selectedSlot is kept so that reselect-by-position still
	/// works.
	/// </summary>
	public void DeselectItems () {
		for (int i = 0; i < itemPanel.childCount; i ++) {
			itemPanel.GetChild (i).transform.GetChild (0).GetChild (0).gameObject.SetActive (false);
		}
		selectedItem = -1;
		sellPanel.SetActive (false);
		btnEquip.SetActive (false);
		btnLoad.SetActive (false);
		btnLoadX.SetActive (false);
		btnLoadAll.SetActive (false);
		btnJettison.SetActive (false);
		btnJettisonX.SetActive (false);
		btnDestroy.SetActive (false);
		btnDestroyAll.SetActive (false);
		btnUpgradeItem.SetActive (false);
		btnRename.SetActive (false);
		btnAddToFleet.SetActive (false);
		btnScrapItem.SetActive (false);
		btnStashMaterials.SetActive (inStation);
	}

	/// <summary>
	/// Mode 1 opens the window outside any station and mode 2 opens it for the station shown in
	/// docking. Any other mode keeps currStation as it was. The list is built, and ammo buffers are
	/// refreshed before it, then the selection is cleared, the window shown and ship controls
	/// blocked.
	/// </summary>
	public void Open (int mode, bool updateShipInfo = true) {
		if (mode == 1) {
			currStation = null;
			PChar.ShowTutorial (3);
		}
		else if (mode == 2) {
			currStation = transform.parent.Find ("StationDocking").GetComponent<DockingUI> ().station;
		}
		this.updateShipInfo = updateShipInfo;
		cs.UpdateAmmoBuffers ();
		// LoadItems runs before ResetScreen, so the rows exist when the selection is cleared.
		LoadItems ();
		ResetScreen ();
		invGO.SetActive (true);
		UpdateCredits ();
		sellPanel.SetActive (false);
		// Player controls stay blocked until Close is called with blockRelease true.
		pc.BlockControls ();
		SideInfo.SetDiscreet ();
	}
	
	/// <summary>
	/// Hides the window and its dialogs. Passing false keeps controls blocked and the side info
	/// discreet, for callers that move straight into another panel.
	/// </summary>
	public void Close (bool blockRelease = true) {
		DeactivateTooltip ();
		invGO.SetActive (false);
		confirmPanel.SetActive (false);
		InputDialog.inst.Close ();
		CrewAssignDialog.inst.Close ();
		if (blockRelease) {
			pc.ReleaseControls ();
			SideInfo.SetNormal ();
		}
	}

	/// <summary>
	/// Toggle bound to the inventory key; it always opens in mode 1, the non-station mode.
	/// </summary>
	public void OpenClose () {
		if (!isOpen) {
			Open (1, true);
		} else {
			Close (true);
		}
	}

	/// <summary>
	/// Returns the cargo index of a material that could raise the selected weapon or equipment
	/// entry by one tier, or -1 when nothing is selected, the entry is of another type, or no
	/// material exists. This station's ID is passed when docked.
	/// </summary>
	int TierUpgradePossible () {
		if (selectedItem == -1 || selectedItem >= cs.cargo.Count)
			return -1;
		if (cs.cargo [selectedItem].itemType > 2)
			return -1;
		int rarityAux = cs.cargo [selectedItem].rarity + 1;
		return cs.GetUpgradeItemForTier (rarityAux, inStation ? currStation.id : -1, inStation);
	}

	/// <summary>
	/// Builds the tooltip text naming the material that would be consumed and the upgraded item's
	/// name.
	/// </summary>
	public void ShowUpgradeTooltip () {
		int index = TierUpgradePossible ();
		if (index < 0)
			return;
		Item itemConsumed = ItemDB.GetItem (cs.cargo [index].itemID);
		CargoItem ci = cs.cargo [selectedItem];
		GenericCargoItem gci2 = new GenericCargoItem (ci.itemType, ci.itemID, ci.rarity + 1, null, null, null, ci.extraData);
		string txtString = "<b>" + Lang.Get (5, 364) + "</b>\n\n";
		txtString += Lang.Get (5, 365, ItemDB.GetItemNameModified (itemConsumed, 1), "<b>" + gci2.name + "</b>");
		tooltip.sprite = null;
		tooltip.showExtras = false;
		tooltip.showImageText = false;
		tooltip.ShowItem (txtString);
	}

	/// <summary>
	/// Shows the item tooltip for a cargo entry, with a comparison in tooltip2 against installed
	/// equipment or the current ship. For fleet rows, it shows the member's description text with
	/// its ship image.
	/// </summary>
	public void ActivateTooltip (int itemIndex, bool isFleet) {
		if (itemIndex < 0)
			return;
		// Entries with a negative itemID get no tooltip.
		if (!isFleet && cs.cargo [itemIndex].itemID >= 0) {
			CargoItem ci = cs.cargo [itemIndex];
			ShipModelData smd = ss.stats.modelData;
			GenericCargoItem gci = new GenericCargoItem (ci.itemType, ci.itemID, ci.rarity, null, smd, ss, ci.extraData);
			GenericCargoItem gci2 = null;
			if (ci.itemType == 3) {
				// Type-3 tooltips use ItemDB's text, which also takes the price paid and quantity.
				gci.str = ItemDB.GetItemString (ci.itemID, ci.pricePaid, cs.cargo [itemIndex].qnt, ci.extraData);
			}
			if (ci.itemType == 2) {
				// Compares against any installed equipment that would conflict, counting
				// unavailable ones too.
				InstalledEquipment ie = GameData.data.spaceShipData.GetUniqueEquipmentInstalled (
					                        EquipmentDB.GetEquipment (ci.itemID), true);
				if (ie != null)
					gci2 = new GenericCargoItem (2, ie.equipmentID, ie.rarity, null, smd, ss, null);
			}
			if (ci.itemType == 4) {
				// A stored ship is described with its own loadout and compared against the current
				// ship's model.
				gci.UpdateStringForSpaceship (smd, null, ci.GetShipLoadout ());
				gci2 = new GenericCargoItem (4, smd.id, smd.rarity, null, null, ss, null);
				if (smd.hangarShipSpace > 0)
					PChar.ShowTutorial (77);
			}
			// Weapon and equipment extras are added after the shared tooltip is shown.
			Tooltip.ShowTooltipGlobal (gci, gci2, tooltip, tooltip2);
			if (ci.itemType == 1) {
				string gunSpace = ColorSys.gray + Lang.Get (5, 151) + ": </color><b>" + gci.space + "</b>";
				tooltip.ShowExtras (gunSpace, GameData.data.weaponList [ci.itemID].GetWeaponType (ColorSys.infoText2), "\n");
			}
			if (gci.itemType == 2) {
				Equipment eq = EquipmentDB.GetEquipment (gci.itemID);
				tooltip.ShowExtras ("", eq.GetEquipmentType (ColorSys.infoText2), "\n");
			}
		}
		// itemIndex indexes PChar.Char.mercenaries here, as set by LoadItems for fleet rows.
		if (isFleet) {
			AIMercenaryCharacter aiMercChar = PChar.Char.mercenaries [itemIndex];
			string add = aiMercChar.GetFleetMemberString ();
			tooltip.sprite = aiMercChar.ModelData ().image;
			tooltip.showExtras = false;
			tooltip.showImageText = false;
			// The text is padded with leading spaces when the tooltip has a ship sprite; without a
			// sprite there is no padding.
			string addRight = "               ";
			if (tooltip.sprite == null)
				addRight = "";
			tooltip.ShowItem (addRight + add);
		}
	}

	/// <summary>
	/// Guards on null so it can run before Start has found the tooltips.
	/// </summary>
	public void DeactivateTooltip () {
		if (tooltip != null)
			tooltip.gameObject.SetActive (false);
		if (tooltip2 != null)
			tooltip2.gameObject.SetActive (false);
	}
}
