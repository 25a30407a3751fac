/*
 * Keeps a static catalog of weapon components and weapon modifiers, built on first use from Unity
 * Resources, and turns their stats into rich-text tooltip strings using Lang for localized labels
 * and ColorSys for color tags. Every public lookup first runs ValidateDatabase, which creates the
 * lists and loads the catalog once; ClearDatabase resets the loaded flag so the next lookup loads
 * again. Separate helpers build crafting material lists: AddMaterialToList merges quantities per
 * item ID, and the base, tier and ship-bonus routines pick item IDs by level, type or rank.
 * Blueprint tracks crafting progress per item, where the whole part of progress is the level, and
 * can draw a random blueprint; CraftMaterial pairs an item ID with a quantity.
 */
using System.Collections.Generic;
using UnityEngine;

public class Crafting
{
    /// <summary>
    /// Holds copies made with Object.Instantiate of the loaded component assets; each id equals the
    /// asset's index in the LoadAll result, and lookups match on id, not on list position.
    /// </summary>
    static List<WeaponComponent> weaponComponents;
    static List<WeaponModifier> weaponModifiers;
    /// <summary>
    /// Set before loading starts so that the ValidateDatabase call inside LoadDatabaseForce only
    /// creates the lists and does not start another load.
    /// </summary>
    static bool databaseLoaded = false;

    /// <summary>
    /// Runs at the start of each public accessor: it creates empty lists if needed, then triggers
    /// the one-time load. Once the flag is set, repeated calls only do the null checks.
    /// </summary>
    static void ValidateDatabase()
    {
        if (weaponComponents == null) weaponComponents = new List<WeaponComponent>();
        if (weaponModifiers == null) weaponModifiers = new List<WeaponModifier>();
        if (!databaseLoaded) LoadDatabase();
    }

    /// <summary>
    /// Loads only once; later calls return at once until ClearDatabase resets the flag.
    /// LoadDatabaseForce loads without this check.
    /// </summary>
    public static void LoadDatabase()
    {
        if (databaseLoaded) return;

        databaseLoaded = true;
        LoadDatabaseForce();
    }

    /// <summary>
    /// Refreshes localized names and descriptions, for example after a language change. Text keys
    /// come from the id: table 9 for components and table 10 for modifiers, with the name at id*2
    /// and the description at id*2+1, so id 3 reads keys 6 and 7.
    /// </summary>
    public static void ApplyLanguage()
    {
        ValidateDatabase();

        for(int i = 0; i < weaponComponents.Count; i++)
        {
            weaponComponents[i].componentName = Lang.Get(9, weaponComponents[i].id * 2);
            weaponComponents[i].description = Lang.Get(9, weaponComponents[i].id * 2 + 1);
        }

        for (int i = 0; i < weaponModifiers.Count; i++)
        {
            weaponModifiers[i].modifierName = Lang.Get(10, weaponModifiers[i].id * 2);
            weaponModifiers[i].description = Lang.Get(10, weaponModifiers[i].id * 2 + 1);
        }
    }

    /// <summary>
    /// Loads every asset under the two Resources folders, gives each its index as id, fills in
    /// localized text, and stores a copy made by Object.Instantiate. The id and text are written to
    /// the loaded asset before it is copied, so the copy carries them.
    /// </summary>
    public static void LoadDatabaseForce()
    {
        databaseLoaded = true;
        ValidateDatabase();

        //load weapon components
        WeaponComponent[] components = Resources.LoadAll<WeaponComponent>("Crafting/WeaponComponents");
        for (int i = 0; i < components.Length; i++)
        {
            if (!weaponComponents.Contains(components[i]))
            {
                // The id comes from load order, so a lookup by id depends on the order in which
                // Resources.LoadAll returns the folder's assets.
                components[i].id = i;

                components[i].componentName = Lang.Get(9, components[i].id * 2);
                components[i].description = Lang.Get(9, components[i].id * 2 + 1);

                weaponComponents.Add(Object.Instantiate(components[i]));
            }
        }

        //load weapon modifiers
        WeaponModifier[] modifiers = Resources.LoadAll<WeaponModifier>("Crafting/WeaponModifiers");
        for (int i = 0; i < modifiers.Length; i++)
        {
            if (!weaponModifiers.Contains(modifiers[i]))
            {
                modifiers[i].id = i;

                modifiers[i].modifierName = Lang.Get(10, modifiers[i].id * 2);
                modifiers[i].description = Lang.Get(10, modifiers[i].id * 2 + 1);

                weaponModifiers.Add(Object.Instantiate(modifiers[i]));
            }
        }
    }

    /// <summary>
    /// The next accessor that calls ValidateDatabase loads the catalog again, because the flag is
    /// now false.
    /// </summary>
    public static void ClearDatabase()
    {
        databaseLoaded = false;
        weaponComponents.Clear();
        weaponModifiers.Clear();
    }

    /// <summary>
    /// Linear search by id that returns null when no entry matches; the string builders turn null
    /// into an error message.
    /// </summary>
    public static WeaponComponent GetWeaponComponent(int id)
    {
        ValidateDatabase();
        foreach (WeaponComponent C in weaponComponents)
        {
            if (C.id == id) return C;
        }
        return null;
    }

    public static WeaponModifier GetWeaponModifier(int id)
    {
        ValidateDatabase();
        foreach (WeaponModifier M in weaponModifiers)
        {
            if (M.id == id) return M;
        }
        return null;
    }

    /// <summary>
    /// Builds the tooltip for a component as Unity rich text. Most stat lines appear only when the
    /// value differs from its neutral value, which is 0 for flat stats and 1 for multipliers; space
    /// and tech level are always shown. cargoSystem and stockStationID are not read here.
    /// </summary>
    public static string GetWeaponComponentString(int id, CargoSystem cargoSystem, int stockStationID)
    {
        ValidateDatabase();
        WeaponComponent component = GetWeaponComponent(id);

        if (component == null)
        {
            return "Component data error.";
        }

        // Booster components show their range, speed and fire-rate values with a leading plus
        // sign.
        string currentBonusMarker = "";
        if (component.isBooster > 0)
        {
            currentBonusMarker = "+";
        }

        string data = "<size=14>" + ColorSys.white + "<b>" + component.componentName + "</b></color></size>\n\n";

        if (component.damage != 0) data += ColorSys.gray + "\n" + Lang.Get(5, 138) + ": </color><b><size=14>" + ColorSys.damageText + component.damage + "</color></size></b>";
        // damageMod is a multiplier shown as a percent change: 1.25 renders as +25% and 0.8 as
        // -20%.
        if (component.damageMod != 1) data += ColorSys.gray + "\n" + Lang.Get(5, 138) + ": </color><b><size=14>" + (component.damageMod > 1 ? "+" : "") + ColorSys.damageText + ((component.damageMod - 1) * 100).ToString("0.#") + "%</color></size></b>";
        if (component.crit != 0) data += ColorSys.gray + "\n" + Lang.Get(5, 140) + ": </color><b>" + (component.crit > 0 ? "+" : "") + component.crit + "%</b>";
        if (component.armorPen > 0) data += ColorSys.gray + "\n" + Lang.Get(5, 418) + ": </color><b>" + (component.armorPen * 100f).ToString("0.#") + "%</b>";

        // On non-boosters a value above 1 is printed as it is, with one unit label. Otherwise the
        // value is inverted and shown with a different unit label, so 0.5 prints as 2, and a
        // booster with 4 prints as +0.25.
        if (component.rateOfFire != 0)
        {
            if (component.rateOfFire > 1 && component.isBooster == 0)
            {
                data += ColorSys.gray + "\n" + Lang.Get(5, 142) + ": </color><b>" + component.rateOfFire.ToString("0.#") + " " + Lang.Get(5, 160) + "</b>";
            }
            else
            {
                data += ColorSys.gray + "\n" + Lang.Get(5, 142) + ": </color><b>" + currentBonusMarker + (1f / component.rateOfFire).ToString("0.##") + " " + Lang.Get(5, 147) + "</b>";
            }
        }

        if (component.range != 0) { data += ColorSys.gray + "\n" + Lang.Get(5, 144) + ": </color><b>" + currentBonusMarker + component.range + "</b>"; if (component.isBooster > 0) data += " " + Lang.Get(5, 190); }
        // For boosters, half the speed value is passed into an extra localized note, so speed 10
        // adds a note with +5.
        if (component.speed != 0) { data += ColorSys.gray + "\n" + Lang.Get(5, 143) + ": </color><b>" + currentBonusMarker + component.speed + "</b>"; if (component.isBooster > 0) data += " " + Lang.Get(5, 191, currentBonusMarker + (component.speed / 2)); }

        // Energy and heat multipliers print as a raw percentage of the base, so 1.2 prints as 120%
        // and 0.8 as 80%; an energy multiplier of exactly 0 is skipped.
        if (component.energyCostMod > 1.0f) data += ColorSys.gray + "\n" + Lang.Get(5, 192) + ": </color><b>" + component.energyCostMod * 100 + "%</b>";
        if (component.energyCostMod < 1.0f && component.energyCostMod != 0) data += ColorSys.gray + "\n" + Lang.Get(5, 192) + ": </color><b>" + component.energyCostMod * 100 + "%</b>";
        if (component.heatGenMod > 1.0f) data += ColorSys.gray + "\n" + Lang.Get(5, 193) + ": </color><b>" + component.heatGenMod * 100 + "%</b>";
        if (component.heatGenMod < 1.0f) data += ColorSys.gray + "\n" + Lang.Get(5, 193) + ": </color><b>" + component.heatGenMod * 100 + "%</b>";

        data += ColorSys.gray + "\n" + Lang.Get(5, 194) + ": </color><b>" + component.space + "</b>";

        // The tech requirement is shown in the negative color when the player's tech level from
        // PChar is below it.
        if (component.techLevel > PChar.TechLevel()) { data += ColorSys.infoNeg + "\n<b>" + Lang.Get(5, 149) + ": " + component.techLevel + "</b></color>\n"; }
        else { data += ColorSys.gray + "\n" + Lang.Get(5, 149) + ": </color><b>" + component.techLevel + "</b>\n"; }

        if (component.piercing > 0) data += ColorSys.infoText2 + "\n" + Lang.Get(5, 361, "<b>" + component.piercing + "</b>") + "</color>\n";
        if (component.massKiller) data += ColorSys.infoText2 + "\n" + Lang.Get(5, 419) + ": " + Lang.Get(5, 420) + "</color>\n";
        if (component.isBooster > 0) data += ColorSys.infoText2 + "\n" + Lang.Get(5, 195, component.isBooster) + "\n";
        if (component.isBooster == 0) data += ColorSys.infoText2 + "\n" + Lang.Get(5, 196) + "\n";

        if (component.description != "") data += ColorSys.infoText + "\n" + component.description + "</color>\n";
        // An ammo itemID of -1 or below adds no ammo line.
        if (component.ammo.itemID > -1) data += ColorSys.gray + "\n" + Lang.Get(5, 157) + ":</color>\n" + ColorSys.silver + "(" + component.ammo.qnt + ")" + ItemDB.GetItemNameModified(component.ammo.itemID, 1) + "</color>";

        data += ColorSys.gray + "\n" + Lang.Get(5, 135) + ": </color>\n";

        // Joins the materials as (quantity)name separated by commas; with no materials, nothing
        // follows the label.
        string mats = "";
        foreach (CraftMaterial M in component.craftMaterials)
        {
            if (mats == "") mats = ColorSys.silver + "(" + M.quantity + ")" + ItemDB.GetItemNameModified(M.itemID, 1) + "</color>";
            else { mats += ", " + ColorSys.silver + "(" + M.quantity + ")" + ItemDB.GetItemNameModified(M.itemID, 1) + "</color>"; }
        }
        data += mats;

        return data;
    }

    /// <summary>
    /// Builds the tooltip for a modifier. Modifier id 4 gets its own lines for damage, fire rate,
    /// energy and heat; every other modifier shows each multiplier as a signed percentage, colored
    /// by whether it helps or hurts.
    /// </summary>
    public static string GetWeaponModifierString(int id)
    {
        ValidateDatabase();
        WeaponModifier modifier = GetWeaponModifier(id);

        if (modifier == null)
        {
            return "Modifier data error.";
        }

        string data = "<size=14>" + ColorSys.white + "<b>" + modifier.modifierName + "</b></color></size>\n\n\n";

        if (modifier.burst > 0) data += ColorSys.infoPos + Lang.Get(5, 205, (int)modifier.burst) + "\n";
        // For id 4 the damage bonus shown is the damage multiplier divided by the fire-rate
        // multiplier: 1.5 over 1.2 gives +25%.
        if (modifier.id == 4) { data += ColorSys.infoPos + "+" + (((modifier.damageModMulti / modifier.rateOfFireMod) - 1) * 100).ToString("0.#") + "%</color> " + Lang.Get(5, 206) + "\n"; }
        else
        {
            if (modifier.damageModMulti > 1) data += ColorSys.infoPos + "+" + ((modifier.damageModMulti - 1) * 100).ToString("0.#") + "%</color> " + Lang.Get(5, 207) + "\n";
            // A damage penalty shows the share that remains, not the loss: 0.8 prints as 80%.
            if (modifier.damageModMulti < 1) data += ColorSys.infoNeg + ((modifier.damageModMulti) * 100).ToString("0.#") + "%</color> " + Lang.Get(5, 207) + "\n";
            if (modifier.damageModAdd != 0) data += (modifier.damageModAdd > 0 ? ColorSys.infoPos + "+" : ColorSys.infoNeg) + ((modifier.damageModAdd) * 100).ToString("0.#") + "%</color> " + Lang.Get(5, 207) + "\n";
        }

        if (modifier.aoeMod > 0) data += ColorSys.infoPos + "+" + modifier.aoeMod.ToString("0") + "</color> " + Lang.Get(5, 139) + "\n";
        if (modifier.critMod > 0) data += ColorSys.infoPos + "+" + modifier.critMod.ToString("0") + "%</color> " + Lang.Get(5, 140) + "\n";
        if (modifier.critMod < 0) data += ColorSys.infoNeg + modifier.critMod.ToString("0") + "%</color> " + Lang.Get(5, 140) + "\n";
        if (modifier.armorPen > 0) data += ColorSys.infoPos + "+" + (modifier.armorPen * 100).ToString("0.#") + "%</color> " + Lang.Get(5, 418) + "\n";
        if (modifier.id == 4) { data += Lang.Get(5, 208) + "\n"; }
        else
        {
            // rateOfFireMod values below 1 are shown as a gain through the inverse: 0.8 gives
            // (1/0.8 - 1) * 100 = +25%. Values above 1 print the inverse as a share, so 1.25 gives
            // 80%.
            if (modifier.rateOfFireMod < 1) data += ColorSys.infoPos + "+" + ((1 / modifier.rateOfFireMod - 1) * 100).ToString("0") + "%</color> " + Lang.Get(5, 142) + "\n";
            if (modifier.rateOfFireMod > 1) data += ColorSys.infoNeg + (1 / modifier.rateOfFireMod * 100).ToString("0") + "%</color> " + Lang.Get(5, 142) + "\n";
        }

        // These percentages are not passed through ToString formatting, so float rounding can show
        // extra digits.
        if (modifier.rangeMod > 1) data += ColorSys.infoPos + "+" + ((modifier.rangeMod - 1) * 100) + "%" + "</color> " + Lang.Get(5, 144) + "\n";
        if (modifier.rangeMod < 1) data += ColorSys.infoNeg + (modifier.rangeMod * 100) + "%" + "</color> " + Lang.Get(5, 144) + "\n";
        if (modifier.speedMod > 1) data += ColorSys.infoPos + "+" + ((modifier.speedMod - 1) * 100) + "%" + "</color> " + Lang.Get(5, 143) + "\n";
        if (modifier.speedMod < 1) data += ColorSys.infoNeg + (modifier.speedMod * 100) + "%" + "</color> " + Lang.Get(5, 143) + "\n";

        // The energy shown is the energy multiplier times the damage multiplier, so a damage boost
        // raises the cost shown: 0.9 times 1.2 gives 1.08, printed as +8%. For id 4 the gap below
        // 1 is divided by 0.05, so a product of 0.9 prints as +200%.
        float precEnergy = modifier.energyCostMod * modifier.damageModMulti;
        //this is actually a energy generation bonus, 5% costs are factored in here so remove that
        if (modifier.id == 4) { data += ColorSys.infoNeg + "+" + (((1f - precEnergy) / 0.05f) * 100).ToString("0") + "%</color> " + Lang.Get(5, 209) + "\n"; }
        else if (precEnergy != 1f)
        {
            if (precEnergy < 1f) data += ColorSys.infoPos + ((precEnergy) * 100).ToString("0") + "%</color> " + Lang.Get(5, 210) + "\n";
            if (precEnergy > 1f) data += ColorSys.infoNeg + "+" + ((precEnergy - 1) * 100).ToString("0") + "%</color> " + Lang.Get(5, 210) + "\n";
        }

        // The heat shown is the heat multiplier times 95% of the damage multiplier: heat 1.0 with
        // damage 1.2 gives 1.14, printed as +14%. For id 4 the product is divided by 0.04. Other
        // modifiers get a heat line only when heatGenMod itself differs from 1, so a modifier that
        // changes only damage shows no heat line.
        float precHeat = modifier.heatGenMod * (modifier.damageModMulti * 0.95f);
        if (modifier.id == 4) { data += ColorSys.infoNeg + "+" + (((precHeat) / 0.04f) * 100).ToString("0") + "%</color> " + Lang.Get(5, 211) + "\n"; }
        else if (modifier.heatGenMod != 1) {
            if (precHeat < 1) data += ColorSys.infoPos + ((precHeat) * 100).ToString("0") + "%</color> " + Lang.Get(5, 212) + "\n";
            if (precHeat > 1) data += ColorSys.infoNeg + "+" + ((precHeat - 1) * 100).ToString("0") + "%</color> " + Lang.Get(5, 212) + "\n";
        }

        if (modifier.spaceMod < 1) data += ColorSys.infoPos + ((modifier.spaceMod) * 100).ToString("0") + "%</color> " + Lang.Get(5, 213) + "\n";
        if (modifier.spaceMod > 1) data += ColorSys.infoNeg + "+" + ((modifier.spaceMod - 1) * 100).ToString("0") + "%</color> " + Lang.Get(5, 213) + "\n";
        // A freeBoosterMod above 1 prints the gain and one below 1 prints the share that remains:
        // 1.5 gives +50% and 0.5 gives 50%.
        if (modifier.freeBoosterMod != 1) { data += (modifier.freeBoosterMod > 1 ? ColorSys.infoPos + "+" + ((modifier.freeBoosterMod - 1) * 100).ToString("0") : ColorSys.infoNeg + ((modifier.freeBoosterMod) * 100).ToString("0")) + "%</color> " + Lang.Get(5, 363) + "\n"; }

        if (modifier.ammoCostMod < 1) data += ColorSys.infoPos + ((modifier.ammoCostMod) * 100).ToString("0") + "%</color> " + Lang.Get(5, 214) + "\n";
        if (modifier.ammoCostMod > 1) data += ColorSys.infoNeg + "+" + ((modifier.ammoCostMod - 1) * 100).ToString("0") + "%</color> " + Lang.Get(5, 214) + "\n";

        if (modifier.materialCostMod < 1) data += ColorSys.infoPos + ((modifier.materialCostMod) * 100).ToString("0") + "%</color> " + Lang.Get(5, 135) + "\n";
        if (modifier.materialCostMod > 1) data += ColorSys.infoNeg + "+" + ((modifier.materialCostMod - 1) * 100).ToString("0") + "%</color> " + Lang.Get(5, 135) + "\n";

        if (modifier.techLevel > PChar.TechLevel()) { data += ColorSys.infoNeg + "\n<b>" + Lang.Get(5, 149) + ": " + modifier.techLevel + "</b></color>\n"; }
        else { data += ColorSys.gray + "\n" + Lang.Get(5, 149) + ": </color><b>" + modifier.techLevel + "</b>\n"; }

        if (modifier.massKiller) data += ColorSys.infoText2 + "\n" + Lang.Get(5, 419) + ": " + Lang.Get(5, 420) + "</color>\n";
        if (modifier.canHitProjectiles) data += ColorSys.infoText2 + "\n" + Lang.Get(5, 152) + "</color>\n";
        // Uses the same localized instance-count line as booster components.
        if (modifier.allowedInstances > 1) data += ColorSys.infoText2 + "\n" + Lang.Get(5, 195, (int)modifier.allowedInstances) + "\n";

        // The description and its closing color tag are appended only when the description is not
        // empty.
        if (modifier.description != "") data += ColorSys.infoText + "\n" + modifier.description + "";
        if (modifier.description != "") data += "</color>";

        return data;
    }

    public static int GetWeaponComponentsCount()
    {
        ValidateDatabase();
        return weaponComponents.Count;
    }

    public static int GetWeaponModifiersCount()
    {
        ValidateDatabase();
        return weaponModifiers.Count;
    }

    //adds materials and quantities to a list, merging the quantity into an existing entry for the same item
    public static void AddMaterialToList(int ind, int qnt, List<CraftMaterial> mats)
    {
        // Linear scan: the first entry with the same item ID takes the quantity, so each item
        // appears only once in the list. Quantities are added as given, so a zero or negative
        // value also changes the total.
        for (int i = 0; i < mats.Count; i++)
        {
            if (mats[i].itemID == ind)
            { mats[i].quantity += qnt; return; }
        }

        mats.Add(new CraftMaterial(ind, qnt));
    }


    /// <summary>
    /// Adds the base part for the item's level, with a quantity of 2 plus half the size, truncated:
    /// size 5 gives 2 + 2 = 4.
    /// </summary>
    public static void AddBaseComponentForLevel(int itemLevel, float itemSize, List<CraftMaterial> mats)
    {
        int materialID = GetBaseComponentID(itemLevel);

        //get the quantity needed
        int quant = 2 + (int)(itemSize / 2f);
        AddMaterialToList(materialID, quant, mats);
    }

    /// <summary>
    /// Tier 1 and below add nothing. From tier 2, base parts are added, 1 plus a quarter of the
    /// item's space, truncated, so space 10 gives 3. Tier 3 also adds one special part, and tier 4
    /// and above add two.
    /// </summary>
    public static void AddComponentsForExtraTier(int tier, GenericCargoItem genItem, List<CraftMaterial> mats)
    {
        if (tier < 2) return;

        //extra space required as well
        int materialID = GetBaseComponentID(genItem.itemLevel);
        int quant = 1 + (int)(genItem.space / 4f);
        AddMaterialToList(materialID, quant, mats);

        //special parts
        materialID = GetSpecialComponentID(genItem.itemType, genItem.itemID);
        
        //beyond tier 2
        if (tier >= 3)
        {
            quant = 1;
            if (tier >= 4) quant += 1;

            AddMaterialToList(materialID, quant, mats);
        }
    }

    /// <summary>
    /// Maps three level bands, up to 17, 18 through 35, and above 35, to one base part ID each.
    /// </summary>
    public static int GetBaseComponentID(int itemLevel)
    {
        //microchips
        if (itemLevel <= 17) return 43;
        //computer boards
        else if (itemLevel > 17 && itemLevel <= 35) return 44;
        //quantum cores
        else if (itemLevel > 35) return 45;

        return 43;
    }

    /// <summary>
    /// itemType 1 and any other type map to ID 50. For type 2 the equipment is looked up, and types
    /// that come after Charger in EquipType map to ID 51.
    /// </summary>
    public static int GetSpecialComponentID(int itemType, int itemID)
    {
        //all weapons require power cells, regardless of type
        if (itemType == 1) return 50;
        else if (itemType == 2)
        {
            Equipment equip = EquipmentDB.GetEquipment(itemID);

            //structural reinforcements required for armor plates
            if (equip.type > EquipType.Charger) return 51;
            //other standard equipment types require power cells
            else return 50;
        }

        return 50;
    }

    /// <summary>
    /// Levels up to 30 map to ID 9, and higher levels map to ID 10.
    /// </summary>
    public static int GetCommonMaterialID(int itemLevel)
    {
        //titanium
        if (itemLevel <= 30) return 9;
        //tungsten
        else if (itemLevel > 30) return 10;

        return 9;
    }

    /// <summary>
    /// Builds a new list for the bonus rank. Rank 0 gets only one of ID 43. Ranks 1 to 3 each add
    /// one part of a higher tier, and ranks above 1 add rank-1 each of IDs 50 and 51, so rank 3
    /// yields 7, 2, 2 and 2 of IDs 43, 46, 50 and 51.
    /// </summary>
    public static List<CraftMaterial> GetShipBonusCraftingMaterials(ShipBonus shipBonus)
    {
        List<CraftMaterial> mats = new List<CraftMaterial>();

        int rank = shipBonus.shipEnhancementRank;

        int qnt = 1 + (rank * 2); //microchip counts: Rank 1: 3, Rank 2: 5, Rank 3: 7
        mats.Add(new CraftMaterial(43, qnt));

        if (rank == 1)
        {
            mats.Add(new CraftMaterial(44, 1));
        }

        if (rank == 2)
        {
            mats.Add(new CraftMaterial(45, 1));
        }

        if (rank == 3)
        {
            mats.Add(new CraftMaterial(46, 2));
        }

        if (rank > 1)
        {
            qnt = rank - 1; //power cell and structural reinforcement counts: Rank 2: 1, Rank 3: 2
            mats.Add(new CraftMaterial(50, qnt));

            qnt = rank - 1;
            mats.Add(new CraftMaterial(51, qnt));
        }

        return mats;
    }

    /// <summary>
    /// Fixed cost per rank; any rank outside 0 to 3 costs 0.
    /// </summary>
    public static int GetShipBonusCraftingCostWithGearCharges(ShipBonus shipBonus)
    {
        if (shipBonus.shipEnhancementRank == 0) return 0;
        if (shipBonus.shipEnhancementRank == 1) return 2;
        if (shipBonus.shipEnhancementRank == 2) return 5;
        if (shipBonus.shipEnhancementRank == 3) return 10;

        return 0;
    }
}

[System.Serializable]
public class Blueprint
{
    public int itemType; //weapon, armor, item, ship, 
    public int itemID;
    public float progress; //0 is not built, +1 for each crafting, specialized blueprint (from loot) will be 1 already

    /// <summary>
    /// The whole part of progress: 2.6 gives level 2, with 60% toward level 3.
    /// </summary>
    public int level { get { return (int)progress; } }
    /// <summary>
    /// Maxed at level 4, or at level 1 for blueprints without multiple levels.
    /// </summary>
    public bool atMaxLevel { get { return level >= 4 || (level == 1 && !hasMultiLevel); } }

    /// <summary>
    /// Types 2 and below have levels; type 3 has them only when the item is ammunition. This and
    /// levelAffectsYield look the item up in ItemDB on every read.
    /// </summary>
    public bool hasMultiLevel { get { return (itemType <= 2 || (itemType == 3 && ItemDB.GetItem(itemID).type == ItemType.Ammunition)); } }
    public bool levelAffectsYield { get { return (itemType == 3 && ItemDB.GetItem(itemID).craftingLevelAffectsYield); } }

    /// <summary>
    /// New Blueprint
    /// </summary>
    /// <param name="newItemType"></param>
    /// <param name="newItemID"></param>
    /// <param name="startingProgress">0 for none, 1 for special</param>
    public Blueprint(int newItemType, int newItemID, float startingProgress)
    {
        itemType = newItemType;
        itemID = newItemID;
        progress = startingProgress;
    }

    /// <summary>
    /// Returns an empty string when maxed or when the blueprint has no levels. Otherwise returns a
    /// localized line with the progress toward the next level and that level in its rarity color,
    /// so progress 2.6 reads 60% toward level 3.
    /// </summary>
    public string GetProgress()
    {
        //already maxed
        if (level >= 4 || !hasMultiLevel) return string.Empty;

        int nextLevel = level + 1;
        string colNextLevel = ItemDB.GetRarityColor(nextLevel) + Lang.Get(23, 71, nextLevel) + "</color>";
        string next = ((progress - level) * 100).ToString("0.#") + "%";
        return "<b>(" + Lang.Get(5, 369, next, colNextLevel) + ")</b>";
    }

    /// <summary>
    /// Draws a blueprint at progress 1 and draws again while the player already has it maxed, up to
    /// maxedPasses draws in all; the last draw is returned even if maxed, and maxedPasses of 0 or 1
    /// gives one draw.
    /// </summary>
    public static Blueprint GetRandomBlueprint(int type, int level, DropLevel dropLevel, int faction, int maxedPasses, System.Random rand)
    {
        Blueprint bp = null;

        //if type is rand
        if (type == -1)
        {
            // Next with an exclusive upper bound yields 1, 2 or 3, so a random type never picks
            // ships.
            type = rand.Next(1, 4);
        }

        int passes = 0;
        do
        {
            //weapon
            if (type == 1)
            {
                TWeapon tempW = GameData.data.GetRandomWeapon(99, 1, level, WeaponType.None, dropLevel, faction, 0, rand);
                bp = new Blueprint(1, tempW.index, 1);
            }

            //equipment
            if (type == 2)
            {
                Equipment tempE = EquipmentDB.GetRandomEquipment(0, 99, 1, level, -1, ShipClassLevel.Kraken, faction, false, dropLevel, 0, rand);
                bp = new Blueprint(2, tempE.id, 1);
            }

            //item
            if (type == 3)
            {
                Item tempI = ItemDB.GetRandomItem(level, true, rand);
                bp = new Blueprint(3, tempI.id, 1);
            }

            //ship
            if (type == 4)
            {
                ShipModelData tempS = ShipDB.GetRandomModel(0, 6, faction, level, true, false, true, rand);
                bp = new Blueprint(4, tempS.id, 1);
            }

            passes++;
        } while (passes < maxedPasses && PChar.Char.HasBlueprintMaxed(bp));

        return bp;
    }
}

[System.Serializable]
public class CraftMaterial
{
    public int itemID;
    public int quantity;

    public CraftMaterial()
    {

    }

    public CraftMaterial(int newItemID, int newQuantity)
    {
        itemID = newItemID;
        quantity = newQuantity;
    }
}
