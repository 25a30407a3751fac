/*
 * Ship role data: a list of ship bonuses that can be shown as tooltip text and applied to a ship,
 * a character or a fleet ship. Each apply method passes 1 and 1f to every bonus.
 */
using UnityEngine;

[System.Serializable]
public class ShipRoleDefinition
{
    public string GetString()
    {
        string str = "";
        for (int i = 0; i < shipBonuses.Length; i++)
        {
            if (str != "") str += "\n";
            // One tab-indented line per bonus, joined with newlines and colored with infoText3.
            str += "\t" + shipBonuses[i].GetStr(1, 1f, ColorSys.infoText3, true);
        }

        // The size tag is added only when at least one bonus exists, so an empty role gives an
        // empty string.
        if (str != "") str = "<size=12>" + str;
        return str;
    }

    /// <summary>
    /// Called before ShipCombatControl.Start, but AFTER initialization of SetupShipValues;
    /// </summary>
    public void ApplyPreShipBonuses(SpaceShip ss)
    {
        for (int i = 0; i < shipBonuses.Length; i++) shipBonuses[i].ApplyPreBonus(ss, 1, 1f);
    }

    public void ApplyCharacterBonuses(BaseCharacter character)
    {
        for (int i = 0; i < shipBonuses.Length; i++) shipBonuses[i].ApplyBonus(character, 1, 1f);
    }

    public void ApplyShipBonuses(SpaceShip ss)
    {
        for (int i = 0; i < shipBonuses.Length; i++) shipBonuses[i].ApplyBonus(ss, 1, 1f);
    }

    public void ApplyFleetShipBonuses(SpaceShip fleetShipSS)
    {
        for (int i = 0; i < shipBonuses.Length; i++) shipBonuses[i].ApplyFleetShipBonus(fleetShipSS, 1, 1f);
    }

    public ShipRole shipRole;
    public ShipBonus[] shipBonuses;
}
