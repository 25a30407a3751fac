// Stand-in for UnityEngine.Object: name, Unity's null rules for destroyed objects, Instantiate (clones a GameObject
// hierarchy with its components, or a ScriptableObject, copying the serialized fields and remapping references that
// point inside the clone), Destroy, DestroyImmediate (OnDestroy runs at once), DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public partial class Object
    {
        internal string m_name = "";
        internal bool destroyed;

        public string name
        {
            get { Component c = this as Component; return c != null && c.m_go != null ? c.m_go.m_name : m_name; }
            set { Component c = this as Component; if (c != null && c.m_go != null) c.m_go.m_name = value; else m_name = value; }
        }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // --- Instantiate ---
        public static Object Instantiate(Object original) { return Clone(original, null, true, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, true, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (original is GameObject || original is Component)
            {
                GameObject src = original as GameObject ?? ((Component)original).m_go;
                var built = new List<KeyValuePair<GameObject, GameObject>>();
                GameObject go = CloneTree(src, map, built);
                go.name = src.name + "(Clone)";
                foreach (var kv in map) if (!(kv.Key is GameObject) && !(kv.Key is Transform)) CopyInto(kv.Key, kv.Value, map, 0);
                Transform t = go.transform, st = src.transform;
                if (parent != null && !worldStays) t.SetParent(parent, false);
                else { t.position = st.position; t.rotation = st.rotation; if (parent != null) t.SetParent(parent, true); }
                if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
                foreach (var kv in built) kv.Value.m_active = kv.Key.m_active;
                PlayerLoop.RefreshTree(go);
                return map[original];
            }
            Object c = original is ScriptableObject ? ScriptableObject.Make(original.GetType()) : (Object)New(original.GetType());
            map[original] = c;
            CopyInto(original, c, map, 0);
            c.name = original.name + "(Clone)";
            if (c is ScriptableObject) { PlayerLoop.Send(c, "Awake"); PlayerLoop.Send(c, "OnEnable"); }
            return c;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<GameObject, GameObject>> built)
        {
            var go = new GameObject(src.name);
            go.m_active = false;
            go.tag = src.tag; go.layer = src.layer;
            built.Add(new KeyValuePair<GameObject, GameObject>(src, go));
            map[src] = go;
            Transform st = src.transform;
            if (st.GetType() != typeof(Transform)) { go.AddComponent(st.GetType()); CopyInto(st, go.transform, null, 0); }
            map[st] = go.transform;
            go.transform.CopyLocal(st);
            foreach (Component c in src.comps) if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            foreach (Transform k in st.kids) CloneTree(k.m_go, map, built).transform.SetParent(go.transform, false);
            return go;
        }

        // --- serialized-field copy (public or [SerializeField]; all state of the stand-in's own types) ---
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Type[] coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(GameObject), typeof(object), typeof(ValueType) };
        internal static bool IsStub(Type t) { return t.Assembly == typeof(Object).Assembly; }
        static bool IsDelegate(Type t) { return typeof(Delegate).IsAssignableFrom(t) || (t.IsArray && IsDelegate(t.GetElementType())) || (t.IsGenericType && t.GetGenericArguments().Any(IsDelegate)); }
        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && (t.IsSerializable || IsStub(t)) && !(t.Namespace ?? "").StartsWith("System") && !IsDelegate(t);
        }
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] r;
            if (fieldCache.TryGetValue(type, out r)) return r;
            var list = new List<FieldInfo>();
            for (Type x = type; x != null && !coreTypes.Contains(x); x = x.BaseType)
                foreach (FieldInfo f in x.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized || IsDelegate(f.FieldType)) continue;
                    if (IsStub(x) || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))) list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }
        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException)
            {
                object o = FormatterServices.GetUninitializedObject(t);
                if (o is Object) ((Object)o).m_name = "";
                return o;
            }
        }
        static void CopyInto(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            if (src is Behaviour) ((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
            foreach (FieldInfo f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object; Object m;
            if (!ReferenceEquals(o, null)) return map != null && map.TryGetValue(o, out m) ? m : v;
            Type t = v.GetType();
            if (t.IsValueType || v is string || depth > 10) return v;
            if (v is Array)
            {
                var a = (Array)v; Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) l.Add(CopyValue(x, map, depth + 1));
                return l;
            }
            if (!Serializable(t)) return v;
            object c = New(t);
            CopyInto(v, c, map, depth + 1);
            return c;
        }

        // --- destroy ---
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) PlayerLoop.destroys.Add(new KeyValuePair<Object, double>(obj, Time.now + t)); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).m_go : null);
            // Unity logs a warning and does nothing when DontDestroyOnLoad gets a GameObject or
            // Component that is not at the root of its hierarchy. This stub instead climbs to the
            // root and marks it, so the whole tree survives the scene load.
            if (go != null) go.transform.root.m_go.dontDestroy = true;
        }
        internal virtual void DestroyNow()
        {
            if (this is ScriptableObject) { PlayerLoop.Send(this, "OnDisable"); PlayerLoop.Send(this, "OnDestroy"); }
            destroyed = true;
        }
    }
}
