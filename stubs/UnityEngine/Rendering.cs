// Stand-in for Unity's rendering side (cameras, renderers, materials, art assets, lights, particles, GUI): nothing is drawn;
// these are plain holders of the values the scripts set and read. Art assets are blank placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public partial class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name) { int id; if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1; return id; }
    }

    public partial class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        internal Renderer owner;
        public Material() { }
        public Material(Material source) { name = source.name; renderQueue = source.renderQueue; props = new Dictionary<string, object>(source.props); }
        public int renderQueue { get; set; } = 2000;
        T Get<T>(string n, T d) { object v; return props.TryGetValue(n, out v) && v is T ? (T)v : d; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", new Vector2(1, 1)); } set { props["_MainTex_Scale"] = value; } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { props["_MainTex_Offset"] = value; } }
        public void SetColor(string n, Color c) { props[n] = c; }
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetFloat(string n, float v) { props[n] = v; }
        /// <summary>
        /// In Unity, an ID from Shader.PropertyToID names the same property as its string. This
        /// stub stores values set by ID under a separate "#"+id key, so GetFloat with the name does
        /// not see them. Example: SetFloat(PropertyToID("_Glow"), 2) followed by GetFloat("_Glow")
        /// returns 0 here, where Unity returns 2.
        /// </summary>
        public void SetFloat(int id, float v) { props["#" + id] = v; }
        public float GetFloat(string n) => Get(n, 0f);
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public Texture GetTexture(string n) => Get<Texture>(n, null);
    }

    public partial class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }

    public partial class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>
        /// Unity's EncodeToPNG returns the texture encoded as PNG bytes, and ReadPixels above
        /// copies from the active render target. Here ReadPixels does nothing and EncodeToPNG gives
        /// an empty array.
        /// </summary>
        public byte[] EncodeToPNG() => new byte[0];
    }

    public partial class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
    }

    public partial class Cubemap : Texture { }
    public partial class Sprite : Object { }
    public partial class Font : Object { }
    public partial class Mesh : Object { }
    public partial class MeshFilter : Component { }

    public partial class Renderer : Component
    {
        Material[] mats = new Material[0];
        public bool enabled { get; set; } = true;
        // as in Unity, material/materials give this renderer its own copies of shared materials; sharedMaterial doesn't copy
        public Material material { get { return materials[0]; } set { sharedMaterial = value; if (value != null) value.owner = this; } }
        public Material sharedMaterial
        {
            get { if (mats.Length == 0) mats = new[] { new Material() }; return mats[0]; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        public Material[] materials
        {
            get
            {
                if (mats.Length == 0) mats = new[] { new Material() };
                for (int i = 0; i < mats.Length; i++) if (mats[i] != null && mats[i].owner != this) mats[i] = new Material(mats[i]) { owner = this };
                return mats;
            }
            set { mats = value ?? new Material[0]; foreach (Material m in mats) if (m != null) m.owner = this; }
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3>();
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Gradient colorGradient { get; set; }
        /// <summary>
        /// Unity logs an error when the index is at or past positionCount. This stub instead pads
        /// the list with zero vectors up to the index. Example: SetPosition(3, p) on an empty list
        /// stores three zero vectors and then p.
        /// </summary>
        public void SetPosition(int index, Vector3 p) { while (points.Count <= index) points.Add(Vector3.zero); points[index] = p; }
    }

    public partial class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public bool emitting { get; set; } = true;
    }

    public partial class Camera : Behaviour
    {
        // the camera on the object tagged MainCamera
        public static Camera main { get { GameObject go = GameObject.FindGameObjectWithTag("MainCamera"); return go != null ? go.GetComponent<Camera>() : null; } }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }
        public void Render() { }
        int W => targetTexture != null ? targetTexture.width : Screen.width;
        int H => targetTexture != null ? targetTexture.height : Screen.height;
        // plain orthographic mapping along the camera's forward axis: 2*orthographicSize world units over the screen height
        float Scale => orthographicSize * 2f / H;
        /// <summary>
        /// Unity cameras project in perspective with fieldOfView unless they are set orthographic.
        /// These mappings ignore fieldOfView and treat every camera as orthographic. Example: on a
        /// 1920x1080 screen with orthographicSize 5, Scale is 10/1080 world units per pixel, so a
        /// point one unit to the camera's right maps to x = 108 + 960 = 1068.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(l.x / Scale + W / 2f, l.y / Scale + H / 2f, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => transform.position + transform.rotation * new Vector3((s.x - W / 2f) * Scale, (s.y - H / 2f) * Scale, s.z);
    }

    public partial class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public partial class ParticleSystem : Component
    {
        public partial struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float v) => new MinMaxCurve { constant = v };
        }
        public partial struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient { color = c };
        }
        public partial struct Particle
        {
            public Vector3 position { get; set; }
            public Color startColor { get; set; }
            public float startSize { get; set; }
        }
        // the modules are views on their particle system, so setting a member of a copy changes the system
        public partial struct MainModule
        {
            readonly ParticleSystem ps;
            public MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value; } }
            public MinMaxCurve startSize { get { return ps.startSize; } set { ps.startSize = value; } }
        }
        public partial struct EmissionModule
        {
            readonly ParticleSystem ps;
            public EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get { return ps.rateOverTime; } set { ps.rateOverTime = value; } }
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
        }
        MinMaxGradient startColor = Color.white;
        MinMaxCurve startSize = 1f, rateOverTime = 10f;
        bool emissionEnabled = true;
        Particle[] particles = new Particle[0];
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void SetParticles(Particle[] ps, int size) { particles = new Particle[Math.Max(0, Math.Min(size, ps.Length))]; Array.Copy(ps, particles, particles.Length); }
    }

    public partial class GUIStyle
    {
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }
    public partial class GUIStyleState { public Color textColor { get; set; } = Color.black; }

    public static partial class GUI
    {
        public static string lastLabel;                                  // what the last Label drew
        public static void Label(Rect position, string text, GUIStyle style) { lastLabel = text; }
    }
}
