/*
 * Drives two labels found at Awake. The text line stays until it is hidden or its timer runs out.
 * The warning line is coloured and voiced by its type and clears four seconds after the latest
 * warning. Each timer is an Invoke that is cancelled before a new one starts, so an older timer
 * never hides a newer message early.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanelControl : MonoBehaviour
{
    public static InfoPanelControl inst;

    // warning types (ShowWarning's int): 1 danger, 2 info, 3 discovery, 4 notice, 5 alert, 7 alarm, 8 friendly
    public static class WarnType
    {
        public const int Danger = 1;
    }

    private void Awake()
    {
        if (InfoPanelControl.inst == null)
        {
            InfoPanelControl.inst = this;
        }
        this.label = base.transform.Find("Text").GetComponent<Text>();
        this.label.gameObject.SetActive(false);
        this.warningLabel = base.transform.Find("Warning").GetComponent<Text>();
        this.warningLabel.gameObject.SetActive(false);
    }

    // interaction message (Lang section 4): 1 dock, 4 jump gate (par1 = destination)...
    public void ShowText(int code, string par1, string extra = "")
    {
        this.ShowText(Lang.ReplaceInputKeys(Lang.Get(4, code, par1)) + extra, 0f);
    }

    // time <= 0: shown until HideText
    public void ShowText(string str, float time)
    {
        base.CancelInvoke("HideTextNow");
        this.label.text = str;
        this.label.gameObject.SetActive(true);
        if (time > 0f)
        {
            base.Invoke("HideTextNow", time);
        }
    }

    public void HideText(bool delayed = false)
    {
        base.CancelInvoke("HideTextNow");
        if (delayed)
        {
            // A delayed hide fires after one second unless a new ShowText cancels it first.
            base.Invoke("HideTextNow", 1f);
            return;
        }
        this.HideTextNow();
    }

    private void HideTextNow()
    {
        this.label.gameObject.SetActive(false);
    }

    public void ShowWarning(string msg, int type = 1, bool playSound = false)
    {
        string[] colors = new string[] { ColorSys.infoText, ColorSys.infoNeg, ColorSys.infoPos, ColorSys.infoText3, ColorSys.infoNeg2, ColorSys.questAction, ColorSys.infoText, ColorSys.infoNeg, ColorSys.infoPos2 };
        // Types outside 0..8 are clamped to the ends, so the colour array and warnSounds, both
        // nine entries long, are always indexed in range.
        type = Mathf.Clamp(type, 0, colors.Length - 1);
        this.warningLabel.text = colors[type] + msg + "</color>";
        this.warningLabel.gameObject.SetActive(true);
        if (playSound && (type != 7 || GameOptions.GetAlarmSound()))  // 7: the alarm, which the alarm sounds option mutes
        {
            SoundSys.PlaySound(InfoPanelControl.warnSounds[type], true);
        }
        base.CancelInvoke("HideWarning");
        base.Invoke("HideWarning", 4f);
    }

    private void HideWarning()
    {
        this.warningLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sound ids by warning type, parallel to the colours array in ShowWarning.
    /// </summary>
    private static readonly int[] warnSounds = new int[] { 1, 3, 4, 5, 12, 17, 1, 26, 27 };

    private Text label;

    private Text warningLabel;
}
