using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// The Unity player's part: point the engine stand-in at the project's data, create what the first scene (the splash)
// holds, run frames until Application.Quit() or the frame limit, and print what happened.
// Steam, the game's licence check, always refuses here: the run ends at the splash with the authentication-failed panel.
public static class Program
{
    const int FrameLimit = 60 * 10;

    public static int Main()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "src", "Assembly-CSharp.csproj"))) root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
        Directory.SetCurrentDirectory(root);
        Resources.root = Path.Combine(root, "Resources");
        Application.dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        Application.persistentDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersistentData");
        SceneManager.SetActiveScene("Splash");

        // The splash scene: the authentication-failed panel, the SteamManager object and the SplashControl that names them.
        var panelAuthFail = new GameObject("PanelAuthFail");
        panelAuthFail.SetActive(false);
        var steamManager = new GameObject("SteamManager");
        steamManager.AddComponent<SteamManager>();
        var splash = new GameObject("SplashControl").AddComponent<SplashControl>();
        splash.panelAuthFail = panelAuthFail;
        splash.steamManager = steamManager;

        int frames = PlayerLoop.Run(FrameLimit);

        Console.WriteLine("Frames run: " + frames + " (" + Time.time.ToString("0.0") + " s)" + (Application.quitRequested ? ", quit requested" : ""));
        Console.WriteLine("Databases warmed up: " + EquipmentDB.count + " equipment, " + ItemDB.count + " items, " + ShipDB.GetEntireList().Count + " ship models");
        Console.WriteLine("Steam initialized: " + SteamManager.Initialized + ", stats active: " + SteamStats.active);
        Console.WriteLine("Authentication-failed panel shown: " + panelAuthFail.activeSelf);
        Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name + ", scenes loaded: " + SceneManager.loadedScenes.Count);
        Console.WriteLine("Script exceptions: " + PlayerLoop.exceptions.Count);
        return PlayerLoop.exceptions.Count == 0 ? 0 : 1;
    }
}
