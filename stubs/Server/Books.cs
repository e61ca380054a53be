// Part of the stand-in for the app's own web server: the books, courses and units pages. The bookshelf the app posts
// (SetBookShelfUrl) is kept per account and read back in the plan-course answer (GetPlanCourseUrl), whose course list
// is content (the file of that path); the grades and types chosen for cloze, reading and essay exams are kept and read
// back by their grade-list reads, whose grade lists are content; the basic-book exam scores are kept and each unit's
// accuracy answered from them; the task time of the cyclopedia is kept. A course's sections and a section's papers
// and videos are content, by the id asked for.
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Books
    {
        static string Ok(JToken data = null)
        {
            var answer = new JObject { ["code"] = 200, ["info"] = "ok" };
            if (data != null) answer["data"] = data;
            return answer.ToString(Formatting.None);
        }

        /// <summary>The kept bookshelf: the list of {gradeType, name} the app last posted.</summary>
        [Route("SetBookShelfUrl")]
        static string SetBookShelf(Request request)
        {
            if (request.Account == null || request["books"] == null) return null;
            var shelf = JObject.Parse(request["books"])["data"] as JArray ?? new JArray();
            request.Keep("bookshelf.json", shelf.ToString(Formatting.None));
            return Ok();
        }

        /// <summary>The plan's courses (content) with the account's kept bookshelf.</summary>
        [Route("GetPlanCourseUrl")]
        static string GetPlanCourse(Request request)
        {
            var answer = JObject.Parse(request.Content("GetPlanCourseUrl"));
            var kept = request.Kept("bookshelf.json");
            if (kept != null) answer["data"]["bookshelf"] = JArray.Parse(kept);
            return answer.ToString(Formatting.None);
        }
    
        /// <summary>The grade (and, for reading and essays, the question types) chosen for an exam kind, kept per account.</summary>
        static string SaveGrade(Request request, string kind)
        {
            if (request.Account == null || request["gradeId"] == null) return null;
            request.Keep(kind + "grade.json", new JObject { ["gradeId"] = request["gradeId"], ["titleType"] = request["titleType"] ?? "" }.ToString(Formatting.None));
            return Ok();
        }

        [Route("SaveClozeGardeUrl")] static string SaveClozeGrade(Request request) => SaveGrade(request, "cloze");
        [Route("SaveReadCQGardeUrl")] static string SaveReadCQGrade(Request request) => SaveGrade(request, "readcq");
        [Route("SaveEssayGardeListUrl")] static string SaveEssayGrade(Request request) => SaveGrade(request, "essay");

        /// <summary>The grade list and question types (content, the file of the path), the kept choice selected.</summary>
        static string GradeList(Request request, string path, string kind)
        {
            var answer = JObject.Parse(request.Content(path));
            var kept = request.Kept(kind + "grade.json");
            if (kept == null) return answer.ToString(Formatting.None);
            var chosen = JObject.Parse(kept);
            foreach (var grade in answer["data"].SelectMany(phase => phase["list"]))
                grade["select"] = (string)grade["id"] == (string)chosen["gradeId"] ? 1 : 0;
            var types = ((string)chosen["titleType"]).Split('_');
            if (kind != "cloze")
                foreach (var type in answer["type"])
                    type["select"] = types.Contains((string)type["typeSubID"]) ? 1 : 0;
            return answer.ToString(Formatting.None);
        }

        [Route("GetClozeGardeListUrl")] static string GetClozeGrades(Request request) => GradeList(request, "GetClozeGardeListUrl", "cloze");
        [Route("GetReadCQGardeListUrl")] static string GetReadCQGrades(Request request) => GradeList(request, "GetReadCQGardeListUrl", "readcq");
        [Route("GetEssayGardeListUrl")] static string GetEssayGrades(Request request) => GradeList(request, "GetEssayGardeListUrl", "essay");
    
        /// <summary>A course's sections (content: CourseSection/<cid>.json); a 404 for a course without them.</summary>
        [Route("GetCourseSectionURL")]
        static string GetCourseSection(Request request) => int.TryParse(request["cid"], out var cid) ? request.Content("CourseSection/" + cid + ".json") : null;

        /// <summary>A section's papers and videos (content: CourseDesc/<sid>.json).</summary>
        [Route("GetCourseDescURL")]
        static string GetCourseDesc(Request request) => int.TryParse(request["sid"], out var sid) ? request.Content("CourseDesc/" + sid + ".json") : null;
    
        /// <summary>A task's score and time, kept per task id (taskscores.json: {taskId: {score, duration}}).</summary>
        [Route("SetNewTaskScore")]
        static string SetNewTaskScore(Request request)
        {
            if (request.Account == null || request["taskId"] == null) return null;
            var scores = JObject.Parse(request.Kept("taskscores.json") ?? "{}");
            scores[request["taskId"]] = new JObject { ["score"] = int.Parse(request["score"]), ["duration"] = int.Parse(request["duration"]) };
            request.Keep("taskscores.json", scores.ToString(Formatting.None));
            return Ok();
        }
    
        static string BasicUnit(Request request) => request["vid"] + "_" + request["gid"] + "_" + request["unit"];

        /// <summary>A basic-book unit's exam score by part (2 the key points, 3 the unit test), kept per unit.</summary>
        [Route("SaveBasicBookExamScoreUrl")]
        static string SaveBasicBookExamScore(Request request)
        {
            if (request.Account == null || !int.TryParse(request["part"], out var part) || !float.TryParse(request["score"], out var score)) return null;
            var scores = JObject.Parse(request.Kept("basicbookscores.json") ?? "{}");
            var unit = scores[BasicUnit(request)] as JObject ?? new JObject();
            unit["part" + part + "Score"] = (int)System.Math.Round(score);
            scores[BasicUnit(request)] = unit;
            request.Keep("basicbookscores.json", scores.ToString(Formatting.None));
            return Ok();
        }

        /// <summary>A basic-book unit's kept scores; -1 for a part not yet taken.</summary>
        [Route("GetBasicBookUnitScoreUrl")]
        static string GetBasicBookUnitScore(Request request)
        {
            if (request.Account == null) return null;
            var unit = JObject.Parse(request.Kept("basicbookscores.json") ?? "{}")[BasicUnit(request)];
            return Ok(new JObject { ["part2Score"] = unit?["part2Score"] ?? -1, ["part3Score"] = unit?["part3Score"] ?? -1 });
        }
    }
}
