/*
 * Terminates the buff, raising its end event, when owner and target are more than maxDistance
 * apart, checked on a 0.2 second timer.
 */
using UnityEngine;

public class BuffDistanceLimit : BuffBase
{
    public float maxDistance = 100;

    float count;

    void Update()
    {
        count -= Time.deltaTime;
        if (count <= 0)
        {
            if (Vector3.Distance(ownerTrans.position, targetEntity.transform.position) > maxDistance)
            {
                buffControl.Terminate(true);
            }

            // Check only 5x each second
            count = 0.2f;
        }
    }
}
