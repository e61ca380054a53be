// Part of the stand-in for the app's own web server: the new AI plan's unit exams. A unit exam's paper is content
// (newtask/unitexam/<taskId>.json, NewTaskExamObj's shape: name and title, the topics), answered by the task id the app
// asks for. The score the exam screen posts for a task (SetNewTaskUnitExam: score, duration and each topic's answers)
// is kept per account with the other task scores (taskscores.json, the shape of SetNewTaskScore's: {taskId:
// {score, duration}}, here with the posted result too), so the plan's task list (GetNewTask) shows the task done with
// that score.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class NewTaskUnitExams
    {
        static string Code(int code, JToken data = null, string info = null)
        {
            var answer = new JObject { ["code"] = code, ["info"] = info ?? (code == 200 ? "ok" : "no data") };
            if (data != null) answer["data"] = data;
            return answer.ToString(Formatting.None);
        }

        /// <summary>The unit exam's paper of the task asked for; 204 when the task has none.</summary>
        [Route("GetNewTaskUnitExam")]
        static string GetNewTaskUnitExam(Request request)
        {
            var text = request.Account == null || string.IsNullOrEmpty(request["taskId"]) ? null : request.Content("newtask/unitexam/" + request["taskId"] + ".json");
            return text == null ? Code(204, info: "no paper") : Code(200, JObject.Parse(text));
        }

        /// <summary>The task's unit exam score, time and answers, kept as the task's score.</summary>
        [Route("SetNewTaskUnitExam")]
        static string SetNewTaskUnitExam(Request request)
        {
            if (request.Account == null || string.IsNullOrEmpty(request["taskId"]) || !float.TryParse(request["score"], out var score)) return Code(204, info: "no such task");
            var scores = JObject.Parse(request.Kept("taskscores.json") ?? "{}");
            scores[request["taskId"]] = new JObject
            {
                ["score"] = (int)score,
                ["duration"] = int.TryParse(request["duration"], out var duration) ? duration : 0,
                ["result"] = request["result"] is string result ? JToken.Parse(result) : null,
            };
            request.Keep("taskscores.json", scores.ToString(Formatting.None));
            return Code(200);
        }
    }
}
