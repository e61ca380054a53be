/*
 * Turns text into speech over a WebSocket service and returns the audio as AudioClips.
 * StartRecorded stores the callbacks and starts StartWebSocket, which signs the URL in GetUrl,
 * connects, sends one request through ssb and reads pieces until the socket closes. onMessage
 * joins the pieces into JSON replies and collects each base64 audio part. On the final part it
 * closes the socket and passes the clips from GetAudioClipList to CallBack, while connection and
 * service errors call errorCallBack.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.Net.WebSockets;
using System.Text;
using System;
using System.Threading;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Ìí¼ÓÂ¼Òô x64 ÔöÇ¿³õÊ¼»¯³Ì
/// </summary>
public class TTSEngine_Ifly : MonoBehaviour
{
    // The service's host; the setting PROGRAM_WEBSOCKET_REDIRECT (a ws:// base address) points it elsewhere.
    static string hostUrl => (Environment.GetEnvironmentVariable("PROGRAM_WEBSOCKET_REDIRECT") ?? "wss://tts-api.xfyun.cn") + "/v2/tts";
    const string apiId = "YOUR_APP_ID";
    const string apiSecret = "YOUR_API_SECRET";
    const string apiKey = "YOUR_API_KEY";
    /// <summary>
    /// These fill the business block of each request; the returned audio is decoded as 16-bit
    /// samples, mono, at 16000 Hz in GetAudioClipList.
    /// </summary>
    const string aue = "raw";
    const string vcn = "xiaoyan";
    const string tte = "UTF8";

    //ÉùÒô
    AudioClip RecordedClip;
    
    /// <summary>
    /// One socket at a time: StartRecorded refuses to start while it is open, and StartWebSocket
    /// disposes it when its loop ends.
    /// </summary>
    ClientWebSocket WebSocket;
    public Action<List<AudioClip>> CallBack;
    public Action errorCallBack;

    AudioSource _audioRecorder;//ÉùÒô¿Ø¼þ
    public static TTSEngine_Ifly Get;

    private void Awake()
    {
        Get = this;
        _audioRecorder = gameObject.GetComponent<AudioSource>();
    }

    /// <summary>
    /// ÕûÌå»ñÈ¡×¢Òâ
    /// </summary>
    public AudioClip GetAudioClip()
    {
        if (RecordedClip != null)
        {
            Debug.Log("录音不为空");
        }
        return RecordedClip;
    }

   
    /// <summary>
    /// ¿ªÊ¼Â¼Òô
    /// </summary>   
    public void StartRecorded(string text, Action<List<AudioClip>> action,Action errAction)
    {
        // A request made while the previous socket is still open is rejected through the new error
        // callback, and the earlier callbacks stay in place.
        if (WebSocket != null && WebSocket.State == WebSocketState.Open)
        {
            Debug.LogWarning("开始语音识别失败！，等待上次识别连接结束");
            errAction?.Invoke();
            return;
        }
        errorCallBack = errAction;
        CallBack = action;
        // The parts list is reset for each request, so parts of an earlier request are not
        // returned again.
        audio = new List<string>();
        StartWebSocket(text);
    }

    public void Stop()
    {
        StartCoroutine(StopRecorded());
    }

    /// <summary>
    /// ¿ªÊ¼»Ø·Å
    /// </summary>
    public void StartPlayback()
    {
        _audioRecorder.Stop();
        _audioRecorder.clip = RecordedClip;
        _audioRecorder.Play();
    }
    public void StopPlayback()
    {
        _audioRecorder.Stop();
    }


    //Í£Ö¹Â¼ÒôÐ­³Ì
    IEnumerator StopRecorded()
    {
        if (WebSocket == null)
        {
            yield break;
        }
        if (WebSocket.State != WebSocketState.Open)
        {
            WebSocket?.Dispose();
        }// ½áÊøÏûÏ¢·¢ËÍ
        yield return new WaitUntil(() => WebSocket.State != WebSocketState.Open);// µÈ´ý½áÊø
        
        Debug.Log("识别结束");
    }

    //»ñµÃURL
    private string GetUrl(string hostUrl, string apiKey, string apiSecret)
    {

        Uri uri = new Uri(hostUrl);

        TimeSpan time = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);

        // The date uses the RFC 1123 pattern with en-US names; the same string is signed and sent
        // in the query, so the two must match.
        string date = DateTime.UtcNow.ToUniversalTime().ToString(CultureInfo.CurrentCulture.DateTimeFormat.RFC1123Pattern, new CultureInfo("en-us"));



        // The signed text is three lines joined by \n: host, date and the request line for the
        // path, in the order named in the headers field below.
        StringBuilder builder = new StringBuilder("host: ").Append(uri.Host).Append("\n").Append("date: ").Append(date).Append("\n").Append("GET ").Append(uri.LocalPath).Append(" HTTP/1.1");

        string sha;

        using (HMACSHA256 hMACSHA256 = new HMACSHA256(Encoding.UTF8.GetBytes(apiSecret)))

        {

            sha = Convert.ToBase64String(hMACSHA256.ComputeHash(Encoding.UTF8.GetBytes(builder.ToString())));

        }

        string authorization = string.Format("hmac username=\"{0}\", algorithm=\"{1}\", headers=\"{2}\", signature=\"{3}\"",

            apiKey, "hmac-sha256", "host date request-line", sha);

        // The authorization text is base64 encoded and then URL escaped, while the date and host
        // are appended as they are.
        hostUrl = hostUrl + "?authorization=" + Uri.EscapeDataString(Convert.ToBase64String(

     Encoding.UTF8.GetBytes(authorization))) + "&date=" + date + "&host=" + uri.Host;

        return hostUrl;

    }

    /// <summary>



    /// Á¬½ÓServer

    /// </summary>

    /// <param name="text"></param>

    private async void StartWebSocket(string text)

    {
        using (WebSocket = new ClientWebSocket())
        {
            CancellationToken cancellationToken = default(CancellationToken);

            Uri uri = new Uri(GetUrl(hostUrl, apiKey, apiSecret));

            try
            {
                // A failed connect reports through errorCallBack and returns before anything is
                // sent.
                await WebSocket.ConnectAsync(uri, cancellationToken);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
                errorCallBack?.Invoke();
                return;
            }

            Debug.Log("连接成功");

            // The request is sent without awaiting, so receiving starts at once.
            ssb(WebSocket, text);

            //»ñÈ¡·þÎñÆ÷ÏûÏ¢

            while (WebSocket.State == WebSocketState.Open)
            {
                // Each read fills a fresh 4 KB buffer that is decoded whole, whatever the number
                // of bytes received, so unused bytes become NUL characters and a long reply
                // arrives in several pieces; onMessage joins the pieces and strips the NULs.
                byte[] result = new byte[1024 * 4];

                await WebSocket.ReceiveAsync(new ArraySegment<byte>(result), cancellationToken);

                string str = Encoding.UTF8.GetString(result, 0, result.Length);
                
                Debug.Log("接收消息：" + str);

                onMessage(str);
            }
        }
    }
    /// <summary>
    /// ·¢ËÍÏûÏ¢
    /// </summary>
    /// <param name="socket"></param>
    /// <param name="text"></param>
    private void ssb(ClientWebSocket socket, string text)
    {
        // One frame carries the whole text, base64 encoded, with status 2 in its data block.
        var frame = new JsonClass_IflyTTS.Root()
        {
            common = new JsonClass_IflyTTS.Common()
            {
                app_id = apiId
            },
            business = new JsonClass_IflyTTS.Business()
            {
                aue = aue, tte = tte, vcn = vcn
            },
            data = new JsonClass_IflyTTS.Data()
            {
                status = 2,
                text = Convert.ToBase64String(Encoding.UTF8.GetBytes(text))
            }
        };
        string SendJson = JsonConvert.SerializeObject(frame);

  
            socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(SendJson)), WebSocketMessageType.Text, true,default(CancellationToken));
                
    }

    //»ØÁÄGetData½á¹¹Ìå
    [Serializable]
    public class IseNewResponseData
    {
        public int code;
        public string message;
        public string sid;
        public ResPonseData data;
    }

    [Serializable]
    public class ResPonseData
    {
        /// <summary>
        /// onMessage treats status 1 as a middle part and 2 as the final one; audio holds base64
        /// sample data.
        /// </summary>
        public int status;
        public string ced;
        public string audio;
    }

    /// <summary>
    /// Reassembly state for onMessage: _json holds the pieces of the current reply, _last is true
    /// while one is being collected, and audio keeps the base64 parts in arrival order.
    /// </summary>
    private StringBuilder _json;
    private bool _last;
    private List<string> audio;
    /// <summary>
    /// ½ÓÊÕÏûÏ¢
    /// </summary>
    /// <param name="json"></param>
    void onMessage(string json)
    {
        // While collecting, a piece without "{" is a continuation; the start test below is skipped
        // because _last is already true.
        if (_last&&!json.Contains("{"))
        {
            _json.Append(json);
        }
        // When not collecting, any piece that lacks the text "null" starts a new reply.
        if (!_last && !json.Contains("null"))
        {
            _json = new StringBuilder(json);
            _last = true;
        }

        // A reply counts as complete once "}}" appears; for example, the pieces {..."audio":"AB
        // and CD"}} are joined, NULs removed and parsed as one object.
        if (_last&&_json.ToString().Contains("}}"))
        {
            _json.Replace("\0", "");
            json = _json.ToString();

            IseNewResponseData data = JsonConvert.DeserializeObject<IseNewResponseData>(json);
            if (data.code != 0)
            {
                Debug.Log(json);
                onEnd();
                WebSocket.Dispose();
                CoreEngine.Get.ConfirmDialog("生成失败，错误代码：" + data.code, () => { CoreEngine.Get.confirmDialog.SetActive(false); }, () => { }, false);
                errorCallBack?.Invoke();
            }

            // Middle parts are only collected; the final part also closes the socket and hands all
            // parts, in order, to CallBack.
            if (data.data.status == 1)
            {
                audio.Add(data.data.audio);
            }
            if (data.data.status == 2)
            {
                Debug.Log(json);
                onEnd();
                WebSocket.Dispose();
                
                audio.Add(data.data.audio);
                CallBack?.Invoke(GetAudioClipList(audio));
            }
            _last = false;
        }
    }

    /// <summary>
    /// ½âÎö²¥·Å
    /// </summary>
    /// <param name="vs">Ò»¸öÍêÕûµÄ`AudioClip`Base64ÎÄ±¾</param>
    public List<AudioClip> GetAudioClipList(List<string> vs)
    {
        List<AudioClip> audioClips = new List<AudioClip>();
        foreach (var i1 in vs)
        {
            // Each part becomes a separate clip at 16000 Hz mono, so the caller gets one clip per
            // part.
            audioClips.Add( Base64ToAudioClip(i1, 16000, 1));
        }
            return audioClips;
    }

    AudioClip Base64ToAudioClip(string base64, int sampleRate, int channels)
    {
        // 1. Íêþë½âÂë Base64 ÎªÔ­Ê¼ 16-bit PCM Êý¾Ý
        byte[] pcmBytes = Convert.FromBase64String(base64);

        // 2. ×ª»»Îª float[] Í¨µÀÊý¾Ý (16-bit = 2 bytes per sample)
        int sampleCount = pcmBytes.Length / 2;
        // Example: 8000 bytes give 4000 samples; a short of -32768 maps to -1.0 and 16384 to 0.5,
        // and an odd last byte is dropped.
        float[] floatData = new float[sampleCount];
        for (int i = 0; i < sampleCount; i++)
        {
            short sample = BitConverter.ToInt16(pcmBytes, i * 2);
            floatData[i] = sample / 32768.0f;  // ½«short¹éÒ»»¯µ½-1.0~1.0
        }

        // 3. ´´½¨ AudioClip
        AudioClip clip = AudioClip.Create("PCMClip", sampleCount, channels, sampleRate, false);
        clip.SetData(floatData, 0);

        return clip;
    }


    /// <summary>
    /// ½áÊøÏûÏ¢
    /// </summary>
    void onEnd()
    {
    }
}
