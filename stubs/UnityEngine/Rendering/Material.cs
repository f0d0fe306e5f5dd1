// Stand-in for Unity (UnityEngine): Material, Shader and MaterialPropertyBlock as property tables (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    internal class PropertyTable
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();
        internal void Set(int id, object value) => values[id] = value;
        internal T Get<T>(int id) => values.TryGetValue(id, out var v) && v is T t ? t : default;
        internal bool Has(int id) => values.ContainsKey(id);
        internal void CopyFrom(PropertyTable other) { values.Clear(); foreach (var kv in other.values) values[kv.Key] = kv.Value; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<string> names = new List<string>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly PropertyTable globals = new PropertyTable();
        static readonly HashSet<string> globalKeywords = new HashSet<string>();

        internal Shader() { }

        /// <summary>
        /// Any name gives a Shader, made and cached on first request, unlike Unity, where Find
        /// returns null for a shader it cannot locate.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) { id = names.Count + 1; ids[name] = id; names.Add(name); }
            return id;
        }

        internal static string IDToName(int id) => id > 0 && id <= names.Count ? names[id - 1] : "";

        public static void SetGlobalFloat(string name, float value) => globals.Set(PropertyToID(name), value);
        public static void SetGlobalFloat(int id, float value) => globals.Set(id, value);
        public static void SetGlobalInt(string name, int value) => globals.Set(PropertyToID(name), (float)value);
        public static void SetGlobalInt(int id, int value) => globals.Set(id, (float)value);
        public static void SetGlobalColor(string name, Color value) => globals.Set(PropertyToID(name), value);
        public static void SetGlobalColor(int id, Color value) => globals.Set(id, value);
        public static void SetGlobalVector(string name, Vector4 value) => globals.Set(PropertyToID(name), value);
        public static void SetGlobalVector(int id, Vector4 value) => globals.Set(id, value);
        public static void SetGlobalTexture(string name, Texture value) => globals.Set(PropertyToID(name), value);
        public static void SetGlobalTexture(int id, Texture value) => globals.Set(id, value);
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => globals.Set(PropertyToID(name), value);
        public static void SetGlobalMatrix(int id, Matrix4x4 value) => globals.Set(id, value);
        public static float GetGlobalFloat(string name) => globals.Get<float>(PropertyToID(name));
        public static float GetGlobalFloat(int id) => globals.Get<float>(id);
        public static int GetGlobalInt(string name) => (int)globals.Get<float>(PropertyToID(name));
        public static int GetGlobalInt(int id) => (int)globals.Get<float>(id);
        public static Color GetGlobalColor(string name) => globals.Get<Color>(PropertyToID(name));
        public static Color GetGlobalColor(int id) => globals.Get<Color>(id);
        public static Vector4 GetGlobalVector(string name) => globals.Get<Vector4>(PropertyToID(name));
        public static Vector4 GetGlobalVector(int id) => globals.Get<Vector4>(id);
        public static Texture GetGlobalTexture(string name) => globals.Get<Texture>(PropertyToID(name));
        public static Texture GetGlobalTexture(int id) => globals.Get<Texture>(id);
        public static Matrix4x4 GetGlobalMatrix(string name) => globals.Get<Matrix4x4>(PropertyToID(name));
        public static Matrix4x4 GetGlobalMatrix(int id) => globals.Get<Matrix4x4>(id);
        public static void EnableKeyword(string keyword) => globalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => globalKeywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => globalKeywords.Contains(keyword);
    }

    public class Material : Object
    {
        internal PropertyTable props = new PropertyTable();
        internal List<string> keywords = new List<string>();

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public void CopyPropertiesFromMaterial(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            props = new PropertyTable();
            props.CopyFrom(source.props);
            keywords = new List<string>(source.keywords);
        }

        static int ST(int id) => Shader.PropertyToID(Shader.IDToName(id) + "_ST");

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        /// <summary>
        /// A property counts as present once a value or a texture offset or scale has been set for
        /// it on this material, whereas Unity asks whether the material's shader declares that
        /// property.
        /// </summary>
        public bool HasProperty(int id) => props.Has(id) || props.Has(ST(id));

        public void SetFloat(string name, float value) => props.Set(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => props.Set(id, value);
        public void SetInt(string name, int value) => props.Set(Shader.PropertyToID(name), (float)value);
        public void SetInt(int id, int value) => props.Set(id, (float)value);
        public void SetColor(string name, Color value) => props.Set(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => props.Set(id, value);
        public void SetVector(string name, Vector4 value) => props.Set(Shader.PropertyToID(name), value);
        public void SetVector(int id, Vector4 value) => props.Set(id, value);
        public void SetTexture(string name, Texture value) => props.Set(Shader.PropertyToID(name), value);
        public void SetTexture(int id, Texture value) => props.Set(id, value);
        public void SetMatrix(string name, Matrix4x4 value) => props.Set(Shader.PropertyToID(name), value);
        public void SetMatrix(int id, Matrix4x4 value) => props.Set(id, value);

        public float GetFloat(string name) => props.Get<float>(Shader.PropertyToID(name));
        public float GetFloat(int id) => props.Get<float>(id);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int id) => (int)GetFloat(id);
        public Color GetColor(string name) => props.Get<Color>(Shader.PropertyToID(name));
        public Color GetColor(int id) => props.Get<Color>(id);
        public Vector4 GetVector(string name) => props.Get<Vector4>(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => props.Get<Vector4>(id);
        public Texture GetTexture(string name) => props.Get<Texture>(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => props.Get<Texture>(id);
        public Matrix4x4 GetMatrix(string name) => props.Get<Matrix4x4>(Shader.PropertyToID(name));
        public Matrix4x4 GetMatrix(int id) => props.Get<Matrix4x4>(id);

        Vector4 GetST(int id) => props.values.TryGetValue(ST(id), out var v) ? (Vector4)v : new Vector4(1, 1, 0, 0);
        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int id, Vector2 value) { var st = GetST(id); props.Set(ST(id), new Vector4(st.x, st.y, value.x, value.y)); }
        public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);
        public void SetTextureScale(int id, Vector2 value) { var st = GetST(id); props.Set(ST(id), new Vector4(value.x, value.y, st.z, st.w)); }
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int id) { var st = GetST(id); return new Vector2(st.z, st.w); }
        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));
        public Vector2 GetTextureScale(int id) { var st = GetST(id); return new Vector2(st.x, st.y); }

        public void EnableKeyword(string keyword) { if (!keywords.Contains(keyword)) keywords.Add(keyword); }
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertyTable props = new PropertyTable();

        public bool isEmpty => props.values.Count == 0;
        public void Clear() => props.values.Clear();

        public void SetFloat(string name, float value) => props.Set(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => props.Set(id, value);
        public void SetInt(string name, int value) => props.Set(Shader.PropertyToID(name), (float)value);
        public void SetInt(int id, int value) => props.Set(id, (float)value);
        public void SetColor(string name, Color value) => props.Set(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => props.Set(id, value);
        public void SetVector(string name, Vector4 value) => props.Set(Shader.PropertyToID(name), value);
        public void SetVector(int id, Vector4 value) => props.Set(id, value);
        public void SetTexture(string name, Texture value) => props.Set(Shader.PropertyToID(name), value);
        public void SetTexture(int id, Texture value) => props.Set(id, value);

        public float GetFloat(string name) => props.Get<float>(Shader.PropertyToID(name));
        public float GetFloat(int id) => props.Get<float>(id);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int id) => (int)GetFloat(id);
        public Color GetColor(string name) => props.Get<Color>(Shader.PropertyToID(name));
        public Color GetColor(int id) => props.Get<Color>(id);
        public Vector4 GetVector(string name) => props.Get<Vector4>(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => props.Get<Vector4>(id);
        public Texture GetTexture(string name) => props.Get<Texture>(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => props.Get<Texture>(id);
    }
}
