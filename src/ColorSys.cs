/*
 * Holds the game's palette, set in the inspector on one scene object, and republishes it through
 * static fields so any script can read colors without a reference. Awake copies the inspector
 * colors into static Color fields and turns them into opening rich-text color tags, which UI code
 * puts in front of text and closes with </color>. Two static helpers derive a hue-swapped color
 * and a tag chosen from a crew efficiency value. TColor is a separate serializable record holding
 * a random color, an ambient level and a sun size, with getters that present it with different
 * alpha, saturation and scale.
 */
using UnityEngine;

public class ColorSys : MonoBehaviour
{
    public Color colorWhite = Color.white;
    public Color colorSilver = Color.gray;
    public Color colorGray = Color.gray;
    public Color colorMediumGray = Color.gray;
    public Color colorDarkGray = Color.gray;
    public Color colorRarity0;
    public Color colorRarity1;
    public Color colorRarity2;
    public Color colorRarity3;
    public Color colorRarity4;
    public Color colorRarity5;
    public Color colorCyan;
    public Color colorMoney1;
    public Color colorMoney2;
    public Color colorInfoText;
    public Color colorInfoText2;
    public Color colorInfoText3;
    public Color colorInfoText4;
    public Color colorDamageText;
    public Color colorInfoPositive;
    public Color colorInfoPositive2;
    public Color colorInfoNegative;
    public Color colorInfoNegative2;
    public Color colorNeutral;
    public Color colorTutorial1;
    public Color colorTutorial2;
    public Color colorQuestAction;
    public Color colorQuestRobot;
    public Color colorReputation;
    public Color colorTooltipBar;
    /// <summary>
    /// These tag strings stay null until Awake runs, so code that reads them earlier concatenates
    /// nothing.
    /// </summary>
    public static string white;
    public static string silver;
    public static string gray;
    public static string mediumGray;
    public static string darkGray;
    public static string rarity0;
    public static string rarity1;
    public static string rarity2;
    public static string rarity3;
    public static string rarity4;
    public static string rarity5;
    public static string cyan;
    public static string money1;
    public static string money2;
    [Tooltip("Green")]
    public static string infoText;
    [Tooltip("Yellow")]
    public static string infoText2;
    [Tooltip("Light blue")]
    public static string infoText3;
    [Tooltip("Mid blue")]
    public static string infoText4;
    public static string damageText;
    public static string infoPos;
    public static string infoPos2;
    public static string infoNeg;
    public static string infoNeg2;
    public static string neutral;
    public static string tutorial1;
    public static string tutorial2;
    public static string questAction;
    public static string questRobot;
    public static string reputation;
    public static string tooltipBar;
    public static Color colWhite;
    public static Color colSilver;
    public static Color colGray;
    public static Color colDarkGray;
    public static Color colInfoPos;
    public static Color colInfoPos2;
    public static Color colInfoNeg;
    public static Color colInfoNeg2;
    public static Color colNeutral;
    public static Color colInfoText;
    public static Color colInfoText2;
    public static Color colInfoText3;
    public static Color colInfoText4;
    /// <summary>
    /// Awake shares these same array objects through the static fields below, so a change to an
    /// element after Awake is seen through both.
    /// </summary>
    public Color[] itemRarityFrame = new Color[6];
    public Color[] shieldFXColor = new Color[2];
    public Color colPlanetLightsColor = Color.yellow;
    public Color colPlanetVulcanicColor = Color.red;
    public static Color[] colItemRarityFrame;
    public static Color[] colShieldFX;
    public static Color planetLightsColor;
    public static Color planetVulcanicColor;

    /// <summary>
    /// Statics are filled only here; if several ColorSys instances exist, whichever wakes last sets
    /// every static.
    /// </summary>
    private void Awake()
    {
        colWhite = this.colorWhite;
        colSilver = this.colorSilver;
        colGray = this.colorGray;
        colDarkGray = this.colorDarkGray;
        colInfoPos = this.colorInfoPositive;
        colInfoPos2 = this.colorInfoPositive2;
        colInfoNeg = this.colorInfoNegative;
        colInfoNeg2 = this.colorInfoNegative2;
        colInfoText = this.colorInfoText;
        colInfoText2 = this.colorInfoText2;
        colInfoText3 = this.colorInfoText3;
        colInfoText4 = this.colorInfoText4;
        colNeutral = this.colorNeutral;
        colItemRarityFrame = this.itemRarityFrame;
        colShieldFX = this.shieldFXColor;
        planetLightsColor = this.colPlanetLightsColor;
        planetVulcanicColor = this.colPlanetVulcanicColor;
        // ToHtmlStringRGB drops alpha, so each tag is "<color=#RRGGBB>" with six hex digits, and
        // an inspector color's alpha has no effect on tagged text.
        ColorSys.white = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorWhite) + ">";
        ColorSys.silver = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorSilver) + ">";
        ColorSys.gray = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorGray) + ">";
        ColorSys.mediumGray = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorMediumGray) + ">";
        ColorSys.darkGray = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorDarkGray) + ">";
        ColorSys.rarity0 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorRarity0) + ">";
        ColorSys.rarity1 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorRarity1) + ">";
        ColorSys.rarity2 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorRarity2) + ">";
        ColorSys.rarity3 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorRarity3) + ">";
        ColorSys.rarity4 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorRarity4) + ">";
        ColorSys.rarity5 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorRarity5) + ">";
        ColorSys.cyan = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorCyan) + ">";
        ColorSys.money1 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorMoney1) + ">";
        ColorSys.money2 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorMoney2) + ">";
        ColorSys.infoText = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorInfoText) + ">";
        ColorSys.infoText2 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorInfoText2) + ">";
        ColorSys.infoText3 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorInfoText3) + ">";
        ColorSys.infoText4 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorInfoText4) + ">";
        ColorSys.damageText = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorDamageText) + ">";
        ColorSys.infoPos = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorInfoPositive) + ">";
        ColorSys.infoPos2 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorInfoPositive2) + ">";
        ColorSys.infoNeg = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorInfoNegative) + ">";
        ColorSys.infoNeg2 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorInfoNegative2) + ">";
        ColorSys.neutral = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorNeutral) + ">";
        ColorSys.tutorial1 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorTutorial1) + ">";
        ColorSys.tutorial2 = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorTutorial2) + ">";
        ColorSys.questAction = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorQuestAction) + ">";
        ColorSys.questRobot = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorQuestRobot) + ">";
        ColorSys.reputation = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorReputation) + ">";
        ColorSys.tooltipBar = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorTooltipBar) + ">";
    }

    /// <summary>
    /// Replaces only the hue. The color is split into HSV, its hue is swapped for the given value
    /// in 0 to 1, and saturation and brightness are kept. Alpha is restored from the input because
    /// HSVToRGB yields an opaque color. Example: (1, 0, 0, 0.5) with hue 1/3 becomes (0, 1, 0,
    /// 0.5).
    /// </summary>
    public static Color GetColorWithHueChange(Color baseColor, float hue)
    {
        float num2;
        Color.RGBToHSV(baseColor, out float num, out float num3, out float num4);
        num = hue;
        Color color = Color.HSVToRGB(num, num3, num4);
        num2 = baseColor.a;
        color.a = num2;
        return color;
    }

    /// <summary>
    /// Maps an efficiency value to a tag: below 50 is negative, 50 to 97 neutral, 98 to 102 silver,
    /// and above 103 positive. Exactly 103 matches none of the four branches and reaches the final
    /// return, so it is also silver.
    /// </summary>
    public static string GetCrewEfficiencyColor(int value)
    {
        if (value < 50)
        {
            return ColorSys.infoNeg;
        }
        if (value >= 50 && value < 98)
        {
            return ColorSys.neutral;
        }
        if (value >= 98 && value < 103)
        {
            return ColorSys.silver;
        }
        if (value > 103)
        {
            return ColorSys.infoPos;
        }
        return ColorSys.silver;
    }
}

/// <summary>
/// Serializable so it can be stored inside other inspector data; r, g and b can exceed 1 because
/// NewColor draws up to 1.4.
/// </summary>
[System.Serializable]
public class TColor
{
    public float r = 1f;
    public float g = 1f;
    public float b = 1f;
    public float a = 1f;
    [Tooltip("0.2 to 1")]
    public float sunSize = 1f;

    /// <summary>
    /// Rolls a random color and repeats the whole roll until at least one channel reaches
    /// minBrightness. Channels are drawn from minBrightness..1.4 when minBrightForAll is set,
    /// otherwise from 0.2..1.4, and each is then capped at maxBrightness. maxBrightness must
    /// therefore not be below minBrightness, or no roll can pass and the loop does not end.
    /// </summary>
    public void NewColor(float minBrightness, float maxBrightness, bool minBrightForAll = false)
    {
        bool flag = false;
        while (!flag)
        {
            if (minBrightForAll)
            {
                this.r = Random.Range(minBrightness, 1.4f);
                this.g = Random.Range(minBrightness, 1.4f);
                this.b = Random.Range(minBrightness, 1.4f);
            }
            else
            {
                this.r = Random.Range(0.2f, 1.4f);
                this.g = Random.Range(0.2f, 1.4f);
                this.b = Random.Range(0.2f, 1.4f);
            }
            if (this.r > maxBrightness)
            {
                this.r = maxBrightness;
            }
            if (this.g > maxBrightness)
            {
                this.g = maxBrightness;
            }
            if (this.b > maxBrightness)
            {
                this.b = maxBrightness;
            }
            // Integer Random.Range excludes its upper bound, so this picks 0 to 4 and gives an
            // ambient level of 0, 0.05, 0.1, 0.15 or 0.2.
            this.a = Random.Range(0, 5) * 0.05f;
            this.sunSize = Random.Range(0.2f, 1f);
            flag = true;
            // A roll is rejected only when all three channels are dark; one bright channel is
            // enough. With minBrightness 0.5, (0.3, 0.6, 0.2) is kept and (0.3, 0.4, 0.2) is
            // rolled again.
            if (this.r < minBrightness && this.g < minBrightness && this.b < minBrightness)
            {
                flag = false;
            }
        }
    }

    /// <summary>
    /// Ignores the stored a, which holds the ambient level rather than opacity, and returns the
    /// color fully opaque; the faded and quadrant getters differ only in their fixed alpha of 0.25
    /// and 0.35.
    /// </summary>
    public Color GetColor()
    {
        return new Color(this.r, this.g, this.b, 1f);
    }

    public Color GetFadedColor()
    {
        return new Color(this.r, this.g, this.b, 0.25f);
    }

    public Color GetQuadrantColor()
    {
        return new Color(this.r, this.g, this.b, 0.35f);
    }

    /// <summary>
    /// A grey built from the ambient level; after NewColor each channel is at most 0.2.
    /// </summary>
    public Color GetAmbientColor()
    {
        return new Color(this.a, this.a, this.a, 1f);
    }

    /// <summary>
    /// Multiplies saturation by 3.1 and keeps hue and brightness, so a saturation of 0.2 becomes
    /// 0.62.
    /// </summary>
    public Color GetSaturatedColor()
    {
        float num2;
        Color.RGBToHSV(this.GetColor(), out float num, out num2, out float num3);
        num2 *= 3.1f;
        return Color.HSVToRGB(num, num2, num3);
    }

    /// <summary>
    /// Keeps only the hue, and forces saturation to 1 and brightness to 1.2.
    /// </summary>
    public Color GetFullySaturatedColor()
    {
        float num3;
        Color.RGBToHSV(this.GetColor(), out float num, out float num2, out num3);
        num2 = 1f;
        num3 = 1.2f;
        return Color.HSVToRGB(num, num2, num3);
    }

    /// <summary>
    /// Adds 0.1 to saturation, a milder boost than GetSaturatedColor.
    /// </summary>
    public Color GetSunColor()
    {
        float num2;
        Color.RGBToHSV(this.GetColor(), out float num, out num2, out float num3);
        num2 += 0.1f;
        return Color.HSVToRGB(num, num2, num3);
    }

    /// <summary>
    /// sunSize from NewColor lies in 0.2..1, so x and y range from 0.5 to 2.5 while depth stays 1.
    /// </summary>
    public Vector3 GetSunSize()
    {
        return new Vector3(2.5f * this.sunSize, 2.5f * this.sunSize, 1f);
    }
}
