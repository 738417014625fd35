// Stand-in for the Unity engine's rendering types. Nothing is drawn: renderers, sprites, materials,
// TextMesh and Gizmos hold their values. Textures hold real pixels (rows from the bottom): Texture2D
// Get/SetPixel(s), ReadPixels from RenderTexture.active, Graphics.DrawTexture as a nearest-pixel
// scaled copy into the render target, GL.Clear. The screen and camera renders read as blank pixels
// (transparent black, Color.clear).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        static byte B(float f) => (byte)System.Math.Round(Mathf.Clamp01(f) * 255f);
        public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public class Texture : Object
    {
        internal int w, h;
        internal Color[] px = new Color[0];
        internal bool alpha = true;
        internal Texture() { objName = ""; }

        public int width => w;
        public int height => h;
        public FilterMode filterMode = FilterMode.Bilinear;

        internal void Allocate(int width, int height)
        {
            w = System.Math.Max(0, width); h = System.Math.Max(0, height);
            px = new Color[w * h];
            if (!alpha) for (int i = 0; i < px.Length; i++) px[i].a = 1f;
        }

        internal Color Opaque(Color c) { if (!alpha) c.a = 1f; return c; }
        internal int Index(int x, int y) => Wrap(x, w) + Wrap(y, h) * w;
        static int Wrap(int v, int n) { v %= n; return v < 0 ? v + n : v; }
        internal void Fill(Color c) { c = Opaque(c); for (int i = 0; i < px.Length; i++) px[i] = c; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>RGB24 has no alpha channel: its pixels read back opaque.</summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            alpha = textureFormat != TextureFormat.RGB24;
            Allocate(width, height);
        }

        /// <summary>Coordinates outside the texture repeat (the default wrap mode).</summary>
        public Color GetPixel(int x, int y) => px[Index(x, y)];
        public void SetPixel(int x, int y, Color color) => px[Index(x, y)] = Opaque(color);
        public Color[] GetPixels() => (Color[])px.Clone();

        public Color32[] GetPixels32()
        {
            var a = new Color32[px.Length];
            for (int i = 0; i < a.Length; i++) a[i] = px[i];
            return a;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != px.Length) throw new UnityException("SetPixels32: array size does not match the texture");
            for (int i = 0; i < px.Length; i++) px[i] = Opaque(colors[i]);
        }

        /// <summary>Copies the source rectangle of the active render target (the screen reads as blank)
        /// to (destX, destY); parts outside either side are skipped.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
            for (int j = 0; j < sh; j++)
                for (int i = 0; i < sw; i++)
                {
                    int dx = destX + i, dy = destY + j, x = sx + i, y = sy + j;
                    if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    if (rt == null) { if (x >= 0 && y >= 0 && x < Screen.width && y < Screen.height) px[dx + dy * w] = Opaque(Color.clear); }
                    else if (x >= 0 && y >= 0 && x < rt.w && y < rt.h) px[dx + dy * w] = Opaque(rt.px[x + y * rt.w]);
                }
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>New size; the contents are blank afterwards.</summary>
        public bool Resize(int width, int height) { Allocate(width, height); return true; }
    }

    public class RenderTexture : Texture
    {
        /// <summary>The render target that ReadPixels, GL.Clear and DrawTexture use; null is the screen.
        /// Back to the screen each frame when the cameras render.</summary>
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) { Allocate(width, height); }

        /// <summary>The pixels are managed memory here, so there is nothing to free.</summary>
        public void Release() { }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;

        /// <summary>Nearest-pixel scaled copy of texture into screenRect of the render target, in the
        /// coordinates set by GL.LoadPixelMatrix (by default target pixels, y down).</summary>
        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            var rt = RenderTexture.active;
            if (rt == null || texture == null || texture.w == 0 || texture.h == 0) return;
            float l = GL.left, r = GL.right ?? rt.w, b = GL.bottom ?? rt.h, t = GL.top;
            // Destination edges in target pixels (rows from the bottom); the rect's top edge (yMin) is the texture's top.
            float x0 = (screenRect.xMin - l) / (r - l) * rt.w, x1 = (screenRect.xMax - l) / (r - l) * rt.w;
            float yTop = (1f - (screenRect.yMin - t) / (b - t)) * rt.h, yBottom = (1f - (screenRect.yMax - t) / (b - t)) * rt.h;
            for (int y = 0; y < rt.h; y++)
            {
                float v = (y + 0.5f - yBottom) / (yTop - yBottom);
                if (v < 0 || v >= 1) continue;
                int ty = System.Math.Min(texture.h - 1, (int)(v * texture.h));
                for (int x = 0; x < rt.w; x++)
                {
                    float u = (x + 0.5f - x0) / (x1 - x0);
                    if (u < 0 || u >= 1) continue;
                    int tx = System.Math.Min(texture.w - 1, (int)(u * texture.w));
                    rt.px[x + y * rt.w] = texture.px[tx + ty * texture.w];
                }
            }
        }
    }

    public static class GL
    {
        internal static float left, top;
        internal static float? right, bottom;

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            GL.left = left; GL.right = right; GL.bottom = bottom; GL.top = top;
        }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
        {
            if (clearColor) RenderTexture.active?.Fill(backgroundColor);
        }

        internal static void ResetMatrix() { left = top = 0; right = bottom = null; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public Vector4 border { get; private set; }
        Sprite() { }

        /// <summary>A sprite showing the rect of texture; pivot is relative (0..1) as in the engine.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = "" };
        }
    }

    public class Material : Object
    {
        public Material() { }
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        [System.NonSerialized] Material mat;
        public bool enabled = true;
        public int sortingOrder;
        /// <summary>This renderer's own material, made on first use.</summary>
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;

        /// <summary>Resizing keeps the existing points; new ones are zero.</summary>
        public int positionCount
        {
            get { return points.Length; }
            set { System.Array.Resize(ref points, System.Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;

        /// <summary>Sets the first min(positions.Length, positionCount) points.</summary>
        public void SetPositions(Vector3[] positions) => System.Array.Copy(positions, points, System.Math.Min(positions.Length, points.Length));
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public bool orthographic = true;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        /// <summary>The first live camera tagged MainCamera, else the first live camera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in cameras) if (c.CompareTag("MainCamera")) return c;
                return cameras.Count > 0 ? cameras[0] : null;
            }
        }

        internal override void OnStateChanged(bool on)
        {
            if (on) cameras.Add(this); else cameras.Remove(this);
        }

        internal static void ResetAll() => cameras.Clear();

        int PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        int PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>Orthographic, unrotated: screen pixels (from the bottom left) to world units around the
        /// camera; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float aspect = PixelHeight > 0 ? PixelWidth / (float)PixelHeight : 1f;
            float x = (PixelWidth > 0 ? position.x / PixelWidth - 0.5f : 0) * 2f * orthographicSize * aspect;
            float y = (PixelHeight > 0 ? position.y / PixelHeight - 0.5f : 0) * 2f * orthographicSize;
            return new Vector3(p.x + x, p.y + y, p.z + position.z);
        }

        /// <summary>Renders into targetTexture: nothing is drawn, so the target becomes blank.</summary>
        public void Render() { targetTexture?.Fill(Color.clear); }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
