/*
 * Picks a debris prefab index: 10 to 19 for big parts, otherwise 0 to 9.
 */
using UnityEngine;

[System.Serializable]
public class BackgroundDebrisFieldPart
{
    public int type;

    public BackgroundDebrisFieldPart(int width, int howDeep, bool bigPart)
    {
        type = bigPart ? Random.Range(10, 20) : Random.Range(0, 10);
    }
}
