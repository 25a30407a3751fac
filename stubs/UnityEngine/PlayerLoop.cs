// Stand-in for the Unity player's frame loop, driven by the host and the tests:
//   PlayerLoop.RunFrame()        one frame: Start for new scripts, FixedUpdate (every Time.fixedDeltaTime of game time),
//                                Update, due Invokes and coroutines, LateUpdate, OnGUI, due Destroys,
//                                then a requested scene load. Time advances by PlayerLoop.frameStep (scaled by Time.timeScale).
//   PlayerLoop.Run(maxFrames)    frames until Application.Quit() was called (Application.quitRequested) or the limit.
//   PlayerLoop.Reset()           destroys every object, clears invokes/coroutines/asset cache, resets time, scene, quit flag, Random.
//   PlayerLoop.exceptions        exceptions thrown by scripts' messages (logged and caught, as Unity does).
// Messages (Awake, Start, Update, OnEnable...) are called by reflection, private ones too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class PlayerLoop
    {
        public static float frameStep = 1f / 60f;
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static bool inFrame { get; private set; }
        public static IList<GameObject> sceneObjects { get { return objects.AsReadOnly(); } }

        internal static bool buildingTemplate;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        internal static List<Inv> invokes = new List<Inv>();
        internal class Inv { public MonoBehaviour target; public string method; public double due; public float rate; }

        // --- messages ---
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return methods[key] = m;
        }
        internal static void Send(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return;
            object r = Call(m, target);
            var mb = target as MonoBehaviour;
            if (r is IEnumerator && mb != null) mb.StartCoroutine((IEnumerator)r);
        }
        static object Call(MethodInfo m, object target)
        {
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Fail(e.InnerException); return null; }
        }
        static void Fail(Exception e) { exceptions.Add(e); Debug.LogException(e); }

        // --- life cycle: Awake once live, OnEnable/OnDisable when live && enabled changes ---
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed || b.m_go == null || b.m_go.template) return;
            if (!b.awoken && b.m_go.activeInHierarchy) { b.awoken = true; Send(b, "Awake"); }
            bool on = !b.destroyed && b.m_enabled && b.m_go.activeInHierarchy;
            if (on != b.enabledState) { b.enabledState = on; Send(b, on ? "OnEnable" : "OnDisable"); }
            if (!b.m_go.activeInHierarchy) b.StopAllCoroutines();
        }
        internal static void RefreshTree(GameObject go)
        {
            if (go.template) return;
            var list = new List<MonoBehaviour>();
            Collect(go, list);
            foreach (MonoBehaviour b in list) Refresh(b);
        }
        static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            list.AddRange(go.comps.OfType<MonoBehaviour>());
            foreach (Transform k in go.m_tr.kids) Collect(k.m_go, list);
        }
        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabledState; }

        // --- coroutines ---
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Fail(ex); c.done = true; return; }
                if (!more) { c.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                c.wait = y; c.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds) c.until = Time.now + ((WaitForSeconds)y).seconds;
                return;
            }
        }
        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.m_go.activeInHierarchy) { c.done = true; continue; }
                object w = c.wait;
                bool ready = c.yieldFrame < Time.frameCount && (w is WaitForSeconds ? Time.now >= c.until : !(w is Coroutine) || ((Coroutine)w).done);
                if (ready) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            double now = Time.now;
            foreach (Inv i in invokes.Where(i => i.due <= now).OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(i)) continue;
                if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
                if (i.target.destroyed) { invokes.Remove(i); continue; }
                MethodInfo m = FindMethod(i.target.GetType(), i.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(m, i.target);
            }
        }

        // --- the frame ---
        public static void RunFrame()
        {
            inFrame = true;
            Time.frameCount++;
            Time.dt = frameStep * Math.Max(0f, Time.timeScale);
            Time.now += Time.dt;
            behaviours.RemoveAll(b => b.destroyed);
            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour b in all) if (Live(b) && !b.started) { b.started = true; Send(b, "Start"); }
            // Unity caps how much game time one frame may catch up on (Time.maximumDeltaTime).
            // This loop has no cap, so one long frame runs as many FixedUpdate steps as fit.
            // Example: frameStep 0.5 with fixedDeltaTime 0.02 gives 25 steps in a single frame.
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-9)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixed = true;
                foreach (MonoBehaviour b in all) if (Live(b) && b.started) Send(b, "FixedUpdate");
                Time.inFixed = false;
            }
            foreach (MonoBehaviour b in all) if (Live(b) && b.started) Send(b, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (MonoBehaviour b in all) if (Live(b) && b.started) Send(b, "LateUpdate");
            // Unity calls OnGUI at least twice per frame, once for layout and once for repaint,
            // and again for each input event. This stub calls it once per frame.
            foreach (MonoBehaviour b in all) if (Live(b) && b.started) Send(b, "OnGUI");
            Input.pressed = KeyCode.None;
            foreach (var d in destroys.Where(d => d.Value <= Time.now).ToList()) { destroys.Remove(d); if (!d.Key.destroyed) d.Key.DestroyNow(); }
            inFrame = false;
            SceneManagement.SceneManager.LoadPending();
        }

        public static int Run(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !Application.quitRequested) { RunFrame(); n++; }
            return n;
        }

        internal static void DestroyScene(bool all)
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.m_tr.m_parent == null && (all || !g.dontDestroy)) g.DestroyNow();
        }

        public static void Reset()
        {
            DestroyScene(true);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroys.Clear(); invokes.Clear(); exceptions.Clear();
            Resources.cache.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            Application.quitRequested = false;
            Random.InitState(0);
            inFrame = false;
        }
    }
}
