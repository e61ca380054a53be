// Stand-in for the app's own web server, which can't be had: a small HTTP server on 127.0.0.1 that answers each
// request with the file under its data folder that the request's path names (404 where there is none), or, for the
// paths of Routes, with what it computes from the request; it logs each request with its method, path and form
// fields.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public sealed class FileServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string dataFolder;
        readonly TextWriter log;

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port;

        public FileServer(string dataFolder, int port, TextWriter log)
        {
            this.dataFolder = Path.GetFullPath(dataFolder);
            this.log = log;
            Port = port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                // The speech services' WebSocket hosts (speech recognition and synthesis) are played by SpeechServices.
                if (context.Request.IsWebSocketRequest) { _ = SpeechServices.Serve(context, dataFolder, log); continue; }
                try { Answer(context); }
                catch (Exception e) { lock (log) log.WriteLine("error: " + e.Message); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            byte[] body;
            using (var buffer = new MemoryStream()) { request.InputStream.CopyTo(buffer); body = buffer.ToArray(); }
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            string file = Path.GetFullPath(Path.Combine(dataFolder, path.TrimStart('/')));
            byte[] answer = null;
            if (Routes.Has(path))
            {
                object computed;
                var asked = new Request(request.HttpMethod, path, request.Url.Query, request.ContentType, body, dataFolder);
                foreach (Cookie cookie in request.Cookies) asked.Cookies[cookie.Name] = cookie.Value;
                lock (dataFolder) computed = Routes.Answer(asked);
                foreach (var cookie in asked.SetCookies) context.Response.AppendCookie(new Cookie(cookie.Key, cookie.Value, "/"));
                answer = computed is string text ? Encoding.UTF8.GetBytes(text) : (byte[])computed;
            }
            else if (file.StartsWith(dataFolder) && File.Exists(file)) answer = File.ReadAllBytes(file);
            bool found = answer != null;
            lock (log) log.WriteLine(request.HttpMethod + " " + path + Fields(request.ContentType, Encoding.UTF8.GetString(body)) + " -> " + (found ? "200" : "404"));

            var response = context.Response;
            if (found)
            {
                var bytes = answer;
                long start = 0;
                string range = request.Headers["Range"];
                if (range != null && range.StartsWith("bytes=") && long.TryParse(range.Substring(6).TrimEnd('-'), out start))
                {
                    if (start >= bytes.Length) { response.StatusCode = 416; response.Close(); return; }
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + start + "-" + (bytes.Length - 1) + "/" + bytes.Length);
                }
                response.ContentLength64 = bytes.Length - start;
                response.OutputStream.Write(bytes, (int)start, (int)(bytes.Length - start));
            }
            else response.StatusCode = 404;
            response.Close();
        }

        /// <summary>The form fields of a url-encoded body, or the names of a multipart body's parts.</summary>
        static string Fields(string contentType, string body)
        {
            if (string.IsNullOrEmpty(body)) return "";
            if (contentType != null && contentType.StartsWith("multipart/form-data"))
            {
                var names = System.Text.RegularExpressions.Regex.Matches(body, "name=\"([^\"]+)\"").Select(m => m.Groups[1].Value);
                return " [" + string.Join(", ", names) + "]";
            }
            var pairs = body.Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .Select(kv => WebUtility.UrlDecode(kv[0]) + "=" + (kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : ""));
            return " {" + string.Join(", ", pairs) + "}";
        }

        public void Dispose() => listener.Close();

        /// <summary>Server [data folder] [port]: the settings SERVER_DATA and SERVER_PORT give the defaults.</summary>
        public static void Main(string[] args)
        {
            string data = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");
            int port = args.Length > 1 ? int.Parse(args[1]) : int.Parse(Environment.GetEnvironmentVariable("SERVER_PORT") ?? "5080");
            using var server = new FileServer(data, port, Console.Out);
            Console.WriteLine("serving " + Path.GetFullPath(data) + " on " + server.BaseUrl);
            using var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
        }
    }
}
