// Stand-in for the Unity engine (Time, Debug, Application, PlayerPrefs, Screen, Input, SystemInfo, Cursor, attributes):
// Unity is the host and is not rebuilt here. Paths are folders of the run; there is no screen, keyboard or mouse.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float timeScale { get; set; } = 1f;
        // The clocks add up in double, as the engine's do (Time.timeAsDouble): a float sum of many frames drifts.
        static double timeAsDouble, unscaledTimeAsDouble;
        public static float time => (float)timeAsDouble;
        public static float unscaledTime => (float)unscaledTimeAsDouble;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount => EngineLoop.FrameCount;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; unscaledTimeAsDouble += dt;
            deltaTime = dt * timeScale; timeAsDouble += deltaTime;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where the log lines go; the console by default.</summary>
        public static TextWriter Output { get; set; } = Console.Out;
        static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            lock (Output) Output.WriteLine(type == LogType.Log ? text : type + ": " + text);
            // For LogException the listeners get the stack at this call, not the exception's own
            // stack trace as in Unity.
            Application.RaiseLog(text, type == LogType.Exception ? Environment.StackTrace : "", type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored in every overload that takes one; Unity uses it only to
        /// point at that object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        static string root;
        /// <summary>The folder of this run: persistentDataPath, streamingAssetsPath and dataPath lie under it.
        /// Set by the host, or by the environment variable UNITY_RUN_DIR; else ./run.</summary>
        public static string RootFolder
        {
            get => root ??= Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_RUN_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "run"));
            set { root = Path.GetFullPath(value); PlayerPrefs.Reload(); }
        }
        static string Folder(string name) { var p = Path.Combine(RootFolder, name); Directory.CreateDirectory(p); return p; }
        public static string persistentDataPath => Folder("persistent");
        /// <summary>The run's StreamingAssets: on first use, a copy of the app's shipped StreamingAssets folder (the
        /// setting UNITY_STREAMING_ASSETS_DIR, else StreamingAssets beside the program), as a build ships it.</summary>
        public static string streamingAssetsPath
        {
            get
            {
                var p = Path.Combine(RootFolder, "StreamingAssets");
                if (Directory.Exists(p)) return p;
                var shipped = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_DIR") ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
                if (Directory.Exists(shipped))
                    foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
                    {
                        var to = Path.Combine(p, Path.GetRelativePath(shipped, file));
                        Directory.CreateDirectory(Path.GetDirectoryName(to));
                        File.Copy(file, to);
                    }
                return Folder("StreamingAssets");
            }
        }
        public static string dataPath => Folder("Data");
        public static string temporaryCachePath => Folder("cache");
        public static string version { get; set; } = "1.0.0";
        /// <summary>
        /// Always WindowsPlayer, whatever machine runs this; Unity reports the platform it actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static int targetFrameRate { get; set; } = -1;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string text, string stack, LogType type) => logMessageReceived?.Invoke(text, stack, type);

        /// <summary>Set once the program has asked to quit (and no OnApplicationQuit cancelled it).</summary>
        public static bool QuitRequested { get; private set; }
        static bool cancelQuit;
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        public static void Quit() => Quit(0);
        /// <summary>
        /// Nothing ends here. A built Unity player closes, but this only runs the quit callbacks,
        /// saves PlayerPrefs and sets QuitRequested, and the exit code is ignored.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            cancelQuit = false;
            EngineLoop.SendQuit();
            if (cancelQuit) return;
            quitting?.Invoke();
            PlayerPrefs.Save();
            QuitRequested = true;
        }
        public static void CancelQuit() => cancelQuit = true;
        internal static void ResetQuit() { QuitRequested = false; cancelQuit = false; }
        /// <summary>No browser here: the URL is logged.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        /// <summary>The desktop player asks no one: as Unity does outside WebGL, iOS and Android, every device is granted.</summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { var op = new AsyncOperation(); op.Finish(); return op; }
        public static bool HasUserAuthorization(UserAuthorization mode) => true;
    }

    /// <summary>Kept in PlayerPrefs.json in the run's folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath => Path.Combine(Application.RootFolder, "PlayerPrefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : null;
                return values ??= new Dictionary<string, object>();
            }
        }
        internal static void Reload() => values = null;
        /// <summary>
        /// Every Set writes the whole file at once; Unity keeps changes in memory until Save or a
        /// normal quit.
        /// </summary>
        static void Set(string key, object v) { Values[key] = v; Save(); }
        public static void SetString(string key, string value) => Set(key, value);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is long l ? (int)l : v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && (v is double || v is float || v is long) ? Convert.ToSingle(v) : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void Save()
        {
            if (values == null) return;
            Directory.CreateDirectory(Application.RootFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }

    public struct Resolution { public int width, height, refreshRate; public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz"; }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }
        /// <summary>
        /// The refresh rate is always 60, whatever size is set.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// The new size applies at once; Unity applies a resolution change only when the current
        /// frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    /// <summary>No keyboard, mouse or touch here: nothing is ever pressed.</summary>
    /// <summary>
    /// Keys and the pointer of the host: the player presses a key (Press), which is down and held in the next frame
    /// and up in the one after; the pointer's position is set by the host.
    /// </summary>
    public static class Input
    {
        static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static void Press(KeyCode key) { lock (pending) pending.Add(key); }

        internal static void NextFrame()
        {
            up = down;
            lock (pending) { down = pending; pending = new HashSet<KeyCode>(); }
        }

        internal static void Reset() { lock (pending) pending.Clear(); down.Clear(); up.Clear(); }

        /// <summary>
        /// An unknown name gives KeyCode.None, so that key reads as never pressed; Unity throws an
        /// ArgumentException for a key name it does not know.
        /// </summary>
        static KeyCode Named(string name) => Enum.TryParse(name.Replace(" ", ""), true, out KeyCode key) ? key : name == "enter" ? KeyCode.KeypadEnter : KeyCode.None;

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyDown(string name) => GetKeyDown(Named(name));
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// This is the same test as GetKeyDown, so a pressed key counts as held only in its one
        /// frame. Unity's GetKey stays true for every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => down.Contains(key);
        public static bool GetKey(string name) => GetKey(Named(name));
        /// <summary>
        /// Always 0 for any name: no axis ever moves.
        /// </summary>
        public static float GetAxis(string name) => 0;
        public static Vector3 mousePosition { get; set; }
        public static bool anyKey => down.Count > 0;
    }

    public static class SystemInfo
    {
        /// <summary>A stable id for this machine, made from its name.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using var md5 = System.Security.Cryptography.MD5.Create();
                return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "").ToLowerInvariant();
            }
        }
        public static string deviceName => Environment.MachineName;
    }

    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        /// <summary>
        /// Does nothing; the cursor image never changes.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
    }

    public static class Physics
    {
        /// <summary>There are no colliders in this stand-in's world: a ray hits nothing.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => false;
    }
    public class Collider2D : Behaviour { public bool isTrigger { get; set; } }
    public class Rigidbody2D : Component { public Vector2 velocity { get; set; } public float gravityScale { get; set; } = 1; }
    public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; public Vector2 offset { get; set; } }
    /// <summary>Nothing is rendered: a blit leaves the target as it is.</summary>
    public static class Graphics { public static void Blit(Texture source, RenderTexture dest) { if (dest != null) dest.blitted = source; } }

    // Attributes that src/ puts on its classes and fields.
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } public AddComponentMenu(string menu, int order) { } }
    /// <summary>Java objects exist only on an Android build; on this desktop player they can't be made.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) => throw new Exception("AndroidJavaObject: " + className + " exists only on an Android build");
        public void Call(string methodName, params object[] args) { }
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}
