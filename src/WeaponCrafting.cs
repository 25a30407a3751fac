/*
 * Runs the weapon-crafting screen of the docking UI. The player picks core components, boosters
 * and modifiers, which are kept as id/quantity pairs in currComponents and currModifiers. Every
 * change goes through CalculateAll: it rebuilds a fresh TWeapon from those lists, repopulates both
 * pick lists with their enabled state, resizes and relabels the selected-item panels, and prints
 * stats, materials and cost. BuildWeapon checks the tech cap, credits and station materials, then
 * consumes them, registers the weapon in GameData and stores it in cargo. The static
 * AddWeaponToShip uses only static fields: it instantiates one of three lazily loaded prefabs
 * under a ship transform. Start must run first, since every other member relies on the transforms
 * and components it caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponCrafting : MonoBehaviour
{
	// Inspector fields
	public GameObject componentSlot;
	/// <summary>
	/// Prefab for modifier rows, used the same way as componentSlot.
	/// </summary>
	public GameObject modifierSlot;
	// Static fields
	public static GameObject weaponObj;
	public static GameObject beamWeaponObj;
	public static GameObject missleObj;
	// Static fields - private
	private static Boolean loadedStaticObjects;
	// Non-static fields - [HideInInspector]
	[HideInInspector] public TWeapon currWeapon;
	// Non-static fields - private
	private Transform componentsPanel;
	private Transform selComponentsPanel;
	private Transform modifiersPanel;
	private Transform selModifiersPanel;
	private GameObject MainPanel;
	private BlueprintCrafting blueprintCrafting;
	private ShipEnhancement shipEnhancement;
	private Tooltip tooltip;
	/// <summary>
	/// Each component id appears at most once, because AddComponent merges duplicates into qnt.
	/// Cores and boosters share the list and are told apart by the looked-up isBooster.
	/// </summary>
	private List<SelectedItems> currComponents;
	/// <summary>
	/// Sorted by ascending id after each AddModifier. CalculateWeaponStats may append default
	/// modifiers and drop invalid ones.
	/// </summary>
	private List<SelectedItems> currModifiers;
	private Text resultText1;
	private Text resultText2;
	private Text compareText;
	private InputField resultWeaponName;
	/// <summary>
	/// One entry per exclusive group, indices 0–9. Each entry holds the id of the modifier that
	/// claimed the group in the last calculation, or -1. LoadItems uses it to disable rival
	/// modifiers.
	/// </summary>
	private Int32[] modGroupSelected;
	private CargoSystem cargoSystem;
	private InfoPanelControl ipc;
	private PlayerControl pc;
	private SpaceShip ss;
	/// <summary>
	/// Sum of valueCost × quantity over the current modifiers. It multiplies the weapon price in
	/// GetCraftingCost.
	/// </summary>
	private Single costMod;
	private Int32 itemCompareType;
	/// <summary>
	/// Passed to TWeapon.GetWeaponString for both the compare text and the result text. It is
	/// restored onto showRawToggle in Open.
	/// </summary>
	private Boolean compareItemRaw;
	private Toggle showRawToggle;
	private Text freeBoosterText;
	/// <summary>
	/// Id highlighted in the pick list, or -1; AddComponent adds one unit of it.
	/// </summary>
	private Int32 selectedCompID = -1;
	/// <summary>
	/// Id highlighted in the selected-components list, or -1; RemoveComponent removes one unit of
	/// it.
	/// </summary>
	private Int32 selectedComp2 = -1;
	/// <summary>
	/// Lookup index for Crafting.GetWeaponModifier chosen in the pick list, or -1.
	/// </summary>
	private Int32 selectedMod = -1;
	/// <summary>
	/// Id highlighted in the selected-modifiers list, or -1.
	/// </summary>
	private Int32 selectedMod2 = -1;
	/// <summary>
	/// Id of the core used in the last calculation, or -1. LoadItems disables every other core.
	/// </summary>
	private Int32 baseCompSelected = -1;
	/// <summary>
	/// Index into GameData weaponList plus rarity of the comparison item. Both are -1 until
	/// SetWeaponCompareText runs, and Open and SetShowRawWeapon redraw from them.
	/// </summary>
	private Int32 itemCompareID = -1;
	private Int32 itemCompareRarity = -1;
	/// <summary>
	/// Product of every modifier's freeBoosterMod^qnt, reset to 1 on each calculation.
	/// ShowWeaponStats scales the core count by it.
	/// </summary>
	private Single freeBoosterMod = 1f;

	// Properties
	public Boolean isActive
	{
		// Reflects only the Weapons panel, not this component's own GameObject.
		get { return MainPanel.activeSelf; }
	}

	// Methods
	private void Start()
	{
		// The panels are found by fixed child names; if a name is missing, Find returns null and
		// the chained call throws.
		MainPanel = transform.Find("Weapons").gameObject;
		blueprintCrafting = transform.GetComponent<BlueprintCrafting>();
		shipEnhancement = transform.GetComponent<ShipEnhancement>();
		Transform componentsRoot = MainPanel.transform.Find("Panels").Find("Components");
		componentsPanel = componentsRoot.Find("ScrollView").Find("Panel");
		freeBoosterText = componentsRoot.Find("FreeBoosterText").GetComponent<Text>();
		modifiersPanel = MainPanel.transform.Find("Panels").Find("Modifiers").Find("ScrollView").Find("Panel");
		selComponentsPanel = MainPanel.transform.Find("MixPanels").Find("Components").Find("ScrollView").Find("Panel");
		selModifiersPanel = MainPanel.transform.Find("MixPanels").Find("Modifiers").Find("ScrollView").Find("Panel");
		Transform result = MainPanel.transform.Find("Result");
		resultText1 = result.Find("Text1").GetComponent<Text>();
		resultText2 = result.Find("Text2").GetComponent<Text>();
		compareText = result.Find("CompareText").GetComponent<Text>();
		showRawToggle = result.Find("ShowRawToggle").GetComponent<Toggle>();
		resultWeaponName = result.Find("EdtWeaponName").GetComponent<InputField>();
		// Tooltip and InfoPanel are siblings found two levels up the hierarchy.
		tooltip = transform.parent.parent.Find("Tooltip").GetComponent<Tooltip>();
		// The player is found by tag; CargoSystem, PlayerControl and SpaceShip are read from that
		// same GameObject.
		cargoSystem = GameObject.FindGameObjectWithTag("Player").GetComponent<CargoSystem>();
		pc = cargoSystem.GetComponent<PlayerControl>();
		ss = pc.GetComponent<SpaceShip>();
		ipc = transform.parent.parent.Find("InfoPanel").GetComponent<InfoPanelControl>();
		currComponents = new List<SelectedItems>();
		currModifiers = new List<SelectedItems>();
		// Ten -1 entries, one per exclusive modifier group.
		modGroupSelected = new Int32[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
		// Both this GameObject and the panel start hidden; Open later shows only the panel.
		gameObject.SetActive(false);
		MainPanel.SetActive(false);
	}

	public void Open()
	{
		// Runs before the panel becomes visible, so the pick lists already reflect the kept
		// recipe.
		LoadItems();
		MainPanel.SetActive(true);
		blueprintCrafting.Close();
		shipEnhancement.Close();
		// Mode 1 clears the pick-list highlights for both components and modifiers.
		DeselectItems(1);
		// Recalculates only when a recipe survives from before; false keeps the name the player
		// typed.
		if (currComponents.Count > 0)
			CalculateAll(false);
		showRawToggle.isOn = compareItemRaw;
		if (itemCompareID >= 0)
			SetWeaponCompareText(itemCompareID, itemCompareRarity);
	}

	/// <summary>
	/// Empties the recipe and redraws. With no core left, ShowWeaponStats returns early, so the
	/// count and free-booster lines are written here, both showing 0.
	/// </summary>
	public void ResetWeapon()
	{
		currModifiers.Clear();
		currComponents.Clear();
		CalculateAll(true);
		resultText2.text = Lang.Get(5, 136) + ": " + TotalComponents();
		freeBoosterText.text = Lang.Get(5, 363) + ":\n<b>" + ColorSys.mediumGray + "0</color></b>";
	}

	/// <summary>
	/// Counts every unit of every component and modifier. For example, 2 cores + 1 booster + 3
	/// modifier units = 6, which is compared against PChar.TechLevel() as the cap.
	/// </summary>
	private Int32 TotalComponents()
	{
		Int32 total = 0;
		for (Int32 i = 0; i < currComponents.Count; i++)
			total += currComponents[i].qnt;
		for (Int32 i = 0; i < currModifiers.Count; i++)
			total += currModifiers[i].qnt;
		return total;
	}

	/// <summary>
	/// Mode 0 counts core units only and mode 1 booster units only; any other mode returns 0.
	/// </summary>
	private Int32 TotalComponents(Int32 mode)
	{
		Int32 total = 0;
		for (Int32 i = 0; i < currComponents.Count; i++)
		{
			WeaponComponent comp = Crafting.GetWeaponComponent(currComponents[i].id);
			if ((mode == 0 && comp.isBooster == 0) || (mode == 1 && comp.isBooster > 0))
				total += currComponents[i].qnt;
		}
		return total;
	}

	/// <summary>
	/// Stores the index and rarity so the text can be redrawn when the raw toggle changes or the
	/// panel reopens.
	/// </summary>
	public void SetWeaponCompareText(Int32 index, Int32 rarity)
	{
		itemCompareType = 1;
		itemCompareID = index;
		itemCompareRarity = rarity;
		TWeapon weapon = GameData.data.weaponList[index];
		String text = TWeapon.GetWeaponString(weapon, rarity, true, false, ss, null, compareItemRaw);
		text = text + "\n\n" + ColorSys.gray + Lang.Get(5, 151) + ": </color><b>" + weapon.space + "</b>";
		compareText.text = ColorSys.infoText2 + "<size=13>(" + Lang.Get(5, 283) + ")</size></color>\n" + text;
	}

	/// <summary>
	/// Redraws the compare text and the result. Passing true also overwrites the name field with
	/// the generated name.
	/// </summary>
	public void SetShowRawWeapon(Boolean mode)
	{
		compareItemRaw = mode;
		if (itemCompareID >= 0)
			SetWeaponCompareText(itemCompareID, itemCompareRarity);
		ShowWeaponStats(1, true);
	}

	public void AddComponent()
	{
		if (selectedCompID < 0)
			return;
		// >= stops adding once the cap is reached: at tech level 5 with 5 units, nothing more can
		// be added.
		if (TotalComponents() >= PChar.TechLevel())
		{
			ipc.ShowWarning(Lang.Get(6, 2), 1, true);
			return;
		}
		WeaponComponent comp = Crafting.GetWeaponComponent(selectedCompID);
		SelectedItems item = default(SelectedItems);
		item.id = comp.id;
		item.qnt = 1;
		Int32 found = -1;
		// The loop stops at the first entry with the same id.
		for (Int32 i = 0; i < currComponents.Count && found < 0; i++)
		{
			if (currComponents[i].id == comp.id)
				found = i;
		}
		if (found >= 0)
		{
			item = currComponents[found];
			// For boosters, isBooster doubles as the stack limit: a value of 3 allows at most 3
			// units. Cores, where it is 0, are bounded only by the total cap.
			if (comp.isBooster > 0 && item.qnt == comp.isBooster)
				return;
			item.qnt++;
			currComponents[found] = item;
		}
		else
		{
			currComponents.Add(item);
		}
		// true regenerates the suggested weapon name.
		CalculateAll(true);
	}

	/// <summary>
	/// id comes from a selected-list row; index is that row's child position and is used only to
	/// show its highlight.
	/// </summary>
	public void SelectComponent2(Int32 id, Int32 index)
	{
		if (id == -1)
			return;
		if (Crafting.GetWeaponComponent(id) != null)
		{
			// Mode 0 clears only the selected-components highlights.
			DeselectItems2(0);
			selComponentsPanel.GetChild(index).Find("Button").Find("SelectImage").gameObject.SetActive(true);
			selectedComp2 = id;
		}
	}

	/// <summary>
	/// If no row is highlighted, one unit of the first selected row is removed. The automatic pick
	/// is cleared afterwards, so each click picks again.
	/// </summary>
	public void RemoveComponent()
	{
		Boolean autoSelected = false;
		if (selectedComp2 < 0)
		{
			if (selComponentsPanel.childCount > 0)
			{
				selectedComp2 = selComponentsPanel.GetChild(0).GetComponent<WeaponComponentSlot>().id;
				autoSelected = true;
			}
			else
			{
				return;
			}
		}
		WeaponComponent comp = Crafting.GetWeaponComponent(selectedComp2);
		for (Int32 i = 0; i < currComponents.Count; i++)
		{
			if (currComponents[i].id == comp.id)
			{
				// Removing the last unit deletes the entry and drops the selection. Otherwise the
				// quantity drops by one and the selection stays, so repeated clicks keep removing
				// the same component.
				if (currComponents[i].qnt == 1)
				{
					currComponents.RemoveAt(i);
					selectedComp2 = -1;
				}
				else
				{
					SelectedItems item = currComponents[i];
					item.qnt--;
					currComponents[i] = item;
				}
			}
		}
		if (autoSelected)
			selectedComp2 = -1;
		CalculateAll(true);
	}

	/// <summary>
	/// index serves both as the lookup index into Crafting's modifiers and as the child position of
	/// the pick-list row that gets highlighted.
	/// </summary>
	public void SelectModifier(Int32 index)
	{
		if (index == -1)
			return;
		if (Crafting.GetWeaponModifier(index) != null)
		{
			// Mode 2 clears only the modifier pick-list highlights.
			DeselectItems(2);
			modifiersPanel.GetChild(index).Find("Button").Find("SelectImage").gameObject.SetActive(true);
			selectedMod = index;
		}
	}

	public void AddModifier()
	{
		if (selectedMod < 0)
			return;
		// Modifier units count toward the same tech-level cap as components.
		if (TotalComponents() >= PChar.TechLevel())
		{
			ipc.ShowWarning(Lang.Get(6, 2), 1, true);
			return;
		}
		WeaponModifier mod = Crafting.GetWeaponModifier(selectedMod);
		SelectedItems item = default(SelectedItems);
		item.id = mod.id;
		item.qnt = 1;
		Int32 found = -1;
		for (Int32 i = 0; i < currModifiers.Count && found < 0; i++)
		{
			if (currModifiers[i].id == mod.id)
				found = i;
		}
		if (found >= 0)
		{
			item = currModifiers[found];
			// allowedInstances caps how many units of one modifier can stack.
			if (item.qnt == mod.allowedInstances)
				return;
			item.qnt++;
			currModifiers[found] = item;
		}
		else
		{
			currModifiers.Add(item);
		}
		// Keeping the list ordered by id makes the modifier stat steps and name wrappings apply in
		// ascending id order.
		SortModifiers();
		CalculateAll(true);
	}

	/// <summary>
	/// In-place exchange sort by ascending id; a list with fewer than two entries is left
	/// unchanged.
	/// </summary>
	public void SortModifiers()
	{
		if (currModifiers == null || currModifiers.Count < 2)
			return;
		for (Int32 i = 0; i < currModifiers.Count - 1; i++)
		{
			for (Int32 j = i + 1; j < currModifiers.Count; j++)
			{
				if (currModifiers[i].id > currModifiers[j].id)
				{
					SelectedItems temp = currModifiers[i];
					currModifiers[i] = currModifiers[j];
					currModifiers[j] = temp;
				}
			}
		}
	}

	/// <summary>
	/// Mirrors RemoveComponent, using the selected-modifiers panel and selectedMod2.
	/// </summary>
	public void RemoveModifier()
	{
		Boolean autoSelected = false;
		if (selectedMod2 < 0)
		{
			if (selModifiersPanel.childCount > 0)
			{
				selectedMod2 = selModifiersPanel.GetChild(0).GetComponent<WeaponModifierSlot>().id;
				autoSelected = true;
			}
			else
			{
				return;
			}
		}
		WeaponModifier mod = Crafting.GetWeaponModifier(selectedMod2);
		for (Int32 i = 0; i < currModifiers.Count; i++)
		{
			if (currModifiers[i].id == mod.id)
			{
				if (currModifiers[i].qnt == 1)
				{
					currModifiers.RemoveAt(i);
					selectedMod2 = -1;
				}
				else
				{
					SelectedItems item = currModifiers[i];
					item.qnt--;
					currModifiers[i] = item;
				}
			}
		}
		if (autoSelected)
			selectedMod2 = -1;
		CalculateAll(true);
	}

	public void SelectModifier2(Int32 id, Int32 index)
	{
		if (id == -1)
			return;
		if (Crafting.GetWeaponModifier(id) != null)
		{
			// Mode 2 clears only the selected-modifiers highlights.
			DeselectItems2(2);
			selModifiersPanel.GetChild(index).Find("Button").Find("SelectImage").gameObject.SetActive(true);
			selectedMod2 = id;
		}
	}

	/// <summary>
	/// True when any entry has isBooster 0. Without a core the result is not shown, BuildWeapon
	/// refuses, and every modifier stays disabled.
	/// </summary>
	private Boolean HasWeaponCore()
	{
		for (Int32 i = 0; i < currComponents.Count; i++)
		{
			if (Crafting.GetWeaponComponent(currComponents[i].id).isBooster == 0)
				return true;
		}
		return false;
	}

	public void BuildWeapon()
	{
		if (currWeapon.damage <= 0f || currComponents.Count < 1)
			return;
		if (!HasWeaponCore())
			return;
		// Uses > where the add methods use >=, so a recipe exactly at the cap can still be built.
		if (TotalComponents() > PChar.TechLevel())
		{
			ipc.ShowWarning(Lang.Get(6, 2), 1, true);
			return;
		}
		// The cost comes from currWeapon as last calculated, so the recipe must have gone through
		// CalculateAll.
		Single cost = GetCraftingCost();
		if (cargoSystem.credits < cost)
		{
			ipc.ShowWarning(Lang.Get(6, 34), 1, true);
			return;
		}
		DockingUI docking = transform.parent.GetComponent<DockingUI>();
		Int32 stationID = docking.station.id;
		Station station = docking.station;
		Boolean hasMaterials = true;
		// Every material is checked before anything is consumed, so a shortfall leaves cargo and
		// credits untouched.
		foreach (CraftMaterial mat in currWeapon.materials)
		{
			if (cargoSystem.CheckCargoItemQuantity(3, mat.itemID, stationID, true) < mat.quantity)
				hasMaterials = false;
		}
		if (!hasMaterials)
		{
			InfoPanelControl.inst.ShowWarning(Lang.Get(5, 379), 1, true);
			return;
		}
		// Rarity starts at 1 and becomes 2 when SK[34] is 1 and the player's reputation rank with
		// the station's faction is at least 1.
		Int32 rarity = 1;
		if (PChar.Char.SK[34] == 1 && station != null && PChar.GetRepRank(station.factionIndex) >= 1)
			rarity++;
		// Beam weapons get speed 10000 just before registration.
		if (currWeapon.compType == WeaponCompType.BeamWeaponObject)
			currWeapon.speed = 10000;
		foreach (CraftMaterial mat in currWeapon.materials)
			cargoSystem.ConsumeItem(3, mat.itemID, mat.quantity, stationID);
		cargoSystem.credits -= cost;
		// If the ship has room for the weapon's space, stationID becomes -1 for StoreItem;
		// otherwise the station id is passed.
		if (cargoSystem.FreeSpace(false) >= currWeapon.space)
			stationID = -1;
		currWeapon.dropLevel = DropLevel.DontDrop;
		currWeapon.name = resultWeaponName.text;
		// AddWeaponData returns the registered index. That index replaces the 99999 set during
		// calculation and feeds StoreItem and the XP price lookup.
		Int32 weaponIndex = GameData.data.AddWeaponData(currWeapon);
		currWeapon.index = weaponIndex;
		cargoSystem.StoreItem(1, weaponIndex, rarity, 1, 0f, stationID, -1);
		// XP is 12% of the registered weapon's price at the built rarity: a price of 1000 gives
		// 120.
		PChar.EarnXP(GameData.data.weaponList[weaponIndex].price(rarity) * 0.12f, 0, currWeapon.itemLevel);
		SoundSys.PlaySound(11, true);
		SideInfo.AddMsg(Lang.Get(6, 68, "<b>" + currWeapon.GetNameModified(rarity, 1) + "</b>"));
		PChar.TechLevelUp(currWeapon.techLevel, 0, -0.2f + PChar.Char.techLevelXpMod);
		// CalculateWeaponStats assigns a new TWeapon, so later edits in the panel do not go
		// through the object just passed to AddWeaponData. false keeps the typed name.
		CalculateAll(false);
	}

	private static void ValidateStaticObjects()
	{
		if (loadedStaticObjects)
			return;
		// as GameObject yields null when an asset is missing or has another type.
		weaponObj = Resources.Load("Crafting/Weapon") as GameObject;
		beamWeaponObj = Resources.Load("Crafting/Beam Weapon") as GameObject;
		missleObj = Resources.Load("Crafting/Missle") as GameObject;
		loadedStaticObjects = true;
	}

	public static void AddWeaponToShip(TWeapon weap, SByte slot, Int32 rarity, KeyCode key, Transform transDest, Int32 ewdIndex = -1, Boolean isPlayer = false, Single delayTime = 0f, SpaceShip ss = null)
	{
		// Without a destination it logs and returns, creating nothing.
		if (transDest == null)
		{
			Debug.Log("ERROR on AddWeaponToShip - No destination transform");
			return;
		}
		ValidateStaticObjects();
		// weaponObj covers WeaponObject and any compType not listed in the switch.
		GameObject prefab = weaponObj;
		switch (weap.compType)
		{
			case WeaponCompType.BeamWeaponObject:
				prefab = beamWeaponObj;
				break;
			case WeaponCompType.MissileObject:
				prefab = missleObj;
				break;
		}
		GameObject weaponGO = Instantiate<GameObject>(prefab, transDest.position, transDest.rotation);
		// Spawned at the pose of transDest and parented under its Weapons child.
		weaponGO.transform.SetParent(transDest.Find("Weapons"));
		weaponGO.name = weap.name;
		Weapon weapon = weaponGO.GetComponent<Weapon>();
		weapon.wRef = weap;
		weapon.rarity = rarity;
		weapon.equipedWeaponDataIndex = ewdIndex;
		// Projectile and audio assets are fetched by the weapon's stored names, under fixed folder
		// prefixes.
		weapon.projectileRef = ObjManager.GetProj("Projectiles/" + weap.projectileName);
		weapon.audioToPlay = ObjManager.GetAudio("Audio/" + weap.audioName);
		// Scale depends on the type: weapon objects are (s, 1, s), beams (1, 0.8s, 1) and missiles
		// uniform. For example, a beam with size 1.2 gets (1, 0.96, 1).
		if (weap.compType == WeaponCompType.WeaponObject)
			weapon.size = new Vector3(weap.size, 1f, weap.size);
		if (weap.compType == WeaponCompType.BeamWeaponObject)
		{
			// Each beam weapon gets its own LaserBeam cloned from the named template.
			LaserBeam beam = Instantiate<LaserBeam>(ObjManager.GetLaser("Projectiles/LaserBeams/" + weap.beamName));
			weaponGO.GetComponent<BeamWeapon>().baseLaserBeamObject = beam;
			weapon.size = new Vector3(1f, weap.size * 0.8f, 1f);
		}
		if (weap.compType == WeaponCompType.MissileObject)
			weapon.size = new Vector3(weap.size, weap.size, weap.size);
		weapon.key = key;
		weapon.delayTime = delayTime;
		weapon.weaponSlotIndex = slot;
		// Load runs only after every field above has been assigned.
		weapon.Load(true);
	}

	/// <summary>
	/// Makes each selected panel hold exactly one child per list entry. If there are 5 children and
	/// 3 entries, diff 2 destroys the last two. If there is 1 child and 3 entries, diff -2 skips
	/// the destroy loop, and after negation creates 2 slots in mode 2.
	/// </summary>
	private void UpdateSlotsNumber()
	{
		Int32 diff = selComponentsPanel.childCount - currComponents.Count;
		for (Int32 i = 0; i < diff; i++)
			Destroy(selComponentsPanel.GetChild(selComponentsPanel.childCount - i - 1).gameObject);
		diff *= -1;
		for (Int32 i = 0; i < diff; i++)
		{
			GameObject slotGO = Instantiate<GameObject>(componentSlot);
			slotGO.transform.SetParent(selComponentsPanel, false);
			slotGO.GetComponent<WeaponComponentSlot>().mode = 2;
		}
		RectTransform compRect = selComponentsPanel.GetComponent<RectTransform>();
		// Each row takes 20 units of height, plus 10 for padding.
		compRect.sizeDelta = new Vector2(compRect.sizeDelta.x, currComponents.Count * 20 + 10);

		diff = selModifiersPanel.childCount - currModifiers.Count;
		for (Int32 i = 0; i < diff; i++)
			Destroy(selModifiersPanel.GetChild(selModifiersPanel.childCount - i - 1).gameObject);
		diff *= -1;
		for (Int32 i = 0; i < diff; i++)
		{
			GameObject slotGO = Instantiate<GameObject>(modifierSlot);
			slotGO.transform.SetParent(selModifiersPanel, false);
			slotGO.GetComponent<WeaponModifierSlot>().mode = 2;
		}
		RectTransform modRect = selModifiersPanel.GetComponent<RectTransform>();
		modRect.sizeDelta = new Vector2(modRect.sizeDelta.x, currModifiers.Count * 20 + 10);
	}

	/// <summary>
	/// Only records the id; the button's own selection state shows the highlight.
	/// </summary>
	public void SelectComponent(Int32 index, Int32 id)
	{
		if (index == -1)
			return;
		if (Crafting.GetWeaponComponent(id) != null)
		{
			DeselectItems(0);
			selectedCompID = id;
		}
	}

	public void LoadItems()
	{
		// Slot counts are fixed first, because UpdateRightPanels fills rows by child position.
		UpdateSlotsNumber();
		WeaponComponent coreComp = null;
		// Finds the chosen core; if several cores were present, the last one wins.
		for (Int32 i = 0; i < currComponents.Count; i++)
		{
			WeaponComponent comp = Crafting.GetWeaponComponent(currComponents[i].id);
			if (comp.isBooster == 0)
				coreComp = comp;
		}

		Int32 count = 0;
		for (Int32 i = 0; i < Crafting.GetWeaponComponentsCount(); i++)
		{
			WeaponComponent comp = Crafting.GetWeaponComponent(i);
			if (comp == null)
				continue;
			Boolean isCore = comp == coreComp;
			Boolean isBooster = comp.isBooster > 0;
			// With no core chosen, only cores are listed. With a core, the list holds that core
			// plus every booster.
			if (!(isCore || (coreComp == null && !isBooster) || (coreComp != null && isBooster)))
				continue;
			// Existing rows are reused and new ones are instantiated only when needed; surplus
			// rows are hidden after the loop.
			if (count >= componentsPanel.childCount)
				Instantiate<GameObject>(componentSlot).transform.SetParent(componentsPanel, false);
			Transform slot = componentsPanel.GetChild(count);
			Transform buttonTrans = slot.GetChild(0);
			WeaponComponentSlot compSlot = slot.GetComponent<WeaponComponentSlot>();
			Button button = buttonTrans.GetComponent<Button>();
			Text label = buttonTrans.GetComponentInChildren<Text>();
			compSlot.mode = 1;
			compSlot.componentIndex = count;
			compSlot.id = comp.id;
			// Re-selects the button of the highlighted component after the rows are rebuilt.
			if (selectedCompID == comp.id)
				button.Select();
			label.text = comp.componentName;
			Image image = buttonTrans.Find("Image").GetComponent<Image>();
			if (comp.sprite != null)
			{
				image.enabled = true;
				image.sprite = comp.sprite;
			}
			else
			{
				image.enabled = false;
			}
			button.interactable = true;
			label.color = ColorSys.colWhite;
			// Cores other than the one from the last calculation are disabled and greyed.
			if (baseCompSelected >= 0 && comp.isBooster == 0 && baseCompSelected != comp.id)
			{
				button.interactable = false;
				label.color = ColorSys.colDarkGray;
			}
			// Components above the player's tech level are disabled.
			if (comp.techLevel > PChar.TechLevel())
			{
				button.interactable = false;
				label.color = ColorSys.colDarkGray;
			}
			slot.gameObject.SetActive(true);
			count++;
		}
		RectTransform compRect = componentsPanel.GetComponent<RectTransform>();
		// Each row takes 18 units of height, plus 2 for padding.
		compRect.sizeDelta = new Vector2(compRect.sizeDelta.x, count * 18 + 2);
		for (; count < componentsPanel.childCount; count++)
			componentsPanel.GetChild(count).gameObject.SetActive(false);

		count = 0;
		for (Int32 i = 0; i < Crafting.GetWeaponModifiersCount(); i++)
		{
			WeaponModifier mod = Crafting.GetWeaponModifier(i);
			if (mod == null)
				continue;
			if (count >= modifiersPanel.childCount)
				Instantiate<GameObject>(modifierSlot).transform.SetParent(modifiersPanel, false);
			Transform slot = modifiersPanel.GetChild(count);
			Transform buttonTrans = slot.GetChild(0);
			WeaponModifierSlot modSlot = slot.GetComponent<WeaponModifierSlot>();
			Button button = buttonTrans.GetComponent<Button>();
			Text label = buttonTrans.GetComponentInChildren<Text>();
			modSlot.mode = 1;
			label.text = mod.modifierName;
			Image image = buttonTrans.Find("Image").GetComponent<Image>();
			if (mod.sprite != null)
			{
				image.enabled = true;
				image.sprite = mod.sprite;
			}
			else
			{
				image.enabled = false;
			}
			// Here modifierIndex is the lookup index i, not the row position.
			modSlot.modifierIndex = i;
			button.interactable = true;
			label.color = ColorSys.colSilver;
			// A modifier starts disallowed and becomes allowed only with a core present and its
			// required modifier, if any, already chosen. It is then disallowed again if another id
			// holds its exclusive group, if it forbids the current weapon type, or if it exceeds
			// the tech level.
			Boolean allowed = false;
			if (HasWeaponCore())
			{
				if (mod.requiredModifier != null)
				{
					if (HasRequiredModifier(mod.requiredModifier.id))
						allowed = true;
				}
				else
				{
					allowed = true;
				}
			}
			// exclusiveGroup must lie in 0–9. If group 3 is held by id 5, id 6 in group 3 is
			// disabled while id 5 stays enabled, so it can be stacked.
			if (modGroupSelected[mod.exclusiveGroup] >= 0 && modGroupSelected[mod.exclusiveGroup] != mod.id)
				allowed = false;
			// currWeapon.type comes from the last calculation; with no core, it is the default of
			// a new TWeapon.
			if (mod.forbiddenComponents.Contains(currWeapon.type) || mod.techLevel > PChar.TechLevel())
				allowed = false;
			if (!allowed)
			{
				button.interactable = false;
				label.color = ColorSys.colDarkGray;
			}
			slot.gameObject.SetActive(true);
			count++;
		}
		RectTransform modRect = modifiersPanel.GetComponent<RectTransform>();
		modRect.sizeDelta = new Vector2(modRect.sizeDelta.x, count * 18 + 2);
		for (; count < modifiersPanel.childCount; count++)
			modifiersPanel.GetChild(count).gameObject.SetActive(false);
	}

	private Boolean HasRequiredModifier(Int32 idRedMod)
	{
		for (Int32 i = 0; i < currModifiers.Count; i++)
		{
			if (currModifiers[i].id == idRedMod)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The order matters. Stats come first because they may add default modifiers and prune invalid
	/// ones, and they set the fields LoadItems reads. LoadItems fixes the slot counts before
	/// UpdateRightPanels fills the rows. The text is printed last, from the final currWeapon.
	/// </summary>
	private void CalculateAll(Boolean updateWeaponName)
	{
		CalculateWeaponStats();
		LoadItems();
		UpdateRightPanels();
		ShowWeaponStats(1, updateWeaponName);
	}

	/// <summary>
	/// Builds the weapon in phases: cores set the base stats, boosters add and multiply, modifiers
	/// scale. A booster space credit and the size and tech-level clamps come last.
	/// </summary>
	private void CalculateWeaponStats()
	{
		currWeapon = new TWeapon();
		// index stays 99999 until BuildWeapon overwrites it with the registered index.
		currWeapon.index = 99999;
		currWeapon.materials = new List<CraftMaterial>();
		currWeapon.ammo = new TAmmo();
		baseCompSelected = -1;
		modGroupSelected = new Int32[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
		costMod = 0f;
		Int32 coreCount = 0;
		Int32 boosterCount = 0;

		if (currComponents.Count > 0)
		{
			for (Int32 i = 0; i < currComponents.Count; i++)
			{
				WeaponComponent comp = Crafting.GetWeaponComponent(currComponents[i].id);
				if (comp.isBooster != 0)
					continue;
				Int32 qnt = currComponents[i].qnt;
				coreCount += qnt;
				// Core ids up to 11 take consecutive Lang entries. Ids 16, 17, 18 and 21 have
				// their own entries, and any other id leaves the name unchanged.
				if (comp.id <= 11)
				{
					currWeapon.name = Lang.Get(9, 50 + comp.id);
				}
				else
				{
					if (comp.id == 16)
						currWeapon.name = Lang.Get(9, 74);
					if (comp.id == 17)
						currWeapon.name = Lang.Get(9, 75);
					if (comp.id == 18)
						currWeapon.name = Lang.Get(9, 76);
					if (comp.id == 21)
						currWeapon.name = Lang.Get(9, 77);
				}
				currWeapon.type = comp.type;
				currWeapon.aoe = comp.aoe;
				// Core damage is assigned, not added: damage 10 at quantity 3 gives 30. Space, by
				// contrast, accumulates across cores.
				currWeapon.damage = comp.damage * qnt;
				currWeapon.critChance = comp.crit;
				currWeapon.armorPen = comp.armorPen;
				currWeapon.massKiller = comp.massKiller;
				currWeapon.rateOfFire = comp.rateOfFire;
				currWeapon.chargeTime = comp.chargeTime;
				currWeapon.chargedFireTime = comp.chargedFireTime;
				currWeapon.range = comp.range;
				currWeapon.boosterRangeMod = comp.boosterRangeMod;
				currWeapon.speed = comp.speed;
				currWeapon.boosterSpeedMod = comp.boosterSpeedMod;
				currWeapon.turnSpeed = comp.speed / 3;
				currWeapon.energyCostMod = comp.energyCostMod;
				currWeapon.heatGenMod = comp.heatGenMod;
				currWeapon.damageType = comp.damageType;
				currWeapon.piercing = comp.piercing;
				currWeapon.space += comp.Space * qnt;
				currWeapon.spriteName = comp.sprite.name;
				currWeapon.projectileName = comp.defaultProjectileName;
				currWeapon.audioName = comp.defaultAudioName;
				currWeapon.beamName = comp.defaultBeamName;
				// Size grows with core quantity: 2 units give 0.8 + 0.2 = 1.0. It is capped at 4
				// at the end.
				currWeapon.size = 0.8f + 0.1f * qnt;
				if (comp.explodeOnMaxRange)
					currWeapon.explodeOnMaxRange = comp.explodeOnMaxRange;
				currWeapon.ammo.itemID = comp.ammo.itemID;
				// Ammo used per shot scales with the core quantity.
				currWeapon.ammo.qnt = qnt * comp.ammo.qnt;
				AddMaterials(comp.craftMaterials, qnt);
				baseCompSelected = currComponents[i].id;
				// Appending the default modifier here lets the modifier loop below apply it and
				// the right panel list it.
				if (comp.defaultModification != null)
					VerifyDefaultModifier(comp.defaultModification);
				// Only these types change compType; every other type keeps the value from the new
				// TWeapon.
				if (comp.type == WeaponType.Missile)
				{
					currWeapon.compType = WeaponCompType.MissileObject;
					currWeapon.shortCooldown = 0.25f;
				}
				if (comp.type == WeaponType.Mine)
					currWeapon.compType = WeaponCompType.MineObject;
				if (comp.type == WeaponType.Repair)
					currWeapon.compType = WeaponCompType.BeamWeaponObject;
				if (currWeapon.techLevel < comp.techLevel)
					currWeapon.techLevel = comp.techLevel;
				// Heat is reduced by 1.5% per core unit, capped at 50%. Quantity 10 multiplies
				// heat by 0.85; quantity 40 gives 0.6, which is capped to 0.5.
				if (currWeapon.heatGenMod > 0f)
				{
					Single heatReduction = qnt * 0.015f;
					if (heatReduction > 0.5f)
						heatReduction = 0.5f;
					currWeapon.heatGenMod *= 1f - heatReduction;
				}
			}

			// Boosters come after the cores, so they read the boosterRangeMod and boosterSpeedMod
			// the core set.
			for (Int32 i = 0; i < currComponents.Count; i++)
			{
				WeaponComponent booster = Crafting.GetWeaponComponent(currComponents[i].id);
				if (booster.isBooster <= 0)
					continue;
				Int32 qnt = currComponents[i].qnt;
				// Flat damage is added before the multiplier: 30 + 2×2 = 34, then × 1.1² gives
				// 41.14.
				currWeapon.damage += booster.damage * qnt;
				if (booster.damageMod != 1f)
					currWeapon.damage *= Mathf.Pow(booster.damageMod, qnt);
				currWeapon.critChance += booster.crit * qnt;
				currWeapon.armorPen += booster.armorPen * qnt;
				if (booster.massKiller)
					currWeapon.massKiller = booster.massKiller;
				currWeapon.rateOfFire += booster.rateOfFire * qnt;
				currWeapon.chargeTime += booster.chargeTime * qnt;
				currWeapon.chargedFireTime += booster.chargedFireTime * qnt;
				// The range gain is truncated per unit before multiplying by qnt. Range 15 × 0.5 =
				// 7.5 becomes 7, and × 3 units = 21.
				currWeapon.range += (Int32)(booster.range * currWeapon.boosterRangeMod) * qnt;
				currWeapon.speed += (Int32)(booster.speed * currWeapon.boosterSpeedMod) * qnt;
				currWeapon.energyCostMod *= Mathf.Pow(booster.energyCostMod, qnt);
				currWeapon.heatGenMod *= Mathf.Pow(booster.heatGenMod, qnt);
				currWeapon.space += booster.Space * qnt;
				if (currWeapon.techLevel < booster.techLevel)
					currWeapon.techLevel = booster.techLevel;
				AddMaterials(booster.craftMaterials, qnt);
				boosterCount += qnt;
			}
		}

		// index advances only when nothing is removed, so RemoveAt does not skip the next entry.
		// Pruned modifiers are removed from currModifiers for good.
		Int32 index = 0;
		while (index < currModifiers.Count)
		{
			WeaponModifier mod = Crafting.GetWeaponModifier(currModifiers[index].id);
			if ((mod.requiredModifier != null && !HasRequiredModifier(mod.requiredModifier.id)) || mod.forbiddenComponents.Contains(currWeapon.type))
				currModifiers.RemoveAt(index);
			else
				index++;
		}

		Single spaceModTotal = 1f;
		freeBoosterMod = 1f;
		for (Int32 i = 0; i < currModifiers.Count; i++)
		{
			WeaponModifier mod = Crafting.GetWeaponModifier(currModifiers[i].id);
			Int32 qnt = currModifiers[i].qnt;
			// The additive part is applied before the multiplicative one: 40 × (1 + 0.1×2) = 48,
			// then × damageModMulti^2.
			currWeapon.damage *= 1f + mod.damageModAdd * qnt;
			currWeapon.damage *= Mathf.Pow(mod.damageModMulti, qnt);
			currWeapon.aoe += mod.aoeMod * qnt;
			// A critMod of 0 means no change rather than zeroing crit.
			if (mod.critMod != 0f)
				currWeapon.critChance *= Mathf.Pow(mod.critMod, qnt);
			currWeapon.armorPen += mod.armorPen * qnt;
			if (mod.massKiller)
				currWeapon.massKiller = mod.massKiller;
			currWeapon.rateOfFire *= Mathf.Pow(mod.rateOfFireMod, qnt);
			if (mod.burst > 0)
				currWeapon.burst = (SByte)(mod.burst * qnt);
			currWeapon.chargeTime += mod.chargeTime * qnt;
			currWeapon.chargedFireTime += mod.chargedFireTime * qnt;
			currWeapon.chargedFireCooldown += mod.chargedFireCooldown * qnt;
			if (mod.fluxDamageMod != 0f)
				currWeapon.fluxDamageMod *= mod.fluxDamageMod;
			// Range and speed are truncated to whole numbers after each modifier.
			currWeapon.range = (Int32)(currWeapon.range * Mathf.Pow(mod.rangeMod, qnt));
			currWeapon.speed = (Int32)(currWeapon.speed * Mathf.Pow(mod.speedMod, qnt));
			currWeapon.energyCostMod *= Mathf.Pow(mod.energyCostMod, qnt);
			currWeapon.heatGenMod *= Mathf.Pow(mod.heatGenMod, qnt);
			currWeapon.space *= Mathf.Pow(mod.spaceMod, qnt);
			// The scaled and rounded core count caps the booster space credit below, while
			// freeBoosterMod keeps the unrounded product for display.
			coreCount = Mathf.RoundToInt(coreCount * Mathf.Pow(mod.freeBoosterMod, qnt));
			freeBoosterMod *= Mathf.Pow(mod.freeBoosterMod, qnt);
			// spaceModTotal takes each entry's spaceMod once, regardless of qnt.
			spaceModTotal *= mod.spaceMod;
			// A growing beam uses exponent 1.5 × qnt: sizeMod 1.2 at qnt 2 gives 1.2³ = 1.728.
			if (currWeapon.compType == WeaponCompType.BeamWeaponObject && mod.sizeMod > 1f)
				currWeapon.size *= Mathf.Pow(mod.sizeMod, qnt * 1.5f);
			else
				currWeapon.size *= Mathf.Pow(mod.sizeMod, qnt);
			// Ammo cost is scaled only for weapons that use ammo, and never drops below 1.
			if (currWeapon.ammo.itemID > -1)
			{
				currWeapon.ammo.qnt = Mathf.RoundToInt(currWeapon.ammo.qnt * Mathf.Pow(mod.ammoCostMod, qnt));
				if (currWeapon.ammo.qnt < 1)
					currWeapon.ammo.qnt = 1;
			}
			if (mod.materialCostMod != 1f)
				AlterMaterials(currWeapon.materials, Mathf.Pow(mod.materialCostMod, qnt));
			// Cost grows additively: two units with valueCost 0.05 add 0.1.
			costMod += mod.valueCost * qnt;
			if (mod.canHitProjectiles)
				currWeapon.canHitProjectiles = true;
			if (mod.timedFuse)
				currWeapon.timedFuse = true;
			if (mod.autoTargeting)
				currWeapon.autoTargeting = true;
			// Records which id holds this exclusive group; LoadItems reads it.
			modGroupSelected[mod.exclusiveGroup] = mod.id;
			// Some ids wrap the current name in a Lang format, each wrapping the result of the
			// previous one. Id 2 picks between two formats depending on whether qnt is below 3.
			switch (mod.id)
			{
				case 0:
					currWeapon.name = Lang.Get(5, 126, currWeapon.name);
					break;
				case 1:
					currWeapon.name = Lang.Get(5, 127, currWeapon.name);
					break;
				case 2:
					if (qnt < 3)
						currWeapon.name = Lang.Get(5, 128, currWeapon.name);
					else
						currWeapon.name = Lang.Get(5, 129, currWeapon.name);
					break;
				case 3:
					currWeapon.name = Lang.Get(5, 360, currWeapon.name);
					break;
				case 4:
					currWeapon.name = Lang.Get(5, 131, currWeapon.name);
					break;
				case 5:
					currWeapon.name = Lang.Get(5, 132, currWeapon.name);
					break;
				case 6:
					currWeapon.name = Lang.Get(5, 133, currWeapon.name);
					break;
				case 7:
					currWeapon.name = Lang.Get(5, 134, currWeapon.name);
					break;
				case 9:
					currWeapon.name = Lang.Get(5, 215, currWeapon.name);
					break;
				case 10:
					currWeapon.name = Lang.Get(5, 130, currWeapon.name);
					break;
			}
			// Set after this entry's size step, so the 1.5 exponent only applies to modifiers
			// processed after it.
			if (mod.id == 4)
				currWeapon.compType = WeaponCompType.BeamWeaponObject;
			if (currWeapon.techLevel < mod.techLevel)
				currWeapon.techLevel = mod.techLevel;
		}

		// Each booster frees 0.5 space, or 0.25 when SK[35] is 1. Only as many boosters as the
		// scaled core count earn the credit. With 2 cores, 3 boosters and no modifiers, space
		// drops by 2 × 0.5 = 1.
		Single boosterSpaceFactor = PChar.Char.SK[35] == 1 ? 0.25f : 0.5f;
		if (boosterCount > coreCount)
			boosterCount = coreCount;
		currWeapon.space -= boosterCount * (spaceModTotal * boosterSpaceFactor);
		if (currWeapon.size > 4f)
			currWeapon.size = 4f;
		// The tech level is at least the total unit count and at most the player's tech level.
		if (currWeapon.techLevel < TotalComponents())
			currWeapon.techLevel = (Byte)TotalComponents();
		if (currWeapon.techLevel > PChar.techLevel)
			currWeapon.techLevel = (Byte)PChar.techLevel;
	}

	/// <summary>
	/// Merges qnt copies of matList into the weapon's materials by itemID, summing quantities.
	/// {A:2, B:1} at qnt 3 adds A+6 and B+3. New entries are fresh CraftMaterial objects, so later
	/// scaling never touches the component's own list.
	/// </summary>
	private void AddMaterials(List<CraftMaterial> matList, Int32 qnt)
	{
		for (Int32 n = 0; n < qnt; n++)
		{
			foreach (CraftMaterial mat in matList)
			{
				Int32 found = -1;
				for (Int32 i = 0; i < currWeapon.materials.Count && found < 0; i++)
				{
					if (currWeapon.materials[i].itemID == mat.itemID)
						found = i;
				}
				if (found >= 0)
				{
					currWeapon.materials[found].quantity += mat.quantity;
				}
				else
				{
					CraftMaterial newMat = new CraftMaterial();
					newMat.itemID = mat.itemID;
					newMat.quantity = mat.quantity;
					currWeapon.materials.Add(newMat);
				}
			}
		}
	}

	/// <summary>
	/// Each quantity is truncated and kept at least 1: 5 × 0.7 = 3.5 becomes 3, and 1 × 0.5 becomes
	/// 1.
	/// </summary>
	private void AlterMaterials(List<CraftMaterial> matList, Single multiplier)
	{
		for (Int32 i = 0; i < matList.Count; i++)
		{
			matList[i].quantity = (Int32)(matList[i].quantity * multiplier);
			if (matList[i].quantity < 1)
				matList[i].quantity = 1;
		}
	}

	public void EnterWeaponNameLabel()
	{
		// Sets pc.blockKeyboard while the name field is being edited; ExitWeaponNameLabel must
		// clear it again.
		pc.blockKeyboard = true;
	}

	public void ExitWeaponNameLabel()
	{
		pc.blockKeyboard = false;
	}

	private void ShowWeaponStats(Int32 rarity, Boolean updateWeaponName)
	{
		// An incomplete recipe clears the stats text and leaves the other lines as they were.
		if (currWeapon.damage <= 0f || currComponents.Count < 1 || !HasWeaponCore())
		{
			resultText1.text = "";
			return;
		}
		// Stats are always shown at rarity 1.
		String text = "\n" + TWeapon.GetWeaponString(currWeapon, 1, true, false, pc.GetComponent<SpaceShip>(), null, compareItemRaw);
		text = text + "\n\n" + ColorSys.gray + Lang.Get(5, 151) + ": </color><b>" + currWeapon.space + "</b>\n";
		text = text + ColorSys.gray + "\n" + Lang.Get(5, 135) + ":</color>\n";
		String materialsText = "";
		Int32 stationID = transform.parent.GetComponent<DockingUI>().station.id;
		foreach (CraftMaterial mat in currWeapon.materials)
		{
			String color = ColorSys.infoNeg;
			// A material is coloured infoNeg when station cargo holds less than needed, and silver
			// otherwise.
			if (cargoSystem.CheckCargoItemQuantity(3, mat.itemID, stationID, stationID >= 0) >= mat.quantity)
				color = ColorSys.silver;
			if (materialsText == "")
				materialsText = color + "(" + mat.quantity + ")" + ItemDB.GetItemNameModified(mat.itemID, 1) + "</color>";
			else
				materialsText = materialsText + "," + color + " (" + mat.quantity + ")" + ItemDB.GetItemNameModified(mat.itemID, 1) + "</color>";
		}
		text += materialsText;
		resultText1.text = text;
		Single cost = GetCraftingCost();
		resultText1.text = resultText1.text + "\n\n " + Lang.Get(5, 197, MarketSystem.GetSimplePriceString2(cost, -1));
		resultText2.text = Lang.Get(5, 136) + ": " + TotalComponents();
		// Free boosters are core units × freeBoosterMod, rounded and at least 1, minus booster
		// units, floored at 0. With 3 cores, a mod of 1.4 and 2 boosters: round(4.2) = 4, and 4 -
		// 2 = 2.
		Int32 freeBoosters = Mathf.RoundToInt(TotalComponents(0) * freeBoosterMod);
		if (freeBoosters < 1)
			freeBoosters = 1;
		freeBoosters -= TotalComponents(1);
		if (freeBoosters < 0)
			freeBoosters = 0;
		freeBoosterText.text = Lang.Get(5, 363) + ":\n<b>" + (freeBoosters > 0 ? ColorSys.infoPos : ColorSys.mediumGray) + freeBoosters + "</color></b>";
		if (updateWeaponName)
			resultWeaponName.text = currWeapon.name;
	}

	/// <summary>
	/// The price at rarity 1 times costMod, plus a flat 100. With no modifiers, costMod is 0 and
	/// the cost is 100; a price of 2000 with costMod 0.15 gives 400.
	/// </summary>
	private Single GetCraftingCost()
	{
		return currWeapon.price(1) * costMod + 100f;
	}

	/// <summary>
	/// Relies on UpdateSlotsNumber having made the child counts equal the list counts. Each row
	/// stores its row position and id for later selection and removal.
	/// </summary>
	private void UpdateRightPanels()
	{
		Int32 slotIndex = 0;
		for (Int32 i = 0; i < currComponents.Count; i++)
		{
			WeaponComponent comp = Crafting.GetWeaponComponent(currComponents[i].id);
			if (comp == null)
				continue;
			Transform slot = selComponentsPanel.GetChild(slotIndex);
			Text label = slot.GetChild(0).GetComponentInChildren<Text>();
			// The quantity prefix appears only for stacks above 1.
			if (currComponents[i].qnt > 1)
				label.text = "<color=white>(" + currComponents[i].qnt + ") " + comp.componentName + "</color>";
			else
				label.text = "<color=white>" + comp.componentName + "</color>";
			if (comp.sprite != null)
				slot.GetChild(0).Find("Image").GetComponent<Image>().sprite = comp.sprite;
			WeaponComponentSlot compSlot = slot.GetComponent<WeaponComponentSlot>();
			compSlot.componentIndex = slotIndex;
			compSlot.id = comp.id;
			slotIndex++;
		}
		slotIndex = 0;
		for (Int32 i = 0; i < currModifiers.Count; i++)
		{
			WeaponModifier mod = Crafting.GetWeaponModifier(currModifiers[i].id);
			if (mod == null)
				continue;
			Transform slot = selModifiersPanel.GetChild(slotIndex);
			Text label = slot.GetChild(0).GetComponentInChildren<Text>();
			if (currModifiers[i].qnt > 1)
				label.text = "<color=white>(" + currModifiers[i].qnt + ") " + mod.modifierName + "</color>";
			else
				label.text = "<color=white>" + mod.modifierName + "</color>";
			if (mod.sprite != null)
				slot.GetChild(0).Find("Image").GetComponent<Image>().sprite = mod.sprite;
			WeaponModifierSlot modSlot = slot.GetComponent<WeaponModifierSlot>();
			// In this panel modifierIndex is the row position.
			modSlot.modifierIndex = slotIndex;
			modSlot.id = mod.id;
			slotIndex++;
		}
	}

	/// <summary>
	/// Appends the modifier with quantity 1 if it is absent. The list is not re-sorted, and the
	/// entry still goes through the prune step.
	/// </summary>
	private void VerifyDefaultModifier(WeaponModifier mod)
	{
		Boolean present = false;
		for (Int32 i = 0; i < currModifiers.Count; i++)
		{
			if (currModifiers[i].id == mod.id)
				present = true;
		}
		if (!present)
		{
			SelectedItems item = default(SelectedItems);
			item.id = mod.id;
			item.qnt = 1;
			currModifiers.Add(item);
		}
	}

	/// <summary>
	/// Type 1 shows a component and type 2 a modifier. Any other type only resets the two tooltip
	/// flags.
	/// </summary>
	public void ActivateTooltip(Int32 type, Int32 id)
	{
		tooltip.showExtras = false;
		tooltip.showImageText = false;
		if (type == 1)
		{
			WeaponComponent comp = Crafting.GetWeaponComponent(id);
			if (comp != null)
			{
				Int32 stationID = transform.parent.GetComponent<DockingUI>().station.id;
				tooltip.sprite = comp.sprite;
				// The leading spaces leave room for the sprite; they are dropped when there is
				// none.
				String padding = "               ";
				if (tooltip.sprite == null)
					padding = "";
				tooltip.ShowItem(padding + Crafting.GetWeaponComponentString(id, cargoSystem, stationID), false, false);
			}
		}
		if (type == 2)
		{
			WeaponModifier mod = Crafting.GetWeaponModifier(id);
			if (mod != null)
			{
				tooltip.sprite = mod.sprite;
				String padding = "               ";
				if (tooltip.sprite == null)
					padding = "";
				tooltip.ShowItem(padding + Crafting.GetWeaponModifierString(id), false, false);
			}
		}
	}

	public void DeactivateTooltip()
	{
		// Does nothing if Start has not yet cached the tooltip.
		if (tooltip != null)
			tooltip.gameObject.SetActive(false);
	}

	/// <summary>
	/// Mode 0 clears components only, mode 1 clears both, and mode 2 or higher clears modifiers
	/// only. It hides the first child of each row's first child, so the highlight image must stay
	/// at that position.
	/// </summary>
	private void DeselectItems(Int32 mode)
	{
		if (mode <= 1)
		{
			for (Int32 i = 0; i < componentsPanel.childCount; i++)
				componentsPanel.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
			selectedCompID = -1;
		}
		if (mode >= 1)
		{
			for (Int32 i = 0; i < modifiersPanel.childCount; i++)
				modifiersPanel.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
			selectedMod = -1;
		}
	}

	/// <summary>
	/// Same mode scheme as DeselectItems, applied to the selected-item panels and selectedComp2 and
	/// selectedMod2.
	/// </summary>
	private void DeselectItems2(Int32 mode)
	{
		if (mode <= 1)
		{
			for (Int32 i = 0; i < selComponentsPanel.childCount; i++)
				selComponentsPanel.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
			selectedComp2 = -1;
		}
		if (mode >= 1)
		{
			for (Int32 i = 0; i < selModifiersPanel.childCount; i++)
				selModifiersPanel.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
			selectedMod2 = -1;
		}
	}
}
