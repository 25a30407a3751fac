/*
 * Passes this swatch's Image color to the galaxy map for sector notes.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconColorSelect : MonoBehaviour {

    public GalaxyMap galaxyMap;

    public void Click() {
        Color color = GetComponent<Image>().color;
        galaxyMap.SetSectorNoteColor(color);
    }
}
