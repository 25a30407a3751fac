using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Setup needs a child named "Surround" to show and hide.
/// </summary>
public class BuffDamageBarrier : BuffBase
{
    public float barrierPower;

    GameObject effectGO;

    protected override void Setup()
    {
        base.Setup();

        // Get the barrier sphere so it can be shown and hidden
        effectGO = transform.Find("Surround").gameObject;
    }

    protected override void Begin()
    {
        base.Begin();

        // End removes the same barrierPower, so the value must not change while the buff is
        // active.
        targetSS.damageBarrier.Add(barrierPower);

        // Enable the visual component of the sphere
        effectGO.SetActive(true);
    }

    protected override void End()
    {
        base.End();

        targetSS.damageBarrier.Remove(barrierPower);

        // Disable the visual component of the sphere
        effectGO.SetActive(false);
    }
}
