// Stand-in for Jing.Net.Downloader, a script commonly copied into Unity projects (not served by any registry):
// written from its callers in src/. Downloads a URL to a file on a worker thread, optionally resuming a partial
// file, and reports isDone, progress and error.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Jing.Net
{
    public class Downloader : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        public string url { get; }
        public string savePath { get; }
        public bool isDone => done;
        public float progress { get; private set; }
        public string error { get; private set; }
        public long totalSize { get; private set; }
        public long loadedSize { get; private set; }

        public Downloader(string url, string savePath, bool isResume = false)
        {
            this.url = UnityEngine.Networking.UnityWebRequest.Redirect(url);
            this.savePath = savePath;
            UnityEngine.Networking.UnityWebRequest.Track(() => Run(isResume));
        }

        async Task Run(bool isResume)
        {
            try
            {
                var dir = Path.GetDirectoryName(savePath);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                long start = isResume && File.Exists(savePath) ? new FileInfo(savePath).Length : 0;
                using var msg = new HttpRequestMessage(HttpMethod.Get, url);
                if (start > 0) msg.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(start, null);
                using var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                if (resp.StatusCode == System.Net.HttpStatusCode.RequestedRangeNotSatisfiable) { progress = 1; return; }
                if (!resp.IsSuccessStatusCode) { error = (int)resp.StatusCode + " " + resp.ReasonPhrase; return; }
                if (resp.StatusCode != System.Net.HttpStatusCode.PartialContent) start = 0;
                totalSize = start + (resp.Content.Headers.ContentLength ?? 0);
                loadedSize = start;
                using var input = await resp.Content.ReadAsStreamAsync(cancel.Token);
                using var output = new FileStream(savePath, start > 0 ? FileMode.Append : FileMode.Create);
                var buffer = new byte[64 * 1024];
                int n;
                while ((n = await input.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                {
                    output.Write(buffer, 0, n);
                    loadedSize += n;
                    progress = totalSize > 0 ? (float)loadedSize / totalSize : 0;
                }
                progress = 1;
            }
            catch (Exception e) { error = e.Message; }
            finally { done = true; }
        }

        public void Dispose() => cancel.Cancel();
    }
}
