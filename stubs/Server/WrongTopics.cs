// Part of the server stand-in (the app server's record reads): the wrong-topic notebook (MyWrongTopics), computed
// from the questions the account answered wrong in its homework and subject tests (LearnRecords.Answered) within the
// time asked (b_ts to e_ts): the subjects with wrong topics, each subject's books, grades, units and knowledge points
// with them, and the HTML page of the wrong topics (of a subject, or of the knowledge points asked) that the browser
// shows.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class WrongTopics
    {
        /// <summary>The questions answered wrong whose paper was posted in the time asked.</summary>
        static List<LearnRecords.Answer> Wrong(Request request)
        {
            long.TryParse(request["b_ts"], out var from);
            long to = long.TryParse(request["e_ts"], out var end) && end > 0 ? end : long.MaxValue;
            return LearnRecords.Answered(request).Where(a => !a.Right && (long?)a.Post["ts"] >= from && (long?)a.Post["ts"] <= to).ToList();
        }

        static string List(Request request, IEnumerable<JObject> rows) =>
            request.Account == null ? new JObject { ["code"] = 0 }.ToString(Formatting.None)
                : new JObject { ["code"] = 1, ["data"] = new JArray(rows) }.ToString(Formatting.None);

        static string CourseName(Request request, int subject) =>
            request.Content("GetExercisesCourseUrl") is string text
                ? (string)((JArray)JObject.Parse(text)["data"]).FirstOrDefault(c => (int)c["id"] == subject)?["courseName"] : null;

        /// <summary>The subjects with wrong topics: id and name.</summary>
        [Route("GetExercisesWrongSubjectUrl")]
        static string Subjects(Request request) => List(request, Wrong(request).Select(a => a.Subject).Distinct().OrderByDescending(s => s)
            .Select(s => new JObject { ["id"] = s, ["value"] = CourseName(request, s) }));

        /// <summary>A subject's (id) books with wrong topics: each edition, its grades, their units and knowledge points.</summary>
        [Route("GetWrongTopicUrl")]
        static string Tree(Request request)
        {
            var wrong = Wrong(request).Where(a => a.Subject.ToString() == request["id"]).ToList();
            return List(request, wrong.GroupBy(a => (string)a.Edition["pharseId"]).Select(edition => new JObject
            {
                ["id"] = edition.First().Edition["pharseId"], ["bookName"] = edition.First().Edition["bookName"], ["level"] = edition.First().Edition["level"],
                ["children"] = new JArray(edition.GroupBy(a => (string)a.Grade["baseId"]).Select(grade => new JObject
                {
                    ["id"] = grade.First().Grade["baseId"], ["gradeName"] = grade.First().Grade["gradeName"],
                    ["tree"] = new JArray(grade.GroupBy(a => (string)a.Unit["id"]).Select(unit => new JObject
                    {
                        ["id"] = unit.First().Unit["id"], ["name"] = unit.First().Unit["name"],
                        ["children"] = new JArray(unit.GroupBy(a => (string)a.Point["id"]).Select(point => new JObject
                        {
                            ["id"] = point.First().Point["id"], ["name"] = point.First().Point["name"], ["children"] = new JArray(),
                        })),
                    })),
                })),
            }));
        }

        /// <summary>
        /// The page of the wrong topics of a subject (subject_id) or of knowledge points (treeid, ids joined by commas):
        /// each question with its options, the answer given and the right answer.
        /// </summary>
        [Route("GetWrongHtmlUrl")]
        static string Page(Request request)
        {
            var points = (request["treeid"] ?? "").Split(',').Where(id => id.Length > 0).ToList();
            var wrong = Wrong(request).Where(a => request["subject_id"] != null ? a.Subject.ToString() == request["subject_id"] : points.Contains((string)a.Point["id"]));
            var page = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>错题本</title></head><body>\n");
            foreach (var answer in wrong)
            {
                var single = answer.Topic["single"];
                page.Append("<div class=\"topic\"><p class=\"point\">").Append(WebUtility.HtmlEncode((string)answer.Point["name"])).Append("</p>\n");
                foreach (var line in single?["title"] ?? new JArray()) page.Append("<p class=\"title\">").Append(WebUtility.HtmlEncode((string)line)).Append("</p>\n");
                foreach (var option in single?["options"] ?? new JArray())
                    page.Append("<p class=\"option\">").Append(WebUtility.HtmlEncode((string)option["id"] + ". " + (string)option["op"])).Append("</p>\n");
                page.Append("<p class=\"given\">你的答案：").Append(WebUtility.HtmlEncode(string.Join(",", answer.Given ?? new JArray()))).Append("</p>\n");
                page.Append("<p class=\"answer\">正确答案：").Append(WebUtility.HtmlEncode(string.Join(",", single?["answers"] ?? new JArray()))).Append("</p></div>\n");
            }
            return page.Append("</body></html>\n").ToString();
        }
    }
}
