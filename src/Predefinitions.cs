/*
 * Asset holding predefined data tables: ship roles, weapons, factions, background image sets, ship
 * class definitions, arena items, AI characters and crew members. ShipClassDefinition stores
 * per-class tuning values, such as mass, movement limits, weapon heat and cooling, drop chance,
 * fleet space and crafting multiplier. It also formats its combat values as tooltip text.
 */
using UnityEngine;

[System.Serializable]
public class Predefinitions: ScriptableObject
{
    public ShipRoleDefinition[] shipRoleDefinitions;
    public TWeapon[] weapons = new TWeapon[1];
    public Faction[] factions = new Faction[1];
    public ImageSet[] bgImageSets = new ImageSet[1];
    /// <summary>
    /// Seven slots by default.
    /// </summary>
    public ShipClassDefinition[] shipClassDefinitions = new ShipClassDefinition[7];
    public Item[] arenaItems = new Item[1];
    public AICharacter[] Characters = new AICharacter[1];
    public CrewMember[] crewMembers = new CrewMember[1];
}

[System.Serializable]
//ACESSED by Enum shipClass
public class ShipClassDefinition
{
    /// <summary>
    /// Cooling, range bonus and stabilization lines are left out when zero, heat is always listed,
    /// and the hangar repair line appears only for carriers. The closing size tag is always added
    /// because str starts with the opening tag.
    /// </summary>
    public string GetString(bool isCarrier)
    {
        string str = "<size=12>";
        if (baseWeaponCooling != 0) str += "\n\t" + ColorSys.gray + Lang.Get(5, 118) + ": </color><b>" + baseWeaponCooling + "</b> " + Lang.Get(5, 147);
        str += "\n\t" + ColorSys.gray + Lang.Get(5, 125) + ": </color><b>" + weaponSlotHeat.ToString("0") + "</b>";
        if (weaponRangeBonus != 0) str += "\n\t" + ColorSys.gray + Lang.Get(5, 119) + ": </color><b>+" + weaponRangeBonus.ToString("0") + "</b>";
        if (baseStabilization != 0) str += "\n\t" + ColorSys.gray + Lang.Get(5, 123) + ": </color><b>" + baseStabilization + "%</b>";
        if (isCarrier) str += "\n\t" + ColorSys.gray + Lang.Get(23, 144, "</color><b>" + hangarHPRepair + "</b>");
        if (str != "") str += "\n</size>";
        return str;
    }

    public ShipClassLevel shipClass = ShipClassLevel.Shuttle;
    public float baseMass = 100;
    public float FXScale = 1;
    public float iconScale = 1;
    [Tooltip("Flat Weapon Range Bonus")]
    public float weaponRangeBonus = 0;
    public float baseWeaponCooling = 5;
    [Tooltip("Max Heat allowed")]
    public int weaponSlotHeat = 100;
    public float baseStabilization = 0;

    public float utilityRange = 20;

    public float maxAcceleration = 50;
    public float maxVelocity = 50;
    public float diminishReturns = 0.1f;

    public float maxStrafe = 50;
    public float maxLeanValue = 50;
    public float maxTurnSpeed = 50;

    public int baseItemDropChance = 10;
    public int fleetSpaceUsed = 2;

    public int hangarHPRepair = 10;

    [Tooltip("Base material multiplier for crafting")]
    public int materialMultiplier = 10;
}
