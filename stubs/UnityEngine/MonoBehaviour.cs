// Stand-in for UnityEngine.MonoBehaviour and the coroutine yield types: Invoke/InvokeRepeating and coroutines run on
// PlayerLoop's frames (scaled time, as Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledState;

        public void Invoke(string methodName, float time) { PlayerLoop.invokes.Add(new PlayerLoop.Inv { target = this, method = methodName, due = Time.now + time, rate = -1 }); }
        /// <summary>
        /// The stub does not check repeatRate, whereas Unity throws when the rate is not above
        /// 0.00001.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.invokes.Add(new PlayerLoop.Inv { target = this, method = methodName, due = Time.now + time, rate = repeatRate }); }
        public void CancelInvoke(string methodName) { PlayerLoop.invokes.RemoveAll(i => i.target == (object)this && i.method == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Run(routine); }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = PlayerLoop.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Run((IEnumerator)m.Invoke(this, null));
        }
        Coroutine Run(IEnumerator routine)
        {
            // A null routine gives null in this stub, whereas Unity throws an
            // ArgumentNullException.
            if (routine == null) return null;
            if (!m_go.activeInHierarchy || m_go.template) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            PlayerLoop.coroutines.Add(c);
            PlayerLoop.Step(c);
            return c;
        }
        public void StopAllCoroutines() { foreach (Coroutine c in PlayerLoop.coroutines) if (c.owner == this) c.done = true; }

        public static void print(object message) { Debug.Log(message); }
    }

    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int yieldFrame;
        internal bool done;
    }

    public sealed partial class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
}
