/*
 * Pairs a drifting object with the space it takes and its area while towed; the constructor only
 * stores the three values.
 */
using UnityEngine;

[System.Serializable]
public class TowedObject
{
    public DriftingObject driftingObject;
    public float spaceOccupied;
    public float area;

    public TowedObject(DriftingObject driftingObject, float spaceOccupied, float area)
    {
        this.driftingObject = driftingObject;
        this.spaceOccupied = spaceOccupied;
        this.area = area;
    }
}
