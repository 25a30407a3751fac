/*
 * Keeps the ship and crew unlocks that carry over between game sessions in a binary file under
 * Application.dataPath. The first call loads the file through Validate, falling back to a backup
 * copy and then to a default ship set. New unlocks go into in-memory temporary lists first.
 * FlushTempStuff merges them into the saved data and writes the file, while ResetTempStuff drops
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

[System.Serializable]
public class GeneralData
{
	public List<int> spaceships; //Shipyard unlocked spaceships

	public List<int> crewmembers; //The stuff to get passed between game sessions.

	public GeneralData()
	{
		spaceships = new List<int>();
		crewmembers = new List<int>();
	}

	/// <summary>
	/// Exchange sort, ascending by manufacturer and then by ship class, which looks up both models
	/// at every comparison.
	/// </summary>
	public void SortShipList()
	{
		ShipModelData a = null;
		ShipModelData b = null;
		int temp;
		for (int i = 0; i < spaceships.Count - 1; i++)
		{
			for (int n = i + 1; n < spaceships.Count; n++)
			{
				a = ShipDB.GetModel(spaceships[i]);
				b = ShipDB.GetModel(spaceships[n]);
				if (a.manufacturer > b.manufacturer)
				{
					temp = spaceships[i];
					spaceships[i] = spaceships[n];
					spaceships[n] = temp;
				}
				else if (a.manufacturer == b.manufacturer)
				{
					if (a.shipClass > b.shipClass)
					{
						temp = spaceships[i];
						spaceships[i] = spaceships[n];
						spaceships[n] = temp;
					}
				}
			}
		}
	}
}

class GeneralDataBinder : SerializationBinder
{
	/// <summary>
	/// Limits deserialization to GeneralData and int lists. Any other type name throws, which
	/// loadFromFile catches and reports as a failed load.
	/// </summary>
	public override System.Type BindToType(string assemblyName, string typeName)
	{
		if (typeName == typeof(GeneralData).FullName)
			return typeof(GeneralData);

		if (typeName.StartsWith("System.Collections.Generic.List`1[[System.Int32,", System.StringComparison.Ordinal))
			return typeof(List<int>);

		throw new SerializationException("Unexpected type in general file: " + typeName);
	}
}

public class GenData
{
	private static GeneralData generalData;

	private static List<int> tempShipUnlocks;
	private static List<int> tempCrewmemberUnlocks;

	private static string generalDataPath
	{
		get { return Application.dataPath + "/general.dat"; }
	}

	private static string generalDataBkpPath
	{
		get { return Application.dataPath + "/general_Bkp.dat"; }
	}

	static void Validate()
	{
		if (generalData == null)
		{
			LoadGeneralDataFile();
			tempShipUnlocks = new List<int>();
			tempCrewmemberUnlocks = new List<int>();
		}

		// Loaded data may hold null lists, so both lists are checked on every call, not only after
		// loading.
		if (generalData.spaceships == null)
		{
			generalData.spaceships = new List<int>();
		}

		if (generalData.crewmembers == null)
		{
			generalData.crewmembers = new List<int>();
		}
	}



	static bool loadFromFile()
	{
		BinaryFormatter bf = new BinaryFormatter();
		bf.Binder = new GeneralDataBinder();
		// Callers check that the file exists first. Only errors thrown by Deserialize are caught
		// here.
		FileStream file = File.Open(generalDataPath, FileMode.Open);

		try
		{
			generalData = (GeneralData)bf.Deserialize(file);
		}
		catch (System.Exception)
		{
			Debug.Log("Error loading general file!");
			file.Close();
			return false;
		}

		file.Close();

		return true;
	}

	static void LoadGeneralDataFile()
	{
		bool ok = false;
		if (File.Exists(generalDataPath))
		{
			ok = loadFromFile();

			if (ok)
			{
				// A good load refreshes the backup. A failed load copies the backup over the main
				// file and tries again.
				File.Copy(generalDataPath, generalDataBkpPath, true);
			}
			else if (File.Exists(generalDataBkpPath))
			{
				File.Copy(generalDataBkpPath, generalDataPath, true);

				ok = loadFromFile();
			}
		}

		// With no readable file, a new profile starts with four predefined ships.
		if (!ok)
		{
			generalData = new GeneralData();
			//Starting spaceships
			generalData.spaceships.Add(53);
			generalData.spaceships.Add(6);
			generalData.spaceships.Add(8);
			generalData.spaceships.Add(11);
		}

		generalData.SortShipList();
	}

	public static void SaveGeneralFile()
	{
		if (generalData == null) //Happens if no data save, and you save with esc
			return;

		// Overwrites the same path as generalDataPath. Temporary unlocks are not written until
		// FlushTempStuff has merged them.
		FileStream file = File.Create(Application.dataPath + "/general.dat"); //Create file
		BinaryFormatter bf = new BinaryFormatter();
		bf.Serialize(file, generalData);
		file.Close();
	}

	public static List<int> GetUnlockedShips()
	{
		Validate();
		return generalData.spaceships;
	}

	public static List<int> GetUnlockedCrewMembers()
	{
		Validate();
		return generalData.crewmembers;
	}

	public static string GetShipUnlockString(int shipID)
	{
		Validate();

		string s = ColorSys.neutral + Lang.Get(5, 274) + "</color>";
		// Temporary unlocks already count as unlocked here, before they are saved.
		if (generalData.spaceships.Contains(shipID) || tempShipUnlocks.Contains(shipID))
		{
			s = Lang.Get(5, 275);
		}
		return s;
	}


	static float lastErrorMsgDisplayed = -99;
	public static void UnlockShip(int shipID)
	{
		Validate();
		if (generalData.spaceships.Contains(shipID) || tempShipUnlocks.Contains(shipID))
		{
			return;
		}

		// When perk unlocks are off, the ship is not recorded. The message is limited to once per
		// 60 seconds, and the starting value of -99 lets the first one show at once.
		if (!GameData.data.perkUnlocks)
		{
			//Info msg when using the game as a vanilla pirate game profile.
			if (Time.time - lastErrorMsgDisplayed > 60)
			{
				SideInfo.AddMsg(ColorSys.infoNeg + Lang.Get(6, 60) + "</color>");
				lastErrorMsgDisplayed = Time.time;
			}

			return;
		}

		// Only the temporary list changes here, so the unlock is lost unless FlushTempStuff runs
		// before ResetTempStuff.
		AddTempShip(shipID);

		SoundSys.PlaySound(5, true);

		SidePanel.ShowShipUnlock(shipID);
	}

	public static void UnlockCrewMember(int crewMemberID)
	{
		Validate();
		if (generalData.crewmembers.Contains(crewMemberID) || tempCrewmemberUnlocks.Contains(crewMemberID))
		{
			return;
		}

		AddTempCrewman(crewMemberID);
		SoundSys.PlaySound(5, true);
		SidePanel.ShowCrewmanUnlock(crewMemberID);
	}

	public static void LockShip(int shipID)
	{
		Validate();
		generalData.spaceships.Remove(shipID);
		// Unlike unlocking, a removal is saved to disk immediately.
		SaveGeneralFile();
	}

	static void AddTempShip(int shipID)
	{
		Validate();
		tempShipUnlocks.Add(shipID);
	}

	static void AddTempCrewman(int crewMemberID)
	{
		Validate();
		tempCrewmemberUnlocks.Add(crewMemberID);
	}


	public static void FlushTempStuff()
	{
		Validate();
		for (int i = 0; i < tempShipUnlocks.Count; i++)
		{
			//Check not to add any dupes
			if (!generalData.spaceships.Contains(tempShipUnlocks[i]))
			{
				generalData.spaceships.Add(tempShipUnlocks[i]);
			}
		}
		// Ships are sorted again after merging, while crew ids stay in the order they were
		// unlocked.
		generalData.SortShipList();
		tempShipUnlocks = new List<int>();


		for (int i = 0; i < tempCrewmemberUnlocks.Count; i++)
		{
			//Check not to add any dupes
			if (!generalData.crewmembers.Contains(tempCrewmemberUnlocks[i]))
			{
				generalData.crewmembers.Add(tempCrewmemberUnlocks[i]);
			}
		}

		SaveGeneralFile();
	}

	public static void ResetTempStuff()
	{
		Validate();

		tempShipUnlocks = new List<int>();
		tempCrewmemberUnlocks = new List<int>();
	}
}
