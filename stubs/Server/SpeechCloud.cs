// Part of the stand-in for the app's web servers: the SingSound speech cloud's scoring paths (api.cloud.ssapi.cn/<coreType>,
// which the app's requests reach through UNITY_WEB_REDIRECT), which the cloud service can't be had for here. A request
// posts the JSON "text" (start.param.request: coreType, refText, lm) and the WAV "audio"; the answer, in the cloud's
// format, is computed by the native stand-in's rules (stubs/Native/standin.cpp): the reference text is split into
// sentences, words and spelling-based phones, the audio is shared out over the words by their length, and each word
// scores by how much of its share held sound (silence scores low).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class SpeechCloud
    {
        [Route("en.word.score")]
        [Route("en.sent.score")]
        [Route("en.pred.score")]
        [Route("en.pcha.score")]
        [Route("en.pqan.score")]
        [Route("en.pict.score")]
        static string Score(Request request)
        {
            var start = JObject.Parse(request["text"] ?? "{}");
            var req = (JObject)(start.SelectToken("start.param.request") ?? new JObject());
            var coreType = (string)req["coreType"] ?? request.Path.TrimStart('/');
            request.Files.TryGetValue("audio", out var wav);
            var pcm = Samples(wav ?? new byte[0], out int rate);
            string reference = (string)req["refText"] ?? "";
            int index = 0;
            if (req["lm"] is JArray lm && lm.Count > 0)
            {
                if (coreType == "en.pcha.score") index = Choose(lm, pcm, rate, out reference);
                else reference = string.Join(" ", lm.Select(i => (string)i["text"]));
            }

            // Sentences end at . ! ? ; and words are runs of letters, digits and apostrophes; a part with no words (the
            // " | " that ends a paragraph's text) is no sentence.
            var sentences = new List<string>();
            var current = "";
            foreach (char c in reference)
            {
                current += c;
                if (".!?;".IndexOf(c) >= 0) { sentences.Add(current); current = ""; }
            }
            sentences.Add(current);
            sentences.RemoveAll(s => !System.Text.RegularExpressions.Regex.IsMatch(s, "[A-Za-z0-9']"));
            var words = sentences.Select(s => System.Text.RegularExpressions.Regex.Matches(s, "[A-Za-z0-9']+").Select(m => m.Value).ToList()).ToList();
            int letters = Math.Max(1, words.Sum(ws => ws.Sum(w => w.Length)));

            bool flat = coreType == "en.word.score" || coreType.StartsWith("en.sent");
            var details = new JArray();
            var scores = new List<int>();
            long pos = 0, done = 0;
            for (int k = 0; k < sentences.Count; k++)
            {
                var items = new JArray();
                var sentenceScores = new List<int>();
                foreach (var w in words[k])
                {
                    done += w.Length;
                    long end = pcm.Length * done / letters;
                    int score = (int)Math.Round(100 * Voiced(pcm, rate, pos, end), MidpointRounding.AwayFromZero);
                    pos = end;
                    sentenceScores.Add(score);
                    scores.Add(score);
                    items.Add(new JObject
                    {
                        ["char"] = w, ["text"] = w, ["score"] = score,
                        ["phone"] = new JArray(Phones(w).Select(p => new JObject { ["char"] = p, ["score"] = score })),
                    });
                }
                int average = sentenceScores.Count == 0 ? 0 : (int)Math.Round(sentenceScores.Average(), MidpointRounding.AwayFromZero);
                if (flat) foreach (var item in items) details.Add(item);
                else details.Add(new JObject { ["char"] = sentences[k], ["text"] = sentences[k], ["score"] = average, ["snt_details"] = items, ["words"] = items.DeepClone() });
            }
            int overall = scores.Count == 0 ? 0 : (int)Math.Round(scores.Average(), MidpointRounding.AwayFromZero);
            int integrity = scores.Count == 0 ? 0 : (int)Math.Round(100.0 * scores.Count(x => x >= 30) / scores.Count, MidpointRounding.AwayFromZero);
            int fluency = (int)Math.Round(100 * Voiced(pcm, rate, 0, pcm.Length), MidpointRounding.AwayFromZero);
            return new JObject
            {
                ["recordId"] = request["request_id"] ?? Guid.NewGuid().ToString("N"),
                ["refText"] = reference,
                ["eof"] = 1,
                ["params"] = new JObject { ["request"] = req },
                ["result"] = new JObject
                {
                    ["overall"] = overall, ["pron"] = overall, ["accuracy"] = overall, ["integrity"] = integrity,
                    ["fluency"] = coreType.StartsWith("en.pred") ? (JToken)fluency : new JObject { ["overall"] = fluency },
                    ["rec"] = reference, ["conf"] = overall, ["index"] = index,
                    ["wavetime"] = pcm.Length * 1000L / (rate > 0 ? rate : 16000),
                    ["details"] = details,
                },
            }.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>The 16-bit samples of a WAV file's data chunk (or raw PCM) and its rate.</summary>
        static short[] Samples(byte[] a, out int rate)
        {
            rate = 16000;
            int off = 0, len = a.Length;
            if (a.Length >= 12 && a[0] == 'R' && a[1] == 'I' && a[2] == 'F' && a[3] == 'F')
            {
                for (int p = 12; p + 8 <= a.Length;)
                {
                    string id = System.Text.Encoding.ASCII.GetString(a, p, 4);
                    int size = BitConverter.ToInt32(a, p + 4);
                    if (id == "fmt ") rate = BitConverter.ToInt32(a, p + 12);
                    if (id == "data") { off = p + 8; len = Math.Min(size, a.Length - off); break; }
                    p += 8 + size + (size & 1);
                }
            }
            var s = new short[Math.Max(0, len / 2)];
            for (int i = 0; i < s.Length; i++) s[i] = BitConverter.ToInt16(a, off + 2 * i);
            return s;
        }

        /// <summary>The share (0..1) of 10 ms frames in [from, to) whose loudness is that of speech.</summary>
        static double Voiced(short[] s, int rate, long from, long to)
        {
            int frame = Math.Max(1, rate / 100), frames = 0, loud = 0;
            for (long f = from; f + frame <= to; f += frame)
            {
                double sum = 0;
                for (long i = f; i < f + frame; i++) { double x = s[i] / 32768.0; sum += x * x; }
                frames++;
                if (Math.Sqrt(sum / frame) > 0.02) loud++;
            }
            return frames > 0 ? (double)loud / frames : 0;
        }

        /// <summary>The answer of a list (lm) whose length is nearest to what the sound could hold (about 12 letters a second), from 1.</summary>
        static int Choose(JArray lm, short[] pcm, int rate, out string text)
        {
            double letters = Voiced(pcm, rate, 0, pcm.Length) * pcm.Length / (rate > 0 ? rate : 16000) * 12;
            int best = 1; double gap = double.MaxValue; text = "";
            for (int k = 0; k < lm.Count; k++)
            {
                string option = (string)lm[k]["text"] ?? (string)lm[k];
                double g = Math.Abs(option.Length - letters);
                if (g < gap) { gap = g; best = k + 1; text = option; }
            }
            return best;
        }

        static readonly string[][] PhoneTable =
        {
            new[] { "tch", "ch" }, new[] { "th", "th" }, new[] { "sh", "sh" }, new[] { "ch", "ch" }, new[] { "ng", "ng" }, new[] { "ph", "f" },
            new[] { "ck", "k" }, new[] { "wh", "w" }, new[] { "ee", "iy" }, new[] { "ea", "iy" }, new[] { "oo", "uw" }, new[] { "ou", "aw" },
            new[] { "ow", "ow" }, new[] { "ai", "ey" }, new[] { "ay", "ey" }, new[] { "oi", "oy" }, new[] { "oy", "oy" }, new[] { "er", "er" },
            new[] { "ar", "aa" }, new[] { "or", "ao" }, new[] { "a", "ae" }, new[] { "e", "eh" }, new[] { "i", "ih" }, new[] { "o", "oh" },
            new[] { "u", "ah" }, new[] { "y", "y" }, new[] { "b", "b" }, new[] { "c", "k" }, new[] { "d", "d" }, new[] { "f", "f" },
            new[] { "g", "g" }, new[] { "h", "hh" }, new[] { "j", "jh" }, new[] { "k", "k" }, new[] { "l", "l" }, new[] { "m", "m" },
            new[] { "n", "n" }, new[] { "p", "p" }, new[] { "q", "k" }, new[] { "r", "r" }, new[] { "s", "s" }, new[] { "t", "t" },
            new[] { "v", "v" }, new[] { "w", "w" }, new[] { "x", "k" }, new[] { "z", "z" },
        };

        /// <summary>The phones of a word, read from its spelling: one phone for each letter group.</summary>
        static List<string> Phones(string word)
        {
            var w = word.ToLowerInvariant();
            var result = new List<string>();
            for (int i = 0; i < w.Length;)
            {
                var entry = PhoneTable.FirstOrDefault(e => string.CompareOrdinal(w, i, e[0], 0, e[0].Length) == 0);
                if (entry == null) { i++; continue; }
                if (result.Count == 0 || result[result.Count - 1] != entry[1]) result.Add(entry[1]);
                i += entry[0].Length;
            }
            return result;
        }
    }
}
