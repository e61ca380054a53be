/*
 * Writes an AudioClip to disk as 16-bit PCM WAV or as MP3. Both methods scale each float sample by
 * 32767 into a 16-bit value stored as two bytes. WavFromClip reserves 44 bytes, writes the
 * converted samples after them, then seeks back to fill in the RIFF header, whose sizes depend on
 * the data already written. Mp3FromClip converts the samples the same way in memory and copies the
 * bytes through a LAME writer.
 */
using UnityEngine;
using System.IO;
using NAudio.Wave;
using System;
using NAudio.Lame;

public class SaveClipHelper
{
    static int Frequency = 16000;
    static int BitRate = 16;
    static int MicSecond = 2;

    public static void WavFromClip(string WavPosition, AudioClip clip)
    {
        // Nothing is written while the default microphone is still recording.
        if (Microphone.IsRecording(null))
        { return; }
        Microphone.End(null);//录音后要加这一句，否则无法保存，也无法播放

        using (FileStream fileStream = CreateEmpty(WavPosition))
        {
            ConvertAndWrite(fileStream, clip);
            // The header goes last because its RIFF size is stream.Length - 8, which is known only
            // after the data is written.
            WriteHeader(fileStream, clip);
        }
    }

    static FileStream CreateEmpty(string filepath)
    {
        FileStream fileStream = new FileStream(filepath, FileMode.Create);

        byte emptyByte = new byte();

        for (int i = 0; i < 44; i++) //为wav文件头留出空间
        {
            fileStream.WriteByte(emptyByte);
        }

        return fileStream;
    }

    static void ConvertAndWrite(FileStream fileStream, AudioClip clip)
    {
        float[] samples = new float[clip.samples * clip.channels];

        clip.GetData(samples, 0);

        Int16[] intData = new Int16[samples.Length];

        Byte[] bytesData = new Byte[samples.Length * 2];

        Int32 rescaleFactor = 32767; //to convert float to Int16

        for (int i = 0; i < samples.Length; i++)
        {
            // A sample of 0.5 becomes 16383, because the cast truncates 16383.5 toward zero.
            intData[i] = (short)(samples[i] * rescaleFactor);

            Byte[] byteArr = new Byte[2];

            byteArr = BitConverter.GetBytes(intData[i]);
            // Sample i occupies bytes i*2 and i*2+1 of the buffer.
            byteArr.CopyTo(bytesData, i * 2);
        }

        fileStream.Write(bytesData, 0, bytesData.Length);
    }

    public static void Mp3FromClip(string Mp3location, AudioClip clip, Action action = null)
    {
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        Int16[] intData = new Int16[samples.Length];
        Byte[] bytesData = new Byte[samples.Length * 2];

        Int32 rescaleFactor = 32767; //to convert float to Int16

        for (int i = 0; i < samples.Length; i++)
        {
            intData[i] = (short)(samples[i] * rescaleFactor);

            Byte[] byteArr = new Byte[2];

            byteArr = BitConverter.GetBytes(intData[i]);
            byteArr.CopyTo(bytesData, i * 2);
        }
        MemoryStream mp3stream = new MemoryStream(bytesData);
        // The PCM is described with the static Frequency and BitRate fields and one channel, not
        // with the clip's own rate or channel count.
        using (LameMP3FileWriter mp3writer = new LameMP3FileWriter(Mp3location, new WaveFormat(Frequency, BitRate, 1), LAMEPreset.ABR_16))
        {
            mp3stream.CopyTo(mp3writer);
            mp3writer.Close();
            mp3stream.Close();
            // The callback runs after the writer and the memory stream are closed, inside the
            // using block.
            action?.Invoke();
        }
    }


    static void WriteHeader(FileStream stream, AudioClip clip)
    {
        int hz = clip.frequency;

        int channels = clip.channels;

        int samples = clip.samples;

        stream.Seek(0, SeekOrigin.Begin);

        Byte[] riff = System.Text.Encoding.UTF8.GetBytes("RIFF");
        stream.Write(riff, 0, 4);

        // The RIFF size counts everything after the first 8 bytes, e.g. a 44-byte header plus
        // 32000 data bytes gives 32036.
        Byte[] chunkSize = BitConverter.GetBytes(stream.Length - 8);
        stream.Write(chunkSize, 0, 4);

        Byte[] wave = System.Text.Encoding.UTF8.GetBytes("WAVE");
        stream.Write(wave, 0, 4);

        Byte[] fmt = System.Text.Encoding.UTF8.GetBytes("fmt ");
        stream.Write(fmt, 0, 4);

        // 16 is the fmt chunk size for PCM, and the format value 1 written next marks uncompressed
        // PCM.
        Byte[] subChunk1 = BitConverter.GetBytes(16);
        stream.Write(subChunk1, 0, 4);

        UInt16 one = 1;

        Byte[] audioFormat = BitConverter.GetBytes(one);
        stream.Write(audioFormat, 0, 2);

        // Only the first 2 of the int's 4 bytes are written, which fills the 2-byte channel field.
        Byte[] numChannels = BitConverter.GetBytes(channels);
        stream.Write(numChannels, 0, 2);

        Byte[] sampleRate = BitConverter.GetBytes(hz);
        stream.Write(sampleRate, 0, 4);

        // For example, 16000 Hz mono gives 32000 bytes per second.
        Byte[] byteRate = BitConverter.GetBytes(hz * channels * 2); // sampleRate * bytesPerSample*number of channels
        stream.Write(byteRate, 0, 4);
        // This is the block align: bytes per sample frame, 2 for mono and 4 for stereo.
        var blue = (ushort)(channels * 2);
        stream.Write(BitConverter.GetBytes(blue), 0, 2);

        UInt16 bitsPerSample = 16;

        Byte[] bitDepth = BitConverter.GetBytes(bitsPerSample);
        stream.Write(bitDepth, 0, 2);

        Byte[] dataString = System.Text.Encoding.UTF8.GetBytes("data");
        stream.Write(dataString, 0, 4);

        // This is the data size in bytes, e.g. 16000 mono samples give 32000.
        Byte[] subChunk2 = BitConverter.GetBytes(samples * channels * 2);
        stream.Write(subChunk2, 0, 4);
    }
}
