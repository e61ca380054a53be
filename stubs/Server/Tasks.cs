// Part of the stand-in for the app's own web server: the study plan. The school plan a teacher sets for an account
// is content (plans/<account>.json, the shape of TaskData); the plan setting, the review words and the task results
// the app posts are kept per account, and the plan is answered with each task's kept result merged in.
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Tasks
    {
        static string Code(int code, JToken data = null)
        {
            var answer = new JObject { ["code"] = code, ["info"] = code == 200 ? "ok" : "no data" };
            if (data != null) answer["data"] = data;
            return answer.ToString(Formatting.None);
        }

        /// <summary>School plan (2) or AI plan (1): what the account chose last, else no setting.</summary>
        [Route("GetPlanConfigUrl")]
        static string GetPlanConfig(Request request) =>
            request.Kept("planconfig.json") is string kept ? Code(200, JObject.Parse(kept)) : Code(204);

        [Route("SetPlanConfigUrl")]
        static string SetPlanConfig(Request request)
        {
            if (!int.TryParse(request["planType"], out var planType)) return Code(400);
            request.Keep("planconfig.json", new JObject { ["planType"] = planType }.ToString());
            return Code(200);
        }

        static JArray Results(Request request) => request.Kept("planresults.json") is string kept ? JArray.Parse(kept) : new JArray();

        /// <summary>The account's plan, each task marked done (code 1) with the score, time and rate kept for it.</summary>
        [Route("GetPlanUrl")]
        static string GetPlan(Request request)
        {
            var text = request.Account == null ? null : request.Content("plans/" + request.Account + ".json");
            if (text == null) return Code(204);
            var plan = JObject.Parse(text);
            var results = Results(request);
            foreach (var day in plan["plan"])
                foreach (var task in day["list"]["plan"])
                {
                    var result = results.LastOrDefault(r => (string)r["uniqueID"] == (string)task["uniqueID"]);
                    if (result == null) continue;
                    task["code"] = 1;
                    task["score"] = (float)result["score"];
                    task["spend_time"] = (int)result["spend_time"];
                    task["prc_date"] = (int)result["prc_date"];
                    task["rate"] = result["rate"];
                }
            return Code(200, plan);
        }

        /// <summary>A task's result, kept with the fields the app posts.</summary>
        [Route("SavePlanUrl")]
        static string SavePlan(Request request)
        {
            if (string.IsNullOrEmpty(request["uniqueID"])) return Code(400);
            var results = Results(request);
            results.Add(new JObject
            {
                ["id"] = request["id"], ["uniqueID"] = request["uniqueID"], ["module"] = request["module"],
                ["book_name"] = request["book_name"], ["book_id"] = request["book_id"], ["unit"] = request["unit"],
                ["grade"] = request["grade"], ["mold"] = request["mold"], ["rate"] = request["rate"] ?? "",
                ["dialogue_index"] = int.TryParse(request["dialogue_index"], out var index) ? index : -1,
                ["prc_date"] = int.TryParse(request["prc_date"], out var date) ? date : 0,
                ["spend_time"] = int.TryParse(request["spend_time"], out var time) ? time : 0,
                ["score"] = float.TryParse(request["score"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var score) ? score : 0,
                ["count"] = int.TryParse(request["count"], out var count) ? count : 0,
            });
            request.Keep("planresults.json", results.ToString());
            return Code(200);
        }

        /// <summary>The review's words: what the app saved last, else none yet.</summary>
        [Route("GetTaskExamUrl")]
        static string GetTaskExam(Request request) =>
            request.Kept("taskexam.json") is string kept ? Code(200, JObject.Parse(kept)) : Code(204);

        [Route("SaveTaskExamUrl")]
        static string SaveTaskExam(Request request)
        {
            if (string.IsNullOrEmpty(request["reviewData"])) return Code(400);
            request.Keep("taskexam.json", JObject.Parse(request["reviewData"]).ToString());
            return Code(200);
        }
    }
}
