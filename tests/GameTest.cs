using System;
using System.IO;
using UnityEngine;

// The game and the stand-in keep static state: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene, with the stand-in pointed at the project's data folders.
[Xunit.Collection("game")]
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Found once per run: the nearest folder above the test binaries that holds
    /// src/Assembly-CSharp.csproj.
    /// </summary>
    public static readonly string Root = FindRoot();

    static string FindRoot()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "src", "Assembly-CSharp.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    protected GameTest()
    {
        // Relative paths, such as the "Language" folder LangTests reads, resolve from the project
        // root.
        Directory.SetCurrentDirectory(Root);
        Resources.root = Path.Combine(Root, "Resources");
        Application.dataPath = Path.Combine(Path.GetTempPath(), "game_data");
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game_persistent");
        PlayerLoop.Reset();
        PlayerLoop.exceptions.Clear();
    }

    public void Dispose() { PlayerLoop.Reset(); }
}
