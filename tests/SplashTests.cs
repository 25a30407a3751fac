using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The first scene: the splash warms up the databases and waits for Steam, the game's licence check.
public class SplashTests : GameTest
{
    [Fact]
    public void SteamRefusesSoTheSplashShowsAuthFailAndNeverLoadsTheMenu()
    {
        var panel = new GameObject("PanelAuthFail");
        // The panel is created active. The splash keeps it hidden until the fifth failed try.
        var splash = new GameObject("Splash").AddComponent<SplashControl>();
        splash.panelAuthFail = panel;
        splash.steamManager = new GameObject("SteamManager");
        splash.steamManager.AddComponent<SteamManager>();

        PlayerLoop.Run(60 * 5);
        Assert.False(panel.activeSelf);              // four failed tries: not yet
        PlayerLoop.Run(60 * 2);
        Assert.True(panel.activeSelf);               // the fifth failed try shows the panel
        Assert.Empty(SceneManager.loadedScenes);     // the menu never loads
        Assert.Empty(PlayerLoop.exceptions);         // the database warm-up ran through the real loaders
    }
}
