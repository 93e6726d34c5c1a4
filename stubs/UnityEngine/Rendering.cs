// Stand-in for Unity's rendering types, headless (nothing is drawn): Camera with its projection and the
// World/Screen/Viewport conversions as real maths over the 1080x1920 screen; the Renderer family (keeps
// enabled, materials, sorting, colour, sprite; bounds in world space; isVisible = inside an enabled camera's
// view); Material (keeps its shader and the properties set on it), Shader, Sprite, Texture/Texture2D (a
// pixel buffer; blank placeholders when missing), RenderTexture, Mesh/MeshFilter, TextMesh, Graphics,
// QualitySettings, SystemInfo and Gizmos (drawing calls do nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Renderer.isVisible ties the rendering types together: each renderer type has its own local
    /// bounds. A SpriteRenderer takes them from its sprite or its size, a MeshRenderer from its
    /// MeshFilter's mesh, and a SkinnedMeshRenderer from its own mesh. Renderer.bounds turns the
    /// eight corners into world space, and each enabled camera then projects them through
    /// WorldToViewportPoint in Sees. Material keeps one list of properties by name, and its int-ID
    /// overloads resolve names through Shader's static table, whose IDs are numbered from 0 in
    /// first-seen order. Texture2D.ReadPixels fills pixels from the ClearColor of
    /// RenderTexture.active, or black when no render texture is active.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }
    public enum SpriteTileMode { Continuous = 0, Adaptive = 1 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    #region Camera
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;
        public bool allowHDR;
        public bool allowMSAA = true;
        public bool useOcclusionCulling = true;
        [NonSerialized] float m_Aspect = -1f;

        /// <summary>The first enabled camera tagged MainCamera, as Unity answers.</summary>
        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }


        /// <summary>The enabled cameras of active objects, by depth.</summary>
        public static Camera[] allCameras
        {
            get
            {
                return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray();
            }
        }

        public static int allCamerasCount { get { return allCameras.Length; } }

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight); }
            set { m_Aspect = value; }
        }

        public void ResetAspect() { m_Aspect = -1f; }

        int TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * TargetWidth, rect.y * TargetHeight, rect.width * TargetWidth, rect.height * TargetHeight); }
            set { rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight); }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float scaledPixelWidth { get { return pixelWidth; } }
        public float scaledPixelHeight { get { return pixelHeight; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic)
                {
                    float h = orthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
        }

        /// <summary>World to view space (camera looks down -Z), as Unity's worldToCameraMatrix.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * CameraToWorldUnflipped.inverse; }
        }

        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        Matrix4x4 CameraToWorldUnflipped { get { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var view = worldToCameraMatrix.MultiplyPoint3x4(position);
            var clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = Math.Abs(clip.w) < 1e-12f ? 1e-12f : clip.w;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f, d = position.z;
            Vector3 local;
            if (orthographic) local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, d);
            else
            {
                float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                local = new Vector3(nx * d * t * aspect, ny * d * t, d);
            }
            return CameraToWorldUnflipped.MultiplyPoint3x4(local);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            var near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            var far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        /// <summary>Whether the world bounds overlap this camera's view (used for Renderer.isVisible).</summary>
        internal bool Sees(Bounds b)
        {
            // cullingMask is never checked, so a renderer on a layer this camera excludes still
            // counts as seen. Unity's culling would leave it out. Occlusion is not considered
            // either.
            if (!isActiveAndEnabled) return false;
            float xMin = float.MaxValue, yMin = float.MaxValue, zMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue, zMax = float.MinValue;
            var mn = b.min;
            var mx = b.max;
            for (int i = 0; i < 8; i++)
            {
                var p = new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z);
                var v = WorldToViewportPoint(p);
                xMin = Math.Min(xMin, v.x); xMax = Math.Max(xMax, v.x);
                yMin = Math.Min(yMin, v.y); yMax = Math.Max(yMax, v.y);
                zMin = Math.Min(zMin, v.z); zMax = Math.Max(zMax, v.z);
            }
            return xMax >= 0f && xMin <= 1f && yMax >= 0f && yMin <= 1f && zMax >= nearClipPlane && zMin <= farClipPlane;
        }

        public void Render() { }
        /// <summary>
        /// Only projection, viewport, clear settings, target and the transform pose are copied.
        /// allowHDR, allowMSAA, useOcclusionCulling, an aspect set by hand and the layer stay as
        /// they were. Unity copies all of the camera's settings and also its layer.
        /// </summary>
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; depth = other.depth;
            cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
            rect = other.rect; targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }
    }

    #endregion

    #region Shader and Material
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();

        /// <summary>
        /// This is a fixed value: every shader reports itself supported here. In Unity the answer
        /// depends on whether the graphics device can run the shader.
        /// </summary>
        public bool isSupported { get { return true; } }
        public int maximumLOD { get; set; }
        public static int globalMaximumLOD { get; set; }

        /// <summary>The shader of that name (every name is known headless: nothing compiles shaders).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader { name = name };
                s_Shaders[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id))
            {
                id = s_Names.Count;
                s_Names.Add(name);
                s_Ids[name] = id;
            }
            return id;
        }

        internal static string NameOf(int id) { return id >= 0 && id < s_Names.Count ? s_Names[id] : "#" + id; }

        static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();
        public static void SetGlobalFloat(string name, float value) { s_Globals[name] = value; }
        public static void SetGlobalColor(string name, Color value) { s_Globals[name] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { s_Globals[name] = value; }
        public static void SetGlobalTexture(string name, Texture value) { s_Globals[name] = value; }
        public static float GetGlobalFloat(string name) { object v; return s_Globals.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        /// <summary>
        /// Global keywords are not recorded in this stub, so enabling or disabling one has no
        /// effect anywhere. Unity keeps them as shader state.
        /// </summary>
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
    }

    public class Material : Object
    {
        [Serializable]
        internal struct Property
        {
            public string name;
            public int kind;
            public float number;
            public Vector4 vector;
            public Texture texture;
        }

        const int KFloat = 0, KInt = 1, KColor = 2, KVector = 3, KTexture = 4;

        public Shader shader;
        public int renderQueue = -1;
        [SerializeField] List<Property> m_Properties = new List<Property>();
        [SerializeField] List<string> m_Keywords = new List<string>();

        Material() { shader = Shader.Find("Standard"); }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            m_Properties = new List<Property>(source.m_Properties);
            m_Keywords = new List<string>(source.m_Keywords);
            name = source.name;
        }

        public string[] shaderKeywords
        {
            get { return m_Keywords.ToArray(); }
            set { m_Keywords = new List<string>(value ?? new string[0]); }
        }

        int IndexOf(string name)
        {
            for (int i = 0; i < m_Properties.Count; i++) if (m_Properties[i].name == name) return i;
            return -1;
        }

        void Set(string name, int kind, float number, Vector4 vector, Texture texture)
        {
            var p = new Property { name = name, kind = kind, number = number, vector = vector, texture = texture };
            int i = IndexOf(name);
            if (i >= 0) m_Properties[i] = p;
            else m_Properties.Add(p);
        }

        bool TryGet(string name, out Property p)
        {
            int i = IndexOf(name);
            p = i >= 0 ? m_Properties[i] : default(Property);
            return i >= 0;
        }

        /// <summary>
        /// The answer comes from the properties set on this material, plus _Color and _MainTex
        /// always. Unity answers from the shader's declared properties, so a property that is
        /// declared but never set reads as absent here.
        /// </summary>
        public bool HasProperty(string name) { return IndexOf(name) >= 0 || name == "_Color" || name == "_MainTex"; }
        public bool HasProperty(int nameID) { return HasProperty(Shader.NameOf(nameID)); }

        public void SetFloat(string name, float value) { Set(name, KFloat, value, Vector4.zero, null); }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOf(nameID), value); }
        public float GetFloat(string name) { Property p; return TryGet(name, out p) ? p.number : 0f; }
        public float GetFloat(int nameID) { return GetFloat(Shader.NameOf(nameID)); }

        public void SetInt(string name, int value) { Set(name, KInt, value, Vector4.zero, null); }
        public void SetInt(int nameID, int value) { SetInt(Shader.NameOf(nameID), value); }
        public int GetInt(string name) { Property p; return TryGet(name, out p) ? (int)p.number : 0; }
        public int GetInt(int nameID) { return GetInt(Shader.NameOf(nameID)); }

        public void SetColor(string name, Color value) { Set(name, KColor, 0f, value, null); }
        public void SetColor(int nameID, Color value) { SetColor(Shader.NameOf(nameID), value); }
        public Color GetColor(string name)
        {
            Property p;
            if (TryGet(name, out p)) return p.vector;
            return name == "_Color" ? Color.white : Color.clear;
        }
        public Color GetColor(int nameID) { return GetColor(Shader.NameOf(nameID)); }

        public void SetVector(string name, Vector4 value) { Set(name, KVector, 0f, value, null); }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.NameOf(nameID), value); }
        public Vector4 GetVector(string name) { Property p; return TryGet(name, out p) ? p.vector : Vector4.zero; }
        public Vector4 GetVector(int nameID) { return GetVector(Shader.NameOf(nameID)); }

        public void SetTexture(string name, Texture value) { Set(name, KTexture, 0f, Vector4.zero, value); }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.NameOf(nameID), value); }
        public Texture GetTexture(string name) { Property p; return TryGet(name, out p) ? p.texture : null; }
        public Texture GetTexture(int nameID) { return GetTexture(Shader.NameOf(nameID)); }

        Vector4 ST(string name)
        {
            Property p;
            return TryGet(name + "_ST", out p) ? p.vector : new Vector4(1f, 1f, 0f, 0f);
        }

        public void SetTextureOffset(string name, Vector2 value) { var st = ST(name); SetVector(name + "_ST", new Vector4(st.x, st.y, value.x, value.y)); }
        public void SetTextureScale(string name, Vector2 value) { var st = ST(name); SetVector(name + "_ST", new Vector4(value.x, value.y, st.z, st.w)); }
        public Vector2 GetTextureOffset(string name) { var st = ST(name); return new Vector2(st.z, st.w); }
        public Vector2 GetTextureScale(string name) { var st = ST(name); return new Vector2(st.x, st.y); }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public void EnableKeyword(string keyword) { if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Properties = new List<Property>(mat.m_Properties);
            m_Keywords = new List<string>(mat.m_Keywords);
        }

    }

    #endregion

    #region Textures
    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
        public int anisoLevel = 1;
        public float mipMapBias;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public Vector2 texelSize { get { return new Vector2(m_Width == 0 ? 0f : 1f / m_Width, m_Height == 0 ? 0f : 1f / m_Height); } }
    }

    /// <summary>A pixel buffer: SetPixel(s)/GetPixel(s) keep real colours; EncodeToPNG writes a real PNG.</summary>
    public sealed class Texture2D : Texture
    {
        [SerializeField] Color32[] m_Pixels;
        public TextureFormat format { get; private set; }

        /// <summary>The blank placeholder for missing art: 1x1, clear.</summary>
        Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            format = textureFormat;
            m_Pixels = new Color32[Math.Max(0, width * height)];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        /// <summary>
        /// Each get builds a new 4x4 texture, so two reads give two different objects, and changes
        /// to one do not show in the other. Unity hands out one built-in texture.
        /// </summary>
        public static Texture2D whiteTexture
        {
            get
            {
                var t = new Texture2D(4, 4);
                for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = new Color32(255, 255, 255, 255);
                return t;
            }
        }

        public static Texture2D blackTexture
        {
            get
            {
                var t = new Texture2D(4, 4);
                for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = new Color32(0, 0, 0, 255);
                return t;
            }
        }

        /// <summary>
        /// Coordinates outside the texture are dropped silently. Unity clamps or repeats them
        /// according to wrapMode.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }

        /// <summary>
        /// Coordinates are always clamped to the edge, whatever wrapMode is. For example,
        /// GetPixel(-3, 10) on a 4x4 texture reads pixel (0, 3). Unity repeats instead of clamping
        /// when wrapMode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        /// <summary>
        /// This is a nearest-pixel read with no interpolation. For example, u = 0.6 on a width of 4
        /// gives (int)2.4 = 2. u = 1 gives index 4, which GetPixel clamps to 3. Unity blends the
        /// neighbouring pixels instead.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * m_Width), (int)(v * m_Height)); }

        public Color[] GetPixels() { return m_Pixels.Select(p => (Color)p).ToArray(); }
        /// <summary>
        /// No mip levels are kept, so every level returns the full-size pixels.
        /// </summary>
        public Color[] GetPixels(int miplevel) { return GetPixels(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = GetPixel(x + i, y + j);
            return result;
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < Math.Min(colors.Length, m_Pixels.Length); i++) m_Pixels[i] = colors[i];
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public void SetPixels32(Color32[] colors)
        {
            Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        }

        /// <summary>
        /// The Apply overloads do nothing, because the pixels are already stored.
        /// makeNoLongerReadable is ignored, so the texture stays readable here, unlike in Unity.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            return Resize(width, height);
        }

        /// <summary>Copies pixels from the active RenderTexture (headless, nothing was drawn into it: its clear pixels).</summary>
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, rt == null ? Color.black : rt.ClearColor);
        }


        /// <summary>A real PNG (8-bit RGBA, rows bottom-up as Unity stores them, written top-down).</summary>
        public byte[] EncodeToPNG()
        {
            using (var ms = new MemoryStream())
            {
                ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var ihdr = new byte[13];
                WriteBE(ihdr, 0, (uint)m_Width);
                WriteBE(ihdr, 4, (uint)m_Height);
                ihdr[8] = 8; ihdr[9] = 6;
                WriteChunk(ms, "IHDR", ihdr);
                var raw = new byte[(m_Width * 4 + 1) * m_Height];
                int k = 0;
                for (int y = m_Height - 1; y >= 0; y--)
                {
                    raw[k++] = 0;
                    for (int x = 0; x < m_Width; x++)
                    {
                        var p = m_Pixels[y * m_Width + x];
                        raw[k++] = p.r; raw[k++] = p.g; raw[k++] = p.b; raw[k++] = p.a;
                    }
                }
                using (var z = new MemoryStream())
                {
                    using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
                    WriteChunk(ms, "IDAT", z.ToArray());
                }
                WriteChunk(ms, "IEND", new byte[0]);
                return ms.ToArray();
            }
        }

        static void WriteBE(byte[] b, int o, uint v)
        {
            b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            WriteBE(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFFu;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4];
            WriteBE(c, 0, crc ^ 0xFFFFFFFFu);
            s.Write(c, 0, 4);
        }

        /// <summary>
        /// Both overloads return PNG bytes, not JPEG, and quality is ignored. Code that inspects
        /// the file header or the extension will see a PNG.
        /// </summary>
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Temporary = new List<RenderTexture>();
        [NonSerialized] bool m_Created;
        public int depth;
        public RenderTextureFormat format;
        public int antiAliasing = 1;
        public bool useMipMap;
        internal Color ClearColor = Color.clear;

        public static RenderTexture active { get; set; }

        RenderTexture() : this(256, 256, 24) { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }

        /// <summary>
        /// Only a flag is set here and no buffer is allocated. Create always reports success.
        /// </summary>
        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }
        public bool IsCreated() { return m_Created; }
        public void DiscardContents() { }

        /// <summary>
        /// Each call makes a new texture and records it, and no earlier one is ever reused. Unity
        /// pools temporaries and may return one released earlier with matching parameters.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            var rt = new RenderTexture(width, height, depthBuffer, format);
            s_Temporary.Add(rt);
            return rt;
        }

        /// <summary>
        /// The texture is only dropped from the list and marked not created. It does not go back to
        /// a pool for reuse, as it would in Unity.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            s_Temporary.Remove(temp);
            if (temp != null) temp.Release();
        }
    }

    /// <summary>A sprite: a rectangle of a texture with its pivot (in pixels) and pixels per unit.</summary>
    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] float m_PixelsPerUnit = 100f;
        [SerializeField] Vector4 m_Border;

        /// <summary>The blank placeholder for missing art: a 1x1 clear texture, centred pivot.</summary>
        Sprite()
        {
            m_Texture = new Texture2D(1, 1);
            m_Rect = new Rect(0f, 0f, 1f, 1f);
            m_Pivot = new Vector2(0.5f, 0.5f);
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
        public Vector4 border { get { return m_Border; } }

        /// <summary>The local bounds in world units, centred by the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0.2f);
                var center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        /// <summary>
        /// The result is always the four corners of the bounds, whatever meshType was given to
        /// Create. Unity's Tight meshes follow the sprite's outline and can have more vertices.
        /// </summary>
        public Vector2[] vertices
        {
            get
            {
                var b = bounds;
                return new[] { new Vector2(b.min.x, b.min.y), new Vector2(b.min.x, b.max.y), new Vector2(b.max.x, b.max.y), new Vector2(b.max.x, b.min.y) };
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }

        /// <summary>pivot is normalized (0..1 of the rect), as Unity takes it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) return null;
            return new Sprite
            {
                m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit <= 0f ? 100f : pixelsPerUnit, m_Border = border, name = texture.name
            };
        }
    }
    #endregion

    #region Mesh
    public sealed class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] int[] m_Triangles = new int[0];
        [SerializeField] Vector2[] m_Uv = new Vector2[0];
        [SerializeField] Vector2[] m_Uv2 = new Vector2[0];
        [SerializeField] Vector3[] m_Normals = new Vector3[0];
        [SerializeField] Vector4[] m_Tangents = new Vector4[0];
        [SerializeField] Color[] m_Colors = new Color[0];
        [SerializeField] Bounds m_Bounds;

        public Mesh() { }

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])(value ?? new int[0]).Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = (Vector4[])(value ?? new Vector4[0]).Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])(value ?? new Color[0]).Clone(); } }
        public Color32[] colors32 { get { return m_Colors.Select(c => (Color32)c).ToArray(); } set { m_Colors = (value ?? new Color32[0]).Select(c => (Color)c).ToArray(); } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }
        public int vertexCount { get { return m_Vertices.Length; } }

        public void Clear() { Clear(true); }

        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Triangles = new int[0]; m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0];
            m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_Colors = new Color[0]; m_Bounds = default(Bounds);
        }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        /// <summary>
        /// The submesh index is ignored here and in GetTriangles, so every submesh shares one
        /// triangle list. Unity keeps triangles for each submesh separately.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) { this.triangles = triangles; }
        public void SetTriangles(List<int> triangles, int submesh) { this.triangles = triangles.ToArray(); }
        /// <summary>
        /// Channels above 0 all write uv2, so channel 2 overwrites what channel 1 set. Unity keeps
        /// channels 0 to 7 apart.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else uv2 = uvs.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public int[] GetTriangles(int submesh) { return triangles; }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default(Bounds); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        /// <summary>Vertex normals as the normalized sum of the adjacent face normals.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                var f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>
        /// This does nothing, so tangents keep whatever was assigned. Unity computes them from
        /// normals and uv.
        /// </summary>
        public void RecalculateTangents() { }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_SharedMesh;
        [NonSerialized] bool m_Instanced;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; m_Instanced = false; }
        }

        /// <summary>This filter's own copy of the shared mesh, made on first use as Unity does.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_SharedMesh == null)
                {
                    m_SharedMesh = new Mesh();
                    m_Instanced = true;
                }
                else if (!m_Instanced)
                {
                    m_SharedMesh = Instantiate(m_SharedMesh);
                    m_Instanced = true;
                }
                return m_SharedMesh;
            }
            set { m_SharedMesh = value; m_Instanced = true; }
        }
    }
    #endregion

    #region Renderers
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] protected Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_Instanced;
        public int sortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        public bool receiveShadows = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset;
        public uint renderingLayerMask = 1;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value ?? "Default"; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                m_Instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = false; }
        }

        /// <summary>This renderer's own copies of its shared materials, made on first use as Unity does.</summary>
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; m_Instanced = true; }
        }

        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                    {
                        if (m_Materials[i] != null)
                        {
                            var copy = new Material(m_Materials[i]);
                            copy.name = m_Materials[i].name + " (Instance)";
                            m_Materials[i] = copy;
                        }
                    }
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = true; }
        }

        /// <summary>The local bounds before the transform (the sprite's, the mesh's…).</summary>
        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

        /// <summary>The axis-aligned box around the local bounds in world space.</summary>
        public Bounds bounds
        {
            get
            {
                var lb = LocalBounds;
                var m = transform.localToWorldMatrix;
                var mn = lb.min;
                var mx = lb.max;
                Bounds b = new Bounds(m.MultiplyPoint3x4(mn), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z)));
                }
                return b;
            }
        }

        public Bounds localBounds { get { return LocalBounds; } }

        /// <summary>Enabled, on an active object, and inside the view of an enabled camera.</summary>
        public bool isVisible
        {
            get
            {
                if (!m_Enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
                var b = bounds;
                return Camera.allCameras.Any(c => c.Sees(b));
            }
        }

    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
        public SpriteDrawMode drawMode;
        public SpriteMaskInteraction maskInteraction;
        public SpriteTileMode tileMode;
        public float adaptiveModeThreshold = 0.5f;
        [SerializeField] Vector2 m_Size = Vector2.one;

        public SpriteRenderer()
        {
            m_Materials = new Material[] { null };
        }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                if (value != null && drawMode == SpriteDrawMode.Simple) m_Size = value.bounds.size;
            }
        }

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds LocalBounds
        {
            get
            {
                if (m_Sprite == null) return new Bounds(Vector3.zero, Vector3.zero);
                if (drawMode != SpriteDrawMode.Simple) return new Bounds(Vector3.zero, new Vector3(m_Size.x, m_Size.y, 0.2f));
                var b = m_Sprite.bounds;
                var c = b.center;
                if (flipX) c.x = -c.x;
                if (flipY) c.y = -c.y;
                return new Bounds(c, b.size);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams;

        internal override Bounds LocalBounds
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
            }
        }
    }

    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public SkinQuality quality;
        public bool updateWhenOffscreen;
        [SerializeField] Bounds m_LocalBounds;

        internal override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : m_LocalBounds; } }

        /// <summary>
        /// This copies only vertices, triangles and uv, with no bone or blend-shape deformation
        /// applied. Normals, colours and bounds are left as they were. Unity bakes the current
        /// skinned pose.
        /// </summary>
        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh == null) return;
            mesh.vertices = sharedMesh.vertices;
            mesh.triangles = sharedMesh.triangles;
            mesh.uv = sharedMesh.uv;
        }

        /// <summary>
        /// Blend-shape weights are not stored here and do not affect BakeMesh.
        /// </summary>
        public void SetBlendShapeWeight(int index, float value) { }
    }


    /// <summary>A 3D text component: keeps its text and style.</summary>
    public sealed class TextMesh : Component
    {
        public string text = "Hello World";
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public float offsetZ;
        public TextAlignment alignment;
        public TextAnchor anchor;
        public float characterSize = 1f;
        public float lineSpacing = 1f;
        public float tabSize = 4f;
        public bool richText = true;
        public Color color = Color.white;
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public int cullingMask = -1;
    }

    public sealed class Projector : Behaviour
    {
        public float nearClipPlane = 0.1f;
        public float farClipPlane = 100f;
        public float fieldOfView = 30f;
        public float aspectRatio = 1f;
        public bool orthographic;
        public float orthographicSize = 2f;
        public int ignoreLayers;
        public Material material;
    }
    #endregion

    #region Graphics, quality, device
    /// <summary>Drawing calls: nothing is drawn headless.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
        public static void Blit(Texture source, Material mat, int pass) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    public static class QualitySettings
    {
        static int s_Level = 2;
        public static readonly string[] names = { "Low", "Medium", "High" };
        /// <summary>
        /// This is a fixed value: the stub always reports Gamma. Unity reports the project's colour
        /// space setting.
        /// </summary>
        public static ColorSpace activeColorSpace { get { return ColorSpace.Gamma; } }
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static int pixelLightCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; }
        public static float lodBias { get; set; } = 1f;
        public static int maximumLODLevel { get; set; }
        public static float shadowDistance { get; set; } = 40f;

        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static void IncreaseLevel() { SetQualityLevel(s_Level + 1); }
        public static void DecreaseLevel() { SetQualityLevel(s_Level - 1); }
    }

    /// <summary>This machine as a device: real memory and processor counts; no graphics device (headless).</summary>
    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";

        /// <summary>A stable identifier of this machine (a hash of its name and user), as Unity gives one per device.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var sha = System.Security.Cryptography.SHA1.Create())
                {
                    var bytes = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    return string.Concat(bytes.Select(b => b.ToString("x2")));
                }
            }
        }

        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>
        /// This gives the process architecture name, such as X64 or Arm64. Unity gives the
        /// processor's model description.
        /// </summary>
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        /// <summary>
        /// This is the memory the .NET garbage collector can use, in MB, which can be lower than
        /// the machine's physical memory, for example under a container limit. Unity reports the
        /// physical memory.
        /// </summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        /// <summary>
        /// This is a fixed value, false. Recent Unity versions always return true, so code that
        /// checks it will skip image effects here.
        /// </summary>
        public static bool supportsImageEffects { get { return false; } }
    }

    /// <summary>Editor scene-view drawing: nothing is drawn headless.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
    #endregion
}
