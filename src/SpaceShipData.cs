/*
 * Holds the serializable state of one ship: the model index, capacities, saved HP, energy and
 * shield status, installed weapons and equipment, cargo, crew, and the on/off and cooldown state
 * of active equipment. Space, slot and price queries combine these lists with lookups in ShipDB,
 * EquipmentDB and GameData.data.weaponList, so those must be loaded before they are called. The
 * constructor creates only the cargo, weapon, equipment and crew lists. AEcooldowns, enabledAEIDs,
 * builtInData and lootfilter stay null until a method here creates them. EquipedWeapon and
 * InstalledEquipment are the list entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Pairs an active equipment index with its remaining cooldown. SaveAECooldown overwrites an
/// existing entry for an ID rather than adding a second one.
/// </summary>
[Serializable]
public class AE_CooldownState
{
	public int ID; // activeEquipment index on equipment list
	public float cooldown;

	public AE_CooldownState(int newCooldownID, float newCooldown)
	{
		ID = newCooldownID;
		cooldown = newCooldown;
	}
}

[Serializable]
public class SpaceShipData
{
	public int shipModelID = -1;// this is actually the index of a shipData in the shipDB array.
	public float weaponSpace;
	public int equipmentSpace;

	/// <summary>
	/// Fraction of base HP. With the -1 default status it is negative, and with HPbase 0 float
	/// division gives infinity or NaN instead of throwing.
	/// </summary>
	public float HPPercent{get{return HPstatus / HPbase;}}

	/// <summary>
	/// The launcher's Start reads -1 here as a fresh ship and fills HP, energy and shield to their
	/// bases instead of loading these fields.
	/// </summary>
	public float HPstatus = -1f; // hold the current HP level to be continued on next constructor
	public float HPbase;
	public float energyStatus = -1f;// the same as HP
	public float energyBase;
	public float shieldStatus = -1f;
	public float shieldBase;
	public float warpCooldown = -1f;
	public int powerChargeCount = 0;
	public int gearChargeCount = 0;

	public bool isPlayerCharacter = false;
	public int[] energyLevels = new int[3];
	public List<EquipedWeapon> weapons;
	public List<InstalledEquipment> equipments;
	public List<CargoItem> cargo;
	public List<int> enhancements;
	public List<AssignedCrewMember> members;
	public List<int> enabledAEIDs;
	public List<AE_CooldownState> AEcooldowns;
	public List<BuiltInEquipmentData> builtInData;
	public Lootfilter lootfilter;

	public SpaceShipData()
	{
		cargo = new List<CargoItem>();
		weapons = new List<EquipedWeapon>();
		equipments = new List<InstalledEquipment>();
		members = new List<AssignedCrewMember>();
	}	


	/// <summary>
	/// Returns 0 for a missing list or a missing ID, so equipment with no saved cooldown reads as
	/// ready. A null list is created along the way.
	/// </summary>
	public float GetAECooldown(int cooldownID)
	{
		if (AEcooldowns == null)
		{
			AEcooldowns = new List<AE_CooldownState>();
			return 0;
		}

		AE_CooldownState target = AEcooldowns.Find(x => x.ID == cooldownID);
		if (target == null)
			return 0;

		return target.cooldown;
	}

	/// <summary>
	/// Negative cooldowns are stored as 0, so -0.3 becomes 0. An entry for the ID is updated in
	/// place; otherwise a new one is appended.
	/// </summary>
	public void SaveAECooldown(int cooldownID, float newCooldown)
	{
		if (AEcooldowns == null)
			AEcooldowns = new List<AE_CooldownState>();

		AE_CooldownState target = AEcooldowns.Find(x => x.ID == cooldownID);
		if (newCooldown < 0)
			newCooldown = 0;

		if (target != null)
			target.cooldown = newCooldown;
		else
			AEcooldowns.Add(new AE_CooldownState(cooldownID, newCooldown));
	}

	/// <summary>
	/// enabledAEIDs works as a set of switched-on indices: saving an index twice keeps one copy,
	/// and GetAEState treats a null list as nothing enabled.
	/// </summary>
	public void SaveAEState(int activeEquipmentIndex)
    {
		if (enabledAEIDs == null)
			enabledAEIDs = new List<int>();

		if (!enabledAEIDs.Contains(activeEquipmentIndex))
			enabledAEIDs.Add(activeEquipmentIndex);
	}

	public bool GetAEState(int activeEquipmentIndex)
	{
		return enabledAEIDs != null && enabledAEIDs.Contains(activeEquipmentIndex);
	}

	public void RemoveAEState(int activeEquipmentIndex)
    {
		if (enabledAEIDs != null)
			enabledAEIDs.Remove(activeEquipmentIndex);
	}

	public void ClearAEStates()
	{
		if (enabledAEIDs != null)
			enabledAEIDs.Clear();
	} 

	/// <summary>
	/// Get-or-create. An unknown equipmentID gets a new entry built with (equipmentID, 1), which is
	/// stored, so later calls return that same object.
	/// </summary>
	public BuiltInEquipmentData GetBuiltInEquipmentData(int equipmentID)
	{
		if (builtInData == null)
			builtInData = new List<BuiltInEquipmentData>();

		BuiltInEquipmentData d = builtInData.Find(x => x.equipmentID == equipmentID);
		if (d == null)
		{
			d = new BuiltInEquipmentData(equipmentID, 1);
			builtInData.Add(d);
		}

		return d;
	}

	/// <summary>
	/// Each weaponIndex must be a valid index into GameData.data.weaponList.
	/// </summary>
	public float CheckWeaponSpaceOcupied()
	{
		float space = 0;

		for (int w = 0; w < weapons.Count; w++)
		{
			space += GameData.data.weaponList[weapons[w].weaponIndex].space;
		}

		return space;
	}

    public Lootfilter GetLootfilter()
    {
		if (lootfilter == null)
			lootfilter = new Lootfilter();

		return lootfilter;
    }

    /// <summary>
    /// The test is strictly greater, so a ship filled exactly to capacity is not over cap.
    /// </summary>
    public bool CheckSpaceOverCap(int mode) // check if the actual space of installed W or E is bigger than ship capacity  (1: weapons, 2: equipment)
	{
		ShipModelData md = GetShipModelData();

		if (mode == 1)
			return CheckWeaponSpaceOcupied() > md.weaponSpace;

		if (mode == 2)
            return CheckEquipmentSpaceOcupied(md) > md.equipSpace;

        return false;
	}

	/// <summary>
	/// Drones use equipment space only beyond the hangar's drone capacity, because the smaller of
	/// hangar space and drone space is subtracted. With 10 in total and 4 of it drones, hangar 3
	/// gives 7 and hangar 6 gives 6.
	/// </summary>
	public float CheckEquipmentSpaceOcupied(ShipModelData modelData)
	{
		float space = 0;
		float dronesSpace = 0;
		float hangarBays = modelData.hangarDroneSpace;

		foreach (InstalledEquipment eq in equipments)
		{
			Equipment equip = EquipmentDB.GetEquipment(eq.equipmentID);
			space += eq.qnt * equip.space;

			if (equip.IsDrone)
				dronesSpace += eq.qnt * equip.space;
		}

		if (hangarBays > 0 && dronesSpace > 0)
		{
			float tot = hangarBays;
			if (dronesSpace < tot)
				tot = dronesSpace;
			space -= tot;
		}

		return space;
	}

	/// <summary>
	/// Counts units, not entries: a non-permanent entry with qnt 3 adds 3.
	/// </summary>
	public int GetNonPermanentInstalledEquipmentCount()
	{
		int count = 0;

		foreach (InstalledEquipment eq in equipments)
		{
			if (!eq.AsEquipment.permanent)
				count += eq.qnt;
		}

		return count;
	}

	/// <summary>
	/// Returns the index of the first entry whose ID and rarity both match, or -1. The same ID at
	/// another rarity is not found.
	/// </summary>
	public int FindInstalledEquipment(int id, int rarity)
	{
		foreach (InstalledEquipment eq in equipments)
		{
			if (eq.equipmentID == id && eq.rarity == rarity)
				return equipments.IndexOf(eq);
		}
		return -1;
	}

	/// <summary> Search for ANY Installed equipment with unique mode. </summary>
	/// <returns> Null if nothing was found </returns>
	public InstalledEquipment GetUniqueEquipmentInstalled(Equipment equipBase, bool checkPermanent)
    {
		// Only effects with a unique level above 0 are checked. The first installed entry that
		// conflicts, found through FindUniqueInstalledEquipment, is returned.
		for (int f = 0; f < equipBase.effects.Count; f++)
		{
			if (equipBase.effects[f].uniqueLevel > 0)
			{
                int eqIndex = FindUniqueInstalledEquipment(equipBase.effects[f].type, equipBase.effects[f].uniqueLevel, checkPermanent);
				if (eqIndex >= 0)
					return equipments[eqIndex];
			}
		}
		return null;
    }

	/// <summary> Search for ANY Installed equipment with unique mode. </summary>
	/// <param name="uniqueLevel"> The unique level to be checked. </param>
	/// <returns> -1 if nothing was found, otherwise returns equipment index. </returns>
	public int FindUniqueInstalledEquipment(int effectType, int uniqueLevel, bool checkPermanent)
	{
		// Two effects of the same type conflict when their unique levels add up to 3 or more, so
		// levels 1 and 2 conflict while 1 and 1 do not. Permanent equipment is skipped unless
		// checkPermanent is true.
		for (int eqID = 0; eqID < equipments.Count; eqID++)
		{
			Equipment e = EquipmentDB.GetEquipment(equipments[eqID].equipmentID);
			if (!e.permanent || checkPermanent)
			{
				for (int eF = 0; eF < e.effects.Count; eF++)
				{
					// if is a same equipment, same effect, and a lower or equal uniqueness level
					if (e.effects[eF].type == effectType && e.effects[eF].uniqueLevel + uniqueLevel >= 3)
						return eqID;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Repairs only when below base and clamps to HPbase, so 95 of 100 plus 10 gives 100 and
	/// returns true. At or above base nothing changes and it returns false.
	/// </summary>
	public bool RepairHP(float amount)
	{
		if (HPstatus < HPbase)
		{
			HPstatus += amount;
			if (HPstatus > HPbase)
				HPstatus = HPbase;
			return true;
		}
		return false;
	}

	public ShipModelData GetShipModelData()
	{
		return ShipDB.GetModel(shipModelID);
	}

	public List<EquipedWeapon> GetInstalledWeaponsOnSlot(int slot)
	{
		List<EquipedWeapon> slotWeapons = new List<EquipedWeapon>();

		for (int eW = 0; eW < weapons.Count; eW++)
		{
			if (weapons[eW].slotIndex == slot)
				slotWeapons.Add(weapons[eW]);
		}

		return slotWeapons;
	}

	public int GetQntInstalledWeaponsOnSlot(int slot)
	{
		int count = 0;

        for (int eW = 0; eW < weapons.Count; eW++)
		{
			if (weapons[eW].slotIndex == slot)
				count++;
		}

		return count;
	}

	/// <summary>
	/// Starts from the turret's total space, which is treated as 999 when the slot has no turret
	/// child or the total is 0. It subtracts the space of each weapon in the slot, then returns 0
	/// once the turret's weapon count limit is reached. For example, a total of 6 with two weapons
	/// of space 2 and a maximum of 2 gives 2, then 0 by the count rule.
	/// </summary>
	public float GetFreeSpaceOnWeaponsOnSlot(int slot)
	{
		ShipModelData _shipModel = GetShipModelData();

		int maxInstalledWeapons = 0;
		float targetWeaponSpace = 999;
        if (slot < _shipModel.weaponSlotsGO.childCount)
		{
			WeaponTurret b = _shipModel.weaponSlotsGO.GetChild(slot).GetComponent<WeaponTurret>();
			if (b != null)
			{
				targetWeaponSpace = b.totalSpace == 0 ? 999f : b.totalSpace;
				maxInstalledWeapons = b.maxInstalledWeapons;
			}
		}

		int qntInstalled = 0;
		for (int eW = 0; eW < weapons.Count; eW++)
		{
			if (weapons[eW].slotIndex == slot)
			{
				targetWeaponSpace -= GameData.data.weaponList[weapons[eW].weaponIndex].space;
				qntInstalled++;
			}
		}

		if (maxInstalledWeapons > 0 && qntInstalled >= maxInstalledWeapons)
			targetWeaponSpace = 0;
		return targetWeaponSpace;
	}

	public float GetSpaceUsedOnWeaponSlot(int slot)
	{
		float space = 0f;

        for (int eW = 0; eW < weapons.Count; eW++)
		{
			if (weapons[eW].slotIndex == slot)
				space += GameData.data.weaponList[weapons[eW].weaponIndex].space;
		}

		return space;
	}

	/// <summary>
	/// Moves each weapon whose slotIndex lies past the model's last turret child onto that last
	/// slot, so with 3 children a weapon on slot 5 goes to slot 2.
	/// </summary>
	public void VerifyWeaponSlots()
	{
		ShipModelData _shipModel = GetShipModelData();
		if (_shipModel != null)
		{
			sbyte b = (sbyte)(_shipModel.weaponSlotsGO.childCount - 1);
			for (int eW = 0; eW < weapons.Count; eW++)
			{
				if (weapons[eW].slotIndex > b)
				{
					Debug.Log("ERROR, fixing.");
					weapons[eW].slotIndex = b;
				}
			}
		}
	}

	public bool CheckWeaponSlotOccupied(int slotIndex)
	{
		for (int equipW = 0; equipW < weapons.Count; equipW++)
		{
			if (weapons[equipW].slotIndex == slotIndex)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Writes one tab-indented line per weapon with its rarity-modified name. When a ship is given,
	/// the DPS is appended, computed with that ship and its crit damage bonus and shown with at
	/// most one decimal.
	/// </summary>
	public string GetInstalledWeaponsString(SpaceShip ss = null)
	{
		string ans = "";

		if (weapons.Count != 0)
		{
			TWeapon eW;
			for (int equipW = 0; equipW < weapons.Count; equipW++)
			{
				eW = GameData.data.weaponList[weapons[equipW].weaponIndex];
				ans += "\t" + eW.GetNameModified(weapons[equipW].rarity, 0);
				if (ss != null)
				{
					float tempDmg = eW.DPS(weapons[equipW].rarity, false, ss, 0, ss.stats.weaponCritDamageBonus);
					ans += " (" + Lang.Get(5, 137) + ": <b><size=14>" + tempDmg.ToString("0.#") + "</size></b>)";
				}
				ans += "\n";
			}
		}
		return ans;
	}

	/// <summary>
	/// Exchange sort in place: equipment type ascending, then first effect type ascending, then
	/// rarity descending. Ties on type read effects[0], so equipment of the same type needs at
	/// least one effect.
	/// </summary>
	public void SortEquipments()
	{
		InstalledEquipment temp = new InstalledEquipment();

		for (int eQ = 0; eQ < equipments.Count - 1; eQ++)
		{
			for (int eQ2 = eQ + 1; eQ2 < equipments.Count; eQ2++)
			{
				Equipment e1 = EquipmentDB.GetEquipment(equipments[eQ].equipmentID);
				Equipment e2 = EquipmentDB.GetEquipment(equipments[eQ2].equipmentID);

				if (e1.type > e2.type)
				{
					temp = equipments[eQ];
					equipments[eQ] = equipments[eQ2];
					equipments[eQ2] = temp;
				}

				if (e1.type == e2.type)
				{
					if (e1.effects[0].type > e2.effects[0].type)
					{
						temp = equipments[eQ];
						equipments[eQ] = equipments[eQ2];
						equipments[eQ2] = temp;
					}
					if (e1.effects[0].type == e2.effects[0].type)
					{
						if (equipments[eQ].rarity < equipments[eQ2].rarity)
						{
							temp = equipments[eQ];
							equipments[eQ] = equipments[eQ2];
							equipments[eQ2] = temp;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Weapons add their price at their rarity, and equipment adds its price times its quantity.
	/// Cargo is priced through the station's market, and items without a positive unit price add
	/// nothing.
	/// </summary>
	public float GetEquipmentValue(Station currStation)
	{
		float total = 0;

		for (int w = 0; w < weapons.Count; w++)
		{
			TWeapon we = GameData.data.weaponList[weapons[w].weaponIndex];
			total += we.price(weapons[w].rarity);
		}
		for (int e = 0; e < equipments.Count; e++)
		{
			Equipment eq = EquipmentDB.GetEquipment(equipments[e].equipmentID);
			total += eq.Price(equipments[e].rarity) * equipments[e].qnt;
		}
		for (int car = 0; car < cargo.Count; car++)
		{
			CargoItem item = cargo[car];
			GenericCargoItem gci = new GenericCargoItem(item.itemType, item.itemID, item.rarity, currStation.market, null, null, item.extraData);
			if (gci.unitPrice > 0)
				total += gci.unitPrice * cargo[car].qnt;
		}

		return total;
	}
}

[Serializable]
public class EquipedWeapon
{
	public int weaponIndex;
	public sbyte slotIndex;
	public string buttonCode;
	public KeyCode key;
	public float delayTime;
	public int rarity = 1;

	public static readonly float[] delayTimes = { 0f, 0.25f, 0.33f, 0.5f, 0.66f, 0.75f };

	public EquipedWeapon()
	{
	}

	public EquipedWeapon(int index, sbyte slotInd, KeyCode button, float delay, int rar)
	{
		weaponIndex = index;
		slotIndex = slotInd;
		key = button;
		delayTime = delay;
		rarity = rar;
	}

	/// <summary>
	/// Sorts the given list in place and returns it: larger space first, and for equal space the
	/// higher DPS at each weapon's rarity first, computed without a ship.
	/// </summary>
	public static List<EquipedWeapon> SortWeaponList(List<EquipedWeapon> ewlist, AIControl aic)
	{
		List<TWeapon> weaponList = GameData.data.weaponList;
		EquipedWeapon temp;

		for (int i = 0; i < ewlist.Count - 1; i++)
		{
			for (int j = i + 1; j < ewlist.Count; j++)
			{
				TWeapon w1 = weaponList[ewlist[i].weaponIndex];
				TWeapon w2 = weaponList[ewlist[j].weaponIndex];

				if (w1.space < w2.space)
				{
					temp = ewlist[i];
					ewlist[i] = ewlist[j];
					ewlist[j] = temp;
				}

				if (w1.space == w2.space && w1.DPS(ewlist[i].rarity, true, null, 0, 0) < w2.DPS(ewlist[j].rarity, true, null, 0, 0))
				{
					temp = ewlist[i];
					ewlist[i] = ewlist[j];
					ewlist[j] = temp;
				}
			}
		}

		return ewlist;
	}

	/// <summary>
	/// Moves through delayTimes by mod and wraps at both ends. The current index is the last exact
	/// match, or 0 if delayTime is not in the table. So 0.75 with mod 1 wraps to 0, and 0 with mod
	/// -1 wraps to 0.75.
	/// </summary>
	public float SetNextDelayTime(int mod)
	{
		int current = 0;
		for (int d = 0; d < delayTimes.Length; d++)
		{
			if (delayTimes[d] == delayTime)
				current = d;
		}

		current += mod;
		if (current < 0)
			current = delayTimes.Length - 1;
		if (current >= delayTimes.Length)
			current = 0;

		delayTime = delayTimes[current];
		return delayTime;
	}
}

[Serializable]
public class InstalledEquipment
{
	public int equipmentID;
	public KeyCode buttonCode;
	public int rarity = 1;
	public int qnt = 1;

	/// <summary>
	/// Looks the definition up in EquipmentDB on every access instead of keeping it on the entry.
	/// </summary>
	public Equipment AsEquipment { get { return EquipmentDB.GetEquipment(equipmentID); } }

	public InstalledEquipment(int ID, int rar, int qnt, KeyCode key = KeyCode.None)
	{
		equipmentID = ID;
		rarity = rar;
		this.qnt = qnt;
		buttonCode = key;
	}

	public InstalledEquipment()
	{
	}
}
