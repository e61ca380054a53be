// Part of the stand-in for the app's own web server: the subject exercises (千题百炼). The courses, books (knowledge
// trees), the mode counts of each knowledge node, the PPT and video of each node, the homework list and papers are
// content of the data folder (exercises/, papers/homework/); what the app posts (a unit's reset, the time spent on a
// PPT, a homework's score) is kept per account under accounts/<account>/exercises/ and read back.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Exercises
    {
        static string Answer(object code, JToken data = null)
        {
            var answer = new JObject { ["code"] = JToken.FromObject(code) };
            if (data != null) answer["data"] = data;
            return answer.ToString(Formatting.None);
        }

        static JObject ContentObject(Request request, string path) => request.Content(path) is string text ? JObject.Parse(text) : new JObject();

        static JArray KeptArray(Request request, string name) => request.Kept(name) is string text ? JArray.Parse(text) : new JArray();

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>The knowledge tree of a grade's book (exercises/books/baseId.json).</summary>
        [Route("GetExercisesBookUrl")]
        static string Book(Request request)
        {
            var baseId = request["baseId"] ?? "";
            if (!int.TryParse(baseId, out _)) return Answer(404);
            return request.Content("exercises/books/" + baseId + ".json") is string tree ? Answer(200, JArray.Parse(tree)) : Answer(404);
        }

        /// <summary>
        /// The practice and test counts of the chosen nodes (one, or several joined by commas): the sums of each node's
        /// counts in exercises/modules.json, those of a node the account reset (exercises/units.json) its counts as new
        /// ("new", where the node was learnt); a node never counted has none.
        /// </summary>
        static JObject Modules(Request request, string treeIds)
        {
            var counts = ContentObject(request, "exercises/modules.json");
            var reset = KeptArray(request, "exercises/units.json").SelectMany(r => ((string)r["tree_id"]).Split(',')).Select(id => id.Trim()).ToHashSet();
            var sum = new JObject { ["mode1"] = 0, ["mode2"] = 0, ["mode2_number"] = 0, ["mode2_next_date"] = 0 };
            foreach (var id in (treeIds ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!(counts[id.Trim()] is JObject node)) continue;
                if (reset.Contains(id.Trim()) && node["new"] is JObject fresh) node = fresh;
                foreach (var mode in new[] { "mode1", "mode2", "mode2_number" }) sum[mode] = (int)sum[mode] + ((int?)node[mode] ?? 0);
                sum["mode2_next_date"] = Math.Max((long)sum["mode2_next_date"], (long?)node["mode2_next_date"] ?? 0);
            }
            return sum;
        }

        [Route("GetExercisesMouduleUrl")]
        static string Moudule(Request request) => Answer(1, Modules(request, request["tree_id"]));

        /// <summary>A unit learnt again: the reset is kept (nodes and time), and the unit's counts are answered as new.</summary>
        [Route("SaveExercisesUnitUrl")]
        static string SaveUnit(Request request)
        {
            if (request.Account == null || string.IsNullOrEmpty(request["tree_id"])) return Answer(0);
            var resets = KeptArray(request, "exercises/units.json");
            resets.Add(new JObject { ["tree_id"] = request["tree_id"], ["ts"] = Now });
            request.Keep("exercises/units.json", resets.ToString());
            return Answer(1, Modules(request, request["tree_id"]));
        }

        /// <summary>Whether a node has its PPT and video (exercises/ppt.json); a node without them has status 0.</summary>
        [Route("GetExercisesPPTUrl")]
        static string PPT(Request request)
        {
            var none = new JObject { ["status"] = 0, ["link"] = "" };
            var node = ContentObject(request, "exercises/ppt.json")[request["nodeId"] ?? ""] as JObject;
            return Answer(200, new JObject { ["ppt"] = node?["ppt"] ?? none, ["video"] = node?["video"] ?? none.DeepClone() });
        }

        /// <summary>The time spent on a node's PPT, kept a line per visit.</summary>
        [Route("SaveExercisesPPTTimeUrl")]
        static string SavePPTTime(Request request)
        {
            if (request.Account == null || !int.TryParse(request["sec"], out var sec) || !int.TryParse(request["nodeId"], out var node)) return Answer(0);
            var times = KeptArray(request, "exercises/ppttime.json");
            times.Add(new JObject { ["nodeId"] = node, ["sec"] = sec, ["beginTs"] = request["beginTs"] });
            request.Keep("exercises/ppttime.json", times.ToString());
            return Answer(200);
        }

        /// <summary>The papers the teacher assigned (exercises/homework.json), each with the score kept for it.</summary>
        [Route("GetExercisesHomeworkListUrl")]
        static string HomeworkList(Request request)
        {
            var list = request.Content("exercises/homework.json") is string text ? JArray.Parse(text) : new JArray();
            var scores = KeptArray(request, "exercises/homework.json");
            foreach (var paper in list.OfType<JObject>())
                paper["status"] = scores.Any(s => (string)s["pid"] == (string)paper["paperID"]) ? "1" : "0";
            return Answer(1, list);
        }

        /// <summary>An assigned paper (papers/homework/paperID.json), the paper data the exam scene reads.</summary>
        [Route("GetExercisesHomeworkExamUrl")]
        static string HomeworkExam(Request request)
        {
            var id = request["paperID"] ?? "";
            if (id.Length == 0 || id.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0) return Answer("404");
            return request.Content("papers/homework/" + id + ".json") is string paper ? Answer("1", JObject.Parse(paper)) : Answer("404");
        }

        /// <summary>A homework paper's score, kept with its answers (details) and time.</summary>
        [Route("SaveExercisesHomeworkExamUrl")]
        static string SaveHomework(Request request)
        {
            if (request.Account == null || string.IsNullOrEmpty(request["pid"]) || !float.TryParse(request["score"], out var score)) return Answer(0);
            var scores = KeptArray(request, "exercises/homework.json");
            var details = request["details"];
            scores.Add(new JObject
            {
                ["id"] = scores.Count + 1, ["pid"] = request["pid"], ["did"] = request["did"], ["score"] = score, ["spendTime"] = request["spendTime"],
                ["details"] = string.IsNullOrEmpty(details) ? null : JToken.Parse(details), ["ts"] = Now,
            });
            request.Keep("exercises/homework.json", scores.ToString());
            return Answer(1);
        }

        /// <summary>The homework papers the account did within the time asked (b_ts to e_ts, where given): each score's id and paper name.</summary>
        [Route("GetExercisesHomeworkRecordListUrl")]
        static string HomeworkRecords(Request request)
        {
            if (request.Account == null) return Answer(0);
            long.TryParse(request["b_ts"], out var from);
            long to = long.TryParse(request["e_ts"], out var end) ? end : long.MaxValue;
            var names = request.Content("exercises/homework.json") is string text ? JArray.Parse(text) : new JArray();
            var rows = KeptArray(request, "exercises/homework.json").OfType<JObject>().Where(s => (long)s["ts"] >= from && (long)s["ts"] <= to).Select(s => new JObject
            {
                ["id"] = s["id"], ["name"] = (string)names.FirstOrDefault(n => (string)n["paperID"] == (string)s["pid"])?["tpName"] ?? (string)s["pid"],
            });
            return Answer(1, new JArray(rows));
        }

        /// <summary>
        /// A homework done (id, of the kept scores) to review: its paper's parts with the answers given, topic by topic in
        /// order, each marked done and right or wrong.
        /// </summary>
        [Route("GetExercisesHomeworkPaperExamUrl")]
        static string HomeworkReview(Request request)
        {
            var score = KeptArray(request, "exercises/homework.json").OfType<JObject>().FirstOrDefault(s => (string)s["id"] == request["id"]);
            var id = (string)score?["pid"] ?? "";
            if (id.Length == 0 || id.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || !(request.Content("papers/homework/" + id + ".json") is string paper))
                return Answer("404");
            var tp = (JArray)JObject.Parse(paper)["tp"];
            var given = (score["details"]?["data"] as JArray ?? new JArray()).ToList();
            var topics = tp.SelectMany(p => p["topic"]).OfType<JObject>().ToList();
            // A question given its answers: done, and right where they are its answers.
            static void Answered(JToken question, JToken answers)
            {
                var list = answers as JArray ?? new JArray();
                question["userAnswers"] = list;
                question["isDo"] = list.Any(a => ((string)a ?? "").Length > 0);
                question["isRight"] = (bool)question["isDo"] && list.Select(a => (string)a).SequenceEqual(question["answers"].Select(a => (string)a));
            }
            for (int i = 0; i < topics.Count && i < given.Count; i++)
            {
                // A single question's answers are answers1; a complex one's, answers2 per question.
                if ((int)topics[i]["type"] == 0) Answered(topics[i]["single"], given[i]["answers1"]);
                else
                {
                    var lists = (given[i]["answers2"] as JArray ?? new JArray()).Select(x => x["answers"]).ToList();
                    for (int q = 0; q < lists.Count && q < ((JArray)topics[i]["complex"]["questions"]).Count; q++) Answered(topics[i]["complex"]["questions"][q], lists[q]);
                }
            }
            return Answer("1", tp);
        }

        /// <summary>
        /// A subject test of a grade's book (papers/subject/bookVerId_gradeId.json, its questions by unit): the mid-term
        /// test (mold 1) holds the first half of the units, the final (mold 2) all of them, a test of chosen units
        /// (mold 0) the units sent (ids joined by "_").
        /// </summary>
        [Route("GetSubjectExaminationDataUrl")]
        static string SubjectExamination(Request request)
        {
            if (!int.TryParse(request["bookVerId"], out var book) || !int.TryParse(request["gradeId"], out var grade) || !int.TryParse(request["mold"], out var mold))
                return Answer("404");
            if (!(request.Content("papers/subject/" + book + "_" + grade + ".json") is string text)) return Answer("404");
            var units = (JObject)JObject.Parse(text)["units"];
            var names = units.Properties().Select(p => p.Name).ToList();
            var chosen = mold == 0 ? (request["units"] ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries).Where(names.Contains).ToList()
                : mold == 1 ? names.Take((names.Count + 1) / 2).ToList() : names;
            if (chosen.Count == 0) return Answer("404");
            var topics = new JArray(chosen.SelectMany(u => units[u]));
            var id = "subject-" + book + "-" + grade + "-" + mold + (mold == 0 ? "-" + string.Join("_", chosen) : "");
            var paper = new JObject
            {
                ["id"] = id, ["paperID"] = id,
                ["totalScore"] = topics.Count * 10, ["esTime"] = topics.Count * 60,
                ["tp"] = new JArray { new JObject { ["type"] = "单项选择", ["totalScore"] = topics.Count * 10, ["eachScore"] = 10, ["topic"] = topics } },
            };
            return Answer("200", paper);
        }
    }
}
