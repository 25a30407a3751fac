// Stand-in for UnityEngine.Application: folders of this machine (settable by the host and tests), Quit() raises
// quitRequested, which stops PlayerLoop.Run; not the editor.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Application
    {
        static string m_dataPath, m_persistentDataPath;
        /// <summary>Default: the current directory.</summary>
        public static string dataPath { get { return m_dataPath ?? Directory.GetCurrentDirectory(); } set { m_dataPath = value; } }
        /// <summary>Default: "PersistentData" under the current directory (PlayerPrefs lives there).</summary>
        public static string persistentDataPath { get { return m_persistentDataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData"); } set { m_persistentDataPath = value; } }
        public static bool quitRequested;
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate = -1;
        public static bool runInBackground;

        public static void Quit() { quitRequested = true; Console.WriteLine("Application.Quit()"); }
        public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL(" + url + ")"); }
    }
}
