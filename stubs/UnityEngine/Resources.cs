// Stand-in for UnityEngine.Resources: reads the assets that jobs need from <Resources.root>/<path>.json
// (root default: "<current directory>/Resources"; path separators '/' or '\', names matched case-insensitively).
// Format (Newtonsoft.Json):
//  * data asset (ScriptableObject, or any other Object type):  { "$type": "Item", "field": value, ... }
//    "$type" is a class name (or full name) from any loaded assembly; the fields filled are the ones Unity serializes
//    (public or [SerializeField]; all fields and settable properties of the stand-in's own types). As Unity's serializer
//    leaves them, strings, arrays, lists, [Serializable] classes and structs the file leaves out are empty, not null.
//  * prefab (GameObject):  { "name": "X", "tag": "Untagged", "layer": 0, "active": true,
//      "localPosition": {"x":0,"y":0,"z":0}, "localEulerAngles": {...}, "localScale": {...},
//      "components": [ { "$type": "SplashControl", "enabled": true, "field": value, ... } ],  ("$type": "RectTransform" replaces the Transform)
//      "children": [ { same shape } ] }
//    Load returns the prefab as a template that is never updated; Instantiate clones it.
//  * a field holding an Object reference takes a string: "@a/b" = the object at path a/b inside the same prefab
//    ("@" = its root; gives the GameObject, its Transform or its component of the field's type), any other string =
//    Resources.Load(string, field type). An inline { "$type": ... } object makes a nested data asset.
//  * art (Sprite, Texture2D, AudioClip, Material, Font...) needs no file: Load<Sprite>("x") gives a blank placeholder named "x".
// Loaded assets are cached per path (the same object each time) until PlayerLoop.Reset().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static partial class Resources
    {
        public static string root = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            string file = Locate(path + ".json", false);
            return file != null ? As(LoadFile(path, file), systemTypeInstance) : Art(path, systemTypeInstance);
        }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            string dir = Locate(path, true);
            var found = new List<Object>();
            if (dir == null) { Object one = Load(path, systemTypeInstance); if (one != null && Locate(path + ".json", false) != null) found.Add(one); }
            else
                foreach (string f in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f.Replace('\\', '/'), StringComparer.Ordinal))
                {
                    string rel = f.Substring(root.TrimEnd('/', '\\').Length + 1).Replace('\\', '/');
                    Object o = As(LoadFile(rel.Substring(0, rel.Length - 5), f), systemTypeInstance);
                    if (o != null) found.Add(o);
                }
            Array a = Array.CreateInstance(systemTypeInstance, found.Count);
            for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
            return (Object[])a;
        }

        static string Norm(string path) { return path.Replace('\\', '/').Trim('/'); }
        static Object As(Object o, Type t)
        {
            if (o is GameObject && typeof(Component).IsAssignableFrom(t)) return ((GameObject)o).GetComponent(t);
            return t.IsInstanceOfType(o) ? o : null;
        }
        static Object Art(string path, Type t)
        {
            if (t.IsAbstract || t == typeof(Object) || typeof(GameObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) || typeof(ScriptableObject).IsAssignableFrom(t)) return null;
            Object o;
            string key = path + "|" + t.FullName;
            if (!cache.TryGetValue(key, out o)) { o = (Object)Object.New(t); o.name = path.Split('/').Last(); cache[key] = o; }
            return o;
        }
        // the file or folder at rel under root, each name matched exactly or else case-insensitively
        static string Locate(string rel, bool dir)
        {
            string cur = root;
            string[] segs = rel.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < segs.Length; i++)
            {
                if (!Directory.Exists(cur)) return null;
                bool last = i == segs.Length - 1;
                string exact = Path.Combine(cur, segs[i]);
                if (last ? (dir ? Directory.Exists(exact) : File.Exists(exact)) : Directory.Exists(exact)) { cur = exact; continue; }
                cur = (last && !dir ? Directory.GetFiles(cur) : Directory.GetDirectories(cur))
                    .FirstOrDefault(p => string.Equals(Path.GetFileName(p), segs[i], StringComparison.OrdinalIgnoreCase));
                if (cur == null) return null;
            }
            return segs.Length == 0 ? (dir && Directory.Exists(root) ? root : null) : cur;
        }

        static Object LoadFile(string path, string file)
        {
            Object o;
            if (cache.TryGetValue(path, out o)) return o;
            JObject jo = JObject.Parse(File.ReadAllText(file));
            string name = path.Split('/').Last();
            o = jo["$type"] != null ? Asset(jo, typeof(Object), null) : Prefab(jo, name);
            o.name = jo["$type"] != null || jo["name"] == null ? name : (string)jo["name"];
            return cache[path] = o;
        }

        // --- types ---
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            t = asms.Select(a => a.GetType(name)).FirstOrDefault(x => x != null)
                ?? asms.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                       .FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
            if (t == null) throw new ArgumentException("Resources: unknown type '" + name + "'");
            return types[name] = t;
        }

        // --- reading JSON ---
        static Object Asset(JObject jo, Type fieldType, Func<string, Type, Object> local)
        {
            Type t = jo["$type"] != null ? FindType((string)jo["$type"]) : fieldType;
            Object o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.Make(t) : (Object)Object.New(t);
            Fill(o, jo, local);
            if (o is ScriptableObject) { PlayerLoop.Send(o, "Awake"); PlayerLoop.Send(o, "OnEnable"); }
            return o;
        }
        static void Fill(object target, JObject jo, Func<string, Type, Object> local)
        {
            jo.Remove("$type");
            var s = new JsonSerializer { ContractResolver = Resolver.instance, ObjectCreationHandling = ObjectCreationHandling.Replace };
            s.Converters.Add(new RefConverter { local = local });
            using (JsonReader r = jo.CreateReader()) s.Populate(r, target);
            NoNulls(target, 0);
        }
        // as Unity's serializer: serialized strings, arrays, lists and [Serializable] class fields are never null,
        // inside [Serializable] struct fields and the elements of a list or array too (a struct is filled as a boxed copy, then written back)
        static void NoNulls(object o, int depth)
        {
            if (depth > 10) return;
            foreach (FieldInfo f in Object.SerializedFields(o.GetType()))
            {
                Type t = f.FieldType;
                if ((t.IsValueType && !Struct(t)) || typeof(Object).IsAssignableFrom(t) || Object.IsStub(f.DeclaringType)) continue;
                object v = f.GetValue(o);
                if (v == null) f.SetValue(o, v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Object.New(t));
                if (v is System.Collections.IList)
                {
                    var l = (System.Collections.IList)v;
                    for (int i = 0; i < l.Count; i++)
                        if (l[i] != null && !(l[i] is string) && !(l[i] is Object) && (!l[i].GetType().IsValueType || Struct(l[i].GetType()))) { object e = l[i]; NoNulls(e, depth + 1); l[i] = e; }
                }
                else if (!(v is string)) { NoNulls(v, depth + 1); f.SetValue(o, v); }
            }
        }
        static bool Struct(Type t) { return t.IsValueType && !t.IsEnum && t.IsSerializable && !Object.IsStub(t) && !(t.Namespace ?? "").StartsWith("System"); }

        static GameObject Prefab(JObject jo, string name)
        {
            var fills = new List<KeyValuePair<object, JObject>>();
            bool was = PlayerLoop.buildingTemplate;
            PlayerLoop.buildingTemplate = true;
            GameObject go;
            try { go = Build(jo, name, fills); } finally { PlayerLoop.buildingTemplate = was; }
            Func<string, Type, Object> local = (p, t) =>
            {
                Transform tr = p == "" ? go.transform : go.transform.Find(p);
                if (tr == null) return null;
                return t.IsAssignableFrom(typeof(GameObject)) ? (Object)tr.gameObject : typeof(Transform).IsAssignableFrom(t) ? tr : tr.gameObject.GetComponent(t);
            };
            foreach (var f in fills) Fill(f.Key, f.Value, local);
            return go;
        }
        static GameObject Build(JObject jo, string name, List<KeyValuePair<object, JObject>> fills)
        {
            var go = new GameObject((string)jo["name"] ?? name);
            go.tag = (string)jo["tag"] ?? go.tag;
            go.layer = (int?)jo["layer"] ?? 0;
            go.m_active = (bool?)jo["active"] ?? true;
            foreach (JObject c in (jo["components"] as JArray ?? new JArray()).OfType<JObject>())
            {
                Component comp = go.AddComponent(FindType((string)c["$type"]));
                fills.Add(new KeyValuePair<object, JObject>(comp, c));
            }
            Transform t = go.transform;
            if (jo["localPosition"] != null) t.localPosition = jo["localPosition"].ToObject<Vector3>();
            if (jo["localEulerAngles"] != null) t.localEulerAngles = jo["localEulerAngles"].ToObject<Vector3>();
            if (jo["localScale"] != null) t.localScale = jo["localScale"].ToObject<Vector3>();
            foreach (JObject k in (jo["children"] as JArray ?? new JArray()).OfType<JObject>())
                Build(k, "GameObject", fills).transform.SetParent(t, false);
            return go;
        }

        class Resolver : DefaultContractResolver
        {
            public static readonly Resolver instance = new Resolver();
            protected override JsonContract CreateContract(Type t)
            {
                return typeof(Object).IsAssignableFrom(t) ? CreateObjectContract(t) : base.CreateContract(t);
            }
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                var list = new List<MemberInfo>(Object.SerializedFields(t));
                for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
                    if (Object.IsStub(x) && x != typeof(Object) && x != typeof(GameObject) && x != typeof(Component) && x != typeof(Transform))
                        list.AddRange(x.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public)
                            .Where(p => p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0));
                return list.GroupBy(m => m.Name).Select(g => g.First()).ToList();
            }
            // as Unity's serializer: a class is made without running a constructor that takes parameters
            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                JsonObjectContract c = base.CreateObjectContract(t);
                if (!t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) c.DefaultCreator = () => Object.New(t);
                return c;
            }
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                JsonProperty p = base.CreateProperty(m, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        class RefConverter : JsonConverter
        {
            public Func<string, Type, Object> local;
            public override bool CanConvert(Type t) { return typeof(Object).IsAssignableFrom(t); }
            public override bool CanWrite { get { return false; } }
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s) { throw new NotSupportedException(); }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                if (r.TokenType == JsonToken.Null) return null;
                if (r.TokenType == JsonToken.String)
                {
                    string v = (string)r.Value;
                    return v.StartsWith("@") && local != null ? local(v.Substring(1), t) : Load(v, t);
                }
                return Asset(JObject.Load(r), t, local);
            }
        }
    }
}
