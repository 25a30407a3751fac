/*
 * Fades a full-screen image by moving its alpha in Update at a rate of deltaTime/fadeTime. A fade
 * in goes down from 1 and a fade out goes up from 0, and Finish disables the component once alpha
 * leaves the 0 to 1 range. The last instance to run Awake becomes the static inst.
 */
using UnityEngine;
using UnityEngine.UI;

public class InterfaceFade : MonoBehaviour
{
    public static InterfaceFade inst;

    public float fadeTime = 1;
    [Tooltip("fadeIn true = from black to transparent. false = transparent to black")]
    public bool fadeIn = true;
    private bool fadeOut
    {
        get
        {
            return !fadeIn;
        }
    }

	private Image image;
	private Color col;

	void Awake () 
    {
        if (inst != null)
            Debug.Log("ERROR: More than one InterfaceFade instance?");

        inst = this;

        image = transform.GetComponent<Image>();
        
        if (!GameOptions.screenFade)
        {
            image.enabled = false;
            enabled = false;
        }
        else
        {
            col = image.color;
            col.a = fadeIn ? 1 : 0;
            image.color = col;
        }
	}
	
	void Update () 
    {
        // With fadeTime 2 at 60 fps, alpha changes by about 0.0083 per frame, so a full fade takes
        // about two seconds.
        col.a += (Time.deltaTime / fadeTime) * (fadeIn ? -1 : 1);
        image.color = col;

        if ((col.a < 0 && fadeIn) || ((col.a > 1) && fadeOut))
        {
            Finish();
        }
	}

    /// <summary>
    /// Switches to darkening from fully transparent and re-enables this component after Finish has
    /// disabled it.
    /// </summary>
    public void FadeOut(float newfadeSpeed)
    {
        if (!GameOptions.screenFade)
        {
            return;
        }

        fadeTime = newfadeSpeed;
        fadeIn = false;
        col.a = 0;

        image.color = col;

        image.enabled = true;
        enabled = true;
    }

    public void Finish()
    {
        // After a fade in the image is hidden. After a fade out it stays enabled, covering the
        // screen.
        image.enabled = fadeIn ? false : true;
        enabled = false;
    }
}
