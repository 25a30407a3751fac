/*
 * Loads ShipBonus assets on Start and prints one aligned sample line per bonus. Three Open methods
 * switch which of three panel objects is shown. SaveItemNames dumps numbered names and
 * descriptions of weapons, equipment, items, ship models, skills, weapon components and weapon
 * modifiers into a text file, one section after another.
 */
using UnityEngine;

using System.IO;

public class GameManagement : MonoBehaviour
{
    public GameObject spaceShipGO;
    public GameObject weaponsGO;
    public GameObject equipmentsGO;

    // Use this for initialization
    void Start()
    {
        // Every ShipBonus under the ShipBonus resources folder adds one line to a single string,
        // which is printed once at the end.
        ShipBonus[] shipBonus = Resources.LoadAll<ShipBonus>("ShipBonus");

        string names = string.Empty;

        for (int i = 0; i < shipBonus.Length; i++)
        {
            // Each line pairs the name, padded by CompleteString, with the text GetStr returns for
            // arguments 1, 1 and silver.
            names += "\n" + CompleteString(shipBonus[i].name) + " - Example: " + shipBonus[i].GetStr(1, 1, ColorSys.silver);
        }

        print(names);
    }

    /// <summary>
    /// Right-pads with spaces to 30 characters so the printed names line up. For example, a
    /// 12-character name gets 18 spaces, and a name of 30 or more characters comes back unchanged.
    /// </summary>
    string CompleteString(string str)
    {
        for (int i = str.Length; i < 30; i++)
        {
            str += " ";
        }

        return str;
    }

    /// <summary>
    /// Each Open method activates one panel and deactivates the other two, so exactly one of the
    /// three is active afterwards.
    /// </summary>
    public void OpenSpaceships()
    {
        spaceShipGO.SetActive(true);
        weaponsGO.SetActive(false);
        equipmentsGO.SetActive(false);
    }

    public void OpenWeapons()
    {
        spaceShipGO.SetActive(false);
        weaponsGO.SetActive(true);
        equipmentsGO.SetActive(false);
    }

    public void OpenEquipments()
    {
        spaceShipGO.SetActive(false);
        weaponsGO.SetActive(false);
        equipmentsGO.SetActive(true);
    }

    public void TempFuncion()
    {
      
    }

    public void SaveItemNames()
    {
        // The relative path puts temp.txt in the process working directory, and StreamWriter
        // overwrites any existing file there.
        StreamWriter writer = new StreamWriter("temp.txt");

        // Each section restarts count and prints it as three digits before the text, with a bar
        // after it. Where a record has both a name and a description, they take consecutive
        // numbers: record i gets 2i and 2i+1, so record 3 gets 006 and 007.
        int count = 0;
        writer.WriteLine("=== Weapons ===");
        writer.WriteLine("");
        Predefinitions p = GameManager.predefinitions;
        for (int i = 0; i < p.weapons.Length; i++)
        {
            writer.WriteLine(count.ToString("000") + " " + p.weapons[i].name + "|");
            count++;
        }

        writer.WriteLine("");
        writer.WriteLine("=== Equipments ===");
        writer.WriteLine("");
        count = 0;
        for (int i = 0; i < EquipmentDB.count; i++)
        {
            writer.WriteLine(count.ToString("000") + " " + EquipmentDB.GetEquipment(i).refName + "|");
            count++;
            writer.WriteLine(count.ToString("000") + " " + EquipmentDB.GetEquipment(i).description + "|");
            count++;
        }

        writer.WriteLine("");
        writer.WriteLine("=== Items ===");
        writer.WriteLine("");
        count = 0;
        for (int i = 0; i < ItemDB.count; i++)
        {
            writer.WriteLine(count.ToString("000") + " " + ItemDB.GetItem(i).refName + "|");
            count++;
            writer.WriteLine(count.ToString("000") + " " + ItemDB.GetItem(i).description + "|");
            count++;
        }

        writer.WriteLine("");
        writer.WriteLine("=== Ships ===");
        writer.WriteLine("");
        // Ship models have one line each and are numbered from 001, not 000.
        count = 1;
        int loopCounter = 1;

        // Prefabs are probed by two-digit suffix, ShipModel01, ShipModel02 and so on, until a load
        // returns null. A gap in that numbering ends the section there.
        GameObject load = Resources.Load("Ship Models/ShipModel" + loopCounter.ToString("00")) as GameObject;

        while (load != null)
        {
            writer.WriteLine(count.ToString("000") + " " + load.GetComponent<ShipModel>().data.modelName + "|");
            count++;
            loopCounter++;

            load = Resources.Load("Ship Models/ShipModel" + loopCounter.ToString("00")) as GameObject;
        }

        writer.WriteLine("");
        writer.WriteLine("=== Skills ===");
        writer.WriteLine("");
        count = 0;
        Skill[] loadSkills = Resources.LoadAll<Skill>("Skills") as Skill[];

        for (int i = 0; i < loadSkills.Length; i++)
        {
            writer.WriteLine(count.ToString("000") + " " + loadSkills[i].refSkillName + "|");
            count++;
            writer.WriteLine(count.ToString("000") + " " + loadSkills[i].refDescription + "|");
            count++;
        }

        writer.WriteLine("");
        writer.WriteLine("=== Weapon Component ===");
        writer.WriteLine("");
        count = 0;
        WeaponComponent[] loadComponents = Resources.LoadAll<WeaponComponent>("Crafting/WeaponComponents") as WeaponComponent[];

        for (int i = 0; i < loadComponents.Length; i++)
        {
            writer.WriteLine(count.ToString("000") + " " + loadComponents[i].componentName + "|");
            count++;
            writer.WriteLine(count.ToString("000") + " " + loadComponents[i].description + "|");
            count++;
        }

        writer.WriteLine("");
        writer.WriteLine("=== Weapon Modifier ===");
        writer.WriteLine("");
        count = 0;
        WeaponModifier[] loadModifiers = Resources.LoadAll<WeaponModifier>("Crafting/WeaponModifiers") as WeaponModifier[];

        for (int i = 0; i < loadModifiers.Length; i++)
        {
            writer.WriteLine(count.ToString("000") + " " + loadModifiers[i].modifierName + "|");
            count++;
            writer.WriteLine(count.ToString("000") + " " + loadModifiers[i].description + "|");
            count++;
        }

        writer.WriteLine("");


        writer.Close();
    }
}
