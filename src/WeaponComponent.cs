/*
 * Defines a weapon component asset that holds its combat, booster, ammo, visual and crafting data,
 * plus a serializable set of crafting bonuses that builds a rich-text summary. The Space property
 * halves a booster's space when PChar.Char.SK[35] equals 1. CraftingBonuses starts with neutral
 * values and switches to fixed workshop values when it is constructed with true.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Input = UnityEngine.Input;


#region Database classes

[CreateAssetMenu(menuName = "Objects/Weapon Component")]
public class WeaponComponent : ScriptableObject
{
    [HideInInspector] public int id;
    [HideInInspector] public string componentName;
    public string refComponentName;
    public WeaponType type;
    public float damage = 10f;
    public float damageMod = 1f;
    public float crit = 5f;
    public float rateOfFire = 1f;
    public int speed = 60;
    public float boosterSpeedMod = 1f;
    public int range = 60;
    public float boosterRangeMod = 1f;
    public float energyCostMod = 1f;
    public float heatGenMod = 1f;
    public DamageType damageType = DamageType.Normal;
    public float aoe;
    public float armorPen;
    public bool massKiller;
    public float chargeTime;
    public float chargedFireTime;
    public float space = 1f;
    [Tooltip("0 == No booster. 1 to X = boosters must be used with other components")]
    public int isBooster;
    public float Space
    {
        get
        {
            // Non-booster components (isBooster 0) report their raw space whatever the skill flag
            // holds.
            if(isBooster == 0)
                return space;
            else
            {
                // For boosters, a space of 1 becomes 0.5 when SK[35] is 1.
                if(PChar.Char.SK[35] == 1)
                    return space/2;
                else
                    return space;
            }
                
        }
    }
    [Tooltip("How many targets it can pierce?")]
    public int piercing;
    public bool explodeOnMaxRange;
    public Sprite sprite;
    public WeaponModifier defaultModification;
    public byte techLevel = 1;
    public TAmmo ammo;
    [HideInInspector] public string description;
    //NAmmo data
    public string defaultProjectileName = "Bullet";
    public string defaultBeamName = "1.BlueLaserBeam";
    public string defaultAudioName = "shot_1";
    //Crafting
    public List<CraftMaterial> craftMaterials;
}

[System.Serializable]
public class CraftingBonuses
{
    public float damageMod = 1f;
    public int critBonus;
    public float rateOfFireMod;

    /// <summary>
    /// With false, damageMod stays 1 while critBonus and rateOfFireMod stay 0, so GetStr adds only
    /// the header.
    /// </summary>
    public CraftingBonuses(bool isWorkshop)
    {
        if (isWorkshop)
        {
            damageMod = 1.2f;
            critBonus = 5;
            rateOfFireMod = 1.1f;
        }
    }

    public string GetStr()
    {
        string str = "<b>"+Lang.Get(5, 367)+"</b>\n";
        // Shows damageMod as a percent change, so 1.2 gives "+20%".
        if(damageMod != 1f)
            str += ColorSys.gray + "\n" + Lang.Get(5,138) + ": </color><b><size=14>" + (damageMod > 1f ? "+" : "") + ColorSys.damageText + ((damageMod-1f)*100).ToString("0.#")+"%</color></size></b>";
        if (critBonus != 0f)
            str += ColorSys.gray + "\n" + Lang.Get(5, 140) + ": </color><b>" + (critBonus > 0 ? "+" : "") + (critBonus) + "%</b>";
        // Shows the reciprocal of rateOfFireMod, so 1.1 displays as 0.91. The zero check keeps the
        // division from running on the default value.
        if (rateOfFireMod != 0f)
            str += ColorSys.gray + "\n" + Lang.Get(5, 142) + ": </color><b>" + (1f/rateOfFireMod).ToString("0.##") + " " + Lang.Get(5, 147) + "</b>";

        return str; 
    }
}
#endregion
