// Part of the stand-in for the app's own web server: the papers of a basic-book unit. The unit test and the key-points
// papers are content (basicbook/exam/<vid>_<gid>.json, basicbook/emphasis/<vid>_<gid>.json); the key-points paper holds
// the questions of the words asked (words, "_" between them) and the unit's grammar questions, with the maps of words
// and grammar points to their questions. The scores posted are kept by SaveBasicBookExamScoreUrl (Books.cs).
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class BasicBookExams
    {
        static string Unit(Request request) =>
            int.TryParse(request["vid"], out var vid) && int.TryParse(request["gid"], out var gid) ? vid + "_" + gid : null;

        [Route("GetBasicBookExamUrl")]
        static string Exam(Request request)
        {
            var paper = Unit(request) is string unit ? request.Content("basicbook/exam/" + unit + ".json") : null;
            return paper == null ? new JObject { ["code"] = "404" }.ToString(Formatting.None)
                : new JObject { ["code"] = "200", ["data"] = JObject.Parse(paper) }.ToString(Formatting.None);
        }

        [Route("GetBasicBookEmphasisUrl")]
        static string Emphasis(Request request)
        {
            var text = Unit(request) is string unit ? request.Content("basicbook/emphasis/" + unit + ".json") : null;
            var words = (request["words"] ?? "").Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            if (text == null || words.Length == 0) return new JObject { ["code"] = 404 }.ToString(Formatting.None);
            var unitData = JObject.Parse(text);
            var wordMap = new JArray(unitData["wordMap"].Where(m => words.Contains((string)m["word"])));
            var asked = wordMap.Select(m => (int)m["tid"]).ToList();
            var wordPaper = new JArray(unitData["wordPaper"].Select(part =>
            {
                var copy = (JObject)part.DeepClone();
                copy["topic"] = new JArray(part["topic"].Where(t => asked.Contains((int)t["topicID"])));
                return copy;
            }).Where(part => part["topic"].Any()));
            var topics = wordPaper.SelectMany(p => p["topic"]).Concat(unitData["gmPaper"].SelectMany(p => p["topic"]));
            return new JObject
            {
                ["code"] = 200,
                ["data"] = new JObject
                {
                    ["wordMap"] = wordMap, ["gmMap"] = unitData["gmMap"], ["wordPaper"] = wordPaper, ["gmPaper"] = unitData["gmPaper"],
                    ["esTime"] = topics.Sum(t => (int)t["estimatedTime"]),
                },
            }.ToString(Formatting.None);
        }
    }
}
