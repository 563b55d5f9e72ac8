// Stand-in for the Unity engine: renderers, materials, sprites, textures, meshes, sorting layers and the camera.
// Nothing is drawn; the state that drawing would use is kept and can be read.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps rendering state in memory: materials hold their properties in a dictionary, textures
    /// keep pixel arrays and can write PNGs, renderers share one material array, and the camera
    /// maps points using the whole screen size.
    /// </summary>
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum SpriteMeshType { FullRect, Tight }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); renderQueue = source.renderQueue; }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 3000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return props.TryGetValue("_MainTex_ST_offset", out object v) ? (Vector2)v : Vector2.zero; } set { props["_MainTex_ST_offset"] = value; } }
        public Vector2 mainTextureScale { get { return props.TryGetValue("_MainTex_ST_scale", out object v) ? (Vector2)v : Vector2.one; } set { props["_MainTex_ST_scale"] = value; } }
        /// <summary>
        /// True here for any name that has been set plus the two built-in names, where Unity checks
        /// the shader's property list.
        /// </summary>
        public bool HasProperty(string name) { return props.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { return props.TryGetValue(name, out object v) ? (Color)v : Color.white; }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { return props.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public Texture GetTexture(string name) { return props.TryGetValue(name, out object v) ? (Texture)v : null; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        byte[] loaded;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color32[width * height];
        }
        public TextureFormat format { get; private set; }

        // Reads a PNG's or JPEG's size from its header and keeps its bytes (its pixels read white); decoding pixels would outgrow the callers.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16); height = BigEndian(data, 20);
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { height = (data[i + 5] << 8) | data[i + 6]; width = (data[i + 7] << 8) | data[i + 8]; break; }
                    i += 2 + len;
                }
            }
            else return false;
            pixels = new Color32[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 255, 255, 255);
            loaded = (byte[])data.Clone();
            return true;
        }
        static int BigEndian(byte[] d, int o) { return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3]; }

        /// <summary>
        /// Out-of-range coordinates always clamp here, whatever wrapMode says; Unity clamps or
        /// repeats them by the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; loaded = null; }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); loaded = null; }
        public void Apply() { }

        // The loaded image's bytes while the texture is unchanged, else a real PNG of its pixels (RGBA, zlib-compressed scanlines).
        public byte[] EncodeToPNG()
        {
            if (loaded != null) return (byte[])loaded.Clone();
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 c = pixels[y * width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            Put(ihdr, 0, width); Put(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Put(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[4]; Put(head, 0, data.Length); s.Write(head);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(t); s.Write(data);
            uint crc = Crc(t.Concat(data).ToArray());
            var c = new byte[4]; Put(c, 0, (int)crc); s.Write(c);
        }
        static uint Crc(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }

        /// <summary>
        /// A new texture on each read, and its pixels are all zero, so transparent black, where
        /// Unity shares one white texture.
        /// </summary>
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds { get { return new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public static class SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default" };
        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            int i = names.IndexOf(name);
            // An unknown name is added as a new layer here; Unity's layers come only from the
            // project settings, and its IDs are not list positions.
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return i;
        }
        public static string IDToName(int id) { return id >= 0 && id < names.Count ? names[id] : ""; }
        public static int GetLayerValueFromID(int id) { return id; }
        public static int GetLayerValueFromName(string name) { return NameToID(name); }
    }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        static readonly Dictionary<string, int> custom = new Dictionary<string, int>();
        public int value { get; set; }
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        /// Layers 0–5 are Unity's; other names get the next free user layer (8 …), as the project settings would list them.
        public static int NameToLayer(string name)
        {
            int i = Array.IndexOf(builtIn, name);
            if (i >= 0 && name != "") return i;
            // Unity returns -1 for a name that no layer has; here such a name is given a layer.
            if (!custom.TryGetValue(name, out int l)) { l = 8 + custom.Count; custom[name] = l; }
            return l;
        }
        public static string LayerToName(int layer)
        {
            if (layer < builtIn.Length) return builtIn[layer];
            return custom.FirstOrDefault(p => p.Value == layer).Key ?? "";
        }
        public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) m |= 1 << NameToLayer(n); return m; }
    }

    public abstract class Renderer : Component
    {
        Material[] mats = { new Material(Shader.Find("Sprites/Default")) };
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity reports whether any camera sees the renderer; here it only checks that the
        /// renderer is enabled and active.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }
        /// <summary>
        /// The getter returns the shared instance here, while Unity's material getter gives the
        /// renderer its own copy.
        /// </summary>
        public Material material { get { return mats[0]; } set { mats[0] = value; } }
        public Material sharedMaterial { get { return mats[0]; } set { mats[0] = value; } }
        public Material[] materials { get { return mats; } set { mats = value; } }
        public Material[] sharedMaterials { get { return mats; } set { mats = value; } }
        public bool receiveShadows { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, lossy()); } }
        internal Vector3 lossy() { Vector3 s = transform.lossyScale; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = sprite.bounds;
                Vector3 s = lossy();
                // Rotation is ignored here, unlike Unity, whose world box encloses the rotated
                // sprite.
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, s));
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3>();
        public int positionCount { get { return points.Count; } set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); } }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 p) { points[index] = p; }
        public Vector3 GetPosition(int index) { return points[index]; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int vertexCount { get { return vertices.Length; } }
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>
        /// Computes nothing here, and the mesh has no normals to set.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        /// <summary>
        /// Unity's mesh getter clones the shared mesh on first use; here mesh and sharedMesh are
        /// one object.
        /// </summary>
        public Mesh mesh { get; set; } = new Mesh();
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public class Font : Object { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Font font { get; set; }
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                Camera[] all = allCameras;
                return all.FirstOrDefault(c => c.CompareTag("MainCamera"));
            }
        }
        /// <summary>
        /// Unity gives the camera that is rendering now, or null outside rendering; here it is just
        /// main.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray(); } }

        // Half the view's width and height at a distance along the camera's forward axis.
        Vector2 HalfExtents(float distance)
        {
            float halfH = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfH * aspect, halfH);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector2 half = HalfExtents(p.z);
            // Uses the whole screen here, so rect is ignored; Unity maps through the camera's
            // pixel rectangle.
            var local = new Vector3((p.x / Screen.width * 2 - 1) * half.x, (p.y / Screen.height * 2 - 1) * half.y, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            Vector2 half = HalfExtents(local.z);
            return new Vector3((local.x / half.x + 1) / 2 * Screen.width, (local.y / half.y + 1) / 2 * Screen.height, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
        public Vector3 WorldToViewportPoint(Vector3 w) { Vector3 s = WorldToScreenPoint(w); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
            Vector3 far = ScreenToWorldPoint(new Vector3(p.x, p.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
        public Ray ViewportPointToRay(Vector3 v) { return ScreenPointToRay(ViewportToScreenPoint(v)); }
    }
}
