// Part of the stand-in for the app's own web server: the examination papers a teacher assigns or publishes. The papers,
// the assigned list and the public groups are content (examination/...); the scores the app posts are kept per
// account under examination/, and the paper states, the score list and the scored papers answer from what was kept.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Examinations
    {
        static string Answer(object code, JToken data) => new JObject { ["code"] = JToken.FromObject(code), ["data"] = data }.ToString(Formatting.None);

        static bool Named(string name) => !string.IsNullOrEmpty(name) && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;

        /// <summary>A paper of the content, or a mistakes paper made for the account.</summary>
        static string PaperOf(Request request, string pid) => !Named(pid) ? null
            : request.Content("examination/papers/" + pid + ".json") ?? request.Kept("examination/mistakes/" + pid + ".json");

        /// <summary>The scores the account posted, oldest first.</summary>
        static JArray Scores(Request request) => JArray.Parse(request.Kept("examination/records.json") ?? "[]");

        /// <summary>A list of papers of the content, each with its state for the account (done once a score is kept).</summary>
        static JArray Papers(Request request, string list)
        {
            var papers = JArray.Parse(request.Content(list) ?? "[]");
            var done = Scores(request).Select(s => (string)s["pid"]).ToList();
            foreach (var paper in papers.OfType<JObject>()) paper["status"] = done.Contains((string)paper["paperID"]) ? "已完成" : "未完成";
            return papers;
        }

        [Route("GetExaminationListURL")]
        static string AssignedPapers(Request request) =>
            Answer(200, new JObject { ["privateGroups"] = Papers(request, "examination/assigned.json"), ["publicGroups"] = new JArray() });

        [Route("GetPublicExaminationGroupURL")]
        static string PublicGroups(Request request) => Answer(200, JArray.Parse(request.Content("examination/groups.json") ?? "[]"));

        [Route("GetPublicExaminationListURL")]
        static string PublicPapers(Request request) =>
            Named(request["id"]) ? Answer(200, Papers(request, "examination/group_" + request["id"] + ".json")) : Answer(400, new JArray());

        /// <summary>A paper by its id.</summary>
        [Route("GetExaminationDataURL")]
        static string PaperData(Request request)
        {
            var paper = Named(request["paperID"]) ? request.Content("examination/papers/" + request["paperID"] + ".json") : null;
            return paper == null ? Answer("404", null) : Answer("200", JObject.Parse(paper));
        }

        /// <summary>A score posted for a paper: kept as a record of the account, with the answers of each question.</summary>
        [Route("SaveExaminationScoreURL")]
        static string SaveScore(Request request)
        {
            var paper = PaperOf(request, request["pid"]);
            if (paper == null) return Answer(400, null);
            var scores = Scores(request);
            int seconds = int.TryParse(request["spendTime"], out var s) ? s : 0;
            scores.Add(new JObject
            {
                ["recordID"] = (scores.Count + 1).ToString(),
                ["pid"] = request["pid"],
                ["did"] = request["did"],
                ["tpName"] = JObject.Parse(paper)["tpName"],
                ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                ["ts"] = DateTimeOffset.Now.ToUnixTimeSeconds(),
                ["spendTime"] = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00"),
                ["score"] = float.TryParse(request["score"], out var score) ? score : 0,
                ["markStatus"] = "已批改",
                ["details"] = request["details"] is string d && d.Length > 0 ? JToken.Parse(d) : null,
            });
            request.Keep("examination/records.json", scores.ToString());
            return Answer(200, null);
        }

        [Route("GetExaminationScoreListURL")]
        static string ScoreList(Request request) =>
            Answer(200, new JArray(Scores(request).OfType<JObject>().Select(r => new JObject
            {
                ["recordID"] = r["recordID"], ["tpName"] = r["tpName"], ["date"] = r["date"], ["spendTime"] = r["spendTime"],
                ["score"] = r["score"], ["markStatus"] = r["markStatus"], ["markDate"] = r["date"],
            })));

        /// <summary>A scored paper: the paper's parts with the answers kept for each question.</summary>
        [Route("GetExaminationScoreURL")]
        static string ScoredPaper(Request request)
        {
            var record = Scores(request).OfType<JObject>().FirstOrDefault(r => (string)r["recordID"] == request["recordID"]);
            var paper = record == null ? null : PaperOf(request, (string)record["pid"]);
            if (paper == null) return Answer("404", null);
            var tp = (JArray)JObject.Parse(paper)["tp"];
            var answers = (record["details"]?["data"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            foreach (var topic in tp.SelectMany(p => p["topic"]).OfType<JObject>())
            {
                var given = answers.FirstOrDefault(a => (string)a["tid"] == (string)topic["titleid"]);
                if (given == null) continue;
                // A single question's answers are answers1; a complex one's, answers2 per question.
                if ((int)topic["type"] == 0) topic["single"]["userAnswers"] = given["answers1"] ?? new JArray();
                else
                {
                    var lists = (given["answers2"] as JArray ?? new JArray()).Select(x => x["answers"] ?? new JArray()).ToList();
                    for (int i = 0; i < lists.Count && i < ((JArray)topic["complex"]["questions"]).Count; i++) topic["complex"]["questions"][i]["userAnswers"] = lists[i];
                }
            }
            return Answer("200", tp);
        }
    
        /// <summary>The mistakes of the practice games the account posted.</summary>
        static JArray Mistakes(Request request) => JArray.Parse(request.Kept("mistakes.json") ?? "[]");

        /// <summary>A mistake of a game: kept with the next serial number.</summary>
        [Route("SaveMistakesURL")]
        static string SaveMistake(Request request)
        {
            var mistakes = Mistakes(request);
            var mistake = new JObject { ["serialNumber"] = mistakes.Select(m => (int)m["serialNumber"]).DefaultIfEmpty(0).Max() + 1 };
            foreach (var field in new[] { "courseID", "unitID", "titleID", "prcTs", "gameID", "scoreItem" }) mistake[field] = request[field] ?? "";
            foreach (var field in new[] { "type", "mold", "score" }) mistake[field] = int.TryParse(request[field], out var n) ? n : 0;
            mistakes.Add(mistake);
            request.Keep("mistakes.json", mistakes.ToString());
            return Answer(200, null);
        }

        [Route("DelMistakesURL")]
        static string DeleteMistake(Request request)
        {
            var mistakes = new JArray(Mistakes(request).Where(m => (string)m["serialNumber"] != request["serialNumber"]));
            request.Keep("mistakes.json", mistakes.ToString());
            return Answer(200, null);
        }

        [Route("GetMistakesURL")]
        static string MistakeList(Request request) => Answer(200, new JObject { ["result"] = Mistakes(request) });
    
        /// <summary>Whether the answers given to a topic are right: each question's first answer among its answers.</summary>
        static bool Right(JObject topic, JObject given)
        {
            bool RightOne(JToken answers, JToken user) => user is JArray u && u.Count > 0 && ((JArray)answers).Any(a => (string)a == (string)u[0]);
            if ((int)topic["type"] == 0) return RightOne(topic["single"]["answers"], given["answers1"]);
            var lists = given["answers2"] as JArray ?? new JArray();
            var questions = (JArray)topic["complex"]["questions"];
            return questions.Select((q, i) => i < lists.Count && RightOne(q["answers"], lists[i]["answers"])).All(r => r);
        }

        /// <summary>
        /// The topics the account last answered wrong (in the time asked for, b_ts to e_ts), with the history of their
        /// answers, grouped by the part of the paper they stand in.
        /// </summary>
        static JArray Wrong(Request request)
        {
            long from = long.TryParse(request["b_ts"], out var b) ? b : long.MinValue, to = long.TryParse(request["e_ts"], out var e) ? e : long.MaxValue;
            var topics = new System.Collections.Generic.Dictionary<string, (string type, JObject topic)>();
            foreach (var score in Scores(request).OfType<JObject>().Where(s => (long?)s["ts"] >= from && (long?)s["ts"] <= to))
            {
                var paper = PaperOf(request, (string)score["pid"]);
                if (paper == null) continue;
                foreach (var part in JObject.Parse(paper)["tp"])
                    foreach (var topic in part["topic"].OfType<JObject>())
                    {
                        var given = (score["details"]?["data"] as JArray ?? new JArray()).OfType<JObject>().FirstOrDefault(d => (string)d["tid"] == (string)topic["titleid"]);
                        if (given == null) continue;
                        var id = (string)topic["titleid"];
                        if (!topics.ContainsKey(id)) { topic["record"] = new JArray(); topics[id] = ((string)part["type"], topic); }
                        ((JArray)topics[id].topic["record"]).Add(new JObject
                        {
                            ["date"] = score["date"],
                            ["result"] = Right(topics[id].topic, given) ? 1 : 0,
                            ["userAnswers"] = (int)topic["type"] == 0 ? given["answers1"] : new JArray(((JArray)given["answers2"] ?? new JArray()).Select(a => string.Join(",", a["answers"] ?? new JArray()))),
                        });
                    }
            }
            var wrong = topics.Values.Where(t => (int)t.topic["record"].Last()["result"] == 0).ToList();
            return new JArray(wrong.GroupBy(t => t.type).Select(g => new JObject
            {
                ["type"] = g.Key,
                ["typeid"] = g.First().topic["typeid"],
                ["title"] = new JArray(g.Select(t => t.topic)),
            }));
        }

        [Route("GetExaminatioMistakesListURL")]
        static string MistakeTopics(Request request) => Answer(200, Wrong(request));

        /// <summary>A paper of the first titleNum wrong topics, kept for the account; its estimated time and question count.</summary>
        [Route("GetExaminatioMistakesTimeURL")]
        static string MistakesPaper(Request request)
        {
            int count = int.TryParse(request["titleNum"], out var n) ? n : 0;
            var chosen = Wrong(request).SelectMany(g => g["title"].Select(t => ((string)g["type"], (JObject)t))).Take(count).ToList();
            if (chosen.Count == 0) return Answer(201, null);
            int made = (JArray.Parse(request.Kept("examination/mistakes.json") ?? "[]")).Count + 1;
            var id = "m" + made;
            var paper = new JObject
            {
                ["id"] = id, ["did"] = "", ["paperID"] = id, ["author"] = "", ["date"] = DateTime.Now.ToString("yyyy-MM-dd"), ["tpName"] = "错题重做",
                ["totalScore"] = chosen.Count, ["esTime"] = chosen.Sum(c => (int?)c.Item2["estimatedTime"] ?? 0), ["self_score"] = 0, ["self_time"] = "",
                ["words"] = new JArray(),
                ["tp"] = new JArray(chosen.GroupBy(c => c.Item1).Select(g => new JObject { ["type"] = g.Key, ["totalScore"] = g.Count(), ["eachScore"] = 1, ["topic"] = new JArray(g.Select(c => c.Item2)) })),
            };
            request.Keep("examination/mistakes/" + id + ".json", paper.ToString());
            request.Keep("examination/mistakes.json", new JArray(JArray.Parse(request.Kept("examination/mistakes.json") ?? "[]").Append(id)).ToString());
            int questions = chosen.Sum(c => (int)c.Item2["type"] == 0 ? 1 : ((JArray)c.Item2["complex"]["questions"]).Count);
            return Answer(200, new JObject { ["esTime"] = paper["esTime"], ["tCounts"] = questions, ["paperID"] = id });
        }

        [Route("GetExaminatioMistakesExamURL")]
        static string MistakesExam(Request request)
        {
            var paper = Named(request["paperID"]) ? request.Kept("examination/mistakes/" + request["paperID"] + ".json") : null;
            return paper == null ? Answer("404", null) : Answer("200", JObject.Parse(paper));
        }
    }
}
