// Part of the stand-in for the web services the app names: iFlytek's speech recognition (wss://iat-api.xfyun.cn/v2/iat)
// and speech synthesis (wss://tts-api.xfyun.cn/v2/tts), reached through the setting PROGRAM_WEBSOCKET_REDIRECT, and the
// AI tutor's auto_speak (https://api.example/ai/paper/auto_speak, reached through UNITY_WEB_REDIRECT). They are played
// plainly: recognition listens to the audio frames until the speaker falls silent for vad_eos ms (or says nothing for 5
// s) and answers the text kept beside the recording that was fed (speech/<name>.wav of the data folder, whose samples
// the audio matches, and speech/<name>.txt; nothing where none matches); synthesis answers a 220 Hz tone as long as the
// text (80 ms a character); auto_speak answers a paper of the content (the first of examination/papers, the papers of
// ExaminationScene) when the text asks for a paper, exam or test, with code 201 where there is none, and else
// speaks back what it heard (code 204 with its info).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class SpeechServices
    {
        public static async Task Serve(HttpListenerContext context, string dataFolder, TextWriter log)
        {
            string path = context.Request.Url.AbsolutePath;
            lock (log) log.WriteLine("WS " + path);
            try
            {
                var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                if (path.EndsWith("/iat")) await Recognize(socket, dataFolder, log);
                else if (path.EndsWith("/tts")) await Synthesize(socket, log);
                await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception e) { lock (log) log.WriteLine("WS " + path + " ended: " + e.Message); }
        }

        static async Task<JObject> Receive(WebSocket socket)
        {
            var buffer = new byte[8192];
            using var message = new MemoryStream();
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close) return null;
                message.Write(buffer, 0, result.Count);
            } while (!result.EndOfMessage);
            return JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
        }

        static Task Send(WebSocket socket, JObject message) =>
            socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message.ToString(Newtonsoft.Json.Formatting.None))), WebSocketMessageType.Text, true, CancellationToken.None);

        static async Task Recognize(WebSocket socket, string dataFolder, TextWriter log)
        {
            var pcm = new List<short>();
            int vadEos = 1500, silentSince = -1;
            bool heard = false;
            for (;;)
            {
                var frame = await Receive(socket);
                if (frame == null) return;
                if (frame.SelectToken("business.vad_eos") is JToken eos) vadEos = (int)eos;
                var audio = Convert.FromBase64String((string)frame.SelectToken("data.audio") ?? "");
                for (int i = 0; i + 1 < audio.Length; i += 2) pcm.Add(BitConverter.ToInt16(audio, i));
                // Speech is a 10 ms stretch as loud as speech; the end is vad_eos ms of quiet after it.
                for (int at = Math.Max(0, silentSince < 0 ? pcm.Count - audio.Length / 2 : silentSince); at + 160 <= pcm.Count; at += 160)
                {
                    double sum = 0;
                    for (int i = at; i < at + 160; i++) sum += (pcm[i] / 32768.0) * (pcm[i] / 32768.0);
                    if (Math.Sqrt(sum / 160) > 0.02) { heard = true; silentSince = -1; }
                    else if (silentSince < 0) silentSince = at;
                }
                bool last = (int?)frame.SelectToken("data.status") == 2;
                bool quiet = silentSince >= 0 && pcm.Count - silentSince >= (heard ? vadEos * 16 : 5 * 16000);
                if (last || quiet) break;
            }
            string text = Transcript(pcm, dataFolder);
            lock (log) log.WriteLine("WS iat heard " + pcm.Count / 16 + " ms: " + text);
            await Send(socket, new JObject
            {
                ["code"] = 0, ["message"] = "success", ["sid"] = "iat" + Guid.NewGuid().ToString("N").Substring(0, 8),
                ["data"] = new JObject
                {
                    ["status"] = 2,
                    ["result"] = new JObject
                    {
                        ["sn"] = 1, ["ls"] = true,
                        ["ws"] = new JArray(text.Length == 0 ? new JObject[0] : new[] { new JObject { ["bg"] = 0, ["cw"] = new JArray(new JObject { ["sc"] = 0, ["w"] = text }) } }),
                    },
                },
            });
        }

        /// <summary>The text kept beside the recording (speech/*.wav) whose samples the audio fed matches; "" where none does.</summary>
        static string Transcript(List<short> pcm, string dataFolder)
        {
            var folder = Path.Combine(dataFolder, "speech");
            if (!Directory.Exists(folder) || pcm.Count == 0) return "";
            foreach (var wav in Directory.GetFiles(folder, "*.wav").OrderBy(f => f))
            {
                var samples = Samples(File.ReadAllBytes(wav));
                int n = Math.Min(samples.Length, pcm.Count);
                if (n < 1600 || !samples.Take(n).Any(s => Math.Abs((int)s) > 655)) continue;
                double difference = 0;
                for (int i = 0; i < n; i++) difference += Math.Abs(samples[i] - pcm[i]);
                var txt = Path.ChangeExtension(wav, ".txt");
                if (difference / n < 328 && File.Exists(txt)) return File.ReadAllText(txt).Trim();
            }
            return "";
        }

        static short[] Samples(byte[] a)
        {
            int off = 0, len = a.Length;
            for (int p = 12; a.Length >= 12 && p + 8 <= a.Length;)
            {
                string id = Encoding.ASCII.GetString(a, p, 4);
                int size = BitConverter.ToInt32(a, p + 4);
                if (id == "data") { off = p + 8; len = Math.Min(size, a.Length - off); break; }
                p += 8 + size + (size & 1);
            }
            var s = new short[Math.Max(0, len / 2)];
            for (int i = 0; i < s.Length; i++) s[i] = BitConverter.ToInt16(a, off + 2 * i);
            return s;
        }

        static async Task Synthesize(WebSocket socket, TextWriter log)
        {
            var frame = await Receive(socket);
            if (frame == null) return;
            string text = Encoding.UTF8.GetString(Convert.FromBase64String((string)frame.SelectToken("data.text") ?? ""));
            int samples = text.Length * 16000 * 80 / 1000;
            var pcm = new byte[samples * 2];
            for (int i = 0; i < samples; i++) BitConverter.GetBytes((short)(8000 * Math.Sin(2 * Math.PI * 220 * i / 16000))).CopyTo(pcm, 2 * i);
            lock (log) log.WriteLine("WS tts spoke " + samples / 16 + " ms: " + text);
            await Send(socket, new JObject
            {
                ["code"] = 0, ["message"] = "success", ["sid"] = "tts" + Guid.NewGuid().ToString("N").Substring(0, 8),
                ["data"] = new JObject { ["audio"] = Convert.ToBase64String(pcm), ["status"] = 2, ["ced"] = text.Length.ToString() },
            });
        }

        [Route("ai/paper/auto_speak")]
        static string AutoSpeak(Request request)
        {
            string text = request["text"] ?? "";
            if (System.Text.RegularExpressions.Regex.IsMatch(text, "paper|exam|test|试卷|考试|练习", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var folder = Path.Combine(request.DataFolder, "examination", "papers");
                var paper = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").OrderBy(f => f).FirstOrDefault() : null;
                if (paper == null) return new JObject { ["code"] = 201, ["info"] = "no paper" }.ToString(Newtonsoft.Json.Formatting.None);
                var data = JObject.Parse(File.ReadAllText(paper));
                return new JObject { ["code"] = 200, ["info"] = (string)data["tpName"], ["data"] = data }.ToString(Newtonsoft.Json.Formatting.None);
            }
            return new JObject { ["code"] = 204, ["info"] = "You said: " + text + ". Say \"exam\" and I will give you a paper." }.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
