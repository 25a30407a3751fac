// Stand-in for UnityEngine.Transform: parent/children of the hierarchy and the local position, rotation and scale;
// world values are computed through the parents (no skew). Enumerates its children like Unity (by index, live).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> kids = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        internal void CopyLocal(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; }

        // --- hierarchy ---
        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            for (Transform t = p; t != null; t = t.m_parent) if (t == this) { Debug.LogError("SetParent: a transform can't be its own parent"); return; }
            Vector3 pos = position, sc = lossyScale; Quaternion rot = rotation;
            if (m_parent != null) m_parent.kids.Remove(this);
            m_parent = p;
            if (p != null) p.kids.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
            }
            PlayerLoop.RefreshTree(m_go);
        }
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string seg in n.Split('/'))
            {
                Transform f = null;
                foreach (Transform k in t.kids) if (k.name == seg) { f = k; break; }
                if (f == null) return null;
                t = f;
            }
            return t;
        }
        public void SetSiblingIndex(int i)
        {
            // A root transform keeps its place here, unlike Unity, which also reorders root
            // objects among the scene's roots.
            if (m_parent == null) return;
            List<Transform> l = m_parent.kids;
            l.Remove(this);
            l.Insert(Mathf.Clamp(i, 0, l.Count), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public IEnumerator GetEnumerator() { for (int i = 0; i < kids.Count; i++) yield return kids[i]; }

        // --- positions, rotations, scales ---
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value.normalized; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return m_parent == null ? lp : m_parent.TransformPoint(lp); }
            set { lp = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_parent == null ? lr : m_parent.rotation * lr; }
            set { lr = (m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value).normalized; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_parent == null ? ls : Vector3.Scale(m_parent.lossyScale, ls); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((m_parent == null ? p : m_parent.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Translate(Vector3 t) { Translate(t, Space.Self); }
        public void Translate(Vector3 t, Space relativeTo) { position += relativeTo == Space.World ? t : TransformDirection(t); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = lr * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 p) { LookAt(p, Vector3.up); }
        public void LookAt(Vector3 p, Vector3 worldUp) { Vector3 f = p - position; if (f.sqrMagnitude > 0) rotation = Quaternion.LookRotation(f, worldUp); }
    }
}
