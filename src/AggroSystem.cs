/*
 * Tracks how much threat each target has built up against an AI ship or station and reports when
 * that threat passes a limit derived from the owner's own durability. Add either raises an
 * existing entry or creates one through New, which fixes a per-target multiplier from player
 * reputation rank or faction relation and refuses same-faction targets; each AggroStruct keeps
 * that multiplier for every later addition. Lookups also prune entries whose transform has been
 * destroyed, since Unity objects then compare equal to null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AggroSystem
{
	public List<AggroStruct> list;

	private float dmgLimit;
	private int factionIndex;
    private int aiMode;

	//--------------------
	public AggroSystem(SpaceShip ss, int factionInd)
	{
		if (ss.GetComponent<AIControl>())
		{
			dmgLimit = (ss.baseHP + ss.stats.baseShield) * 0.11f;	//11% of total health
            aiMode = 1;
		}
		// Checked after the AIControl case, so an owner with both components gets the station
		// settings; with neither, dmgLimit stays 0 and aiMode 0 falls through to the station
		// tolerance in GetDmgLimit.
		if (ss.GetComponent<AIStationControl>())
		{
			dmgLimit = (ss.baseHP + ss.stats.baseShield) * 0.06f;     //6% of total health
            aiMode = 2;
		}

        factionIndex = factionInd;
        list = new List<AggroStruct>();
    }

    //--------------------
    public bool IsHostile(Transform trans)
    {
        int index = GetThreatIndex(trans);
        if (index < 0) { return false; }

        if (list [index].value > GetDmgLimit(list[index]))
        {
            return true;
        }
        return false;
    }

	//--------------------
	// Returns true if the entity can have a target (passed the damage threshold)
	public bool Add(Transform trans, float amount)
	{
        int index = GetThreatIndex(trans);
		if (index >= 0)
		{
            //Target is already on the list so add "damage threat"
            list[index].Add(amount);
        } else
        {
            //Target is not on the list so add it
            if (!New(trans, amount))
            {
                return false;
            }

            // New appends to the end of the list, so the fresh entry is the last one.
            index = list.Count - 1;
		}

		// Example: baseHP 800 plus baseShield 200 on a ship gives a limit of 110; with
		// shipDmgToleranceMod 0.5 it is 165, so one Add of 100 at multiplier 1 returns false and a
		// second returns true at 200.
		if (list[index].value > GetDmgLimit(list[index]))
		{
			return true;
		}
		return false;
	}

    //--------------------
    private int GetThreatIndex(Transform trans)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].trans == null)
            {
                // Stepping i back keeps the entry that slid into this slot from being skipped.
                list.RemoveAt(i);
                i--;
            }
            else if (list[i].trans == trans)
            {
                return i;
            }
        }

        return -1;
    }

    //--------------------
    private float GetDmgLimit(AggroStruct aggro)
    {
        if (aggro.character == null) { return dmgLimit; }

        if (aiMode == 1)
        {
            return dmgLimit * (1 + aggro.character.shipDmgToleranceMod);
        } 

        //else if station
        return dmgLimit * (1 + aggro.character.stationDmgToleranceMod);
    }

    //--------------------
    private bool New(Transform trans, float amount)
    {
        float mod = 1;
        if (trans == null)
        {
            return false;
        }

        // A higher reputation rank or relation lowers the multiplier; for example, rank 2 gives 1
        // - 0.4 = 0.6.
        if (trans.tag == "Player")
        {
            mod = 1 - (PChar.GetRepRank(factionIndex) * 0.2f);
        } else
        {
            int facInd = -1;

            AIControl ownerAI = trans.GetComponent<AIControl>();
            if (ownerAI)
            {
                facInd = ownerAI.Char.factionIndex;
            } else
            {
                AIStationControl ownerStation = trans.GetComponent<AIStationControl>();
                if (ownerStation)
                {
                    facInd = ownerStation.station.factionIndex;
                }
            }

            // Unaffiliated or independent targets keep a multiplier of 1; a same-faction target is
            // never listed, so Add returns false for it.
            if (facInd > (int)TFaction.Independent)
            {
                if (factionIndex == facInd)
                {
                    //Don't aggro friendlies (player can still aggro friendlies through shooting at them)
                    return false;
                }
                mod = 1 - (FactionDB.GetRel(facInd, factionIndex) * 0.2f);
            }
        }

        list.Add(new AggroStruct(trans, amount, mod));
        return true;
    }

    //--------------------
    public bool Remove(Transform trans)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].trans == trans)
			{
				list.RemoveAt(i);
				return true;
			}
		}

		return false;
	}
}

//--------------------
[System.Serializable]
public class AggroStruct
{
    public Transform trans;
    public float value;
    public float addModifier;       //Every time aggro is added to this trans, the value will be modified by this number
    public BaseCharacter character; //Character can be null

    //--------------------
    public AggroStruct(Transform newTrans, float amount, float newModifier)
    {
        trans = newTrans;

		if (newTrans.tag == "Player")
		{
			character = PChar.Char;
		} else if (newTrans.GetComponent<AIControl>())
		{
			character = newTrans.GetComponent<AIControl>().Char;
		} else
		{
            character = null;
        }

        // The first amount is scaled too, so 600 at multiplier 0.6 starts at 360.
        value = amount * newModifier;
        addModifier = newModifier;
	}

    //--------------------
    public void Add(float amount)
    {
        value += amount * addModifier;
    }
}
