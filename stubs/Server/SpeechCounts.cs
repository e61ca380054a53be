// Part of the stand-in for the app's own web server: the speech-evaluation counts. Each use of the speech cloud that
// the app posts (SetIflyCount: category and status) is kept per account in speechuses.json, and the answer tells the
// count left: the account's granted count (account.json "speechcount"; the shipped account has none) less the uses
// kept.
using System;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class SpeechCounts
    {
        [Route("SetIflyCount")]
        static string SetIflyCount(Request request)
        {
            var record = Accounts.Find(request, request.Account);
            if (record == null) return new JObject { ["code"] = 404, ["msg"] = "no account" }.ToString(Newtonsoft.Json.Formatting.None);
            var uses = JArray.Parse(request.Kept("speechuses.json") ?? "[]");
            uses.Add(new JObject { ["category"] = request["category"], ["status"] = request["status"], ["time"] = DateTime.UtcNow.ToString("o") });
            request.Keep("speechuses.json", uses.ToString());
            int granted = (int?)record["speechcount"] ?? 0;
            return new JObject { ["code"] = 200, ["count"] = Math.Max(0, granted - uses.Count) }.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
