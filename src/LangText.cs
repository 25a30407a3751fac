/*
 * Sets a Text to a localized Lang string plus a suffix and registers each instance in a static
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LangText : MonoBehaviour {

	public int textSection;
	public int textCode;
    public string complement = "";

    public static List<LangText> objects;
    
    void Awake() {
		Refresh();

        if (objects == null) {
            objects = new List<LangText>();
        }
        objects.Add(this);
	}

    public void Refresh() {
        transform.GetComponent<Text>().text = Lang.Get(textSection, textCode) + complement;
    }

    /// <summary>
    /// Removes destroyed entries, which Unity compares equal to null, stepping the index back after
    /// each removal so no entry is skipped.
    /// </summary>
    public static void CleanTextBuffer() {
        if (objects != null) {
            for (int i = 0; i < objects.Count; i++) {
                if (objects[i] == null) {
                    objects.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
