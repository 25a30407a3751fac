/*
 * Fades a cover image in and out behind other panels, stepping its alpha on a fixed interval
 * instead of every frame. It fades toward 0.9 alpha while the quest panel is open together with
 * the docking or character panel, or while mode 2 blocking is on; it fades out when that condition
 * fails but some panel is open, and snaps off when all three are closed. The instance registers
 * itself in inst.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICoverControl : MonoBehaviour
{
    public static UICoverControl inst;

    public bool blockEverything;

    /// <summary>
    /// Seconds between alpha steps; each step moves alpha by updateTime times fadeSpeed, so with
    /// the defaults alpha changes by 0.25 and reaches the 0.9 cap in four steps.
    /// </summary>
    public float updateTime = 0.05f;

    public int fadeSpeed = 5;

    private float count = 0.1f;

    private int inc = 1;

    private GameObject questPanel;

    private GameObject dockingPanel;

    private GameObject imagePanel;

    private GameObject charPanel;

    private Image image;

    private Color color;

    private float currAlpha;

    private void Awake()
    {
        if (inst != null)
        {
            // A second instance is only logged and still replaces the earlier one in inst.
            Debug.Log("ERROR: Another UICoverControl instance.");
        }
        inst = this;
        questPanel = base.transform.parent.Find("QuestControl").Find("MainPanel").gameObject;
        dockingPanel = base.transform.parent.Find("StationDocking").Find("DockingPanel").gameObject;
        charPanel = base.transform.parent.Find("Character").Find("MainPanel").gameObject;
        imagePanel = base.transform.Find("Panel").gameObject;
        image = imagePanel.GetComponent<Image>();
        color = image.color;
    }

    private void Update()
    {
        count -= Time.deltaTime;
        if (count <= 0f)
        {
            AdjustImageAlpha();
            count = updateTime;
        }
    }

    /// <summary>
    /// Modes 0 and 1 only rescale the cover and clear blocking; mode 2 stretches it, raises its top
    /// offset and forces it visible with blocking on. Any mode other than 2 sets the top offset to
    /// -64, and a mode outside 0 to 2 leaves the scale unchanged.
    /// </summary>
    public void AdjustCoverSize(int mode)
    {
        blockEverything = false;
        if (mode == 0)
        {
            imagePanel.transform.localScale = new Vector3(1.01f, 1.06f, 1f);
        }
        if (mode == 1)
        {
            imagePanel.transform.localScale = new Vector3(1.1f, 0.88f, 1f);
        }
        if (mode == 2)
        {
            imagePanel.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 20f);
            imagePanel.transform.localScale = new Vector3(3.5f, 1.5f, 1f);
            blockEverything = true;
            imagePanel.SetActive(true);
        }
        else
        {
            imagePanel.GetComponent<RectTransform>().offsetMax = new Vector2(0f, -64f);
        }
    }

    public void StopBlockEverything()
    {
        blockEverything = false;
        // Hides the cover at once; the next alpha step decides again whether it comes back.
        imagePanel.SetActive(false);
    }

    private void AdjustImageAlpha()
    {
        if (questPanel.activeSelf && (dockingPanel.activeSelf || charPanel.activeSelf || blockEverything))
        {
            inc = fadeSpeed;
            imagePanel.SetActive(true);
            if (currAlpha >= 0.9f)
            {
                // At full alpha the cover stays active and no further step is taken.
                return;
            }
        }
        else if (!questPanel.activeSelf && !dockingPanel.activeSelf && !charPanel.activeSelf)
        {
            // With every panel closed the cover disappears without fading and alpha restarts from
            // zero next time.
            imagePanel.SetActive(false);
            currAlpha = 0f;
            return;
        }
        else
        {
            // Fades out while a panel is still open but the showing condition no longer holds.
            inc = -fadeSpeed;
            if (currAlpha <= 0f)
            {
                imagePanel.SetActive(false);
                return;
            }
        }
        currAlpha += updateTime * (float)inc;
        currAlpha = Mathf.Clamp(currAlpha, 0f, 0.9f);
        color.a = currAlpha;
        image.color = color;
    }
}
