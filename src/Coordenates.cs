/*
 * Holds an integer grid position; AsVector3 places y on the z axis, so (3, 7) becomes (3, 0, 7).
 */
using UnityEngine;

[System.Serializable()]
public class Coordenates
{
    public int x, y;
    public bool important;

    public Coordenates(int newX, int newY)
    {
        important = false;
        x = newX;
        y = newY;
    }

    public Coordenates(Vector2 vec2)
    {
        important = false;
        // Casting truncates toward zero, so (-1.5, 2.7) becomes (-1, 2).
        x = (int)vec2.x;
        y = (int)vec2.y;
    }

    public Vector2 AsVector2 => new Vector2(x, y);
    public Vector3 AsVector3 => new Vector3(x, 0, y);
}
