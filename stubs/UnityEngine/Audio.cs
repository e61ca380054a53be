// Stand-in for the Unity engine (AudioClip, AudioSource, AudioListener, Microphone): Unity is the host and is not
// rebuilt here. Clips keep their samples; a playing source plays for the clip's length in game time; no sound is made.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public sealed class AudioClip : Object
    {
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 16000;
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool GetData(float[] buffer, int offsetSamples)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                int j = offsetSamples * channels + i;
                buffer[i] = data.Length == 0 ? 0 : data[j % data.Length];
            }
            return true;
        }
        public bool SetData(float[] buffer, int offsetSamples)
        {
            for (int i = 0; i < buffer.Length && data.Length > 0; i++) data[(offsetSamples * channels + i) % data.Length] = buffer[i];
            return true;
        }

        /// <summary>Reads 8/16/32-bit PCM WAV bytes into a clip.</summary>
        internal static AudioClip FromWav(byte[] wav)
        {
            using var r = new BinaryReader(new MemoryStream(wav));
            if (wav.Length < 44 || new string(r.ReadChars(4)) != "RIFF") return null;
            r.ReadInt32(); r.ReadChars(4);
            int ch = 1, rate = 16000, bits = 16;
            while (r.BaseStream.Position + 8 <= wav.Length)
            {
                var id = new string(r.ReadChars(4)); int size = r.ReadInt32();
                if (id == "fmt ") { r.ReadInt16(); ch = r.ReadInt16(); rate = r.ReadInt32(); r.ReadInt32(); r.ReadInt16(); bits = r.ReadInt16(); r.BaseStream.Position += size - 16; }
                else if (id == "data")
                {
                    size = (int)Math.Min(size, wav.Length - r.BaseStream.Position);
                    int n = size / (bits / 8);
                    var clip = Create("wav", n / ch, ch, rate, false);
                    var f = new float[n];
                    for (int i = 0; i < n; i++)
                        f[i] = bits == 8 ? (r.ReadByte() - 128) / 128f : bits == 16 ? r.ReadInt16() / 32768f : r.ReadInt32() / 2147483648f;
                    clip.SetData(f, 0);
                    return clip;
                }
                else r.BaseStream.Position += size;
            }
            return null;
        }
    }

    public class AudioSource : Behaviour
    {
        float startedAt = -1;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get => isPlaying ? Time.time - startedAt : 0; set => startedAt = Time.time - value; }
        public bool isPlaying => startedAt >= 0 && clip != null && (loop || Time.time - startedAt < clip.length);
        public void Play() { if (clip != null) startedAt = Time.time; }
        public void Play(ulong delay) => Play();
        public void PlayScheduled(double time) => Play();
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() => startedAt = -1;
        public void Pause() => startedAt = -1;
    }

    public static class AudioSettings
    {
        /// <summary>The audio clock in seconds: game time here, as nothing is heard.</summary>
        public static double dspTime => Time.time;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }

    /// <summary>
    /// One microphone, which "records" the WAV file named by the setting UNITY_MICROPHONE (silence where unset): the
    /// clip holds the file's sound from the start, and the recording position follows game time (and, as a device
    /// records while the game waits, no less than the real time since the start).
    /// </summary>
    public static class Microphone
    {
        const string Device = "Microphone";
        static AudioClip recording;
        static float startedAt;
        static System.Diagnostics.Stopwatch startedReal = new System.Diagnostics.Stopwatch();
        static bool loops;

        /// <summary>The one device; none where the setting UNITY_MICROPHONE is "none" (a machine without a microphone).</summary>
        public static string[] devices => Environment.GetEnvironmentVariable("UNITY_MICROPHONE") == "none" ? new string[0] : new[] { Device };

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            var clip = AudioClip.Create(Device, lengthSec * frequency, 1, frequency, false);
            var path = Environment.GetEnvironmentVariable("UNITY_MICROPHONE");
            var sound = string.IsNullOrEmpty(path) || !File.Exists(path) ? null : AudioClip.FromWav(File.ReadAllBytes(path));
            if (sound != null)
            {
                var from = new float[sound.samples * sound.channels];
                sound.GetData(from, 0);
                var to = new float[Math.Min(clip.samples, (int)((long)sound.samples * frequency / sound.frequency))];
                for (int i = 0; i < to.Length; i++) to[i] = from[(int)((long)i * sound.frequency / frequency) * sound.channels];
                clip.SetData(to, 0);
            }
            recording = clip; startedAt = Time.time; loops = loop; startedReal.Restart();
            return clip;
        }

        public static void End(string deviceName) => recording = null;

        public static bool IsRecording(string deviceName) => recording != null && (loops || Time.time - startedAt < recording.length);

        public static int GetPosition(string deviceName)
        {
            if (recording == null) return 0;
            int position = (int)(Math.Max(Time.time - startedAt, startedReal.Elapsed.TotalSeconds) * recording.frequency);
            return loops ? position % Math.Max(1, recording.samples) : Math.Min(position, recording.samples);
        }
    }
}
