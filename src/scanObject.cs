/*
 * Tracks a scanned transform, with a countdown starting at ScanSystem.timeToExpire (2).
 */
using UnityEngine;

[System.Serializable]
public class ScanObject
{
    public Transform trans;
    public int expireCount;

    public ScanObject (Transform trans)
    {
        this.trans = trans;
        this.expireCount = ScanSystem.timeToExpire;
    }
}
