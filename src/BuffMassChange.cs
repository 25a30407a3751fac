using UnityEngine;

public class BuffMassChange : BuffBase
{
    public float massMod = 1;

    float modAmount;

    protected override void Setup()
    {
        base.Setup();

        // Mass mod is calculated as a part of the original mass (+50% for example)
        modAmount = targetEntity.GetComponent<Rigidbody>().mass * massMod;
    }

    protected override void Begin()
    {
        // modAmount is fixed at Setup, so End removes exactly what was added. Example: mass 50 and
        // massMod 0.5 add 25, and 2500 on stats.
        targetEntity.GetComponent<Rigidbody>().mass += modAmount;
        targetSS.stats.mass += modAmount * 100; // Interface values go to 100+
    }

    protected override void End()
    {
        targetEntity.GetComponent<Rigidbody>().mass -= modAmount;
        targetSS.stats.mass -= modAmount * 100; // Interface values go to 100+
    }
}
