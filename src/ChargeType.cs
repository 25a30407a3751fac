/// <summary>
/// Offers a single charge type, Flux, with the value 0.
/// </summary>
public enum ChargeType
{
    Flux
}
