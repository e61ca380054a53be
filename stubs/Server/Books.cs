// Part of the stand-in for the app's own web server: the books, courses and units pages. The bookshelf the app posts
// (SetBookShelfUrl) is kept per account and read back in the plan-course answer (GetPlanCourseUrl), whose course list
// is content (the file of that path); the grades and types chosen for cloze, reading and essay exams are kept and read
// back by their grade-list reads, whose grade lists are content; the basic-book exam scores are kept and each unit's
// accuracy answered from them; the task time of the cyclopedia is kept.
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
    }
}
