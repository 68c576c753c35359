// Plain stand-in for the engine (UnityEngine): the types and members the project's code calls.
// Media are data: textures are pixel buffers in memory (PNG read and written for real), sound and animation only
// keep their state, the two cameras give frames of a plain colour, there is no asset bundle, and the AndroidJava*
// classes do nothing (no Java VM).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
    }
    // records the parameters set on it; there is no controller to play them
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> m_params = new Dictionary<string, bool>();
        public void SetTrigger(string name) { m_params[name] = true; }
        public void SetBool(string name, bool value) { m_params[name] = value; }
        // a set trigger stays set: no transition consumes it
        public bool GetBool(string name) => m_params.TryGetValue(name, out bool v) && v;
    }
    // play state only: nothing is heard and time does not run on its own
    public sealed class AudioSource : Behaviour
    {
        bool m_playing;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public float time { get; set; }
        // a clip plays until its end, or for ever when looping
        public bool isPlaying => m_playing && clip != null && (loop || time < clip.length);
        public void Play() { time = 0; m_playing = true; }
        public void Stop() { time = 0; m_playing = false; }
        public void PlayOneShot(AudioClip clip) { }
    }
    // no sample data is loaded, so a clip has no length
    public sealed class AudioClip : Object { public float length => 0; }
    public class Renderer : Component { public bool enabled { get; set; } = true; public Material material { get; set; } }
    public sealed class SpriteRenderer : Renderer { }
    public sealed class Canvas : Behaviour { }
    public sealed class CanvasGroup : Behaviour { float m_alpha = 1; public float alpha { get => m_alpha; set => m_alpha = Math.Clamp(value, 0f, 1f); } }
    public sealed class CanvasRenderer : Component
    {
        bool m_cull;
        float m_alpha = 1;
        // culling a maskable graphic leaves it to the next clipping pass (see MaskableGraphic)
        public bool cull
        {
            get => m_cull;
            set { m_cull = value; if (value) { var g = GetComponent<UI.MaskableGraphic>(); if (g != null) g.queueClip(); } }
        }
        internal void setCull(bool value) { m_cull = value; }
        public void SetAlpha(float alpha) { m_alpha = alpha; }
        public float GetAlpha() => m_alpha;
    }
    public sealed class Sprite : Object
    {
        Texture2D m_texture;
        Rect m_rect;
        public Texture2D texture => m_texture;
        public Rect rect => m_rect;
        // null when the rect does not lie inside the texture, as the engine refuses it
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null || rect.x < 0 || rect.y < 0 || rect.width <= 0 || rect.height <= 0 || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError("Could not create sprite " + rect + " from a texture of size " + (texture == null ? "null" : texture.width + "x" + texture.height));
                return null;
            }
            return new Sprite { m_texture = texture, m_rect = rect };
        }
    }
    public class Texture : Object
    {
        protected int m_width, m_height;
        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
    }
    // Pixels kept in memory, row 0 at the bottom, 8 bits a channel; Apply has nothing to upload.
    public sealed class Texture2D : Texture
    {
        TextureFormat m_format;
        Color[] m_pixels;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { reset(width, height, format); }
        void reset(int w, int h, TextureFormat format)
        {
            m_width = Math.Max(0, w); m_height = Math.Max(0, h); m_format = format;
            m_pixels = new Color[m_width * m_height];
            Array.Fill(m_pixels, store(Color.clear));
        }
        public override int width { get => m_width; set => throw new NotSupportedException("a texture's size is fixed"); }
        public override int height { get => m_height; set => throw new NotSupportedException("a texture's size is fixed"); }
        Color store(Color c) => new Color(q(c.r), q(c.g), q(c.b), m_format == TextureFormat.RGB24 ? 1 : q(c.a));
        static float q(float v) => b(v) / 255f;
        static byte b(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
        int at(int x, int y) => (((y % m_height) + m_height) % m_height) * m_width + ((x % m_width) + m_width) % m_width;
        public void Apply() { }
        public Color[] GetPixels() => (Color[])m_pixels.Clone();
        // coordinates outside the texture repeat, as with the engine's default wrap mode
        public Color GetPixel(int x, int y) => m_width * m_height == 0 ? Color.clear : m_pixels[at(x, y)];
        public void SetPixel(int x, int y, Color color) { if (m_width * m_height > 0) m_pixels[at(x, y)] = store(color); }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_width, m_height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_width || y + blockHeight > m_height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) m_pixels[(y + j) * m_width + x + i] = store(colors[j * blockWidth + i]);
        }
        // nothing is drawn, so the screen read is the cleared (black) screen
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    if (destX + i >= 0 && destX + i < m_width && destY + j >= 0 && destY + j < m_height) m_pixels[(destY + j) * m_width + destX + i] = store(Color.black);
        }
        // PNG (8-bit grey, grey+alpha, RGB, RGBA; not interlaced) resizes the texture to the image, in ARGB32.
        // Anything else fails and leaves the 8x8 texture the engine leaves.
        public bool LoadImage(byte[] data)
        {
            if (!Png.decode(data, out int w, out int h, out Color[] px)) { reset(8, 8, m_format); return false; }
            reset(w, h, TextureFormat.ARGB32);
            for (int i = 0; i < px.Length; i++) m_pixels[i] = store(px[i]);
            return true;
        }
        public byte[] EncodeToPNG() => Png.encode(m_width, m_height, m_pixels, m_format != TextureFormat.RGB24);
        // there is no JPEG encoder here: the bytes are PNG, which LoadImage reads back the same
        public byte[] EncodeToJPG() => EncodeToPNG();

        static class Png
        {
            static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            static readonly uint[] s_crc = crcTable();
            static uint[] crcTable()
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                return t;
            }
            static uint crc(byte[] d, int off, int len) { uint c = 0xFFFFFFFFu; for (int i = off; i < off + len; i++) c = s_crc[(c ^ d[i]) & 0xFF] ^ (c >> 8); return c ^ 0xFFFFFFFFu; }
            static int be(byte[] d, int o) => d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3];
            static void be(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

            public static bool decode(byte[] d, out int w, out int h, out Color[] px)
            {
                w = h = 0; px = null;
                if (d == null || d.Length < 33) return false;
                for (int i = 0; i < 8; i++) if (d[i] != s_signature[i]) return false;
                int channels = 0;
                var idat = new MemoryStream();
                try
                {
                    for (int o = 8; o + 12 <= d.Length;)
                    {
                        int len = be(d, o);
                        string type = Encoding.ASCII.GetString(d, o + 4, 4);
                        if (len < 0 || o + 12 + len > d.Length) return false;
                        if (type == "IHDR")
                        {
                            w = be(d, o + 8); h = be(d, o + 12);
                            int depth = d[o + 16], colour = d[o + 17], interlace = d[o + 20];
                            channels = colour switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => 0 };
                            if (depth != 8 || channels == 0 || interlace != 0 || w <= 0 || h <= 0) return false;
                        }
                        else if (type == "IDAT") idat.Write(d, o + 8, len);
                        else if (type == "IEND") break;
                        o += 12 + len;
                    }
                    if (channels == 0) return false;
                    int stride = w * channels;
                    byte[] raw = new byte[(stride + 1) * h];
                    idat.Position = 0;
                    using (var z = new ZLibStream(idat, CompressionMode.Decompress)) { int n = 0, r; while (n < raw.Length && (r = z.Read(raw, n, raw.Length - n)) > 0) n += r; if (n < raw.Length) return false; }
                    byte[] prev = new byte[stride], cur = new byte[stride];
                    px = new Color[w * h];
                    for (int row = 0; row < h; row++)
                    {
                        int f = raw[row * (stride + 1)];
                        for (int i = 0; i < stride; i++)
                        {
                            int x = raw[row * (stride + 1) + 1 + i], a = i >= channels ? cur[i - channels] : 0, up = prev[i], c = i >= channels ? prev[i - channels] : 0;
                            int p = a + up - c, pa = Math.Abs(p - a), pb = Math.Abs(p - up), pc = Math.Abs(p - c);
                            cur[i] = (byte)(x + (f switch { 0 => 0, 1 => a, 2 => up, 3 => (a + up) / 2, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? up : c, _ => throw new InvalidDataException() }));
                        }
                        for (int i = 0; i < w; i++)
                        {
                            int k = i * channels;
                            float g = cur[k] / 255f;
                            px[(h - 1 - row) * w + i] = channels switch
                            {
                                1 => new Color(g, g, g, 1),
                                2 => new Color(g, g, g, cur[k + 1] / 255f),
                                3 => new Color(g, cur[k + 1] / 255f, cur[k + 2] / 255f, 1),
                                _ => new Color(g, cur[k + 1] / 255f, cur[k + 2] / 255f, cur[k + 3] / 255f),
                            };
                        }
                        (prev, cur) = (cur, prev);
                    }
                    return true;
                }
                catch (Exception e) when (e is InvalidDataException || e is IOException) { return false; }
            }

            public static byte[] encode(int w, int h, Color[] px, bool alpha)
            {
                var raw = new MemoryStream();
                using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                    for (int row = 0; row < h; row++)
                    {
                        z.WriteByte(0);
                        for (int i = 0; i < w; i++)
                        {
                            Color c = px[(h - 1 - row) * w + i];
                            z.WriteByte(b(c.r)); z.WriteByte(b(c.g)); z.WriteByte(b(c.b));
                            if (alpha) z.WriteByte(b(c.a));
                        }
                    }
                var png = new MemoryStream();
                png.Write(s_signature, 0, 8);
                var ihdr = new MemoryStream();
                be(ihdr, w); be(ihdr, h); ihdr.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
                chunk(png, "IHDR", ihdr.ToArray());
                chunk(png, "IDAT", raw.ToArray());
                chunk(png, "IEND", Array.Empty<byte>());
                return png.ToArray();
            }
            static void chunk(Stream s, string type, byte[] data)
            {
                byte[] td = new byte[4 + data.Length];
                Encoding.ASCII.GetBytes(type, 0, 4, td, 0);
                Buffer.BlockCopy(data, 0, td, 4, data.Length);
                be(s, data.Length); s.Write(td, 0, td.Length); be(s, (int)crc(td, 0, td.Length));
            }
        }
    }
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3}
    // two cameras, each giving, once played, a landscape frame of its own size in a plain colour of its own; a texture
    // that never played keeps the engine's 16x16 blank frame
    public sealed class WebCamTexture : Texture
    {
        static readonly (string name, int width, int height, Color colour)[] s_cameras = {
            ("Back Camera", 64, 48, new Color(0, 0, 1, 1)), ("Front Camera", 48, 27, new Color(0, 1, 0, 1)) };
        int m_camera = -1;
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) { this.deviceName = deviceName; m_width = 16; m_height = 16; }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var px = new Color[Math.Max(0, blockWidth * blockHeight)];
            if (isPlaying) Array.Fill(px, s_cameras[m_camera].colour);
            return px;
        }
        public static WebCamDevice[] devices => Array.ConvertAll(s_cameras, c => new WebCamDevice(c.name));
        public string deviceName { get; set; }
        public int videoRotationAngle => 0;
        public bool isPlaying => m_camera >= 0;
        // a name that is no camera's plays nothing
        public void Play()
        {
            m_camera = Array.FindIndex(s_cameras, c => c.name == deviceName);
            if (isPlaying) { m_width = s_cameras[m_camera].width; m_height = s_cameras[m_camera].height; }
        }
        public void Stop() { m_camera = -1; }
    }
    public struct WebCamDevice { internal WebCamDevice(string name) { this.name = name; } public string name { get; } }
    public class Material : Object { public Texture mainTexture { get; set; } public Color color { get; set; } = Color.white; }
    // no asset bundles exist here
    public class AssetBundle : Object
    {
        public Object LoadAsset(string name) => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }
    // A download: file:// is read from disk at once; http(s) is fetched in the background and finishes on the
    // main thread (PlayerLoop.Post). With SELSALIO_SERVER set (host:port) every request goes there over plain http.
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient();
        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        bool m_done;
        byte[] m_bytes;
        string m_error;
        WWW() { }
        public WWW(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.Substring(7);
                try { m_bytes = File.ReadAllBytes(path); } catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { m_error = "Couldn't open file " + path; }
                m_done = true;
                return;
            }
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                m_error = "unsupported URL: " + url;
                m_done = true;
                return;
            }
            string server = Environment.GetEnvironmentVariable("SELSALIO_SERVER");
            if (!string.IsNullOrEmpty(server)) uri = new Uri("http://" + server + uri.PathAndQuery);
            CancellationToken token = m_cancel.Token;
            Task.Run(async () =>
            {
                byte[] body = null; string error = null;
                try
                {
                    using HttpResponseMessage r = await s_http.GetAsync(uri, token);
                    body = await r.Content.ReadAsByteArrayAsync(token);
                    if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                if (!token.IsCancellationRequested) PlayerLoop.Post(() => { m_bytes = body; m_error = error; m_done = true; });
            });
        }
        // the engine's cached bundle download: there are no bundles, so it answers at once with an error
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW { m_error = "asset bundles are not available", m_done = true };
        public bool isDone => m_done;
        public string error => m_error;
        public float progress => m_done ? 1 : 0;
        public byte[] bytes => m_bytes;
        public string text => m_bytes == null ? null : Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF');
        // a new texture at each call; data that is no image gives the engine's 8x8 texture
        public Texture2D texture { get { var t = new Texture2D(2, 2, TextureFormat.ARGB32, false); t.LoadImage(m_bytes); return t; } }
        public AssetBundle assetBundle => null;
        public void Dispose() { m_cancel.Cancel(); }
        public override bool keepWaiting => !m_done;
    }
    // does nothing: there is no Java VM
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public ReturnType GetStatic<ReturnType>(string fieldName) => default;
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
