// Stand-in for the Unity engine: renderers, meshes, materials, shaders, property blocks, textures,
// sprites, GUI (nothing is drawn: each call is kept as a line of text), lights, audio, particles.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool e_enabled = true;
        Material[] m_materials = new Material[0];
        bool m_instanced;
        Dictionary<int, object> m_block;
        public bool enabled { get => e_enabled; set => e_enabled = value; }
        public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public bool isVisible => e_enabled && e_gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public bool receiveShadows { get; set; } = true;

        // World axis-aligned box around localBounds carried through the transform.
        public Bounds bounds
        {
            get
            {
                Bounds lb = localBounds;
                Vector3 c = lb.center, e = lb.extents;
                var t = transform;
                var b = new Bounds(t.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                return b;
            }
        }
        public Material sharedMaterial
        {
            get => m_materials.Length > 0 ? m_materials[0] : null;
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; m_instanced = false; }
        }
        public Material[] sharedMaterials { get => (Material[])m_materials.Clone(); set { m_materials = (Material[])(value ?? new Material[0]).Clone(); m_instanced = false; } }
        // The first access copies the shared materials, so changes stay with this renderer.
        public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; m_instanced = true; } }
        public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterials = value; m_instanced = true; } }
        void Instance()
        {
            if (m_instanced) return;
            m_instanced = true;
            for (int i = 0; i < m_materials.Length; i++)
                if (m_materials[i] != null) m_materials[i] = new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)" };
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_block = properties == null || properties.isEmpty ? null : new Dictionary<int, object>(properties.m_values);
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_block != null) foreach (var kv in m_block) dest.m_values[kv.Key] = kv.Value;
        }
        public bool HasPropertyBlock() => m_block != null;
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
    }
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }
    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public int vertexCount { get; set; }
    }
    public sealed class LODGroup : Component
    {
        public bool enabled { get; set; } = true;
        public int lodCount => 1;
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        Shader() { }
        public static Shader Find(string name)
        {
            if (!s_shaders.TryGetValue(name, out var s)) s_shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1;
            return id;
        }
    }

    // Properties exist once set (the stand-in has no shader source to declare them).
    public class Material : Object
    {
        readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
        readonly HashSet<string> m_keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.m_values) m_values[kv.Key] = kv.Value;
            m_keywords.UnionWith(source.m_keywords);
        }
        internal override Object CloneObject() => new Material(this);
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public bool HasProperty(string name) => m_values.ContainsKey(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => m_values.ContainsKey(nameID);
        T Get<T>(int id) => m_values.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetColor(string name, Color value) => m_values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => m_values[nameID] = value;
        public Color GetColor(string name) => Get<Color>(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Get<Color>(nameID);
        public void SetFloat(string name, float value) => m_values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => m_values[nameID] = value;
        public float GetFloat(string name) => Get<float>(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get<float>(nameID);
        public void SetInt(string name, int value) => SetFloat(name, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetVector(string name, Vector4 value) => m_values[Shader.PropertyToID(name)] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(Shader.PropertyToID(name));
        public void SetTexture(string name, Texture value) => m_values[Shader.PropertyToID(name)] = value;
        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name));
        public void EnableKeyword(string keyword) => m_keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_keywords.Contains(keyword);
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
        public bool isEmpty => m_values.Count == 0;
        public void Clear() => m_values.Clear();
        public void SetColor(string name, Color value) => m_values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => m_values[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_values.TryGetValue(nameID, out var v) && v is Color c ? c : default;
        public void SetFloat(string name, float value) => m_values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => m_values[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_values.TryGetValue(nameID, out var v) && v is float f ? f : 0f;
        public bool HasColor(int nameID) => m_values.TryGetValue(nameID, out var v) && v is Color;
        public bool HasColor(string name) => HasColor(Shader.PropertyToID(name));
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public sealed class Texture2D : Texture
    {
        static Texture2D s_white;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public static Texture2D whiteTexture => s_white ??= new Texture2D(4, 4) { name = "white" };
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }
    public sealed class Sprite : Object
    {
        public Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public class GUIStyleState { public Color textColor = Color.white; public Texture2D background; }
    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; richText = other.richText; wordWrap = other.wordWrap;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool richText { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }
    public sealed class GUISkin : Object
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
    }

    // Nothing is drawn; each call appends "Kind [x=.. y=.. w=.. h=..] text" to Drawn (host API),
    // which is cleared at the start of every frame's OnGUI pass.
    public static class GUI
    {
        static readonly List<string> s_drawn = new List<string>();
        static GUISkin s_skin;
        public static IReadOnlyList<string> Drawn => s_drawn;
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static GUISkin skin { get => s_skin ??= new GUISkin(); set => s_skin = value; }

        static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
        static void Add(string kind, Rect r, string text) => s_drawn.Add($"{kind} [x={F(r.x)} y={F(r.y)} w={F(r.width)} h={F(r.height)}] {text}");
        internal static void BeginFrame() => s_drawn.Clear();

        public static void Box(Rect position, string text) => Add("Box", position, text);
        public static void Box(Rect position, string text, GUIStyle style) => Add("Box", position, text);
        public static void Label(Rect position, string text) => Add("Label", position, text);
        public static void Label(Rect position, string text, GUIStyle style) => Add("Label", position, text);
        public static bool Button(Rect position, string text) { Add("Button", position, text); return false; }
        public static void DrawTexture(Rect position, Texture image) => Add("Texture", position, image != null ? image.name : "");
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) => DrawTexture(position, image);
    }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isEmitting => isPlaying;
        public void Play() => isPlaying = true;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Stop(bool withChildren) => isPlaying = false;
        public void Clear() { }
        public void Emit(int count) { }
    }
}
