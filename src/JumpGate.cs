/*
 * Stores a jump gate's map position, rotation, discovered flag and the index of the sector it
 * leads to; the rotation is a random whole degree from 1 to 359.
 */
using UnityEngine;

[System.Serializable]
public class JumpGate
{
    public int x, y;
    public float yRotation;
    public bool discovered;
    public int connectedSector;
    [System.NonSerialized]
    public JumpGateControl jumpGateControl;

    public JumpGate(Coordenates crd, int sectorIndex)
    {
        this.x = crd.x;
        this.y = crd.y;
        this.connectedSector = sectorIndex;

        yRotation = Random.Range(1, 360);
    }
}
