/*
 * Builds a randomized fleet of AI ships around a center point, and hands out formation offsets for
 * ships by class. The constructor fills the ships list in three tiers, each a fixed count with
 * per-tier spread, ranks, behaviour odds and model bounds passed to ShipDB. GetActiveShips counts
 * living ships by role. GetNextFormationPosition keeps one running counter per class size, so each
 * call returns the next free slot for that class. The counters are not serialized, so they are not
 * part of saved fleet data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[System.Serializable]
public class MilitaryFleet
{
	/// <summary>
	/// Count the slots already handed out per class size, in the order GetNextFormationPosition is
	/// called.
	/// </summary>
	[System.NonSerialized] int tmpPosCountLarge = 0;
	[System.NonSerialized] int tmpPosCountMedium = 0;
	[System.NonSerialized] int tmpPosCountSmall = 0;
	
	public Coordenates centerPos;
	/// <summary>
	/// The leader only carries fleetCommander and leadership values. It is never added to ships.
	/// </summary>
	public AICharacter leaderChar;
	public List<AICharacter> ships;

    public MilitaryFleet(int factionIndex, int level, Coordenates location)
	{
		centerPos = location;
		
		AICharacter aiChar = null;
		ShipModelData mData = null;
        leaderChar = new AICharacter();
        leaderChar.fleetCommander = level;
        leaderChar.leadership = level;
        ships = new List<AICharacter>();

        // Range(1, 11) yields 1 to 10, so this is an even split. One ship is spread up to about 20
        // units from the center, at level + 20, with rank 1 to 2. The alternative is three ships
        // spread up to about 80 units, at level + 12, with rank 0 to 1.
        if (UnityEngine.Random.Range(1, 11) <= 5)
        {
            aiChar = new AICharacter();
            aiChar.factionIndex = factionIndex;
            aiChar.level = level;
            aiChar.posX = UnityEngine.Random.Range(-20, 20) + location.x;
            aiChar.posZ = UnityEngine.Random.Range(-20, 20) + location.y;
            mData = ShipDB.GetRandomModel(6, 7, factionIndex, level + 20, false, true, false);
            aiChar.shipData = new SpaceShipData();
            aiChar.shipData.shipModelID = mData.id;
            aiChar.rank = Mathf.Clamp(level / 25, 1, 2);
            aiChar.ignoreAsteroidObstacles = true;
            aiChar.ignoreSpaceshipObstacles = true;
            aiChar.SetBehaviour(BehaviorDB.roleAttacker, false);
            ships.Add(aiChar);
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                aiChar = new AICharacter();
                aiChar.factionIndex = factionIndex;
                aiChar.level = level;
                aiChar.posX = UnityEngine.Random.Range(-80, 80) + location.x;
                aiChar.posZ = UnityEngine.Random.Range(-80, 80) + location.y;
                mData = ShipDB.GetRandomModel(5, 5, factionIndex, level + 12, false, true, true);
                aiChar.shipData = new SpaceShipData();
                aiChar.shipData.shipModelID = mData.id;
                aiChar.rank = Mathf.Clamp(level / 20, 0, 1);
                aiChar.ignoreAsteroidObstacles = true;
                aiChar.ignoreSpaceshipObstacles = true;
                aiChar.SetBehaviour(BehaviorDB.roleAttacker, false);
                ships.Add(aiChar);
            }
        }
        
        // Eight middle-tier ships spread up to about 120 units. The rank is Range(-1, 2), i.e. -1,
        // 0 or 1, clamped to 0..level/15, so it is always 0 below level 15. The upper model bound
        // is 5 - rank, so a rank-1 ship gets bound 4. Behaviour is picked before the model because
        // the attacker flag passed to ShipDB depends on it. Behaviour odds are 7 in 10 attacker.
        for (int i = 0; i < 8; i++)
        {
            aiChar = new AICharacter();
            aiChar.factionIndex = factionIndex;
            aiChar.level = level;
            aiChar.posX = UnityEngine.Random.Range(-120, 120) + location.x;
            aiChar.posZ = UnityEngine.Random.Range(-120, 120) + location.y;
            aiChar.rank = Mathf.Clamp(UnityEngine.Random.Range(-1, 2), 0, level/15);
            aiChar.SetBehaviour(UnityEngine.Random.Range(1, 11) > 3 ? BehaviorDB.roleAttacker : BehaviorDB.roleSupport, false);
            mData = ShipDB.GetRandomModel(4, 5 - aiChar.rank, factionIndex, level + 5, false, aiChar.behavior.role == BehaviorDB.roleAttacker, true);
            aiChar.shipData = new SpaceShipData();
            aiChar.shipData.shipModelID = mData.id;
            aiChar.ignoreAsteroidObstacles = true;

            ships.Add(aiChar);
        }

        // Twelve ships of the lowest tier at rank 0 spread up to about 150 units, attacker 8 in
        // 10. The fleet therefore holds 21 or 23 ships.
        for (int i = 0; i < 12; i++)
        {
            aiChar = new AICharacter();
            aiChar.factionIndex = factionIndex;
            aiChar.level = level;
            aiChar.posX = UnityEngine.Random.Range(-150, 150) + location.x;
            aiChar.posZ = UnityEngine.Random.Range(-150, 150) + location.y;
            aiChar.SetBehaviour(UnityEngine.Random.Range(1, 11) > 2 ? BehaviorDB.roleAttacker : BehaviorDB.roleSupport, false);
            mData = ShipDB.GetRandomModel(1, 3, factionIndex, level, false, aiChar.behavior.role == BehaviorDB.roleAttacker, false);
            aiChar.shipData = new SpaceShipData();
            aiChar.shipData.shipModelID = mData.id;
            aiChar.rank = 0;

            ships.Add(aiChar);
        }
	}
	
	/// <summary>
	/// Counts only ships that are alive and whose behaviour role matches. Ships not alive are
	/// excluded whatever their role.
	/// </summary>
	public int GetActiveShips(int role)
    {
		int n = 0;
		
		for(int i = 0; i < ships.Count; i++)
        {
            if (ships[i].alive && ships[i].behavior.role == role)
                n++;
        }
		
		return n;
	}
	
	/// <summary>
	/// Returns an offset relative to the formation center, with each class size advancing its own
	/// counter. Class 5 and above: first slot at origin, second at x +50, third at x -50, later
	/// ones at origin again. Classes 3-4 fill rows of four: counts 0 to 3 give x -50, +50, -100,
	/// +100 at z 50, then the next four repeat at z 0, and so on 50 lower per row. Classes 0-2 use
	/// 40-unit spacing: counts 0 to 7 give x -40, +40, -80 … +160 at z 80, and every later count
	/// sits at z -60.
	/// </summary>
	public Vector3 GetNextFormationPosition(int shipClass)
	{
		Vector3 v = Vector3.zero;
		int dir = 0;
		int dist = 50;
        
        if(shipClass >= 5)
		{
			if(tmpPosCountLarge == 1)
                v.x = dist;
            
			if(tmpPosCountLarge == 2)
                v.x = -dist;
			
			tmpPosCountLarge++;
		}
        
        if(shipClass >= 3 && shipClass <= 4)
		{
            v.z = 50 - (tmpPosCountMedium / 4 * 50);
            dir = (tmpPosCountMedium % 4) / 2;
            v.x = dist * (dir + 1);
            if (tmpPosCountMedium % 2 == 0) v.x *= -1;

            tmpPosCountMedium++;
		}
        
        dist = 40;
        if (shipClass <= 2)
        {
            v.z = 80f;            
            if (tmpPosCountSmall >= 8) v.z = -60f;
            dir = (tmpPosCountSmall % 8) / 2;
            v.x = dist * (dir + 1);
            if (tmpPosCountSmall % 2 == 0) v.x *= -1;

            tmpPosCountSmall++;
        }
        
		return v;
	}
}
