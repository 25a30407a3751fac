/*
 * Models computer-controlled characters. The base type holds faction, rank, level, tactic and
 * position data, and it picks a ship model and a travel speed. A boss subtype spawns a large ship
 * plus guardian escorts. A mercenary subtype tracks docking, repair and status text, and a player
 * fleet subtype takes its name and skills from a crew member. Tactics work in two steps:
 * DefineTactics sets currTactic and its ceiling maxTactic for a given ship, and then ChangeTactic
 * cycles currTactic at random or pins it. SetBehaviour fills the behavior settings once unless
 * forced, and DefineShipModel reads behavior, so the order of these calls affects which ships are
 * picked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AICharacter : BaseCharacter
{
    /// <summary>
    /// A value of -2 makes the Ind property search the predefined list by name and image when it is
    /// read. The search then stores its result here.
    /// </summary>
    [Tooltip("Same index as in the Characters array on predefinitions. -1 == Not from predefined list")]
    public int ind = -1;

    [Tooltip("0: Normal, 1: Marauder, 2: Mercenary, 3: Sentinel, 4: Boss, 5: Guardian, 6: NPC, 7: Special Char")]
    public int AIType;

    public int rank;
    public int timesExtorted;

    public float credits = -1;

    [Tooltip("Pilot level 1 - 20 (usually)")]
    public int pilotLevel = -1;
    [Tooltip("Gunner level 1 - 20 (usually)")]
    public int gunnerLevel = -1;
    public float travelSpeed;
    public int factionIndex;
    public int currTactic = 1;
    public int maxTactic = 1;
    public const int FLEE = 0, FLEE_IF_CRITICAL = 20;   // currTactic 0 = flee (1 strafe fire, 2 hit and run); FLEE_IF_CRITICAL = % chance for ChangeTactic
    public static class Tactic { public const int Separate = 2; }
    public bool alive = true;
    public float posX = -1;
    public float posZ = -1;

    public bool ignoreAsteroidObstacles;
    public bool ignoreSpaceshipObstacles;

    public float rotationY;
    public FleetMemberBehavior behavior;
    public SpaceShipData shipData;

    /// <summary>
    /// Returns the first predefined character whose name and imgIndex both match this one, and
    /// caches that index in ind. With no match, ind becomes -1, so later reads of Ind stop
    /// searching.
    /// </summary>
    public int GetCharacterIndex()
    {
        Debug.Log("GetCharacterIndex()");
        for (int i = 0; i < GameManager.predefinitions.Characters.Length; i++)
        {
            if (GameManager.predefinitions.Characters[i].name == name && GameManager.predefinitions.Characters[i].imgIndex == imgIndex)
            {
                Debug.Log("Changing index " + ind + " to " + i);
                ind = i;
                return i;
            }
        }
        ind = -1;
        return -1;
    }

    public int Ind
    {
        get
        {
            if (ind == -2)
            {
                return GetCharacterIndex();
            }
            else
            {
                return ind;
            }
        }
    }

    /// <summary>
    /// Fills behavior with fixed defaults once; later calls do nothing unless forced is true.
    /// Marauders (AIType 1) and characters below level 5 get role 0 whatever role was asked for, so
    /// a level 4 character asking for role 1 ends with role 0. Setting initiated last is what
    /// blocks repeat calls, and the copy constructors check the same flag.
    /// </summary>
    public void SetBehaviour(int role, bool forced = false)
    {
        if (behavior.initiated == false || forced)
        {
            behavior.role = role;
            if (AIType == 1 || level < 5)
            {
                behavior.role = 0;
            }
            behavior.hangarDockHPThreshold = 6;
            behavior.autoLaunchAfterRepair = true;
            behavior.dockWhenPlayerDocks = true;
            behavior.emergencyWarpHPThreshold = 2;
            behavior.avoidShipCollision = 1;
            behavior.launchAndTargetKey = KeyCode.Alpha5;
            behavior.dockKey = KeyCode.Alpha6;
            // Loot collection is switched on for PlayerFleetMember instances and off for every
            // other character.
            if (this is PlayerFleetMember)
            {
                behavior.collectLoot = true;
            }
            else
            {
                behavior.collectLoot = false;
            }
            behavior.initiated = true;
        }
    }

    /// <summary>
    /// Resets currTactic to 1 and decides maxTactic. Role 1 pins the ceiling at 1. Otherwise the
    /// ceiling rises to 2 in two cases: a yacht-or-smaller ship with acceleration, max speed and
    /// turn speed above 20 and stabilization above 0.15, or a faction 3 ship up to corvette size.
    /// Both cases also need level 10 or more, or level 5 or more with a nonzero rank. If neither
    /// test passes, maxTactic keeps the value it already had.
    /// </summary>
    public virtual void DefineTactics(ShipClassLevel shipSize, SpaceShip ss)
    {
        currTactic = 1;

        if (behavior.role == 1)
        {
            maxTactic = 1;
            return;
        }

        if (shipSize <= ShipClassLevel.Yacht && ss.stats.acceleration > 20 && ss.stats.maxSpeed > 20 && ss.stats.stabilization > .15f && ss.stats.turnSpeed > 20)
        {
            if (level >= 10 || (rank > 0 && level >= 5))
            {
                maxTactic = 2;
            }
        }

        if (factionIndex == 3 && shipSize <= ShipClassLevel.Corvette)
        {
            if (level >= 10 || (rank > 0 && level >= 5))
            {
                maxTactic = 2;
            }
        }
    }

    /// <summary>
    /// Random.Range(1, 101) yields 1 to 100, so chance works as a percentage: with FLEE_IF_CRITICAL
    /// (20), rolls of 1 to 20 switch tactics. A switch steps currTactic up and wraps to 1 once it
    /// passes maxTactic, so with maxTactic 2 the tactic alternates 1, 2, 1.
    /// </summary>
    public virtual void ChangeTactic(int chance)
    {
        int rand = UnityEngine.Random.Range(1, 101);

        if (rand <= chance)
        {
            if (currTactic < maxTactic)
            {
                currTactic++;
            }
            else
            {
                currTactic = 1;
            }
        }
    }

    /// <summary>
    /// Any positive factionIndex returns the faction prefix at once, so the AIType switch runs only
    /// for factionIndex 0 or below. An AIType outside 0 to 7 leaves the NAME ERROR placeholder.
    /// </summary>
    public override string Name()
    {
        string s = "NAME ERROR";

        if (factionIndex > 0)
        {
            return FactionDB.GetPrefix(factionIndex);
        }
        else
        {
            switch (AIType)
            {
                case 0: // Default AIType
                    s = FactionDB.GetPrefix(factionIndex);
                    break;
                case 1: // Marauders
                case 2: // Mercenaries
                    s = Lang.Get(5, 161 + AIType);              // 162 = Marauders | 163 = Mercenaries
                    break;
                case 3: // Sentinels
                    s = Lang.Get(0, 161, FactionDB.GetPrefix(factionIndex));
                    break;
                case 4: // WorldBoss
                    s = Lang.Get(5, 220);
                    break;
                case 5: // Guardians
                    s = Lang.Get(5, 221);
                    break;
                case 6: // NPCs
                    s = Lang.Get(7, 1);
                    break;
                case 7: // Special
                    s = name;
                    break;
            }
        }
        return s;
    }

    /// <summary>
    /// The multiplier comes from AIType alone. An AIType outside 0 to 7 leaves travelSpeed
    /// unchanged.
    /// </summary>
    public void DefineTravelSpeed(int shipSize)
    {
        switch (AIType)
        {
            case 0: // Default AIType
                travelSpeed = .7f;
                break;
            case 1: // Marauders
            case 2: // Mercenaries
            case 3: // Sentinels
                travelSpeed = 1f;
                break;
            case 4: // WorldBoss
                travelSpeed = 1.2f;
                break;
            case 5: // Guardians
                travelSpeed = 1.1f;
                break;
            case 6: // NPCs
                travelSpeed = .8f;
                break;
            case 7: // Special
                travelSpeed = 1f;
                break;
        }
    }

    /// <summary>
    /// Narrows a ship level range, asks ShipDB for a random model, and records the model id in
    /// shipData. The ceiling starts at level / 5 + 1, so level 17 gives 4. The model level floor
    /// passed on is the character level plus 2. The shipType argument is also changed: ranked
    /// characters and cruiser-or-larger results get combatPower 1.
    /// </summary>
    public ShipModelData DefineShipModel(ShipType shipType)
    {
        int minShipLevel = 1;
        int maxShipLevel = level / 5 + 1;
        int minShipLeveling = level;
        bool isPirate = false;

        // Ranked characters skip the smallest ship levels: rank 1 starts at level 2 and rank 2 at
        // level 3.
        if (rank > 0)
        {
            minShipLevel = 2;
            shipType.combatPower = 1;
            if (rank == 2)
            {
                minShipLevel = 3;
            }
        }

        // 50% chance of level 4 ships to appear as smaller ships on lower ranks
        if(rank == 0 && maxShipLevel == 4 && UnityEngine.Random.Range(1, 11) <= 5)
        {
            maxShipLevel = 3;
        }

        // 60% chance of level 5 ships to appear as smaller ships on lower ranks
        if (rank == 0 && maxShipLevel == 5 && UnityEngine.Random.Range(1, 11) <= 6)
        {
            maxShipLevel = 3;
        }

        // 70% chance of level 6+ ships to appear as smaller ships on lower ranks
        if (rank == 0 && maxShipLevel >= 6 && UnityEngine.Random.Range(1, 11) <= 7)
        {
            maxShipLevel = 3;
        }

        // Random.Range(1, 11) returns 1 to 10, so a limit of 5 gives half of all transports ship
        // level 4 or more. Their model floor is the character level plus 1 or 2, raised to at
        // least 20: level 12 plus 2 becomes 20, while level 25 plus 1 stays 26.
        if (shipType.name == "Transport" && UnityEngine.Random.Range(1, 11) <= 5)
        {
            minShipLevel = 4;
            minShipLeveling += UnityEngine.Random.Range(1, 3);
            if (minShipLeveling < 20)
            {
                minShipLeveling = 20;
            }
        }

        // Ship types with combatPower under 0.5 get a 30% chance to request a pirate model. A
        // nonzero rank has already raised combatPower to 1, so ranked characters cannot take this
        // branch.
        if (shipType.combatPower < .5f && UnityEngine.Random.Range(1, 11) <= 3)
        {
            isPirate = true;
        }

        if (AIType > 0 && AIType < 4 && maxShipLevel > 4) // Marauders, Mercenaries and Sentinels smaller than XL
        {
            maxShipLevel = 4;
        }

        // The role 1 cap of ship level 3 applies only once behavior has been initiated.
        if (behavior.initiated)
        {
            if (behavior.role == 1)
            {
                maxShipLevel = 3;
            }
        }

        // Fixes an inverted range by widening it above the floor. For example, a transport floor
        // of 4 against a role 1 cap of 3 becomes the range 4 to 5.
        if (maxShipLevel < minShipLevel)
        {
            maxShipLevel = minShipLevel + 1;
        }

        bool restrictFilter = true;

        // Sentinels pass false as the last ShipDB argument; every other type passes true.
        if(AIType == 3)
        {
            restrictFilter = false;
        }

        ShipModelData shipModel = ShipDB.GetRandomModel(minShipLevel, maxShipLevel, factionIndex, minShipLeveling + 2, isPirate, behavior.role == 0, restrictFilter);
        // shipData is created only when missing, so an existing instance keeps its other contents
        // and only its model id changes.
        if (shipData == null)
        {
            shipData = new SpaceShipData();
        }
        shipData.shipModelID = shipModel.id;

        // Cruiser-class and larger results also ignore asteroid obstacles.
        if (shipModel.shipClass >= ShipClassLevel.Cruiser)
        {
            shipType.combatPower = 1f;  // Target larges first
            ignoreAsteroidObstacles = true;
        }

        return shipModel;
    }
}

/// <summary>
/// A world boss whose guardians list is filled by CreateBossShip and shrunk by KillGuardian.
/// </summary>
[System.Serializable]
public class AIBossCharacter : AICharacter
{
    public List<AIMercenaryCharacter> guardians;

    public void KillGuardian(AIMercenaryCharacter guardianToKill)
    {
        guardians.Remove(guardianToKill);
    }
    /// <summary>
    /// Turns this character into a rank 2 world boss three levels above the sector and places it at
    /// pos, with the y component becoming the Z position.
    /// </summary>
    public void CreateBossShip(TSector sector, Coordenates pos, int factionID)
    {
        factionIndex = factionID;
        AIType = 4;                 // WorldBoss
        level = sector.level + 3;
        rank = 2;
        // Mathf.Clamp(level, 5, level) acts as a floor of 5: a level of 4 yields 5, and a level of
        // 12 stays 12.
        fighterPilot = Mathf.Clamp(level, 5, level);                      // Not important
        fleetCommander = Mathf.Clamp(level, 5, level);                    // Not important
        pilotLevel = Mathf.Clamp(level, 5, level);
        gunnerLevel = Mathf.Clamp(level, 5, level);
        ignoreAsteroidObstacles = true;
        ignoreSpaceshipObstacles = true;
        posX = pos.x;
        posZ = pos.y;
        // Adds one ship level per 15 boss levels, so level 33 gives 6. Only the floor is capped at
        // 6, so level 45 asks for levels 6 to 7.
        int minShipLevel = 4 + level / 15;
        int maxShipLevel = minShipLevel;
        if (minShipLevel >= 7)
        {
            minShipLevel = 6;
        }
        // Passes faction 0 and a model level of 99 whatever the boss's own faction is.
        ShipModelData shipModel = ShipDB.GetRandomModel(minShipLevel, maxShipLevel, 0, 99, false, true, false);
        if (shipData == null)
        {
            shipData = new SpaceShipData();
        }
        shipData.shipModelID = shipModel.id;
        // Each call rebuilds the guardian list with one guardian per 15 boss levels: two for level
        // 33 and none below 15.
        guardians = new List<AIMercenaryCharacter>();
        AIMercenaryCharacter guardianTmp;
        for (int i = 0; i < level / 15; i++)
        {
            guardianTmp = new AIMercenaryCharacter();
            guardianTmp.CreateGuardianShip(sector);
            guardians.Add(guardianTmp);
        }
    }
}

/// <summary>
/// An AI ship that can be hired or act as an escort. It tracks its sector plus station and hangar
/// docking, repairs its ship, honours a favourite-tactic override and builds its own status text.
/// </summary>
[System.Serializable]
public class AIMercenaryCharacter : AICharacter
{
    public float cut;
    public int maxBossLevel;
    public int sectorIndex;
    public bool hangarDocked;
    public bool stayDocked;
    public bool canBeHired = true;
    public bool leaveWhenNoBoss = true;
    /// <summary>
    /// -1 means not docked at any station; IsActive treats any other value as docked.
    /// </summary>
    public int dockedStationID = -1;
    public bool emergencyWarpReady = true;

    /// <summary>
    /// True when Ind resolves to predefined entry 0. Reading it may run the name search when ind is
    /// -2.
    /// </summary>
    public bool IsSamHolo
    {
        get
        {
            return (Ind == 0);
        }
    }

    /// <summary>
    /// Returns the model registered for shipData's current model id, or null if ShipDB has none.
    /// </summary>
    public ShipModelData ModelData()
    {
        ShipModelData m = ShipDB.GetModel(shipData.shipModelID);
        if (m != null)
        {
            return m;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Game mode 1 counts every mercenary as present. In other modes, being hangar-docked or
    /// matching the current sector index is enough.
    /// </summary>
    public bool InCurrentSector()
    {
        if (GameData.data.gameMode == 1)
        {
            return true;
        }
        else
        {
            return (hangarDocked || GameData.data.currentSectorIndex == sectorIndex);
        }
    }
    public AIMercenaryCharacter() { }
    /// <summary>
    /// Hangar-docked mercenaries pass InCurrentSector but still fail here, as do station-docked
    /// ones.
    /// </summary>
    public bool IsActive()
    {
        return (dockedStationID == -1 && !hangarDocked && InCurrentSector());
    }
    /// <summary>
    /// Copies the base fields of an existing character. shipData ends up as the same object, not a
    /// duplicate, so ship changes show on both characters. behavior is taken only if initiated;
    /// otherwise it stays as field initialisation left it. rotationY and the obstacle flags are not
    /// copied.
    /// </summary>
    public AIMercenaryCharacter(AICharacter aiChar)
    {
        ind = aiChar.ind;
        imgIndex = aiChar.imgIndex;
        name = aiChar.name;
        level = aiChar.level;
        techLevel = aiChar.techLevel;
        fighterPilot = aiChar.fighterPilot;
        fighterPilotCount = aiChar.fighterPilotCount;
        fleetCommander = aiChar.fleetCommander;
        fleetCommanderCount = aiChar.fleetCommanderCount;
        leadership = aiChar.leadership;
        leadershipCount = aiChar.leadershipCount;
        AIType = aiChar.AIType;
        rank = aiChar.rank;
        timesExtorted = aiChar.timesExtorted;
        credits = aiChar.credits;
        pilotLevel = aiChar.pilotLevel;
        gunnerLevel = aiChar.gunnerLevel;
        travelSpeed = aiChar.travelSpeed;
        factionIndex = aiChar.factionIndex;
        currTactic = aiChar.currTactic;
        maxTactic = aiChar.maxTactic;
        alive = aiChar.alive;
        posX = aiChar.posX;
        posZ = aiChar.posZ;
        shipData = aiChar.shipData;
        if (aiChar.behavior.initiated)
        {
            behavior = aiChar.behavior;
        }
    }
    /// <summary>
    /// Returns true only when RepairHP reports success and the hull reaches full, in which case
    /// energy and shield are also refilled to base. Partial repairs return false.
    /// </summary>
    public bool RepairShip(float amount, CarrierControl carrier)
    {
        if (shipData.RepairHP(amount))
        {
            if (shipData.HPPercent >= 1)
            {
                shipData.energyStatus = shipData.energyBase;
                shipData.shieldStatus = shipData.shieldBase;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A positive favTactic overrides the base result and pins both currTactic and maxTactic to it.
    /// </summary>
    public override void DefineTactics(ShipClassLevel shipSize, SpaceShip ss)
    {
        base.DefineTactics(shipSize, ss);

        if (behavior.favTactic > 0)
        {
            currTactic = behavior.favTactic;
            maxTactic = currTactic;
        }
    }
    /// <summary>
    /// No random cycling happens here. A favourite tactic is applied again, and with favTactic 0 or
    /// below the current tactic stays as it is.
    /// </summary>
    public override void ChangeTactic(int chance)
    {
        if (behavior.favTactic > 0)
        {
            currTactic = behavior.favTactic;
        }
    }
    /// <summary>
    /// Makes an unhireable rank 1 guardian at the sector level, with pilot and gunner at least 5
    /// and fighterPilot at least 10. Ship levels run from 1 to 1 + level / 20, so level 45 gives 1
    /// to 3; the model level is 50 and the faction 0.
    /// </summary>
    public void CreateGuardianShip(TSector sector)
    {
        AIType = 5;                 // Guardians
        level = sector.level;
        cut = 0;
        rank = 1;
        fighterPilot = Mathf.Clamp(level, 10, level);                         // Not important
        pilotLevel = Mathf.Clamp(level, 5, level);
        gunnerLevel = Mathf.Clamp(level, 5, level);
        canBeHired = false;
        int maxShipLevel = 1 + level / 20;
        ShipModelData shipModel = ShipDB.GetRandomModel(1, maxShipLevel, 0, 50, false, true, false);
        if (shipData == null)
        {
            shipData = new SpaceShipData();
        }
        shipData.shipModelID = shipModel.id;
    }

    /// <summary>
    /// The one-argument form forwards with colored set to true. The base two-argument form returns
    /// the plain name, and PlayerFleetMember overrides it.
    /// </summary>
    public virtual string CommanderName(int fontSize = -1)
    {
        return CommanderName(fontSize, true);
    }
    public virtual string CommanderName(int fontSize, bool colored)
    {
        return name;
    }


    /// <summary>
    /// Builds a rich-text card: the bold name, the ship model tinted by rarity, a commander line,
    /// level, pilot and gunner levels, then the installed weapons or a dash when there are none.
    /// Pilot and gunner text come from virtual methods, so subclasses can add skill ranks.
    /// </summary>
    public string GetFleetMemberString()
    {
        // Colored name print
        string s = "<b>" + CommanderName(14, false) + "</b>\n\n";

        // SHIP COLORED
        string shipColored;
        ShipModelData ship = ModelData();

        shipColored = ItemDB.GetRarityColor(ship.rarity);
        s += ColorSys.gray + Lang.Get(23, 93) + ": </color><b>" + shipColored + ship.modelName + "</color></b>\n\n";

        string s0 = Lang.Get(23, 48);
        // Ships up to corvette size label the commander line with the same text as the pilot line
        // below it.
        if (ship.shipClass <= ShipClassLevel.Corvette)
        {
            s0 = Lang.Get(23, 12);
        }
        s += ColorSys.gray + s0 + ": </color><b>" + CommanderName(14, false) + "</b>\n";
        s += ColorSys.gray + Lang.Get(5, 41) + ": </color><b>" + level + "</b>\n";
        s += ColorSys.gray + Lang.Get(23, 12) + ": </color>" + GetPilotLevel() + "\n";
        s += ColorSys.gray + Lang.Get(23, 18) + ": </color>" + GetGunnerLevel() + "\n\n";


        s += ColorSys.mediumGray + Lang.Get(0, 120) + "</color>\n";
        if (shipData.weapons.Count == 0)
        {
            s += "-";
        }
        else
        {
            s += shipData.GetInstalledWeaponsString();
        }


        return s;
    }
    protected virtual string GetPilotLevel()
    {
        return pilotLevel.ToString();
    }
    protected virtual string GetGunnerLevel()
    {
        return gunnerLevel.ToString();
    }

    /// <summary>
    /// Scans every installed equipment's effects and returns true at the first effect of type 6, or
    /// false if there is none.
    /// </summary>
    public virtual bool HasWarpDrive()
    {
        Equipment e;
        for (int i = 0; i < shipData.equipments.Count; i++)
        {
            e = EquipmentDB.GetEquipment(shipData.equipments[i].equipmentID);
            for (int j = 0; j < e.effects.Count; j ++)
            {
                if (e.effects[j].type == 6)
                {
                    return true;
                }
            }
        }
        return false;
    }
}

/// <summary>
/// A fleet mercenary linked to a crew member through crewMemberID; -1 means no crew link.
/// </summary>
[System.Serializable]
public class PlayerFleetMember : AIMercenaryCharacter
{
    public int crewMemberID = -1;

    /// <summary>
    /// Copies the base fields like the mercenary copy constructor, with three differences:
    /// travelSpeed is fixed at 1, behavior comes from the crew member's own character, and pilot
    /// level, gunner level and level come from the crew member rather than aiChar. An uninitiated
    /// behavior is set up here with role 0, and loot collection is switched on.
    /// </summary>
    public PlayerFleetMember(AICharacter aiChar, CrewMember crewMember)
    {
        crewMemberID = crewMember.id;
        ind = aiChar.ind;
        imgIndex = aiChar.imgIndex;
        name = aiChar.name;
        level = aiChar.level;
        techLevel = aiChar.techLevel;
        fighterPilot = aiChar.fighterPilot;
        fighterPilotCount = aiChar.fighterPilotCount;
        fleetCommander = aiChar.fleetCommander;
        fleetCommanderCount = aiChar.fleetCommanderCount;
        leadership = aiChar.leadership;
        leadershipCount = aiChar.leadershipCount;
        AIType = aiChar.AIType;
        rank = aiChar.rank;
        timesExtorted = aiChar.timesExtorted;
        credits = aiChar.credits;
        factionIndex = aiChar.factionIndex;
        currTactic = aiChar.currTactic;
        maxTactic = aiChar.maxTactic;
        alive = aiChar.alive;
        posX = aiChar.posX;
        posZ = aiChar.posZ;
        shipData = aiChar.shipData;
        travelSpeed = 1;
        behavior = crewMember.aiChar.behavior;
        if (!behavior.initiated)
        {
            SetBehaviour(0, false);
        }

        // Any nonzero bump damage setting makes this ship stop ignoring asteroid obstacles.
        if (GameData.data.bumpDamage != 0)
        {
            ignoreAsteroidObstacles = false;
        }
        else
        {
            ignoreAsteroidObstacles = true;
        }

        UpdateCommanderStats(crewMember);
    }

    /// <summary>
    /// Unlike the base rule, there is no level or rank requirement: an agile yacht-or-smaller ship
    /// starts on tactic 2. maxTactic is set to the chosen tactic, so without a favourite,
    /// ChangeTactic can only move between 1 and that value.
    /// </summary>
    public override void DefineTactics(ShipClassLevel shipSize, SpaceShip ss)
    {
        currTactic = 1;

        if (behavior.favTactic > 0)
        {
            currTactic = behavior.favTactic;
        }
        else if (shipSize <= ShipClassLevel.Yacht && ss.stats.acceleration > 20 && ss.stats.maxSpeed > 20 && ss.stats.stabilization > .15f && ss.stats.turnSpeed > 20)
        {
            currTactic = 2;
        }

        maxTactic = currTactic;
    }

    /// <summary>
    /// With a favourite set, the roll is skipped. Otherwise this matches the base percentage roll
    /// and wrap-around.
    /// </summary>
    public override void ChangeTactic(int chance)
    {
        if (behavior.favTactic > 0)
        {
            currTactic = behavior.favTactic;
        }
        else
        {
            int rand = UnityEngine.Random.Range(1, 101);

            if (rand <= chance)
            {
                if (currTactic < maxTactic)
                {
                    currTactic++;
                }
                else
                {
                    currTactic = 1;
                }
            }
        }
    }

    /// <summary>
    /// The skill levels and level are copied values, so this must run again whenever the crew
    /// member changes.
    /// </summary>
    public void UpdateCommanderStats(CrewMember crewMember)
    {
        pilotLevel = crewMember.GetSkillLevel(CrewPosition.Pilot);
        gunnerLevel = crewMember.GetSkillLevel(CrewPosition.Gunner);
        level = crewMember.aiChar.level;
    }

    /// <summary>
    /// A negative crewMemberID falls back to the plain name. Otherwise the crew member's modified
    /// name is used with the given size and colouring.
    /// </summary>
    public override string CommanderName(int fontSize, bool colored)
    {
        if (crewMemberID < 0)
        {
            return base.CommanderName(fontSize, colored);
        }
        else
        {
            return CrewDB.GetCrewMember(crewMemberID).GetNameModified(fontSize, false, colored);
        }
    }

    /// <summary>
    /// Crew-linked members show their crew name at size 14, without colour, instead of the faction
    /// or type label.
    /// </summary>
    public override string Name()
    {
        if (crewMemberID >= 0)
        {
            return CommanderName(14, false);
        }
        else
        {
            return base.Name();
        }
    }

    /// <summary>
    /// Appends a coloured rank label to the pilot level, and the local rank hides the rank field.
    /// Rank 6 shows rank 5's text and colour plus a "+", and rank 1 has its own text. Other ranks
    /// use the text id equal to the rank, and a negative rank shows the bare number. For example,
    /// level 12 at rank 6 shows 12, then the rank 5 label with a plus.
    /// </summary>
    protected override string GetPilotLevel()
    {
        int rank = CrewDB.GetCrewMember(crewMemberID).GetSkillRankUnclamped(CrewPosition.Pilot);
        string letter;

        if (rank >= 0)
        {
            string color = ItemDB.GetRarityColor(rank);
            string plus = "";

            if (rank == 6)
            {
                plus = "+";
                rank = 5;
                color = ColorSys.rarity5;
            }

            if (rank == 1)
            {
                letter = " - " + color + Lang.Get(23, 96) + "</color>";
            }
            else
            {
                letter = " - " + Lang.Get(23, rank, color, plus + "</color>");
            }
        }
        else
        {
            letter = "";
        }
        return "<b>" + pilotLevel.ToString() + letter + "</b>";
    }
    /// <summary>
    /// Mirrors GetPilotLevel for the gunner skill.
    /// </summary>
    protected override string GetGunnerLevel()
    {
        int rank = CrewDB.GetCrewMember(crewMemberID).GetSkillRankUnclamped(CrewPosition.Gunner);
        string letter;

        if (rank >= 0)
        {
            string color = ItemDB.GetRarityColor(rank);
            string plus = "";

            if (rank == 6)
            {
                plus = "+";
                rank = 5;
                color = ColorSys.rarity5;
            }

            if (rank == 1)
            {
                letter = " - " + color + Lang.Get(23, 96) + "</color>";
            }
            else
            {
                letter = " - " + Lang.Get(23, rank, color, plus + "</color>");
            }
        }
        else
        {
            letter = "";
        }
        return "<b>" + gunnerLevel.ToString() + letter + "</b>";
    }
}
