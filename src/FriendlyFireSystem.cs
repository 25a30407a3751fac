using UnityEngine;

/// <summary>
/// Decides whether one ship or station may hit another and whether it counts as enemy or friend.
/// factionRelations is indexed by faction id, where &gt;0 is friendly and &lt;0 is hostile.
/// </summary>
[System.Serializable]
public class FriendlyFireSystem
{
    public bool isPlayer = false;
    public bool aiMarauder = false;
    public bool isRavager = false;
    public bool isCivilian = false;

    public bool hostileToPlayer = false;
             
    public int[] factionRelations;

    /// <summary>
    /// For the player this follows the perk check at each call, so it can change without calling
    /// Setup again.
    /// </summary>
    public bool isMarauder
    {
        get
        {
            return (isPlayer) ? PChar.HasPerk(305) : aiMarauder;
        }
    }

    public SpaceShip ss;
    public AIControl aic;
    public AIStationControl aisc;

    public int ownFaction;

    public FriendlyFireSystem(AIControl aic = null, PlayerControl pc = null, AIStationControl aisc = null)
    {
        Setup(aic, pc, aisc, true);
    }

    /// <summary>
    /// This can be called again on an existing object. The hostile-to-player flag is only cleared
    /// when resetHostileToPlayer is true, which the constructor passes.
    /// </summary>
    public void Setup(AIControl aic, PlayerControl pc, AIStationControl aisc = null, bool resetHostileToPlayer = false)
    {
        factionRelations = new int[7];

        factionRelations[0] = 0;

        if (resetHostileToPlayer)
        {
            hostileToPlayer = false;
        }

        if (pc != null)
        {
            isPlayer = true;
            ss = pc.GetComponent<SpaceShip>();

            // Setup Player array
            for (int i = 1; i < factionRelations.Length; i++)
            {
                if (GameData.data.gameMode != (int)GameMode.Tournament)
                    factionRelations[i] = PChar.GetRepRank(i);
                else
                    factionRelations[i] = -1;
            }
        }

        if (aic != null)
        {
            this.aic = aic;
            ss = aic.GetComponent<SpaceShip>();
            ownFaction = aic.Char.factionIndex;

            if (aic is AIMarauder) 
            {
                if (aic.Char.AIType != 4) // Equals to AIType: Missile boat
                {
                    aiMarauder = true;
                }
            }

            if (ownFaction == 0 && aic.Char.AIType == 4) // Equals to AIType: Missile boat and Ravager faction
            {
                isRavager = true;
            }

            if (ownFaction <= 2 && aic.Char.AIType == 0) // Equals to AIType: Fighter and faction is Citizen or Civilian
            {
                isCivilian = true;
            }

            // Setup AI array
            for (int i = 1; i < factionRelations.Length; i++)
            {
                factionRelations[i] = FactionDB.GetRelationRank(ownFaction, i);
            }

            // Set after the loop, so it overrides whatever FactionDB gives for the ship's own
            // faction, including index 0.
            factionRelations[ownFaction] = 1; // Friendly to oneself
        }

        if (aisc != null)
        {
            this.aisc = aisc;
            ss = aisc.GetComponent<SpaceShip>();
            ownFaction = aisc.station.factionIndex;

            // Setup AI Station array         
            for (int i = 1; i < factionRelations.Length; i++)
            {
                factionRelations[i] = FactionDB.GetRelationRank(ownFaction, i);
            }

            factionRelations[ownFaction] = 1; // Friendly to oneself
        }
    }

    /// <summary>
    /// Stations are only flagged when flagStations is true. A system with neither aic nor aisc is
    /// never flagged.
    /// </summary>
    public void FlagHostileToPlayer(bool flagStations)
    {
        if (aic != null || (aisc != null && flagStations))
        {
            hostileToPlayer = true;
        }
    }

    // This is a internal method that asks if the target ss will be hit by the other ss without friendly fire
    public bool AllowHit(FriendlyFireSystem tgtFFsys, bool rollingShouldEvade)
    {
        // Don't allow hits to self
        if (this == tgtFFsys)
        {
            return false;
        }

        // And is not hitting anybody
        if (tgtFFsys == null || tgtFFsys.ss == null)
        {
            return true;
        }

        // Rolling ship should evade hit
        if (rollingShouldEvade && tgtFFsys.ss != null && tgtFFsys.ss.rolling != 0)
        {
            return false;
        }

        // If player is declared hostile and target is non hostile or vice-versa
        if ((isPlayer && tgtFFsys.hostileToPlayer) || (hostileToPlayer && tgtFFsys.isPlayer))
        {
            return true;
        }

        // With friendly fire on
        if (GameOptions.friendlyFire == 1)
        {
            return true;
        }

        // AI marauders never hit each other. The player with the marauder perk is excluded.
        if (isMarauder && tgtFFsys.isMarauder && (!isPlayer && !tgtFFsys.isPlayer))
        {
            return false;
        }

        // Hitting its target - turn off friendly fire
        if (ss != null)
        {
            if ((tgtFFsys.aic && tgtFFsys.aic.target == ss.transform) || 
                (tgtFFsys.aisc && tgtFFsys.aisc.target == ss.transform))
                return true;
        }

        // Hitting another ally
        if (factionRelations != null && factionRelations.Length > 0)
        {
            if (tgtFFsys.ownFaction > 0)
            {
                if (factionRelations[tgtFFsys.ownFaction] > 0)
                    return false;
            }
            else if (tgtFFsys.isPlayer) // faction = 0 (that means is player or non-faction ship)
            {
                if (tgtFFsys.factionRelations[ownFaction] > 0)
                    return false;
            }            
        }

        return true;
    }

    public bool TargetIsEnemy(FriendlyFireSystem tgtFFsys)
    {
        if (tgtFFsys == null || this == tgtFFsys || tgtFFsys.ss == null)
            return false;

        // Ravagers treat everything except stations as an enemy.
        if ((isRavager && !tgtFFsys.aisc) || // Ravager's are hostile to all except Ravager stations
            ((isPlayer && tgtFFsys.hostileToPlayer) || (hostileToPlayer && tgtFFsys.isPlayer)))
        {
            return true;
        }

        if (isMarauder && !tgtFFsys.isMarauder)
        {
            if (tgtFFsys.isCivilian || tgtFFsys.isPlayer) // Marauders should considder player and civilians as enemies
            {
                return true;
            }
        }

        if (tgtFFsys.ownFaction > 0)
        {
            if (factionRelations[tgtFFsys.ownFaction] < 0)
                return true;
        }
        else if (tgtFFsys.isPlayer) // faction = 0 (that means is player or non-faction ship)
        {
            if (tgtFFsys.factionRelations[ownFaction] < 0)
                return true;
        }

        // Target target is our ss
        if (ss != null && ss.transform != null)
        {
            // A ship targeting us counts as an enemy unless it is only repairing us.
            if ((tgtFFsys.aic && !tgtFFsys.aic.repairingTarget && tgtFFsys.aic.target == ss.transform) || 
                (tgtFFsys.aisc && tgtFFsys.aisc.target == ss.transform))
                return true;
        }

        return false;
    }

    public bool TargetIsFriendly(FriendlyFireSystem tgtFFsys)
    {
        // Hostility to the player rules out friendship before any faction or marauder check.
        if (tgtFFsys == null || tgtFFsys.ss == null || (isPlayer && tgtFFsys.hostileToPlayer) || (hostileToPlayer && tgtFFsys.isPlayer))
            return false;

        // We are targeting ourselves or a Marauder and we are a Marauder, so we are allies (to represent marauder's alliances without having to heavily rewrite FF)
        if (this == tgtFFsys || (isMarauder && tgtFFsys.isMarauder))
            return true;

        if (tgtFFsys.ownFaction > 0)
        {
            if (factionRelations[tgtFFsys.ownFaction] > 0)
                return true;
        }
        else if (tgtFFsys.isPlayer) // faction = 0 (that means is player or non-faction ship)
        {
            if (tgtFFsys.factionRelations[ownFaction] > 0)
                return true;
        }

        // Target target is our ss
        if (ss != null && ss.transform != null)
        {
            if ((tgtFFsys.aic && !tgtFFsys.aic.repairingTarget && tgtFFsys.aic.target == ss.transform) || 
                (tgtFFsys.aisc && tgtFFsys.aisc.target == ss.transform))
                return false;
        }

        return false;
    }
}
