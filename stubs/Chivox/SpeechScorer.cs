// Part of the speech-evaluation stand-in (Chivox SDK): scores the audio fed for a request. The reference text is
// split into sentences, words and (spelling-based) phones; the audio is split over the words in proportion to their
// length, and each word scores by how much of its slice held sound. Silence scores low; no fixed answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LitJson;

namespace ChivoxAIEngine
{
    public static class SpeechScorer
    {
        /// <summary>16 kHz mono 16-bit WAV with no samples.</summary>
        public static byte[] EmptyWav()
        {
            using var ms = new MemoryStream();
            using var w = new BinaryWriter(ms);
            w.Write("RIFF".ToCharArray()); w.Write(36); w.Write("WAVE".ToCharArray());
            w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(0);
            w.Flush();
            return ms.ToArray();
        }

        /// <summary>The 16-bit samples of a WAV file (or of raw PCM), scaled to -1..1, with the sample rate.</summary>
        public static float[] Samples(byte[] wav, out int rate)
        {
            rate = 16000;
            int offset = 0, length = wav.Length;
            if (wav.Length >= 12 && wav[0] == 'R' && wav[1] == 'I' && wav[2] == 'F' && wav[3] == 'F')
            {
                int p = 12;
                while (p + 8 <= wav.Length)
                {
                    string id = System.Text.Encoding.ASCII.GetString(wav, p, 4);
                    int size = BitConverter.ToInt32(wav, p + 4);
                    if (id == "fmt ") rate = BitConverter.ToInt32(wav, p + 12);
                    if (id == "data") { offset = p + 8; length = Math.Min(size, wav.Length - offset); break; }
                    p += 8 + size;
                }
            }
            var s = new float[length / 2];
            for (int i = 0; i < s.Length; i++) s[i] = BitConverter.ToInt16(wav, offset + i * 2) / 32768f;
            return s;
        }

        /// <summary>The share (0..1) of 10 ms frames in [from, to) whose loudness is that of speech.</summary>
        static double Voiced(float[] s, int rate, int from, int to)
        {
            int frame = Math.Max(1, rate / 100), frames = 0, voiced = 0;
            for (int f = from; f + frame <= to; f += frame)
            {
                double sum = 0;
                for (int i = f; i < f + frame; i++) sum += s[i] * s[i];
                frames++;
                if (Math.Sqrt(sum / frame) > 0.02) voiced++;
            }
            return frames == 0 ? 0 : (double)voiced / frames;
        }

        static readonly (string spelling, string phone)[] phones =
        {
            ("tch", "ch"), ("th", "th"), ("sh", "sh"), ("ch", "ch"), ("ng", "ng"), ("ph", "f"), ("ck", "k"), ("wh", "w"),
            ("ee", "iy"), ("ea", "iy"), ("oo", "uw"), ("ou", "aw"), ("ow", "ow"), ("ai", "ey"), ("ay", "ey"), ("oi", "oy"), ("oy", "oy"), ("er", "er"), ("ar", "aa"), ("or", "ao"),
            ("a", "ae"), ("e", "eh"), ("i", "ih"), ("o", "oh"), ("u", "ah"), ("y", "y"), ("b", "b"), ("c", "k"), ("d", "d"), ("f", "f"), ("g", "g"), ("h", "hh"),
            ("j", "jh"), ("k", "k"), ("l", "l"), ("m", "m"), ("n", "n"), ("p", "p"), ("q", "k"), ("r", "r"), ("s", "s"), ("t", "t"), ("v", "v"), ("w", "w"), ("x", "k"), ("z", "z")
        };

        /// <summary>The phones of a word, read from its spelling (one phone for each letter group).</summary>
        public static List<string> Phones(string word)
        {
            var list = new List<string>();
            var w = word.ToLowerInvariant();
            for (int i = 0; i < w.Length;)
            {
                var m = phones.FirstOrDefault(p => string.CompareOrdinal(w, i, p.spelling, 0, p.spelling.Length) == 0);
                if (m.spelling == null) { i++; continue; }
                if (list.Count == 0 || list[list.Count - 1] != m.phone) list.Add(m.phone);
                i += m.spelling.Length;
            }
            return list;
        }

        static string RefText(JsonData request)
        {
            if (request == null || !request.IsObject || !request.ContainsKey("refText")) return "";
            var r = request["refText"];
            if (r.IsString) return (string)r;
            if (r.IsObject && r.ContainsKey("lm")) return string.Join(" ", Enumerable.Range(0, r["lm"].Count).Select(i => r["lm"][i].ContainsKey("text") ? r["lm"][i]["text"].ToString() : r["lm"][i].ToString()));
            return r.ToJson();
        }

        /// <summary>The result of an evaluation request ({"request": {...}} or the request itself) for the audio fed.</summary>
        public static string Evaluate(string requestJson, byte[] audio, string recordId)
        {
            JsonData cfg = JsonMapper.ToObject(string.IsNullOrEmpty(requestJson) ? "{}" : requestJson);
            JsonData request = cfg.IsObject && cfg.ContainsKey("request") ? cfg["request"] : cfg;
            string coreType = request.IsObject && request.ContainsKey("coreType") ? request["coreType"].ToString() : "en.sent.score";
            string refText = RefText(request);
            var samples = Samples(audio ?? new byte[0], out int rate);

            var sentences = Regex.Split(refText, @"(?<=[.!?;])\s+").Where(t => Regex.IsMatch(t, @"\w")).ToList();
            if (sentences.Count == 0) sentences.Add(refText);
            var words = sentences.Select(t => Regex.Matches(t, @"[A-Za-z0-9']+").Select(m => m.Value).ToList()).ToList();
            int totalLetters = Math.Max(1, words.Sum(ws => ws.Sum(w => w.Length)));

            int position = 0, letters = 0;
            var details = new JsonData(); details.SetJsonType(JsonType.Array);
            var wordScores = new List<int>();
            var sentenceScores = new List<int>();
            foreach (var (sentence, ws) in sentences.Zip(words))
            {
                var snt = new JsonData(); snt.SetJsonType(JsonType.Array);
                var scores = new List<int>();
                foreach (var w in ws)
                {
                    letters += w.Length;
                    int end = (int)((long)samples.Length * letters / totalLetters);
                    int score = (int)Math.Round(100 * Voiced(samples, rate, position, end));
                    position = end;
                    scores.Add(score);
                    var wd = new JsonData { ["char"] = w, ["text"] = w, ["score"] = score };
                    var ph = new JsonData(); ph.SetJsonType(JsonType.Array);
                    foreach (var p in Phones(w)) ph.Add(new JsonData { ["char"] = p, ["score"] = score });
                    wd["phone"] = ph;
                    snt.Add(wd);
                }
                wordScores.AddRange(scores);
                int sscore = scores.Count == 0 ? 0 : (int)Math.Round(scores.Average());
                sentenceScores.Add(sscore);
                var sd = new JsonData { ["char"] = sentence, ["text"] = sentence, ["score"] = sscore };
                sd["snt_details"] = snt;
                sd["words"] = snt;
                if (coreType == "en.word.score" || coreType.StartsWith("en.sent")) foreach (JsonData wd in snt) details.Add(wd);
                else details.Add(sd);
            }

            int overall = wordScores.Count == 0 ? 0 : (int)Math.Round(wordScores.Average());
            int integrity = wordScores.Count == 0 ? 0 : (int)Math.Round(100.0 * wordScores.Count(s => s >= 30) / wordScores.Count);
            int fluency = (int)Math.Round(100 * Voiced(samples, rate, 0, samples.Length));
            var result = new JsonData
            {
                ["overall"] = overall, ["pron"] = overall, ["accuracy"] = overall, ["integrity"] = integrity,
                ["rec"] = refText, ["conf"] = overall, ["index"] = 0, ["wavetime"] = samples.Length * 1000 / Math.Max(1, rate)
            };
            result["fluency"] = new JsonData { ["overall"] = fluency };
            result["details"] = details;
            var answer = new JsonData { ["recordId"] = recordId, ["refText"] = refText, ["eof"] = 1 };
            answer["params"] = new JsonData(); answer["params"]["request"] = request;
            answer["result"] = result;
            return answer.ToJson();
        }
    }
}
