/*
 * Records or takes a spoken answer, trims its silence, packs it as a 16-bit WAV plus a JSON
 * command into one multipart POST to the remote scoring endpoint, and passes the reply text to a
 * callback. SingsoundEngine is the scene component that does the audio and upload work, while the
 * SingsoundEngineManager singleton holds the app id, secret, remaining-use count and warrant id
 * that every request needs. A session goes through StartRecorded, which checks the count and
 * renews the warrant via GetWarrantId when isEndTime says so. It then either uploads a given clip
 * at once or starts the microphone and waits for Stop. After a successful upload onEnd reports the
 * use so SetEngineCount can refresh the count, and GetKey must have filled the app id and secret
 * before any warrant request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using static AILayer.AiEngine;


/// <summary>
/// 口语评测引擎封装
/// </summary>
public class SingsoundEngine : MonoBehaviour
{
    /// <summary>
    /// Stored by SetCoreType and read later by GetJson, so SetCoreType must run before SendData
    /// builds the request.
    /// </summary>
    private string text;
    private RecordType recordType;
    /// <summary>
    /// Holds the live microphone clip while recording, then the silence-trimmed copy that playback,
    /// GetAudioClip and the upload all use.
    /// </summary>
    private AudioClip RecordedClip;
    /// <summary>
    /// Only plays RecordedClip back; it is added to this GameObject in Awake.
    /// </summary>
    private AudioSource _audioRecorder;

    /// <summary>
    /// Chosen by SetCoreType; it is both the URL path of the upload and the category that onEnd
    /// reports.
    /// </summary>
    string coreType;

    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static SingsoundEngine Get;
    public Action<string> CallBack;

    void Awake()
    {
        Get = this;
        _audioRecorder = gameObject.AddComponent<AudioSource>();
        // Routes every reply, or an empty string on failure, through the manager's CallBack to
        // CoreEngine.
        CallBack = Singleton<SingsoundEngineManager>.Instance.CallBack;
        isNoMicrophone = false;
    }

    /// <summary>
    /// Set by SetAudioClipLength when nothing rises above the silence threshold; SendData shows the
    /// microphone warning after a successful reply and clears the flag.
    /// </summary>
    bool isNoMicrophone;

    /// <summary>
    /// Returns null before any recording, the raw microphone clip while one is running, and the
    /// trimmed clip after Stop or after the clip overload of StartRecorded.
    /// </summary>
    public AudioClip GetAudioClip()
    {
        if (RecordedClip != null)
        {
            Debug.Log("录音不为空");
        }

        return RecordedClip;
    }

    public void StartPlayback()
    {
        // Stopping first makes a repeated call restart playback from the beginning.
        _audioRecorder.Stop();
        _audioRecorder.clip = RecordedClip;
        _audioRecorder.Play();
    }
    public void StopPlayback()
    {
        _audioRecorder.Stop();
    }

    /// <summary>
    /// 开始录音评测
    /// </summary>
    /// <param name="text">评测内容</param>
    /// <param name="recordType">类型</param>
    /// <param name="recordedClip">待评测的录音</param>
    public void StartRecorded(string text, RecordType recordType, AudioClip recordedClip, Action action = null)
    {
        // Scores an existing clip. A used-up quota ends the session here: the dialog is shown and
        // the voice module is notified, with nothing recorded or sent.
        if (Singleton<SingsoundEngineManager>.Instance.EngineCount <= 0)
        {
            CoreEngine.Get?.ConfirmDialog("账号的口语评测次数已用完",
                () => { CoreEngine.Get.confirmDialog.SetActive(false); },
                () => { },
                false);
            CoreEngine.Get?.voiceModule?.onReturnParagraphReceived();
            return;
        }

        if (Singleton<SingsoundEngineManager>.Instance.isEndTime())
        {
            Debug.Log("获取新的授权码");

            // The callback re-enters this method once the warrant request finishes, so both the
            // quota check and the expiry check run again.
            StartCoroutine(Singleton<SingsoundEngineManager>.Instance.GetWarrantId(() =>
            {
                StartRecorded(text, recordType, recordedClip, action);
            }));
        }
        else
        {
            SetCoreType(text, recordType);

            Debug.Log(recordedClip.length);
            // Trimming builds a new clip, so the caller's clip is left unchanged.
            this.RecordedClip = SetAudioClipLength(recordedClip);
            Debug.Log(this.RecordedClip.length);
            StartCoroutine(SendData());
        }
    }

    public void StartRecorded(string text, RecordType recordType, float pRrcordTime, Action action = null)
    {
        // Records from the default microphone for a fixed length and sends nothing itself; Stop
        // must be called afterwards to trim and upload.
        if (Singleton<SingsoundEngineManager>.Instance.EngineCount <= 0)
        {
            CoreEngine.Get?.ConfirmDialog("账号的口语评测次数已用完",
                () => { CoreEngine.Get.confirmDialog.SetActive(false); },
                () => { },
                false);
            CoreEngine.Get?.voiceModule?.onReturnParagraphReceived();
            return;
        }

        if (Singleton<SingsoundEngineManager>.Instance.isEndTime())
        {
            Debug.Log("获取新的授权码");

            StartCoroutine(Singleton<SingsoundEngineManager>.Instance.GetWarrantId(() =>
            {
                StartRecorded(text, recordType, pRrcordTime, action);
            }));
        }
        else
        {
            // Rounds to whole seconds using banker's rounding, because Microphone.Start takes an
            // integer length: 4.6 gives 5, 2.5 gives 2 and 3.5 gives 4.
            int RecordTime = (int)Math.Round(Convert.ToDouble(pRrcordTime.ToString()), 0);

            Debug.Log(RecordTime);
            SetCoreType(text, recordType);
            // Null picks the default device, and there is no looping. The 16000 Hz rate matches
            // the sampleRate declared in GetJson's audio block.
            RecordedClip = Microphone.Start(null, false, RecordTime, 16000);

            // Runs as soon as the microphone starts, not when recording ends.
            action?.Invoke();
        }
    }

    /// <summary>
    /// 停止录音并开启评测
    /// </summary>
    public void Stop()
    {
        // Needs a preceding StartRecorded call with a float length so that RecordedClip is the
        // microphone clip. The clip keeps its requested sample count after End, and
        // SetAudioClipLength then strips the trailing silence before SendData uploads it.
        Microphone.End(null);
        Debug.Log(RecordedClip.length);
        RecordedClip = SetAudioClipLength(RecordedClip);
        Debug.Log(RecordedClip.length);

        StartCoroutine(SendData());
    }

    /// <summary>
    /// 设置语音类型 
    /// 限定文本：en.pcha.score
    /// 专业朗读：en.pred.score
    /// 开放问答：en.pqan.score
    /// 词开放评测：en.word.score
    /// 句开放评测：en.sent.score
    /// 图形描述：en.pict.score
    /// </summary>
    /// <param name="text">评测内容</param>
    /// <param name="recordType">语音类型</param>
    private void SetCoreType(string text, RecordType recordType)
    {
        this.text = text;
        this.recordType = recordType;

        switch (recordType)
        {
            case RecordType.WORD:
                coreType = "en.word.score";
                break;
            case RecordType.SENTENCE:
                coreType = "en.sent.score";
                break;
            case RecordType.LIMITED:
                coreType = "en.pcha.score";
                break;
            case RecordType.PARAGRAPH:
                coreType = "en.pred.score";
                break;
            case RecordType.SQA:
                coreType = "en.pqan.score";
                break;
            case RecordType.TB:
                coreType = "en.pict.score";
                break;
            // An unmatched RecordType leaves coreType as the previous call set it.
            default:
                break;
        }
    }
    /// <summary>
    /// Written by CreateMultipartFormData and read back in SendData for the Content-Type header.
    /// </summary>
    string boundary;
    IEnumerator SendData()
    {
        // Both ids are new for every upload and go into the query string and into the JSON through
        // GetJson, so the two always carry the same values.
        string connect_id = GetUUID();// 连接ID
        string request_id = GetUUID();// EVAL_ID
        string timestamp = Tools.GetTimeStamp(true); // 时间截

        string userID = Data.loginData.data.account;// 用户ID

        string url = "https://api.cloud.ssapi.cn/"
            + coreType
            + "?appkey=" + Singleton<SingsoundEngineManager>.Instance.Appid
            + "&connect_id=" + connect_id
            + "&request_id=" + request_id
            + "&warrant_id=" + Singleton<SingsoundEngineManager>.Instance.WarrantId;

        string requestJson = GetJson(timestamp, userID, connect_id, request_id).ToString();

        // Must follow trimming; a null clip makes ConvertAudioClipToWav throw before any request
        // is made.
        byte[] audioData = ConvertAudioClipToWav(RecordedClip);

        byte[] body = CreateMultipartFormData(requestJson, audioData);

        UnityWebRequest request = new UnityWebRequest(url, "POST");
        request.uploadHandler = new UploadHandlerRaw(body);
        request.downloadHandler = new DownloadHandlerBuffer();

        request.SetRequestHeader("Request-Index", "0");
        // Relies on CreateMultipartFormData having just set boundary; building this header before
        // the body would send the previous boundary.
        request.SetRequestHeader("Content-Type", $"multipart/form-data; boundary={boundary}");

        yield return request.SendWebRequest();

        // On failure the empty string is the signal the manager's CallBack turns into
        // ErrorCallBack, and no use is reported.
        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.Log(request.error);
            Debug.Log("Response Code: " + request.responseCode);
            Debug.Log("Response Text: " + request.downloadHandler.text);

            CallBack?.Invoke("");
        }
        else
        {
            // Starts a separate coroutine, so the count refresh may finish after the callback
            // below has run.
            onEnd();
            CallBack?.Invoke(request.downloadHandler.text);
            // The warning comes only after a successful reply, so a silent recording is still sent
            // and scored.
            if (isNoMicrophone)
            {
                isNoMicrophone = false;

                CoreEngine.Get?.ConfirmDialog("麦克风没有声音，清检查麦克风。",
                () => { CoreEngine.Get.confirmDialog.SetActive(false); },
                () => { },
                false);
            }
        }
    }

    /// <summary>
    /// 获取请求JsonString
    /// </summary>
    /// <returns></returns>
    private JObject GetJson(string timestamp, string userID, string connect_id, string request_id)
    {
        // Builds one object with two commands: "start" carries the app, audio and request
        // parameters, and "connect" carries the app and sdk parameters. Both share the same
        // timestamp, user id and connect_id.
        JObject json = new JObject();

        // 请求开始
        JObject start = new JObject();
        start["cmd"] = "start";

        // 请求参数
        JObject param = new JObject();

        // app协议键
        JObject app = new JObject {
            ["applicationId"] = Singleton<SingsoundEngineManager>.Instance.Appid,
            ["timestamp"] = timestamp,
            ["signature"] = "default",
            ["warrantId"] = Singleton<SingsoundEngineManager>.Instance.WarrantId,
            ["userId"] = userID,
            ["connect_id"] = connect_id
        };

        // 音频协议键
        JObject audio = new JObject {
            ["sampleBytes"] = 2,
            ["sampleRate"] = 16000,
            ["channel"] = 1,
            ["audioType"] = "wav"
        };

        // 音频标识键
        JObject request = null;

        // Word, sentence and paragraph modes send the whole text unchanged as refText.
        if (recordType == RecordType.WORD || recordType == RecordType.SENTENCE || recordType == RecordType.PARAGRAPH)
        {
            // 词句通用
            request = new JObject {
                ["tokenId"] = "585c8caf1c77e7002a000001",
                ["request_id"] = request_id,
                ["refText"] = text,
                ["coreType"] = coreType,
                ["attachAudioUrl"] = 1,//录音返回标记1.不返回录音2返回
                ["symbol"]=0//记分位
            };
        }
        else if (recordType == RecordType.LIMITED || recordType == RecordType.SQA || recordType == RecordType.TB)
        {
            //引擎的限定文本 + 开放问答 + 图形描述
            request = new JObject {
                ["tokenId"] = "585c8caf1c77e7002a000001",
                ["request_id"] = request_id,
                ["coreType"] = coreType,
                ["attachAudioUrl"] = 1,//录音返回标记1.不返回录音2返回
            };


            if (recordType == RecordType.LIMITED)
            {
                //多个参考词之间用“|”分割（e.g. dark|broad）
                request["lm"] = DisLm(text.Split('|'));
            }
            else if (recordType == RecordType.SQA)
            {
                temp_key = text.Split('|')[0].Split('^');
                temp_lm = text.Split('|')[1].Split('^');

                request["lm"] = DisLm(temp_lm);
                request["key"] = DisLm(temp_key);
            }
            else if (recordType == RecordType.TB)
            {
                // Same text format as SQA, but the part before '|' becomes points instead of key.
                temp_key = text.Split('|')[0].Split('^');
                temp_lm = text.Split('|')[1].Split('^');

                request["lm"] = DisLm(temp_lm);
                request["points"] = DisLm(temp_key);
            }
        }

        param["app"] = app;
        param["audio"] = audio;
        // For a RecordType outside the six handled, request stays null and is stored as a JSON
        // null.
        param["request"] = request;

        start["param"] = param;

        json["start"] = start;

        // 握手开始
        JObject connect = new JObject();
        connect["cmd"] = "connect";

        JObject param2 = new JObject();

        JObject app2 = new JObject
        {
            ["applicationId"] = Singleton<SingsoundEngineManager>.Instance.Appid,
            ["timestamp"] = timestamp,
            ["signature"] = "default",
            ["warrantId"] = Singleton<SingsoundEngineManager>.Instance.WarrantId,
            ["userId"] = userID,
            ["connect_id"] = connect_id
        };

        JObject sdk = new JObject {
            ["source"] = 7,
            ["version"] = 1,
            ["protocol"] = 2
        };

        param2["app"] = app2;
        param2["sdk"] = sdk;

        connect["param"] = param2;

        json["connect"] = connect;

        return json;
    }
    /// <summary>
    /// Scratch arrays only filled and read inside GetJson.
    /// </summary>
    string[] temp_key, temp_lm;

    /// <summary>
    /// Produces headerless 16-bit PCM, one short per float, in the byte order of BitConverter. It
    /// also writes the same file path that ConvertAudioClipToWav writes, so whichever runs last
    /// leaves its bytes on disk.
    /// </summary>
    private byte[] ConvertClipToBytes(AudioClip clip)
    {
        float[] floatData = new float[clip.samples];
        clip.GetData(floatData, 0);

        short[] intData = new short[floatData.Length];
        byte[] byteData = new byte[floatData.Length * 2]; // 16-bit PCM

        int rescaleFactor = 32767; // 转换系数（将浮点数转换为16位整数）

        for (int i = 0; i < floatData.Length; i++)
        {
            // Truncates toward zero: 0.5 times 32767 is 16383.5, stored as 16383.
            intData[i] = (short)(floatData[i] * rescaleFactor);
            BitConverter.GetBytes(intData[i]).CopyTo(byteData, i * 2);
        }

        System.IO.File.WriteAllBytes(Application.persistentDataPath + "/1.wav", byteData);

        return byteData;
    }

    private byte[] ConvertAudioClipToWav(AudioClip clip)
    {
        if (clip == null)
        {
            throw new ArgumentNullException("clip");
        }

        // GetData fills interleaved channels, so a stereo clip gives two floats per sample frame.
        float[] floatData = new float[clip.samples * clip.channels];
        clip.GetData(floatData, 0);

        byte[] byteData = new byte[floatData.Length * 2];
        for (int i = 0; i < floatData.Length; i++)
        {
            // Truncates toward zero: 0.5 gives 16383 (0x3FFF), stored as FF 3F; -0.5 gives -16383,
            // stored as 01 C0.
            short value = (short)(floatData[i] * short.MaxValue);
            // Low byte first gives the little-endian samples that WAV PCM expects.
            byteData[i * 2] = (byte)(value & 0xFF);
            byteData[i * 2 + 1] = (byte)((value >> 8) & 0xFF);
        }

        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);

        int sampleRate = clip.frequency;
        int channels = clip.channels;
        // For 16000 Hz mono, byteRate is 32000 and block align is 2.
        int byteRate = sampleRate * channels * 2;

        // BinaryWriter writes these ASCII tags one byte per char and the ints little-endian,
        // giving a 44-byte header. The RIFF size counts everything after its own first 8 bytes,
        // hence 36 plus the data length.
        writer.Write("RIFF".ToCharArray()); // RIFF标识符
        writer.Write(36 + byteData.Length); // 文件大小
        writer.Write("WAVE".ToCharArray()); // WAVE标识符
        writer.Write("fmt ".ToCharArray()); // fmt子块ID
        writer.Write(16); // fmt子块大小
        writer.Write((short)1); // 音频格式（1表示PCM）
        writer.Write((short)channels); // 声道数
        writer.Write(sampleRate); // 采样率
        writer.Write(byteRate); // 字节率
        writer.Write((short)(channels * 2)); // 块对齐
        writer.Write((short)16); // 位深度
        writer.Write("data".ToCharArray()); // data子块ID
        writer.Write(byteData.Length); // data子块大小
        writer.Write(byteData);

        writer.Flush();

        // Every conversion overwrites this file under persistentDataPath with the WAV just built.
        File.WriteAllBytes(Application.persistentDataPath + "/1.wav", stream.ToArray());

        return stream.ToArray();
    }

    /// <summary>
    /// Starts from a random GUID, forces the high nibble of byte 6 to 1 and the top two bits of
    /// byte 8 to 10, then formats it as 32 hex digits with four hyphens.
    /// </summary>
    private string GetUUID()
    {
        byte[] guidBytes = Guid.NewGuid().ToByteArray();

        guidBytes[6] &= 0x0F; // 清除第6个字节的高4位
        guidBytes[6] |= 0x10; // 将第6个字节的高4位设置为0001，表示类型为基于时间的UUID

        guidBytes[8] &= 0x3F; // 将第8个字节的高2位设置为00，表示时钟序列号
        guidBytes[8] |= 0x80;

        Guid v1Guid = new Guid(guidBytes);
        string uuid = v1Guid.ToString("D");

        return uuid;
    }

    /// <summary>
    /// Lays out two form parts, a JSON part named text and a WAV part named audio, then appends the
    /// raw audio bytes between the UTF-8 header text and the closing delimiter.
    /// </summary>
    private byte[] CreateMultipartFormData(string json, byte[] audioData)
    {
        // Hex tick count keeps the boundary different between calls; it is saved in the field for
        // SendData's header.
        boundary = "----UnityBoundary" + DateTime.Now.Ticks.ToString("x");
        StringBuilder sb = new StringBuilder();
        sb.Append("--").Append(boundary).Append("\r\n");
        sb.Append("Content-Disposition: form-data; name=\"text\"\r\n");
        sb.Append("Content-Type: application/json\r\n\r\n");
        sb.Append(json).Append("\r\n");
        sb.Append("--").Append(boundary).Append("\r\n");
        sb.Append("Content-Disposition: form-data; name=\"audio\"; filename=\"audio.wav\"\r\n");
        sb.Append("Content-Type: audio/wav\r\n\r\n");
        byte[] headerBytes = Encoding.UTF8.GetBytes(sb.ToString());
        // The leading CRLF ends the audio part before the closing delimiter, and nothing follows
        // the final "--".
        byte[] footerBytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--");

        byte[] bodyBytes = new byte[headerBytes.Length + audioData.Length + footerBytes.Length];
        Buffer.BlockCopy(headerBytes, 0, bodyBytes, 0, headerBytes.Length);
        Buffer.BlockCopy(audioData, 0, bodyBytes, headerBytes.Length, audioData.Length);
        Buffer.BlockCopy(footerBytes, 0, bodyBytes, headerBytes.Length + audioData.Length, footerBytes.Length);
        return bodyBytes;
    }

    /// <summary>
    /// Trims leading and trailing silence rather than setting a length. If everything is silent, it
    /// keeps the untrimmed data and raises isNoMicrophone instead of returning an empty clip.
    /// </summary>
    private AudioClip SetAudioClipLength(AudioClip recordedClip)
    {
        float recordedLength = recordedClip.length;
        Debug.Log("Actual recording length: " + recordedLength + " seconds");

        float[] audioData = new float[recordedClip.samples * recordedClip.channels];
        recordedClip.GetData(audioData, 0);

        float silenceThreshold = 0.01f; // Adjust this threshold as needed
        float[] trimmedData = RemoveSilence(audioData, silenceThreshold);

        if (trimmedData.Length == 0)
        {
            Debug.Log("录音为空");
            trimmedData = new float[recordedClip.samples];
            // Copies recordedClip.samples floats, which for a mono microphone clip is the whole
            // recording.
            Array.Copy(audioData, 0, trimmedData, 0, recordedClip.samples);
            isNoMicrophone = true;
        }
        // The new clip is not streamed and keeps the source's channel count and frequency.
        AudioClip trimmedClip = AudioClip.Create("TrimmedAudio", trimmedData.Length, recordedClip.channels, recordedClip.frequency, false);
        trimmedClip.SetData(trimmedData, 0);
        return trimmedClip;
    }
    /// <summary>
    /// Example with threshold 0.01: [0.001, 0.5, 0.002, 0.3, 0.005] gives start 1 and end 3,
    /// returning [0.5, 0.002, 0.3]. Quiet samples between the first and last loud ones are kept.
    /// </summary>
    private float[] RemoveSilence(float[] audioData, float silenceThreshold)
    {
        int startIndex = 0;
        int endIndex = audioData.Length - 1;

        while (startIndex < audioData.Length && Mathf.Abs(audioData[startIndex]) < silenceThreshold)
        {
            startIndex++;
        }

        // On all-silent input, startIndex reaches Length and this loop never runs, so
        // trimmedLength becomes (Length-1) - Length + 1 = 0. An empty input gives 0 the same way.
        while (endIndex > startIndex && Mathf.Abs(audioData[endIndex]) < silenceThreshold)
        {
            endIndex--;
        }

        int trimmedLength = endIndex - startIndex + 1;
        if (trimmedLength <= 0)
        {
            return new float[0];
        }

        float[] trimmedData = new float[trimmedLength];
        Array.Copy(audioData, startIndex, trimmedData, 0, trimmedLength);
        return trimmedData;
    }

    private void onEnd()
    {
        // Reports one use of the current coreType; the server's reply then replaces the local
        // count in SetEngineCount.
        StartCoroutine(Singleton<SingsoundEngineManager>.Instance.SetEngineCount(coreType, ""));
    }

    /// <summary>
    /// Wraps each string as an object with a single text field, e.g. ["a","b"] becomes
    /// [{"text":"a"},{"text":"b"}].
    /// </summary>
    private JArray DisLm(string[] s)
    {
        JArray jArray = new JArray();

        foreach (string s1 in s)
        {
            jArray.Add(new JObject { ["text"] = s1 });
        }

        return jArray;
    }
}

/// <summary>
/// Keeps the credentials and counters shared by every SingsoundEngine and performs the key, warrant
/// and count requests. Each request coroutine runs its action whether or not the request succeeded.
/// </summary>
public class SingsoundEngineManager : Singleton<SingsoundEngineManager>
{
    //私钥
    string privateKey = "<RSAKeyValue>YOUR_RSA_PRIVATE_KEY</RSAKeyValue>";

    private string appid;
    public string Appid
    {
        get { return appid; }
    }

    private string apiSecret;
    /// <summary>
    /// Filled by Init and refreshed by SetEngineCount; StartRecorded refuses to record when it is
    /// zero or below.
    /// </summary>
    private int engineCount;
    public int EngineCount
    {
        get { return engineCount; }
        set { engineCount = value; }
    }

    /// <summary>
    /// Read by GetJson and the upload URL on every request; set by GetWarrantId.
    /// </summary>
    private string warrantId;
    public string WarrantId
    {
        get { return warrantId; }
        set { warrantId = value; }
    }

    /// <summary>
    /// endTime is the renewal moment checked by isEndTime, and expire_at is the raw expiry text it
    /// was derived from.
    /// </summary>
    private DateTime endTime;
    private string expire_at;

    private void Init(string appid_base, string apiSecret_base, int count)
    {
        appid = appid_base;
        apiSecret = apiSecret_base;

        engineCount = count;
    }

    /// <summary>
    /// 获取Key
    /// </summary>
    /// <returns></returns>
    public IEnumerator GetKey(Action action)
    {
        // Posts the account and client version. On code "200" it base64-decodes and decrypts the
        // data field, then parses APPID, API_SECRET and count from it into Init.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("clientVersion", Constants.IflyClientVersion);

        UnityWebRequest webRequest = UnityWebRequest.Post(Constants.GetIflyKey, form);

        yield return webRequest.SendWebRequest();

        if (!string.IsNullOrEmpty(webRequest.error))
        {
            Debug.Log("Error:" + webRequest.url);
            var ss = form.data;
            Debug.Log("Error:" + Encoding.UTF8.GetString(ss, 0, ss.Length));
            Debug.Log("Error:" + webRequest.error);
        }
        else
        {
            JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
            if (jsonData["code"].ToString() == "200")
            {
                jsonData = JsonMapper.ToObject(RSADecrypt(Convert.FromBase64String(jsonData["data"].ToString())));

                // int.Parse throws if count is not an integer string, and Init is then skipped.
                Init(jsonData["APPID"].ToString(), jsonData["API_SECRET"].ToString(), int.Parse(jsonData["count"].ToString()));
            }
        }

        // Runs on failure too, leaving the previous app id, secret and count in place.
        action?.Invoke();
    }

    private string RSADecrypt(byte[] _data)
    {
        System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
        rsa.FromXmlString(privateKey);
        // false selects PKCS#1 v1.5 padding; the whole payload is decrypted as one RSA block.
        byte[] decryptedData = rsa.Decrypt(_data, false);
        return Encoding.UTF8.GetString(decryptedData);
    }

    /// <summary>
    /// Turns a base64 DER private key into .NET's XML form. BouncyCastle's PublicExponent becomes
    /// Exponent, its private Exponent becomes D, and QInv becomes InverseQ; ToByteArrayUnsigned
    /// drops any sign byte.
    /// </summary>
    private string RSAPrivateKeyJavaToDotNet(string privateKey)
    {
        RsaPrivateCrtKeyParameters privateKeyParam = (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(Convert.FromBase64String(privateKey));

        return string.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent><P>{2}</P><Q>{3}</Q><DP>{4}</DP><DQ>{5}</DQ><InverseQ>{6}</InverseQ><D>{7}</D></RSAKeyValue>",
                            Convert.ToBase64String(privateKeyParam.Modulus.ToByteArrayUnsigned()),
                            Convert.ToBase64String(privateKeyParam.PublicExponent.ToByteArrayUnsigned()),
                            Convert.ToBase64String(privateKeyParam.P.ToByteArrayUnsigned()),
                            Convert.ToBase64String(privateKeyParam.Q.ToByteArrayUnsigned()),
                            Convert.ToBase64String(privateKeyParam.DP.ToByteArrayUnsigned()),
                            Convert.ToBase64String(privateKeyParam.DQ.ToByteArrayUnsigned()),
                            Convert.ToBase64String(privateKeyParam.QInv.ToByteArrayUnsigned()),
                            Convert.ToBase64String(privateKeyParam.Exponent.ToByteArrayUnsigned()));

    }
    /// <summary>
    /// Same conversion for a base64 DER public key, keeping only Modulus and Exponent.
    /// </summary>
    private string RSAPublicKeyXML(string publicKey)
    {
        RsaKeyParameters publicKeyParam = (RsaKeyParameters)PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey));
        return string.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent></RSAKeyValue>",
                             Convert.ToBase64String(publicKeyParam.Modulus.ToByteArrayUnsigned()),
                             Convert.ToBase64String(publicKeyParam.Exponent.ToByteArrayUnsigned()));
    }

    /// <summary>
    /// Posts the category and status for the account; on code "200" the server's count replaces
    /// engineCount. Otherwise the old value is kept and still logged.
    /// </summary>
    public IEnumerator SetEngineCount(string category, string status, Action action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("category", category);
        form.AddField("status", status);
        form.AddField("clientVersion", Constants.IflyClientVersion);

        UnityWebRequest webRequest = UnityWebRequest.Post(Constants.SetIflyCount, form);
        yield return webRequest.SendWebRequest();
        if (!string.IsNullOrEmpty(webRequest.error))
        {
            Debug.Log("Error:" + webRequest.url);
            var ss = form.data;
            Debug.Log("Error:" + Encoding.UTF8.GetString(ss, 0, ss.Length));
            Debug.Log("Error:" + webRequest.error);
        }
        else
        {
            JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);

            if (jsonData["code"].ToString() == "200")
            {
                engineCount = int.Parse(jsonData["count"].ToString());
            }

            Debug.Log("剩余次数：" + engineCount);
        }

        action?.Invoke();
    }

    /// <summary>
    /// An empty result means the upload failed and goes to ErrorCallBack; anything else is the
    /// score text for SsEngineCallBack. Nothing happens when CoreEngine.Get is null.
    /// </summary>
    public void CallBack(string result)
    {
        if (CoreEngine.Get != null)
        {
            if (result == "")
            {
                CoreEngine.Get.ErrorCallBack(result);
                return;
            }
            CoreEngine.Get.SsEngineCallBack(result);
        }
    }

    /// <summary>
    /// Requests a warrant for this app, user and client IP.
    /// </summary>
    public IEnumerator GetWarrantId(Action action = null)
    {
        WWWForm form = new WWWForm();

        string timestamp = Tools.GetTimeStamp(true);
        string ip = Tools.GetIP(ADDRESSFAM.IPv4);
        string id = Data.loginData.data.account;

        form.AddField("appid", appid);
        form.AddField("timestamp", timestamp);
        form.AddField("user_id", id);
        form.AddField("user_client_ip", ip);
        // The signed string lists its fields in alphabetical key order and includes the secret
        // that Init stored, so GetKey must have run first.
        form.AddField("request_sign", Tools.UserMd5("app_secret=" + apiSecret + "&appid=" + appid + "&timestamp=" + timestamp + "&user_client_ip=" + ip + "&user_id=" + id));
        // 3600 * 3 asks for a warrant lasting 10800 seconds, three hours.
        form.AddField("warrant_available", 3600 * 3);

        Debug.Log("userID------------------->" + id);
        UnityWebRequest webRequest = UnityWebRequest.Post("https://api.cloud.ssapi.cn/auth/authorize", form);
        yield return webRequest.SendWebRequest();

        if (!string.IsNullOrEmpty(webRequest.error))
        {
            Debug.Log(webRequest.error);
        }
        else
        {
            JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
            if (int.Parse(jsonData["code"].ToString()) == 0)
            {
                warrantId = jsonData["data"]["warrant_id"].ToString();
                expire_at = jsonData["data"]["expire_at"].ToString();
                // Renewal is scheduled three minutes before the server-given expiry, so a request
                // started near the end still carries a valid warrant.
                endTime = Tools.GetDateTime(expire_at).AddMinutes(-3);
            }
            else
            {
                // A refused request clears the warrant and sets endTime to the current time.
                warrantId = "";
                endTime = DateTime.UtcNow;
            }
        }

        // Runs even after a network error, which leaves the old warrant and times unchanged.
        action?.Invoke();

    }

    /// <summary>
    /// 验证授权时间
    /// </summary>
    /// <returns></returns>
    public bool isEndTime()
    {
        // Before any warrant has been fetched, expire_at is null and endTime has DateTime's
        // default value, so this returns true and forces the first fetch.
        if (expire_at != string.Empty && endTime < DateTime.Now)
        {
            return true;
        }
        return false;
    }
}
