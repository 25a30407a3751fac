// Stand-in for UnityEngine.ScriptableObject: data assets (Resources builds them; no script creates one).
using System;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        internal static ScriptableObject Make(Type type) { return (ScriptableObject)New(type); }
    }
}
