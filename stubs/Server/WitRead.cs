// Part of the stand-in for the app's own web server: smart reading (WitRead). The articles are content (the cards of
// each section in WitRead/cards/<section>.json, an article's paragraphs, questions and media in
// WitRead/articles/<number>.json); the stage results the app posts are kept per account (witread.json) and answered
// again: as each stage's state and score, and as the card's score (the evaluation stage's).
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class WitRead
    {
        static string Code(int code, JToken data = null)
        {
            var answer = new JObject { ["code"] = code, ["info"] = code == 200 ? "ok" : "no data" };
            if (data != null) answer["data"] = new JObject { ["result"] = data };
            return answer.ToString(Formatting.None);
        }

        static JObject Kept(Request request) => request.Kept("witread.json") is string kept ? JObject.Parse(kept) : new JObject();

        /// <summary>The cards of a section (1..3), each with the score of its evaluation stage (-1 before one).</summary>
        [Route("WitRead/GetWitRCard")]
        static string GetCard(Request request)
        {
            var text = int.TryParse(request["section"], out var section) ? request.Content("WitRead/cards/" + section + ".json") : null;
            if (text == null) return Code(204);
            var kept = Kept(request);
            var cards = JArray.Parse(text);
            foreach (var card in cards)
                card["score"] = (int?)kept[(string)card["number"]]?["4"]?["score"] ?? -1;
            return Code(200, cards);
        }

        /// <summary>The four stages of an article: done (isStudy 1) with its score once a result is kept.</summary>
        [Route("WitRead/GetWitRLink")]
        static string GetLink(Request request)
        {
            var number = request["number"];
            if (number == null || request.Content("WitRead/articles/" + number + ".json") == null) return Code(204);
            var article = (JObject)Kept(request)[number];
            if (article == null) return Code(204);
            var stages = new JArray(Enumerable.Range(1, 4).Select(stage =>
            {
                var result = article[stage.ToString()];
                return new JObject
                {
                    ["kenLink"] = stage, ["isStudy"] = result == null ? 0 : 1, ["score"] = (int?)result?["score"] ?? 0,
                    ["answer"] = new JObject { ["right_num"] = (int?)result?["right_num"] ?? 0, ["total"] = (int?)result?["total"] ?? 0 },
                };
            }));
            return Code(200, stages);
        }

        /// <summary>A stage's material: the article's paragraphs, questions and media.</summary>
        [Route("WitRead/GetWitRLearn")]
        static string GetLearn(Request request)
        {
            var text = request["number"] == null ? null : request.Content("WitRead/articles/" + request["number"] + ".json");
            return text == null ? Code(204) : Code(200, JObject.Parse(text));
        }

        /// <summary>Keeps a stage's result: Prep (before 1) and Evaluation (before 2) come by P, Speak by S, Learn by L.</summary>
        static string Keep(Request request, int stage)
        {
            var number = request["number"];
            if (string.IsNullOrEmpty(number) || !int.TryParse(request["score"], out var score)) return new JObject { ["code"] = 400 }.ToString(Formatting.None);
            var kept = Kept(request);
            var article = (JObject)(kept[number] ??= new JObject());
            var result = new JObject
            {
                ["score"] = score, ["grade"] = request["grade"], ["usersel"] = request["usersel"], ["timestamp"] = request["timestamp"],
                ["spendTime"] = int.TryParse(request["spendTime"], out var time) ? time : 0,
            };
            // The questions answered (usersel: "1_<option>" right, "0_<option>" wrong; a video item has no id).
            if (request["usersel"] is string usersel && usersel.Contains("\"userSel\""))
            {
                result["total"] = Regex.Matches(usersel, "\"id\":\\s*\\d").Count;
                result["right_num"] = Regex.Matches(usersel, "\"userSel\":\"1_").Count;
            }
            article[stage.ToString()] = result;
            request.Keep("witread.json", kept.ToString());
            return new JObject { ["code"] = 200, ["info"] = "ok" }.ToString(Formatting.None);
        }

        [Route("WitRead/SetWitRScoreP")]
        static string SetScoreP(Request request) => Keep(request, request["before"] == "2" ? 4 : 1);

        [Route("WitRead/SetWitRScoreS")]
        static string SetScoreS(Request request) => Keep(request, 2);

        [Route("WitRead/SetWitRScoreL")]
        static string SetScoreL(Request request) => Keep(request, 3);
    }
}
