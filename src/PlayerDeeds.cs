/*
 * Counts named player deeds and grants perks when a count reaches its threshold. Add and Set
 * create a deed on first use and then run VerifyDeed. Sub and Remove only lower or zero an
 * existing count and never grant anything. Every method creates the list on first use.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerDeeds {

	List<TDeed> list;

	private void Validate()
	{
		if (list == null) {
			list = new List<TDeed> ();
		}
	}

	public void Add(string deedName)
	{
		Validate ();
		TDeed deed = Get (deedName);
		if (deed != null) {
			// A repeated Add raises the count by one; the first Add creates the deed at 1.
			deed.count++;
		} else {
			deed = new TDeed ();
			deed.deedName = deedName;
			deed.count = 1;
			list.Add (deed);
		}
		VerifyDeed(deed);
    }
	public void Set(string deedName, int value)
	{
		Validate ();
		TDeed deed = Get (deedName);
		if (deed != null) {
			// Set can jump past a threshold, e.g. setting DestroyedShip from 9 to 12 never matches
			// 10.
			deed.count = value;
		} else {
			deed = new TDeed ();
			deed.deedName = deedName;
			deed.count = value;
			list.Add (deed);
		}
		VerifyDeed(deed);
    }
	public void Sub(string deedName)
	{
		Validate ();
		TDeed deed = Get (deedName);
		if (deed != null) {
			if (deed.count > 0) {
				deed.count--;
			}
		} 
   }
	/// <summary>
	/// Zeroes the count but keeps the entry.
	/// </summary>
	public void Remove(string deedName)
	{
		Validate ();
		TDeed deed = Get (deedName);
		if (deed != null) {
			deed.count = 0;
		} 
	}


	/// <summary>
	/// Most checks need the exact count, so a perk is granted once as the counter passes its value.
	/// The yacht-or-shuttle boss check uses &gt;= instead and repeats on every call from 5 on.
	/// </summary>
	private void VerifyDeed(TDeed deed)
	{
		if (deed.deedName == "Sloppy" && deed.count == 6) {
			PerkDB.AcquirePerk (301);
		}
		if (deed.deedName == "DestroyedShip" && deed.count == 10) {
			PerkDB.AcquirePerk (311);
		}
		// Every count other than 20 extends temporary perk 305 by 120. For example, count 3 grants
		// perk 304 and also extends 305, while count 20 acquires 305 instead.
		if (deed.deedName == "DestroyedIndSyndPMCShip") {
			if (deed.count == 3) {
				PerkDB.AcquirePerk (304);
			}
			if (deed.count == 20) {
				PerkDB.AcquirePerk (305);
			} else {
				PChar.ExtendTempPerk (305, 120);
			}
		}
		if (deed.deedName == "DefeatedBossWithYachtOrShuttle" && deed.count >= 5) {
			PerkDB.AcquirePerk (209);
			GenData.UnlockShip (68);
            GenData.FlushTempStuff();
        }
		if (deed.deedName == "DogfightWin" && deed.count == 100) {
			PerkDB.AcquirePerk (309);
		}
		if (deed.deedName == "AvoidedIndSyndPMCShip" && deed.count == 10) {
			PerkDB.AcquirePerk (306);
		}
		// Skipped if the character holds perk 5.
		if (deed.deedName == "SavedIndSyndPMCShip" && deed.count == 10 && !PChar.HasPerk (5)) {
			PerkDB.AcquirePerk (307);
		}
		if (deed.deedName == "ExploredNewSector" && deed.count == 100) {
			PerkDB.AcquirePerk (308);
		}
		if (deed.deedName == "FullyExploredSector" && deed.count == 10) {
			PerkDB.AcquirePerk (204);
		}
		if (deed.deedName == "ClearedAsteroidField" && deed.count == 10) {
			PerkDB.AcquirePerk (315);
		}
		if (deed.deedName == "DestroyedJunk" && deed.count == 200) {
			PerkDB.AcquirePerk (316);
		}
        if (deed.deedName == "AmbushAttack" && deed.count == 5)
        {
            PerkDB.AcquirePerk(207);
        }

    }


    public TDeed Get(string deedName)
	{
		Validate ();
		for (int j = 0; j < list.Count; j++) {
			if (list [j].deedName == deedName) {
				return list [j];
			}
		}
		return null;
	}

}

[System.Serializable]
public class TDeed {
	public string deedName;
	public int count;
}
