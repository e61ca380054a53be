// Part of the stand-in for the app's own web server: the scores the exam scene (ExaminationCtrl's submit) posts for a
// cloze or reading paper (SaveClozeTitleScoreUrl, SaveReadCQTitleScoreUrl: spendTime, score, topicID, answers, mold)
// and for a subject test (SaveSubjectExaminationScoreUrl: subjectId, bookVerId, gradeId, mold, units, score, spendTime
// and testResult, the answers of each question). They are kept per account, an attempt per post with the server's
// time (ts): cloze/Cloze.json and cloze/ReadCQ.json ({id, topicID, score, spendTime, answers, mold, ts}, read by
// Cloze.cs) and subject/exams.json ({rid, ...}, rid unique on the server, read by SubjectExams.cs).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class ExamScorePosts
    {
        static string Answer(int code) => new JObject { ["code"] = code }.ToString(Formatting.None);

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        static JArray KeptArray(Request request, string account, string name) => request.Kept(account, name) is string text ? JArray.Parse(text) : new JArray();

        /// <summary>A cloze or reading attempt of a paper of the content, kept with the next id of the account's attempts.</summary>
        static string SaveAttempt(Request request, string kind)
        {
            if (request.Account == null || !int.TryParse(request["topicID"], out var topic) || request.Content("cloze/" + kind + "/" + topic + ".json") == null
                || !int.TryParse(request["score"], out var score) || !int.TryParse(request["spendTime"], out var spent))
                return Answer(400);
            var attempts = KeptArray(request, request.Account, "cloze/" + kind + ".json");
            attempts.Add(new JObject
            {
                ["id"] = attempts.Count == 0 ? 1 : attempts.Max(a => (int)a["id"]) + 1, ["topicID"] = topic, ["score"] = score, ["spendTime"] = spent,
                ["answers"] = request["answers"] ?? "", ["mold"] = int.TryParse(request["mold"], out var mold) ? mold : 1, ["ts"] = Now,
            });
            request.Keep("cloze/" + kind + ".json", attempts.ToString());
            return Answer(200);
        }

        [Route("SaveClozeTitleScoreUrl")] static string SaveCloze(Request request) => SaveAttempt(request, "Cloze");
        [Route("SaveReadCQTitleScoreUrl")] static string SaveReadCQ(Request request) => SaveAttempt(request, "ReadCQ");

        /// <summary>A subject test, kept with a record id after the highest of every account's tests.</summary>
        [Route("SaveSubjectExaminationScoreUrl")]
        static string SaveSubjectTest(Request request)
        {
            if (request.Account == null || !int.TryParse(request["subjectId"], out var subject) || !int.TryParse(request["bookVerId"], out var book)
                || !int.TryParse(request["gradeId"], out var grade) || !int.TryParse(request["mold"], out var mold) || !float.TryParse(request["score"], out var score))
                return Answer(400);
            var accounts = Path.Combine(request.DataFolder, "accounts");
            int last = Directory.GetDirectories(accounts).SelectMany(folder => KeptArray(request, Path.GetFileName(folder), "subject/exams.json"))
                .Select(t => (int)t["rid"]).DefaultIfEmpty(0).Max();
            var tests = KeptArray(request, request.Account, "subject/exams.json");
            tests.Add(new JObject
            {
                ["rid"] = last + 1, ["subjectId"] = subject, ["bookVerId"] = book, ["gradeId"] = grade, ["mold"] = mold, ["units"] = request["units"] ?? "",
                ["score"] = score, ["spendTime"] = int.TryParse(request["spendTime"], out var spent) ? spent : 0,
                ["testResult"] = string.IsNullOrEmpty(request["testResult"]) ? null : JToken.Parse(request["testResult"]), ["ts"] = Now,
            });
            request.Keep("subject/exams.json", tests.ToString());
            return Answer(200);
        }
    }
}
