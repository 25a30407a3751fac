/*
 * Drives one HUD icon created by BuffIcons.AddBuff. Setup fills it and UpdateInfo refreshes its
 * text and countdown. Each frame, Update counts the label down, pulses the alpha when animated and
 * runs the fade that End starts. Destroying the icon, by either end, closes its tooltip and takes
 * it out of BuffIcons.icons.
 */
using UnityEngine;
using UnityEngine.UI;

// one icon of BuffIcons: sprite, a short text (counts down while countdown > 0) and the info shown on mouse over
public class BuffIconControl : MonoBehaviour
{
    public int type;
    public string info;
    public float countdown;
    private bool animated;
    /// <summary>
    /// Below 0 means no fade is running; End sets it to 0.5 s and Update counts it down.
    /// </summary>
    private float fadeTime = -1f;
    private bool showingTooltip;
    private Image img;
    private Text label;
    private Color baseColor;

    private void Awake()
    {
        // The icon prefab needs children named Image and Text.
        img = transform.Find("Image").GetComponent<Image>();
        label = transform.Find("Text").GetComponent<Text>();
    }

    public void Setup(Sprite sprite, int type, string info, string text, float countdown, bool animated)
    {
        this.type = type;
        img.sprite = sprite;
        baseColor = type == 1 ? Color.gray : Color.white;    // cooldowns greyed
        img.color = baseColor;
        UpdateInfo(info, text, countdown);
        SetAnimated(animated);
    }

    public void UpdateInfo(string info, string text, float countdown)
    {
        this.info = info;
        this.countdown = countdown;
        label.text = text;
        // New info cancels a fade under way and restores the base colour.
        fadeTime = -1f;
        img.color = baseColor;
    }

    public void SetAnimated(bool animated)
    {
        this.animated = animated;
        img.color = baseColor;
    }

    // instant: gone now, else it fades out first
    public void End(bool instant)
    {
        if (instant)
            Destroy(gameObject);
        else if (fadeTime < 0f)
            fadeTime = 0.5f;
    }

    private void Update()
    {
        if (countdown > 0f)
        {
            countdown -= Time.deltaTime;
            // Shows whole seconds and empties the label once the countdown reaches zero.
            label.text = countdown > 0f ? countdown.ToString("0") : string.Empty;
        }
        Color c = baseColor;
        // Alpha swings between 0.6 and 1: PingPong over Time.time * 2 rises from 0 to 1 in half a
        // second and falls back in the next.
        if (animated) c.a = 0.6f + 0.4f * Mathf.PingPong(Time.time * 2f, 1f);
        if (fadeTime >= 0f)
        {
            fadeTime -= Time.deltaTime;
            // Scales alpha by the share of the 0.5 s still left, so 0.25 s left halves it.
            c.a *= Mathf.Clamp01(fadeTime / 0.5f);
            if (fadeTime <= 0f) Destroy(gameObject);
        }
        img.color = c;
    }

    public void ActivateTooltip()
    {
        Tooltip tooltip = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip").GetComponent<Tooltip>();
        tooltip.showExtras = false;
        tooltip.showImageText = false;
        tooltip.sprite = null;
        tooltip.ShowItem(info, false, false);
        showingTooltip = true;
    }

    public void DeactivateTooltip()
    {
        if (showingTooltip)
            GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip").gameObject.SetActive(false);
        showingTooltip = false;
    }

    private void OnDestroy()
    {
        DeactivateTooltip();
        // Runs for instant and faded ends alike, so the static list drops the icon either way.
        BuffIcons.icons.Remove(this);
    }
}
