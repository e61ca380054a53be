// Stand-in for the Chivox speech-evaluation SDK (ChivoxAIEngine), a cloud service that can't be had here: written
// from its callers in src/. Like the SDK, it is a wrapper over the native engine, here the native stand-in
// (stubs/Native, "aienginecloud"), which scores the audio fed against the request. Results reach the listener on
// UnityUpdate, as the SDK delivers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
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
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int Callback(IntPtr usrdata, [MarshalAs(UnmanagedType.LPStr)] string id, int type, IntPtr message, int size);
        [DllImport("aienginecloud")] static extern IntPtr aiengine_new(string cfg);
        [DllImport("aienginecloud")] static extern int aiengine_delete(IntPtr engine);
        [DllImport("aienginecloud")] static extern int aiengine_start(IntPtr engine, string param, byte[] id, Callback callback, IntPtr usrdata);
        [DllImport("aienginecloud")] static extern int aiengine_feed(IntPtr engine, byte[] data, int size);
        [DllImport("aienginecloud")] static extern int aiengine_stop(IntPtr engine);
        [DllImport("aienginecloud")] static extern int aiengine_cancel(IntPtr engine);

        static readonly List<Engine> engines = new List<Engine>();
        static readonly Callback callback = OnNative;
        readonly Queue<Action> pending = new Queue<Action>();
        IntPtr handle;
        GCHandle self;
        IEvalResultListener listener;
        AudioSrc source;
        string token;

        public JsonData Config { get; private set; }

        public static void Create(JsonData cfg, Action<Engine> onSuccess, Action<RetValue> onFail)
        {
            var engine = new Engine { Config = cfg };
            engine.handle = aiengine_new(cfg.ToJson());
            if (engine.handle == IntPtr.Zero) { onFail?.Invoke(new RetValue(50001, "engine not created")); return; }
            engine.self = GCHandle.Alloc(engine);
            engines.Add(engine);
            onSuccess?.Invoke(engine);
        }

        static int OnNative(IntPtr usrdata, string id, int type, IntPtr message, int size)
        {
            var engine = (Engine)GCHandle.FromIntPtr(usrdata).Target;
            var bytes = new byte[Math.Max(0, size - 1)];
            Marshal.Copy(message, bytes, 0, bytes.Length);
            var result = new EvalResult { TokenID = id, Text = System.Text.Encoding.UTF8.GetString(bytes) };
            if (engine.source is AudioSrc.InnerRecorder rec) result.RecFilePath = rec.recordParam?.SaveFile;
            var target = engine.listener;
            // In this stub every native message goes to OnEvalResult and the type argument is
            // ignored, so OnError, OnBinResult, OnVad and the other listener methods are never
            // called from here, whereas the SDK passes errors and the other kinds of message to
            // those methods.
            lock (engine.pending) engine.pending.Enqueue(() => target?.OnEvalResult(id, result));
            return 0;
        }

        public RetValue Start(AudioSrc src, out string tokenID, JsonData cfg, IEvalResultListener listener)
        {
            var id = new byte[64];
            this.listener = listener;
            source = src;
            int ret = aiengine_start(handle, cfg?.ToJson() ?? "{}", id, callback, GCHandle.ToIntPtr(self));
            tokenID = token = System.Text.Encoding.ASCII.GetString(id).TrimEnd('\0');
            return new RetValue(ret, ret == 0 ? "" : "start failed");
        }

        public RetValue Feed(byte[] data, int size)
        {
            int ret = aiengine_feed(handle, data, Math.Min(size, data.Length));
            return new RetValue(ret, ret == 0 ? "" : "not started");
        }

        /// <summary>Ends the audio: the engine scores it, and the result waits for the next UnityUpdate.</summary>
        public RetValue Stop()
        {
            if (source is AudioSrc.InnerRecorder rec && rec.recordParam?.SaveFile != null)
                File.WriteAllBytes(rec.recordParam.SaveFile, EmptyWav());
            int ret = aiengine_stop(handle);
            return new RetValue(ret, ret == 0 ? "" : "not started");
        }

        public RetValue Cancel() => new RetValue(aiengine_cancel(handle), "");
        public void Destroy()
        {
            if (handle == IntPtr.Zero) return;
            aiengine_delete(handle);
            handle = IntPtr.Zero;
            engines.Remove(this);
            self.Free();
        }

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

        /// <summary>The recording of the inner recorder: there is no microphone here, so no samples.</summary>
        static byte[] EmptyWav()
        {
            using var ms = new MemoryStream();
            using var w = new BinaryWriter(ms);
            w.Write("RIFF".ToCharArray()); w.Write(36); w.Write("WAVE".ToCharArray());
            w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(0);
            w.Flush();
            return ms.ToArray();
        }
    }
}
