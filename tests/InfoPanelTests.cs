using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The HUD's info panel: an interaction text (shown until hidden, or for a time) and a warning line that hides after 4 s.
public class InfoPanelTests : GameTest
{
    [Fact]
    public void ShowsTextsAndWarningsForTheirTimeThenHidesThem()
    {
        var gm = new GameObject("GameManager") { tag = "GameManager" };   // SoundSys plays on its audio sources
        gm.AddComponent<AudioSource>();
        new GameObject("AudioSource2").AddComponent<AudioSource>().transform.SetParent(gm.transform);
        var panel = new GameObject("InfoPanel") { tag = "InfoPanel" };
        // Kept inactive while its children and component are added. InfoPanelControl's Awake then
        // runs on activation, with Text and Warning in place.
        panel.SetActive(false);
        var text = new GameObject("Text").AddComponent<Text>();
        var warning = new GameObject("Warning").AddComponent<Text>();
        text.transform.SetParent(panel.transform);
        warning.transform.SetParent(panel.transform);
        var ipc = panel.AddComponent<InfoPanelControl>();
        panel.SetActive(true);
        Assert.False(text.gameObject.activeSelf);
        Assert.False(warning.gameObject.activeSelf);

        ipc.ShowText(1, "", "");                       // a MessageTrigger's dock message: stays while the player is in
        // At 60 frames a second this is 5 s. The dock message has no timeout of its own.
        PlayerLoop.Run(60 * 5);
        Assert.True(text.gameObject.activeSelf);
        Assert.Equal(Lang.Get(4, 1), text.text);
        ipc.HideText(true);                            // delayed: one second later
        // 30 frames is half a second: still shown. After 40 more, about 1.17 s have passed, so it
        // is gone.
        PlayerLoop.Run(30);
        Assert.True(text.gameObject.activeSelf);
        PlayerLoop.Run(40);
        Assert.False(text.gameObject.activeSelf);
        ipc.ShowText("scanned", 2f);
        // 2 s is 120 frames: shown at 110, gone by 130.
        PlayerLoop.Run(110);
        Assert.True(text.gameObject.activeSelf);
        PlayerLoop.Run(20);
        Assert.False(text.gameObject.activeSelf);

        ipc.ShowWarning("no credits", 1, true);
        Assert.Equal(ColorSys.infoNeg + "no credits</color>", warning.text);
        PlayerLoop.Run(60 * 3);
        ipc.ShowWarning("saved", 2);                   // a new warning restarts the 4 s
        Assert.Equal(ColorSys.infoPos + "saved</color>", warning.text);
        // This is 6 s after the first warning but only 3 s into the second. The text is gone after
        // about 4.17 s.
        PlayerLoop.Run(60 * 3);
        Assert.True(warning.gameObject.activeSelf);
        PlayerLoop.Run(70);
        Assert.False(warning.gameObject.activeSelf);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void TheAlarmIsHeardOnlyWithTheAlarmSoundsOption()
    {
        NewGameTests.Manager();                                         // the GameManager, whose audio sources SoundSys plays on
        GameManager.instance.enabled = false;                           // its frame work (music, the Steam check) is not the alarm's
        MenuTests.Make(new GameObject("InfoPanel") { tag = "InfoPanel" }.transform, "Text:Text Warning:Text").AddComponent<InfoPanelControl>();
        // One frame lets the panel's and the manager's startup run before the alarm.
        PlayerLoop.RunFrame();
        AudioSource oneShots = GameManager.instance.transform.Find("AudioSource2").GetComponent<AudioSource>();
        foreach (bool on in new[] { false, true })
        {
            GameOptions.SetAlarmSound(on);                              // the options' alarm sounds toggle
            // -1 is no valid volume, so a value of 0 or more afterwards shows that a sound was
            // played.
            oneShots.volume = -1f;                                      // SoundSys sets it to the effects volume as it plays
            GameManager.instance.Invoke("ShowAlarmWithSound", 0f);      // as an enemy spawn event of a quest does
            // A zero-delay Invoke still runs on a later frame.
            PlayerLoop.Run(2);
            Assert.Equal(ColorSys.infoNeg + Lang.Get(6, 100) + "</color>", InfoPanelControl.inst.transform.Find("Warning").GetComponent<Text>().text);
            Assert.Equal(on, oneShots.volume >= 0f);
        }
    }
}
