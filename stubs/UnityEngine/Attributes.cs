// Stand-in for Unity's editor/serialization attributes used by the game's scripts (no effect outside the editor).
using System;

namespace UnityEngine
{
    public partial class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public partial class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)]
    public partial class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public partial class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public partial class TextAreaAttribute : Attribute { public readonly int minLines, maxLines; public TextAreaAttribute() { minLines = 3; maxLines = 3; } public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; } }
    [AttributeUsage(AttributeTargets.Class)]
    public partial class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)] public partial class PreserveAttribute : Attribute { }
}
