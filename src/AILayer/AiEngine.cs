/*
 * Wraps a native speech-evaluation engine through P/Invoke. The constructor builds a JSON config
 * and creates one engine handle. Run builds a request JSON for the chosen RecordType and starts a
 * session. Feed passes audio bytes, Stop ends the session and DeleteEngine releases the handle.
 * Results arrive asynchronously through callback, which decodes JSON messages and forwards them to
 * CoreEngine.Get.startEngineCallback.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;

namespace AILayer
{
    public class AiEngine
    {

        [DllImport("aienginecloud")]
        public static extern IntPtr aiengine_new(string cfg);

        [DllImport("aienginecloud")]
        public static extern int aiengine_delete(IntPtr engine);

        /// <summary>
        /// The id arrives as an ANSI C string. SizeParamIndex = 4 makes the marshaller copy exactly
        /// size bytes into message, so message.Length equals size.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int aiengine_callback(IntPtr usrdata, [MarshalAs(UnmanagedType.LPStr)] String id, int type, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1,
               SizeParamIndex = 4)] byte[] message, int size);

        /// <summary>
        /// The id argument is a caller-supplied byte buffer, 64 bytes in Run. The engine hands
        /// usrdata back unchanged as the first argument of each callback.
        /// </summary>
        [DllImport("aienginecloud")]
        public static extern int aiengine_start(IntPtr engine, string param, byte[] id, [MarshalAs(UnmanagedType.FunctionPtr)]aiengine_callback callback, IntPtr usrdata);

        [DllImport("aienginecloud")]
        public static extern int aiengine_feed(IntPtr engine, byte[] data, int size);
        [DllImport("aienginecloud")]
        public static extern int aiengine_stop(IntPtr engine);

        [DllImport("aienginecloud")]
        public static extern int aiengine_cancel(IntPtr engine);

        [DllImport("aienginecloud")]
        public static extern int aiengine_opt(IntPtr engine, int opt, byte[] data, int size);

        [DllImport("aienginecloud")]
        public static extern int aiengine_get_device_id(byte[] device_id);

        /// <summary>
        /// Handles only type 1 (JSON) messages and returns 0 for every message. The last byte is
        /// left out of the decode, so a size-10 message yields text from 9 bytes. A size of 0 would
        /// give a count of -1, which GetString rejects with an exception.
        /// </summary>
        private int callback(IntPtr usrdata, string record_id, int type, byte[] message, int size)
        {
             Debug.Log("callback");
            if (type == AIENGINE_MESSAGE_TYPE_JSON)
            {
                GCHandle gch = GCHandle.FromIntPtr(usrdata);
                string str_usrdata = (string)gch.Target;
                string value = Encoding.UTF8.GetString(message, 0, message.Length-1);
                Debug.Log(value);
                CoreEngine.Get.startEngineCallback(value);
            }
            return 0;
        }
        private static readonly int AIENGINE_MESSAGE_TYPE_JSON = 1;
        private static readonly int AIENGINE_OPT_GET_VERSION = 1;

       public bool recording = true;
        /// <summary>
        /// These keys are read only when the constructor builds the config, so changing them
        /// affects only engines created afterwards.
        /// </summary>
        public static string appKey = "YOUR_APP_KEY";
        public static string secretKey = "YOUR_SECRET_KEY";

        /// <summary>
        /// Run in this class handles WORD, SENTENCE, LIMITED and PARAGRAPH. IPA, SQA and TB reach
        /// its default branch and throw.
        /// </summary>
        public enum RecordType
        {
            WORD,           //单词
            SENTENCE,        //句子
            LIMITED,         //限定短文
            PARAGRAPH,       //段落/篇章
            IPA,             //国际音标
            SQA,            //情景问答
            TB              //踩图说话
        }

        /// <summary>
        /// Static, so all instances share one delegate and each constructor replaces it. The field
        /// keeps the delegate referenced while native code holds a pointer to it.
        /// </summary>
        static aiengine_callback _callback;

        public AiEngine()
        {
            _callback = new aiengine_callback(callback);
            
            // Points the engine at a provision file under StreamingAssets and writes profiling
            // output to AI/log.txt under persistentDataPath.
            string cloudCfg = "{\"appKey\":\"" + appKey +"\",\"secretKey\": \"" + secretKey + "\", \"provision\": \""+ Application.streamingAssetsPath + "/aienginecloud.provision\","+"" +
                "  \"prof\":{\"enable\":1, \"output\":\"" + Application.persistentDataPath + "/AI/log.txt\" },"+
                " \"cloud\": {\"server\": \"ws://cloud.chivox.com:8080\"}}}";
            Debug.Log(cloudCfg);
            if (m_engine == IntPtr.Zero)
            {
                m_engine = aiengine_new(cloudCfg);
                Debug.Log(m_engine);
            }
        }

        /// <summary>
        /// Every request declares wav audio at 16 kHz, mono, 2-byte samples, so bytes given to Feed
        /// must match that format. Only WORD adds the vad block.
        /// </summary>
        public void Run(string inputText, RecordType recordType)
        {
            string param;
            string coreProvideType="cloud";
           
            switch (recordType)
            {
                case RecordType.WORD:
                    param = "{\"coreProvideType\": \"" + coreProvideType + "\", \"app\": {\"userId\": \"sample_user\"}, \"audio\": {\"audioType\": \"wav\",\"sampleRate\": 16000,\"channel\": 1,\"sampleBytes\": 2}, \"request\": {\"coreType\": \"en.word.score\",\"rank\":100, \"refText\": \"" + inputText + "\"},\"vad\":{\"vadEnable\":1}}";
                    break;
                case RecordType.SENTENCE:
                    param = "{\"coreProvideType\": \"" + coreProvideType + "\", \"app\": {\"userId\": \"sample_user\"}, \"audio\": {\"audioType\": \"wav\",\"sampleRate\": 16000,\"channel\": 1,\"sampleBytes\": 2}, \"request\": {\"coreType\": \"en.sent.score\",\"rank\":100,\"precision\":0.5, \"refText\": \"" + inputText + "\",\"attachAudioUrl\":1,\"result\":{\"details\":{\"raw\":1,\"sym\":1}}}}";
                    break;
                case RecordType.LIMITED:
                    param = "{\"coreProvideType\": \"" + coreProvideType + "\", \"app\": {\"userId\": \"sample_user\"}, \"audio\": {\"audioType\": \"wav\",\"sampleRate\": 16000,\"channel\": 1,\"sampleBytes\": 2}, \"request\": {\"coreType\": \"en.sent.rec\", \"res\":\"eng.rec.g4\", \"refText\": \"" + inputText + "\"}}";
                    break;
                case RecordType.PARAGRAPH:
                    param = "{\"coreProvideType\": \"" + coreProvideType + "\", \"app\": {\"userId\": \"sample_user\"}, \"audio\": {\"audioType\": \"wav\",\"sampleRate\": 16000,\"channel\": 1,\"sampleBytes\": 2}, \"request\": {\"coreType\": \"en.pred.exam\",\"rank\":100,\"precision\":0.5,\"client_params\": {\"ext_word_details\": 1,\"ext_phn_details\":1,\"ext_subitem_rank4\": 0}, \"refText\":{\"lm\":\"" + inputText + "\"}}}";
                    break;
                default:
                    throw new System.Exception("Unsupported RecordType");
            }
            string usrdata = "this-is-usrdata";
            byte[] id = new byte[64];
            byte[] b_usrdata = new byte[64];
            byte[] version = new byte[64];
            byte[] buff = new byte[4096];
            int ret = aiengine_opt(IntPtr.Zero, AIENGINE_OPT_GET_VERSION, version, version.Length);
           
            // GCHandle.Alloc turns usrdata into a pointer that callback resolves with
            // GCHandle.FromIntPtr. The start result code is logged together with param.
            Debug.Log(("" + (aiengine_start(m_engine, param, id, _callback, GCHandle.ToIntPtr(GCHandle.Alloc(usrdata)))) + param));
        }
        public void Stop()
        {
            aiengine_stop(m_engine);
           
        }

        public void DeleteEngine()
        {
            int value = -1;
            if (m_engine != IntPtr.Zero)
            {
                value = aiengine_delete(m_engine);
            }
            Debug.Log(value);
        }
        public void Feed(byte[] buff)
        {
            Debug.Log(aiengine_feed(m_engine, buff, buff.Length));
        }
        private IntPtr m_engine;

        // 获取时间戳
        public static string GetTimeStamp()
        {
            // Counts whole seconds since the Unix epoch in UTC. Convert.ToInt64 rounds ties to
            // even, so 1.5 s gives "2" and 2.5 s also gives "2".
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }
    }
}
