/*
 * Calls End on the buff controller once timeLimit seconds have passed since Begin reset the
 * countdown.
 */
using UnityEngine;

public class BuffTimeLimit : BuffBase
{
    public float timeLimit;

    float count;

    void Update()
    {
        count -= Time.deltaTime;
        if (count <= 0)
        {
            buffControl.End();
        }
    }

    protected override void Begin()
    {
        base.Begin();

        count = timeLimit;
    }
}
