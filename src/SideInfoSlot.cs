/*
 * Shows one line of the side log. SetMsg shows the text and starts a 5-second timer, and Update
 * fades the label during the last second down to minAlpha. LightOn and LightOff stop the timer and
 * set the alpha to full or to the minimum.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideInfoSlot : MonoBehaviour
{
    public Color color;
    public float count = 0f;
    public float minAlpha = 0.2f;

    private Text label;

    private void Awake()
    {
        Validate();
    }

    /// <summary>
    /// Does its work only once and returns on later calls because the label is cached. The starting
    /// color is taken from the label.
    /// </summary>
    private void Validate()
    {
        if(label != null)
        {
            return;
        }
        label = transform.GetChild(0).GetComponent<Text>();
        color = label.color;
        label.text = "";
    }

    // Update is called once per frame
    void Update()
    {
        if(count > 0f)
        {
            count -= Time.deltaTime;
            // The alpha follows the timer: count 0.6 gives alpha 0.6, and count 0.1 is clamped to
            // a minAlpha of 0.2.
            if(count <= 1f)
            {
                if(count < minAlpha)
                {
                    color.a = minAlpha;
                }
                else
                {
                    color.a = count;
                }
                label.color = color;
            }
        }        
    }

    public void SetMsg(string msg)
    {
        Validate();
        label.text = msg;
        count = 5f;
    }

    public void SetMsg(string msg, float alpha)
    {
        Validate();
        SetMsg(msg);
        // The alpha set here holds for the first four seconds of the timer before the fade begins.
        color.a = alpha;
        label.color = color;
    }    

    public void LightOn()
    {
        color.a = 1f;
        count = 0f;
        label.color = color;
    }

    public void LightOff()
    {
        color.a = minAlpha;
        count = 0f;
        label.color = color;
    }

    public void LightPanels(bool light)
    {
        // Does nothing until at least one message has been added.
        if(SideInfo.nextIndex > 0)
        {
            if (light)
            {
                SideInfo.LightPanel();
            }
            else
            {
                SideInfo.DarkenPanel();
            }
        }
    }
}
