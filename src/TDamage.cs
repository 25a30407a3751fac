//Damage packet of a shot, copied per shot (Weapon.tempTDmg) and changed on the copy
[System.Serializable]
public struct TDamage
{
    /// <summary>
    /// A neutral packet. critDmgBonus 1 leaves damage unchanged even on a critical hit, and there
    /// is no armor penetration.
    /// </summary>
    public static TDamage baseNone = new TDamage(0, 1, 0, false, false);

    public float critChance;        // % chance
    public float critDmgBonus;      // damage multiplier of a critical hit
    /// <summary>
    /// 0 ignores no armor, 1 ignores all of it.
    /// </summary>
    public float armorPen;          // 0..1 of armor ignored
    public bool massKiller;
    public bool pointDefense;

    public TDamage(float critChance, float critDmgBonus, float armorPen, bool massKiller, bool pointDefense)
    {
        this.critChance = critChance;
        this.critDmgBonus = critDmgBonus;
        this.armorPen = armorPen;
        this.massKiller = massKiller;
        this.pointDefense = pointDefense;
    }
}
