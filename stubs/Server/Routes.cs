// Part of the stand-in for the app's own web server: the paths whose answer the server computes from the request
// (a login, what the app posts and reads back per account) rather than reading a file. Each such path is a static
// method marked [Route] in this assembly, taking the Request and returning the answer (a string, bytes, or null for
// a 404). What the app posts is kept per account under accounts/<account>/ in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;

namespace Server
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class RouteAttribute : Attribute
    {
        public string Path { get; }
        public RouteAttribute(string path) => Path = path;
    }

    /// <summary>A request: its form fields (query, url-encoded body or multipart parts) and its uploaded files.</summary>
    public sealed class Request
    {
        public string Method { get; }
        public string Path { get; }
        public string DataFolder { get; }
        public Dictionary<string, string> Form { get; } = new Dictionary<string, string>();
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

        public Request(string method, string path, string query, string contentType, byte[] body, string dataFolder)
        {
            Method = method; Path = path; DataFolder = dataFolder;
            AddPairs(query?.TrimStart('?'));
            if (body.Length == 0) return;
            var boundary = contentType?.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("boundary="))?.Substring(9).Trim('"');
            if (contentType != null && contentType.StartsWith("multipart/form-data") && boundary != null) AddParts(body, boundary);
            else AddPairs(Encoding.UTF8.GetString(body));
        }

        void AddPairs(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            foreach (var kv in text.Split('&').Select(p => p.Split(new[] { '=' }, 2)))
                Form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
        }

        void AddParts(byte[] body, string boundary)
        {
            var latin = Encoding.Latin1.GetString(body);
            foreach (var part in latin.Split("--" + boundary).Skip(1))
            {
                int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (head < 0) continue;
                string headers = part.Substring(0, head);
                var name = System.Text.RegularExpressions.Regex.Match(headers, "name=\"([^\"]*)\"").Groups[1].Value;
                var content = Encoding.Latin1.GetBytes(part.Substring(head + 4, Math.Max(0, part.Length - head - 4 - 2)));
                if (headers.Contains("filename=")) Files[name] = content;
                else Form[name] = Encoding.UTF8.GetString(content);
            }
        }

        public string this[string field] => Form.TryGetValue(field, out var v) ? v : null;

        /// <summary>The cookies the client sent, and those the answer sets (a login's session).</summary>
        public Dictionary<string, string> Cookies { get; } = new Dictionary<string, string>();
        public Dictionary<string, string> SetCookies { get; } = new Dictionary<string, string>();

        /// <summary>The account the request is made for.</summary>
        public string Account => this["account"] ?? this["username"] ?? this["user_id"];

        /// <summary>The text of a content file of the data folder, or null.</summary>
        public string Content(string path)
        {
            var file = System.IO.Path.Combine(DataFolder, path);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        string KeptFile(string account, string name) => System.IO.Path.Combine(DataFolder, "accounts", account ?? "", name);

        /// <summary>What was kept for the request's account under that name, or null.</summary>
        public string Kept(string name) => Kept(Account, name);

        public string Kept(string account, string name)
        {
            var file = KeptFile(account, name);
            return account != null && File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public void Keep(string name, string text) => Keep(Account, name, text);

        public void Keep(string account, string name, string text)
        {
            var file = KeptFile(account, name);
            WriteWhole(file, Encoding.UTF8.GetBytes(text));
        }

        public void KeepBytes(string name, byte[] bytes) => WriteWhole(KeptFile(Account, name), bytes);

        /// <summary>Writes a kept file whole at once (a new file moved in), so a reader never sees it half written.</summary>
        static void WriteWhole(string file, byte[] bytes)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            var written = file + "." + Guid.NewGuid().ToString("N");
            File.WriteAllBytes(written, bytes);
            File.Move(written, file, true);
        }

        public byte[] KeptBytes(string account, string name)
        {
            var file = KeptFile(account, name);
            return account != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
    }

    public static class Routes
    {
        static readonly Dictionary<string, MethodInfo> table = typeof(Routes).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .SelectMany(m => m.GetCustomAttributes<RouteAttribute>().Select(r => (r.Path, m)))
            .ToDictionary(x => x.Path, x => x.m);

        public static bool Has(string path) => table.ContainsKey(path.TrimStart('/'));

        /// <summary>The computed answer of a path: a string or bytes, or null for a 404.</summary>
        public static object Answer(Request request) => table[request.Path.TrimStart('/')].Invoke(null, new object[] { request });
    }
}
