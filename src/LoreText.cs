/*
 * Shows the localized lore entry at textIndex once, on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoreText : MonoBehaviour {

	public int textIndex;
	
    void Start() {
        GetComponent<Text>().text = Lang.GetLore(textIndex);
    }
}
