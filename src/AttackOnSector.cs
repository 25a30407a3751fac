/*
 * Models one enemy fleet's attack on a sector: where it is, which station it heads for, how long
 * it lasts, and how much of its defeat the player earned. UpdateFleetPosition calls
 * FindNearestStationIndex and stores the result in currStationTarget, which GetTargetAngle then
 * reads. RegisterKill adds to two private totals during the fight. TerminateAttack turns the ratio
 * of those totals into perks and deeds. UpdateBattle reports when the attack has run out of time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class AttackOnSector
{
	public int factionIndex;
	public Coordenates currPos;
    public int level;
    public int currStrength;
    public MilitaryFleet fleet;

    public Station currStationTarget;

    [System.NonSerialized] public GameObject iconGO;

    private float totalShipsDefeated;
    private float totalDamageByPlayer;
    private float timeStarted;
    
	/// <summary>
	/// The start time is jittered by -300 to 299 seconds, so the 1200-second limit in UpdateBattle
	/// ends between about 900 and 1499 seconds after construction.
	/// </summary>
	public AttackOnSector()
    {
        System.Random random = new System.Random();
        timeStarted = GameData.timePlayed + random.Next(-300, 300);
    }
    
	/// <summary>
	/// Vector3.Angle is unsigned (0 to 180) from the +Z axis. The result is negated when the
	/// fleet's x is at or beyond the target's x, so the side the target lies on gives the sign.
	/// Returns 0 when there is no target.
	/// </summary>
	public float GetTargetAngle()
    {
		if(currStationTarget == null)
			return 0;
		
		float ang;
		
		ang = Vector3.Angle(currStationTarget.posV3 - currPos.AsVector3, new Vector3(0, 0, 1));
		if(currPos.x >= currStationTarget.x)
            ang = -ang;

        return ang;
	}

	/// <summary>
	/// Returns 0 when there is no fleet, -1 when the fleet has no ship list, and otherwise the
	/// count of ships whose alive flag is set.
	/// </summary>
	public int GetAliveShips()
    {
		if(fleet == null)
			return 0;
		
		if (fleet != null && fleet.ships == null)
			return -1;
		
		int n = 0;
		
		for(int i = 0; i < fleet.ships.Count; i++)
			if(fleet.ships[i].alive)
				n++;
			
		return n;
	}
	
	/// <summary>
	/// Kills count only while aiChar.alive is still true. Example: shipScale 2 with dmgByPlayer 1.5
	/// (capped to 1) adds 2 to both totals. With dmgByPlayer 0.5 it adds 2 and 1.
	/// </summary>
	public void RegisterKill(AICharacter aiChar, float shipScale, float dmgByPlayer)
    {
        if (!aiChar.alive)
            return;

        if (dmgByPlayer > 1f) dmgByPlayer = 1f;
        
        totalShipsDefeated += shipScale;
        totalDamageByPlayer += shipScale * dmgByPlayer;
    }
	
	public void TerminateAttack()
    {
        // Contribution is the scale-weighted share of defeated ships the player damaged, from 0 to
        // 1.
        float contribution = totalDamageByPlayer / totalShipsDefeated;

        if (level < PChar.Char.level)
            return;
        
        // With contribution at or above 0.8 but perk 208 already owned, the else-if still applies,
        // so perk 312 is granted instead.
        if (contribution >= 0.8f && !PChar.HasPerk(208))
        {
            PerkDB.AcquirePerk(208);
            GameData.data.AddDeed("DefeatedFleetAlone");
        }
        else if (contribution >= 0.1f)
        {
            PerkDB.AcquirePerk(312);
            GameData.data.AddDeed("HelpedDefeatFleet");
        }
    }

    public bool UpdateBattle()
    {
        if (GameData.timePlayed - TimeStarted() >= 1200) // Ends after 20min
            return true;

        return false;
    }

    /// <summary>
    /// A zero start time is replaced by the current play time on first read.
    /// </summary>
    public float TimeStarted()
    {
        if (timeStarted == 0)
            timeStarted = GameData.timePlayed;

        return timeStarted;
    }

	/// <summary>
	/// Returns a position in sector.stationIDs, not a station ID, or -1. It skips negative IDs,
	/// destroyed stations, and stations whose relation to this faction is above -1000. Stations at
	/// 100000 or farther are never chosen.
	/// </summary>
	public int FindNearestStationIndex(TSector sector)
	{
		Station s = null;
		float minDist = 100000;
		float dist = 0;
		int minInd = -1;
		for(int i = 0; i < sector.stationIDs.Count; i++)
		{
			if(sector.stationIDs[i] >= 0)
			{
				s = GameData.data.stationList[sector.stationIDs[i]];
				if (!s.destroyed && FactionDB.GetRel(factionIndex, s.factionIndex) <= -1000)
                {
    				dist =  Vector2.Distance(currPos.AsVector2, new Vector2(s.x, s.y));
    				if (dist < minDist)
    				{
    					minDist = dist;
    					minInd = i;
    				}	
				}
			}
		}
		
		return minInd;
	}
	
	public Station UpdateFleetPosition(TSector sector)
	{
		int targetIndex = FindNearestStationIndex(sector);
		if(targetIndex < 0)
		{
			currStationTarget = null;
			return null;
		}
		
		Station stTarget = null;
		stTarget = GameData.data.stationList[sector.stationIDs[targetIndex]];
		currStationTarget = stTarget;
		
		float dist = Vector2.Distance(currPos.AsVector2, new Vector2(stTarget.x, stTarget.y));
		
		// Within 200 units the fleet snaps onto the station, truncating to int coordinates.
		if(dist < 200)
        {
			currPos = new Coordenates((int)(stTarget.x), (int)(stTarget.y));
		}
		else
        {
			Vector2 v = new Vector2(stTarget.x, stTarget.y) - currPos.AsVector2;
			v.Normalize();
			// The step is dist/10 clamped to 100 to 200. For example, 1500 gives 150, 5000 gives
			// 200 and 300 gives 100. The step is never above 200, so this branch cannot overshoot
			// the target.
			int speed = (int)Mathf.Clamp(dist / 10, (int)200 / 2, (int)200);
			Vector2 v2 = currPos.AsVector2 + (v * (float)speed);
			currPos = new Coordenates((int)(v2.x), (int)(v2.y));
		}

		// Uses the distance measured before this move: a station under 800 units away is returned
		// as under attack, otherwise null.
		if (dist < 800)
			return stTarget;

		return null;
	}
}
