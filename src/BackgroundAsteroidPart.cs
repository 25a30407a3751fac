/*
 * Holds one random background asteroid piece: a prefab index from 0 to 2, a scale, and a position.
 */
using UnityEngine;

[System.Serializable]
public class BackgroundAsteroidPart
{
    public int type;
    public float size;

    public float x;
    public float y;
    public float z;

    public BackgroundAsteroidPart(int distance, int howDeep)
    {
        type = Random.Range(0, 3);

        size = Random.Range(0.1f, 1f);
        
        //Random position
        Vector3 pos = Random.insideUnitSphere * distance;
        x = pos.x;

        // The int overload excludes 1, so the height runs from howDeep to 0.
        y = Random.Range(howDeep, 1);

        z = pos.z;
    }
}
