using System.Collections.Generic;
using UnityEngine;

// Ship Model Data will govern a Prefab GameObject (ShipModel); For this reason, it is serializable    
public class ShipModel : MonoBehaviour
{
    public ShipModelData data;

    void Awake()
    {
        // The prefab needs a direct child named "WeaponSlots"; the weapon slot and PD turret
        // methods read this reference.
        data.weaponSlotsGO = this.transform.Find("WeaponSlots");
    }
}

[System.Serializable()]
public class ShipModelData
{
    public ShipClassLevel shipClass = ShipClassLevel.Yacht;

    // General information
    public int id;
    public string shipModelName;

    public int sellChance = 100;
    [Tooltip("Ideal AI level (To have full HP on this ship)")]
    public int level = 5;

    // NEW Format Slots
    public int hullPoints = 100;

    [Header("Gear Space:")]
    public int weaponSpace = 3;
    public int equipSpace = 15;
    public int cargoSpace = 25;
    [Space]
    public int speed = 10;
    public int agility = 10;
    public int mass = 70;

    public float sizeScale = 1;
    [Tooltip("Overall power of the ship")]
    public int sortPower = 1;
    public float drawScale = 20;
    public int rarity = 1;

    // More Info
    public TFaction manufacturer;
    public ShipRole shipRole;
    public ShipBonus[] modelBonus;

    [Header("Hangar:")]
    [Tooltip("Space for drones, same as Equipment space")]
    public int hangarDroneSpace;
    [Tooltip("Space for ships, same as Fleet space")]
    public int hangarShipSpace;

    [Header("Crew:")]
    public CrewSeat[] crewSpace;
    public int passengers = 0;

    public Sprite image;
    public ReputationRequisite repReq;

    [Header("Factions that use this ship:")]
    public TFaction[] factions;
    [Space]
    [Tooltip("Used to compensate when the ship main collider doesn't cover the entire model. Example: Sanctuary")]
    public Vector3 extraSurFXScale = Vector3.one;

    public Transform weaponSlotsGO;

    [Header("Blueprint Crafting:")]
    [Tooltip("Materials, if predefined. If not, will be auto generated.")]
    public List<CraftMaterial> craftingMaterials;

    // Translatables
    public string modelName => Lang.Get(12, id);

    // Calculated Values
    public int price => (int)((Mathf.Pow(power, 3) / 200000 * ((0.7f + rarity * 0.3f)) + Mathf.Pow(4, ((int)shipClass + 4)) + (float)power));
    /// <summary>
    /// Example with the field defaults: 100 + 3*25 + 15*12 + 25*3 + 10*20 + 10*20 - 70 = 760. Price
    /// cubes this value, so at 760 and rarity 1 its first term is about 2195 before the class term
    /// and power are added.
    /// </summary>
    public float power => hullPoints + (weaponSpace * 25) + (equipSpace * 12) + (cargoSpace * 3) + (speed * 20) + (agility * 20) + (mass * -1);

    // Share of total ship space this configuration will take
    public float spaceOcupied => (hullPoints * 0.1f) + weaponSpace + equipSpace + cargoSpace;

    // Share of total fleet space  this configuration will take
    public int fleetSpaceOcupied => GameManager.predefinitions.shipClassDefinitions[(int)shipClass - 1].fleetSpaceUsed;

    // Allow for equipment modifications only?
    public bool IsNonCombatRole => shipRole >= ShipRole.Mining;

    /// <summary>
    /// Returns the model's own array when the pilot bonus does not apply, but fresh copies when it
    /// does, so callers must not edit the result expecting either behaviour. The condition must
    /// stay in sync with TotalCrewSpace.
    /// </summary>
    public CrewSeat[] CrewSpace()
    {
        // Ships of level PCPilotSkills 60+ have space for a co-pilot or engineer if no fleet
        if(PChar.SpacePilot() >= 60 && PChar.Char.GetFleetSize == 0)
        {
            CrewPosition pos = CrewPosition.Co_Pilot;
            // Classes above 3 get an Engineer as the bonus seat; smaller ones get a Co_Pilot.
            if ((int)shipClass > 3)
                pos = CrewPosition.Engineer;

            CrewSeat[] cs;
            int hasPosition = HasPosition(pos);
            if (hasPosition >= 0)
            {
                cs = new CrewSeat[crewSpace.Length];
            }
            else
            {
                // Creates an extra space for the missing position                
                cs = new CrewSeat[crewSpace.Length + 1];
            }
            
            // Applies the current ship seat configuration
            for (int i = 0; i < crewSpace.Length; i++)
                cs[i] = new CrewSeat(crewSpace[i]);

            // Applies the new AdHock seat
            if (hasPosition >= 0)
            {
                // An existing seat of that position is widened instead of adding a duplicate
                // entry; this edits the copy, never crewSpace.
                cs[hasPosition].space++;
            }
            else
            {
                // The new seat keeps the CrewSeat defaults: one space and minRequired 0.
                CrewSeat extraSeat = new CrewSeat();
                extraSeat.position = pos;

                cs[cs.Length - 1] = extraSeat;
            }

            return cs;
        }

        // If equal or below, return model configuration
        return crewSpace;
    }

    public int HasPosition(CrewPosition pos)
    {
        for (int i = 0; i < crewSpace.Length; i++)
        {
            if (crewSpace[i].position == pos)
                return i;
        }

        // Not finding means -1
        return -1;
    }

    /// <summary>
    /// Example: seats with space 2 and 1 give 1 + 3 = 4, or 5 with the pilot bonus.
    /// </summary>
    public int TotalCrewSpace()
    {
        int total = 1; // The player is seat 1
        for(int i = 0; i < crewSpace.Length; i++)
        {
            total += crewSpace[i].space;
        }

        if (PChar.SpacePilot() >= 60 && PChar.Char.GetFleetSize == 0) // SpaceShipPilotSkuls
            total += 1;

        return total;
    }

    // Obtains how many crew in a position is required
    public int GetRequiredCrew(CrewPosition position)
    {
        for (int i = 0; i < crewSpace.Length; i++)
        {
            if (crewSpace[i].position == position)
                return crewSpace[i].minRequired;
        }
        return 0;
    }

    // Checks if player fulfills conditions to buy the ship
    public bool CheckReputationRequisite()
    {
        // Check for Faction Rep configurations
        if (repReq.factionIndex > 0)
        {
            // A player below the required rank can still buy if they hold the faction's base perk.
            // A factionIndex of 0 or less means no requirement.
            if (PChar.GetRepRank(repReq.factionIndex) < repReq.repNeeded)
            {
                // Check if player has the right basePerk
                if (!PChar.HasPerk(FactionDB.GetFaction(repReq.factionIndex).basePerk.id))
                {
                    return false;
                }
            }
        }
        return true;
    }

    // Returns model name with colors (for views that displays only Model Data)
    public string GetModelNameModified(int mode = 0)
    {
        string color = "<size=14>";
        switch (rarity)
        {
            case 0: color += ColorSys.rarity0; break;
            case 1: color += ColorSys.rarity1; break;
            case 2: color += ColorSys.rarity2; break;
            case 3: color += ColorSys.rarity3; break;
            case 4: color += ColorSys.rarity4; break;
            case 5: color += ColorSys.rarity5; break;
        }

        // Accessibility colors
        color = GameOptions.GetColorblindTier(rarity) + color;

        // Mode 1 bolds the name; any other mode leaves it plain.
        if (mode == 1)
            return color + "<b>" + modelName + "</b></color></size>";
        else
            return color + modelName + "</color></size>";
    }

    // Returns the maximum hangar size the ship can lunch (the opposite for example: Stealth)
    public int GetMaxHangarShipSize()
    {
        // Example: class 5 gives 2, and any class of 4 or below gives 1.
        int size = (int)shipClass - 3;
        if (size < 1)
            size = 1;
        return size;
    }

    public int GetPDTurretCount()
    {
        WeaponTurret wt;
        int count = 0;
        for (int i = 0; i < weaponSlotsGO.childCount; i++)
        {
            wt = weaponSlotsGO.GetChild(i).GetComponent<WeaponTurret>();
            if (wt && wt.IsPDTurret)
                count++;
        }
        return count;
    }

    public float GetPDTurretSpace()
    {
        WeaponTurret wt;
        float totalSpace = 0;
        for (int i = 0; i < weaponSlotsGO.childCount; i++)
        {
            wt = weaponSlotsGO.GetChild(i).GetComponent<WeaponTurret>();
            if (wt && wt.IsPDTurret)
            {
                // A size of 0 is counted as 4, the medium size.
                if (wt.totalSpace == 0)
                    totalSpace += 4; // Assume the worst scenario: medium
                else
                    totalSpace += wt.totalSpace;
            }
               
        }
        return totalSpace;
    }

    public float GetWeaponSlotSpace(int index)
    {
        // -1 means the index is past the last slot; 0 means a slot with no turret.
        if (index >= weaponSlotsGO.childCount)
            return -1;

        Transform weaponSlotChild = weaponSlotsGO.GetChild(index);
        if(weaponSlotChild != null)
        {
            if (weaponSlotChild.GetComponent<WeaponTurret>())
                return weaponSlotChild.GetComponent<WeaponTurret>().totalSpace;
            return 0;
        }
        else
        {
            return -1;
        }
    }

    public List<CraftMaterial> GetCraftingMaterials()
    {
        List<CraftMaterial> mats = new List<CraftMaterial>();
        int powerMod;

        // If this ship has predefined materials
        if(craftingMaterials != null && craftingMaterials.Count > 0)
        {
            for (int i = 0; i < craftingMaterials.Count; i++)
            {
                Crafting.AddMaterialToList(craftingMaterials[i].itemID, craftingMaterials[i].quantity, mats);
            }
            return mats;
        }
        
        // shipClass is a 1-based index into shipClassDefinitions, so its lowest value must be 1.
        powerMod = GameManager.predefinitions.shipClassDefinitions[(int)shipClass - 1].materialMultiplier;

        // Base requisites
        mats.Add(new CraftMaterial(9, powerMod * 2)); // Thousand Metals
        mats.Add(new CraftMaterial(10, powerMod)); // Rough Crystals
        mats.Add(new CraftMaterial(33, powerMod * 10)); // Alloy
        mats.Add(new CraftMaterial(30, powerMod * 10)); // Computer Components
        mats.Add(new CraftMaterial(43, powerMod * 2)); // Dense Alloy

        // Hybrid for rarity
        int liquidHybrid = 0;
        // Integer division. Example with powerMod 10 at rarity 4: Quantum Paste 5, Nano Carbon 3,
        // Light Crystal 2, and 1 + 1 = 2 each of Gear Liquid and Dark Matter.
        if(rarity >= 2)
            mats.Add(new CraftMaterial(44, powerMod / 2)); // Quantum Paste

        if (rarity >= 3)
        {
            mats.Add(new CraftMaterial(45, powerMod / 3)); // Nano Carbon
            liquidHybrid += Mathf.RoundToInt(powerMod / 10f);
        }

        if (rarity >= 4)
        {
            mats.Add(new CraftMaterial(46,  powerMod / 4)); // Light Crystal
            liquidHybrid += Mathf.RoundToInt(powerMod / 10f);
        }

        // A small powerMod can round both shares to zero, which leaves these two materials out.
        if(liquidHybrid > 0)
        {
            mats.Add(new CraftMaterial(50, liquidHybrid)); // Gear Liquid
            mats.Add(new CraftMaterial(51, liquidHybrid)); // Dark Matter
        }
        return mats;
    }
}

[System.Serializable()]
public class CrewSeat
{
    public CrewPosition position;
    public int minRequired;
    public int space = 1;

    public CrewSeat()
    { 
    
    }

    /// <summary>
    /// Copies each field, so changes to a copy never reach the model's seats.
    /// </summary>
    public CrewSeat(CrewSeat basedOn)
    {
        position = basedOn.position;
        minRequired = basedOn.minRequired;
        space = basedOn.space;
    }
}
