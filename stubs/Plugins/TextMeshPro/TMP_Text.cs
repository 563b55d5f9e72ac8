// Stand-in for the TextMesh Pro plugin: TMP_Text, the text, colour and glyph mesh shared by its text components.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : MonoBehaviour
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected Color m_fontColor = Color.white;
        [SerializeField] protected float m_fontSize = 36f;
        [System.NonSerialized] protected bool m_isDirty = true;

        public string text
        {
            get { return m_text; }
            set { m_text = value; m_isDirty = true; }
        }

        public Color color
        {
            get { return m_fontColor; }
            set { m_fontColor = value; m_isDirty = true; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; m_isDirty = true; }
        }

        // The mesh the glyph quads are written to.
        public abstract Mesh mesh { get; }

        // Lays the text out now: one quad (4 vertices: bottom-left, top-left, top-right,
        // bottom-right) per visible character, rich-text tags skipped and <color=#…> applied.
        public void ForceMeshUpdate()
        {
            // Unlike TextMesh Pro, which lays glyphs out from the font asset's metrics, can wrap
            // lines and writes UVs, this stub gives every character the same box from fontSize
            // alone, writes no UVs and puts every line on the same row.
            m_isDirty = false;
            Mesh target = mesh;
            if (target == null)
            {
                return;
            }
            var glyphs = new List<KeyValuePair<int, Color32>>();
            var colors = new Stack<Color>();
            colors.Push(m_fontColor);
            string s = m_text ?? string.Empty;
            int column = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                int close = c == '<' ? s.IndexOf('>', i) : -1;
                if (close > i + 1 && (char.IsLetter(s[i + 1]) || s[i + 1] == '/'))
                {
                    string tag = s.Substring(i + 1, close - i - 1).ToLowerInvariant();
                    if (tag.StartsWith("color="))
                    {
                        // Only hex colours are read here; TextMesh Pro also takes colour names
                        // such as red, which in this stub keep the enclosing colour.
                        colors.Push(ParseColor(tag.Substring(6).Trim('"'), colors.Peek()));
                    }
                    else if (tag == "/color" && colors.Count > 1)
                    {
                        colors.Pop();
                    }
                    // Other tags, such as <b> or <size>, are dropped with no effect, where
                    // TextMesh Pro applies them.
                    i = close;
                    continue;
                }
                if (c == '\n')
                {
                    column = 0;
                    continue;
                }
                if (!char.IsWhiteSpace(c))
                {
                    glyphs.Add(new KeyValuePair<int, Color32>(column, colors.Peek()));
                }
                column++;
            }

            // A character is fontSize / 10 units high and advances 0.6 of that; the line is
            // centred on the object's origin.
            float em = m_fontSize * 0.1f;
            float advance = em * 0.6f;
            float left = -column * advance * 0.5f;
            var vertices = new Vector3[glyphs.Count * 4];
            var vertexColors = new Color32[glyphs.Count * 4];
            var triangles = new int[glyphs.Count * 6];
            for (int g = 0; g < glyphs.Count; g++)
            {
                float x0 = left + glyphs[g].Key * advance;
                float x1 = x0 + advance * 0.9f;
                int v = g * 4;
                vertices[v] = new Vector3(x0, -em * 0.5f, 0);
                vertices[v + 1] = new Vector3(x0, em * 0.5f, 0);
                vertices[v + 2] = new Vector3(x1, em * 0.5f, 0);
                vertices[v + 3] = new Vector3(x1, -em * 0.5f, 0);
                for (int k = 0; k < 4; k++)
                {
                    vertexColors[v + k] = glyphs[g].Value;
                }
                int t = g * 6;
                triangles[t] = v;
                triangles[t + 1] = v + 1;
                triangles[t + 2] = v + 2;
                triangles[t + 3] = v + 2;
                triangles[t + 4] = v + 3;
                triangles[t + 5] = v;
            }
            target.Clear();
            target.vertices = vertices;
            target.colors32 = vertexColors;
            target.triangles = triangles;
            target.RecalculateBounds();
        }

        // #rgb, #rgba, #rrggbb or #rrggbbaa; anything else keeps the current colour.
        static Color ParseColor(string value, Color fallback)
        {
            if (!value.StartsWith("#"))
            {
                return fallback;
            }
            string hex = value.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = string.Empty;
                foreach (char h in hex)
                {
                    wide += new string(h, 2);
                }
                hex = wide;
            }
            if (hex.Length == 6)
            {
                hex += "ff";
            }
            uint rgba;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgba))
            {
                return fallback;
            }
            return new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
        }

        // The mesh follows text and colour changes when the frame is drawn.
        protected virtual void LateUpdate()
        {
            if (m_isDirty)
            {
                ForceMeshUpdate();
            }
        }
    }
}
