/*
 * Wraps a second native evaluation engine with the same life cycle as AiEngine. The constructor
 * creates the handle, Run builds a request and starts a session, then Feed, Stop and DeleteEngine
 * follow. Its Run also covers SQA and TB and adds a per-user userId and warrantId. The constructor
 * calls CoreEngine.Get.GetWarrantId, so CoreEngine.Get must exist before construction. Results
 * return through callback, which forwards the whole decoded message to CoreEngine. getSerialNumber
 * reads a device id through AiEngine's native export.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;

namespace AILayer
{
    public class SSoundEngine
    {

        [DllImport("ssoundcloud")]
        public static extern IntPtr ssound_new(string cfg);

        [DllImport("ssoundcloud")]
        public static extern int ssound_delete(IntPtr engine);

        /// <summary>
        /// Same marshalling as AiEngine's delegate: SizeParamIndex = 4 sizes message from the size
        /// argument.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int ssound_callback(IntPtr usrdata, [MarshalAs(UnmanagedType.LPStr)] String id, int type, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1,
               SizeParamIndex = 4)] byte[] message, int size);

        [DllImport("ssoundcloud")]
        public static extern int ssound_start(IntPtr engine, string param, byte[] id, [MarshalAs(UnmanagedType.FunctionPtr)]ssound_callback callback, IntPtr usrdata);

        [DllImport("ssoundcloud")]
        public static extern int ssound_feed(IntPtr engine, byte[] data, int size);
        [DllImport("ssoundcloud")]
        public static extern int ssound_stop(IntPtr engine);

        [DllImport("ssoundcloud")]
        public static extern int ssound_cancel(IntPtr engine);

        [DllImport("ssoundcloud")]
        public static extern int ssound_opt(IntPtr engine, int opt, byte[] data, int size);

        /// <summary>
        /// Unlike AiEngine's callback, this one decodes all message.Length bytes, so a size-10
        /// message yields text from 10 bytes. It calls CoreEngine.Get without a null check.
        /// </summary>
        private int callback(IntPtr usrdata, string record_id, int type, byte[] message, int size)
        {
            Debug.Log("callback");
            if (type == AIENGINE_MESSAGE_TYPE_JSON)
            {
                GCHandle gch = GCHandle.FromIntPtr(usrdata);
                string str_usrdata = (string)gch.Target;
                string value = Encoding.UTF8.GetString(message, 0, message.Length);
                Debug.Log(value);
                CoreEngine.Get.startEngineCallback(value);
            }
            return 0;
        }
        private static readonly int AIENGINE_MESSAGE_TYPE_JSON = 1;
        private static readonly int AIENGINE_OPT_GET_VERSION = 1;

        public bool recording = true;
        public static string appKey = "YOUR_APP_KEY";
        public static string secretKey = "YOUR_SECRET_KEY";



        /// <summary>
        /// Static and shared by all instances, so each constructor replaces it. It keeps the
        /// delegate referenced while native code holds its pointer.
        /// </summary>
        static ssound_callback _callback;

        public SSoundEngine()
        {
            _callback = new ssound_callback(callback);
            string cloudCfg = "{\"appKey\":\"" + appKey + "\",\"secretKey\": \"" + secretKey + "\", \"cloud\": {\"enable\":1, \"server\":\"wss://api.cloud.ssapi.cn\"}}";
            Debug.Log("------------CFG:" + cloudCfg);
            if (m_engine == IntPtr.Zero)
            {
                m_engine = ssound_new(cloudCfg);
                Debug.Log(m_engine);
            }

            // Asks CoreEngine for a warrant id on each construction. Run does not read it here; it
            // receives warrantId as an argument.
            CoreEngine.Get.GetWarrantId();
        }

        /// <summary>
        /// inputText is escaped before it is spliced into the JSON, directly or through DisIput.
        /// Every request except WORD also sends warrantId.
        /// </summary>
        public void Run(string inputText, AiEngine.RecordType recordType, string warrantId)
        {
            string param;
            // The userId is formed from login data: account "a1" and username "Bo" give "a1_Bo".
            // Data.loginData must be filled in before Run is called.
            string userId = JsonEscape(Data.loginData.data.account + "_" + Data.loginData.data.username);
            Debug.Log("userID------------------->" + userId);
            string coreProvideType = "cloud";
            switch (recordType)
            {
                case AiEngine.RecordType.WORD:
                    param = "{\"coreProvideType\": \"" + coreProvideType + "\", \"app\": {\"userId\": \"" + userId + "\"}, \"audio\": {\"audioType\": \"wav\",\"sampleRate\": 16000,\"channel\": 1,\"sampleBytes\": 2}, \"request\": {\"coreType\": \"en.word.score\",\"rank\":100, \"precision\":1, \"refText\":\"" + JsonEscape(inputText) + "\"}}";
                    break;
                case AiEngine.RecordType.SENTENCE:
                    param = "{\"coreProvideType\": \"" + coreProvideType + "\", \"app\": {\"userId\": \"" + userId + "\",\"warrantId\":\"" + warrantId + "\"}, \"audio\": {\"audioType\": \"wav\",\"sampleRate\": 16000,\"channel\": 1,\"sampleBytes\": 2}, \"request\": {\"coreType\": \"en.sent.score\",\"rank\":100, \"precision\":1, \"refText\":\"" + JsonEscape(inputText) + "\"},\"outputPhones\":1,\"phdet\":1}";
                    break;
                case AiEngine.RecordType.LIMITED:
                    // Pipe-separated alternatives become the lm array: "one|two" gives
                    // {"text":"one"},{"text":"two"}. Input without '|' yields a single item.
                    string[] inputArray = inputText.Split(new char[] { '|' });
                    inputText = "{\"text\":\"" + JsonEscape(inputArray[0]) + "\"}";
                    for (int i = 1; i < inputArray.Length; i++)
                    {
                        inputText = inputText + ",{\"text\":\"" + JsonEscape(inputArray[i]) + "\"}";
                    }
                    param = "{\"coreProvideType\": \"" + coreProvideType + "\", \"app\": {\"userId\": \"" + userId + "\",\"warrantId\":\"" + warrantId + "\"}, \"audio\": {\"audioType\": \"wav\",\"sampleRate\": 16000,\"channel\": 1,\"sampleBytes\": 2}, \"request\": {\"coreType\": \"en.pcha.score\",\"rank\":100, \"precision\":1, \"lm\":[" + inputText + "]}}";
                    break;
                case AiEngine.RecordType.PARAGRAPH:
                    param = "{\"coreProvideType\": \"" + coreProvideType + "\", \"app\": {\"userId\": \"" + userId + "\",\"warrantId\":\"" + warrantId + "\"}, \"audio\": {\"audioType\": \"wav\",\"sampleRate\": 16000,\"channel\": 1,\"sampleBytes\": 2}, \"request\": {\"coreType\": \"en.pred.score\",\"rank\":100,\"precision\":1, \"refText\": \"" + JsonEscape(inputText) + "\"}}";
                    break;
                case AiEngine.RecordType.SQA:
                    // Expects input of the form "k1^k2|t1^t2". The part before the first '|'
                    // becomes key and the part after it becomes lm. Input without '|' makes index
                    // [1] throw IndexOutOfRangeException, and text after a second '|' is ignored.
                    string[] inputArrayKey = inputText.Split(new char[] { '|' })[0].Split(new char[] { '^' });
                    string[] inputArray1 = inputText.Split(new char[] { '|' })[1].Split(new char[] { '^' });
                    // Items here go through JsonUtility, so quotes in them are escaped.
                    string _inputTextKey = DisIput(inputArrayKey);

                    string _inputText = DisIput(inputArray1);

                    param = "{\"coreProvideType\": \"cloud\", \"app\": {\"userId\": \"" + userId + "\",\"warrantId\":\"" + warrantId + "\"}, \"audio\": {\"audioType\": \"wav\",\"sampleRate\": 16000,\"channel\": 1,\"sampleBytes\": 2}, \"request\": {\"coreType\": \"en.pqan.score\",\"rank\":100,\"precision\":1, \"lm\": [" + _inputText + "],\"key\": [" + _inputTextKey + "]}}";
                    break;
                case AiEngine.RecordType.TB:
                    Debug.Log(inputText);
                    // Same "a^b|c^d" format as SQA. The first part becomes points and the second
                    // becomes lm.
                    string[] inputArrayTbKey = inputText.Split(new char[] { '|' })[0].Split(new char[] { '^' });
                    string[] inputArrayTbText = inputText.Split(new char[] { '|' })[1].Split(new char[] { '^' });
                    string _inputText1 = DisIput(inputArrayTbKey);
                    string _inputText2 = DisIput(inputArrayTbText);
                    Debug.Log(_inputText1);
                    Debug.Log(_inputText2);
                    param = "{\"coreProvideType\": \"cloud\", \"app\": {\"userId\": \"" + userId + "\",\"warrantId\":\"" + warrantId + "\"}, \"audio\": {\"audioType\": \"wav\",\"sampleRate\": 16000,\"channel\": 1,\"sampleBytes\": 2}, \"request\": {\"coreType\": \"en.pict.score\",\"rank\":100,\"grade\":1,\"precision\":1, \"lm\": [" + _inputText2 + "],\"points\": [" + _inputText1 + "]}}";
                    break;
                default:
                    throw new System.Exception("Unsupported RecordType");
            }

            string usrdata = "this-is-usrdata";
            byte[] id = new byte[64];
            byte[] b_usrdata = new byte[64];
            byte[] version = new byte[64];
            byte[] buff = new byte[4096];

            int ret = ssound_opt(IntPtr.Zero, AIENGINE_OPT_GET_VERSION, version, version.Length);
            // usrdata travels to the callback as a GCHandle pointer. The start result code is
            // logged together with param.
            Debug.Log("" + (ssound_start(m_engine, param, id, _callback, GCHandle.ToIntPtr(GCHandle.Alloc(usrdata)))) + param);

        }
        /// <summary>
        /// Serializes one reused LmItem per element with JsonUtility and joins the results with
        /// commas. Reuse works because ToJson serializes the item at once. An empty array returns
        /// "".
        /// </summary>
        string DisIput(string[] s)
        {
            StringBuilder _put = new StringBuilder();
            LmItem item = new LmItem();

            for (int i = 0; i < s.Length; i++)
            {
                item.text = s[i];
                _put.Append(JsonUtility.ToJson(item));
                if (i != s.Length - 1)
                {
                    _put.Append(",");
                }
            }

            return _put.ToString();
        }

        private static string JsonEscape(string s)
        {
            if (s == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.ToString();
        }
        public void Stop()
        {
            ssound_stop(m_engine);

        }

        public void DeleteEngine()
        {
            // Logs -1 when no handle exists, otherwise the native delete result.
            int value = -1;
            if (m_engine != IntPtr.Zero)
            {
                value = ssound_delete(m_engine);
            }
            Debug.Log(value);
        }
        public void Feed(byte[] buff)
        {
            // Sends the whole array in one call and logs the native return code. A null buff
            // throws before the native call.
            Debug.Log(ssound_feed(m_engine, buff, buff.Length));
        }
        private IntPtr m_engine;


        public string getSerialNumber()
        {
            byte[] buff = new byte[64];
            // Uses AiEngine's export, so it needs no SSoundEngine handle.
            AiEngine.aiengine_get_device_id(buff);
            int len = 0;
            // The length is the index of the first zero byte, or 64 if there is none. Bytes
            // "AB\0..." give len 2 and "AB".
            for (; len < 64; len++)
            {
                if (buff[len] == 0)
                    break;
            }
            string value = Encoding.ASCII.GetString(buff).Substring(0, len);
            Debug.Log("device id: " + value);
            return value;
        }
    }
}
