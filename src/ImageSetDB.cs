/*
 * Builds a static list of background image sets from the predefinitions asset on first use. It
 * serves textures and reflection cubemaps by set index. ValidateDB fills the list only while it is
 * null. ClearDB rebuilds the list and resets Background.proxImageSetIndex to 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImageSetDB
{
    public static List<ImageSet> imageSets;

    public static Texture GetImage(int setIndex, int imageIndex)
    {
        ValidateDB();
        if (setIndex < imageSets.Count)
        {
            // An image index past the set's array falls back to slot 0, so index 7 in a five-slot
            // set returns images[0].
            if (imageIndex < imageSets[setIndex].images.Length) return imageSets[setIndex].images[imageIndex];
            else return imageSets[setIndex].images[0];
        }
        Debug.Log("ERROR trying to find Texture in ImageSets");
        return null;
    }

    public static Cubemap GetReflectionProbe(int setIndex)
    {
        ValidateDB();
        return imageSets[setIndex].reflectionProbe;
    }

    public static void ValidateDB()
    {
        if (imageSets == null)
        {
            imageSets = new List<ImageSet>();
            LoadDB();
        }
    }

    public static void ClearDB()
    {
        imageSets = new List<ImageSet>();
        Background.proxImageSetIndex = 0;
        LoadDB();
    }

    private static void LoadDB()
    {
        //Predef
        foreach (ImageSet img in GameManager.predefinitions.bgImageSets)
            imageSets.Add(img);
    }
}
