/*
 * While active, the Image on this object swings from its starting colour to lerpColor and back,
 * once every 2/speed seconds. Deactivate stops the swing and restores the starting colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorLerpAnimated : MonoBehaviour
{
    public Color lerpColor = Color.red;
    public float speed = 2f;
    private bool active;
    private Color baseColor;
    private Image img;

    void Awake()
    {
        img = GetComponent<Image>();
        baseColor = img.color;
    }

    void Update()
    {
        if (active)
            img.color = Color.Lerp(baseColor, lerpColor, Mathf.PingPong(Time.time * speed, 1f));
    }

    public void Activate()
    {
        active = true;
    }

    public void Deactivate()
    {
        active = false;
        img.color = baseColor;
    }
}
