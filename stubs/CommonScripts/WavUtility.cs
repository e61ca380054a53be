// Stand-ins for WavUtility and SavWav, scripts commonly copied into Unity projects (not served by any registry):
// written from their callers in src/. An AudioClip becomes real 16-bit PCM WAV bytes, or a .wav file.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class WavUtility
{
    /// <summary>The clip's samples as a 16-bit PCM WAV file.</summary>
    public static byte[] FromAudioClip(AudioClip clip)
    {
        var samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        using var ms = new MemoryStream();
        using var w = new BinaryWriter(ms);
        int dataSize = samples.Length * 2;
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + dataSize); w.Write(Encoding.ASCII.GetBytes("WAVE"));
        w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)clip.channels);
        w.Write(clip.frequency); w.Write(clip.frequency * clip.channels * 2); w.Write((short)(clip.channels * 2)); w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(dataSize);
        foreach (var s in samples) w.Write((short)(Mathf.Clamp(s, -1f, 1f) * short.MaxValue));
        w.Flush();
        return ms.ToArray();
    }
}

public class SavWav
{
    public static SavWav Instance { get; } = new SavWav();

    /// <summary>Writes the clip as a WAV file; ".wav" is added to a name without it.</summary>
    public bool Save(string filename, AudioClip clip)
    {
        if (clip == null) return false;
        if (!filename.ToLowerInvariant().EndsWith(".wav")) filename += ".wav";
        var dir = Path.GetDirectoryName(filename);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllBytes(filename, WavUtility.FromAudioClip(clip));
        return true;
    }
}
