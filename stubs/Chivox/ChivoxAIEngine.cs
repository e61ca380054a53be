// Stand-in for the Chivox speech-evaluation SDK (ChivoxAIEngine), a cloud service that can't be had here: written
// from its callers in src/. The engine takes the request and the audio fed to it and, on Stop, answers through the
// listener with a result in the format the app parses, its values computed by SpeechScorer from the reference text
// and the sound fed for each part of it (silence scores low). Results are delivered on UnityUpdate, as the SDK does.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace ChivoxAIEngine
{
    public class RetValue
    {
        public int ErrID;
        public string Error = "";
        public RetValue() { }
        public RetValue(int errId, string error) { ErrID = errId; Error = error; }
    }

    public class EvalResult
    {
        public string TokenID;
        public string Text;
        public string RecFilePath;
    }

    public interface IEvalResultListener
    {
        void OnEvalResult(string tokenID, EvalResult result);
        void OnBinResult(string tokenID, EvalResult result);
        void OnError(string tokenID, EvalResult result);
        void OnOther(string tokenID, EvalResult result);
        void OnSoundIntensity(string tokenID, EvalResult result);
        void OnVad(string tokenID, EvalResult result);
    }

    public abstract class AudioSrc
    {
        /// <summary>The app feeds the audio itself.</summary>
        public class OuterFeed : AudioSrc { }
        /// <summary>The SDK records from the microphone; there is none here, so nothing is heard.</summary>
        public class InnerRecorder : AudioSrc { public ChivoxMedia.RecordParam recordParam; }
    }

    public static class ChivoxMedia
    {
        public class RecordParam
        {
            public int Duration;
            public string SaveFile;
        }
    }

    public static class AIEngineUtility
    {
        /// <summary>Copies a file of StreamingAssets to persistentDataPath and gives its path there.</summary>
        public static string CopyStreamingAssets(string name)
        {
            var from = Path.Combine(Application.streamingAssetsPath, name);
            var to = Path.Combine(Application.persistentDataPath, name);
            if (File.Exists(from)) File.Copy(from, to, true);
            return to;
        }
    }

    public class Engine
    {
        static readonly List<Engine> engines = new List<Engine>();
        readonly Queue<Action> pending = new Queue<Action>();
        readonly MemoryStream audio = new MemoryStream();
        JsonData request;
        IEvalResultListener listener;
        AudioSrc source;
        string token;
        bool started;
        int nextToken = 1;

        public JsonData Config { get; private set; }

        public static void Create(JsonData cfg, Action<Engine> onSuccess, Action<RetValue> onFail)
        {
            var engine = new Engine { Config = cfg };
            engines.Add(engine);
            onSuccess?.Invoke(engine);
        }

        public RetValue Start(AudioSrc src, out string tokenID, JsonData cfg, IEvalResultListener listener)
        {
            tokenID = token = DateTime.Now.ToString("yyyyMMddHHmmss") + (nextToken++).ToString("D4");
            if (started) return new RetValue(40001, "engine busy");
            request = cfg;
            this.listener = listener;
            source = src;
            audio.SetLength(0);
            started = true;
            return new RetValue();
        }

        public RetValue Feed(byte[] data, int size)
        {
            if (!started) return new RetValue(40002, "not started");
            audio.Write(data, 0, Math.Min(size, data.Length));
            return new RetValue();
        }

        /// <summary>Scores what was fed and queues the result for the next UnityUpdate.</summary>
        public RetValue Stop()
        {
            if (!started) return new RetValue(40002, "not started");
            started = false;
            var wav = audio.ToArray();
            string recPath = null;
            if (source is AudioSrc.InnerRecorder rec && rec.recordParam?.SaveFile != null)
            {
                recPath = rec.recordParam.SaveFile;
                File.WriteAllBytes(recPath, wav.Length > 0 ? wav : SpeechScorer.EmptyWav());
            }
            var text = SpeechScorer.Evaluate(request?.ToJson() ?? "{}", wav, token);
            var result = new EvalResult { TokenID = token, Text = text, RecFilePath = recPath };
            var target = listener;
            var tk = token;
            lock (pending) pending.Enqueue(() => target?.OnEvalResult(tk, result));
            return new RetValue();
        }

        public RetValue Cancel() { started = false; audio.SetLength(0); return new RetValue(); }
        public void Destroy() { Cancel(); engines.Remove(this); }

        /// <summary>Delivers the queued results to their listeners.</summary>
        public void UnityUpdate()
        {
            for (;;)
            {
                Action a;
                lock (pending) { if (pending.Count == 0) return; a = pending.Dequeue(); }
                a();
            }
        }
        public static void StaticUnityUpdate() { foreach (var e in engines.ToArray()) e.UnityUpdate(); }
    }
}
