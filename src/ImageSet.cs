/*
 * Serializable background set: five texture slots by default and one reflection cubemap.
 */
using UnityEngine;

[System.Serializable]
public class ImageSet
{
    public Texture[] images = new Texture[5];
    public Cubemap reflectionProbe;
}
