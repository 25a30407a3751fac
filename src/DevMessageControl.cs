/*
 * A message screen that, when opened, hides the sibling menu panel and shows itself and a
 * companion panel with localized text, then restores the menu when closed. Any key closes it
 * unless closing has been turned off through SetCloseEnableMode.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevMessageControl : MonoBehaviour
{
    public static bool opened;
    private GameObject menuPanel;
    private GameObject patreonPanel;
    private bool closeEnabled = true;

    private void Awake()
    {
        this.menuPanel = base.transform.parent.Find("Panel").gameObject;
        this.patreonPanel = base.transform.parent.Find("Patreon").gameObject;
    }

    private void Update()
    {
        if (this.closeEnabled && Input.anyKeyDown)
        {
            this.Close();
        }
    }

    public void SetCloseEnableMode(bool mode)
    {
        this.closeEnabled = mode;
    }

    /// <summary>
    /// Rewrites the text straight after switching language, so the change shows while the message
    /// is open.
    /// </summary>
    public void CallChangeLanguage(int langCode)
    {
        Lang.SetLanguageTo(langCode);
        base.transform.Find("Text").GetComponent<Text>().text = Lang.Get(6, 0x37);
    }

    public void Open()
    {
        DevMessageControl.opened = true;
        base.transform.Find("Text").GetComponent<Text>().text = Lang.Get(6, 0x37);
        base.gameObject.SetActive(true);
        this.patreonPanel.SetActive(true);
        this.menuPanel.SetActive(false);
    }

    public void Close()
    {
        base.gameObject.SetActive(false);
        this.patreonPanel.SetActive(false);
        this.menuPanel.SetActive(true);
    }
}
