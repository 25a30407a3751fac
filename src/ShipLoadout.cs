using System;
using UnityEngine;


[Serializable]
public class ShipLoadout 
{
	public int id;

	public SpaceShipData data;

	public ShipLoadout(CargoItem ci, int newID)
	{
		id = newID;

        data = new SpaceShipData();
		data.shipModelID = ci.itemID; // shipID is actually the index of a shipData in the shipDB array.
		AddBasicShipEquipment(data, (int)ShipDB.GetModel(ci.itemID).shipClass);
		// Must run after shipModelID is set, because it looks the model up by that value.
		UpdateShipInfo();
	}

	public ShipLoadout(int newID)
    {
		id = newID;
		
		data = new SpaceShipData();
	}

	public static void AddBasicShipEquipment(SpaceShipData data, int shipClass) // The default set of items for any major ship class, EXCLUDING weapons
	{
		// 0 = Auto-repair    [all]
		// 9 = Ramscoop		  [all]
		// 16 = Cargobay      [all]
		// 39 = Jump Module   [heavy ship]
		// 40         "       [capitals ship]
		// 23 = fusion thruster  [cap]
		// 24 = Advanced thrust  [titan]

		InstalledEquipment eq_ar1 = new InstalledEquipment(); // Autorepair module
		eq_ar1.equipmentID = 0;
		// From class 3 up the count is set to 2, and each higher class adds one, so class 6 gets
		// 5. Lower classes keep the default count.
		if (shipClass >= 3)
			eq_ar1.qnt = 2;
		if (shipClass >= 4)
			eq_ar1.qnt += 1;
		if (shipClass >= 5)
			eq_ar1.qnt += 1;
		if (shipClass >= 6)
			eq_ar1.qnt += 1;

		// Game mode 2 adds one more, so class 4 gets 4.
		if ((int)GameData.data.gameMode == 2)
			eq_ar1.qnt += 1;

		data.equipments.Add(eq_ar1);

		                   // Jump module
		InstalledEquipment eq_jm = new InstalledEquipment();
		eq_jm.equipmentID = 9;
		if (shipClass == 3)
			eq_jm.equipmentID = 39; // jump module
		else if (shipClass == 4)
			eq_jm.equipmentID = 40; // jump module
		else if (shipClass == 5)
			eq_jm.equipmentID = 10;
		else if (shipClass >= 6)
			eq_jm.equipmentID = 77;
		data.equipments.Add(eq_jm);

		                    // Cargobay
		InstalledEquipment eq_cb = new InstalledEquipment();
		eq_cb.equipmentID = 16;  // 16 small cargobay, 31 medium cargobay
		if (shipClass == 3)
			eq_cb.qnt = 2;
		// Class 4 and up switch to the medium bay at its default count, so the class 3 count of 2
		// does not carry over.
		if (shipClass >= 4)
		{
			eq_cb.equipmentID = 31;  // medium cargobay
			if (shipClass >= 5)
				eq_cb.qnt += 1;
		}
		data.equipments.Add(eq_cb);

		if (shipClass >= 3)
		{
			InstalledEquipment eq_props = new InstalledEquipment();
			eq_props.equipmentID = 23; // fusion thruster
			if (shipClass >= 5)
				eq_props.equipmentID = 24; // advanced thrusters
			data.equipments.Add(eq_props);
		}
	}

	public void UpdateShipInfo()
	{
		ShipModelData d = ShipDB.GetModel(data.shipModelID);
		data.weaponSpace = d.weaponSpace;
		data.equipmentSpace = d.equipSpace;
	}
}
