// Part of the server stand-in (the app server's record reads): the homework report (MyHomework's panes), computed from
// the homework papers the account submitted (SaveExercisesHomeworkExamUrl keeps them in exercises/homework.json, each
// with its answers in the order of the paper's questions, papers/homework/) within the time asked (b_ts to e_ts): the
// questions right by question type, by knowledge point and by paper. (The list of papers done and a paper to review,
// GetExercisesHomeworkRecordListUrl and GetExercisesHomeworkPaperExamUrl, are answered elsewhere.)
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class HomeworkRecords
    {
        /// <summary>A homework submitted in the time asked: the post and the paper.</summary>
        static IEnumerable<(JObject post, JObject paper)> Submitted(Request request)
        {
            var posts = request.Kept("exercises/homework.json") is string text ? JArray.Parse(text) : new JArray();
            long.TryParse(request["b_ts"], out var from);
            long to = long.TryParse(request["e_ts"], out var end) ? end : long.MaxValue;
            for (int i = 0; i < posts.Count; i++)
            {
                var post = (JObject)posts[i];
                var pid = (string)post["pid"] ?? "";
                if ((long?)post["ts"] < from || (long?)post["ts"] > to || pid.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0) continue;
                if (request.Content("papers/homework/" + pid + ".json") is string paper) yield return (post, JObject.Parse(paper));
            }
        }

        /// <summary>Each question of a submitted paper: its part's type, the question, the answers given and whether right.</summary>
        static IEnumerable<(string type, JObject topic, JToken given, bool right)> Questions(JObject post, JObject paper)
        {
            var details = post["details"]?["data"] as JArray ?? new JArray();
            int i = 0;
            foreach (var part in paper["tp"])
                foreach (var topic in part["topic"].OfType<JObject>())
                {
                    var given = i < details.Count ? details[i]["answers1"] : null;
                    i++;
                    var right = given is JArray answers && answers.Count > 0 && topic["single"]?["answers"] is JArray key
                        && answers.Select(a => (string)a).SequenceEqual(key.Select(a => (string)a));
                    yield return ((string)part["type"], topic, given, right);
                }
        }

        static int Rate(int right, int total) => total == 0 ? 0 : 100 * right / total;

        /// <summary>The totals of the questions and of each group of them (its name in type).</summary>
        static string Totals(Request request, Func<(JObject post, JObject paper), (string type, JObject topic, JToken given, bool right), string> group)
        {
            if (request.Account == null) return new JObject { ["code"] = 0 }.ToString(Formatting.None);
            var questions = Submitted(request).SelectMany(s => Questions(s.post, s.paper).Select(q => (name: group(s, q), q.right))).Where(q => q.name != null).ToList();
            JObject Sum(IEnumerable<(string name, bool right)> list, JObject into) =>
                new JObject(into.Properties()) { ["correct_num"] = list.Count(q => q.right), ["total_num"] = list.Count(), ["rate"] = Rate(list.Count(q => q.right), list.Count()) };
            var data = Sum(questions, new JObject());
            data["list"] = new JArray(questions.GroupBy(q => q.name).Select(g => Sum(g, new JObject { ["type"] = g.Key })));
            return new JObject { ["code"] = 1, ["data"] = data }.ToString(Formatting.None);
        }

        /// <summary>The questions right of each question type.</summary>
        [Route("GetExercisesHomeworkTypeUrl")]
        static string Types(Request request) => Totals(request, (s, q) => q.type);

        /// <summary>The questions right of each knowledge point (its name in the books' trees).</summary>
        [Route("GetExercisesHomeworkKnowledgeUrl")]
        static string Knowledge(Request request)
        {
            var places = LearnRecords.Places(request);
            return Totals(request, (s, q) => places.TryGetValue((string)q.topic["nodeId"] ?? "", out var place) ? (string)place.point["name"] : null);
        }

        /// <summary>The questions right of each paper.</summary>
        [Route("GetExercisesHomeworkScoreUrl")]
        static string Scores(Request request) => Totals(request, (s, q) => (string)s.paper["tpName"]);
    }
}
