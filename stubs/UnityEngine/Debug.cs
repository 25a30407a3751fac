// Stand-in for UnityEngine.Debug: writes to the console (errorCount counts errors and exceptions; logEnabled mutes it).
using System;

namespace UnityEngine
{
    public static partial class Debug
    {
        public static bool logEnabled = true;
        public static int errorCount;
        static void Write(string kind, object message)
        {
            if (logEnabled) Console.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { errorCount++; Write("Error: ", message); }
        public static void LogException(Exception exception) { errorCount++; Write("Exception: ", exception); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
    }
}
