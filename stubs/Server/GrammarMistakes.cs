// Part of the stand-in for the app's own web server: the grammar mistakes panes. The questions the account answered wrong
// are those whose last answer is wrong, over the grammar exercises posted (SaveGrammarExamUrl, grammar_exams.json, of the
// grade band: mold 1 primary, 2 junior) and the mistakes reviews posted (Set_Gm_Errors_ScoreUrl,
// grammar_mistakes_scores.json), in the time asked (b_ts to e_ts). A grammar point is named by its key into the grammar
// list of the books bundle ("pgm01-1-2": the first point's first part's second item; "gm" for junior), the questions
// (grammar/ChoiseProblems.json) by their TAG, the point's name.
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class GrammarMistakes
    {
        static string Code(int code, JToken data = null)
        {
            var answer = new JObject { ["code"] = code };
            if (data != null) answer["data"] = data;
            return answer.ToString(Formatting.None);
        }

        /// <summary>The key of each point of the grade band's grammar list, by the point's name.</summary>
        static Dictionary<string, string> Keys(Request request, string mold)
        {
            var keys = new Dictionary<string, string>();
            var bundle = System.IO.Path.Combine(request.DataFolder, "DownloadURL", "books.ab");
            if (!System.IO.File.Exists(bundle)) return keys;
            using var zip = ZipFile.OpenRead(bundle);
            var entry = zip.GetEntry(mold == "1" ? "MsarerPrimaryGrammarList.json" : "MsarerGrammarList.json");
            if (entry == null) return keys;
            using var reader = new System.IO.StreamReader(entry.Open());
            var grammar = (JArray)JObject.Parse(reader.ReadToEnd())["grammar"];
            string prefix = mold == "1" ? "pgm" : "gm";
            for (int i = 0; i < grammar.Count; i++)
                for (int j = 0; j < grammar[i]["sub"].Count(); j++)
                {
                    var sub = grammar[i]["sub"][j];
                    keys[(string)sub["name"]] = prefix + (i + 1).ToString("00") + "-" + (j + 1);
                    for (int k = 0; k < sub["sub2"].Count(); k++) keys[(string)sub["sub2"][k]] = prefix + (i + 1).ToString("00") + "-" + (j + 1) + "-" + (k + 1);
                }
            return keys;
        }

        /// <summary>Each answer the account gave to a grammar question in the time asked, oldest first: the question, its time, right or not, the answer.</summary>
        static List<(string tid, long ts, int right, string answer)> Answers(Request request, string mold)
        {
            long from = long.TryParse(request["b_ts"], out var b) ? b : long.MinValue, to = long.TryParse(request["e_ts"], out var e) ? e : long.MaxValue;
            var posts = (request.Kept("grammar_exams.json") is string exams ? JArray.Parse(exams) : new JArray()).OfType<JObject>().Where(x => mold == null || (string)x["mold"] == mold)
                .Concat((request.Kept("grammar_mistakes_scores.json") is string reviews ? JArray.Parse(reviews) : new JArray()).OfType<JObject>());
            return posts.Select(p => (post: p, ts: long.TryParse((string)p["beginDate"], out var t) ? t : 0)).Where(p => p.ts >= from && p.ts <= to).OrderBy(p => p.ts)
                .SelectMany(p => ((JObject.Parse((string)p.post["details"] ?? "{}")["details"] as JArray) ?? new JArray())
                    .Select(d => ((string)d["tid"], p.ts, (int?)d["right"] ?? 0, (string)d["answers"] ?? "")))
                .ToList();
        }

        /// <summary>The questions last answered wrong, with the points they belong to and their answers.</summary>
        static List<(JObject question, string key, List<(string tid, long ts, int right, string answer)> answers)> Wrong(Request request, string mold)
        {
            var questions = JArray.Parse(request.Content("grammar/ChoiseProblems.json") ?? "[]").OfType<JObject>().ToList();
            var keys = Keys(request, mold ?? "1").Concat(mold == null ? Keys(request, "2") : new Dictionary<string, string>()).GroupBy(k => k.Key).ToDictionary(g => g.Key, g => g.First().Value);
            return Answers(request, mold).GroupBy(a => a.tid).Where(g => g.Last().right == 0)
                .Select(g => (question: questions.FirstOrDefault(q => (string)q["ID"] == g.Key), answers: g.ToList()))
                .Where(w => w.question != null && keys.ContainsKey((string)w.question["TAG"]))
                .Select(w => (w.question, keys[(string)w.question["TAG"]], w.answers)).ToList();
        }

        static string Date(long ts) => DateTimeOffset.FromUnixTimeSeconds(ts).LocalDateTime.ToString("yyyy-MM-dd");

        [Route("Get_Gm_Errors_PointsUrl")]
        static string Points(Request request)
        {
            if (request.Account == null) return Code(404);
            var points = Wrong(request, request["mold"]).GroupBy(w => w.key).Select(g => new JObject { ["points"] = g.Key, ["count"] = g.Count() });
            return Code(200, new JArray(points));
        }

        [Route("Get_Gm_Errors_RecordUrl")]
        static string Records(Request request)
        {
            if (request.Account == null) return Code(404);
            var rows = Wrong(request, null).Where(w => w.key == request["points"]).Select(w => new JObject
            {
                ["date"] = Date(w.answers.Last().ts), ["count"] = w.answers.Count(a => a.right == 0), ["title"] = w.question,
                ["record"] = new JArray(w.answers.Select(a => new JObject { ["date"] = Date(a.ts), ["result"] = a.right, ["userAnswers"] = a.answer })),
            });
            return Code(200, new JArray(rows));
        }

        /// <summary>A paper of the first num questions answered wrong, to redo in the grammar exercise.</summary>
        [Route("Set_Gm_Errors_PaperUrl")]
        static string Paper(Request request)
        {
            int num = int.TryParse(request["num"], out var n) ? n : 0;
            var questions = Wrong(request, request["mold"]).Take(num).Select(w => w.question).ToList();
            return questions.Count == 0 ? Code(201) : Code(200, new JArray(questions));
        }
    }
}
