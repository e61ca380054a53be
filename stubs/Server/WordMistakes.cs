// Part of the stand-in for the app's own web server: the word mistakes page. The words the app posts as missed
// (wb_addURL, kept in mistakewords.json by Practice.cs, each with the records of its misses) are listed with their
// meanings from the master word list (wb_listURL), most missed first; a paper of the first of them (wb_generate_paperURL)
// is kept for the account with the mistakes papers (examination/mistakes/, read by GetExaminatioMistakesExamURL): the
// app adds a question per word; the words cleared in it are deleted (wb_delURL).
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class WordMistakes
    {
        static string Code(int code, JToken data = null)
        {
            var answer = new JObject { ["code"] = code };
            if (data != null) answer["data"] = data;
            return answer.ToString(Formatting.None);
        }

        static JArray Words(Request request) => request.Kept("mistakewords.json") is string kept ? JArray.Parse(kept) : new JArray();

        /// <summary>The missed words, most missed first.</summary>
        static System.Collections.Generic.List<JObject> Missed(Request request) =>
            Words(request).OfType<JObject>().OrderByDescending(w => (w["records"] as JArray)?.Count ?? 1).ToList();

        [Route("wb_listURL")]
        static string List(Request request)
        {
            if (request.Account == null) return Code(404);
            var master = request.Content("DownloadURL/MasterWordList.json") is string text ? JArray.Parse(text) : new JArray();
            var record = new JArray(Missed(request).Select(w =>
            {
                var senses = master.FirstOrDefault(m => string.Equals((string)m["word"], (string)w["word"], StringComparison.OrdinalIgnoreCase))?["senses"] as JArray ?? new JArray();
                var records = w["records"] as JArray ?? new JArray { new JObject { ["mold"] = w["mold"], ["date"] = 0 } };
                return new JObject
                {
                    ["word"] = w["word"], ["sense"] = senses.Count > 0 ? (string)senses[0] : "", ["sense2"] = senses.Count > 1 ? (string)senses[1] : "",
                    ["sense3"] = senses.Count > 2 ? (string)senses[2] : "", ["counts"] = records.Count,
                    ["records"] = new JArray(records.Select(r => new JObject { ["mold"] = r["mold"].ToString(), ["date"] = r["date"] })),
                };
            }));
            return Code(200, new JObject { ["record"] = record, ["page"] = 0 });
        }

        /// <summary>A paper of the num most missed words, kept as a mistakes paper; the app asks a question of each.</summary>
        [Route("wb_generate_paperURL")]
        static string GeneratePaper(Request request)
        {
            int num = int.TryParse(request["num"], out var n) ? n : 0;
            var words = Missed(request).Take(num).Select(w => (string)w["word"]).ToList();
            if (request.Account == null || words.Count == 0) return Code(201);
            var made = JArray.Parse(request.Kept("examination/mistakes.json") ?? "[]");
            var id = "w" + (made.Count + 1);
            var paper = new JObject
            {
                ["id"] = id, ["did"] = "", ["paperID"] = id, ["author"] = "", ["date"] = DateTime.Now.ToString("yyyy-MM-dd"), ["tpName"] = "生词斩",
                ["totalScore"] = words.Count, ["esTime"] = 0, ["self_score"] = 0, ["self_time"] = "", ["words"] = new JArray(), ["tp"] = new JArray(),
            };
            request.Keep("examination/mistakes/" + id + ".json", paper.ToString());
            made.Add(id);
            request.Keep("examination/mistakes.json", made.ToString());
            return Code(200, new JObject { ["words"] = new JArray(words), ["esTime"] = 0, ["tCounts"] = 0, ["paperID"] = id });
        }

        /// <summary>The words cleared ("a_b_c") leave the list.</summary>
        [Route("wb_delURL")]
        static string Delete(Request request)
        {
            if (string.IsNullOrEmpty(request["word"])) return Code(400);
            var cleared = request["word"].Split('_');
            request.Keep("mistakewords.json", new JArray(Words(request).Where(w => !cleared.Contains((string)w["word"]))).ToString());
            return Code(200);
        }
    }
}
