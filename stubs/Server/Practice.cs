// Part of the stand-in for the app's own web server: what the practice sessions, the word games and the word test
// post (gold, element scores, game scores and plans, the book plan, listening and speaking times, spoken word scores,
// mistaken words, the word test's results), kept per account and read back in the shape the app parses. What no
// session has posted yet is answered from the content file of the same path (the company's game list, the gold an
// account starts with).
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Practice
    {
        static string Code(object code, JToken data = null)
        {
            var answer = new JObject { ["code"] = JToken.FromObject(code), ["info"] = "ok" };
            if (data != null) answer["data"] = data;
            return answer.ToString(Formatting.None);
        }

        static JArray List(Request request, string name) => request.Kept(name) is string kept ? JArray.Parse(kept) : new JArray();

        static float Number(Request request, string field) =>
            float.TryParse(request[field], NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;

        /// <summary>The account's gold: what was kept, else what an account starts with.</summary>
        static int Gold(Request request) => request.Kept("gold.json") is string kept ? (int)JObject.Parse(kept)["gold_num"]
            : (int)JObject.Parse(request.Content("GetGoldUrl"))["data"]["gold_num"];

        [Route("GetGoldUrl")]
        static string GetGold(Request request) => Code(200, new JObject { ["gold_num"] = Gold(request) });

        /// <summary>The coins earned in a session are added to the account's gold.</summary>
        [Route("UpdateGoldUrl")]
        static string UpdateGold(Request request)
        {
            int gold = Gold(request) + (int)Number(request, "gold");
            request.Keep("gold.json", new JObject { ["gold_num"] = gold }.ToString());
            return Code(200, new JObject { ["gold_num"] = gold });
        }

        [Route("GetElementURl")]
        static string GetElements(Request request) => Code("200", new JObject { ["elementList"] = List(request, "elements.json") });

        /// <summary>An element's scores, replacing what was kept for the same element.</summary>
        [Route("UpdateElementURl")]
        static string UpdateElement(Request request)
        {
            if (string.IsNullOrEmpty(request["info"])) return Code(400);
            var element = JObject.Parse(request["info"]);
            var elements = List(request, "elements.json");
            foreach (var old in elements.Where(e => (string)e["index"] == (string)element["index"] && (int)e["type"] == (int)element["type"]).ToList())
                old.Remove();
            elements.Add(element);
            request.Keep("elements.json", elements.ToString());
            return Code(200);
        }

        /// <summary>The company's game list for every level, with the account's own scores and times over it.</summary>
        [Route("GetGameScoreURL")]
        static string GetGameScores(Request request)
        {
            var games = (JArray)JObject.Parse(request.Content("GetGameScoreURL"))["data"]["result"];
            foreach (var kept in List(request, "gamescores.json"))
                foreach (var game in games.Where(g => (string)g["gameName"] == (string)kept["gameName"] && (int)g["gameLevel"] == (int)kept["gameLevel"]))
                {
                    game["gameScore"] = kept["gameScore"];
                    game["spendTime"] = kept["spendTime"];
                }
            return Code(200, new JObject { ["result"] = games });
        }

        [Route("SaveGameScoreURL")]
        static string SaveGameScore(Request request)
        {
            if (string.IsNullOrEmpty(request["gameName"])) return Code(400);
            var scores = List(request, "gamescores.json");
            int level = (int)Number(request, "gameLevel");
            foreach (var old in scores.Where(s => (string)s["gameName"] == request["gameName"] && (int)s["gameLevel"] == level).ToList()) old.Remove();
            scores.Add(new JObject
            {
                ["gameName"] = request["gameName"], ["gameLevel"] = level,
                ["gameScore"] = Number(request, "gameScore"), ["spendTime"] = Number(request, "spendTime"),
            });
            request.Keep("gamescores.json", scores.ToString());
            return Code(200);
        }

        [Route("GetGamePlanURL")]
        static string GetGamePlans(Request request) => Code(200, new JObject { ["res"] = List(request, "gameplans.json") });

        /// <summary>Where a session was left off (its element, game, sentence and sentence scores), one per element and game.</summary>
        [Route("SaveGamePlanURL")]
        static string SaveGamePlan(Request request)
        {
            if (string.IsNullOrEmpty(request["titleID"]) || string.IsNullOrEmpty(request["gameName"])) return Code(400);
            var plans = RemovePlan(request);
            // The sentence scores come as the JSON that Tools.InitScoreList writes: {"scoreList":[{"idx":..,"score":..}]}.
            var scores = string.IsNullOrEmpty(request["scoreList"]) ? new JArray() : (JArray)JObject.Parse(request["scoreList"])["scoreList"];
            plans.Add(new JObject
            {
                ["studyDate"] = (int)Number(request, "studyDate"), ["courseID"] = request["courseID"], ["unitID"] = request["unitID"],
                ["titleID"] = request["titleID"], ["gameName"] = request["gameName"], ["Idx"] = (int)Number(request, "Idx"),
                ["rate"] = (int)Number(request, "rate"), ["scoreList"] = scores, ["timestamp"] = Number(request, "timestamp"),
            });
            request.Keep("gameplans.json", plans.ToString());
            return Code(200);
        }

        static JArray RemovePlan(Request request)
        {
            var plans = List(request, "gameplans.json");
            foreach (var old in plans.Where(p => (string)p["titleID"] == request["titleID"] && (string)p["gameName"] == request["gameName"]).ToList()) old.Remove();
            return plans;
        }

        [Route("DelGamePlanURL")]
        static string DelGamePlan(Request request)
        {
            request.Keep("gameplans.json", RemovePlan(request).ToString());
            return Code(200);
        }

        [Route("GetBookPlanURl")]
        static string GetBookPlan(Request request) =>
            Code("200", request.Kept("bookplan.json") is string kept ? JObject.Parse(kept) : new JObject { ["books"] = new JArray() });

        [Route("UpdateBookPlanURl")]
        static string UpdateBookPlan(Request request)
        {
            if (string.IsNullOrEmpty(request["books"])) return Code(400);
            request.Keep("bookplan.json", JObject.Parse(request["books"]).ToString());
            return Code(200);
        }

        /// <summary>Each listening or speaking visit of a book module: its score, rate, times and time spent.</summary>
        [Route("SaveSpeakListenTimesUrl")]
        static string SaveSpeakListenTimes(Request request)
        {
            var visits = List(request, "speaklistentimes.json");
            visits.Add(new JObject
            {
                ["moduleId"] = request["moduleId"], ["courseId"] = request["courseId"], ["unit"] = request["unit"],
                ["score"] = (int)Number(request, "score"), ["rate"] = request["rate"],
                ["times"] = (int)Number(request, "times"), ["spendTime"] = (int)Number(request, "spendTime"),
            });
            request.Keep("speaklistentimes.json", visits.ToString());
            return Code(200);
        }

        [Route("GetSpeakingWordScoreUrl")]
        static string GetSpeakingWordScores(Request request) => Code(200, List(request, "speakingwords.json"));

        /// <summary>The spoken words' scores, each word's latest score kept.</summary>
        [Route("SaveSpeakingWordScoreUrl")]
        static string SaveSpeakingWordScores(Request request)
        {
            if (string.IsNullOrEmpty(request["words"])) return Code(400);
            var words = List(request, "speakingwords.json");
            foreach (JObject word in (JArray)JObject.Parse(request["words"])["wordbank"])
            {
                foreach (var old in words.Where(w => (string)w["word"] == (string)word["word"]).ToList()) old.Remove();
                words.Add(word);
            }
            request.Keep("speakingwords.json", words.ToString());
            return Code(200);
        }

        /// <summary>The words still missed after a session ("a_b_c"), each kept once with its kind (1 speaking, 2 reading, 3 listening).</summary>
        [Route("wb_addURL")]
        static string AddMistakenWords(Request request)
        {
            if (string.IsNullOrEmpty(request["word"])) return Code(400);
            var words = List(request, "mistakewords.json");
            foreach (var word in request["word"].Split('_'))
            {
                // Each time a word is missed is kept in its records (kind and time), which the word mistakes page lists.
                var records = words.Where(w => (string)w["word"] == word).Select(w => w["records"]).FirstOrDefault() as JArray ?? new JArray();
                records.Add(new JObject { ["mold"] = (int)Number(request, "mold"), ["date"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
                foreach (var old in words.Where(w => (string)w["word"] == word).ToList()) old.Remove();
                words.Add(new JObject { ["word"] = word, ["mold"] = (int)Number(request, "mold"), ["records"] = records });
            }
            request.Keep("mistakewords.json", words.ToString());
            return Code(200);
        }
    
        [Route("GetCheckerData")]
        static string GetCheckerData(Request request) => Code("200", new JObject { ["detail"] = List(request, "checkerdata.json") });

        /// <summary>A word test's result (its questions, answers and score), one per paper, the latest kept.</summary>
        [Route("SaveCheckerData")]
        static string SaveCheckerData(Request request)
        {
            if (string.IsNullOrEmpty(request["testData"])) return Code(402);
            var test = JObject.Parse(request["testData"]);
            var tests = List(request, "checkerdata.json");
            foreach (var old in tests.Where(t => (string)t["paper_bookid"] == (string)test["paper_bookid"]).ToList()) old.Remove();
            tests.Add(test);
            request.Keep("checkerdata.json", tests.ToString());
            return Code(200);
        }
    
        /// <summary>A grammar course exam's score (the GER word test), with its answers, kept in the order taken.</summary>
        [Route("UpdateCourseExamScoreURL")]
        static string UpdateCourseExamScore(Request request)
        {
            if (string.IsNullOrEmpty(request["answers"])) return Code(202);
            var scores = List(request, "courseexamscores.json");
            scores.Add(new JObject
            {
                ["grade"] = request["grade"], ["mold"] = request["mold"], ["genre"] = request["genre"],
                ["b_ts"] = (int)Number(request, "b_ts"), ["e_ts"] = (int)Number(request, "e_ts"),
                ["spend_time"] = (int)Number(request, "spend_time"), ["score"] = Number(request, "score"),
                ["answers"] = JToken.Parse(request["answers"]),
            });
            request.Keep("courseexamscores.json", scores.ToString());
            return Code(200);
        }
    }
}
