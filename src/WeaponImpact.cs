//How a hit shows: mode = FX (0 single hit, 1 big hit, 2 beam, 3 repair, 4 huge beam; Entity.ShowFX), textMode = 1 floating text, 2 persistent text
[System.Serializable]
public struct WeaponImpact
{
    /// <summary>
    /// Default impact: single-hit FX with floating text.
    /// </summary>
    public static WeaponImpact normal = new WeaponImpact(0, 1);

    public int mode;
    public int textMode;

    public WeaponImpact(int mode, int textMode)
    {
        this.mode = mode;
        this.textMode = textMode;
    }

    /// <summary>
    /// Size feeds mode and type feeds textMode, hence the swapped argument order.
    /// </summary>
    public WeaponImpact(WeaponImpactType type, WeaponImpactSize size) : this((int)size, (int)type) { }
}
