/*
 * Asset holding the stat changes one weapon modifier applies, plus rules for combining it:
 * instance limit, exclusive group, forbidden components and a required modifier. Multiplier fields
 * default to 1 and additive ones to 0.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Objects/Weapon Modifier")]
public class WeaponModifier : ScriptableObject
{
    [HideInInspector]
    public int id;
    [HideInInspector]
    public string modifierName;
    public string refModifierName;

    public float damageModAdd;
    /// <summary>
    /// Defaults of 1 are the identity for multiplication, while damageModAdd defaults to 0.
    /// </summary>
    public float damageModMulti = 1;
    public float critMod = 1;
    public float rateOfFireMod = 1;
    public float rangeMod = 1;
    public float speedMod = 1;
    public float spaceMod = 1;
    public float freeBoosterMod = 1;
    public float energyCostMod = 1;
    public float heatGenMod = 1;
    public float ammoCostMod = 1;
    public float materialCostMod = 1;
    public float aoeMod;
    public float armorPen;
    public bool massKiller;

    /// <summary>
    /// Defaults to 1.
    /// </summary>
    public int allowedInstances = 1;
    public float sizeMod = 1;

    public float chargeTime;

    public float chargedFireTime;
    public float chargedFireCooldown;
    public float fluxDamageMod;

    public sbyte burst;

    public byte techLevel = 1;
    public float valueCost;

    public int exclusiveGroup;

    public bool canHitProjectiles;
    public bool timedFuse;
    public bool autoTargeting;

    /// <summary>
    /// Holds WeaponType values, and requiredModifier points to another modifier asset.
    /// </summary>
    public List<WeaponType> forbiddenComponents;
    public WeaponModifier requiredModifier;

    public Sprite sprite;

    [HideInInspector]
    public string description;
}
