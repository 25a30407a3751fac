/*
 * Swings this object back and forth around its local Y axis, within a band centred on the yaw it
 * had at Awake. Awake records that base yaw and half the band width, and picks the first
 * direction. Update turns at a fixed speed, snaps back to the edge when it passes one, reverses,
 * and then pauses for a random time before moving again.
 */
using System;
using UnityEngine;

public class BackAndForthRotation : MonoBehaviour
{
    private void Awake()
    {
        // The band is split evenly around the start yaw; for example, degreesLimit 5 allows 2.5
        // degrees either way.
        this.archLimit = this.degreesLimit / 2f;
        this.baseDegree = base.transform.localEulerAngles.y;
        this.side = 1f;
        // Random.Range with int arguments excludes the upper bound, so this gives 0 or 1, which is
        // a coin flip for starting in the negative direction.
        if (this.randomizeSideAtStart && UnityEngine.Random.Range(0, 2) == 0)
        {
            this.side = -1f;
        }
    }

    private void Update()
    {
        // While a pause is counting down, no rotation happens at all.
        if (this.standbyCount > 0f)
        {
            this.standbyCount -= Time.deltaTime;
            return;
        }
        base.transform.Rotate(0f, this.side * this.rotateSpeed * Time.deltaTime, 0f);
        // localEulerAngles.y is read back in the 0 to 360 range, so the offset is folded into a
        // signed value. For example, base 0 and y 358 gives 358, which becomes -2.
        float num = base.transform.localEulerAngles.y - this.baseDegree;
        if (num > 180f)
        {
            num -= 360f;
        }
        // For example, with base 10 and archLimit 2.5, a yaw of 7.4 gives an offset of -2.6. The
        // yaw snaps to 7.5, the direction turns positive, and a pause of 0 to standByMaxTime
        // seconds starts.
        if (num < -this.archLimit)
        {
            base.transform.localEulerAngles = new Vector3(0f, -this.archLimit + this.baseDegree, 0f);
            this.side = 1f;
            this.standbyCount = UnityEngine.Random.Range(0f, this.standByMaxTime);
        }
        if (num > this.archLimit)
        {
            base.transform.localEulerAngles = new Vector3(0f, this.archLimit + this.baseDegree, 0f);
            this.side = -1f;
            this.standbyCount = UnityEngine.Random.Range(0f, this.standByMaxTime);
        }
    }

    public float degreesLimit = 5f;

    public float rotateSpeed = 5f;

    public float standByMaxTime = 3f;

    public bool randomizeSideAtStart = true;

    private float baseDegree;

    private float archLimit;

    private float side = 1f;

    private float standbyCount;
}
