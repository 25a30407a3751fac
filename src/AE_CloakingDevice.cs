
//The buff that cloaks the ship (SpaceShip.RemoveCloak ends it when the ship attacks)
public class AE_CloakingDevice : AE_BuffBased
{
    // The ship's cloakEnergyCostMod changes the energy the cloak drains
    protected override bool AfterInstantiateBuffGO()
    {
        BuffEnergyChange drain = GetCurrBuffGO.GetComponent<BuffEnergyChange>();
        if (drain != null)
            drain.energyChange *= 1f + ss.stats.cloakEnergyCostMod;
        return base.AfterInstantiateBuffGO();
    }

    // The AI cloaks to flee
    public override bool ShouldBeActivated(AIControl aic)
    {
        return aic.Char.currTactic == AICharacter.FLEE && (active || cooldownRemaining <= 0);
    }
}
