// Part of the stand-in for the app's own web server: the essays. The topics are content (essay/topics.json). The essay
// scoring service of the speech cloud (essay/score, reached through the redirect of other hosts) scores the text it is
// sent: its length against the topic's, its sentences, and its spelling against the master word list
// (essay/wordlist.txt); each scored essay is kept for its user (accounts/<account>/essays.json), and the records,
// a kept essay and a new topic are read from there. The iFlytek OCR is a plain stand-in: the image it is sent is
// found among the images of ocr/, and the text beside it (same name, .txt) is answered, word by word.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Essays
    {
        static string Answer(int code, JToken data = null)
        {
            var answer = new JObject { ["code"] = code };
            if (data != null) answer["data"] = data;
            return answer.ToString(Formatting.None);
        }

        static JArray Topics(Request request) => request.Content("essay/topics.json") is string text ? JArray.Parse(text) : new JArray();

        static JArray Kept(Request request) => request.Kept("essays.json") is string text ? JArray.Parse(text) : new JArray();

        /// <summary>The account's scored essays, the latest first.</summary>
        [Route("GetEssayRecordListUrl")]
        static string RecordList(Request request)
        {
            if (request.Account == null) return Answer(404);
            var rows = Kept(request).Reverse().Select(e => new JObject
            {
                ["id"] = e["id"], ["titleid"] = e["titleid"], ["tpName"] = e["tpName"], ["score"] = e["score"],
                ["spendTime"] = e["spendTime"], ["date"] = e["date"],
            });
            return Answer(200, new JArray(rows));
        }

        /// <summary>The topic of the account's essays to come: the first of the topics.</summary>
        [Route("GetEssayTitleUrl")]
        static string Title(Request request) => Topics(request).FirstOrDefault() is JToken topic ? Answer(200, topic) : Answer(201);

        /// <summary>A new topic after the one written (titleid): the next of the topics, round.</summary>
        [Route("GetEssayRecordTitleUrl")]
        static string NewTitle(Request request)
        {
            var topics = Topics(request);
            if (topics.Count == 0 || !int.TryParse(request["titleid"], out var titleId)) return Answer(201);
            int at = topics.ToList().FindIndex(t => (int)t["topicID"] == titleId);
            return Answer(200, topics[(at + 1) % topics.Count]);
        }

        /// <summary>A kept essay (id): its topic with the essay written and its score, for review.</summary>
        [Route("GetEssayRecordUrl")]
        static string Record(Request request)
        {
            var essay = Kept(request).FirstOrDefault(e => (string)e["id"] == request["id"]);
            var topic = essay == null ? null : Topics(request).FirstOrDefault(t => (int)t["topicID"] == (int)essay["titleid"]);
            if (topic == null) return Answer(404);
            topic["single"]["userAnswers"] = new JArray(essay["text"]);
            topic["userEssayAnswers"] = essay["response"];
            return Answer(200, topic);
        }

        static HashSet<string> WordList(Request request) => new HashSet<string>(
            (request.Content("essay/wordlist.txt") ?? "").Split(new[] { '\n', '\r', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(w => w.ToLowerInvariant()));

        static JObject Part(int score, string criteria) => new JObject { ["score"] = score, ["criteria"] = criteria };

        /// <summary>
        /// Scores an essay (each part out of 10, the total out of 100): lexicon is the share of words spelt as the
        /// master word list has them; readability the sentences of 5 to 25 words among all; topic how near the length
        /// comes to the topic's number of words; grammar the sentences that begin with a capital and end with a stop;
        /// origin (content) the variety of the words. Each misspelt word is a detail of its sentence.
        /// </summary>
        internal static JObject Score(string text, int words, HashSet<string> list)
        {
            var sentences = Regex.Matches(text ?? "", @"[^.!?]*[A-Za-z][^.!?]*[.!?]?").Select(m => m.Value.Trim()).Where(s => s.Length > 0).ToList();
            var all = Regex.Matches(text ?? "", @"[A-Za-z]+(?:'[A-Za-z]+)?").Select(m => m.Value).ToList();
            if (all.Count == 0)
                return new JObject
                {
                    ["grammar_score"] = 0, ["lexicon_score"] = 0, ["origin_score"] = 0, ["readability_score"] = 0, ["topic_score"] = 0,
                    ["total_score"] = 0, ["comment"] = "没有可评分的英文内容。", ["details"] = new JArray(),
                    ["grammar"] = Part(0, ""), ["lexicon"] = Part(0, ""), ["origin"] = Part(0, ""), ["readability"] = Part(0, ""), ["topic"] = Part(0, ""), ["total"] = Part(0, ""),
                };
            bool Known(string w) => list.Contains(w.ToLowerInvariant()) || list.Contains(Regex.Replace(w.ToLowerInvariant(), "'s$|s$|es$", ""));
            var misspelt = all.Where(w => !Known(w)).ToList();
            int lexicon = (int)Math.Round(10.0 * (all.Count - misspelt.Count) / all.Count);
            int readability = (int)Math.Round(10.0 * sentences.Count(s => { int n = Regex.Matches(s, "[A-Za-z]+").Count; return n >= 5 && n <= 25; }) / sentences.Count);
            int topic = (int)Math.Round(10.0 * Math.Min(all.Count, words) / Math.Max(1, words));
            int grammar = (int)Math.Round(10.0 * sentences.Count(s => char.IsUpper(s[0]) && ".!?".Contains(s[s.Length - 1])) / sentences.Count);
            int origin = (int)Math.Round(10.0 * all.Select(w => w.ToLowerInvariant()).Distinct().Count() / all.Count);
            int total = (lexicon + readability + topic + grammar + origin) * 2;
            var details = new JArray(sentences.Select(s =>
            {
                var errors = Regex.Matches(s, @"[A-Za-z]+(?:'[A-Za-z]+)?").Select(m => m.Value).Where(w => !Known(w))
                    .Select(w => new JObject { ["src_word"] = w, ["tgt_word"] = "", ["error_type"] = "spelling", ["knowledge"] = new JObject { ["name"] = "拼写", ["cause"] = "词表中没有 " + w, ["desc"] = "" } });
                return new JObject { ["origin"] = s, ["correct"] = s, ["errors"] = new JArray(errors) };
            }));
            string comment = misspelt.Count == 0 ? "拼写全部正确。" : "请检查拼写：" + string.Join(", ", misspelt.Distinct());
            if (all.Count < words) comment += " 字数不足 " + words + " 词。";
            return new JObject
            {
                ["grammar_score"] = grammar, ["lexicon_score"] = lexicon, ["origin_score"] = origin, ["readability_score"] = readability,
                ["topic_score"] = topic, ["total_score"] = total, ["comment"] = comment, ["details"] = details,
                ["grammar"] = Part(grammar, "句首大写、句末标点"), ["lexicon"] = Part(lexicon, "拼写"), ["origin"] = Part(origin, "用词丰富"),
                ["readability"] = Part(readability, "句子长度"), ["topic"] = Part(topic, "字数"), ["total"] = Part(total, "总分"),
            };
        }

        /// <summary>The essay scoring of the speech cloud: the essay is scored, kept for its user and answered.</summary>
        [Route("essay/score")]
        static string EssayScore(Request request)
        {
            var topic = Topics(request).FirstOrDefault(t => (string)t["topicID"] == request["topic_id"]);
            if (request.Account == null || topic == null) return new JObject { ["code"] = 400, ["msg"] = "no such topic" }.ToString(Formatting.None);
            var response = Score(request["text"], (int?)topic["words"] ?? 80, WordList(request));
            var essays = Kept(request);
            int.TryParse(request["spend_time"], out var spent);
            essays.Add(new JObject
            {
                ["id"] = (essays.Count + 1).ToString(), ["titleid"] = topic["topicID"], ["tpName"] = topic["tpName"],
                ["score"] = response["total_score"], ["spendTime"] = spent, ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                ["text"] = request["text"], ["response"] = response,
            });
            request.Keep("essays.json", essays.ToString());
            return new JObject { ["code"] = 200, ["data"] = response }.ToString(Formatting.None);
        }

        /// <summary>
        /// The OCR of handwriting: the image (base64) is looked up among the images of ocr/ by its bytes, and the text
        /// beside it answered as lines of words (punctuation a word of its own); an unknown image is not recognised.
        /// </summary>
        [Route("v1/service/v1/ocr/handwriting")]
        static string Handwriting(Request request)
        {
            byte[] image;
            try { image = Convert.FromBase64String(request["image"] ?? ""); } catch (FormatException) { image = new byte[0]; }
            var folder = Path.Combine(request.DataFolder, "ocr");
            var match = Directory.Exists(folder) ? Directory.GetFiles(folder).Where(f => !f.EndsWith(".txt"))
                .FirstOrDefault(f => File.ReadAllBytes(f).AsSpan().SequenceEqual(image)) : null;
            var textFile = match == null ? null : Path.ChangeExtension(match, ".txt");
            if (image.Length == 0 || textFile == null || !File.Exists(textFile)) return new JObject { ["code"] = "10163", ["desc"] = "not recognised" }.ToString(Formatting.None);
            var lines = File.ReadAllLines(textFile).Where(l => l.Trim().Length > 0).Select(l => new JObject
            {
                ["confidence"] = 1,
                ["word"] = new JArray(Regex.Matches(l, @"[A-Za-z0-9']+|[^\sA-Za-z0-9']").Select(m => new JObject { ["content"] = m.Value })),
            });
            var data = new JObject { ["block"] = new JArray { new JObject { ["type"] = "text", ["line"] = new JArray(lines) } } };
            return new JObject { ["code"] = "0", ["data"] = data, ["desc"] = "success" }.ToString(Formatting.None);
        }
    }
}
