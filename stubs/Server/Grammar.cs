// Part of the stand-in for the app's own web server: the grammar course. The practice questions of grammar points are
// content (grammar/ChoiseProblems.json of the data folder); what the app posts (exercise scores, mistakes-review
// scores, video watch times, likes and dislikes of videos, the course scores of explain lessons) is kept per account
// and read back: the score badges of the grammar map, the likes and play counts of a video, a course unit's scores.
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Grammar
    {
        static string Code(int code) => new JObject { ["code"] = code, ["info"] = code == 200 ? "ok" : "none" }.ToString(Formatting.None);

        static JArray List(Request request, string account, string name) => JArray.Parse(request.Kept(account, name) ?? "[]");

        /// <summary>Adds the request's fields (all but the account) to the account's list kept under that name.</summary>
        static string Append(Request request, string name)
        {
            if (request.Account == null) return Code(400);
            var list = List(request, request.Account, name);
            list.Add(new JObject(request.Form.Where(f => f.Key != "account").Select(f => new JProperty(f.Key, f.Value))));
            request.Keep(name, list.ToString());
            return Code(200);
        }

        /// <summary>The questions of the named points (names joined by "_") for the grade, in content order.</summary>
        [Route("GetGrammarChoiseProblemUrl")]
        static string ChoiseProblems(Request request)
        {
            var names = (request["gmPointsName"] ?? "").Split('_');
            var questions = JArray.Parse(request.Content("grammar/ChoiseProblems.json") ?? "[]")
                .Where(q => names.Contains((string)q["TAG"]) && (string)q["gradetype"] == request["grade"]).ToList();
            if (questions.Count == 0) return Code(204);
            return new JObject { ["code"] = 200, ["info"] = "ok", ["data"] = new JArray(questions) }.ToString(Formatting.None);
        }

        [Route("SaveGrammarExamUrl")]
        static string SaveExam(Request request) => Append(request, "grammar_exams.json");

        /// <summary>The latest score of each point the account was examined on, for the grade band (mold).</summary>
        [Route("GetGrammarExamIDUrl")]
        static string ExamScores(Request request)
        {
            var scores = List(request, request.Account, "grammar_exams.json").Where(e => (string)e["mold"] == request["mold"])
                .GroupBy(e => (string)e["points"]).Select(g => new JObject { ["id"] = g.Key, ["score"] = float.Parse((string)g.Last()["score"]) }).ToList();
            if (scores.Count == 0) return Code(204);
            return new JObject { ["code"] = 200, ["info"] = "ok", ["data"] = new JObject { ["GPList"] = new JArray(scores) } }.ToString(Formatting.None);
        }

        /// <summary>The score of a grammar mistakes review (its details: the questions and whether each was right).</summary>
        [Route("Set_Gm_Errors_ScoreUrl")]
        static string SaveMistakesScore(Request request) => Append(request, "grammar_mistakes_scores.json");

        [Route("SaveGrammarVideoTimeUrl")]
        static string SaveVideoTime(Request request) => Append(request, "grammar_video_times.json");

        [Route("GrammarUpVideoUrl")]
        static string Up(Request request) => Vote(request, "up");

        [Route("GrammarDownVideoUrl")]
        static string Down(Request request) => Vote(request, "down");

        /// <summary>The account likes or dislikes a video (one or the other); the same vote again answers 203.</summary>
        static string Vote(Request request, string vote)
        {
            if (request.Account == null || request["vid"] == null) return Code(400);
            var votes = JObject.Parse(request.Kept("grammar_video_votes.json") ?? "{}");
            if ((string)votes[request["vid"]] == vote) return Code(203);
            votes[request["vid"]] = vote;
            request.Keep("grammar_video_votes.json", votes.ToString());
            return Code(200);
        }

        /// <summary>A video's likes, dislikes and plays over all accounts, and this account's own vote.</summary>
        [Route("GetGrammarVideoUrl")]
        static string Video(Request request)
        {
            string vid = request["vid"];
            var accounts = Directory.GetDirectories(Path.Combine(request.DataFolder, "accounts")).Select(Path.GetFileName).ToList();
            string VoteOf(string account) => (string)JObject.Parse(request.Kept(account, "grammar_video_votes.json") ?? "{}")[vid];
            // A play is counted by its watch time, kept under the clip's name (the vote names the point and the teacher).
            int plays = accounts.Sum(a => List(request, a, "grammar_video_times.json").Count(t => vid != null && vid.StartsWith(((string)t["vid"]).Split('_')[0])));
            var video = new JObject
            {
                ["vid"] = vid, ["upNum"] = accounts.Count(a => VoteOf(a) == "up"), ["downNum"] = accounts.Count(a => VoteOf(a) == "down"),
                ["playNum"] = plays, ["per"] = new JObject { ["up"] = VoteOf(request.Account) == "up", ["down"] = VoteOf(request.Account) == "down", ["ts"] = 0 }
            };
            return new JObject { ["code"] = 200, ["info"] = "ok", ["data"] = new JObject { ["gVideoList"] = new JArray(video) } }.ToString(Formatting.None);
        }

        /// <summary>The course score of an explain lesson (its videos) or of its quiz (its topics).</summary>
        [Route("UpdateVideoScoreURL")]
        static string VideoScore(Request request) => Append(request, "course_video_scores.json");

        [Route("UpdateTopicScoreURL")]
        static string TopicScore(Request request) => Append(request, "course_topic_scores.json");

        /// <summary>
        /// A course unit's scores (grade: the book, mold: the unit) from what the account posted last for it: the tests
        /// before and after (the course exam scores, genre 0 and 1), the explain lesson (its score, the page it was left
        /// on and whether it was ended) and the quiz; nothing posted answers 0.
        /// </summary>
        [Route("GetCourseScoreURL")]
        static string CourseScore(Request request)
        {
            if (request.Account == null) return Code(400);
            JToken Last(string name, string genre = null) => List(request, request.Account, name).LastOrDefault(e =>
                (string)e["grade"] == request["grade"] && (string)e["mold"] == request["mold"] && (genre == null || (string)e["genre"] == genre));
            JObject Stage(JToken kept) => new JObject
            {
                ["score"] = kept == null ? 0 : float.Parse((string)kept["score"]), ["schedule"] = (string)kept?["schedule"] ?? "",
                ["is_end"] = kept == null || kept["is_end"] == null ? 0 : int.Parse((string)kept["is_end"]), ["study"] = 0
            };
            var record = new JObject
            {
                ["first_test"] = Stage(Last("courseexamscores.json", "0")), ["interactive_video"] = Stage(Last("course_video_scores.json")),
                ["topic_practice"] = Stage(Last("course_topic_scores.json")), ["last_test"] = Stage(Last("courseexamscores.json", "1"))
            };
            return new JObject { ["code"] = 200, ["info"] = "ok", ["data"] = new JObject { ["record"] = record } }.ToString(Formatting.None);
        }
    }
}
