// Part of the stand-in for the app's own web server: the mock exams. The papers and their similarity list are content
// (papers/exam/<paper_id>.json, GetPaperSimilarityURL); what the app posts of an exam (the graded paper, the spoken
// audio) is kept per account under exam/, and the records, the tested papers, the practice papers and the practice
// degrees answer from what was kept.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Exams
    {
        static string Answer(int code, JToken data = null) =>
            new JObject { ["code"] = code, ["info"] = code == 200 ? "ok" : "error", ["data"] = data ?? new JObject() }.ToString(Formatting.None);

        /// <summary>The paper of the content (a real paper) or kept for the account (a generated simulation paper).</summary>
        static JObject Paper(Request request, string paperID)
        {
            if (string.IsNullOrEmpty(paperID) || paperID.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0) return null;
            var text = request.Content("papers/exam/" + paperID + ".json") ?? request.Kept("exam/simulation/" + paperID + ".json");
            return text == null ? null : JObject.Parse(text);
        }

        /// <summary>The paper's entry in the similarity list, or null.</summary>
        static JObject Similar(Request request, string paperID) =>
            (JArray.FromObject(JObject.Parse(request.Content("GetPaperSimilarityURL"))["data"]["similarity"]))
                .OfType<JObject>().FirstOrDefault(p => (string)p["paper_id"] == paperID);

        /// <summary>written, listen or spoken: the last part of a paper id ("moni-2021-beijing-listen").</summary>
        static string TypeOf(string paperID) => paperID.Split('-').Last().ToLowerInvariant();

        /// <summary>The practice paper kept unfinished for the account, of a type, in the real (1) or simulation (0) set.</summary>
        [Route("GetIsExistsExercisePaperURL")]
        static string ExercisePaper(Request request)
        {
            var type = request["paper_type"];
            if (type == null || type.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0) return Answer(400);
            var kept = request.Kept("exam/exercise/" + type + "_" + request["pattern"] + ".json");
            return Answer(200, kept == null ? null : new JObject { ["paper"] = JObject.Parse(kept) });
        }

        /// <summary>A real paper by id; a practice paper (pattern 0) is kept as the account's unfinished one of its type.</summary>
        [Route("GetNormalPaperURL")]
        static string NormalPaper(Request request)
        {
            var paper = Paper(request, request["paper_id"]);
            if (paper == null) return Answer(400);
            if (request["pattern"] == "0") request.Keep("exam/exercise/" + TypeOf(request["paper_id"]) + "_1.json", paper.ToString());
            return Answer(200, paper);
        }

        /// <summary>The graded papers the account posted, oldest first.</summary>
        static JArray Graded(Request request) => JArray.Parse(request.Kept("exam/records.json") ?? "[]");

        /// <summary>
        /// The records of the real papers (pattern 1) or of the simulation papers (pattern 0, with the generated papers
        /// not yet taken): per paper the first and the latest attempt, by paper type.
        /// </summary>
        [Route("GetExamRecordURL")]
        static string Records(Request request)
        {
            bool simulation = request["pattern"] == "0";
            var graded = Graded(request).OfType<JObject>().Where(g => (bool)g["simulation"] == simulation).ToList();
            var ids = graded.Select(g => (string)g["paper_id"]).Distinct().ToList();
            if (simulation)
                ids.AddRange(JArray.Parse(request.Kept("exam/simulation.json") ?? "[]").Select(s => (string)s).Where(s => !ids.Contains(s)));
            var data = new JObject { ["written"] = new JArray(), ["listen"] = new JArray(), ["spoken"] = new JArray() };
            foreach (var id in ids)
            {
                var tries = graded.Where(g => (string)g["paper_id"] == id).ToList();
                var paper = Paper(request, id);
                JToken Attempt(JObject g) => g == null ? null : new JObject { ["test_date"] = g["date"], ["test_score"] = g["score"], ["use_time"] = g["use_time"] };
                var record = new JObject
                {
                    ["paper_id"] = id,
                    ["paper_name"] = (string)Similar(request, id)?["paper_name"] ?? (string)paper?["paper_name"] ?? id,
                    ["paper_type"] = TypeOf(id),
                    ["paper_total_score"] = paper?["total_score"] ?? 0,
                    ["is_test"] = tries.Count > 0 ? 1 : 0,
                    ["begin"] = Attempt(tries.FirstOrDefault()) ?? new JObject { ["test_date"] = "", ["test_score"] = 0, ["use_time"] = "" },
                    ["end"] = Attempt(tries.Count > 1 ? tries.Last() : null) ?? new JObject { ["test_date"] = "", ["test_score"] = 0, ["use_time"] = "" },
                };
                if (data[TypeOf(id)] is JArray list) list.Add(record);
            }
            return Answer(200, data);
        }
    
        /// <summary>Writes the graded answers into a paper's items: per item (classify 1) or per problem (classify 2).</summary>
        static void Answers(JObject paper, JObject grade)
        {
            var results = (grade["results"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            foreach (var problem in paper["topics"].SelectMany(t => t["title_list"] ?? new JArray()).OfType<JObject>())
            {
                var items = (problem["problem_list"] as JArray ?? new JArray()).OfType<JObject>().ToList();
                var whole = results.FirstOrDefault(r => (string)r["title_id"] == (string)problem["title_id"]);
                for (int i = 0; i < items.Count; i++)
                {
                    var own = results.FirstOrDefault(r => (string)r["title_id"] == (string)items[i]["title_id"]);
                    if (own != null) { items[i]["user_answer"] = own["answer_list"]; items[i]["user_score"] = own["score_list"]; }
                    else if (whole != null && i < ((JArray)whole["answer_list"]).Count)
                    {
                        items[i]["user_answer"] = new JArray(((string)whole["answer_list"][i]).Split('$'));
                        items[i]["user_score"] = new JArray(whole["score_list"][i]);
                    }
                }
            }
        }

        /// <summary>
        /// The graded paper: an exam (pattern 1) is kept as a record of the account; a practice (pattern 0) keeps its
        /// answers in the unfinished practice paper, to resume from.
        /// </summary>
        [Route("SaveExamURL")]
        static string SaveExam(Request request)
        {
            JObject grade;
            try { grade = JObject.Parse(request["paper_grade"] ?? ""); }
            catch (JsonReaderException) { return Answer(402); }
            var id = (string)grade["paper_id"];
            var paper = Paper(request, id);
            if (paper == null) return Answer(400);
            if (request["pattern"] == "0")
            {
                foreach (var set in new[] { "1", "0" })
                {
                    var name = "exam/exercise/" + TypeOf(id) + "_" + set + ".json";
                    var kept = request.Kept(name);
                    if (kept == null || (string)JObject.Parse(kept)["paper_id"] != id) continue;
                    Answers(paper, grade);
                    request.Keep(name, paper.ToString());
                }
                return Answer(200);
            }
            int seconds = (int?)grade["take_time"] ?? 0;
            var graded = Graded(request);
            graded.Add(new JObject
            {
                ["paper_id"] = id,
                ["simulation"] = Similar(request, id) == null,
                ["score"] = grade["test_scores"],
                ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                ["use_time"] = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00"),
                ["grade"] = grade,
            });
            request.Keep("exam/records.json", graded.ToString());
            return Answer(200);
        }

        /// <summary>The account's latest graded attempt of a paper: the paper with its answers and scores.</summary>
        [Route("GetTestedPaperURL")]
        static string TestedPaper(Request request)
        {
            var id = request["paper_id"];
            var last = Graded(request).OfType<JObject>().LastOrDefault(g => (string)g["paper_id"] == id);
            var paper = Paper(request, id);
            if (last == null || paper == null) return Answer(201);
            Answers(paper, (JObject)last["grade"]);
            paper["self_score"] = last["score"];
            int seconds = (int?)last["grade"]["take_time"] ?? 0;
            return Answer(200, new JObject { ["paper"] = paper, ["test_date"] = last["date"], ["test_score"] = last["score"], ["exam_time"] = (seconds + 59) / 60 + "分钟" });
        }
    
        /// <summary>
        /// A simulation paper generated like the chosen real paper: a paper of its own (its id keeps the type last),
        /// kept for the account until it is taken.
        /// </summary>
        [Route("GetSimulationPaperURL")]
        static string SimulationPaper(Request request)
        {
            var from = request["paper_info"];
            var paper = from == null ? null : request.Content("papers/exam/" + from + ".json");
            if (paper == null || from.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0) return Answer(400);
            var generated = JArray.Parse(request.Kept("exam/simulation.json") ?? "[]");
            var parts = from.Split('-');
            var id = string.Join("-", parts.Take(parts.Length - 1)) + "-sim" + (generated.Count + 1) + "-" + parts.Last();
            var made = JObject.Parse(paper);
            made["paper_id"] = id;
            made["paper_name"] = (string)Similar(request, from)?["paper_name"] + "（模拟" + (generated.Count + 1) + "）";
            request.Keep("exam/simulation/" + id + ".json", made.ToString());
            generated.Add(id);
            request.Keep("exam/simulation.json", generated.ToString());
            if (request["pattern"] == "0") request.Keep("exam/exercise/" + TypeOf(id) + "_0.json", made.ToString());
            return Answer(200, new JObject { ["paper"] = made });
        }

        /// <summary>A simulation paper generated for the account before.</summary>
        [Route("GetHistorySimulationPaperURL")]
        static string HistorySimulationPaper(Request request)
        {
            var id = request["paper_id"];
            var kept = id == null || id.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 ? null : request.Kept("exam/simulation/" + id + ".json");
            return kept == null ? Answer(201) : Answer(200, new JObject { ["paper"] = JObject.Parse(kept) });
        }
    
        /// <summary>
        /// The account's score rate (in %) per question type over its graded papers: per category (the part of a
        /// problem's title_type before "-") and per title_type within it.
        /// </summary>
        [Route("GetPracticeDegreeURL")]
        static string PracticeDegree(Request request)
        {
            var got = new Dictionary<string, (float score, float full)>();
            foreach (var graded in Graded(request).OfType<JObject>())
            {
                var paper = Paper(request, (string)graded["paper_id"]);
                if (paper == null) continue;
                var problems = paper["topics"].SelectMany(t => t["title_list"] ?? new JArray()).OfType<JObject>().ToList();
                foreach (var result in (graded["grade"]["results"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    var problem = problems.FirstOrDefault(p => (string)p["title_id"] == (string)result["title_id"]
                        || (p["problem_list"] ?? new JArray()).Any(c => (string)c["title_id"] == (string)result["title_id"]));
                    if (problem == null || !((string)problem["title_type"] ?? "").Contains('-')) continue;
                    var scores = (result["score_list"] as JArray ?? new JArray()).Select(v => (float)v).ToList();
                    var type = (string)problem["title_type"];
                    got.TryGetValue(type, out var sum);
                    got[type] = (sum.score + scores.Sum(), sum.full + Math.Max(1, scores.Count) * (float)problem["topic_score"]);
                }
            }
            float Rate((float score, float full) s) => s.full == 0 ? 0 : (float)Math.Round(100 * s.score / s.full, 1);
            var types = new JArray(got.GroupBy(g => g.Key.Split('-')[0]).Select(g => new JObject
            {
                ["title_type"] = g.Key,
                ["scoring_average"] = Rate((g.Sum(x => x.Value.score), g.Sum(x => x.Value.full))),
                ["secondary"] = new JArray(g.Select(x => new JObject { ["title_type"] = x.Key, ["scoring_average"] = Rate(x.Value) })),
            }));
            return Answer(200, new JObject { ["result"] = types });
        }

        static bool Plain(string name) => !string.IsNullOrEmpty(name) && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;

        /// <summary>
        /// The recording of a spoken item (serial) of a paper (title_id), kept for the account beside the exams
        /// (exam/spoken/); its link (SpokenAudio on the media host, which reaches this server) answers it back.
        /// </summary>
        [Route("SaveSpokenAudioURL")]
        static string SaveSpokenAudio(Request request)
        {
            if (!Plain(request.Account) || !Plain(request["title_id"]) || !Plain(request["serial"]) || !request.Files.TryGetValue("audio", out var audio)) return Answer(400);
            var name = request["title_id"] + "_" + request["serial"] + ".mp3";
            request.KeepBytes("exam/spoken/" + name, audio);
            return Answer(200, new JObject { ["audio_link"] = "https://media.learning-assets.example/SpokenAudio?account=" + Uri.EscapeDataString(request.Account) + "&name=" + Uri.EscapeDataString(name) });
        }

        [Route("SpokenAudio")]
        static byte[] SpokenAudio(Request request) => Plain(request.Account) && Plain(request["name"]) ? request.KeptBytes(request.Account, "exam/spoken/" + request["name"]) : null;
    }
}
