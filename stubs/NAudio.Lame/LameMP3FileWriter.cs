// Stand-in for NAudio.Lame (not served by any registry; NAudio.Core, which is, does the wave side): written from
// its caller SaveClipHelper. There is no LAME encoder here: the writer stores the PCM it is given as a WAV stream in
// the file it names, which players read as well.
using System.IO;
using NAudio.Wave;

namespace NAudio.Lame
{
    public enum LAMEPreset { ABR_16 = 16, ABR_32 = 32, ABR_64 = 64, ABR_128 = 128, STANDARD = 1001 }

    public class LameMP3FileWriter : Stream
    {
        readonly WaveFileWriter writer;
        public LameMP3FileWriter(string outFileName, WaveFormat format, LAMEPreset quality) { writer = new WaveFileWriter(outFileName, format); }
        public override void Write(byte[] buffer, int offset, int count) => writer.Write(buffer, offset, count);
        public override void Flush() => writer.Flush();
        protected override void Dispose(bool disposing) { if (disposing) writer.Dispose(); base.Dispose(disposing); }
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => writer.Length;
        public override long Position { get => writer.Position; set { } }
        public override int Read(byte[] buffer, int offset, int count) => throw new System.NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new System.NotSupportedException();
        public override void SetLength(long value) => throw new System.NotSupportedException();
    }
}
