// Part of the server stand-in (the app server's record reads): the learning record of a subject (MyLearnRecord's
// panes), computed from the questions the account answered as its posts kept them: the homework papers
// (exercises/homework.json, each paper's answers in the order of its questions, papers/homework/) and the subject tests
// (subject/exams.json, answers by question id, papers/subject/). Each question's knowledge point (nodeId) lies in a
// book's knowledge tree (exercises/books/<baseId>.json), the book in a subject's course (GetExercisesCourseUrl).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class LearnRecords
    {
        /// <summary>A question answered: its book, unit and knowledge point, whether right, when, and the paper's post.</summary>
        public sealed class Answer
        {
            public int Subject;
            public JToken Edition, Grade;
            public JObject Unit, Point;
            public JObject Topic;
            public JToken Given;
            public bool Right;
            public DateTime Day;
            public JObject Post;
        }

        static JArray KeptArray(Request request, string name) => request.Kept(name) is string text ? JArray.Parse(text) : new JArray();

        static bool RightAnswer(JObject topic, JToken given) =>
            given is JArray answers && answers.Count > 0 && topic["single"]?["answers"] is JArray right
            && answers.Select(a => (string)a).SequenceEqual(right.Select(a => (string)a));

        /// <summary>Every question the account answered, in homework and subject tests, with its place in the books.</summary>
        public static List<Answer> Answered(Request request)
        {
            var given = new List<(JObject topic, JToken answers, JObject post)>();
            foreach (var post in KeptArray(request, "exercises/homework.json").OfType<JObject>())
            {
                var pid = (string)post["pid"] ?? "";
                if (pid.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || !(request.Content("papers/homework/" + pid + ".json") is string text)) continue;
                var topics = JObject.Parse(text)["tp"].SelectMany(part => part["topic"]).OfType<JObject>().ToList();
                var details = post["details"]?["data"] as JArray ?? new JArray();
                for (int i = 0; i < topics.Count && i < details.Count; i++) given.Add((topics[i], details[i]["answers1"], post));
            }
            foreach (var post in KeptArray(request, "subject/exams.json").OfType<JObject>())
            {
                if (!(request.Content("papers/subject/" + (string)post["bookVerId"] + "_" + (string)post["gradeId"] + ".json") is string text)) continue;
                var topics = JObject.Parse(text)["units"].Children<JProperty>().SelectMany(unit => unit.Value).OfType<JObject>().ToList();
                foreach (var answer in (post["testResult"] as JObject)?["data"] as JArray ?? new JArray())
                    if (topics.FirstOrDefault(t => (string)t["topicID"] == (string)answer["tid"]) is JObject topic) given.Add((topic, answer["answers1"], post));
            }

            var places = Places(request);
            var answered = new List<Answer>();
            foreach (var (topic, answers, post) in given)
            {
                if (!places.TryGetValue((string)topic["nodeId"] ?? "", out var place) || !(Records.Day(post["ts"]) is DateTime day)) continue;
                answered.Add(new Answer
                {
                    Subject = place.subject, Edition = place.edition, Grade = place.grade, Unit = place.unit, Point = place.point,
                    Topic = topic, Given = answers, Right = RightAnswer(topic, answers), Day = day, Post = post,
                });
            }
            return answered;
        }

        /// <summary>Each knowledge point of the books: its subject, edition, grade, unit (the tree's top node) and node.</summary>
        public static Dictionary<string, (int subject, JToken edition, JToken grade, JObject unit, JObject point)> Places(Request request)
        {
            var places = new Dictionary<string, (int, JToken, JToken, JObject, JObject)>();
            var courses = request.Content("GetExercisesCourseUrl") is string text ? (JArray)JObject.Parse(text)["data"] : new JArray();
            foreach (var course in courses)
                foreach (var edition in course["ver_list"] ?? new JArray())
                    foreach (var grade in edition["children"] ?? new JArray())
                    {
                        if (!(request.Content("exercises/books/" + (string)grade["baseId"] + ".json") is string tree)) continue;
                        foreach (var unit in JArray.Parse(tree).OfType<JObject>())
                            foreach (var node in new[] { unit }.Concat(Nodes(unit["children"] as JArray ?? new JArray()))) places[(string)node["id"]] = ((int)course["id"], edition, grade, unit, node);
                    }
            return places;
        }

        static IEnumerable<JObject> Nodes(JArray tree) => tree.OfType<JObject>().SelectMany(n => new[] { n }.Concat(Nodes(n["children"] as JArray ?? new JArray())));

        /// <summary>The knowledge points of a book: the leaves of its tree.</summary>
        static int Points(Request request, JToken grade) =>
            request.Content("exercises/books/" + (string)grade["baseId"] + ".json") is string tree
                ? Nodes(JArray.Parse(tree)).Count(n => !(n["children"] is JArray c && c.Count > 0)) : 0;

        static List<Answer> OfSubject(Request request) =>
            int.TryParse(request["id"], out var subject) ? Answered(request).Where(a => a.Subject == subject).ToList() : new List<Answer>();

        static int Rate(int right, int total) => total == 0 ? 0 : 100 * right / total;

        static string Day(DateTime day) => day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        static string List(Request request, IEnumerable<JObject> rows) =>
            request.Account == null ? new JObject { ["code"] = 0 }.ToString(Formatting.None)
                : new JObject { ["code"] = 1, ["data"] = new JArray(rows) }.ToString(Formatting.None);

        /// <summary>
        /// The progress of each book of the subject: its knowledge points, those answered, those mastered (every answer
        /// right) and not, the time of the papers spent on it, and the last day.
        /// </summary>
        [Route("GetLearnProgressUrl")]
        static string Progress(Request request) => List(request, OfSubject(request).GroupBy(a => (string)a.Grade["baseId"]).Select(book =>
        {
            var first = book.First();
            var points = book.GroupBy(a => (string)a.Point["id"]).ToList();
            int mastered = points.Count(p => p.All(a => a.Right));
            return new JObject
            {
                ["date"] = Day(book.Max(a => a.Day)), ["grade1"] = first.Edition["level"], ["grade2"] = first.Grade["gradeName"], ["version"] = first.Edition["bookName"],
                ["total1"] = Points(request, first.Grade), ["already1"] = points.Count, ["master1"] = mastered, ["notMaster1"] = points.Count - mastered,
                ["usetime"] = book.Select(a => a.Post).Distinct().Sum(p => int.TryParse((string)p["spendTime"], out var s) ? s : 0),
                ["total2"] = 0, ["already2"] = 0, ["master2"] = 0, ["notMaster2"] = 0,
            };
        }));

        /// <summary>The weak knowledge points of the subject: those answered right under 60% of the time, by book.</summary>
        [Route("GetWeakKnowledgeUrl")]
        static string WeakKnowledge(Request request) => List(request, OfSubject(request)
            .GroupBy(a => (string)a.Point["id"]).Select(p => (answers: p.ToList(), rate: Rate(p.Count(a => a.Right), p.Count())))
            .Where(p => p.rate < 60).OrderBy(p => (string)p.answers[0].Grade["baseId"]).Select(p => new JObject
            {
                ["name"] = p.answers[0].Point["name"], ["total"] = p.answers.Count, ["rate"] = p.rate,
                ["grade1"] = p.answers[0].Edition["level"], ["grade2"] = p.answers[0].Grade["gradeName"], ["version"] = p.answers[0].Edition["bookName"],
                ["tree_id"] = new JArray((int)p.answers[0].Point["id"]),
            }));

        /// <summary>The questions answered each day and the share right.</summary>
        [Route("GetTopicCountUrl")]
        static string TopicCount(Request request) => List(request, OfSubject(request).GroupBy(a => a.Day).OrderBy(d => d.Key).Select(d => new JObject
        {
            ["date"] = Day(d.Key), ["total"] = d.Count(), ["rate"] = Rate(d.Count(a => a.Right), d.Count()),
        }));

        /// <summary>The days of study: each day's questions, those right and the share.</summary>
        [Route("GetStudyCalendarUrl")]
        static string StudyCalendar(Request request) => List(request, OfSubject(request).GroupBy(a => a.Day).OrderBy(d => d.Key).Select(d => new JObject
        {
            ["ts"] = new DateTimeOffset(d.Key).ToUnixTimeSeconds(), ["date"] = Day(d.Key),
            ["total"] = d.Count(), ["correct_num"] = d.Count(a => a.Right), ["accuracy"] = Rate(d.Count(a => a.Right), d.Count()),
        }));

        /// <summary>One day's questions (the day of ts, today without it): totals, and each difficulty's (diff).</summary>
        [Route("GetTodaytopicsUrl")]
        static string TodayTopics(Request request)
        {
            if (request.Account == null) return new JObject { ["code"] = 0 }.ToString(Formatting.None);
            var day = request["ts"] == null ? DateTime.Today : Records.Day(request["ts"]);
            var answers = OfSubject(request).Where(a => a.Day == day).ToList();
            JObject Totals(List<Answer> list) => new JObject
            {
                ["total"] = list.Count, ["correct_num"] = list.Count(a => a.Right), ["accuracy"] = Rate(list.Count(a => a.Right), list.Count),
            };
            var data = Totals(answers);
            data["list"] = new JArray(answers.GroupBy(a => (int?)a.Topic["diff"] ?? 0).OrderBy(g => g.Key).Select(g =>
            {
                var row = Totals(g.ToList());
                row["diff"] = g.Key;
                return row;
            }));
            return new JObject { ["code"] = 1, ["data"] = data }.ToString(Formatting.None);
        }
    }
}
