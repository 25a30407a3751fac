// AsteroidData.type
public static class TAsteroid
{
    /// <summary>
    /// Only these three asteroid type codes, 0 to 2, are named.
    /// </summary>
    public const int typeRegular = 0;
    public const int typeMineral = 1;
    public const int typeMetallic = 2;
}
