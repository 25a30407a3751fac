/*
 * Pairs a weapon type with a damage bonus. GetTempDmgBonus adds up every matching entry and gives
 * 0 for a null or empty list.
 */
using System.Collections.Generic;

//Damage bonus for one WeaponType (0 == all weapons)
[System.Serializable]
public class TempDmgBonus
{
    public int weaponType;
    public float bonus;

    public TempDmgBonus(int weaponType, float bonus)
    {
        this.weaponType = weaponType;
        this.bonus = bonus;
    }

    public static float GetTempDmgBonus(int weaponType, List<TempDmgBonus> list)
    {
        // For example, entries {0: 0.1, 2: 0.2, 3: 0.5} give 0.3 for type 2.
        float total = 0;
        if (list != null)
            for (int i = 0; i < list.Count; i++)
                if (list[i].weaponType == 0 || list[i].weaponType == weaponType)
                    total += list[i].bonus;
        return total;
    }
}
