// Stand-in for the Unity engine (UnityEngine.Video, UnityEngine.Android): Unity is the host and is not rebuilt here.
// A video player keeps its clip and plays for the clip's length in game time; nothing is shown; it runs on the frame loop as a behaviour does, reaching the clip's end in its Update.
// A video given by URL is fetched when it is prepared (or played) and plays for the length its movie header gives, as a clip does; one that cannot be fetched or read does not play. On the desktop no Android permission is asked.
using UnityEngine;

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30;
        public uint width { get; set; }
        public uint height { get; set; }
    }

    public sealed class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;
        public event EventHandler started;
        // The game time the clip's start stands at (negative after a seek past the time played; NaN when not started).
        double startedAt = double.NaN, pausedAt = -1;
        // The movie fetched from the URL (where no clip is set), the request fetching it, and a Play waiting for it.
        VideoClip fetched;
        Networking.UnityWebRequest fetching;
        bool playWhenPrepared;
        string address;
        VideoClip Source => clip ?? fetched;
        public VideoClip clip { get; set; }
        public string url { get => address; set { if (value == address) return; address = value; fetched = null; fetching = null; if (clip == null) isPrepared = false; } }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Texture texture => targetTexture;
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPaused => pausedAt >= 0;
        public double length => Source?.length ?? 0;
        public bool isPlaying => !double.IsNaN(startedAt) && pausedAt < 0 && (isLooping || Time.time - startedAt < length);
        public double time
        {
            get => double.IsNaN(startedAt) ? 0 : pausedAt >= 0 ? pausedAt - startedAt : Time.time - startedAt;
            set { if (double.IsNaN(startedAt)) startedAt = Time.time; startedAt = (pausedAt >= 0 ? pausedAt : Time.time) - value; }
        }
        public void Prepare()
        {
            if (clip == null && fetched == null && !string.IsNullOrEmpty(url))
            {
                if (fetching == null) { fetching = Networking.UnityWebRequest.Get(url); fetching.SendWebRequest(); }
                return;
            }
            isPrepared = true; prepareCompleted?.Invoke(this);
        }
        public void Play()
        {
            if (!isPrepared) Prepare();
            if (!isPrepared) { playWhenPrepared = true; return; }
            if (pausedAt >= 0) { startedAt += Time.time - pausedAt; pausedAt = -1; }
            else if (double.IsNaN(startedAt)) startedAt = Time.time;
            started?.Invoke(this);
        }
        public void Pause() { if (!double.IsNaN(startedAt) && pausedAt < 0) pausedAt = Time.time; }
        public void Stop() { startedAt = double.NaN; pausedAt = -1; playWhenPrepared = false; }
        public void SetTargetAudioSource(ushort track, AudioSource source) { }
        public float frameRate => (float)(Source?.frameRate ?? 30);
        public long frame { get => (long)(time * frameRate); set => time = value / (double)frameRate; }
        public ulong frameCount => Source?.frameCount ?? 0;
        public bool IsAudioTrackEnabled(ushort trackIndex) => audioOutputMode != VideoAudioOutputMode.None;
        void Update()
        {
            if (fetching != null && fetching.isDone)
            {
                var request = fetching;
                fetching = null;
                fetched = request.result == Networking.UnityWebRequest.Result.Success ? AssetFile.Mp4Clip(request.downloadHandler.data) : null;
                if (fetched == null) { playWhenPrepared = false; Debug.LogError("VideoPlayer cannot play url " + url + ": " + (request.error ?? "no movie")); }
                else { isPrepared = true; prepareCompleted?.Invoke(this); if (playWhenPrepared) { playWhenPrepared = false; Play(); } }
            }
            if (!double.IsNaN(startedAt) && pausedAt < 0 && Source != null && Time.time - startedAt >= length)
            {
                if (isLooping) startedAt = Time.time; else startedAt = double.NaN;
                loopPointReached?.Invoke(this);
            }
        }
    }
}

namespace UnityEngine.Android
{
    /// <summary>The desktop player: nothing is asked, as every permission counts as granted.</summary>
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string Microphone = "android.permission.RECORD_AUDIO";
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";
        public static bool HasUserAuthorizedPermission(string permission) => true;
        public static void RequestUserPermission(string permission) { }
    }
}
