/*
 * Turns one cell of a 3×3 grid into a piece's offset, size and rotation.
 */
using UnityEngine;

[System.Serializable]
public class BigAsteroidPart
{
    public int type;
    public int x;
    public int y;

    public float sizeX;
    public float sizeZ;
    public float yRotation;


    public BigAsteroidPart(Coordenates crds)
    {
        // Cells 0 to 2 become -1 to 1, and each step is then 40 m.
        x = crds.x - 1;
        y = crds.y - 1;

        type = Random.Range(0, 3);

        sizeX = Random.Range(0.8f, 1f);
        sizeZ = Random.Range(0.8f, 1f);
        yRotation = Random.Range(1, 360);
        
        //Each part takes 40 meters
        x *= 40;
        y *= 40;

        // Edge-middle cells sit 1.5 times farther out: cell (1,0) gives y = -60, while the corner
        // (0,0) stays at (-40,-40).
        if(crds.x == 1 && crds.y != 1)
        {
            y = (int)(y * 1.5f);
        }

        if (crds.y == 1 && crds.x != 1)
        {
            x = (int)(x * 1.5f);
        }
    }

}
