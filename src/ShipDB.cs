/*
 * Keeps a lazily loaded list of ship model data, read from numbered prefabs and sorted by ship
 * class, and builds rich-text descriptions of those models. Every public lookup first calls
 * ValidateDatabase, so the first query triggers LoadDatabase. LoadDatabase scans ShipModel01,
 * ShipModel02 and onward until a prefab is missing, numbers each model, indexes its turret slots
 * and sorts the list. GetList filters the list by class, power, armament, role and faction, and
 * GetRandomModel keeps widening those filters until something matches. GetModelString assembles
 * the full stat sheet, using GetShipBonusString, GetFactionBonusString and GetValueChange to mark
 * differences against a current model.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipDB {
	/// <summary>
	/// Shared by every static method; it stays null until the first ValidateDatabase call creates
	/// it.
	/// </summary>
	static List<ShipModelData> shipModels;
	static bool databaseLoaded;
	/// <summary>
	/// Makes sure the list exists and has been loaded once; every accessor calls this before
	/// touching shipModels.
	/// </summary>
	private static void ValidateDatabase() {
		if (shipModels == null) {
			shipModels = new List<ShipModelData>();
		}
		if (!databaseLoaded) {
			LoadDatabase();
		}
	}
	public static void LoadDatabase() {
		if (databaseLoaded) {
			return;
		}
		// The flag is set before LoadDatabaseForce runs because that method calls
		// ValidateDatabase, which would otherwise re-enter LoadDatabase without end.
		databaseLoaded = true;
		LoadDatabaseForce();
	}
	/// <summary>
	/// Reloads unconditionally, discarding whatever entries the list already holds.
	/// </summary>
	public static void LoadDatabaseForce() {
		ValidateDatabase();
		shipModels.Clear();
		// Model ids start at 1 and follow the prefab numbering: the "00" format turns 1 into
		// ShipModel01 and 12 into ShipModel12. The scan stops at the first number that has no
		// prefab.
		int modelNumber = 1;
		GameObject model = Resources.Load("Ship Models/ShipModel" + modelNumber.ToString("00")) as GameObject;
		while (model != null) {
			ShipModelData data = model.GetComponent<ShipModel>().data;
			// The id comes from the prefab number, not from the list position, which changes after
			// sorting, so GetModel must search by id.
			data.id = modelNumber;
			if (data != null) {
				// Each child of weaponSlotsGO is numbered by its sibling order. A child without a
				// WeaponTurret still uses up a number, so the third child gets index 2 whatever
				// the first two hold.
				for (sbyte slot = 0; slot < data.weaponSlotsGO.childCount; slot++) {
					WeaponTurret turret = data.weaponSlotsGO.GetChild(slot).GetComponent<WeaponTurret>();
					if (turret != null) {
						turret.turretIndex = slot;
					}
				}
				shipModels.Add(data);
			} else {
				Debug.Log("Error loading ship model");
			}
			modelNumber++;
			model = Resources.Load("Ship Models/ShipModel" + modelNumber.ToString("00")) as GameObject;
		}
		SortList();
	}
	/// <summary>
	/// Sorts ascending by shipClass with an in-place exchange sort over all pairs, which can
	/// reorder models of equal class. For classes [2a, 2b, 1], the first pass swaps 2a with 1,
	/// giving [1, 2b, 2a].
	/// </summary>
	public static void SortList() {
		ValidateDatabase();
		ShipModelData value;
		for (int i = 0; i < shipModels.Count - 1; i++) {
			for (int j = i + 1; j < shipModels.Count; j++) {
				if (shipModels[i].shipClass > shipModels[j].shipClass) {
					value = shipModels[i];
					shipModels[i] = shipModels[j];
					shipModels[j] = value;
				}
			}
		}
	}
	/// <summary>
	/// Only marks the list unloaded and empties it; the next accessor call reloads it through
	/// ValidateDatabase.
	/// </summary>
	public static void ClearDatabase() {
		databaseLoaded = false;
		shipModels.Clear();
	}
	/// <summary>
	/// Linear search by the prefab-derived id. An id of 0 is treated as model 1, and an id with no
	/// match returns null.
	/// </summary>
	public static ShipModelData GetModel(int id) {
		ValidateDatabase();
		if (id == 0) {
			id = 1;
		}
		foreach (ShipModelData item in shipModels) {
			if (item.id == id) {
				return item;
			}
		}
		return null;
	}
	/// <summary>
	/// Uses the shared GameData.itemRandom generator, so every call advances that shared sequence.
	/// </summary>
	public static ShipModelData GetRandomModel(int minShipClass, int maxShipClass, int faction, int maxPower, bool allowUnarmed, bool allowSpinalMount, bool allowNonCombatRole) {
		return GetRandomModel(minShipClass, maxShipClass, faction, maxPower, allowUnarmed, allowSpinalMount, allowNonCombatRole, GameData.itemRandom);
	}
	public static ShipModelData GetRandomModel(int minShipClass, int maxShipClass, int faction, int maxPower, bool allowUnarmed, bool allowSpinalMount, bool allowNonCombatRole, System.Random rand) {
		ValidateDatabase();
		// Caps the lower class bound at 7 and raises the upper bound to at least the lower one.
		if (minShipClass > 7) {
			minShipClass = 7;
		}
		if (maxShipClass < minShipClass) {
			maxShipClass = minShipClass;
		}
		List<ShipModelData> list = GetList(minShipClass, maxShipClass, faction, maxPower, allowUnarmed, allowSpinalMount, allowNonCombatRole, rand);
		int num = 0;
		// Each empty result adds 3 to maxPower and lowers minShipClass by one, then retries. A
		// retry that finds fewer than two models also raises the upper class bound, and after 10
		// retries non-combat roles are allowed. Starting at power 10 and classes 3 to 3, the first
		// retry searches power 13 over classes 2 to 3; if that finds none, the next searches power
		// 16 over classes 1 to 4.
		while (list.Count < 1 && num < 100) {
			maxPower += 3;
			minShipClass--;
			list = GetList(minShipClass, maxShipClass, faction, maxPower, allowUnarmed, allowSpinalMount, allowNonCombatRole, rand);
			if (list.Count < 2) {
				maxShipClass++;
			}
			num++;
			if (num > 10) {
				allowNonCombatRole = true;
			}
		}
		// Picks uniformly among the matching models.
		return list[rand.Next(0, list.Count)];
	}
	public static List<ShipModelData> GetEntireList() {
		ValidateDatabase();
		return shipModels;
	}
	public static List<ShipModelData> GetList(int minShipClass, int maxShipClass, int faction, int maxPower, bool allowUnarmed, bool allowSpinalMount, bool allowNonCombatRole, System.Random rand) {
		ValidateDatabase();
		List<ShipModelData> list = new List<ShipModelData>();
		foreach (ShipModelData shipModel in shipModels) {
			// A model is skipped if it exceeds maxPower or lies outside the class range. It is
			// also skipped if it has no weapon space while unarmed ships are excluded, is a
			// Battleship while spinal mounts are excluded, or has a non-combat role while those
			// are excluded.
			if (shipModel.sortPower > maxPower || (int)shipModel.shipClass < minShipClass || (int)shipModel.shipClass > maxShipClass || (!allowUnarmed && shipModel.weaponSpace <= 0) || (!allowSpinalMount && shipModel.shipRole == ShipRole.Battleship) || (!allowNonCombatRole && shipModel.IsNonCombatRole)) {
				continue;
			}
			// A non-negative faction keeps only models that list that faction, adding a model once
			// per matching entry in its factions array.
			if (faction >= 0) {
				for (int i = 0; i < shipModel.factions.Length; i++) {
					if (faction == (int)shipModel.factions[i]) {
						list.Add(shipModel);
					}
				}
				continue;
			}
			// With a negative faction, a model with at least one faction is kept with sellChance
			// percent probability. Next(1, 101) yields 1 to 100, so a sellChance of 30 passes on
			// rolls of 30 or lower, and results can differ between calls with the same filters.
			if (shipModel.factions.Length != 0 && rand.Next(1, 101) <= shipModel.sellChance) {
				list.Add(shipModel);
			}
		}
		return list;
	}
	/// <summary>
	/// Formats the difference as a bold, coloured delta. Mode 1 colours increases positive, mode 2
	/// colours decreases positive, and any other mode colours both negative; equal values return
	/// five spaces. For current 40, new 55 and mode 1 the result is the positive colour with
	/// "(+15)". A decrease gets its minus sign from the number itself.
	/// </summary>
	public static string GetValueChange(int currValue, int newValue, int mode) {
		if (currValue == newValue) {
			return "     ";
		}
		string text = " ";
		string arg;
		string text2;
		if (newValue - currValue > 0) {
			if (mode == 1) {
				arg = ColorSys.infoPos;
			} else {
				arg = ColorSys.infoNeg;
			}
			text2 = "+";
		} else {
			if (mode == 2) {
				arg = ColorSys.infoPos;
			} else {
				arg = ColorSys.infoNeg;
			}
			text2 = "";
		}
		return text + arg + "<b>(" + text2 + (newValue - currValue) + ")</b></color>";
	}
	/// <summary>
	/// Puts each enhancement's bonus on its own line in infoText2 colour, inside a size-12 block
	/// preceded by a blank line. Returns an empty string when there are no enhancements.
	/// </summary>
	public static string GetShipEnhancementsString(SpaceShipData shipData) {
		string text = "";
		if (shipData.enhancements != null) {
			int i = 0;
			for (; i < shipData.enhancements.Count; i++) {
				ShipBonus shipBonus = ShipBonusDB.Get(shipData.enhancements[i]);
				if (text != "") {
					text += "\n";
				}
				text += shipBonus.GetStr(1, 1f, ColorSys.infoText2);
			}
		}
		if (text != "") {
			text = "\n\n<size=12>" + text + "\n</size>";
		}
		return text;
	}
	/// <summary>
	/// Joins the model's own bonuses in infoText3 colour with the ship's enhancements in infoText2
	/// colour; a null source is skipped.
	/// </summary>
	public static string GetShipBonusString(ShipModelData currModel, SpaceShipData shipData) {
		string text = "";
		if (currModel != null && currModel.modelBonus != null) {
			for (int i = 0; i < currModel.modelBonus.Length; i++) {
				if (text != "") {
					text += "\n";
				}
				text += currModel.modelBonus[i].GetStr(1, 1f, ColorSys.infoText3);
			}
		}
		if (shipData != null && shipData.enhancements != null) {
			for (int j = 0; j < shipData.enhancements.Count; j++) {
				ShipBonus shipBonus = ShipBonusDB.Get(shipData.enhancements[j]);
				if (text != "") {
					text += "\n";
				}
				text += shipBonus.GetStr(1, 1f, ColorSys.infoText2);
			}
		}
		if (text != "") {
			text = "\n<size=12>" + text + "\n</size>";
		}
		return text;
	}
	/// <summary>
	/// Takes bonuses from the faction indexed by the model's manufacturer, indents each with a tab
	/// and heads them with the faction's control name. A faction without bonuses yields an empty
	/// string.
	/// </summary>
	public static string GetFactionBonusString(ShipModelData currModel) {
		string text = "";
		Faction faction = FactionDB.GetFaction((int)currModel.manufacturer);
		if (faction.shipBonuses != null) {
			ShipBonus[] array = faction.shipBonuses;
			if (array != null) {
				for (int i = 0; i < array.Length; i++) {
					if (text != "") {
						text += "\n";
					}
					text = text + "\t" + array[i].GetStr(1, 1f, ColorSys.infoText3, true);
				}
			}
		}
		if (text != "") {
			text = "<b>" + faction.factionControlName + "</b>\n<size=12>" + text + "\n</size>";
		}
		return text;
	}
	/// <summary>
	/// Builds the stat sheet for the model with this id, comparing it against currModel when one is
	/// given. With showCharMod, the ship's weapon and equipment space and the player's cargo space
	/// are compared with currModel's base values. Character speed and agility bonuses are also
	/// prepared, each as a signed coloured suffix next to the model's own figure.
	/// </summary>
	public static string GetModelString(int id, ShipModelData currModel, bool isPurchase, bool showCharMod, SpaceShipData shipData) {
		string text = "";
		string text2 = "";
		string text3 = "";
		string text4 = "";
		string text5 = "";
		if (showCharMod) {
			CargoSystem getCargoSystem = PlayerControl.inst.GetCargoSystem;
			// Both shipData and currModel are dereferenced here, so showCharMod requires both to
			// be non-null.
			float num = (float)shipData.weaponSpace - (float)currModel.weaponSpace;
			if (num != 0f) {
				text = ((num > 0f) ? (ColorSys.infoPos + " +") : ColorSys.infoNeg) + num + "</color>";
			}
			float num2 = (float)shipData.equipmentSpace - (float)currModel.equipSpace;
			if (num2 != 0f) {
				text2 = ((num2 > 0f) ? (ColorSys.infoPos + " +") : ColorSys.infoNeg) + num2 + "</color>";
			}
			float num3 = getCargoSystem.cargoSpace - (float)currModel.cargoSpace;
			if (num3 != 0f) {
				text3 = ((num3 > 0f) ? (ColorSys.infoPos + " +") : ColorSys.infoNeg) + num3 + "</color>";
			}
			float num4 = 0f;
			float num5 = 0f;
			// For the player character's ship, the character's agility and speed feed the
			// suffixes, plus one point each when SK[31] is nonzero. For any other ship only
			// agility can gain a point, when SK[43] equals 1.
			if (shipData != null && shipData.isPlayerCharacter) {
				num4 = (float)PChar.Char.agility;
				num5 = (float)(int)PChar.Char.speed;
				if (PChar.Char.SK[31] != 0) {
					num4 += 1f;
					num5 += 1f;
				}
			} else if (PChar.Char.SK[43] == 1) {
				num4 += 1f;
			}
			if (num5 != 0f) {
				text4 = ((num5 > 0f) ? (ColorSys.infoPos + " +") : ColorSys.infoNeg) + num5.ToString("0") + "</color>";
			}
			if (num4 != 0f) {
				text5 = ((num4 > 0f) ? (ColorSys.infoPos + " +") : ColorSys.infoNeg) + num4.ToString("0") + "</color>";
			}
		}
		// The displayed model comes from id; currModel only supplies the comparison values and the
		// showCharMod baselines.
		ShipModelData model = GetModel(id);
		if (model == null) {
			return "Ship Model data error.";
		}
		string text6 = model.GetModelNameModified(1);
		text6 = text6 + "\n" + GetShipBonusString(model, shipData);
		text6 = text6 + "\n<b>" + Lang.Get(5, 100) + " " + (int)model.shipClass + " - " + Lang.Get(5, 100 + (int)model.shipClass) + "</b>";
		// shipClass is 1-based, hence the minus one when indexing shipClassDef.
		text6 += GameDefinitions.shipClassDef[(int)(model.shipClass - 1)].GetString(model.shipRole == ShipRole.Carrier);
		if (model.shipRole > ShipRole.None) {
			ShipBonus.hideFleetShipGainText = false;
			text6 = text6 + "<b>" + Lang.Get(0, 330 + (int)model.shipRole) + "</b>";
			string text7 = "";
			text7 += GameDefinitions.shipRoleDef[(int)model.shipRole].GetString();
			if (text7 != "") {
				text7 = "\n" + text7 + "\n</size>";
			}
			text6 += text7;
		}
		ShipBonus.hideFleetShipGainText = false;
		text6 += GetFactionBonusString(model);
		// Mass uses mode 2 so that a lighter model shows as an improvement; the later stats use
		// mode 1, where higher is better.
		text6 = text6 + ColorSys.gray + "\n" + Lang.Get(5, 108) + ": </color><b>" + model.mass + "</b>";
		if (currModel != null) {
			text6 += GetValueChange(currModel.mass, model.mass, 2);
		}
		text6 = text6 + ColorSys.gray + "\n" + Lang.Get(0, 399) + ": </color><b>" + model.hullPoints + "</b>";
		if (currModel != null) {
			text6 += GetValueChange(currModel.hullPoints, model.hullPoints, 1);
		}
		text6 = text6 + ColorSys.gray + "\n" + Lang.Get(5, 110) + ": </color><b>" + model.speed + text4 + "</b>";
		if (currModel != null) {
			text6 += GetValueChange(currModel.speed, model.speed, 1);
		}
		text6 = text6 + ColorSys.gray + "\n" + Lang.Get(5, 111) + ": </color><b>" + model.agility + text5 + "</b>";
		if (currModel != null) {
			text6 += GetValueChange(currModel.agility, model.agility, 1);
		}
		text6 += "\n\n";
		text6 += Lang.Get(5, 112);
		text6 = text6 + ColorSys.gray + "\n\t" + Lang.Get(5, 113) + ": \t      </color><b>" + model.weaponSpace + text + "</b>";
		if (currModel != null) {
			text6 += GetValueChange(currModel.weaponSpace, model.weaponSpace, 1);
		}
		text6 = text6 + ColorSys.gray + "\n\t" + Lang.Get(5, 114) + ":\t    </color><b>" + model.equipSpace + text2 + "</b>";
		if (currModel != null) {
			text6 += GetValueChange(currModel.equipSpace, model.equipSpace, 1);
		}
		text6 = text6 + ColorSys.gray + "\n\t" + Lang.Get(5, 115) + ":\t\t\t    </color><b>" + model.cargoSpace + text3 + "</b>";
		if (currModel != null) {
			text6 += GetValueChange(currModel.cargoSpace, model.cargoSpace, 1);
		}
		// The hangar section appears only when the model has drone or ship hangar space. The ship
		// line also names the largest hangar ship class returned by GetMaxHangarShipSize.
		if (model.hangarDroneSpace > 0 || model.hangarShipSpace > 0) {
			text6 += "\n\n";
			text6 += Lang.Get(5, 313);
			if (model.hangarDroneSpace > 0) {
				text6 = text6 + ColorSys.gray + "\n\t" + Lang.Get(5, 314) + ":\t\t    </color><b>" + model.hangarDroneSpace + "</b> (" + ColorSys.gray + Lang.Get(5, 412) + "</color>)";
			}
			if (model.hangarShipSpace > 0) {
				string arg = Lang.Get(5, 100 + model.GetMaxHangarShipSize());
				text6 = text6 + ColorSys.gray + "\n\t" + Lang.Get(5, 315) + ":\t\t\t    </color><b>" + model.hangarShipSpace + "</b> (" + ColorSys.gray + Lang.Get(5, 316) + "</color>)\n\t" + Lang.Get(5, 413, arg);
			}
		}
		text6 = text6 + "\n\n" + CrewDB.GetShipCrewSeatString(model.crewSpace);
		text6 = text6 + ColorSys.gray + "\n\t" + Lang.Get(0, 185) + ":\t</color><b>" + model.passengers + "</b>";
		text6 = text6 + ColorSys.gray + "\n\n" + Lang.Get(5, 116) + ":  </color><b>" + model.spaceOcupied + "</b>";
		// The reputation requirement is shown only for purchases outside game mode 1, and only
		// when the model names a faction index above 0. The line turns the negative colour when
		// CheckReputationRequisite fails.
		if (model.repReq.factionIndex > 0 && isPurchase && GameData.data.gameMode != 1) {
			string factionName = FactionDB.GetFaction(model.repReq.factionIndex).factionName;
			Perk basePerk = FactionDB.GetFaction(model.repReq.factionIndex).basePerk;
			string text8 = "";
			if (basePerk != null) {
				text8 = "<b>" + basePerk.Name() + "</b>";
			}
			if (model.CheckReputationRequisite()) {
				text6 = text6 + "\n" + Lang.Get(5, 117) + " " + text8 + " or " + factionName + ": <b>" + (TFactionRelation)model.repReq.repNeeded + "</b>";
			} else {
				text6 = text6 + ColorSys.infoNeg + "\n<b>" + Lang.Get(5, 117) + " " + text8 + " or " + factionName + ": " + (TFactionRelation)model.repReq.repNeeded + "</b></color>";
			}
		}
		return text6 + "\n";
	}
}
