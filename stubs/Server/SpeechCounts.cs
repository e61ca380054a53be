// Part of the stand-in for the app's own web server: the speech-evaluation counts. Each use of the speech cloud that
// the app posts (SetIflyCount: category and status; status 0 only reads the count) is kept per account in
// speechuses.json, and the answer tells the count left: the account's granted count (account.json "speechcount"; the
// shipped account has none) less the uses kept. The evaluations of a session that the app reports as it quits
// (UpdateAiEngineTimes, signed with md5 of the timestamp and the exam secret, the setting PROGRAM_EXAMSECRET as in the
// app) are added up in aienginetimes.json.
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
            if (request["status"] != "0")
            {
                uses.Add(new JObject { ["category"] = request["category"], ["status"] = request["status"], ["time"] = DateTime.UtcNow.ToString("o") });
                request.Keep("speechuses.json", uses.ToString());
            }
            int granted = (int?)record["speechcount"] ?? 0;
            return new JObject { ["code"] = 200, ["count"] = Math.Max(0, granted - uses.Count) }.ToString(Newtonsoft.Json.Formatting.None);
        }

        static string ExamSecret => Environment.GetEnvironmentVariable("PROGRAM_EXAMSECRET") is string s && s.Length > 0 ? s : "exam-secret";

        [Route("UpdateAiEngineTimes")]
        static string UpdateAiEngineTimes(Request request)
        {
            if (request["sign"] != Accounts.Md5(request["timestamp"] + ExamSecret)) return new JObject { ["code"] = 401, ["msg"] = "sign" }.ToString(Newtonsoft.Json.Formatting.None);
            if (Accounts.Find(request, request.Account) == null || !int.TryParse(request["times"], out int times))
                return new JObject { ["code"] = 404, ["msg"] = "no account" }.ToString(Newtonsoft.Json.Formatting.None);
            var kept = JObject.Parse(request.Kept("aienginetimes.json") ?? "{\"times\":0}");
            kept["times"] = (int)kept["times"] + times;
            request.Keep("aienginetimes.json", kept.ToString());
            return new JObject { ["code"] = 200, ["times"] = kept["times"] }.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
