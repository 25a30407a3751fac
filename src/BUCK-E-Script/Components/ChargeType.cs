public enum ChargeType
{
    Flux
}
