/*
 * Makes an Image flash between its starting colour and blinkColor, switching every timeCooldown
 * seconds. When blinkTime runs out it restores the starting colour and disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorBlink : MonoBehaviour
{
    public float blinkTime;
    public Color blinkColor = Color.red;
    public float timeCooldown = 0.15f;
    private float timeCount = 0.1f;
    /// <summary>
    /// Holds 1 or -1. It flips after each switch to choose the next colour.
    /// </summary>
    private int colorStatus = 1;
    private Color baseColor;
    private Image img;

    void Start()
    {
        img = GetComponent<Image>();
        baseColor = img.color;
    }

    void Update()
    {
        timeCount -= Time.deltaTime;
        if (timeCount <= 0)
        {
            if (colorStatus == 1) img.color = blinkColor;
            else img.color = baseColor;
            colorStatus *= -1;
            timeCount = timeCooldown;
        }

        // blinkTime defaults to 0, so unless it is set the component restores the colour and stops
        // on its first Update.
        blinkTime -= Time.deltaTime;
        if(blinkTime <= 0)
        {
            img.color = baseColor;
            enabled = false;
        }
    }
}
