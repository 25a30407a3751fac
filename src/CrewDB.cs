/*
 * Tracks the crew seated on a ship and turns it into per-position efficiency values and bonus
 * lists, and keeps a lazily loaded static store of crew member records that every crew lookup goes
 * through. ShipCrew holds AssignedCrewMember entries (an ID, a seat position and a gunner slot)
 * and resolves each ID through CrewDB.GetCrewMember. Efficiency is computed once in the ShipCrew
 * constructor, and UpdateEfficiency then adds the ship's bonuses on top. GetCrewSkillShipBonusList
 * builds the tagged bonus list that the Apply methods consume, and it must run first because it
 * also sets prodigyAffects3rdSeat. CrewDB shares its list with GameData.data.crew, so members it
 * creates are saved, and generated IDs start at 1000 above the predefined ones.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ShipCrew
{
    /// <summary>
    /// List order is assignment order: AssignCrewMember appends, and the first-in-seat and
    /// second-in-seat lookups, and through them the prodigy flags, depend on that order.
    /// </summary>
    public List<AssignedCrewMember> members;

    /// <summary>
    /// Added to the base multiplier in EarnXP, so 0.1 here gives 1.1 times the XP before any other
    /// modifier.
    /// </summary>
    public float crewXpMod;
    public float crewEvolveMod;

    /// <summary>
    /// Starts false and is only ever set to true, by GetCrewSkillShipBonusList, so once a member
    /// with the matching trait has been seen it stays true for this instance.
    /// </summary>
    public bool prodigyAffects3rdSeat = false;
    public bool isPlayer = false;

    public SpaceShip ss;

    /// <summary>
    /// Cached from ss.stats.modelData in the constructor; supplies the seat layout and the required
    /// crew count per position.
    /// </summary>
    private ShipModelData modelData;

    public int count { get { return members.Count; } }

    /// <summary>
    /// Sized by the numeric value of Co_Pilot, so only positions ordered before Co_Pilot have an
    /// entry; the seats from Co_Pilot onward are handled through bonuses, not efficiency.
    /// </summary>
    public float[] efficiency = new float[(int)CrewPosition.Co_Pilot];

    // Creates a new ShipCrew
    public ShipCrew (SpaceShip newSS, List<AssignedCrewMember> membersList)
    {
        // The caller's list is kept by reference, so removing invalid members below also changes
        // the list the caller passed in.
        members = membersList;
        if (members == null)
            members = new List<AssignedCrewMember>();

        // Set the Player flag
        ss = newSS;
        isPlayer = ss.CompareTag ("Player");

        modelData = ss.stats.modelData;

        // Determine if it's an AI ship
        bool isValidSSType = true;
        // Non-NPC ships, the player included, always get skill-based efficiency; an NPC qualifies
        // only if its AI is an AIMercenary flying a PlayerFleetMember, and every other NPC gets
        // the level-based value from GetAIEfficiency.
        if (newSS.CompareTag("NPC"))
        {
            AIControl ai = newSS.GetComponent<AIControl>();
            if (ai is AIMercenary && (ai as AIMercenary).aiMercChar is PlayerFleetMember)
            {
                isValidSSType = true;
            }
            else
            {
                isValidSSType = false;
            }
        }

        // Calculate skill efficiency
        if (isValidSSType)
        {
            // Checking with Exists first means the warning message below is posted once, and only
            // when at least one entry is actually removed.
            if (members.Exists(m => CrewDB.GetCrewMember(m.crewMemberID) == null))
            {
                // A member is invalid: remove the invalid members.
                for (int i = 0; i < members.Count; i++)
                {
                    if (CrewDB.GetCrewMember(members[i].crewMemberID) == null)
                    {
                        members.RemoveAt(i);
                        // Steps back so the entry that shifted into index i is tested too; with
                        // [A, bad, C], removing index 1 moves C to index 1, and without this C
                        // would be skipped.
                        i--;
                        Debug.Log("ERROR: Removing invalid crewman");
                    }
                }

                SideInfo.AddMsg(ColorSys.infoNeg + "ERROR: Your ship had some invalid crew members, which were removed.</color>");
            }

            // Fills only the positions before Co_Pilot, matching the array's size.
            for (CrewPosition i = CrewPosition.Engineer; i < CrewPosition.Co_Pilot; i++)
            {
                efficiency[(int)i] = CalculateEfficiency(i);
            }

            if (isPlayer)
            {
                crewEvolveMod += PChar.SKMod(48);
            }
        }
        else
        {
            GetAIEfficiency();
        }
    }

    /// <summary>
    /// Checks if a crew member is the first one assigned to the given seat, when that seat is the ship's first crew seat.
    /// </summary>
    public bool isSeatSecondInCommand (CrewPosition seat, int crewMemberID)
    {
        // A null or empty seat layout, or a seat other than the ship's first crew seat, yields
        // false whatever the member.
        CrewSeat[] seats = modelData.CrewSpace ();
        if (seats == null || seats.Length == 0 || seats [0].position != seat) return false;
        return GetFirstCrewMemberAssignedToPosition (seat) == crewMemberID;
    }
    /// <summary>
    /// Checks if a crew member is the second one assigned to the given seat, when that seat is the ship's first crew seat.
    /// </summary>
    public bool isSeatThirdInCommand (CrewPosition seat, int crewMemberID)
    {
        CrewSeat[] seats = modelData.CrewSpace ();
        if (seats == null || seats.Length == 0 || seats [0].position != seat) return false;
        return GetSecondCrewMemberAssignedToPosition (seat) == crewMemberID;
    }

    /// <summary>
    /// Scales the amount once and gives the result to every member in the seat they hold. For
    /// example, 100 XP with crewXpMod 0.1 and masterMod 0.06 on a player-tagged ship gives 116, and
    /// a member already at the maximum level receives 174.
    /// </summary>
    public void EarnXP (float amount, int type, int level)
    {
        float masterMod = 0f;
        if (ss.CompareTag ("Player")) masterMod = PChar.Char.passive [4] * 0.03f;
        amount *= 1 + crewXpMod + masterMod;
        bool levelUp = false;
        for (int i = 0; i < count; i++)
        {
            float xp = amount;
            CrewMember memb = CrewDB.GetCrewMember (members [i].crewMemberID);
            // Members at the level cap still receive XP, boosted by half.
            if (memb.aiChar.level >= PChar.maxLevel) xp *= 1.5f;
            if (memb.GainXP (xp, members [i].position, this)) levelUp = true;
        }
        // Checked after the loop, so the player ship is flagged for recalculation once, however
        // many members levelled up.
        if (levelUp && isPlayer) ss.GetComponent<PlayerControl>().calculateShipASAP = true;
    }

    #region calculate efficiencies
    /// <summary>
    /// Gives every position the same value from the AI character's level: level 20 gives 0.9 + 0.2
    /// = 1.1.
    /// </summary>
    private void GetAIEfficiency()
    {
        float eff = 0.9f + ss.GetComponent<AIControl>().Char.level * 0.01f;
        for (int i = 0; i < efficiency.Length; i++)
            efficiency[i] = eff;
    }

    /// <summary>
    /// Averages skill efficiency over the seat's members plus any co-pilots who know the skill,
    /// counting each missing required member as a zero. With 2 required, one engineer at 0.8 and no
    /// co-pilot, div is 1 missing + 1 contributor = 2, giving 0.4 plus the skill modifier. An empty
    /// seat returns a fixed 1.0 or 0.2 plus the ship's bonuses instead.
    /// </summary>
    private float CalculateEfficiency (CrewPosition position)
    {
        int required = modelData.GetRequiredCrew (position);

        CrewMember memb = null;
        int standardCount = 0;
        float mainEfficiency = 0f;
        foreach (AssignedCrewMember acm in GetAssignedMembers (position))
        {
            memb = CrewDB.GetCrewMember (acm.crewMemberID);
            if (memb != null)
            {
                mainEfficiency += memb.GetSkillEfficiency (position, 1);
                standardCount++;
            }
            else
            {
                Debug.Log ("ERROR: CrewMember not found");
            }
        }

        // The shortfall is measured before co-pilots are counted, so a co-pilot never covers a
        // missing required member. It adds to both the sum and the divisor: with 2 required, an
        // engineer at 0.8 and a co-pilot at 0.6, the result is 1.4 / 3 ≈ 0.47.
        int div = 0;
        if (required > 0 && standardCount < required)
        {
            div += required - standardCount;
        }
        if (position < CrewPosition.Co_Pilot)
        {
            foreach (AssignedCrewMember acm in GetAssignedMembers (CrewPosition.Co_Pilot))
            {
                memb = CrewDB.GetCrewMember (acm.crewMemberID);
                // A co-pilot counts only if it has a rank of zero or more in this position's
                // skill; other co-pilots are ignored.
                if (memb.GetSkillRank (position) >= 0)
                {
                    mainEfficiency += memb.GetSkillEfficiency (position, required);
                    standardCount++;
                }
            }
        }
        div += standardCount;

        // Only this empty-seat branch adds the ship's stat bonuses directly. An unrequired empty
        // seat works at full 1.0, while a required one drops to 0.2.
        if (standardCount == 0)
        {
            float bonus = ss.stats.efficiencyBonus [(int)position] + ss.stats.globalEfficiencyBonus;
            if (required == 0)
                return 1.0f + bonus;
            if (required > 0)
                return 0.2f + bonus;
        }

        // Read from the player character for every ship that reaches this line, not only the
        // player's own ship.
        float skillMod = PChar.Char.SK [46] * 0.01f;
        return mainEfficiency / div + skillMod;
    }

    /// <summary>
    /// Adds on top of the current values, so each call adds the per-position and global bonuses
    /// again.
    /// </summary>
    public void UpdateEfficiency ()
    {
        for (int i = 0; i < efficiency.Length; i++)
        {
            efficiency [i] += ss.stats.efficiencyBonus [i] + ss.stats.globalEfficiencyBonus;
        }
    }
    #endregion

    public string GetFirstSeatString ()
    {
        // The label is chosen by ship class, with classes 3 and below using one text entry and
        // larger classes the other.
        return Lang.Get (23, ss.shipClass <= 3 ? 12 : 48);
    }

    /// <summary>
    /// Appends, which makes this member the last assigned to its seat; duplicates are not checked.
    /// A gunner takes the first free turret slot, which is -1 when every turret is taken, and any
    /// other seat uses slot 0.
    /// </summary>
    public void AssignCrewMember (int crewMemberID, CrewPosition position)
    {
        AssignedCrewMember acm = new AssignedCrewMember ();
        acm.crewMemberID = crewMemberID;
        acm.position = position;
        if (position == CrewPosition.Gunner) acm.slot = GetNextAvailableGunnerSlot ();
        else acm.slot = 0;
        members.Add (acm);
    }

    /// <summary>
    /// Removes a crew member from the ship crew.
    /// </summary>
    /// <param name="crewMemberID">Crew member ID.</param>
    public bool RemoveCrewMember (int crewMemberID)
    {
        // Only the first entry with this ID is removed.
        for (int i = 0; i < members.Count; i++)
        {
            if (members [i].crewMemberID == crewMemberID)
            {
                members.RemoveAt (i);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the assigned members with the given position. Sorted by order of assignment.
    /// </summary>
    /// <returns>The assigned members.</returns>
    /// <param name="position">Position.</param>
    public List<AssignedCrewMember> GetAssignedMembers (CrewPosition position)
    {
        // Returns a new list in assignment order; changing the list leaves members alone, but the
        // entries are the same objects.
        List<AssignedCrewMember> filteredList = new List<AssignedCrewMember> ();
        for (int i = 0; i < members.Count; i++)
        {
            if (members [i].position == position)
            {
                filteredList.Add (members [i]);
            }
        }
        return filteredList;
    }

    /// <summary>
    /// Gets the first crew member assigned to position.
    /// </summary>
    /// <returns>The first crew member assigned to position ID, -1 if position is empty.</returns>
    /// <param name="position">Position.</param>
    public int GetFirstCrewMemberAssignedToPosition (CrewPosition position)
    {
        for (int i = 0; i < members.Count; i++)
        {
            if (members [i].position == position)
            {
                return members [i].crewMemberID;
            }
        }
        return -1;
    }

    /// <summary>
    /// Gets the second crew member assigned to position.
    /// </summary>
    /// <returns>The crew member assigned to position ID, -1 if position is empty.</returns>
    /// <param name="position">Position.</param>
    public int GetSecondCrewMemberAssignedToPosition (CrewPosition position)
    {
        // The first match only sets the flag, so the second match in list order is returned.
        bool foundFirst = false;
        for (int i = 0; i < members.Count; i++)
        {
            if (members [i].position == position)
            {
                if (foundFirst) return members [i].crewMemberID;
                else foundFirst = true;
            }
        }
        return -1;
    }

    /// <summary>
    /// Gets the next available gunner slot.
    /// </summary>
    /// <returns>The next available gunner slot, -1 if all are saturated.</returns>
    public int GetNextAvailableGunnerSlot ()
    {
        // Only turret slots without a gunner are available
        for (int i = 0; i < ss.weaponSlots.childCount; i++)
        {
            // Only children with a WeaponTurret count, and the child index becomes the gunner's
            // slot, which is later matched against EquipedWeapon.slotIndex.
            if (ss.weaponSlots.GetChild (i).GetComponent<WeaponTurret> ())
            {
                if (GetGunner (i) == null)
                {
                    return i;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Gets the crew member assigned to the given gunner slot, null if none.
    /// </summary>
    /// <returns>The gunner.</returns>
    /// <param name="slot">Slot.</param>
    public AssignedCrewMember GetGunner (int slot)
    {
        for (int i = 0; i < members.Count; i++)
        {
            if (members [i].position == CrewPosition.Gunner && members [i].slot == slot)
            {
                return members [i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first co-pilot in list order as resolved through CrewDB, or null when the seat
    /// is empty.
    /// </summary>
    public CrewMember GetCopilot ()
    {
        for (int i = 0; i < members.Count; i++)
        {
            if (members [i].position == CrewPosition.Co_Pilot)
            {
                return members [i].crewMember;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the gunner's turret slot, -2 for a co-pilot, or -1 otherwise;
    /// GetWeaponsBeingUsedByGunner reads -2 as every weapon on the ship.
    /// </summary>
    public int GetGunnerWeaponSlot (CrewMember crewMember)
    {
        for (int i = 0; i < members.Count; i++)
        {
            if (members [i].crewMemberID == crewMember.id && members [i].position == CrewPosition.Gunner)
            {
                return members [i].slot;
            }
            else if (members[i].crewMemberID == crewMember.id && members[i].position == CrewPosition.Co_Pilot)
			{
				return -2; 
			}
        }
        return -1;
    }

    /// <summary>
    /// Get the list of types of weapons the gunner is using.
    /// </summary>
    public List<WeaponType> GetWeaponsBeingUsedByGunner (CrewMember crewMember)
    {
        List<WeaponType> types = new List<WeaponType> ();
        WeaponType type;
        var weaponSlot = GetGunnerWeaponSlot (crewMember);
        List<EquipedWeapon> weaponsArray = ss.shipData.weapons;
        for (int i = 0; i < weaponsArray.Count; i++)
        {
            // A co-pilot (slot -2) matches every equipped weapon; a gunner matches only the
            // weapons in its slot.
            if (weaponsArray [i].slotIndex == weaponSlot || weaponSlot == -2)
            {
                type = GameData.data.weaponList [weaponsArray [i].weaponIndex].type;
                // Each type appears once, in the order it is first found.
                if (!types.Contains (type))
                {
                    types.Add (type);
                }
            }
        }
        return types;
    }

    /// <summary>
    /// Determines if there are one or more crew members in the given seat
    /// </summary>
    /// <returns><c>true</c> if this instance has seat occupied the specified seat; otherwise, <c>false</c>.</returns>
    /// <param name="seat">Seat.</param>
    public bool HasSeatOccupied (CrewPosition seat)
    {
        for (int i = 0; i < members.Count; i++)
        {
            if (members [i].position == seat)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the list that represents the skill-ship bonuses the current tripulation gives.
    /// </summary>
    /// <returns>The skill ship bonus list.</returns>
    /// <param name="position">Position.</param>
    public List<SkillShipBonus> GetSkillShipBonuses (CrewPosition position)
    {
        List<SkillShipBonus> skillBonus = new List<SkillShipBonus> ();
        List<AssignedCrewMember> listOfMembers = null;

        // Only positions before Co_Pilot produce bonuses here, and the bonuses are not tagged with
        // seat or prodigy flags as they are in GetCrewSkillShipBonusList.
        if (position < CrewPosition.Co_Pilot)
        {
            listOfMembers = GetAssignedMembers (position);
            List<SkillShipBonus> memberBonuses;

            for (int i = 0; i < listOfMembers.Count; i++)
            {
                memberBonuses = CrewDB.GetCrewMember (listOfMembers [i].crewMemberID).GetSkillShipBonus (position);
                
				for (int k = 0; k < memberBonuses.Count; k++)
                {
                    skillBonus.Add (memberBonuses [k]);
                }
            }
        }

        return skillBonus;
    }

    /// <summary>
    /// Writes the seat and prodigy flags onto the bonus objects the member returns and then appends
    /// them, so the objects themselves carry the tags into the Apply methods.
    /// </summary>
    private void AddSkillBonusesToList (CrewMember member, List<SkillShipBonus> listToAdd, CrewPosition position, CrewPosition currSeat, bool receivesProdigy, bool receivesProdigy3rdSeat)
    {
        if (member == null)
        {
            Debug.Log ("ERROR: Null CrewMember");
            return;
        }

        List<SkillShipBonus> newList = member.GetSkillShipBonus (position);

        // Tag each bonus with the seat it comes from and its prodigy flags
        for (int i = 0; i < newList.Count; i++)
        {
            newList [i].currSeat = currSeat;
            newList [i].receivesProdigy = receivesProdigy;
            newList [i].receivesProdigyOn3rdSeat = receivesProdigy3rdSeat;
            listToAdd.Add (newList [i]);
        }
    }

    /// <summary>
    /// Builds one list of every member's bonuses, each tagged with its seat. Co-pilots and first
    /// officers give bonuses for a fixed set of skills, with only the co-pilot adding gunnery.
    /// Positions before Co_Pilot give their own skill, and Staff gives a smaller set. Prodigy flags
    /// come from being first or second in the ship's first crew seat.
    /// </summary>
    public List<SkillShipBonus> GetCrewSkillShipBonusList ()
    {
        List<SkillShipBonus> skillBonus = new List<SkillShipBonus> ();
        CrewMember crewMember;
        CrewPosition pos;
        bool prodigy = false;
        bool prodigy3rdSeat = false;

        for (int i = 0; i < members.Count; i++)
        {
            pos = members [i].position;
            crewMember = CrewDB.GetCrewMember (members [i].crewMemberID);

			if (crewMember != null && crewMember.traits != null)
			{
				for (int j = 0; j < crewMember.traits.Count; j++)
				{
					// Any member holding a trait with shipBonusID 109 switches on third-seat
					// prodigy for the whole crew.
					if (crewMember.traits [j].shipBonusID == 109)
					{
						prodigyAffects3rdSeat = true;
					}
				}
			}

            if (crewMember != null)
            {
                prodigy = isSeatSecondInCommand (pos, crewMember.id);
                prodigy3rdSeat = isSeatThirdInCommand (pos, crewMember.id);
            }

            if (pos == CrewPosition.Co_Pilot || pos == CrewPosition.FirstOfficer)
            {
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Engineer, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Pilot, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Navigator, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Supervisor, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Instructor, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Tactician, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Steward, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Adviser, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.RelationsOfficer, pos, prodigy, prodigy3rdSeat);

                if (pos == CrewPosition.Co_Pilot)
                {
                    AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Gunner, pos, prodigy, prodigy3rdSeat);
                }
            }
            if (pos < CrewPosition.Co_Pilot)
            {
                AddSkillBonusesToList (crewMember, skillBonus, pos, pos, prodigy, prodigy3rdSeat);
            }
            if (pos == CrewPosition.Staff)
            {
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Instructor, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Tactician, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Steward, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.Adviser, pos, prodigy, prodigy3rdSeat);
                AddSkillBonusesToList (crewMember, skillBonus, CrewPosition.RelationsOfficer, pos, prodigy, prodigy3rdSeat);
            }
        }

        return skillBonus;
    }

    /// <summary>
    /// Applies each member's traits that are allowed at that member's seat, to the ship and, when
    /// given, to the character. Traits that list Gunner are skipped for members seated as gunners.
    /// The captain is not in members, so when the AI's character is a PlayerFleetMember its crew
    /// record's Captain-allowed traits are applied afterwards.
    /// </summary>
    public void ApplyTraitShipBonuses (SpaceShip ss, AIControl aic, BaseCharacter character)
    {
        CrewPosition position;
        CrewMember crewMember;

        for (int i = 0; i < members.Count; i++)
        {
            position = members [i].position;
            crewMember = CrewDB.GetCrewMember (members [i].crewMemberID);

            if (crewMember.traits != null)
            {
                for (int j = 0; j < crewMember.traits.Count; j++)
                {
                    CrewTrait trait = crewMember.traits [j];
                    bool positionAllowed = trait.PositionAllowed (position);
                    if ((position != CrewPosition.Gunner || !trait.positions.Contains (CrewPosition.Gunner)) && positionAllowed)
                    {
                        trait.ShipBonus ().ApplyBonus (ss, trait.level, trait.modifier);
                        if (character != null)
                        {
                            trait.ShipBonus ().ApplyBonus (character, trait.level, trait.modifier);
                        }
                    }
                }
            }
        }

        if (aic && aic.Char is PlayerFleetMember) // Captain
        {
            crewMember = CrewDB.GetCrewMember ((aic.Char as PlayerFleetMember).crewMemberID);

            if (crewMember.traits != null)
            {
                for (int j = 0; j < crewMember.traits.Count; j++)
                {
                    CrewTrait trait = crewMember.traits [j];

                    if (trait.PositionAllowed (CrewPosition.Captain))
                    {
                        trait.ShipBonus ().ApplyBonus (ss, trait.level, trait.modifier);
                        if (character != null)
                        {
                            trait.ShipBonus ().ApplyBonus (character, trait.level, trait.modifier);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The three Apply methods below share one rule. On the player ship, when the player skill
    /// check passes, a bonus tagged receivesProdigy, or tagged for the third seat while
    /// prodigyAffects3rdSeat is set, gets one extra level and its modifier replaced (not
    /// multiplied) by 1.5. Level 2 at 1.0 becomes level 3 at 1.5.
    /// </summary>
    public void ApplyCharacterBonuses (List<SkillShipBonus> skillShipBonusList, BaseCharacter character)
    {
        SkillShipBonus skillShipBonus;

        for (int i = 0; i < skillShipBonusList.Count; i++)
        {
            skillShipBonus = skillShipBonusList[i];
            ShipBonus bonus = skillShipBonus.GetShipBonus ();
            int level = skillShipBonus.level;
            float mod = skillShipBonus.modifier;

            if (isPlayer && PChar.Char.SK [47] == 1)
            {
                if (skillShipBonus.receivesProdigy || (skillShipBonus.receivesProdigyOn3rdSeat && prodigyAffects3rdSeat))
                {
                    level++;
                    mod = 1.5f;
                }
            }

            bonus.ApplyBonus (character, level, mod);
        }
    }

    /// <summary>
    /// Same prodigy rule as ApplyCharacterBonuses, applied to the ship instead of the character.
    /// </summary>
    public void ApplyShipBonuses (List<SkillShipBonus> skillShipBonusList, SpaceShip ss)
    {
        SkillShipBonus skillShipBonus;

        for (int i = 0; i < skillShipBonusList.Count; i++)
        {
            skillShipBonus = skillShipBonusList[i];
            ShipBonus bonus = skillShipBonus.GetShipBonus ();
            int level = skillShipBonus.level;
            float mod = skillShipBonus.modifier;

            if (isPlayer && PChar.Char.SK [47] == 1)
            {
                if (skillShipBonus.receivesProdigy || (skillShipBonus.receivesProdigyOn3rdSeat && prodigyAffects3rdSeat))
                {
                    level++;
                    mod = 1.5f;
                }
            }

            bonus.ApplyBonus (ss, level, mod);
        }
    }

    /// <summary>
    /// Same prodigy rule, but the bonuses go through the fleet-wide ApplyFleetShipBonus path.
    /// </summary>
    public void ApplyFleetShipBonuses (List<SkillShipBonus> skillShipBonusList, SpaceShip ss)
    {
        SkillShipBonus skillShipBonus;

        for (int i = 0; i < skillShipBonusList.Count; i++)
        {
            skillShipBonus = skillShipBonusList [i];
            ShipBonus bonus = skillShipBonus.GetShipBonus ();
            int level = skillShipBonus.level;
            float mod = skillShipBonus.modifier;

            if (isPlayer && PChar.Char.SK [47] == 1)
            {
                if (skillShipBonus.receivesProdigy || (skillShipBonus.receivesProdigyOn3rdSeat && prodigyAffects3rdSeat))
                {
                    level++;
                    mod = 1.5f;
                }
            }

            bonus.ApplyFleetShipBonus (ss, level, mod);
        }
    }

    /// <summary>
    /// Fleet counterpart of ApplyTraitShipBonuses, with the same seat and Gunner filter but no
    /// captain and no character.
    /// </summary>
    public void ApplyTraitFleetShipBonuses (SpaceShip ss)
    {
        CrewPosition position;
        CrewMember crewMember;

        for (int i = 0; i < members.Count; i++)
        {
            position = members [i].position;
            crewMember = CrewDB.GetCrewMember (members [i].crewMemberID);

            if (crewMember.traits != null)
            {
                for (int j = 0; j < crewMember.traits.Count; j++)
                {
                    CrewTrait trait = crewMember.traits [j];
                    bool positionAllowed = trait.PositionAllowed(position);
                    if ((position != CrewPosition.Gunner || !trait.positions.Contains (CrewPosition.Gunner)) && positionAllowed)
                    {
                        trait.ShipBonus ().ApplyFleetShipBonus (ss, trait.level, trait.modifier);
                    }
                }
            }
        }
    }
}

//------------------------------------------------

[System.Serializable]
public class AssignedCrewMember
{
    public int crewMemberID;
    public CrewPosition position;
    /// <summary>
    /// Index of the weapon slot child for gunners; 0 for every other seat.
    /// </summary>
    public int slot;
    public int control;
    
    public AssignedCrewMember ()
    {
    }

    public AssignedCrewMember (int crewMemberID, CrewPosition position, int slot, int control = 0)
    {
        this.crewMemberID = crewMemberID;
        this.position = position;
        this.slot = slot;
        this.control = control;
    }

    /// <summary>
    /// Each access does a linear search in CrewDB and can return null for an unknown ID.
    /// </summary>
    public CrewMember crewMember
    {
        get
        {
            return CrewDB.GetCrewMember (crewMemberID);
        }
    }
}

//------------------------------------------------

public class CrewDB
{
    /// <summary>
    /// Once loaded, this is the same list object as GameData.data.crew, so additions and removals
    /// here show up in the saved data.
    /// </summary>
    private static List<CrewMember> crewList;
    private static System.Random rand;

    /// <summary>
    /// Set at the start of LoadCrewMembers, before its GetCrewMember calls, so their Validate calls
    /// see it as loaded and don't start the load again.
    /// </summary>
    private static bool loaded = false;
    /// <summary>
    /// Filled in on first load from the number of crew portrait sprites.
    /// </summary>
    private static int imgCount = 0;

    #region get methods

    #region names aka data
    // First names for the crew members
    private static string[] namesM =
   {
		"John",
		"Jack",
		"Albert",
		"Brian",
		"Cliff",
		"Dwayne",
		"Edward",
		"Frank",
		"George",
		"Hank",
		"Klaus",
		"Claude",
		"Michael",
		"Larry",
		"Lance",
		"Miko",
		"Nigel",
		"Otho",
		"Paul",
		"Quince",
		"Sergey",
		"Tark",
		"Uno",
		"Victor",
		"Stephen",
		"David",
		"Joe",
		"Joseph",
		"Ron",
		"Lenny",
		"Ralf",
		"Walter",
		"Carl",
		"Alana",
		"Jenna",
		"Ally",
		"Rebeca",
		"Suzan",
		"Olena",
		"Paula",
		"Sharon",
		"Dalila",
		"Francine",
		"Carla",
		"Emma",
		"Olivia",
		"Ava",
		"Evelyn",
		"Emily",
		"Sofia",
		"Aria",
		"Scarlett",
		"Madison",
		"Chloe",
		"Eleanor",
		"Lily",
		"Zoey",
		"Hannah",
		"Natalie",
		"Leah",
		"Claire",
		"Skylar",
		"Lucy",
		"Anna",
		"Carol",
		"Samantha",
		"Naomi",
		"Alice"
    };

    // Last names for the crew members
    private static string[] surNamesM =
    {
		"Armstrong",
		"Black",
		"Harris",
		"Biederman",
		"Asimov",
		"Hawking",
		"Turing",
		"Newton",
		"Smith",
		"Ewing",
		"Johansson",
		"Strauss",
		"Burton",
		"Johnson",
		"Jackson",
		"Morris",
		"Ingsson",
		"Bauer",
		"Oberman",
		"Rogers",
		"Gilmour",
		"White",
		"Brown",
		"Schuler",
		"Sanders",
		"Williams",
		"Wilson",
		"Davies",
		"Robinson",
		"Wright",
		"Evans",
		"Walker",
		"Wood",
		"Rodríguez"
    };
    #endregion

    /// <summary>
    /// Read from GameManager on every access rather than cached.
    /// </summary>
    private static CrewMember[] predefCrew
    {
        get
        {
            return GameManager.predefinitions.crewMembers;
        }
    }

    /// <summary>
    /// Finish anything that needs to be done with the database, use when done using it, so that it goes back to default values.
    /// </summary>
    public static void Finish ()
    {
        // Clearing both fields makes the next CrewDB access load again from the current GameData.
        crewList = null;
        loaded = false;

        GameManager.instance.GetBasePredefinitions ();
    }

    /// <summary>
    /// Reading the count triggers the lazy load.
    /// </summary>
    public static int count { get { Validate (); return crewList.Count; } }

    /// <summary>
    /// With no saved crew, the predefined members take their array index as ID and the XP for their
    /// level, and become the saved list. With saved crew, each predefined member is matched by ID.
    /// A missing one is appended, which requires a re-sort, and a found one has its descriptive
    /// fields refreshed from the predefinition.
    /// </summary>
    private static void LoadCrewMembers ()
    {
        crewList = new List<CrewMember> ();

        CrewMember tmp;

        CrewMember[] predef = predefCrew;

        loaded = true;
        int level;
        if (GameData.data.crew == null)
        {
            for (int i = 0; i < predef.Length; i++)
            {	
                predef [i].id = i;

                level = predef[i].aiChar.level;
                predef[i].currXP = predef[i].aiChar.GetlevelEXP(level);

                crewList.Add (predef [i]);
            }

            GameData.data.crew = crewList;

            return;
        }
        else
        {
            crewList = GameData.data.crew;
        }

        bool fixSorting = false;

        for (int i = 0; i < predef.Length; i++)
        {
            level = predef[i].aiChar.level;

            tmp = GetCrewMember (predef [i].id);
            // GetCrewMember may return a substitute record for IDs 100 to 999, so an ID mismatch
            // means the predefined member is really absent and must be added.
            if (tmp != null && tmp.id != predef [i].id) tmp = null;

            if (tmp == null)
            {
                level = predef[i].aiChar.level;
                predef[i].currXP = predef[i].aiChar.GetlevelEXP(level);

                crewList.Add (predef [i]);

                fixSorting = true;
            }
            else
            {
                tmp.aiChar.imgIndex = predef[i].aiChar.imgIndex;
                tmp.aiChar.name = predef[i].aiChar.name;
                // A nickname already set on the saved member is kept; it is only filled in when
                // empty.
                if (tmp.aiChar.nickname == string.Empty) tmp.aiChar.nickname = predef[i].aiChar.nickname;
                tmp.personalText = predef[i].personalText;
                tmp.learningMode = predef[i].learningMode;
                tmp.everEvolving = predef[i].everEvolving;
                tmp.traits = predef[i].traits;

                tmp.hidden = predef[i].hidden;
                tmp.unlockable = predef[i].unlockable;

                tmp.aiChar.ind = predef[i].aiChar.ind;

                // Rarity, skills and XP are reset from the predefinition only while the saved
                // level still equals the predefined one; a member that has levelled keeps its own.
                if (tmp.aiChar.level == predef[i].aiChar.level)
                {
                    tmp.rarity = predef[i].rarity;
                    tmp.skills = predef [i].skills;

                    tmp.currXP = tmp.aiChar.GetlevelEXP (level);
                }
            }
        }

        // Newly added predefined members require the crew to be sorted again
        if (fixSorting) GameData.data.SortCrew ();
    }

    /// <summary>
    /// Searches the predefinitions directly, without loading the store.
    /// </summary>
    public static CrewMember GetPredefinedCrewMember (int id)
    {
        for (int i = 0; i < predefCrew.Length; i++)
        {
            if (predefCrew [i].id == id)
            {
                return predefCrew [i];
            }
        }
        return null;
    }

    private static void Validate ()
    {
        // Only the first call loads; later calls just log when the saved crew has gone missing and
        // do not reload.
        if (!loaded) { LoadCrewMembers (); imgCount = Resources.LoadAll<Sprite> ("Icons/CrewPortraits").Length; return; }
        if (GameData.data == null || GameData.data.crew == null) Debug.LogError ("ERROR: GameData.data or GameData.data.crew is null on CrewDB.Validate() when loaded is true!");
    }

    /// <summary>
    /// Linear search by ID. A miss for an ID from 100 to 999 retries with 900 added, so 150 becomes
    /// 1050; that new ID is outside the range, so the retry happens at most once and can still
    /// return null.
    /// </summary>
    public static CrewMember GetCrewMember (int id)
    {
        Validate ();

        for (int i = 0; i < crewList.Count; i++)
        {
            if (crewList [i].id == id)
            {
                return crewList [i];
            }
        }
        if (id >= 100 && id <= 999)
        {
            Debug.Log ("ERROR: Didn't find crew ID " + id + ". Returning ID " + (900 + id) + " instead");
            return GetCrewMember (900 + id);
        }

        return null;
    }

    /// <summary>
    /// Removes a crew member from the DB.
    /// </summary>
    /// <param name="id">ID.</param>
    public static bool RemoveCrewMember (int id)
    {
        // Predefined members (IDs below 1000) are never removed, and only the first match is
        // removed otherwise.
        Validate ();

        // We won't remove default crew
        if (id < 1000)
        {
            return false;
        }

        // Only remove crew
        for (int i = 0; i < crewList.Count; i++)
        {
            if (crewList [i].id == id)
            {
                crewList.RemoveAt (i);
                return true;
            }
        }

        return false;
    }

    public static void LogCrewMembers ()
    {
        Validate ();

        for (int i = 0; i < crewList.Count; i++)
        {
            Debug.Log ("ID: " + crewList [i].id + " - " + crewList [i].aiChar.name);
        }
    }

    /// <summary>
    /// Obtains the list of special crew members that were not used yet.
    /// </summary>
    /// <returns>The available special crew members.</returns>
    public static List<CrewMember> GetAvailableSpecialCrewMember ()
    {
        // Reads crewList as already loaded; CreateCrewMember calls Validate before using it.
        List<CrewMember> list = new List<CrewMember> ();

        if(GameData.data.specialCrewUsed == null)
        {
            GameData.data.specialCrewUsed = new List<int>();
        }

        List<int> specialCrewUsed = GameData.data.specialCrewUsed;

        // Find the special members available (ID below 1000, not hidden, not used)
        bool foundGenerated = false;
        // Stops at the first generated ID, so this relies on the list being sorted with predefined
        // members first.
        for (int i = 0; !foundGenerated && i < crewList.Count; i++)
        {
            if (crewList [i].id >= 1000)
            {
                foundGenerated = true;
            }
            else if (!crewList [i].hidden && !specialCrewUsed.Contains(crewList [i].id))
            {
                list.Add (crewList [i]);
            }
        }

        return list;
    }

    /// <summary>
    /// Creates a new crew member based on the given level and rarity.
    /// May return an unused special crew member instead.
    /// </summary>
    public static CrewMember CreateCrewMember (int level, int minRarity, int maxRarity, int factionIndex = -1, bool allowSpecial = false)
	{
        // Uses the shared lazily created generator.
        return CreateCrewMember(level, minRarity, maxRarity, factionIndex, allowSpecial, Rand);
    }
    public static CrewMember CreateCrewMember(int level, int minRarity, int maxRarity, int factionIndex, bool allowSpecial, System.Random rand)
    {
        Validate ();

        CrewMember memb = null;

        // Try for a special crew member first
        if (allowSpecial)
        {
            List<CrewMember> specialAvailableList = GetAvailableSpecialCrewMember ();

            // The chance is a percentage that starts at 10 and drops by one per special member
            // already used, never below 5: with 3 used it is 7%, and with 8 used it is raised to
            // 5%.
            int chances = 10 - GameData.data.specialCrewUsed.Count;

            if (chances < 5) chances = 5;

            // Random.Range with integers excludes the upper bound, so the roll is 1 to 100 and
            // succeeds on exactly chances of those 100 values.
            if (specialAvailableList.Count != 0 && Random.Range (1, 101) <= chances)
            {
                memb = specialAvailableList [Random.Range(0, specialAvailableList.Count)];
                // Recording the ID removes this member from later special offers and lowers the
                // next chance.
                GameData.data.specialCrewUsed.Add (memb.id);
            }
        }
        if (memb == null) // No special available, create new member
        {
            level = Mathf.Clamp (level, 1, PChar.maxLevel);
            memb = new CrewMember (level, minRarity, maxRarity, factionIndex, rand);
            // The ID is taken before the member is appended, from the current last entry.
            memb.id = GetNextCrewMemberID ();

            // Create a name
            memb.aiChar.name = GenerateCrewMemberName (rand);

            // Create an image
            memb.aiChar.imgIndex = rand.Next (1000, 1000 + PortraitDB.getCrewPortraitsCount);

            // Add to list, this way it is saved.
            crewList.Add (memb);
        }

        return memb;
    }

    /// <summary>
    /// Gets the ship crew seat sring.
    /// </summary>
    public static string GetShipCrewSeatString(CrewSeat[] crewSeats)
    {
        // Starts at one, so the total is one more than the sum of seat spaces: spaces of 2 and 3
        // show 6.
        int seatCount = 1;
        int minRequiredCount = 0;
        for (int i = 0; i < crewSeats.Length; i++)
        {
            seatCount += crewSeats[i].space;
            minRequiredCount += crewSeats[i].minRequired;
        }

        string requiredStr = "";
        // The required-count text is left out entirely when no seat has a minimum.
        if (minRequiredCount > 0)
        {
            requiredStr = "(" + Lang.Get(23, 9, minRequiredCount) + ")";
        }
        return Lang.Get(23, 8) + ":\t\t\t\t    <b>" +  seatCount + "</b> " + requiredStr;
    }

    public static System.Random Rand
    {
        get
        {
            // Created on first use and then shared by every caller that passes no generator of its
            // own.
            if (rand == null) rand = new System.Random ();
            return rand;
        }
    }

    // Generates a random Name for CrewMembers
    private static string GenerateCrewMemberName (System.Random rand)
    {
        // May loose determinism if rand is supplied and this is called outside it but it's highly unlikely
        if(rand == null) rand = Rand;

        // Upper bounds are exclusive, so both indexes always fall inside their arrays.
        int rnd = rand.Next(0, namesM.Length);
        int sur = rand.Next(0, surNamesM.Length);

        return namesM [rnd] + " " + surNamesM [sur];
    }

    /// <summary>
    /// Relies on the list being sorted by ID, so the last entry holds the highest. If that is a
    /// predefined member, generated IDs start at 1000; otherwise they continue one past it.
    /// </summary>
    private static int GetNextCrewMemberID ()
    {
        Validate ();

        // Crew member ID's begin at 1000
        CrewMember last = crewList [crewList.Count - 1];

        if (last.id < 1000)
        {
            return 1000;
        }
        else
        {
            return last.id + 1;
        }
    }

    /// <summary>
    /// Captain and Co_Pilot seats accept any skill, and FirstOfficer accepts all but Gunner. Staff
    /// accepts skills ordered after Co_Pilot, and any other seat accepts only its own skill.
    /// </summary>
    public static bool IsSeatCompatibleWithSkill (CrewPosition seatPos, CrewPosition skill)
    {
        if (seatPos == CrewPosition.Captain)
        {
            return true;
        }
        else if (seatPos == CrewPosition.Co_Pilot)
        {
            return true;
        }
        else if (seatPos == CrewPosition.FirstOfficer && skill != CrewPosition.Gunner)
        {
            return true;
        }
        else if (seatPos == CrewPosition.Staff && skill > CrewPosition.Co_Pilot)
        {
            return true;
        }
        else if (seatPos == skill)
        {
            return true;
        }

        return false;
    }

    #endregion get methods
}
