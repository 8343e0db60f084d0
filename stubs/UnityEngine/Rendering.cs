// Stand-in for the Unity engine: renderers, meshes, materials, shaders, property blocks, sprites,
// GUI (nothing is drawn: each call is kept as a line of text), lights, audio, particles.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// The bounds here come from localBounds carried through the transform rather than from a mesh.
    /// Materials and property blocks keep their values in plain dictionaries, keyed by shader
    /// property IDs that are handed out from 1 in the order names are first seen.
    /// </summary>
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        Dictionary<int, object> m_block;
        public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);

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
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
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
    public class SkinnedMeshRenderer : Renderer { }
    public sealed class MeshFilter : Component { }
    public sealed class LODGroup : Component { }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        Shader() { }
        /// <summary>
        /// Any name gives a shader: it is created on the first request and cached after that. Unity
        /// instead returns null for a shader it cannot find.
        /// </summary>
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
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.m_values) m_values[kv.Key] = kv.Value;
        }
        internal override Object CloneObject() => new Material(this);
        public Shader shader { get; set; }
        public bool HasProperty(string name) => m_values.ContainsKey(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => m_values.ContainsKey(nameID);
        public void SetColor(string name, Color value) => m_values[Shader.PropertyToID(name)] = value;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
        public bool isEmpty => m_values.Count == 0;
        public void Clear() => m_values.Clear();
        public void SetColor(int nameID, Color value) => m_values[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_values.TryGetValue(nameID, out var v) && v is Color c ? c : default;
    }

    public sealed class Sprite : Object
    {
        public Sprite() { }
    }

    // Nothing is drawn; each call appends "Kind [x=.. y=.. w=.. h=..] text" to Drawn (host API),
    // which is cleared at the start of every frame's OnGUI pass.
    public static class GUI
    {
        static readonly List<string> s_drawn = new List<string>();
        public static IReadOnlyList<string> Drawn => s_drawn;

        static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
        static void Add(string kind, Rect r, string text) => s_drawn.Add($"{kind} [x={F(r.x)} y={F(r.y)} w={F(r.width)} h={F(r.height)}] {text}");
        internal static void BeginFrame() => s_drawn.Clear();

        public static void Box(Rect position, string text) => Add("Box", position, text);
        public static void Label(Rect position, string text) => Add("Label", position, text);
    }

    public sealed class Light : Behaviour { }
    public sealed class AudioSource : Behaviour { }
    public sealed class ParticleSystem : Component { }
}
