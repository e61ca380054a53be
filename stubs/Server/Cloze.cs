// Part of the stand-in for the app's own web server: the records of cloze (完形填空) and reading (阅读理解) papers. The
// papers are content (cloze/Cloze/<topicID>.json, cloze/ReadCQ/<topicID>.json, each with its name, tpName); the scores
// the exam scene posts (SaveClozeTitleScoreUrl, SaveReadCQTitleScoreUrl of ExamScorePosts.cs: spendTime, score,
// topicID, answers, mold) are kept per account in cloze/Cloze.json and cloze/ReadCQ.json, an attempt per post with its
// id and time (ts), and the records, their forms by month and day, the next paper to take, a paper to retake and an
// attempt to review are read from there.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Cloze
    {
        static string Answer(int code, JToken data = null)
        {
            var answer = new JObject { ["code"] = code };
            if (data != null) answer["data"] = data;
            return answer.ToString(Formatting.None);
        }

        static JArray Attempts(Request request, string kind) => request.Kept("cloze/" + kind + ".json") is string text ? JArray.Parse(text) : new JArray();

        static JObject Paper(Request request, string kind, string topicId) =>
            int.TryParse(topicId, out var id) && request.Content("cloze/" + kind + "/" + id + ".json") is string text ? JObject.Parse(text) : null;

        static DateTime Local(JToken attempt) => DateTimeOffset.FromUnixTimeSeconds((long)attempt["ts"]).LocalDateTime;

        /// <summary>The kept attempts: the paper's name, the date, the time spent and the score (%).</summary>
        static string Records(Request request, string kind)
        {
            if (request.Account == null) return Answer(404);
            var rows = Attempts(request, kind).Select(a => new JObject
            {
                ["id"] = a["id"], ["titleid"] = a["topicID"], ["tpName"] = (string)Paper(request, kind, (string)a["topicID"])?["tpName"] ?? "",
                ["score"] = a["score"], ["spendTime"] = a["spendTime"], ["date"] = Local(a).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
            });
            return Answer(200, new JArray(rows));
        }

        [Route("GetClozeRecordUrl")] static string ClozeRecords(Request request) => Records(request, "Cloze");
        [Route("GetReadCQRecordUrl")] static string ReadCQRecords(Request request) => Records(request, "ReadCQ");

        static float Rate(System.Collections.Generic.IEnumerable<JToken> attempts) => (float)Math.Round(attempts.Average(a => (double)a["score"]), 1);

        /// <summary>The attempts counted: all of them with their mean score, then by month (newest first) and day.</summary>
        static string Form(Request request, string kind)
        {
            if (request.Account == null) return Answer(404);
            var attempts = Attempts(request, kind);
            var months = attempts.GroupBy(a => Local(a).ToString("yyyy-MM", CultureInfo.InvariantCulture)).OrderByDescending(g => g.Key).Select(month => new JObject
            {
                ["date"] = month.Key, ["rate"] = Rate(month), ["count"] = month.Count(),
                ["list"] = new JArray(month.GroupBy(a => Local(a).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).OrderByDescending(g => g.Key)
                    .Select(day => new JObject { ["date"] = day.Key, ["rate"] = Rate(day), ["count"] = day.Count() })),
            });
            return Answer(200, new JObject { ["count"] = attempts.Count, ["rate"] = attempts.Count == 0 ? 0 : Rate(attempts), ["list"] = new JArray(months) });
        }

        [Route("GetClozeRecordFormUrl")] static string ClozeForm(Request request) => Form(request, "Cloze");
        [Route("GetReadCQRecordFormUrl")] static string ReadCQForm(Request request) => Form(request, "ReadCQ");

        /// <summary>A paper to take (the course books page's start): of the kind's papers, the one the account has taken least (201: none).</summary>
        static string Next(Request request, string kind)
        {
            if (request.Account == null) return Answer(404);
            var folder = System.IO.Path.Combine(request.DataFolder, "cloze", kind);
            var ids = (System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder, "*.json") : new string[0])
                .Select(f => int.TryParse(System.IO.Path.GetFileNameWithoutExtension(f), out var id) ? id : 0).Where(id => id > 0).OrderBy(id => id).ToList();
            if (ids.Count == 0) return Answer(201);
            var taken = Attempts(request, kind);
            var next = ids.OrderBy(id => taken.Count(a => (int)a["topicID"] == id)).First();
            return Answer(200, Paper(request, kind, next.ToString()));
        }

        [Route("GetClozeTitleUrl")] static string ClozeNext(Request request) => Next(request, "Cloze");
        [Route("GetReadCQTitleUrl")] static string ReadCQNext(Request request) => Next(request, "ReadCQ");

        /// <summary>A paper taken before (titleid), to take again.</summary>
        static string Retake(Request request, string kind) => Paper(request, kind, request["titleid"]) is JObject paper ? Answer(200, paper) : Answer(404);

        [Route("GetClozeRecordExamUrl")] static string ClozeRetake(Request request) => Retake(request, "Cloze");
        [Route("GetReadCQRecordExamUrl")] static string ReadCQRetake(Request request) => Retake(request, "ReadCQ");

        /// <summary>An attempt (id) to review: its paper with the answers given, one a question ("_" between them).</summary>
        static string Review(Request request, string kind)
        {
            var attempt = Attempts(request, kind).FirstOrDefault(a => (string)a["id"] == request["id"]);
            var paper = attempt == null ? null : Paper(request, kind, (string)attempt["topicID"]);
            if (paper == null) return Answer(404);
            var answers = ((string)attempt["answers"] ?? "").Split('_');
            var questions = (JArray)paper["complex"]["questions"];
            for (int i = 0; i < questions.Count; i++)
            {
                var given = i < answers.Length ? answers[i] : "";
                questions[i]["isDo"] = given.Length > 0;
                questions[i]["isRight"] = given.Length > 0 && questions[i]["answers"].Any(a => (string)a == given);
                questions[i]["userAnswers"] = given.Length > 0 ? new JArray(given) : new JArray();
            }
            return Answer(200, paper);
        }

        [Route("GetClozeRecordTitleUrl")] static string ClozeReview(Request request) => Review(request, "Cloze");
        [Route("GetReadCQRecordTitleUrl")] static string ReadCQReview(Request request) => Review(request, "ReadCQ");
    }
}
