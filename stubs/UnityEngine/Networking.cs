// Stand-in for the Unity engine (UnityEngine.Networking: UnityWebRequest and its handlers; WWW, WWWForm): Unity is
// the host and is not rebuilt here. Requests are real HTTP through .NET's HttpClient, run on a worker thread as
// Unity runs them: they finish while the coroutine waits (or while a caller polls isDone). What arrives is handed to
// a script download handler on the frame loop, as Unity calls script handlers on its main thread. Where UNITY_WEB_REDIRECT names a
// base address (http://127.0.0.1:port), a request to any host that is not this machine goes there instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        public bool isDone { get; internal set; }
        public string error { get; internal set; }
        public byte[] data => GetData();
        public string text => GetText();
        protected virtual byte[] GetData() => null;
        protected virtual string GetText() { var d = GetData(); return d == null ? null : Encoding.UTF8.GetString(d); }
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void ReceiveContentLengthHeader(ulong contentLength) { }
        protected virtual void CompleteContent() { }
        protected virtual float GetProgress() => 0;
        public virtual void Dispose() { }
        internal bool Receive(byte[] d, int n) => ReceiveData(d, n);
        internal void ContentLength(ulong n) => ReceiveContentLengthHeader(n);
        internal void Complete() { CompleteContent(); isDone = true; }
        internal float Progress() => GetProgress();
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();
        protected override bool ReceiveData(byte[] data, int dataLength) { buffer.Write(data, 0, dataLength); return true; }
        protected override byte[] GetData() => buffer.ToArray();
    }

    public abstract class DownloadHandlerScript : DownloadHandler
    {
        protected DownloadHandlerScript() { }
        /// <summary>
        /// The preallocated buffer is ignored here: ReceiveData gets a fresh array for each chunk,
        /// sized to that chunk, where Unity fills the given buffer and passes the same array to
        /// every call.
        /// </summary>
        protected DownloadHandlerScript(byte[] preallocatedBuffer) { }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public float progress { get; internal set; }
        public virtual void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override float progress => webRequest.downloadProgress;
    }

    public class UnityWebRequest : IDisposable
    {
        static int inFlight;
        /// <summary>For the host or a test: how many requests are still on the network (not yet answered).</summary>
        public static int InFlight => inFlight;
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders;
        CancellationTokenSource cancel;
        ulong contentLength;
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value.ToString(); }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        volatile bool done;
        public bool isDone { get => done; private set => done = value; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }
        public float downloadProgress => isDone ? 1f : contentLength > 0 ? (float)downloadedBytes / contentLength : (downloadHandler?.Progress() ?? 0);
        /// <summary>
        /// Only 0 or 1 in this stub, where Unity reports the fraction of the body sent so far while
        /// it uploads.
        /// </summary>
        public float uploadProgress => isDone || operation != null && uploadHandler == null ? 1f : 0f;

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString((s ?? "").Replace("+", " "));

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));
        public static UnityWebRequest Post(string uri, string postData) => Post(uri, postData, "application/x-www-form-urlencoded");
        public static UnityWebRequest Post(string uri, string postData, string contentType)
            => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] });
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var f = new WWWForm(); foreach (var kv in formFields) f.AddField(kv.Key, kv.Value);
            return Post(uri, f);
        }

        /// <summary>Where UNITY_WEB_REDIRECT is set, a URL to a host that is not this machine is pointed at it.</summary>
        public static string Redirect(string url)
        {
            var to = Environment.GetEnvironmentVariable("UNITY_WEB_REDIRECT");
            if (string.IsNullOrEmpty(to) || !Uri.TryCreate(url, UriKind.Absolute, out var u) || u.IsLoopback || !u.Scheme.StartsWith("http")) return url;
            return to.TrimEnd('/') + u.PathAndQuery;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            var target = Redirect(url);
            Track(() => Run(target, cancel.Token));
            return operation;
        }

        /// <summary>Runs network work on a worker thread, counted in InFlight until it ends (a request, or a download).</summary>
        public static void Track(Func<Task> work)
        {
            Interlocked.Increment(ref inFlight);
            Task.Run(async () => { try { await work(); } finally { Interlocked.Decrement(ref inFlight); } });
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        /// <summary>Runs an action where a handler's work belongs: a script handler's on the frame loop, the rest at once.</summary>
        void Deliver(Action action)
        {
            if (downloadHandler is DownloadHandlerScript) EngineLoop.Post(action);
            else lock (this) action();
        }

        async Task Run(string target, CancellationToken token)
        {
            try
            {
                if (target.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || System.IO.Path.IsPathRooted(target))
                {
                    // A local file, as Unity reads file:// addresses and rooted paths: 404 where it is missing.
                    var path = target.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(target).LocalPath : target;
                    var bytes = System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
                    Deliver(() =>
                    {
                        responseCode = bytes == null ? 404 : 200;
                        if (bytes != null) { downloadedBytes = (ulong)bytes.Length; downloadHandler?.Receive(bytes, bytes.Length); result = Result.Success; }
                        else { result = Result.ConnectionError; error = "Cannot connect to destination host"; }
                        Finish();
                    });
                    return;
                }
                using var msg = new HttpRequestMessage(new HttpMethod(method), target);
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    var ct = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                }
                foreach (var h in requestHeaders)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { if (msg.Content != null) { msg.Content.Headers.Remove("Content-Type"); msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); } continue; }
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, token);
                uploadedBytes = (ulong)(uploadHandler?.data?.Length ?? 0);
                var headers = resp.Headers.Concat(resp.Content.Headers).ToDictionary(h => h.Key, h => string.Join(", ", h.Value));
                var code = (long)resp.StatusCode;
                var length = resp.Content.Headers.ContentLength;
                Deliver(() =>
                {
                    responseHeaders = headers; responseCode = code;
                    if (length.HasValue) { contentLength = (ulong)length.Value; downloadHandler?.ContentLength((ulong)length.Value); }
                });
                using var stream = await resp.Content.ReadAsStreamAsync(token);
                var buf = new byte[64 * 1024];
                int n;
                while ((n = await stream.ReadAsync(buf, 0, buf.Length, token)) > 0)
                {
                    var chunk = buf.Take(n).ToArray();
                    Deliver(() => { downloadedBytes += (ulong)chunk.Length; downloadHandler?.Receive(chunk, chunk.Length); });
                }
                var reason = resp.ReasonPhrase;
                Deliver(() =>
                {
                    if (code >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + code + " " + reason; }
                    else result = Result.Success;
                    Finish();
                });
            }
            catch (Exception e)
            {
                var aborted = token.IsCancellationRequested;
                Deliver(() =>
                {
                    result = Result.ConnectionError;
                    error = aborted ? (timeout > 0 ? "Request timeout" : "Request aborted") : "Cannot connect to destination host";
                    // This stub logs a warning for a failure that is not a cancellation, where
                    // Unity logs nothing and leaves the caller to check result and error.
                    if (!(e is OperationCanceledException)) Debug.LogWarning("UnityWebRequest " + url + ": " + e.Message);
                    Finish();
                });
            }
        }

        void Finish()
        {
            if (isDone) return;
            downloadHandler?.Complete();
            isDone = true;
            if (downloadHandler is DownloadHandlerScript) operation.Finish();
            else EngineLoop.Post(operation.Finish);
        }

        /// <summary>
        /// A request still on the network is not cancelled here, because the token is left alone
        /// and the response is still read and delivered, where Unity's Dispose aborts a request
        /// that is still running.
        /// </summary>
        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----form" + Guid.NewGuid().ToString("N");
        bool multipart;
        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => fields.Add((fieldName, e.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, "application/octet-stream");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { fields.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream")); multipart = true; }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        { ["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" };

        /// <summary>The fields url-encoded, or as multipart/form-data where a file was added.</summary>
        public byte[] data
        {
            get
            {
                if (!multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => UnityWebRequest.EscapeURL(f.name) + "=" + UnityWebRequest.EscapeURL(Encoding.UTF8.GetString(f.value)))));
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\n");
                    if (f.fileName == null) W("Content-Disposition: form-data; name=\"" + f.name + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    else W("Content-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
                    ms.Write(f.value, 0, f.value.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>The older request API: starts at once, and is done once the response has arrived.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            request = new UnityWebRequest(url, postData == null ? "GET" : "POST", new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" });
            if (headers != null) foreach (var h in headers) request.SetRequestHeader(h.Key, h.Value);
            request.SendWebRequest();
        }
        /// <summary>
        /// The version is ignored and nothing is cached in this stub, so every call downloads
        /// again, where Unity keeps a downloaded asset bundle in its cache under that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        public static string EscapeURL(string s) => UnityWebRequest.EscapeURL(s);
        public static string UnEscapeURL(string s) => UnityWebRequest.UnEscapeURL(s);

        public string url { get; }
        public bool isDone => request.isDone;
        public float progress => request.downloadProgress;
        public float uploadProgress => request.uploadProgress;
        public override bool keepWaiting => !request.isDone;
        /// <summary>Null on success; "404 Not Found" and the like for an HTTP error; the connection error otherwise.</summary>
        public string error => !request.isDone ? null : request.result == UnityWebRequest.Result.ProtocolError ? request.error.Replace("HTTP/1.1 ", "") : request.error;
        public byte[] bytes => request.downloadHandler.data ?? new byte[0];
        public string text => request.isDone ? request.downloadHandler.text ?? "" : "";
        public Dictionary<string, string> responseHeaders => request.GetResponseHeaders() ?? new Dictionary<string, string>();
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AssetBundle assetBundle => AssetBundle.LoadFromMemory(bytes);
        public AudioClip GetAudioClip() => AudioClip.FromWav(bytes) ?? AudioClip.Create("clip", 0, 1, 16000, false);
        public AudioClip GetAudioClip(bool threeD) => GetAudioClip();
        public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip();
        /// <summary>
        /// The threeD, stream and audioType arguments are all ignored in this stub, where Unity
        /// uses audioType to choose how the bytes are decoded.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => GetAudioClip();
        public void Dispose() => request.Dispose();
    }
}
