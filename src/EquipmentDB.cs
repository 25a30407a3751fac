/*
 * Holds the game's equipment definitions, loaded lazily on first use from the Equipments resources
 * and given localised names and descriptions. Lookups, sorting and filtered or random picks call
 * ValidateDatabase first, so they never see an unloaded list. The summing helpers turn a ship's
 * installed equipment (ids with rarity and quantity) into effect totals, energy costs, unit counts
 * and mass, scaling by ItemDB.GetRarityMod where rarity matters. GetEquipmentString builds the
 * rich-text description of one item, colouring values by rarity and requirements by whether the
 * player meets them.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentDB
{
    private static List<Equipment> equipments = new List<Equipment>();
    /// <summary>
    /// Cleared by ClearDatabase, so the next query reloads.
    /// </summary>
    private static bool databaseLoaded;

    public static int count
    {
        get
        {
            ValidateDatabase();
            return equipments.Count;
        }
    }

    private static void ValidateDatabase()
    {
        if (!databaseLoaded) LoadDatabase();
    }

    public static void LoadDatabase()
    {
        if (databaseLoaded) return;
        // Set before LoadDatabaseForce, so the ApplyLanguage call inside it, which validates, does
        // not start a second load.
        databaseLoaded = true;
        LoadDatabaseForce();
    }

    public static void LoadDatabaseForce()
    {
        equipments.Clear();
        foreach (Equipment equip in Resources.LoadAll<Equipment>("Equipments"))
            equipments.Add(Object.Instantiate(equip));
        ApplyLanguage();
    }

    public static void ApplyLanguage()
    {
        ValidateDatabase();
        for (int i = 0; i < equipments.Count; i++)
        {
            equipments[i].equipName = Lang.Get(2, (equipments[i].id * 2));
            equipments[i].description = Lang.Get(2, (equipments[i].id * 2 + 1));
        }
    }

    public static void ClearDatabase()
    {
        databaseLoaded = false;
        equipments.Clear();
    }

    public static Equipment GetEquipment(int id)
    {
        ValidateDatabase();
        for (int i = 0; i < equipments.Count; i++)
            if (equipments[i].id == id) return equipments[i];
        return null;
    }

    public static Equipment GetEquipmentByIndex(int index)
    {
        ValidateDatabase();
        // The index must lie below count; the order follows loading or SortListByIL.
        return equipments[index];
    }

    public static void SortListByIL()
    {
        ValidateDatabase();
        // Ascending itemLevel; this changes the order GetEquipmentByIndex returns.
        equipments.Sort((a, b) => a.itemLevel.CompareTo(b.itemLevel));
    }

    public static Equipment[] GetList(int maxLevel)
    {
        ValidateDatabase();
        return equipments.FindAll(x => x.itemLevel <= maxLevel).ToArray();
    }

    //The best equipment of this type that the character's level and faction allow on the ship (the lowest level one if none is in level)
    public static Equipment GetEquipmentByType(int type, ShipClassLevel shipClass, AICharacter Char)
    {
        ValidateDatabase();
        Equipment best = null;
        foreach (Equipment e in equipments)
        {
            // Skips other types, equipment needing a larger ship class, and faction equipment
            // (factionIndex above 0) of a faction other than the character's.
            if ((int)e.type != type || e.minShipClass > shipClass || (e.repReq.factionIndex > 0 && e.repReq.factionIndex != Char.factionIndex)) continue;
            if (best == null) { best = e; continue; }
            bool inLevel = e.itemLevel <= Char.level, bestInLevel = best.itemLevel <= Char.level;
            // A candidate within the character's level beats one above it; between two within
            // level the higher itemLevel wins, between two above it the lower. Level 10 with items
            // at 8, 12, 9 keeps 8, rejects 12, then takes 9.
            if (inLevel != bestInLevel ? inLevel : (inLevel ? e.itemLevel > best.itemLevel : e.itemLevel < best.itemLevel)) best = e;
        }
        return best;
    }

    //type -1: any. Faction equipment is added factionExtraChance more times. Widens the power range until 10 are found.
    public static Equipment GetRandomEquipment(float minSpace, float maxSpace, int minPower, int maxPower, int type, ShipClassLevel maxShipClass,
                                               int faction, bool allowNoRarity, DropLevel maxDropLevel, int factionExtraChance, System.Random rand)
    {
        ValidateDatabase();
        // Equal bounds become maxPower - 1 to maxPower, so the first pass spans two levels.
        if (minPower == maxPower) minPower = maxPower - 1;
        List<Equipment> list = new List<Equipment>();
        // Rebuilds the list on each of up to 20 passes until at least 10 entries, faction repeats
        // included, qualify.
        for (int pass = 0; list.Count < 10 && pass < 20; pass++)
        {
            list.Clear();
            foreach (Equipment e in equipments)
            {
                if (e.dropLevel == DropLevel.DontDrop || e.dropLevel > maxDropLevel || e.space < minSpace || e.space > maxSpace || (type >= 0 && (int)e.type != type)
                    || e.minShipClass > maxShipClass || (!allowNoRarity && e.rarityMod <= 0f) || e.itemLevel < minPower || e.itemLevel > maxPower
                    || (e.repReq.factionIndex > 0 && e.repReq.factionIndex != faction)) continue;
                list.Add(e);
                // Faction equipment goes in 1 + factionExtraChance times; with 2 it is three times
                // as likely as a single entry.
                for (int j = 0; e.repReq.factionIndex > 0 && j < factionExtraChance; j++) list.Add(e);
            }
            // Each pass widens the search: the lowest power drops by 2, the highest rises by 1 + 3
            // × (int)maxDropLevel (7 when that is 2), and the space limit grows by 1.
            minPower -= 2;
            maxPower += 1 + (int)maxDropLevel * 3;
            maxSpace += 1;
        }
        if (list.Count == 0)
        {
            Debug.Log("ERROR finding equipment, power: " + minPower + " to " + maxPower + ", type: " + type + ", drop level " + maxDropLevel + ", faction: " + faction);
            // Falls back to the first equipment when nothing qualifies, or null on an empty
            // database.
            return equipments.Count > 0 ? equipments[0] : null;
        }
        return list[rand.Next(0, list.Count)];
    }

    public static Equipment GetRandomArmor(int minLvl, int maxLvl, int faction, DropLevel dropLevel, int factionExtraChance, System.Random rand)
    {
        // Any space up to 99, armour only, every ship class up to Kraken, and equipment without
        // rarity allowed.
        return GetRandomEquipment(0f, 99f, minLvl, maxLvl, (int)EquipType.Armor, ShipClassLevel.Kraken, faction, true, dropLevel, factionExtraChance, rand);
    }

    //Sum of the installed effects of this type, modified by rarity as SpaceShip.GetEffect does
    public static float GetEffect(List<InstalledEquipment> list, int effectType)
    {
        return SumEffect(list, effectType, false);
    }

    public static float GetEffectRaw(List<InstalledEquipment> list, int effectType)
    {
        return SumEffect(list, effectType, true);
    }

    private static float SumEffect(List<InstalledEquipment> list, int effectType, bool raw)
    {
        float total = 0f;
        foreach (InstalledEquipment ie in list)
        {
            Equipment e = GetEquipment(ie.equipmentID);
            foreach (Effect ef in e.effects)
                if (ef.type == effectType) total += ef.value * (raw ? 1f : ItemDB.GetRarityMod(ie.rarity, e.rarityMod, ef.mod)) * ie.qnt;
        }
        return total;
    }

    //Strongest unit counts whole, each next one (1 - diminish) times less
    public static float GetDiminishingEffect(List<InstalledEquipment> list, int effectType, float diminish)
    {
        List<float> values = new List<float>();
        foreach (InstalledEquipment ie in list)
        {
            Equipment e = GetEquipment(ie.equipmentID);
            foreach (Effect ef in e.effects)
                for (int q = 0; ef.type == effectType && q < ie.qnt; q++) values.Add(ef.value * ItemDB.GetRarityMod(ie.rarity, e.rarityMod, ef.mod));
        }
        // Strongest first, so the largest value counts whole. With diminish 0.25, the values 10,
        // 10, 10 give 10 + 7.5 + 5.625 = 23.125.
        values.Sort((a, b) => b.CompareTo(a));
        float total = 0f;
        for (int i = 0; i < values.Count; i++) total += values[i] * Mathf.Pow(1f - diminish, i);
        return total;
    }

    public static int GetQuantity(List<InstalledEquipment> list, int effectType)
    {
        int qnt = 0;
        foreach (InstalledEquipment ie in list)
            if (GetEquipment(ie.equipmentID).GetEffect(effectType) != null) qnt += ie.qnt;
        return qnt;
    }

    //Energy the activated equipment of this type costs on this ship class
    public static float GetActiveEnergyCost(List<InstalledEquipment> list, int effectType, int shipClass)
    {
        float cost = 0f;
        foreach (InstalledEquipment ie in list)
        {
            Equipment e = GetEquipment(ie.equipmentID);
            // Priced at the given ship class, unlike GetEnergyExpend.
            if (e.GetEffect(effectType) != null) cost += e.EnergyCost(shipClass, ie.rarity) * ie.qnt;
        }
        return cost;
    }

    //effectType -1: all equipment but the engines, shields and strafe (their costs are counted apart, as in SpaceShip)
    public static int GetEnergyExpend(List<InstalledEquipment> list, int effectType, bool includeActivated)
    {
        float cost = 0f;
        foreach (InstalledEquipment ie in list)
        {
            Equipment e = GetEquipment(ie.equipmentID);
            // The kind comes from the first effect; equipment without effects reads -1 and is kept
            // when effectType is -1.
            int t = e.effects.Count > 0 ? e.effects[0].type : -1;
            if (effectType >= 0 ? e.GetEffect(effectType) == null : t == (int)EquipType.Impulse || t == (int)EquipType.MaxSpeed || t == (int)EquipType.Strafe
                || (t >= (int)EquipType.Shield && t <= (int)EquipType.ShieldAbsorb)) continue;
            if (e.activated && !includeActivated) continue;
            // Priced at ship class 1, with the total rounded to a whole number at the end.
            cost += e.EnergyCost(1, ie.rarity) * ie.qnt;
        }
        return Mathf.RoundToInt(cost);
    }

    //Mass increase in %: each unit of equipment space adds 1%
    public static float GetMass(List<InstalledEquipment> list)
    {
        float mass = 0f;
        foreach (InstalledEquipment ie in list)
            mass += GetEquipment(ie.equipmentID).space * ie.qnt;
        return mass;
    }

    //0: standard thrusters, 1: Venghi and Tecnomancers thrusters
    public static Material GetThrusterMat(int index)
    {
        return Resources.Load<Material>("Materials/Thruster" + index);
    }

    public static string GetEquipmentString(int id, int rarity, int shipClass, bool inMarket)
    {
        Equipment e = GetEquipment(id);
        if (e == null) return Lang.Get(5, 55);
        string str = "<size=14>" + e.GetNameModified(rarity, 1) + "</size>\n";
        // Values show as positive above rarity 1, negative below it, neutral at 1.
        string color = rarity > 1 ? ColorSys.infoPos : (rarity < 1 ? ColorSys.infoNeg : ColorSys.silver);
        foreach (Effect ef in e.effects)
            str += ColorSys.gray + "\n" + (EquipType)ef.type + ": </color><b>" + color + (ef.value * ItemDB.GetRarityMod(rarity, e.rarityMod, ef.mod)).ToString("0.##") + "</color></b>";
        if (e.IsDrone) str += "\n" + Drone.GetStats(e, rarity);

        float energy = e.EnergyCost(shipClass, rarity);
        if (energy > 0f) str += ColorSys.gray + "\n" + Lang.Get(5, 145) + ": </color><b>" + ColorSys.infoText3 + energy.ToString("0.##") + "</color></b> " + Lang.perSec;
        str += ColorSys.gray + "\n" + Lang.Get(5, 151) + ": </color><b>" + e.space + "</b>";
        // Shown only for equipment needing more than a Shuttle, in red when the ship class given
        // is below the requirement.
        if (e.minShipClass > ShipClassLevel.Shuttle)
            str += (shipClass < (int)e.minShipClass ? ColorSys.infoNeg : ColorSys.gray) + "\n" + Lang.Get(5, 100) + ": </color><b>" + (int)e.minShipClass + " - " + Lang.Get(5, 100 + (int)e.minShipClass) + "+</b>";

        // Both level lines turn red together when the player cannot equip the item.
        string levelColor = PChar.CanEquipItem(e.itemLevel, e.TechLevel(rarity)) ? ColorSys.gray : ColorSys.infoNeg;
        str += levelColor + "\n" + Lang.Get(5, 149) + ": </color><b>" + e.TechLevel(rarity) + "</b>";
        str += levelColor + "\n" + Lang.Get(5, 150) + ": </color><b>" + e.itemLevel + "</b>";

        // The reputation requirement appears only in a market and outside game mode 1, in red
        // until it is met.
        if (e.repReq.repNeeded != 0 && inMarket && GameData.data.gameMode != 1)
            str += (e.CheckReputationRequisite() ? ColorSys.gray : ColorSys.infoNeg) + "\n\n" + Lang.Get(5, 117) + " </color>" + FactionDB.GetFaction(e.repReq.factionIndex).factionName + ": <b>" + (TFactionRelation)e.repReq.repNeeded + "</b>";
        if (!string.IsNullOrEmpty(e.description)) str += ColorSys.infoText + "\n\n" + e.description + "</color>";

        Blueprint bp = PChar.Char.GetBlueprint(2, id, true);
        // Adds the player's blueprint progress for this equipment when GetBlueprint finds one.
        if (bp != null) str += ColorSys.infoText2 + "<size=13>\n\n" + Lang.Get(5, 362) + " " + bp.GetProgress() + "</size></color>";
        return str;
    }
}
