// Part of the stand-in for the app's own web server: the accounts. Each account is a folder accounts/<account>/ of
// the data folder, whose account.json holds the md5 of its password and what the login answer says of it.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Accounts
    {
        /// <summary>The secret shared with the app (the same setting the app reads).</summary>
        static string Secret => Environment.GetEnvironmentVariable("PROGRAM_TKSECRETID") is string s && s.Length > 0 ? s : "tk-secret-id";

        public static string Md5(string text)
        {
            using var md5 = MD5.Create();
            return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>The account's record, or null where there is no such account.</summary>
        public static JObject Find(Request request, string account)
        {
            var text = account == null || account.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ? null : request.Kept(account, "account.json");
            return text == null ? null : JObject.Parse(text);
        }

        public static void Save(Request request, string account, JObject record) => request.Keep(account, "account.json", record.ToString());

        static string Error(int id, string desc) => new JObject { ["errorinfo"] = new JObject { ["errorid"] = id, ["errordesc"] = desc } }.ToString(Newtonsoft.Json.Formatting.None);

        /// <summary>The login: the safekey must be md5(secret + timestamp), then the account and its password's md5.</summary>
        [Route("LoginURL")]
        static string Login(Request request)
        {
            if (request["safekey"] != Md5(Secret + request["timestamp"])) return Error(11, "safekey");
            var record = Find(request, request.Account);
            if (record == null || (string)record["password"] != request["password"]) return Error(21, "account or password");
            var answer = new JObject { ["data"] = record["login"], ["errorinfo"] = new JObject { ["errorid"] = 1, ["errordesc"] = "ok" } };
            return answer.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
