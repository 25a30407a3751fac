// Stand-in for UnityEngine.Time: game time advanced by PlayerLoop by a fixed step per frame (repeatable runs);
// timeScale scales time/deltaTime; inside FixedUpdate, time/deltaTime are the fixed-step values, as in Unity.
using System;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        internal static double now, fixedNow;
        internal static float dt;
        internal static bool inFixed;

        public static float time { get { return (float)(inFixed ? fixedNow : now); } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            now = fixedNow = 0; dt = 0; frameCount = 0;
            timeScale = 1f; fixedDeltaTime = 0.02f; inFixed = false;
        }
    }
}
