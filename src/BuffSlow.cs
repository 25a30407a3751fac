/*
 * Brakes the target each physics step while active, pushing against its velocity direction with
 * constant slowForce.
 */
using UnityEngine;

public class BuffSlow : BuffBase
{
    public float slowForce;

    Rigidbody targetRb;

    protected override void Setup()
    {
        base.Setup();

        targetRb = targetEntity.GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (active)
        {
            Vector3 vel = targetRb.velocity.normalized;
            targetRb.AddForce(-vel * slowForce, ForceMode.Force);
        }
    }
}
