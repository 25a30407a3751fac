// Stand-in for UnityEngine.Component and Behaviour: a part of a GameObject; the lookups forward to its GameObject.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_go;
        public GameObject gameObject { get { return m_go; } }
        /// <summary>
        /// This gives null when no GameObject is attached, whereas a Unity component always has
        /// one.
        /// </summary>
        public Transform transform { get { return m_go == null ? null : m_go.m_tr; } }
        public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
        public bool CompareTag(string t) { return m_go.CompareTag(t); }

        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            var mb = this as MonoBehaviour;
            if (mb != null)
            {
                if (mb.enabledState) { mb.enabledState = false; PlayerLoop.Send(mb, "OnDisable"); }
                if (mb.awoken) PlayerLoop.Send(mb, "OnDestroy");
            }
            if (m_go != null) m_go.comps.Remove(this);
            destroyed = true;
        }
    }

    public partial class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour) PlayerLoop.Refresh((MonoBehaviour)this); }
        }
    }
}
