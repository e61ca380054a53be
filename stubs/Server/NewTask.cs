// Part of the stand-in for the app's own web server: the new AI plan (the word coach). The course a teacher sets for
// an account is content (newtask/<account>.json, NewTaskData's shape) as is the list of courses to choose from
// (newtask/courses.json); whether the account opened the coach (SetCheckCourse) is kept per account, and each task's
// score as SetNewTaskScore keeps it (taskscores.json) is answered again: a task with a score is done,
// a unit's rate follows. Choosing the next course (SetPlanCourseUrl) answers the chosen unit's start test (content:
// newtask/startexam/<courseId>.json, by unit name) and keeps the choice (plancourse.json); its score
// (SetPlanCourseScoreUrl) is kept with it, and from then on the plan is the chosen course from that unit on, its start
// test done with the kept score.
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class NewTask
    {
        static string Code(int code, JToken data = null, string info = null)
        {
            var answer = new JObject { ["code"] = code, ["info"] = info ?? (code == 200 ? "ok" : "no data") };
            if (data != null) answer["data"] = data;
            return answer.ToString(Formatting.None);
        }

        static JObject Scores(Request request) => request.Kept("taskscores.json") is string kept ? JObject.Parse(kept) : new JObject();

        [Route("GetCheckCourse")]
        static string GetCheckCourse(Request request) =>
            Accounts.Find(request, request.Account) == null ? Code(204) :
            Code(200, new JObject { ["openStatus"] = request.Kept("wordcoach.json") == null ? 0 : 1 });

        /// <summary>Opens the coach for the account whose password's md5 the request carries.</summary>
        [Route("SetCheckCourse")]
        static string SetCheckCourse(Request request)
        {
            var record = Accounts.Find(request, request.Account);
            if (record == null || (string)record["password"] != request["password"]) return Code(205);
            request.Keep("wordcoach.json", new JObject { ["open"] = 1 }.ToString());
            return Code(200);
        }

        /// <summary>The account's course with each task's kept score; the units' rates follow the done tasks.</summary>
        static JObject Course(Request request)
        {
            var text = request.Account == null ? null : request.Content("newtask/" + request.Account + ".json");
            if (text == null) return null;
            var course = JObject.Parse(text);
            var scores = Scores(request);
            var chosen = PlanCourse(request);
            if (chosen?["score"] != null)
            {
                // The chosen course: its units from the chosen one on, its start test the one taken.
                var units = (string)course["courseId"] == (string)chosen["courseId"]
                    ? course["units"].SkipWhile(u => (string)u["unitName"] != (string)chosen["unitName"]) : Enumerable.Empty<JToken>();
                course["units"] = new JArray(units);
                course["startTest"] = new JArray(new JObject
                {
                    ["tagName"] = "单词教练", ["moduleId"] = "", ["moduleName"] = "入门测试", ["taskModuleName"] = "入门测试",
                    ["esTime"] = chosen["esTime"], ["index"] = 0, ["taskId"] = chosen["id"], ["studyDate"] = "",
                });
                scores[(string)chosen["id"]] = new JObject { ["score"] = chosen["score"], ["duration"] = chosen["duration"] };
            }
            var tasks = course["startTest"].Concat(course["units"].SelectMany(u => u["task"]));
            foreach (var task in tasks)
            {
                var score = scores[(string)task["taskId"]];
                task["makeStatus"] = score != null;
                task["openStatus"] = true;
                task["score"] = (int?)score?["score"] ?? 0;
                task["duration"] = (int?)score?["duration"] ?? 0;
            }
            foreach (var unit in course["units"])
                unit["completeRate"] = (unit["task"].Count(t => (bool)t["makeStatus"]) * 100 / unit["task"].Count()).ToString();
            return course;
        }

        [Route("GetNewTask")]
        static string GetNewTask(Request request)
        {
            if (request.Kept("wordcoach.json") == null) return Code(207, info: "not opened");
            var course = Course(request);
            return course == null ? Code(204, info: "no course") : Code(200, course);
        }

        /// <summary>The next set: while a unit's tasks are not all done 206; when all are, there is none (201).</summary>
        [Route("GetNextNewTask")]
        static string GetNextNewTask(Request request)
        {
            var course = Course(request);
            if (course == null) return Code(204, info: "no course");
            return course["units"].All(u => (string)u["completeRate"] == "100") ? Code(201) : Code(206);
        }

        /// <summary>The courses to choose the next plan from.</summary>
        [Route("NewTaskResetUrl")]
        static string Reset(Request request) =>
            Code(200, new JObject { ["course"] = request.Content("newtask/courses.json") is string text ? JArray.Parse(text) : new JArray() });
    
        static JObject PlanCourse(Request request) => request.Kept("plancourse.json") is string kept ? JObject.Parse(kept) : null;

        /// <summary>The start test of the chosen course, grade and unit; the choice is kept.</summary>
        [Route("SetPlanCourseUrl")]
        static string SetPlanCourse(Request request)
        {
            var text = request.Account == null || request["courseId"] == null ? null : request.Content("newtask/startexam/" + request["courseId"] + ".json");
            var paper = text == null || request["unitName"] == null ? null : JObject.Parse(text)[request["unitName"]] as JObject;
            if (paper == null) return Code(204, info: "no paper");
            request.Keep("plancourse.json", new JObject
            {
                ["courseId"] = request["courseId"], ["gradeId"] = request["gradeId"], ["unitName"] = request["unitName"],
                ["id"] = paper["id"], ["esTime"] = paper["es_time"],
            }.ToString(Formatting.None));
            return Code(200, paper);
        }

        /// <summary>The chosen course's start test score, kept with the choice.</summary>
        [Route("SetPlanCourseScoreUrl")]
        static string SetPlanCourseScore(Request request)
        {
            var chosen = PlanCourse(request);
            if (chosen == null || (string)chosen["id"] != request["id"] || !float.TryParse(request["score"], out var score)) return Code(204, info: "no such test");
            chosen["score"] = (int)score;
            chosen["duration"] = int.TryParse(request["duration"], out var duration) ? duration : 0;
            chosen["answers"] = request["answers"];
            request.Keep("plancourse.json", chosen.ToString(Formatting.None));
            return Code(200);
        }
    }
}
