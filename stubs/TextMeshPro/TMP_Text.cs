// Stand-in for TextMeshPro (TMPro): TMP_Text/TextMeshPro text state, SetText formatting and an estimated text mesh.
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : MonoBehaviour
    {
        public string m_text = "";
        public float m_fontSize = 36f;
        public Color m_fontColor = Color.white;
        public VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
        public TMP_ColorGradient m_fontColorGradientPreset;
        public TMP_FontAsset m_fontAsset;
        [NonSerialized] Renderer m_renderer;
        [NonSerialized] Mesh m_mesh;
        [NonSerialized] Bounds m_bounds;

        /// <summary>
        /// Setting text rebuilds the mesh at once here, whereas TextMeshPro only marks the text
        /// dirty and regenerates the mesh later, during rendering or on ForceMeshUpdate.
        /// </summary>
        public string text { get => m_text; set { m_text = value ?? ""; UpdateMesh(); } }
        public float fontSize { get => m_fontSize; set { m_fontSize = value; UpdateMesh(); } }
        /// <summary>
        /// TextMeshPro rewrites vertex colours when color or colorGradient changes. This stub only
        /// stores the value, and the quad built below carries no colours at all.
        /// </summary>
        public Color color { get => m_fontColor; set => m_fontColor = value; }
        public VertexGradient colorGradient { get => m_fontColorGradient; set => m_fontColorGradient = value; }
        public TMP_ColorGradient colorGradientPreset { get => m_fontColorGradientPreset; set => m_fontColorGradientPreset = value; }
        public TMP_FontAsset font { get => m_fontAsset != null ? m_fontAsset : TMP_FontAsset.Default; set => m_fontAsset = value; }
        public Material fontSharedMaterial { get => renderer.sharedMaterial; set => renderer.sharedMaterial = value; }
        public Material fontMaterial { get => renderer.material; set => renderer.material = value; }
        public Bounds bounds => m_bounds;

        public Renderer renderer
        {
            get
            {
                if (m_renderer == null)
                {
                    m_renderer = GetComponent<Renderer>();
                    if (m_renderer == null) m_renderer = gameObject.AddComponent<MeshRenderer>();
                }
                return m_renderer;
            }
        }

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0, 0f);
        public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1);
        public void ForceMeshUpdate() => UpdateMesh();

        protected void Awake() => UpdateMesh();

        // TextMeshPro's own formatting: {i} inserts arg i with no decimals; {i:N} gives N decimals; {i:00.0} pads and sets decimals.
        static string Format(string source, float arg0, float arg1)
        {
            if (source == null) return "";
            var sb = new StringBuilder(source.Length + 8);
            for (int i = 0; i < source.Length; i++)
            {
                int close = source[i] == '{' ? source.IndexOf('}', i) : -1;
                if (close > i + 1 && (source[i + 1] == '0' || source[i + 1] == '1') && (close == i + 2 || source[i + 2] == ':'))
                {
                    float v = source[i + 1] == '0' ? arg0 : arg1;
                    sb.Append(FormatNumber(v, close == i + 2 ? "" : source.Substring(i + 3, close - i - 3)));
                    i = close;
                }
                else sb.Append(source[i]);
            }
            return sb.ToString();
        }

        static string FormatNumber(float value, string spec)
        {
            int decimals = 0, integerDigits = 1;
            int dot = spec.IndexOf('.');
            if (dot >= 0) { integerDigits = Math.Max(1, dot); decimals = spec.Length - dot - 1; }
            else if (spec.Length > 0 && !int.TryParse(spec, out decimals)) decimals = 0;
            decimals = Mathf.Clamp(decimals, 0, 9);
            double rounded = Math.Round((double)value, decimals, MidpointRounding.AwayFromZero);
            string format = new string('0', integerDigits) + (decimals > 0 ? "." + new string('0', decimals) : "");
            return rounded.ToString(format, CultureInfo.InvariantCulture);
        }

        static readonly Regex Tags = new Regex("<[^>]*>");

        // One quad covering the estimated text block (line height fontSize/10, average glyph width 0.55 of it), centred on the pivot.
        void UpdateMesh()
        {
            // TextMeshPro lays out one quad per glyph from the font's metrics, alignment and
            // wrapping. This estimate uses none of those, so bounds always stays centred on the
            // pivot and only its size follows the text. Rich-text tags are dropped, a sprite tag
            // counts as one character and <br> counts as a line break.
            string visible = Tags.Replace(m_text ?? "", m => m.Value.StartsWith("<sprite") ? "M" : m.Value == "<br>" ? "\n" : "");
            string[] lines = visible.Split('\n');
            int longest = 0;
            foreach (var line in lines) longest = Math.Max(longest, line.TrimEnd().Length);
            float lineHeight = m_fontSize * 0.1f;
            Vector3 size = longest == 0 ? Vector3.zero : new Vector3(longest * lineHeight * 0.55f, lines.Length * lineHeight, 0f);
            m_bounds = new Bounds(Vector3.zero, size);

            var filter = GetComponent<MeshFilter>();
            if (filter == null) filter = gameObject.AddComponent<MeshFilter>();
            if (renderer.sharedMaterial == null) renderer.sharedMaterial = font.material;
            if (m_mesh == null) m_mesh = new Mesh { name = "TextMeshPro Mesh" };
            if (filter.sharedMesh != m_mesh) filter.sharedMesh = m_mesh;
            Vector3 e = size * 0.5f;
            m_mesh.vertices = new[] { new Vector3(-e.x, -e.y, 0), new Vector3(-e.x, e.y, 0), new Vector3(e.x, e.y, 0), new Vector3(e.x, -e.y, 0) };
            m_mesh.triangles = new[] { 0, 1, 2, 2, 3, 0 };
            m_mesh.RecalculateBounds();
        }
    }

    [RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
    public class TextMeshPro : TMP_Text { }

    [Serializable]
    public struct VertexGradient
    {
        public Color topLeft, topRight, bottomLeft, bottomRight;

        public VertexGradient(Color color) { topLeft = topRight = bottomLeft = bottomRight = color; }
        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0; topRight = color1; bottomLeft = color2; bottomRight = color3;
        }
    }

    public class TMP_ColorGradient : ScriptableObject
    {
        public Color topLeft = Color.white, topRight = Color.white, bottomLeft = Color.white, bottomRight = Color.white;
    }

    public class TMP_FontAsset : ScriptableObject
    {
        public string characters = "";
        public Material material;
        [NonSerialized] System.Collections.Generic.HashSet<char> set;
        static TMP_FontAsset defaultAsset;

        // Printable ASCII and Latin-1, as the default LiberationSans SDF asset.
        public static TMP_FontAsset Default
        {
            get
            {
                if (defaultAsset is null)
                {
                    var sb = new StringBuilder();
                    for (char c = ' '; c <= '~'; c++) sb.Append(c);
                    for (char c = '\u00A0'; c <= '\u00FF'; c++) sb.Append(c);
                    defaultAsset = Create("LiberationSans SDF", sb.ToString());
                }
                return defaultAsset;
            }
        }

        public static TMP_FontAsset Create(string name, string characters)
        {
            var asset = CreateInstance<TMP_FontAsset>();
            asset.name = name;
            asset.characters = characters ?? "";
            asset.material = new Material((Shader)null) { name = name + " Material" };
            return asset;
        }

        public bool HasCharacter(char character) => (set ??= new System.Collections.Generic.HashSet<char>(characters ?? "")).Contains(character);
    }
}
