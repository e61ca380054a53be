// Part of the stand-in for the app's own web server: the statistics of the subject tests. The tests the exam scene
// posts (SaveSubjectExaminationScoreUrl: subjectId, bookVerId, gradeId, mold, units, score, spendTime and testResult,
// the answers of each question) are kept per account in subject/exams.json, a test per post with its record id (rid,
// unique on the server) and time (ts); the list of tests, the totals per unit and a test to review are read from
// there, against the questions of the content (papers/subject/) and the names of the courses and books.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class SubjectExams
    {
        static JArray Tests(Request request) => request.Kept("subject/exams.json") is string text ? JArray.Parse(text) : new JArray();

        /// <summary>The account's tests of a subject within the time asked (b_ts to e_ts, where given).</summary>
        static List<JObject> Chosen(Request request)
        {
            long.TryParse(request["b_ts"], out var from);
            long to = long.TryParse(request["e_ts"], out var end) ? end : long.MaxValue;
            return Tests(request).OfType<JObject>().Where(t => (string)t["subjectId"] == request["subjectId"] && (long)t["ts"] >= from && (long)t["ts"] <= to).ToList();
        }

        /// <summary>The course's subject, edition and grade of a test.</summary>
        static (JToken subject, JToken edition, JToken grade) Course(Request request, JObject test)
        {
            var courses = request.Content("GetExercisesCourseUrl") is string text ? (JArray)JObject.Parse(text)["data"] : new JArray();
            var subject = courses.FirstOrDefault(c => (string)c["id"] == (string)test["subjectId"]);
            foreach (var edition in subject?["ver_list"] ?? new JArray())
                foreach (var grade in edition["children"])
                    if ((string)grade["bookVerId"] == (string)test["bookVerId"] && (string)grade["gradeId"] == (string)test["gradeId"]) return (subject, edition, grade);
            return (subject, null, null);
        }

        /// <summary>Each question answered in a test: its unit, the question and whether the answer given is right.</summary>
        static IEnumerable<(string unit, JObject topic, List<string> given, bool right)> Answered(Request request, JObject test)
        {
            var bank = request.Content("papers/subject/" + (string)test["bookVerId"] + "_" + (string)test["gradeId"] + ".json") is string text
                ? (JObject)JObject.Parse(text)["units"] : new JObject();
            var result = test["testResult"] is JObject r ? r["data"] as JArray : null;
            foreach (var answer in result ?? new JArray())
                foreach (var unit in bank.Properties())
                {
                    var topic = unit.Value.OfType<JObject>().FirstOrDefault(t => (string)t["topicID"] == (string)answer["tid"]);
                    if (topic == null) continue;
                    var given = (answer["answers1"] as JArray)?.Select(a => (string)a).ToList() ?? new List<string>();
                    var right = given.Count > 0 && given.SequenceEqual(topic["single"]["answers"].Select(a => (string)a));
                    yield return (unit.Name, topic, given, right);
                }
        }

        static string Name(Request request, JObject test)
        {
            var (subject, edition, grade) = Course(request, test);
            int mold = (int)test["mold"];
            return (string)subject?["courseName"] + (string)edition?["bookName"] + (string)grade?["gradeName"] + (mold == 1 ? "期中测试" : mold == 2 ? " 期末测试" : " 自选单元");
        }

        /// <summary>The tests: name, date, time spent and the share of questions answered right.</summary>
        [Route("GetSubjectExaminationScoreUrl")]
        static string Scores(Request request)
        {
            if (request.Account == null) return new JObject { ["code"] = 404 }.ToString(Formatting.None);
            var rows = Chosen(request).Select(test =>
            {
                var answered = Answered(request, test).ToList();
                int spent = (int?)test["spendTime"] ?? 0;
                return new JObject
                {
                    ["rid"] = test["rid"], ["name"] = Name(request, test),
                    ["date"] = DateTimeOffset.FromUnixTimeSeconds((long)test["ts"]).LocalDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    ["spendTime"] = (spent / 60).ToString("00") + ":" + (spent % 60).ToString("00"),
                    ["rate"] = answered.Count == 0 ? 0 : 100 * answered.Count(a => a.right) / answered.Count,
                };
            });
            return new JObject { ["code"] = 200, ["data"] = new JArray(rows) }.ToString(Formatting.None);
        }

        /// <summary>The questions and right answers per unit of each book tested, over the tests chosen.</summary>
        [Route("GetSubjectExaminationTitleUrl")]
        static string Units(Request request)
        {
            if (request.Account == null) return new JObject { ["code"] = 404 }.ToString(Formatting.None);
            var books = Chosen(request).GroupBy(test =>
            {
                var (_, edition, grade) = Course(request, test);
                return ((string)edition?["bookName"] + (string)grade?["gradeName"], (string)grade?["baseId"]);
            });
            var data = new JArray(books.Select(book =>
            {
                var tree = request.Content("exercises/books/" + book.Key.Item2 + ".json") is string text ? JArray.Parse(text) : new JArray();
                var units = book.SelectMany(test => Answered(request, test)).GroupBy(a => a.unit).Select(unit => new JObject
                {
                    ["unit"] = (string)tree.FirstOrDefault(n => (string)n["id"] == unit.Key)?["name"] ?? unit.Key,
                    ["total"] = unit.Count(), ["right"] = unit.Count(a => a.right),
                });
                return new JObject { ["verName"] = book.Key.Item1, ["units"] = new JArray(units) };
            }));
            return new JObject { ["code"] = 200, ["data"] = data }.ToString(Formatting.None);
        }

        /// <summary>
        /// A test to review (rid; the request names no account, so the record ids are the server's own): its questions
        /// with the answers given.
        /// </summary>
        [Route("GetSubjectExaminationScoreDataUrl")]
        static string Review(Request request)
        {
            var accounts = System.IO.Path.Combine(request.DataFolder, "accounts");
            var test = (System.IO.Directory.Exists(accounts) ? System.IO.Directory.GetDirectories(accounts) : new string[0])
                .SelectMany(folder => request.Kept(System.IO.Path.GetFileName(folder), "subject/exams.json") is string text ? JArray.Parse(text).OfType<JObject>() : Enumerable.Empty<JObject>())
                .FirstOrDefault(t => (string)t["rid"] == request["rid"]);
            if (test == null) return new JObject { ["code"] = "404" }.ToString(Formatting.None);
            var topics = new JArray(Answered(request, test).Select(a =>
            {
                var topic = (JObject)a.topic.DeepClone();
                topic["single"]["userAnswers"] = new JArray(a.given);
                topic["single"]["isDo"] = a.given.Count > 0;
                topic["single"]["isRight"] = a.right;
                return topic;
            }));
            var tp = new JArray { new JObject { ["type"] = "单项选择", ["totalScore"] = topics.Count * 10, ["eachScore"] = 10, ["topic"] = topics } };
            return new JObject { ["code"] = "200", ["data"] = tp }.ToString(Formatting.None);
        }
    }
}
