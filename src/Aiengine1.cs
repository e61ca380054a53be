/*
 * Wraps the speech evaluation engine. The constructor builds a JSON config and calls
 * `Engine.Create`, which stores the engine in `MEngine` only through the success callback. Each
 * `Run` overload builds a request JSON whose `coreType` and extra fields depend on the record
 * type, then starts a session. The two-argument overload expects audio pushed through `Feed`; the
 * three-argument overload records internally to `MRocordPath`. Results reach callers through
 * `AiEngineListener` and the static `_CallBack`. Until creation succeeds, `MEngine` is null, so
 * `Run`, `Feed`, `Stop`, `Cancel` and `DeleteEngine` throw `NullReferenceException`.
 */
using System.Collections.Generic;
using ChivoxAIEngine;
using UnityEngine;
using LitJson;
using System;
using System.Text.RegularExpressions;
using AILayer;

public class Aiengine1
{
    [UnityEngine.SerializeField]
    private string MProvisionPath;

    [UnityEngine.SerializeField]
    private string MVadPath;

    [UnityEngine.SerializeField]
    private string MAudioPath;

    [UnityEngine.SerializeField]
    private string MLogPath;

    [UnityEngine.SerializeField]
    private string MRocordPath; //录音路径

    public Engine MEngine;

    private string AppKey = "YOUR_APP_KEY";

    private string SecreKey = "YOUR_SECRET_KEY";

    /// <summary>
    /// One listener instance is passed to every `Start` call of this wrapper.
    /// </summary>
    IEvalResultListener MListener = new AiEngineListener();


    //需放入初始化
    public static Action<string> _CallBack;

    public Aiengine1()
    {
        MProvisionPath = AIEngineUtility.CopyStreamingAssets("aiengine.provision");
        MLogPath = System.IO.Path.Combine(Application.persistentDataPath, "log.txt");
        // Fixed file path shared by the internal recorder in the timed `Run` and by `GetAudio`, so
        // playback loads whatever that recorder last saved there.
        MRocordPath = System.IO.Path.Combine(Application.persistentDataPath, "1.wav");

        Debug.Log("provisionPath: " + MProvisionPath);
        Debug.Log("rocordPath: " + MRocordPath);
        Debug.Log("OnButtonInit succeed");


        JsonData cfgJson = new JsonData();
        cfgJson["appKey"] = AppKey; //使用场景配置
        cfgJson["secretKey"] = SecreKey; //使用场景配置
        cfgJson["provision"] = MProvisionPath;
        cfgJson["cloud"] = new JsonData();
        cfgJson["cloud"]["server"] = "ws://cloud.chivox.com";
        cfgJson["prof"] = new JsonData();
        // With `enable` set to 1, the engine writes its log to `MLogPath`.
        cfgJson["prof"]["enable"] = 1; //日志使用场景配置
        cfgJson["prof"]["output"] = MLogPath; //日志使用场景配置


        // Outcome arrives through one of the two callbacks. Failure is only logged, which leaves
        // `MEngine` null.
        Engine.Create(cfgJson, OnCreateSuccess, OnCreateFail);
        Debug.Log("OnButtonNew succeed");
    }

    /// <summary>
    /// Publishes the engine instance that all session methods call into.
    /// </summary>
    private void OnCreateSuccess(Engine engine)
    {
        Debug.Log("Engine Create Success ");
        MEngine = engine;
    }

    private void OnCreateFail(RetValue err)
    {
        Debug.Log("Engine Create Fail");
    }

    /// <summary>
    /// 开始评测
    /// </summary>
    /// <param name="refText">跟读文本</param>
    /// <param name="recordType">评测类型</param>
    public void Run(string refText, AiEngine.RecordType recordType)
    {
        JsonData cfgJson = new JsonData();
        // The `audio` block declares 16 kHz, mono, 2-byte-per-sample wav as the format the
        // session's audio is described as.
        cfgJson["coreProvideType"] = "cloud"; //云端评测
        cfgJson["app"] = new JsonData();
        cfgJson["app"]["userId"] = Data.loginData.data.account; //使用场景配置
        cfgJson["audio"] = new JsonData();
        cfgJson["audio"]["audioType"] = "wav"; //可选音频参数支持mp3/ogg
        cfgJson["audio"]["channel"] = 1; //可选单声道 声道数
        cfgJson["audio"]["sampleBytes"] = 2; //可选16音频采样至少有数据大小
        cfgJson["audio"]["sampleRate"] = 16000; //可选16000音频采样率
        cfgJson["request"] = new JsonData();
        JsonData requestJson = cfgJson["request"];
        requestJson["refText"] = refText; //评测文本
        requestJson["attachAudioUrl"] = 1; //可选是否把录音文件传到服务器上（0、1）
        // A record type not listed here leaves `coreType` unset and still starts the session.
        switch (recordType)
        {
            case AiEngine.RecordType.WORD:
                requestJson["coreType"] = "en.word.score"; //请参考文档中支持的coreType类型列表  单词发音
                break;
            case AiEngine.RecordType.SENTENCE:
                requestJson["coreType"] = "en.sent.score"; //程参考文档中支持的coreType类型列表  句子发音
                break;
            case AiEngine.RecordType.LIMITED:
                requestJson["coreType"] = "en.sent.rec"; //限时复述
                break;
            case AiEngine.RecordType.PARAGRAPH:
                requestJson["coreType"] = "en.pred.score"; //篇章评测
                // Serializing the typed object and parsing it back turns it into a `JsonData`
                // subtree that can be placed under `request.result`.
                string u = JsonMapper.ToJson(new MyRoot()
                {
                    details = { { "word", 1 } }
                });
                requestJson["result"] = JsonMapper.ToObject(u);
                break;
            case AiEngine.RecordType.SQA:
                requestJson["coreType"] = "en.scne.exam"; //情景问答评测
                requestJson["rank"] = 100; //可选 取值范围：1~100
                requestJson["precision"] = 1; //加权系数，值越大越严格，取值：[1, 3]，支持到小数点一位。
                // Expects `refText` shaped as `keywords|answers`, with `^` between items. For
                // example, "red^blue|It is red^It is blue" gives `keyWords` ["red","blue"] and
                // `refText` {"lm":[{"text":"It is red"},{"text":"It is blue"}]}. This replaces the
                // plain string set earlier. Text after a second `|` is ignored. Text with no `|`
                // throws `IndexOutOfRangeException` before `Start`.
                string[] pa = refText.Split('|')[0].Split('^');
                string[] pb = refText.Split('|')[1].Split('^');

                requestJson["keyWords"] = DisKey(pa); //关键词列表，仅限情景问答(en.scne.exam)，可选 l m
                requestJson["refText"] = DisLm(pb); //参考文本，仅限情景问答(en.scne.exam)，可选 no
                MyRoot o = new MyRoot();
                o.details.Add("use_inherit_rank", 1);
                requestJson["result"] = JsonMapper.ToObject(JsonMapper.ToJson(o));
                break;
            case AiEngine.RecordType.TB:
                requestJson["coreType"] = "en.prtl.exam"; //段落问答评测
                requestJson["rank"] = 100; //可选 取值范围：1~100
                requestJson["precision"] = 1; //加权系数，值越大越严格，取值：[1, 3]，支持到小数点一位。
                string[] a = refText.Split('|')[0].Split('^');
                string[] b = refText.Split('|')[1].Split('^');
                requestJson["keyWords"] = DisKey(a); //关键词列表，仅限情景问答(en.scne.exam)，可选 l m
                requestJson["refText"] = DisLm(b); //参考文本，仅限情景问答(en.scne.exam)，可选 no
                MyRoot s = new MyRoot();
                s.details.Add("use_inherit_rank", 1);
                requestJson["result"] = JsonMapper.ToObject(JsonMapper.ToJson(s));
                break;
        }

        string tokenID;
        // `OuterFeed` means audio reaches the engine only through `Feed`. The token ID is not
        // kept, and an `ErrID` of 0 is logged as success.
        RetValue ret = MEngine.Start(new ChivoxAIEngine.AudioSrc.OuterFeed(), out tokenID, cfgJson, MListener);
        Debug.Log("开始评测" + (ret.ErrID == 0 ? "成功" : "失败")+";Time："+DateTime.Now);
    }

    /// <summary>
    /// 关键词列表
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private JsonData DisKey(string[] s)
    {
        // Round-trips the string array through JSON text to get a JSON array, e.g. ["a","b"].
        return JsonMapper.ToObject(JsonMapper.ToJson(s));
    }

    /// <summary>
    /// 分开text正确选项
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private JsonData DisLm(string[] s)
    {
        // Each answer becomes `{"text": answer}` inside an `lm` list. The JSON keys come from the
        // field names `lm` and `text`.
        LmList list = new LmList();
        list.lm = new List<LmItem>();
        foreach (string ss in s)
        {
            list.lm.Add(new LmItem() { text = ss });
        }

        return JsonMapper.ToObject(JsonMapper.ToJson(list));
    }


    /// <summary>
    /// 发送语音码流
    /// </summary>
    /// <param name="buff"></param>
    public void Feed(byte[] buff)
    {
        // Sends the whole buffer. A null `buff` throws before reaching the engine.
        RetValue ret = MEngine.Feed(buff, buff.Length);
        Debug.Log("传入录音数据" + (ret.ErrID == 0 ? "成功" : "失败"));
    }


    /// <summary>
    /// 开始评测
    /// </summary>
    /// <param name="refText">跟读文本</param>
    /// <param name="recordType">评测类型</param>
    /// <param name="recordTime">录音时间 (ms)</param>
    public void Run(string refText, AiEngine.RecordType recordType, int recordTime)
    {
        JsonData cfgJson = new JsonData();
        cfgJson["coreProvideType"] = "cloud"; //云端评测
        cfgJson["app"] = new JsonData();
        cfgJson["app"]["userId"] = Data.loginData.data.account; //使用场景配置
        cfgJson["audio"] = new JsonData();
        cfgJson["audio"]["audioType"] = "wav"; //可选音频参数支持mp3/ogg
        cfgJson["audio"]["channel"] = 1; //可选单声道 声道数
        cfgJson["audio"]["sampleBytes"] = 2; //可选16音频采样至少有数据大小
        cfgJson["audio"]["sampleRate"] = 16000; //可选16000音频采样率
        cfgJson["request"] = new JsonData();
        JsonData requestJson = cfgJson["request"];
        requestJson["refText"] = refText; //评测文本
        requestJson["attachAudioUrl"] = 1; //可选是否把录音文件传到服务器上（0、1

        switch (recordType)
        {
            case AiEngine.RecordType.WORD:
                cfgJson["request"]["coreType"] = "en.word.score"; //请参考文档中支持的coreType类型列表  单词发音
                // Only this overload rewrites word text. It puts spaces around "...", trims, and
                // collapses whitespace runs, so "Wait...now" becomes "Wait ... now". Any exception
                // is swallowed, which keeps the original text.
                if (refText.Contains("..."))
                {
                    try
                    {
                        requestJson["refText"] = Regex.Replace(refText.Replace("...", " ... ").Trim(), @"\s+", " ");
                        Debug.Log(refText + "  " + requestJson["refText"].ToString());
                    }
                    catch (Exception e)
                    {
                    }
                }

                // These are exact, case-sensitive matches: "Tai Chi" becomes "TaiChi", and "do tai
                // chi" becomes "do taichi". Any other casing is sent unchanged.
                if (refText.Equals("Tai Chi"))
                {
                    requestJson["refText"] = "TaiChi";
                }

                if (refText.Equals("do tai chi"))
                {
                    requestJson["refText"] = "do taichi";
                }
                break;
            case AiEngine.RecordType.SENTENCE:
                cfgJson["request"]["coreType"] = "en.sent.score"; //程参考文档中支持的coreType类型列表  句子发音
                break;
            case AiEngine.RecordType.LIMITED:
                cfgJson["request"]["coreType"] = "en.sent.rec"; //限时复述
                break;
            case AiEngine.RecordType.PARAGRAPH:
                cfgJson["request"]["coreType"] = "en.pred.score"; //篇章评测
                string u = JsonMapper.ToJson(new MyRoot()
                {
                    details = { { "word", 1 } }
                });
                cfgJson["request"]["result"] = JsonMapper.ToObject(u);
                break;
            case AiEngine.RecordType.SQA:
                requestJson["coreType"] = "en.scne.exam"; //情景问答评测
                requestJson["rank"] = 100; //可选 取值范围：1~100
                requestJson["precision"] = 1; //加权系数，值越大越严格，取值：[1, 3]，支持到小数点一位。
                string[] pa = refText.Split('|')[0].Split('^');
                string[] pb = refText.Split('|')[1].Split('^');

                requestJson["keyWords"] = DisKey(pa); //关键词列表，仅限情景问答(en.scne.exam)，可选 l m
                requestJson["refText"] = DisLm(pb); //参考文本，仅限情景问答(en.scne.exam)，可选 no
                MyRoot o = new MyRoot();
                o.details.Add("use_inherit_rank", 1);
                requestJson["result"] = JsonMapper.ToObject(JsonMapper.ToJson(o));
                break;
            case AiEngine.RecordType.TB:
                requestJson["coreType"] = "en.prtl.exam"; //段落问答评测
                requestJson["rank"] = 100; //可选 取值范围：1~100
                requestJson["precision"] = 1; //加权系数，值越大越严格，取值：[1, 3]，支持到小数点一位。
                string[] a = refText.Split('|')[0].Split('^');
                string[] b = refText.Split('|')[1].Split('^');
                requestJson["keyWords"] = DisKey(a); //关键词列表，仅限情景问答(en.scne.exam)，可选 l m
                requestJson["refText"] = DisLm(b); //参考文本，仅限情景问答(en.scne.exam)，可选 no
                MyRoot s = new MyRoot();
                s.details.Add("use_inherit_rank", 1);
                requestJson["result"] = JsonMapper.ToObject(JsonMapper.ToJson(s));
                break;
        }


        string tokenID;
        // Recorder duration is the countdown plus one second; for example, `recordTime` 5000 gives
        // `Duration` 6000 ms. `SaveFile` points at `MRocordPath` so `GetAudio` can load the
        // recording afterwards.
        ChivoxAIEngine.AudioSrc.InnerRecorder recorder = new ChivoxAIEngine.AudioSrc.InnerRecorder()
            { recordParam = new ChivoxMedia.RecordParam() { Duration = recordTime + 1000, SaveFile = MRocordPath } };
        Debug.Log("倒计时间：" + recordTime + "录音机时间：" + recorder.recordParam.Duration);
        MEngine.Start(recorder, out tokenID, cfgJson, MListener);
    }


    public void Stop()
    {
        // Ends the current session through the engine; the outcome arrives through the listener.
        RetValue ret = MEngine.Stop();
        Debug.Log("停止评测" + (ret.ErrID == 0 ? "成功" : "失败"));
    }

    public void Cancel()
    {
        // Aborts the current session; only the return code is logged here.
        RetValue ret = MEngine.Cancel();
        Debug.Log("取消评测" + (ret.ErrID == 0 ? "成功" : "失败"));
    }

    /// <summary>
    /// 播放录音
    /// </summary>
    public void PlayBack(AudioSource source)
    {
        // `GetAudio` returns null when no recording exists, and that null becomes the clip before
        // `Play`.
        source.clip = GetAudio();
        source.Play();
    }

    public AudioClip GetAudio()
    {
        if (System.IO.File.Exists(MRocordPath))
        {
            // The loop spins on the calling thread until loading finishes, so this method returns
            // only after the file is read.
            WWW ww = new WWW("file://" + MRocordPath);
            while (!ww.isDone)
            {
            }

            if (ww.isDone)
            {
                return ww.GetAudioClip();
            }
        }

        Debug.Log("GetAudioNull");
        return null;
    }

    /// <summary>
    /// 销毁
    /// </summary>
    public void DeleteEngine()
    {
        // Releases the engine but leaves the `MEngine` reference set.
        MEngine.Destroy();
    }
}

/// <summary>
/// Serialized as {"details":{...}}; each dictionary entry becomes a numeric field under
/// `request.result.details`.
/// </summary>
public class MyRoot
{
    public Dictionary<string, double> details = new Dictionary<string, double>();
}

/// <summary>
/// Holds a word with a nested list of string lists under `pron`.
/// </summary>
public class MyPron
{
    public string word;
    public List<List<string>> pron;
}

public class MyWordList
{
    public List<MyPron> myPron;
}
