// Part of the server stand-in (the app server's record reads): the exam report's panes of the subject tests
// (MyExamination's HomeworkPane_TopicCount and HomeworkPane_ScoreStatistics in subject mode), computed from the tests
// the account submitted (subject/exams.json, as SaveSubjectExaminationScoreUrl keeps them) of the subject asked
// (subjectId) within the time asked (b_ts to e_ts): the questions right by knowledge point and by question type.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class ExamRecords
    {
        static string Totals(Request request, Func<LearnRecords.Answer, string> group)
        {
            if (request.Account == null || !int.TryParse(request["subjectId"], out var subject)) return new JObject { ["code"] = 404 }.ToString(Formatting.None);
            long.TryParse(request["b_ts"], out var from);
            long to = long.TryParse(request["e_ts"], out var end) ? end : long.MaxValue;
            var answers = LearnRecords.Answered(request)
                .Where(a => (int?)a.Post["subjectId"] == subject && (long?)a.Post["ts"] >= from && (long?)a.Post["ts"] <= to).ToList();
            JObject Sum(System.Collections.Generic.List<LearnRecords.Answer> list, JObject into)
            {
                int right = list.Count(a => a.Right);
                into["correct_num"] = right;
                into["total_num"] = list.Count;
                into["rate"] = list.Count == 0 ? 0 : 100 * right / list.Count;
                return into;
            }
            var data = Sum(answers, new JObject());
            data["list"] = new JArray(answers.GroupBy(group).Select(g => Sum(g.ToList(), new JObject { ["type"] = g.Key })));
            return new JObject { ["code"] = 200, ["data"] = data }.ToString(Formatting.None);
        }

        /// <summary>The questions right of each knowledge point (its name in the book's tree).</summary>
        [Route("GetSubjectExaminationKnowledgeUrl")]
        static string Knowledge(Request request) => Totals(request, a => (string)a.Point["name"]);

        /// <summary>The questions right of each question type.</summary>
        [Route("GetSubjectExaminationTopicScoreUrl")]
        static string TopicScores(Request request) => Totals(request, a => (string)a.Topic["typeid"]);
    }
}
