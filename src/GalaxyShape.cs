/// <summary>
/// Offers a single galaxy shape, Sphere, with the value 0.
/// </summary>
public enum GalaxyShape
{
    Sphere = 0
}
