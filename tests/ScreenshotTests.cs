using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Screenshots: GameManager.TakeScreenshot (its "Screenshot" button, and the permadeath RIP panel) captures into the game
// folder's Screenshots and marks the capture taken; the manager's next frame clears the mark and tells the player once.
// FPS: F11 turns the manager's FPS_Counter on and off; while on, it draws the frame rate.
public class ScreenshotTests : GameTest
{
    [Fact]
    public void AScreenshotGoesToTheScreenshotsFolderAndIsAnnouncedOnce()
    {
        Scene1.Start(1, 0, 1);                                                      // an arena game: its launcher sets the manager up
        GameManager gm = GameManager.instance;
        gm.gameObject.AddComponent<FPS_Counter>().enabled = false;
        GameObject.FindGameObjectWithTag("Player").AddComponent<GameLauncher>();
        Scene1.Frames(1);
        gm.enabled = true;                                                          // its frame work: here, the capture's
        string folder = Path.Combine(Path.GetTempPath(), "game_folder");            // the game's folder
        // The folder is cleared each run so the Screenshots check can't pass on a folder left from
        // an earlier run.
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        Directory.CreateDirectory(folder);
        // The capture goes under the current directory, which here is the test folder.
        Directory.SetCurrentDirectory(folder);
        Text warning = GameObject.FindGameObjectWithTag("InfoPanel").transform.Find("Warning").GetComponent<Text>();

        gm.TakeScreenshot();
        Assert.True(Directory.Exists(Path.Combine(folder, "Screenshots")));
        Scene1.Frames(1);
        Assert.True(warning.gameObject.activeSelf);
        Assert.EndsWith("Screenshot saved on folder /Screenshot</color>", warning.text);
        // 250 frames at 60 a second is about 4.2 s, past the 4 s the warning stays up.
        Scene1.Frames(250);                                                         // told once: the warning hides after 4 s
        Assert.False(warning.gameObject.activeSelf);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void F11TurnsTheFpsCounterOnAndOff()
    {
        Scene1.Start(1, 0, 1);
        GameManager gm = GameManager.instance;
        gm.gameObject.AddComponent<FPS_Counter>().enabled = false;                  // off, as the scene holds it
        gm.enabled = true;
        // Cleared so that only a label drawn in the frames that follow counts.
        GUI.lastLabel = null;
        Scene1.Frames(10);
        Assert.Null(GUI.lastLabel);
        Input.pressed = KeyCode.F11;
        Scene1.Frames(10);
        Assert.Matches(@"^\d+ fps \(Min: \d+, Max: \d+\)$", GUI.lastLabel);        // 60 frames a second, smoothed
        Input.pressed = KeyCode.F11;
        // One frame lets the second F11 switch the counter off before the label is cleared. A
        // label drawn in that frame would otherwise fail the null check.
        Scene1.Frames(1);
        GUI.lastLabel = null;
        Scene1.Frames(10);
        Assert.Null(GUI.lastLabel);
        Assert.Empty(PlayerLoop.exceptions);
    }
}
