// Stand-in for the Unity engine's textures and its plain renderer: pixels in memory (rows
// bottom-up, as Unity keeps them), PNG/JPEG through StbImageSharp/StbImageWriteSharp, render
// textures, DrawTexture in the GL pixel matrix, cameras that fill their target with their colour.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Texture pixels live in plain Color32 arrays that are drawn on the CPU. Graphics.DrawTexture
    /// maps each pixel of RenderTexture.active through the GL pixel matrix into the target rect and
    /// samples bilinearly with Texture.Sample. SetRenderTarget sets that texture and resets the
    /// matrix to its size, and ReadPixels copies pixels back from it.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        internal Color32[] pixels = new Color32[0];

        internal Color32 Sample(float u, float v)
        {
            float fx = Mathf.Clamp(u * width - 0.5f, 0, width - 1), fy = Mathf.Clamp(v * height - 0.5f, 0, height - 1);
            int x0 = (int)fx, y0 = (int)fy, x1 = Math.Min(x0 + 1, width - 1), y1 = Math.Min(y0 + 1, height - 1);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(pixels[x0 + y0 * width], pixels[x1 + y0 * width], tx);
            Color b = Color.Lerp(pixels[x0 + y1 * width], pixels[x1 + y1 * width], tx);
            return Color.Lerp(a, b, ty);
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear = false)
        {
            this.format = format;
            Size(width, height);
            var white = new Color32(205, 205, 205, 255);
            for (int i = 0; i < pixels.Length; i++) pixels[i] = white;
        }

        void Size(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; }

        public bool Resize(int w, int h) { Size(w, h); return true; }
        /// <summary>
        /// Does nothing here, because drawing and reading use the pixel array at once; Unity's
        /// Apply uploads the changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        void Check(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + "," + y + "," + w + "," + h + ") in " + width + "x" + height);
        }

        /// <summary>
        /// Always clamps out-of-range coordinates, whereas Unity clamps or repeats according to the
        /// texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(x, 0, width - 1) + Mathf.Clamp(y, 0, height - 1) * width];
        public Color[] GetPixels(int miplevel = 0) => GetPixels(0, 0, width, height);
        public Color[] GetPixels(int x, int y, int w, int h, int miplevel = 0)
        {
            Check(x, y, w, h);
            var r = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[i + j * w] = pixels[x + i + (y + j) * width];
            return r;
        }
        public void SetPixels(Color[] colors, int miplevel = 0) => SetPixels(0, 0, width, height, colors);
        public void SetPixels(int x, int y, int w, int h, Color[] colors, int miplevel = 0)
        {
            Check(x, y, w, h);
            if (colors.Length < w * h) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) pixels[x + i + (y + j) * width] = colors[i + j * w];
        }
        public Color32[] GetPixels32(int miplevel = 0) => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors, int miplevel = 0)
        {
            if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>Copies a block of the active render texture (rows from the bottom) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var rt = RenderTexture.active;
            if (rt == null) throw new InvalidOperationException("ReadPixels needs an active render texture");
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j, dx = destX + i, dy = destY + j;
                    if (sx < rt.width && sy < rt.height && dx < width && dy < height)
                        pixels[dx + dy * width] = rt.pixels[sx + sy * rt.width];
                }
        }

        /// <summary>Decodes PNG or JPEG bytes into this texture; other bytes leave the 8x8 placeholder and answer false.</summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { img = null; }
            if (img == null)
            {
                Size(8, 8);
                for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 0, 255, 255);
                return false;
            }
            Size(img.Width, img.Height);
            var d = img.Data;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = (x + (height - 1 - y) * width) * 4;
                    pixels[x + y * width] = new Color32(d[s], d[s + 1], d[s + 2], d[s + 3]);
                }
            return true;
        }

        byte[] TopDown()
        {
            var d = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[x + (height - 1 - y) * width];
                    int s = (x + y * width) * 4;
                    d[s] = c.r; d[s + 1] = c.g; d[s + 2] = c.b; d[s + 3] = c.a;
                }
            return d;
        }

        public byte[] EncodeToPNG()
        {
            var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(TopDown(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(TopDown(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width; this.height = height;
            pixels = new Color32[width * height];
        }
        internal void Fill(Color c)
        {
            Color32 c32 = c;
            for (int i = 0; i < pixels.Length; i++) pixels[i] = c32;
        }
    }

    public static class GL
    {
        internal static float left, right = 1, bottom, top = 1;
        static bool pixelMatrix;
        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            GL.left = left; GL.right = right; GL.bottom = bottom; GL.top = top; pixelMatrix = true;
        }
        public static void LoadPixelMatrix()
        {
            var rt = RenderTexture.active;
            LoadPixelMatrix(0, rt?.width ?? Screen.width, 0, rt?.height ?? Screen.height);
        }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor) RenderTexture.active?.Fill(backgroundColor);
        }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; GL.LoadPixelMatrix(); }

        /// <summary>Stretches the texture over the rect, given in the current GL pixel matrix, of the active render texture.</summary>
        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            var rt = RenderTexture.active;
            // With no active render texture nothing is drawn, whereas Unity then draws to the
            // screen.
            if (rt == null || texture == null) return;
            bool down = GL.top < GL.bottom;
            for (int py = 0; py < rt.height; py++)
            {
                float v = GL.bottom + (py + 0.5f) / rt.height * (GL.top - GL.bottom);
                float fy = (v - screenRect.y) / screenRect.height;
                if (fy < 0 || fy >= 1) continue;
                for (int px = 0; px < rt.width; px++)
                {
                    float u = GL.left + (px + 0.5f) / rt.width * (GL.right - GL.left);
                    float fx = (u - screenRect.x) / screenRect.width;
                    if (fx < 0 || fx >= 1) continue;
                    rt.pixels[px + py * rt.width] = texture.Sample(fx, down ? 1 - fy : fy);
                }
            }
        }
    }

    public class Camera : Behaviour
    {
        public static Camera current;
        public RenderTexture targetTexture;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public int renders;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.Live())
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        /// <summary>Renders the camera: its target (or the screen) is filled with the background colour.</summary>
        public void Render()
        {
            // Draws no scene objects, unlike Unity; with no target texture only the count changes.
            renders++;
            targetTexture?.Fill(backgroundColor);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Treats the camera as orthographic, unrotated and facing +z, unlike Unity, which uses
            // its projection and full transform; ScreenPointToRay likewise always points along
            // Vector3.forward.
            float unit = 2f * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float unit = 2f * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3((w.x - c.x) / unit + Screen.width / 2f, (w.y - c.y) / unit + Screen.height / 2f, w.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(p), Vector3.forward);
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;
        public int renderQueue = 2000;
        public Material() { }
        public Material(Material source) { mainTexture = source.mainTexture; color = source.color; renderQueue = source.renderQueue; }
    }

    public class Renderer : Component
    {
        Material instance;
        public Material sharedMaterial;
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material[] sharedMaterials
        {
            get => sharedMaterial == null ? new Material[0] : new[] { sharedMaterial };
            // Keeps only the first material, while Unity keeps them all.
            set => sharedMaterial = value.Length > 0 ? value[0] : null;
        }
        /// <summary>The renderer's own copy of its material, as Unity makes on first use.</summary>
        public Material material
        {
            get => instance ??= sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
            set => instance = sharedMaterial = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    /// <summary>One asset a path, made on first load.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object, new()
        {
            // A path with no asset still gives a new empty T named by the path and cached, where
            // Unity's Resources.Load returns null.
            if (!assets.TryGetValue(path, out var a) || !(a is T)) assets[path] = a = new T { name = path };
            return (T)a;
        }
        /// <summary>
        /// Unloads nothing and is finished at once.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }
}
