/*
 * Shows an error string in red on this panel for four seconds, then hides the text and its
 * background again. Awake starts both hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuInfoPanelControl : MonoBehaviour
{
    private void Awake()
    {
        this.label = base.transform.Find("Text").GetComponent<Text>();
        this.label.gameObject.SetActive(false);
        this.bgImg = base.GetComponent<Image>();
        this.bgImg.enabled = false;
    }

    public void ShowError(string str)
    {
        this.label.text = ColorSys.infoNeg + str + "</color>";
        this.label.gameObject.SetActive(true);
        this.bgImg.enabled = true;
        // Each call schedules its own hide without cancelling earlier ones. A second error shown
        // soon after the first is hidden when the first timer fires.
        base.Invoke("HideMsg", 4f);
    }

    private void HideMsg()
    {
        this.label.gameObject.SetActive(false);
        this.bgImg.enabled = false;
    }

    private Text label;

    private Image bgImg;
}
