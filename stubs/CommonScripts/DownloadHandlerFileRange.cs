// Stand-in for DownloadHandlerFileRange, a script commonly copied into Unity projects (not served by any registry):
// written from its callers in src/. A resumable download into a file: it asks the server for the bytes after those
// already in the file, appends what arrives, and reports the size downloaded so far.
using System;
using System.IO;
using UnityEngine.Networking;

public class DownloadHandlerFileRange : DownloadHandlerScript
{
    readonly string path;
    FileStream stream;
    readonly long localSize;
    long downloaded;

    /// <summary>The size of the whole file: what was there plus what the server said it will send.</summary>
    public long FileSize { get; private set; }
    /// <summary>Raised with the bytes in the file so far, each time some arrive.</summary>
    public event Action<ulong> DownloadedSizeUpdateEvent;

    public DownloadHandlerFileRange(string path, UnityWebRequest request) : base(new byte[1024 * 200])
    {
        this.path = path;
        var dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        stream = new FileStream(path, FileMode.Append, FileAccess.Write);
        localSize = downloaded = stream.Length;
        FileSize = localSize;
        if (localSize > 0) request.SetRequestHeader("Range", "bytes=" + localSize + "-");
    }

    protected override void ReceiveContentLengthHeader(ulong contentLength) => FileSize = localSize + (long)contentLength;

    protected override bool ReceiveData(byte[] data, int dataLength)
    {
        if (stream == null || data == null || dataLength == 0) return false;
        stream.Write(data, 0, dataLength);
        downloaded += dataLength;
        DownloadedSizeUpdateEvent?.Invoke((ulong)downloaded);
        return true;
    }

    protected override float GetProgress() => FileSize == 0 ? 0 : (float)downloaded / FileSize;

    protected override void CompleteContent() => stream?.Flush();

    /// <summary>Closes the file; the handler writes nothing after this.</summary>
    public void ManualDispose()
    {
        stream?.Dispose();
        stream = null;
    }

    public override void Dispose() => ManualDispose();
}
