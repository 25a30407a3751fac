/*
 * Builds a rich-text list of names in five tiers and writes it into a UI Text once at Start. In
 * the editor it can also log a BBCode-style copy of the same lists. Start gives each tier a font
 * size, a tier color string from ColorSys and a bold heading in the hex of the color field.
 * PrintPatreons walks the same five arrays with forum tags instead. The first two tiers put one
 * name per line, the last three join names with commas, and an empty tier shows a single dash.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatreonControl : MonoBehaviour
{
    /// <summary>
    /// Only takes effect inside the editor, because Start also checks Application.isEditor.
    /// </summary>
    public bool printAtStart;
    public Text mainText;
    public string[] commanders, captains, aces, pilots, rookies;
    public Color color;

    void Start()
    {
        // With no target Text it logs and returns before reading any array, so nothing is built or
        // printed.
        if (mainText == null)
        {
            Debug.Log("ERROR: mainText not Set.");
            return;
        }

        string str = "";
        // Hex of the color without alpha, for example pure red gives "<color=#FF0000>". It only
        // wraps each heading and is closed right after it.
        string colStr = "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">";
        // The tier color string opens before the heading's color tag, so the "</color>" added
        // after the names closes it.
        str += "<size=16>" + ColorSys.rarity5 + colStr + "<b>Commanders</b></color>";
        for (int i = 0; i < commanders.Length; i++)
            str += "\n" + commanders[i];
        if (commanders.Length == 0) str += "\n-";
        str += "</color></size>";
        str += "\n\n";

        str += "<size=15>" + ColorSys.rarity4 + colStr + "<b>Captains</b></color>";
        for (int i = 0; i < captains.Length; i++)
            str += "\n" + captains[i];
        if (captains.Length == 0) str += "\n-";
        str += "</color></size>";
        str += "\n\n";

        str += "<size=13>" + ColorSys.rarity3 + colStr + "<b>Aces</b></color>";
        for (int i = 0; i < aces.Length; i++)
            str += (i == 0 ? "\n" : ", ") + aces[i];
        if (aces.Length == 0) str += "\n-";
        str += "</color></size>";
        str += "\n\n";

        str += "<size=12>";
        // Here the heading comes before the tier color, so the heading's tag closes first and the
        // tier color covers only the names. The later "</color>" still balances it.
        str += colStr + "<b>Pilots</b></color>";
        str += ColorSys.rarity2;
        for (int i = 0; i < pilots.Length; i++)
            str += (i == 0 ? "\n" : ", ") + pilots[i];
        if (pilots.Length == 0) str += "\n-";
        str += "</color></size>";
        str += "\n\n";

        str += "<size=12>";
        str += colStr + "<b>Rookies</b></color>";
        str += ColorSys.rarity1;
        for (int i = 0; i < rookies.Length; i++)
            str += (i == 0 ? "\n" : ", ") + rookies[i];
        if (rookies.Length == 0) str += "\n-";
        str += "</color></size>";
        mainText.text = str;

        // Logging runs after the Text is filled, so a failure in it cannot leave the label empty.
        if (printAtStart && Application.isEditor) PrintPatreons();
    }

    /// <summary>
    /// Same tier order and empty-dash rule as Start, with [h3] headings for the top two tiers and
    /// [b] for the rest. Nothing is returned: the string only goes to the log.
    /// </summary>
    void PrintPatreons()
    {
        string postStr = string.Empty;
        postStr += "[h3]Commanders:[/h3]";
        for (int i = 0; i < commanders.Length; i++)
            postStr += "\n" + commanders[i];
        if (commanders.Length == 0) postStr += "\n-";
        postStr += "\n\n";
        
        postStr += "[h3]Captains:[/h3]";
        for (int i = 0; i < captains.Length; i++)
            postStr += "\n" + captains[i];
        if (captains.Length == 0) postStr += "\n-";
        postStr += "\n\n";

        postStr += "[b]Aces:[/b]";
        for (int i = 0; i < aces.Length; i++)
            postStr += (i == 0 ? "\n" : ", ") + aces[i];
        if (aces.Length == 0) postStr += "\n-";
        postStr += "\n\n";
       
        postStr += "[b]Pilots:[/b]";
        for (int i = 0; i < pilots.Length; i++)
            postStr += (i == 0 ? "\n" : ", ") + pilots[i];
        if (pilots.Length == 0) postStr += "\n-";
        postStr += "\n\n";
       
        postStr += "[b]Rookies:[/b]";
        for (int i = 0; i < rookies.Length; i++)
            postStr += (i == 0 ? "\n" : ", ") + rookies[i];
        if (rookies.Length == 0) postStr += "\n-";
        postStr += "\n\n\n";

        Debug.Log(postStr);
    }

}
