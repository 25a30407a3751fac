// Stand-in for UnityEngine.GameObject: one Transform and a list of components, tag/layer, SetActive (runs the
// life-cycle messages through PlayerLoop), Find/FindGameObjectWithTag over the objects of the scene, AddComponent/GetComponent*.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal Transform m_tr;
        internal readonly List<Component> comps = new List<Component>();
        internal bool m_active = true, template, dontDestroy;
        /// <summary>
        /// Any string can be set in this stub; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_tr = new Transform { m_go = this };
            comps.Add(m_tr);
            template = PlayerLoop.buildingTemplate;
            if (!template) PlayerLoop.objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy { get { return m_active && !destroyed && (m_tr.m_parent == null || m_tr.m_parent.m_go.activeInHierarchy); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            PlayerLoop.RefreshTree(this);
        }

        // --- scene queries (active objects only, as Unity) ---
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] p = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject r in PlayerLoop.objects)
                    if (r.m_tr.m_parent == null && r.name == p[0] && r.activeInHierarchy)
                    {
                        Transform t = p.Length > 1 ? r.m_tr.Find(p[1]) : r.m_tr;
                        if (t != null && t.m_go.activeInHierarchy) return t.m_go;
                    }
                return null;
            }
            return PlayerLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return PlayerLoop.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }

        // --- components ---
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == m_tr.GetType()) return m_tr;
                var nt = (Transform)New(type);
                nt.m_go = this;
                nt.CopyLocal(m_tr);
                Transform old = m_tr, p = old.m_parent;
                if (p != null) p.kids[p.kids.IndexOf(old)] = nt;
                nt.m_parent = p;
                foreach (Transform k in old.kids) { k.m_parent = nt; nt.kids.Add(k); }
                old.kids.Clear(); old.destroyed = true;
                comps[0] = m_tr = nt;
                return nt;
            }
            var c = (Component)New(type);
            c.m_go = this;
            comps.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null && !template) { PlayerLoop.behaviours.Add(mb); PlayerLoop.Refresh(mb); }
            return c;
        }

        public T GetComponent<T>() { foreach (Component c in comps) if (c is T) return (T)(object)c; return default(T); }
        public Component GetComponent(Type type) { return comps.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }

        // as Unity: the object called on is always searched; a descendant is skipped where it or an object between is inactive
        IEnumerable<Component> Tree(bool inactive)
        {
            foreach (Component c in comps) yield return c;
            foreach (Transform k in m_tr.kids.ToArray())
                if (inactive || k.m_go.m_active)
                    foreach (Component c in k.m_go.Tree(inactive)) yield return c;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return Tree(includeInactive).OfType<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Tree(includeInactive).OfType<T>().ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_tr; t != null; t = t.m_parent)
                if (t.m_go.activeInHierarchy) { T c = t.m_go.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Component c in comps.ToArray()) if (!(c is Transform)) c.DestroyNow();
            foreach (Transform k in m_tr.kids.ToArray()) k.m_go.DestroyNow();
            if (m_tr.m_parent != null) m_tr.m_parent.kids.Remove(m_tr);
            m_tr.m_parent = null;
            m_tr.destroyed = destroyed = true;
            PlayerLoop.objects.Remove(this);
        }
    }
}
