/*
 * Gathers every computed figure for one ship in one object. A new instance starts from the field
 * defaults, keeping only the previous model data. The ship's stat calculation, equipment, crew,
 * the player character, AI rank and flux charges then add into its fields. varStats holds extra
 * stats keyed by VariableStatType, a missing key reading as zero. GetStats turns the result, plus
 * armour, energy balance and cargo read from the SpaceShip, into the rich-text summary shown for
 * the ship.
 */
using System.Collections.Generic;
using UnityEngine;

//What SpaceShip.CalculateShipStats, equipment, ship bonuses, crew and perks compute for one ship
[System.Serializable]
public class ShipStats
{
    public ShipModelData modelData;
    public string armorName;
    public float modelWidth;
    public float mass;

    [Header("Hull, shield and energy")]
    public float baseHP;
    public float hpRegen;                   // Part of base HP regenerated every 5 s
    public float hpRegenCurrentBased;       // Part of current HP regenerated every 5 s
    public float repairCost = 1;            // Divides repairs, multiplies station repair prices
    public float eWarpRepair;
    public bool ignoreEWarpSickness;
    public float hangarRepairBonus;
    public int noFlux_Armor;
    public bool massSupremacy;
    public float baseShield;
    public float currShield;
    public float shieldRecharge;
    public float shieldRechargeHPBased;
    public float shieldAbsorb;
    public float baseEnergy;
    public float currEnergy;
    public float energyGenerated;
    public float energyExpend;
    /// <summary>
    /// Starts at 1 because it multiplies, while the raw energy bonuses next to it add and start at
    /// 0.
    /// </summary>
    public float energyGenerationMultiplier = 1;
    public float rawEnergyBonus;
    public float rawFlatEnergyBonus;
    public float energyControlModifier;
    public float shieldEnergyCost;
    public float impulseEnergyCost;
    public float strafeEnergyCost;
    public float speedBoostCost;
    public int spotlightEnergyCost;
    public float cloakEnergyCostMod;

    [Header("Movement")]
    public float acceleration;
    public float maxSpeed;
    public float speedBoost;
    public float breakDragValue;
    public float strafeSpeed;
    public float turnSpeed;
    public float stabilization;
    public bool canRoll;
    public float warpDistance;
    public float warpCostPerSector;
    public float warpCooldownTime;
    public float warpTowageCapacity;

    [Header("Flux charges")]
    public int maxFluxCharges;
    public float flux_maxSpeedBonus;
    public float flux_speedBoostBonus;
    public float flux_critChanceBonus;
    public float flux_critDamageBonus;

    [Header("Weapons")]
    public bool hasAimObj;
    public float weaponCooling;
    public float weaponHeatMod;
    public float weaponCritBonus;
    public float weaponCritDamageBonus;
    public float armorPenBonus;
    public float weaponRangeBonus;
    public float weaponRangeBonusPerc;
    public float weaponProjectileSpeedBonus;
    public bool weaponAutoTargeting;
    public bool weaponStabilized;
    public float heavyWeaponBonus;
    public float lightWeaponBonus;
    public float proximityDmgMod;
    public float aoeBonus;
    public int explodeBoostChance;
    public float explodeBoost;
    public DroneModifiers droneMods;        // null until something modifies drones

    [Header("Scanning, loot and trade")]
    public int scannerPower;
    public int scannerJumpGateBonus;
    public float sensorPower;
    public float lootDetectionRange;
    public float miningSpeedBonus;
    public float miningLootBonus;
    public float specialMetalBonus;
    public float scavengeLootBonus;
    public int scavengeTLBonus;
    public float junkTreasureMod;
    public float tradeMod;
    public int bounty;

    [Header("Character and crew")]
    public int techLevelBonus;
    public int spacePilotBonus;
    public int fleetCommanderBonus;
    public int explorerBonus;
    public int geologyBonus;
    public float enhancementModBonus;
    public int extraShipEnhancement;
    public float globalEfficiencyBonus;
    public float soloGlobalEfficiencyBonus;
    public float[] efficiencyBonus = new float[(int)CrewPosition.Co_Pilot];     // per crew station (CrewPosition below Co_Pilot), as ShipCrew.efficiency
    /// <summary>
    /// A fresh dictionary per instance, so variable stats start empty on every calculation.
    /// </summary>
    public Dictionary<VariableStatType, float> varStats = new Dictionary<VariableStatType, float>();

    // A new set of stats keeps the ship's model until the ship calculates its stats again
    public ShipStats(SpaceShip ss)
    {
        // On a ship's first calculation ss.stats is null and modelData stays null here.
        if (ss.stats != null)
            modelData = ss.stats.modelData;
    }

    public void AddVarStat(VariableStatType type, float value)
    {
        // Adds to the stored value, a missing key counting as 0: adding 5 then 3 stores 8.
        varStats[type] = GetVarStatValue(type) + value;
    }

    public float? GetVarStat(VariableStatType type)
    {
        float value;
        // Null tells a stat never set apart from one that sums to 0.
        return varStats.TryGetValue(type, out value) ? value : (float?)null;
    }

    public float GetVarStatValue(VariableStatType type)
    {
        return GetVarStat(type) ?? 0f;
    }

    public void ValidateDroneMods()
    {
        // Code that writes drone modifiers calls this first, since droneMods starts null.
        if (droneMods == null)
            droneMods = new DroneModifiers();
    }

    // The player's leadership lifts the whole crew's efficiency (0.2% per level)
    public void ApplyCharacter()
    {
        // Adds onto any bonus already summed: leadership 50 gives +0.1.
        globalEfficiencyBonus += PChar.leadership * 0.002f;
    }

    // Elite and boss ranks and the game difficulty make NPC ships tougher (the rank and difficulty factors are chosen: no code fixes them)
    public void ApplyAIBonus(AICharacter aiChar)
    {
        // Each rank adds half the base: rank 2 gives 2, difficulty 1 raises that to 3, and
        // difficulty -1 lowers it to 1.6; other difficulties leave it.
        float mod = 1f + aiChar.rank * 0.5f;
        if (GameData.data.difficulty == -1)
            mod *= 0.8f;
        if (GameData.data.difficulty == 1)
            mod *= 1.5f;
        baseHP *= mod;
        baseShield *= mod;
        shieldRecharge *= mod;
        // Crit chance rises by a flat 5 per rank and does not take the factor.
        weaponCritBonus += aiChar.rank * 5;
    }

    // Only called while the ship has flux charges
    public TDamage ApplyFluxCriticalBonuses(TDamage tDmg)
    {
        // Adds onto the crit values already in the damage given and returns it.
        tDmg.critChance += flux_critChanceBonus;
        tDmg.critDmgBonus += flux_critDamageBonus;
        return tDmg;
    }

    string Line(string label, string value)
    {
        // Starts a new line with the label in medium grey and the value in bold; callers close and
        // reopen <b> inside the value to add plain text such as per-second units.
        return ColorSys.mediumGray + "\n" + label + ": </color><b>" + value + "</b>";
    }

    public string GetStats(SpaceShip ss)
    {
        string s = "<size=14>" + modelData.GetModelNameModified(1) + "</size>\n\n" + ss.GetShipBaseStats();
        s += Line(Lang.Get(0, 365), ss.TotalArmor.ToString());
        // Current over base energy, then the balance per second, signed + when not negative, e.g.
        // 80 / 120 (+2.5 /s).
        s += Line(Lang.Get(5, 145), currEnergy.ToString("0") + " / " + baseEnergy.ToString("0") + "</b> (" + ColorSys.infoText3 + "<b>"
            + (ss.EnergyBalance() >= 0 ? "+" : "") + ss.EnergyBalance().ToString("0.#") + "</b> " + Lang.perSec + "</color>)<b>");
        s += Line(Lang.Get(5, 108), mass.ToString("0"));
        s += "\n" + Line(Lang.Get(5, 9), maxSpeed.ToString("0.#"));
        s += Line(Lang.Get(5, 8), acceleration.ToString("0.#") + "</b> " + Lang.perSec + "<b>");
        s += Line(Lang.Get(5, 10), turnSpeed.ToString("0.#"));
        s += Line(Lang.Get(5, 11), strafeSpeed.ToString("0.#") + "</b> " + Lang.perSec + "<b>");
        // Stored as a fraction and shown as a percentage: 0.25 shows +25%. Hidden at 0.
        if (speedBoost > 0)
            s += Line(Lang.Get(5, 17), "+" + (speedBoost * 100f).ToString("0") + "%");
        s += "\n" + Line(Lang.Get(5, 118), weaponCooling.ToString("0.#") + "</b> " + Lang.perSec + "<b>");
        s += Line(Lang.Get(5, 12), scannerPower.ToString());
        // A fraction shown as a percentage: 0.8 shows 80%.
        s += Line(Lang.Get(5, 256), (sensorPower * 100f).ToString("0") + "%");
        if (warpDistance > 0)
            s += Line(Lang.Get(5, 18), warpDistance.ToString("0.#"));
        // Cargo space comes from the ship's cargo system, not from these stats.
        s += Line(Lang.Get(5, 115), ss.cs.cargoSpace.ToString());
        return s;
    }
}
