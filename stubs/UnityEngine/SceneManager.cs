// Stand-in for UnityEngine.SceneManagement: keeps the active scene (name, build index). Scenes aren't written, so
// LoadScene destroys every root object that isn't DontDestroyOnLoad (Single mode) and the new scene starts empty.
// Inside a frame the load happens at the end of the frame, as in Unity; outside a frame at once.
// SceneManager.buildScenes: the build settings' order (index = build index; the code reads 2 and 4 as the play scenes;
// unknown names are appended); settable by the host.
// SceneManager.loadedScenes: every scene name that LoadScene was asked for, in order (tests check it).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public partial struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static partial class SceneManager
    {
        public static List<string> buildScenes = new List<string> { "Splash", "Menu", "Scene_1", "Intro", "Arena" };
        public static readonly List<string> loadedScenes = new List<string>();
        static Scene active = Make(buildScenes[0]);
        static string pending;
        static LoadSceneMode pendingMode;

        static Scene Make(string name)
        {
            if (!buildScenes.Contains(name)) buildScenes.Add(name);
            return new Scene { name = name, buildIndex = buildScenes.IndexOf(name) };
        }
        public static Scene GetActiveScene() { return active; }
        /// <summary>For the host: set the scene that is running, without loading anything.</summary>
        public static void SetActiveScene(string name) { active = Make(name); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Debug.Log("SceneManager.LoadScene(" + sceneName + ")");
            loadedScenes.Add(sceneName);
            pending = sceneName; pendingMode = mode;
            if (!PlayerLoop.inFrame) LoadPending();
        }
        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending; pending = null;
            if (pendingMode == LoadSceneMode.Single) { PlayerLoop.DestroyScene(false); active = Make(name); }
        }
        internal static void Reset() { pending = null; loadedScenes.Clear(); active = Make(buildScenes[0]); }
    }
}
