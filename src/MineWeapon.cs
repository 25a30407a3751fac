/*
 * Declares a weapon type that adds nothing to the base Weapon.
 */
using UnityEngine;

public class MineWeapon : Weapon
{
}
