/*
 * Holds the bonuses a turret adds to the weapons mounted on it and applies them to range,
 * projectile speed and damage. The flat and percentage bonuses are scaled by a booster factor that
 * the caller passes. GetString walks the fields in a fixed order and emits one rich-text line for
 * each non-zero field. Line pads the first imgSpaceCount of those lines so they sit beside the
 * turret image.
 */
using System.Collections.Generic;
using UnityEngine;

//Modifiers a weapon turret (and its gunner's bonuses) gives to the weapons mounted on it
[System.Serializable]
public class WeaponStatsModifier
{
    public int rangeBonus;
    public float rangeBonusPerc;
    public int projectileSpeedBonus;
    public float criticalChanceBonus;
    public float criticalDamageBonus;
    public float armorPenBonus;
    public bool massKiller;
    public bool autoTargeting;
    public float weaponHeatMod;
    public int heatCapBonus;
    public float heatCapMod;
    public float proximityDmgMod;
    public float aoeBonus;
    public int explodeBoostChance;
    public float explodeBoost;
    public int sizeMod;
    [Header("Charged fire")]
    public float chargeTime;
    public float chargedFireTime;
    public float chargedFireCooldown;
    public float fluxDamageMod;
    public bool spinalMounted;
    [HideInInspector]
    public float weaponChargedBaseDamageBoost = 1;
    public List<TempDmgBonus> tempDmgBonus = new List<TempDmgBonus>();

    [System.NonSerialized]
    public int imgSpaceCount;      // Lines of text still beside the turret image
    public string imgSpace { get { return imgSpaceCount > 0 ? "            " : ""; } }

    public WeaponStatsModifier() { }

    /// <summary>
    /// Copies every public field by reflection, imgSpaceCount included, then gives the copy its own
    /// tempDmgBonus list. The TempDmgBonus entries in that list are still the same objects as in
    /// mods.
    /// </summary>
    public WeaponStatsModifier(WeaponStatsModifier mods)
    {
        foreach (System.Reflection.FieldInfo f in typeof(WeaponStatsModifier).GetFields())
            f.SetValue(this, f.GetValue(mods));
        tempDmgBonus = new List<TempDmgBonus>(mods.tempDmgBonus);
    }

    // Flux charges add less to each shot of a bigger weapon
    public static float GetModifiedFluxDamageMod(float fluxDamageMod, float space)
    {
        // A space below 1 counts as 1. For example, 0.4 with a space of 4 gives 0.4 / 2 = 0.2.
        return fluxDamageMod / Mathf.Sqrt(Mathf.Max(space, 1f));
    }

    public int ApplyRangeMod(int range, float boosterRangeMod)
    {
        // The flat bonus is added before the percentage is applied. For example, range 100,
        // rangeBonus 20, rangeBonusPerc 0.1 and a booster of 1 give 120 * 1.1 = 132.
        return Mathf.RoundToInt((range + rangeBonus * boosterRangeMod) * (1f + rangeBonusPerc * boosterRangeMod));
    }

    public int ApplyProjectileSpeedMod(int speed, float boosterSpeedMod)
    {
        // Only the scaled bonus is rounded. For example, a bonus of 5 with a booster of 1.2 adds 6
        // to the base speed.
        return speed + Mathf.RoundToInt(projectileSpeedBonus * boosterSpeedMod);
    }

    public float DamageMod(int weaponType)
    {
        // Bonuses for this type and for all types are added to 1. For example, 0.1 and 0.2 give
        // 1.3.
        return 1f + TempDmgBonus.GetTempDmgBonus(weaponType, tempDmgBonus);
    }

    string Line(string text)
    {
        // The infoText3 colour tag is left open here, and each caller closes it with a </color>
        // inside its text.
        string s = "<size=13>" + imgSpace + ColorSys.infoText3 + text + "</size>\n";
        // Each emitted line uses up one padded line, so only the first imgSpaceCount lines are
        // indented.
        if (imgSpaceCount > 0)
            imgSpaceCount--;
        return s;
    }

    string Value(string label, float value, string format, string unit = "")
    {
        // Only positive values get a plus, since negatives carry their own minus from ToString.
        // The label's </color> closes the colour that Line opened.
        return Line(label + ":</color> <b>" + (value > 0 ? "+" : "") + value.ToString(format) + unit + "</b>");
    }

    public string GetString()
    {
        string s = "";
        for (int i = 0; i < tempDmgBonus.Count; i++)
        {
            // Type 0 takes the all-weapons caption, and any other type takes its name from Lang
            // section 9 at 65 plus the type. The bonus is shown as a whole percent.
            int t = tempDmgBonus[i].weaponType;
            s += Line(Lang.Get(5, 229, t == 0 ? Lang.Get(5, 236) : Lang.Get(9, 65 + t), (tempDmgBonus[i].bonus > 0 ? "+" : "") + (tempDmgBonus[i].bonus * 100f).ToString("0")) + "</color>");
        }
        // The flat and percentage range bonuses share one caption and come out as two separate
        // lines.
        if (rangeBonus != 0) s += Value(Lang.Get(5, 119), rangeBonus, "0");
        if (rangeBonusPerc != 0) s += Value(Lang.Get(5, 119), rangeBonusPerc * 100f, "0", "%");
        if (projectileSpeedBonus != 0) s += Value(Lang.Get(5, 143), projectileSpeedBonus, "0");
        // criticalChanceBonus is shown as stored, while the fraction fields below it are
        // multiplied by 100.
        if (criticalChanceBonus != 0) s += Value(Lang.Get(5, 140), criticalChanceBonus, "0", "%");
        if (criticalDamageBonus != 0) s += Value(Lang.Get(5, 277), criticalDamageBonus * 100f, "0.#", "%");
        if (armorPenBonus != 0) s += Value(Lang.Get(5, 418), armorPenBonus * 100f, "0.#", "%");
        if (weaponHeatMod != 0) s += Value(Lang.Get(5, 278), weaponHeatMod * 100f, "0.#", "%");
        if (heatCapBonus != 0) s += Value(Lang.Get(5, 125), heatCapBonus, "0");
        if (heatCapMod != 0) s += Value(Lang.Get(5, 125), heatCapMod * 100f, "0.#", "%");
        if (proximityDmgMod != 0) s += Line(Lang.Get(0, 422, "</color><b>" + (proximityDmgMod > 0 ? "+" : "") + (proximityDmgMod * 100f).ToString("0") + "%</b>" + ColorSys.infoText3) + "</color>");
        if (aoeBonus != 0) s += Line(Lang.Get(0, 429, "</color><b>" + aoeBonus.ToString("0.#") + "</b>" + ColorSys.infoText3) + "</color>");
        // A chance of 100 or more leaves out the chance text and shows only the boost.
        if (explodeBoost != 0)
            s += Line(Lang.Get(5, 301, explodeBoostChance < 100 ? Lang.Get(5, 300, ColorSys.silver + "<b>" + explodeBoostChance + "%</b></color>") : "", ColorSys.silver + "<b>+" + (explodeBoost * 100f).ToString("0") + "%</b></color>") + "</color>");
        if (massKiller) s += Line(Lang.Get(5, 419) + ": " + Lang.Get(5, 420) + "</color>");
        if (autoTargeting) s += Line(Lang.Get(0, 424, "<b>" + Lang.Get(0, 423) + "</b>") + "</color>");
        return s;
    }
}
