// Stand-in for the Unity engine (assets: textures, sprites, text, audio clips, video clips, asset bundles, Resources, JsonUtility,
// cameras and canvases): Unity is the host and is not rebuilt here. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        byte[] encoded;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
        }
        /// <summary>Takes PNG or JPEG bytes; the size is read from the header, the pixels are not decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            encoded = data;
            if (data[0] == 0x89 && data[1] == 'P')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC2) { height = (data[i + 5] << 8) | data[i + 6]; width = (data[i + 7] << 8) | data[i + 8]; break; }
                    i += 2 + len;
                }
            }
            else return false;
            // After this, GetPixels gives all-zero colours at the image's size, where Unity gives
            // the decoded image.
            pixels = new Color[width * height];
            return true;
        }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// Nothing is rendered here: the read pixels are those of an empty screen, or, where the active render texture
        /// holds a texture blitted at its own size, a copy of that texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            encoded = null;
            if (RenderTexture.active?.blitted is Texture2D shown && shown.width == (int)source.width && shown.height == (int)source.height)
            {
                encoded = shown.encoded;
                pixels = (Color[])shown.pixels.Clone();
            }
        }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) => ReadPixels(source, destX, destY);
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; encoded = null; return true; }

        /// <summary>The loaded bytes when unchanged, else the pixels as a real PNG (RGBA, no filter).</summary>
        public byte[] EncodeToPNG()
        {
            if (encoded != null && encoded[0] == 0x89) return encoded;
            using var ms = new MemoryStream();
            ms.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var hdr = new byte[13];
            BE(hdr, 0, width); BE(hdr, 4, height); hdr[8] = 8; hdr[9] = 6;
            Chunk(ms, "IHDR", hdr);
            using (var raw = new MemoryStream())
            {
                using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Fastest, true))
                    for (int y = height - 1; y >= 0; y--)
                    {
                        z.WriteByte(0);
                        for (int x = 0; x < width; x++) { Color32 c = pixels[y * width + x]; z.Write(new[] { c.r, c.g, c.b, c.a }); }
                    }
                Chunk(ms, "IDAT", raw.ToArray());
            }
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }
        /// <summary>
        /// Both JPG encoders return PNG bytes, and the quality argument is ignored, unlike Unity,
        /// which writes JPEG data.
        /// </summary>
        public byte[] EncodeToJPG() => EncodeToPNG();
        public byte[] EncodeToJPG(int quality) => EncodeToPNG();
        static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; BE(len, 0, data.Length); s.Write(len);
            var td = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(td);
            uint crc = 0xFFFFFFFF;
            foreach (var b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            var cb = new byte[4]; BE(cb, 0, (int)~crc); s.Write(cb);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        /// <summary>The texture last blitted into this one (Graphics.Blit).</summary>
        internal Texture blitted;
        public static RenderTexture active { get; set; }
        /// <summary>
        /// Each call makes a new texture, and ReleaseTemporary keeps nothing, unlike Unity, which
        /// pools temporary render textures and reuses them.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    /// <summary>One camera, whose frame is the image named by the setting UNITY_WEBCAM (a plain frame where unset).</summary>
    public class WebCamTexture : Texture
    {
        Texture2D frame;
        public WebCamTexture() : this("Camera", 640, 480) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { this.deviceName = deviceName; width = requestedWidth; height = requestedHeight; }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) : this(deviceName, requestedWidth, requestedHeight) { }
        public string deviceName { get; set; }
        /// <summary>
        /// There is always exactly one device, named "Camera", where Unity lists the machine's
        /// actual cameras.
        /// </summary>
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera" } };
        public bool isPlaying { get; private set; }
        public void Play()
        {
            var path = Environment.GetEnvironmentVariable("UNITY_WEBCAM");
            frame = new Texture2D(width, height);
            if (!string.IsNullOrEmpty(path) && File.Exists(path) && frame.LoadImage(File.ReadAllBytes(path))) { width = frame.width; height = frame.height; }
            isPlaying = true;
        }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public Color[] GetPixels() => frame?.GetPixels() ?? new Color[width * height];
    }
    public struct WebCamDevice { public string name; }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// Bounds are the rect's size in pixels, centred on the origin, unlike Unity, where they
        /// are in world units (the rect divided by pixels per unit) and offset by the pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
        /// <summary>
        /// pixelsPerUnit is ignored here, where Unity uses it to size the sprite in world units
        /// (100 by default).
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    /// <summary>
    /// Loads from a Resources folder on disk (UNITY_RESOURCES_DIR, else Resources in the run's folder): text as TextAsset,
    /// .wav as AudioClip, .png/.jpg as Texture2D or Sprite. Prefabs are the host's: it registers them by path.
    /// Null where absent.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Func<Object>> registered = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static GameObject shelf;
        public static string Folder => Environment.GetEnvironmentVariable("UNITY_RESOURCES_DIR") ?? Path.Combine(Application.RootFolder, "Resources");

        /// <summary>For the host: an asset that a path of Resources names.</summary>
        public static void Register(string path, Func<Object> asset) => registered[path] = asset;

        /// <summary>
        /// For the host: a prefab that a path of Resources names. It is built once, kept on an inactive shelf that
        /// survives scene loads (so it is not part of the scene and wakes nothing), and instantiated by its callers.
        /// </summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            registered[path] = () =>
            {
                if (prefabs.TryGetValue(path, out var p) && p != null) return p;
                if (shelf == null) { shelf = new GameObject("[Resources]"); shelf.SetActive(false); Object.DontDestroyOnLoad(shelf); }
                p = build();
                p.transform.SetParent(shelf.transform, false);
                return prefabs[path] = p;
            };
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out var make))
            {
                var o = make();
                if (type.IsInstanceOfType(o)) return o;
                if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            }
            var dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                var obj = AssetFile.Load(file, type);
                if (obj != null) { obj.name = Path.GetFileName(path); return obj; }
            }
            return null;
        }
        /// <summary>
        /// The returned operation is already finished and nothing is unloaded, unlike Unity, which
        /// frees unused assets over time.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }

    static class AssetFile
    {
        internal static Object Load(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            var bytes = File.ReadAllBytes(file);
            Object o = null;
            if ((ext == ".png" || ext == ".jpg" || ext == ".jpeg") && (type.IsAssignableFrom(typeof(Texture2D)) || type == typeof(Sprite)))
            {
                var t = new Texture2D(2, 2); t.LoadImage(bytes);
                o = type == typeof(Sprite) ? Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f)) : t;
            }
            else if (ext == ".wav" && type.IsAssignableFrom(typeof(AudioClip))) o = AudioClip.FromWav(bytes);
            else if (ext == ".mp4" && type.IsAssignableFrom(typeof(Video.VideoClip))) o = Mp4Clip(bytes);
            else if ((ext == ".txt" || ext == ".json" || ext == ".bytes" || ext == ".xml" || ext == ".csv") && type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(bytes);
            if (o != null) o.name = Path.GetFileNameWithoutExtension(file);
            return o;
        }

        /// <summary>A video clip whose length is the MP4's movie header's duration over its time scale (version 0 header).</summary>
        internal static Video.VideoClip Mp4Clip(byte[] bytes)
        {
            int at = System.Text.Encoding.ASCII.GetString(bytes).IndexOf("mvhd", StringComparison.Ordinal);
            if (at < 0) return null;
            uint Read(int i) => (uint)(bytes[i] << 24 | bytes[i + 1] << 16 | bytes[i + 2] << 8 | bytes[i + 3]);
            var clip = new Video.VideoClip { length = (double)Read(at + 20) / Read(at + 16) };
            clip.frameCount = (ulong)(clip.length * clip.frameRate);
            return clip;
        }
    }

    /// <summary>A bundle is a folder or a zip file of assets laid out by name (the plain form of this stand-in).</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path) && !Directory.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var b = new AssetBundle { name = Path.GetFileName(path) };
            if (Directory.Exists(path))
                foreach (var f in Directory.GetFiles(path, "*", SearchOption.AllDirectories)) b.entries[Path.GetRelativePath(path, f).Replace('\\', '/')] = File.ReadAllBytes(f);
            else
            {
                using var zip = System.IO.Compression.ZipFile.OpenRead(path);
                foreach (var e in zip.Entries.Where(e => e.Length > 0 || !e.FullName.EndsWith("/")))
                {
                    using var s = e.Open(); using var ms = new MemoryStream(); s.CopyTo(ms);
                    b.entries[e.FullName] = ms.ToArray();
                }
            }
            loaded.Add(b);
            return b;
        }
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var tmp = Path.GetTempFileName(); File.WriteAllBytes(tmp, binary);
            try { return LoadFromFile(tmp); } finally { File.Delete(tmp); }
        }

        string Find(string name)
        {
            if (entries.ContainsKey(name)) return name;
            var n = name.Replace('\\', '/');
            return entries.Keys.FirstOrDefault(k => k.Equals(n, StringComparison.OrdinalIgnoreCase)
                || Path.GetFileNameWithoutExtension(k).Equals(Path.GetFileNameWithoutExtension(n), StringComparison.OrdinalIgnoreCase) && (Path.GetDirectoryName(n) == "" || k.StartsWith(Path.GetDirectoryName(n).Replace('\\', '/'), StringComparison.OrdinalIgnoreCase)));
        }
        public bool Contains(string name) => Find(name) != null;
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public Object LoadAsset(string name, Type type)
        {
            var key = Find(name);
            if (key == null) return null;
            var tmp = Path.Combine(Path.GetTempPath(), "ab-" + Guid.NewGuid().ToString("N") + Path.GetExtension(key));
            File.WriteAllBytes(tmp, entries[key]);
            try
            {
                // An untyped load reads the entry as a TextAsset whatever it holds, so an image,
                // sound or video entry comes back null. Unity returns the asset in its own type.
                var o = AssetFile.Load(tmp, type == typeof(Object) ? typeof(TextAsset) : type);
                if (o != null) o.name = Path.GetFileNameWithoutExtension(key);
                return o;
            }
            finally { File.Delete(tmp); }
        }
        /// <summary>
        /// Unloading only drops the entries, whatever the flag says. In Unity, true also destroys
        /// the objects already loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(this); entries.Clear(); }
    }

    /// <summary>Unity's JsonUtility through Newtonsoft.Json: public and [SerializeField] fields, no properties.</summary>
    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), true) && !f.IsInitOnly)
                    .Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(), ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore, NullValueHandling = NullValueHandling.Include,
            Error = (s, e) => e.ErrorContext.Handled = e.CurrentObject != null
        };
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// Newtonsoft also reads top-level arrays and dictionaries, which Unity's JsonUtility does
        /// not support.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return JsonConvert.DeserializeObject(json, type, settings);
        }
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public float orthographicSize { get; set; } = 5;
        public bool orthographic { get; set; }
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// The point comes back unchanged, where Unity projects it through the camera into pixel
        /// coordinates.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1;
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public class CanvasRenderer : Component { float alpha = 1; public void SetAlpha(float a) { alpha = a; } public float GetAlpha() => alpha; }
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        { localPoint = screenPoint - (Vector2)rect.position; return true; }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => rect.rect.Contains(screenPoint - (Vector2)rect.position);
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;
        /// <summary>No camera projection here: the screen point is the world point on the rectangle's plane.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        { worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z); return true; }
    }
}
