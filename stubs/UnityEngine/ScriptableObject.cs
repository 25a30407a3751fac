// Stand-in for UnityEngine.ScriptableObject: data assets; CreateInstance calls Awake and OnEnable, as Unity does.
using System;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(string className) { return CreateInstance(Resources.FindType(className)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = Make(type);
            PlayerLoop.Send(o, "Awake");
            PlayerLoop.Send(o, "OnEnable");
            return o;
        }
        internal static ScriptableObject Make(Type type) { return (ScriptableObject)New(type); }
    }
}
