/*
 * Handles speech-evaluation results, tracks session time and runs the save-and-quit sequence, and
 * also supplies shared UI helpers. A result arrives as a JSON string, either through
 * startEngineCallback (queued and parsed on the next Update) or through SsEngineCallBack (parsed
 * at once). Its coreType selects a parser that fills the static Chivox fields and notifies
 * voiceModule, the component callbacks and either the sales record save or the action delegate.
 * Update also adds frame time to Data.runTime, shows a countdown panel and quits at
 * Constants.MaxTime. A quit while logged in is cancelled until three server updates have each set
 * their flag, after which CloseOtherprocess cleans up and quits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AILayer;
using CP.ProChart;
using DG.Tweening;
using LitJson;
using System.IO;
using DevelopEngine;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

public class CoreEngine : MonoBehaviour
{
    /// <summary>
    /// Filled in Start and again on demand by Get, each time by looking up the first CoreEngine in
    /// the scene.
    /// </summary>
    private static CoreEngine instance = null;
    /// <summary>
    /// When true, an error result in Update shows the Canvas child AILASFail instead of the error
    /// dialog. It is reset to false after every processed result, so that path can apply to at most
    /// one result at a time.
    /// </summary>
    public static bool isFirst = false; //引擎资源是否下载
    private ErrorPanelCtrl _errorPanel;
    public GameObject confirmDialog;

    private RectTransform hintObj;
    public static bool isClose = true;
    /// <summary>
    /// Set by startEngineCallback and consumed by Update, so a stored result is parsed on the next
    /// frame rather than inside the callback.
    /// </summary>
    private bool isResult = false; //引擎是否返回评测结果

    /// <summary>
    /// Notified after each result; the method it receives depends on the result type (word,
    /// sentence or paragraph).
    /// </summary>
    public VoiceModule voiceModule;

    /// <summary>
    /// Text of the countdown HintPanel. It stays null until Data.runTime first reaches
    /// Constants.HintTime, and being non-null is what stops UpdateTime from creating a second
    /// panel.
    /// </summary>
    private Text timeObj;

    /// <summary>
    /// Invoked after each non-sales result. For sales logins it runs only after UpdateChivoxTime
    /// succeeds with a remaining count above zero.
    /// </summary>
    public Action action;
    /// <summary>
    /// Set once runtime reaches Constants.MaxTime, which stops both the countdown updates and
    /// repeated quit calls.
    /// </summary>
    public static bool isQuit = false;

    /// <summary>
    /// Attempt counter shared by SaveCallRecord and UpdateChivoxTime. Each attempt adds one, and a
    /// failure while it is above 3 shows the exit dialog instead of retrying. Counting from 0, that
    /// allows four attempts, since the fourth failure sees 4 &gt; 3.
    /// </summary>
    private int SendTime = 0;//与服务器交互次数

    void Start()
    {
        instance = FindObjectOfType<CoreEngine>();
        this.isResult = false;
    }

    /// <summary>
    /// Starts true, so sales logouts need no AI-engine update. WantToQuit sets it false for other
    /// logins, and CloseOtherprocess waits for it.
    /// </summary>
    private bool isUpdateUserAiEngine = true;

    void Update()
    {
        // Runtime counts only while logged in, while Data.IsTime is set and while
        // Director.isSubject is false.
        if (Director.IsLogin && Data.IsTime&&!Director.isSubject)
        {
            Data.runTime += Time.deltaTime;
            UpdateTime();
        }

        // RecordTools and the AiEngineManager singleton are pumped every frame, whether or not a
        // result is pending.
        RecordTools.Update();
        Singleton<AiEngineManager>.Instance.Update();
        if (this.isResult)
        {
            // The flag is cleared before parsing. If parsing throws, the same result is then not
            // parsed again on every following frame.
            this.isResult = false;
            Debug.Log("<color=blue><b>[CoreEngine.Update()]</b></color>" + Chivox.Result);
            string json = Chivox.Result;
            JsonData jd = JsonMapper.ToObject(json);

            List<String> phoneList = new List<string>();
            List<int> phoneScoreList = new List<int>();

            // Either component may be missing from this GameObject; Unity's null check later skips
            // whichever is absent.
            GameModule module = gameObject.GetComponent<GameModule>();
            GameBase baseModule = gameObject.GetComponent<GameBase>();

            // A result that contains errId takes the error path. That path runs none of the
            // component callbacks, record saving, action or wavetime bookkeeping below.
            if (jd.Contains("errId"))
            {
                LogManager.Log(Chivox.Result);
                if (isFirst)
                {
                    // Canvas and AILASFail are looked up by name; if AILASFail is absent, nothing
                    // is shown and voiceModule is not notified.
                    if (GameObject.Find("Canvas").transform.Find("AILASFail") != null)
                    {
                        GameObject.Find("Canvas").transform.Find("AILASFail").gameObject.SetActive(true);
                    }
                }
                else
                {
                    // Any running record timer is stopped before the dialog appears. The dialog
                    // shows errId and error with only the Yes button, which just hides the dialog.
                    if (RecordTools.IsTime)
                    {
                        RecordTools.StopTime(true);
                    }
                    string errorid = jd["errId"].ToString();
                    string error = jd["error"].ToString();
                    ConfirmDialog("评测失败，错误代码：" + errorid + "\n" + error, () => { Get.confirmDialog.SetActive(false); },
                        () => { }, false);
                    if (voiceModule)
                    {
                        voiceModule.onReturnSentenceReceived();
                    }
                }
            }
            else
            {
                // Constants.isAiEngine picks between two result layouts. This branch reads the
                // word score from result.pron and paragraph refText from params.request. The else
                // branch reads result.overall and a top-level refText.
                if (Constants.isAiEngine)
                {
                    // The request's coreType is echoed back in params.request and decides which
                    // parser runs; an unknown value reaches the default case.
                    string coreType = jd["params"]["request"]["coreType"].ToString();

                    Debug.Log(coreType);

                    switch (coreType)
                    {
                        case "en.word.score":
                            Chivox.WordGrade = int.Parse(jd["result"]["pron"].ToString());
                            Chivox.Charalist.Clear();

                            // suiPhone holds the previous phone, or the merged phone after a
                            // merge, and carries across detail entries. When previous plus current
                            // forms an entry in Constants.addIPAList, the last entry of all three
                            // lists is replaced rather than a new one added. Example: "a" scored
                            // 80 followed by "b" scored 71, with "ab" listed, becomes one "ab"
                            // entry scored (80+71)/2 = 75 by integer division.
                            string suiPhone = string.Empty;
                            for (int i = 0; i < jd["result"]["details"].Count; i++)
                            {
                                if (jd["result"]["details"][i].Contains("phone"))
                                {
                                    for (int j = 0; j < jd["result"]["details"][i]["phone"].Count; j++)
                                    {
                                        string phone = jd["result"]["details"][i]["phone"][j]["char"].ToString();
                                        int phonescore = int.Parse(jd["result"]["details"][i]["phone"][j]["score"].ToString());
                                        // phoneList, phoneScoreList and Chivox.Charalist are kept
                                        // index-aligned, so a merge must rewrite the last slot of
                                        // all three together.
                                        if (Constants.addIPAList.Contains(suiPhone + phone))
                                        {
                                            phone = suiPhone + phone;
                                            phonescore = (phoneScoreList[phoneScoreList.Count - 1] + phonescore) / 2;
                                            phoneList[phoneList.Count - 1] = phone;
                                            phoneScoreList[phoneScoreList.Count - 1] = phonescore;
                                            WordBankData.WordBankObj.CharaObj save =
                                                new WordBankData.WordBankObj.CharaObj(phone, phonescore);
                                            Chivox.Charalist[Chivox.Charalist.Count - 1] = save;
                                        }
                                        else
                                        {
                                            phoneList.Add(phone);
                                            phoneScoreList.Add(phonescore);
                                            WordBankData.WordBankObj.CharaObj save =
                                                new WordBankData.WordBankObj.CharaObj(phone, phonescore);
                                            Chivox.Charalist.Add(save);
                                        }

                                        suiPhone = phone;
                                    }
                                }
                            }

                            // onReturnValueReceived gets the whole-word grade plus the aligned
                            // phone names and scores built above.
                            int score = Chivox.WordGrade;
                            if (voiceModule)
                            {
                                voiceModule.onReturnValueReceived(score, phoneList, phoneScoreList);
                            }
                            break;

                        case "en.sent.score":
                            Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                            Chivox.Integrity = int.Parse(jd["result"]["integrity"].ToString());
                            Chivox.Accuracy = int.Parse(jd["result"]["accuracy"].ToString());
                            Chivox.FluencyOverall = int.Parse(jd["result"]["fluency"]["overall"].ToString());

                            Chivox.Charalist.Clear();

                            // A detail without a score key is still added with -1, so Charalist
                            // keeps one entry per returned char.
                            for (int i = 0; i < jd["result"]["details"].Count; i++)
                            {
                                if (jd["result"]["details"][i].Contains("score"))
                                {
                                    Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(
                                        jd["result"]["details"][i]["char"].ToString(),
                                        int.Parse(jd["result"]["details"][i]["score"].ToString())));
                                }
                                else
                                {
                                    Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(
                                        jd["result"]["details"][i]["char"].ToString(), -1));
                                }
                            }

                            if (voiceModule)
                            {
                                voiceModule.onReturnSentenceReceived();
                            }

                            break;

                        case "en.sent.rec":
                            // conf is parsed as a float and truncated, then it must be strictly
                            // above 75. Example: "75.9" becomes 75 and fails, so WordGrade is
                            // forced to 0 and SentRec is left untouched.
                            Chivox.WordGrade = (int) float.Parse(jd["result"]["conf"].ToString());
                            if (Chivox.WordGrade > 75)
                            {
                                Chivox.SentRec = jd["result"]["rec"].ToString();
                                Chivox.ChooseSentence();
                            }
                            else
                            {
                                Chivox.WordGrade = 0;
                            }

                            if (voiceModule)
                            {
                                voiceModule.onReturnSentenceReceived();
                            }

                            break;
                        
                    case "en.pred.score":
                            // Paragraph results flatten every word of every sentence into
                            // Charalist, with -1 for unscored words. SensScoreList maps sentence
                            // text to that sentence's truncated score.
                            Chivox.refText = (jd["params"]["request"]["refText"].ToString());
                            Chivox.WordGrade = (int) float.Parse(jd["result"]["overall"].ToString());
                            Chivox.Charalist.Clear();
                            Chivox.SensScoreList.Clear();
                            Chivox.Integrity = (int) float.Parse(jd["result"]["integrity"].ToString());
                            Chivox.Accuracy = (int) float.Parse(jd["result"]["pron"].ToString());
                            Chivox.FluencyOverall = (int) float.Parse(jd["result"]["fluency"]["overall"].ToString());

                            for (int i = 0; i < jd["result"]["details"].Count; i++)
                            {
                                for (int j = 0; j < jd["result"]["details"][i]["words"].Count; j++)
                                {
                                    if (jd["result"]["details"][i]["words"][j].Contains("score"))
                                    {
                                        Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(
                                            jd["result"]["details"][i]["words"][j]["text"].ToString(),
                                            (int) float.Parse(jd["result"]["details"][i]["words"][j]["score"]
                                                .ToString())));
                                    }
                                    else
                                    {
                                        Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(
                                            jd["result"]["details"][i]["words"][j]["text"].ToString(), -1));
                                    }
                                }

                                // Only the first sentence with a given text gets a score entry; a
                                // later sentence with identical text is skipped by this key check.
                                if (!Chivox.SensScoreList.ContainsKey(jd["result"]["details"][i]["text"].ToString()))
                                {
                                    Chivox.SensScoreList.Add(jd["result"]["details"][i]["text"].ToString(),
                                        (int) float.Parse(jd["result"]["details"][i]["score"].ToString()));
                                }
                            }

                            if (voiceModule)
                            {
                                // Paragraph results use onReturnParagraphReceived, unlike the
                                // sentence-level types.
                                voiceModule.onReturnParagraphReceived();
                            }

                            break;
                        // The scene and prtl exam types store only the overall grade.
                        case "en.scne.exam":
                            Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                            Debug.Log(int.Parse(jd["result"]["overall"].ToString()));
                            if (voiceModule)
                            {
                                voiceModule.onReturnSentenceReceived();
                            }

                            break;
                        case "en.prtl.exam":
                            Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                            Debug.Log(int.Parse(jd["result"]["overall"].ToString()));
                            if (voiceModule)
                            {
                                voiceModule.onReturnSentenceReceived();
                            }

                            break;
                        default:
                            // An unknown coreType throws out of Update, so the flag resets,
                            // IsCalculating and the usage counter at the end of this block are not
                            // reached for that result.
                            throw new Exception("Unsupported RecordType");
                    }
                }
                else
                {
                    string coreType = jd["params"]["request"]["coreType"].ToString();

                    Debug.Log(coreType);

                    switch (coreType)
                    {
                        case "en.word.score":
                            Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                            Chivox.Charalist.Clear();

                            for (int i = 0; i < jd["result"]["details"].Count; i++)
                            {
                                if (jd["result"]["details"][i].Contains("phone"))
                                {
                                    for (int j = 0; j < jd["result"]["details"][i]["phone"].Count; j++)
                                    {
                                        string phone = jd["result"]["details"][i]["phone"][j]["char"].ToString();
                                        int phonescore = int.Parse(jd["result"]["details"][i]["phone"][j]["score"].ToString());
                                        // In this layout phones are only renamed through
                                        // Constants.SetIpaDic, never merged, so each returned
                                        // phone gives exactly one entry.
                                        if (Constants.SetIpaDic.ContainsKey(phone))
                                        {
                                            phone = Constants.SetIpaDic[phone];
                                        }

                                        phoneList.Add(phone);
                                        phoneScoreList.Add(phonescore);
                                        WordBankData.WordBankObj.CharaObj save =
                                            new WordBankData.WordBankObj.CharaObj(phone, phonescore);
                                        Chivox.Charalist.Add(save);
                                    }
                                }
                            }

                            int score = Chivox.WordGrade;
                            if (voiceModule)
                            {
                                voiceModule.onReturnValueReceived(score, phoneList, phoneScoreList);
                            }

                            break;

                        case "en.sent.score":
                            Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                            Chivox.Integrity = int.Parse(jd["result"]["integrity"].ToString());
                            Chivox.Accuracy = int.Parse(jd["result"]["accuracy"].ToString());
                            Chivox.FluencyOverall = int.Parse(jd["result"]["fluency"]["overall"].ToString());

                            Chivox.Charalist.Clear();
                            // successObj is a queue of scored words that are matched in order
                            // against refText.
                            List<WordBankData.WordBankObj.CharaObj> successObj
                                = new List<WordBankData.WordBankObj.CharaObj>();
                            string refText = jd["refText"].ToString();
                            Debug.Log(refText);
                            for (int i = 0; i < jd["result"]["details"].Count; i++)
                            {
                                successObj.Add(new WordBankData.WordBankObj.CharaObj(
                                    jd["result"]["details"][i]["char"].ToString(),
                                    int.Parse(jd["result"]["details"][i]["score"].ToString())));
                            }

                            // Walks refText character by character. At each position it tests only
                            // the first unmatched word, case-insensitively. A match adds the
                            // scored word and skips past it; otherwise the single character is
                            // added with -1. Example: refText "Hi, Bob" with words hi and bob
                            // gives hi, "," (-1), " " (-1), bob. If a word never matches, later
                            // words are never used either.
                            for (int i = 0; i < refText.Length; i++)
                            {
                                // The length check keeps ToCharArray within refText; near the end,
                                // leftover characters fall to the -1 branch.
                                if (successObj.Count != 0 && i + successObj[0].chara.Length <= refText.Length)
                                {
                                    char[] chars = refText.ToCharArray(i, successObj[0].chara.Length);
                                    if (String.Join("", chars).ToLower().Equals(successObj[0].chara.ToLower()))
                                    {
                                        WordBankData.WordBankObj.CharaObj save = successObj[0];
                                        i = i + successObj[0].chara.Length - 1;
                                        successObj.RemoveAt(0);
                                        Chivox.Charalist.Add(save);
                                    }
                                    else
                                    {
                                        char c = refText[i];
                                        WordBankData.WordBankObj.CharaObj save =
                                            new WordBankData.WordBankObj.CharaObj(c.ToString(), -1);
                                        Chivox.Charalist.Add(save);
                                    }
                                }
                                else
                                {
                                    char c = refText[i];
                                    WordBankData.WordBankObj.CharaObj save =
                                        new WordBankData.WordBankObj.CharaObj(c.ToString(), -1);
                                    Chivox.Charalist.Add(save);
                                }
                            }

                            if (voiceModule)
                            {
                                voiceModule.onReturnSentenceReceived();
                            }

                            break;

                        // An overall score of 30 or more is required. result.index is 1-based into
                        // params.request.lm, so index 2 selects lm[1], whose text becomes SentRec.
                        case "en.pcha.score":
                            Chivox.WordGrade = (int) float.Parse(jd["result"]["overall"].ToString());
                            if (Chivox.WordGrade >= 30)
                            {
                                int index = int.Parse(jd["result"]["index"].ToString());
                                Chivox.SentRec = jd["params"]["request"]["lm"][index - 1]["text"].ToString();
                                Chivox.ChooseSentence();
                            }
                            else
                            {
                                Chivox.WordGrade = 0;
                            }

                            if (voiceModule)
                            {
                                voiceModule.onReturnSentenceReceived();
                            }

                            break;

                        case "en.pred.score":
                            // In this layout fluency is a plain number rather than an object with
                            // overall, and sentence words sit under snt_details with a char key.
                            Chivox.refText = (jd["refText"].ToString());
                            Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                            Chivox.Charalist.Clear();
                            Chivox.SensScoreList.Clear();
                            Chivox.Integrity = (int) float.Parse(jd["result"]["integrity"].ToString());
                            Chivox.Accuracy = (int) float.Parse(jd["result"]["pron"].ToString());
                            Chivox.FluencyOverall = (int) float.Parse(jd["result"]["fluency"].ToString());

                            for (int i = 0; i < jd["result"]["details"].Count; i++)
                            {
                                for (int j = 0; j < jd["result"]["details"][i]["snt_details"].Count; j++)
                                {
                                    if (jd["result"]["details"][i]["snt_details"][j].Contains("score"))
                                    {
                                        Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(
                                            jd["result"]["details"][i]["snt_details"][j]["char"].ToString(),
                                            (int) float.Parse(jd["result"]["details"][i]["snt_details"][j]["score"]
                                                .ToString())));
                                    }
                                    else
                                    {
                                        Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(
                                            jd["result"]["details"][i]["snt_details"][j]["char"].ToString(), -1));
                                    }
                                }

                                if (!Chivox.SensScoreList.ContainsKey(jd["result"]["details"][i]["text"].ToString()))
                                {
                                    Chivox.SensScoreList.Add(jd["result"]["details"][i]["text"].ToString(),
                                        (int) float.Parse(jd["result"]["details"][i]["score"].ToString()));
                                }
                            }

                            if (voiceModule)
                            {
                                voiceModule.onReturnParagraphReceived();
                            }

                            break;
                        // pqan and pict store only the grade and, in this path, notify no
                        // voiceModule method.
                        case "en.pqan.score":
                            Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                            Debug.Log(int.Parse(jd["result"]["overall"].ToString()));
                            break;
                        case "en.pict.score":
                            Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                            Debug.Log(int.Parse(jd["result"]["overall"].ToString()));
                            break;
                        default:
                            throw new Exception("Unsupported RecordType");
                    }
                }

                // Every successful result calls WitRSpeakLink, then GameModule, then GameBase,
                // each only if present, before the account-specific step.
                if (WitRSpeakLink.instance != null)
                {
                    WitRSpeakLink.instance.CallBack();
                }

                if (module)
                {
                    module.Callback();
                }

                if (baseModule)
                {
                    baseModule.Callback();
                }

                // Sales logins save the result's recordId first; action then waits for
                // UpdateChivoxTime to confirm a remaining count. Other logins invoke action at
                // once, and the logs only report whether one was set.
                if (Data.loginData.data.type == "sales")
                {
                    string recordid = jd["recordId"].ToString();
                    SaveCallRecord(recordid);
                }
                else
                {
                    if (action == null)
                    {
                        Debug.Log("无回调");
                    }
                    else
                    {
                        Debug.Log("回调");
                    }

                    action?.Invoke();
                }

                if (SpeakListenTimesManager.Instance.isTime)
                {
                    // wavetime is treated as milliseconds; 2500 adds 2.5 to the listening-time
                    // total.
                    SpeakListenTimesManager.Instance.AddTime(float.Parse(jd["result"]["wavetime"].ToString()) / 1000f);
                }
            }

            this.isResult = false;
            isFirst = false;
            if (voiceModule)
            {
                // Reset after every processed result, error or success.
                voiceModule.IsCalculating = false;
            }

            // Counts every parsed result, including error results. WantToQuit reports the total
            // through UpdateUserAiEngine.
            Data.userAiEngineTimes++;
        }
    }
    
    /// <summary>
    /// Shows only the code with a Yes-only dialog and notifies voiceModule; it leaves
    /// IsCalculating, isFirst and the usage counter unchanged.
    /// </summary>
    public void ErrorCallBack(string code)
    {
        ConfirmDialog("评测失败，错误代码：" + code, () => { Get.confirmDialog.SetActive(false); }, () => { }, false);
        if (voiceModule)
        {
            voiceModule.onReturnSentenceReceived();
        }
    }

    /// <summary>
    /// Parses immediately, using the same layout as the non-isAiEngine branch of Update, with these
    /// differences. Errors never use the AILASFail panel. pcha results go through Chivox.SetSentRec
    /// with a 0-based index. pqan and pict also notify voiceModule. Data.userAiEngineTimes is not
    /// incremented.
    /// </summary>
    public void SsEngineCallBack(string res)
    {
        Chivox.Result = res;
        Debug.Log("<color=blue><b>[CoreEngine.Update()]</b></color>" + Chivox.Result);
        string json = Chivox.Result;
        JsonData jd = JsonMapper.ToObject(json);

        List<String> phoneList = new List<string>();
        List<int> phoneScoreList = new List<int>();

        GameModule module = gameObject.GetComponent<GameModule>();
        GameBase baseModule = gameObject.GetComponent<GameBase>();

        if (jd.Contains("errId"))
        {
            LogManager.Log(Chivox.Result);
            if (RecordTools.IsTime)
            {
                RecordTools.StopTime(true);
            }

            string errorid = jd["errId"].ToString();
            string error = jd["error"].ToString();
            ConfirmDialog("评测失败，错误代码：" + errorid + "\n" + error, () => { Get.confirmDialog.SetActive(false); },
                () => { }, false);
            if (voiceModule)
            {
                voiceModule.onReturnSentenceReceived();
            }
        }
        else
        {
            string coreType = jd["params"]["request"]["coreType"].ToString();

            Debug.Log(coreType);

            switch (coreType)
            {
                case "en.word.score":
                    Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                    Chivox.Charalist.Clear();

                    for (int i = 0; i < jd["result"]["details"].Count; i++)
                    {
                        if (jd["result"]["details"][i].Contains("phone"))
                        {
                            for (int j = 0; j < jd["result"]["details"][i]["phone"].Count; j++)
                            {
                                string phone = jd["result"]["details"][i]["phone"][j]["char"].ToString();
                                int phonescore = int.Parse(jd["result"]["details"][i]["phone"][j]["score"].ToString());
                                if (Constants.SetIpaDic.ContainsKey(phone))
                                {
                                    phone = Constants.SetIpaDic[phone];
                                }

                                phoneList.Add(phone);
                                phoneScoreList.Add(phonescore);
                                WordBankData.WordBankObj.CharaObj save =
                                    new WordBankData.WordBankObj.CharaObj(phone, phonescore);
                                Chivox.Charalist.Add(save);
                            }
                        }
                    }

                    int score = Chivox.WordGrade;
                    if (voiceModule)
                    {
                        voiceModule.onReturnValueReceived(score, phoneList, phoneScoreList);
                    }

                    break;

                case "en.sent.score":
                    Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                    Chivox.Integrity = int.Parse(jd["result"]["integrity"].ToString());
                    Chivox.Accuracy = int.Parse(jd["result"]["accuracy"].ToString());
                    Chivox.FluencyOverall = int.Parse(jd["result"]["fluency"]["overall"].ToString());

                    Chivox.Charalist.Clear();
                    List<WordBankData.WordBankObj.CharaObj> successObj = new List<WordBankData.WordBankObj.CharaObj>();
                    string refText = jd["refText"].ToString();
                    Debug.Log(refText);
                    for (int i = 0; i < jd["result"]["details"].Count; i++)
                    {
                        successObj.Add(new WordBankData.WordBankObj.CharaObj(
                            jd["result"]["details"][i]["char"].ToString(),
                            int.Parse(jd["result"]["details"][i]["score"].ToString())));
                    }

                    for (int i = 0; i < refText.Length; i++)
                    {
                        if (successObj.Count != 0 && i + successObj[0].chara.Length <= refText.Length)
                        {
                            char[] chars = refText.ToCharArray(i, successObj[0].chara.Length);
                            if (String.Join("", chars).ToLower().Equals(successObj[0].chara.ToLower()))
                            {
                                WordBankData.WordBankObj.CharaObj save = successObj[0];
                                i = i + successObj[0].chara.Length - 1;
                                successObj.RemoveAt(0);
                                Chivox.Charalist.Add(save);
                            }
                            else
                            {
                                char c = refText[i];
                                WordBankData.WordBankObj.CharaObj save =
                                    new WordBankData.WordBankObj.CharaObj(c.ToString(), -1);
                                Chivox.Charalist.Add(save);
                            }
                        }
                        else
                        {
                            char c = refText[i];
                            WordBankData.WordBankObj.CharaObj save =
                                new WordBankData.WordBankObj.CharaObj(c.ToString(), -1);
                            Chivox.Charalist.Add(save);
                        }
                    }

                    if (voiceModule)
                    {
                        voiceModule.onReturnSentenceReceived();
                    }

                    break;

                case "en.pcha.score":
                    Chivox.WordGrade = (int) float.Parse(jd["result"]["overall"].ToString());
                    if (Chivox.WordGrade >= 30)
                    {
                        // result.index is 1-based, so it is reduced by one before SetSentRec;
                        // index 1 becomes 0.
                        int indx = int.Parse(jd["result"]["index"].ToString()) - 1;
                        Chivox.SetSentRec(indx);
                    }
                    else
                    {
                        Chivox.WordGrade = 0;
                    }

                    if (voiceModule)
                    {
                        voiceModule.onReturnSentenceReceived();
                    }

                    break;

                case "en.pred.score":
                    Chivox.refText = (jd["refText"].ToString());
                    Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                    Chivox.Charalist.Clear();
                    Chivox.SensScoreList.Clear();
                    Chivox.Integrity = (int) float.Parse(jd["result"]["integrity"].ToString());
                    Chivox.Accuracy = (int) float.Parse(jd["result"]["pron"].ToString());
                    Chivox.FluencyOverall = (int) float.Parse(jd["result"]["fluency"].ToString());

                    for (int i = 0; i < jd["result"]["details"].Count; i++)
                    {
                        for (int j = 0; j < jd["result"]["details"][i]["snt_details"].Count; j++)
                        {
                            if (jd["result"]["details"][i]["snt_details"][j].Contains("score"))
                            {
                                Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(
                                    jd["result"]["details"][i]["snt_details"][j]["char"].ToString(),
                                    (int) float.Parse(jd["result"]["details"][i]["snt_details"][j]["score"]
                                        .ToString())));
                            }
                            else
                            {
                                Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(
                                    jd["result"]["details"][i]["snt_details"][j]["char"].ToString(), -1));
                            }
                        }

                        if (!Chivox.SensScoreList.ContainsKey(jd["result"]["details"][i]["text"].ToString()))
                        {
                            Chivox.SensScoreList.Add(jd["result"]["details"][i]["text"].ToString(),
                                (int) float.Parse(jd["result"]["details"][i]["score"].ToString()));
                        }
                    }

                    if (voiceModule)
                    {
                        voiceModule.onReturnParagraphReceived();
                    }

                    break;
                case "en.pqan.score":
                    Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                    Debug.Log(int.Parse(jd["result"]["overall"].ToString()));
                    if (voiceModule)
                    {
                        voiceModule.onReturnSentenceReceived();
                    }

                    break;
                case "en.pict.score":
                    Chivox.WordGrade = int.Parse(jd["result"]["overall"].ToString());
                    Debug.Log(int.Parse(jd["result"]["overall"].ToString()));
                    if (voiceModule)
                    {
                        voiceModule.onReturnSentenceReceived();
                    }

                    break;
                default:
                    throw new Exception("Unsupported RecordType");
            }

            if (WitRSpeakLink.instance != null)
            {
                WitRSpeakLink.instance.CallBack();
            }

            if (module)
            {
                module.Callback();
            }

            if (baseModule)
            {
                baseModule.Callback();
            }

            if (Data.loginData.data.type == "sales")
            {
                string recordid = jd["recordId"].ToString();
                SaveCallRecord(recordid);
            }
            else
            {
                if (action == null)
                {
                    Debug.Log("无回调");
                }
                else
                {
                    Debug.Log("回调");
                }

                action?.Invoke();
            }

            if (SpeakListenTimesManager.Instance.isTime)
            {
                SpeakListenTimesManager.Instance.AddTime(float.Parse(jd["result"]["wavetime"].ToString()) / 1000f);
            }
        }

        // Clearing isResult also drops any result from startEngineCallback that Update has not yet
        // parsed; Chivox.Result was already overwritten above.
        this.isResult = false;
        isFirst = false;
        if (voiceModule)
        {
            voiceModule.IsCalculating = false;
        }
    }

    /// <summary>
    /// Each failed save retries recursively through SendTime. On success SendTime returns to 0 and
    /// the remaining-count update starts, so that update gets its own four attempts.
    /// </summary>
    private void SaveCallRecord(string recordid)
    {
        SendTime++;
        StartCoroutine(WebTools.SaveCallRecord(recordid, (b) =>
        {
            if (b)
            {
                SendTime = 0;
                UpdateChivoxTime();
            }
            else
            {
                if (SendTime > 3)
                {
                    // Yes hides the dialog and quits; there is no cancel button.
                    ConfirmDialog("网络出现问题，点击确定按钮退出。", () =>
                    {
                        confirmDialog.gameObject.SetActive(false);
                        Application.Quit();
                    }, () => { }, false);
                }
                else
                {
                    SaveCallRecord(recordid);
                }
            }
        }));
    }

    public void UpdateVoiceModule()
    {
        if (voiceModule)
        {
            voiceModule.onReturnSentenceReceived();
        }
    }

    /// <summary>
    /// SendTime is not reset after a successful count update, so the next SaveCallRecord starts
    /// from the value left here. Example: a first-try success leaves 1, and the next save begins at
    /// 2.
    /// </summary>
    private void UpdateChivoxTime()
    {
        SendTime++;
        StartCoroutine(WebTools.UpdateChivoxTime((bo) =>
        {
            if (bo)
            {
                Debug.Log("<color=red>剩余评测次数：" + Data.cardObj.countremain + "</color>");
                // Only a positive Data.cardObj.countremain runs action; zero or less shows an
                // exit-only dialog.
                if (Data.cardObj.countremain > 0)
                {
                    action?.Invoke();
                }
                else
                {
                    ConfirmDialog("您的评测次数已经用完。", () =>
                    {
                        confirmDialog.gameObject.SetActive(false);
                        Application.Quit();
                    }, () => { }, false);
                }
            }
            else
            {
                if (SendTime > 3)
                {
                    ConfirmDialog("网络出现问题，点击确定按钮退出。", () => { Application.Quit(); }, () => { }, false);
                }
                else
                {
                    UpdateChivoxTime();
                }
            }
        }, 1));
    }

    /// <summary>
    /// Stores the result and raises the flag only; parsing, callbacks and counting happen in the
    /// next Update.
    /// </summary>
    public void startEngineCallback(string result)
    {
        Chivox.Result = result;
        this.isResult = true;
    }

    private void UpdateTime()
    {
        // The panel is created only once. Later frames skip this because timeObj is set, and
        // isQuit stops creation after the time limit.
        if (Data.runTime >= Constants.HintTime && timeObj == null && !isQuit)
        {
            GameObject canvas = GameObject.Find("Canvas");
            GameObject obj = Instantiate(Resources.Load<GameObject>(Constants.pathPrefabRes + "HintPanel"));
            HintPanel hintPanel = obj.GetComponent<HintPanel>();
            hintPanel.Init(0.02f);
            obj.gameObject.transform.SetParent(canvas.transform, false);
            obj.gameObject.transform.SetAsLastSibling();
            timeObj = hintPanel.timeText;
        }

        if (Data.runTime >= Constants.HintTime && !isQuit)
        {
            // Remaining seconds become minutes:seconds. Example: 125.4 left gives floor(2.09) = 2
            // and 5.4 formatted "05", so "2:05".
            float timeObj1 = Constants.MaxTime - Data.runTime;
            float minute = Mathf.Floor(timeObj1 / 60);
            string second = (timeObj1 % 60).ToString("00");
            // Formatting with "00" rounds, so 59.7 seconds would show "0:60". The minute is then
            // rounded up and seconds set to "00", giving "1:00".
            if (second == "60")
            {
                minute = Mathf.Ceil((timeObj1 / 60));
                second = "00";
            }
            
            string m = minute.ToString();
            string s = second;
            timeObj.text = m + ":" + s;
        }

        // On reaching MaxTime, isQuit stops this block from repeating and Quit is requested. For a
        // logged-in user, OnApplicationQuit then cancels it and starts the save sequence.
        if (Data.runTime >= Constants.MaxTime && !isQuit)
        {
            Debug.Log("退出");
            if (!isQuit)
            {
                isQuit = true;
            }

            Application.Quit();
        }
    }

    /// <summary>
    /// Returns the cached instance, searching the scene only when none is cached.
    /// </summary>
    public static CoreEngine Get
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CoreEngine>();
            }

            return instance;
        }
    }

    /// <summary>
    /// 错误提示弹窗
    /// </summary>
    /// <param name="pErrorMessage"></param>
    public void Error(string pErrorMessage)
    {
        // The panel is loaded from Resources, placed under Canvas once and reused for later
        // messages.
        if (_errorPanel == null)
        {
            GameObject canvas = GameObject.Find("Canvas");
            string path = Constants.pathPrefabRes + "ErrorPanel";
            _errorPanel = Instantiate(Resources.Load<ErrorPanelCtrl>(path));
            _errorPanel.gameObject.transform.SetParent(canvas.transform, false);
            _errorPanel.gameObject.transform.SetAsLastSibling();
            _errorPanel.gameObject.SetActive(true);
        }

        _errorPanel.ShowError(pErrorMessage);
    }

    /// <summary>
    /// All callers share one dialog, created lazily under Canvas. Each call replaces the message
    /// and both button listeners, so only the latest caller's callbacks fire. cancelEnabled shows
    /// or hides NoButton, while YesButton's active state is left as it was.
    /// </summary>
    public void ConfirmDialog(string pMessage, UnityAction onConfirmYesClicked, UnityAction onConfirmNoClicked,
        bool cancelEnabled = true)
    {
        if (confirmDialog == null)
        {
            GameObject canvas = GameObject.Find("Canvas");
            string path = Constants.pathPrefabRes + "ConfirmGroup";
            confirmDialog = Instantiate(Resources.Load<GameObject>(path));
            confirmDialog.gameObject.transform.SetParent(canvas.transform, false);
        }

        // Moving it to the last sibling draws the dialog above other Canvas children on every
        // call, not only on creation.
        confirmDialog.gameObject.transform.SetAsLastSibling();
        confirmDialog.gameObject.SetActive(true);
        confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text = pMessage;
        GameObject c = confirmDialog.transform.Find("ConfirmDialog/NoButton").gameObject;
        c.SetActive(cancelEnabled);
        // RemoveAllListeners clears listeners added at runtime, so callbacks from earlier dialogs
        // don't pile up on the shared buttons.
        c.GetComponent<Button>().onClick.RemoveAllListeners();
        c.GetComponent<Button>().onClick.AddListener(onConfirmNoClicked);
        confirmDialog.transform.Find("ConfirmDialog/YesButton").GetComponent<Button>().onClick
            .RemoveAllListeners();
        confirmDialog.transform.Find("ConfirmDialog/YesButton").GetComponent<Button>().onClick
            .AddListener(onConfirmYesClicked);
    }

    /// <summary>
    /// While logged in, the first quit is cancelled and the save sequence runs. CloseOtherprocess
    /// clears Director.IsLogin, so its own later Quit goes through.
    /// </summary>
    void OnApplicationQuit()
    {
        if (Director.IsLogin)
        {
            Application.CancelQuit();
            WantToQuit();
        }
    }

    /// <summary>
    /// Deletes recorded wav files and shows a wait message with both buttons hidden. For sales
    /// logins every gate flag is already true, so CloseOtherprocess finishes at once. Otherwise
    /// three asynchronous uploads start, each sets its flag and calls CloseOtherprocess, and
    /// whichever finishes last passes all three gates.
    /// </summary>
    bool WantToQuit()
    {
        DeleteExamData();

        ConfirmDialog("正在保存相关数据，请稍等...", () => { }, () => { }, true);
        confirmDialog.transform.Find("ConfirmDialog/NoButton").gameObject.SetActive(false);
        confirmDialog.transform.Find("ConfirmDialog/YesButton").gameObject.SetActive(false);
        if (Data.loginData.data.type == "sales")
        {
            isUpdateUserCardTime = true;
            isLogout = true;
            CloseOtherprocess();
        }
        else
        {
            // Lowered before any upload starts, so an upload that finishes early can't pass the
            // AI-engine gate before that count is sent.
            isUpdateUserAiEngine = false;
            UpdateUserAiEngine();
            UpdateUserCardTime();
            Logout();
        }

        return false;
    }

    /// <summary>
    /// Zero or negative runtime marks card time done without sending. Otherwise whole seconds are
    /// sent, so 95.8 becomes 95, and each failure retries with no attempt limit.
    /// </summary>
    void UpdateUserCardTime()
    {
        // Unlike UpdateUserAiEngine, this early exit doesn't call CloseOtherprocess; the logout
        // result makes the call.
        if (Data.runTime <= 0)
        {
            isUpdateUserCardTime = true;
            return;
        }

        StartCoroutine(WebTools.UpdateUserCardTime((int) Mathf.Floor(Data.runTime), () =>
            {
                isUpdateUserCardTime = true;
                CloseOtherprocess();
            },
            () => { UpdateUserCardTime(); }));
    }

    /// <summary>
    /// With no results counted, there is nothing to send; the flag is set and the gate is checked
    /// at once. Failures retry with no attempt limit.
    /// </summary>
    void UpdateUserAiEngine()
    {
        if (Data.userAiEngineTimes > 0)
        {
            StartCoroutine(WebTools.UpdateUserAiEngine(Data.userAiEngineTimes, () =>
                {
                    isUpdateUserAiEngine = true;
                    CloseOtherprocess();
                },
                () => { UpdateUserAiEngine(); }));
        }
        else
        {
            isUpdateUserAiEngine = true;
            CloseOtherprocess();
        }
    }

    /// <summary>
    /// Gate flags for CloseOtherprocess; both start false and are set by WantToQuit or by the
    /// matching upload.
    /// </summary>
    private bool isUpdateUserCardTime = false;
    private bool isLogout = false;

    /// <summary>
    /// Retries the logout request after each failure until it succeeds.
    /// </summary>
    void Logout()
    {
        StartCoroutine(WebTools.SaveOut((b) => 
        {
            if (b)
            {
                isLogout = true;
                CloseOtherprocess();
            }
            else
            {
                Logout();
            }
        }));
    }

    /// <summary>
    /// 登出
    /// </summary>
    void CloseOtherprocess()
    {
        // Each call returns until all three flags are set, so cleanup runs only after the last of
        // the three steps completes.
        if (!isUpdateUserAiEngine)
        {
            return;
        }

        if (!isUpdateUserCardTime)
        {
            return;
        }

        if (!isLogout)
        {
            return;
        }

        // Cleanup order: close the database connection, fully unload the book and word bundles,
        // clear the login flag, then empty the WTR cache folder.
        MonoSingleton<OperatingDB>.Instance.db.CloseSqlConnection();
        if (AssetbundleManager.BookBundle != null)
        {
            AssetbundleManager.BookBundle.Unload(true);
        }

        if (AssetbundleManager.WordBundle != null)
        {
            AssetbundleManager.WordBundle.Unload(true);
        }

        Director.IsLogin = false;
        if (Directory.Exists(Application.temporaryCachePath + "/WTR"))
        {
            var dir =
                new DirectoryInfo(Application.temporaryCachePath + "/WTR");
            var files = dir.GetFiles("*", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                // Files found anywhere under WTR are deleted by name directly under WTR.
                File.Delete(Application.temporaryCachePath + "/WTR/" + file.Name);
            }
        }

        if (confirmDialog != null)
        {
            // WantToQuit hid YesButton, and ConfirmDialog never re-enables it, so it is turned
            // back on here before the final message.
            confirmDialog.transform.Find("ConfirmDialog/YesButton").gameObject.SetActive(true);
        }

        ConfirmDialog("保存成功，点击确定按钮退出。", () => { Application.Quit(); }, () => { }, false);
        StartCoroutine(AutoQuit());
    }

    /// <summary>
    /// Counts down 3, 2, 1 at one-second steps in the dialog text, then quits even if Yes was not
    /// pressed.
    /// </summary>
    IEnumerator AutoQuit()
    {
        int t = 3;
        while (t > 0)
        {
            if (confirmDialog != null)
            {
                confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text =
                    "保存成功，点击确定按钮退出。(" + t + "s)";
                t--;
                yield return new WaitForSeconds(1);
            }
        }

        Application.Quit();
    }

    /// <summary>
    /// Fills one chart with a column per phone. Row 0 holds the score and row 6 holds
    /// Constants.wordScoreMax minus the score. One label is cloned per phone, using the
    /// Constants.ipaChart symbol when present, otherwise the raw phone. barXipas keeps raw phones
    /// index-aligned with barXLabels.
    /// </summary>
    public void SetIpaBar(WordBankData.WordBankObj wordObj, BarChart ipaBar, List<Text> barXLabels,
        List<string> barXipas, GameObject axisXLabel)
    {
        // Labels from the previous call are destroyed and both lists cleared, so indexes restart
        // at 0 for this word.
        foreach (Text obj in barXLabels)
        {
            Destroy(obj.gameObject);
        }

        barXLabels.Clear();
        barXipas.Clear();

        ChartData2D dataBar1 = new ChartData2D();
        int fromId = 0;
        foreach (WordBankData.WordBankObj.CharaObj chara in wordObj.ipaList)
        {
            dataBar1[0, fromId] = chara.score;
            dataBar1[6, fromId] = Constants.wordScoreMax - chara.score;

            GameObject clone = Instantiate(axisXLabel);
            clone.name = "XLabel" + fromId;
            clone.transform.SetParent(ipaBar.transform, false);
            Text txt = clone.GetComponent<Text>();
            string ipa = Constants.ipaChart.ContainsKey(chara.chara) ? Constants.ipaChart[chara.chara] : chara.chara;
            txt.text = ipa;
            barXipas.Add(chara.chara);
            barXLabels.Add(txt);
            ++fromId;
        }

        ipaBar.SetValues(ref dataBar1);
        // Label positions come from the chart after SetValues and are matched to labels by index.
        LabelPosition[] xLabels = ipaBar.GetAxisXPositions();
        if (xLabels != null)
        {
            for (var i = 0; i < xLabels.Length; i++)
            {
                barXLabels[i].gameObject.SetActive(true);
                barXLabels[i].GetComponent<RectTransform>().anchoredPosition = xLabels[i].position;
            }
        }
    }

    /// <summary>
    /// Builds one small chart panel per phone inside a scroll content object. The content is reset
    /// to a width of 557.39 with horizontal scrolling off. With 6 or more phones, horizontal
    /// scrolling and the ContentSizeFitter are turned back on.
    /// </summary>
    public void SetIpaBar(WordBankData.WordBankObj wordObj, GameObject pContent, List<Text> barXLabels,
        List<string> barXipas, GameObject iPAPanel)
    {
        if (!pContent)
        {
            return;
        }

        // The ScrollRect is expected two levels above pContent.
        ScrollRect rect = pContent.transform.parent.parent.GetComponent<ScrollRect>();
        rect.horizontal = false;
        pContent.GetComponent<ContentSizeFitter>().enabled = false;
        // GetComponentInChildren returns pContent's own RectTransform first, and enumerating a
        // Transform yields its direct children. So this destroys each existing panel, with Unity
        // completing the destruction at the end of the frame.
        foreach (RectTransform rectTransform in pContent.GetComponentInChildren<RectTransform>())
        {
            Destroy(rectTransform.gameObject);
        }

        RectTransform pc = pContent.GetComponent<RectTransform>();
        SetRectTransformDeltaSize(pc, new Vector2(557.39f, 0f));
        barXLabels.Clear();
        barXipas.Clear();
        if (wordObj.ipaList.Count >= 6)
        {
            rect.horizontal = true;
            pContent.GetComponent<ContentSizeFitter>().enabled = true;
        }

        foreach (WordBankData.WordBankObj.CharaObj chara in wordObj.ipaList)
        {
            ChartData2D dataBar1 = new ChartData2D();
            // Each panel's chart uses only column 1, with row 0 as the score and row 6 as the
            // remainder up to Constants.wordScoreMax.
            dataBar1[0, 1] = chara.score;
            dataBar1[6, 1] = Constants.wordScoreMax - chara.score;

            GameObject clone = Instantiate(iPAPanel);
            clone.gameObject.SetActive(true);
            clone.transform.SetParent(pContent.transform);
            clone.transform.localScale = Vector3.one;
            RectTransform rectTransform = clone.GetComponent<RectTransform>();
            rectTransform.position = new Vector3(0, 0, rectTransform.position.z);
            Text txt = clone.GetComponentInChildren<Text>();
            // This logs the missing phone. The label then shows the phone text itself.
            if (!Constants.ipaChart.ContainsKey(chara.chara))
            {
                Debug.Log("不存在的音标------>" + chara.chara);
            }

            string ipa = Constants.ipaChart.ContainsKey(chara.chara) ? Constants.ipaChart[chara.chara] : chara.chara;
            txt.text = ipa;
            barXipas.Add(chara.chara);
            barXLabels.Add(txt);
            BarChart barChart = clone.GetComponentInChildren<BarChart>();
            barChart.Spacing = 0.1f;
            barChart.Thickness = 1f;
            barChart.SetValues(ref dataBar1);
        }
    }
    public void SetRectTransformDeltaSize(RectTransform trans, Vector2 newSize)
    { 
        // Changes size while keeping the pivot point fixed. Example: pivot 0.5, offsets -100 and
        // 100 (width 200), new width 300: width = -300 + 100 + 100 = -100. offsetMin.x becomes
        // -100 + 0.5 × -100 = -150 and offsetMax.x becomes -(-100 - 50) = 150, so the width is 300
        // and it stays centred.
        float width = -newSize.x - trans.offsetMin.x + trans.offsetMax.x; 
        float height = -newSize.y - trans.offsetMin.y + trans.offsetMax.y;
        trans.offsetMin = new Vector2(trans.offsetMin.x + trans.pivot.x * width, trans.offsetMin.y + trans.pivot.y * height); 
        trans.offsetMax = new Vector2(-(-trans.offsetMax.x + (1f - trans.pivot.x) * width), -(-trans.offsetMax.y + (1f - trans.pivot.y) * height)); 
    }
    /// <summary>
    /// 删除评测数据
    /// </summary>
    public void DeleteExamData()
    {
        // Only files ending in .wav are deleted, found recursively under Listening and removed by
        // full path; other files and folders stay.
        string pathListen = Application.streamingAssetsPath + "/Listening";
        if (Directory.Exists(pathListen))
        {
            FileInfo[] files = new DirectoryInfo(pathListen).GetFiles("*", SearchOption.AllDirectories);
            Debug.Log(files.Length);
            if (files.Length != 0)
            {
                for (int i = 0; i < files.Length; i++)
                {
                    if (files[i].Name.EndsWith(".wav"))
                    {
                        File.Delete(files[i].FullName);
                    }
                }
            }
        }
    }

    public void GetWarrantId()
    {
        // The warrant id is blanked before the request starts, and the request is given a null
        // callback.
        Chivox.warrantId = "";
        StartCoroutine(WebTools.GetWarrantId(null));
    }

    /// <summary>
    /// Creates the permission hint once under Canvas. Each call replaces its text and tweens it to
    /// y = -250 in 0.02 s, keeping its x.
    /// </summary>
    public void Hint(string hintText)
    {
        if (hintObj == null)
        {
            GameObject canvas = GameObject.Find("Canvas");
            string path = Constants.pathPrefabRes + "HintPanel_Permission";
            GameObject obj = Instantiate(Resources.Load<GameObject>(path), canvas.transform);
            hintObj = obj.GetComponent<RectTransform>();
            hintObj.gameObject.transform.SetAsLastSibling();
        }

        hintObj.GetComponentInChildren<TextMeshProUGUI>().text = hintText;
        hintObj.DOAnchorPos(new Vector2(hintObj.GetComponent<RectTransform>().anchoredPosition.x, -250f), 0.02f);
    }

    private void OnApplicationFocus(bool focus) 
    {
        if (focus)
        {
            Debug.Log("-------------回到游戏----------");
            // When focus returns, any shown hint is tweened back to y = 0 over 0.2 s; the
            // null-conditional skips this if Hint never ran.
            hintObj?.DOAnchorPos(new Vector2(hintObj.GetComponent<RectTransform>().anchoredPosition.x, 0), 0.2f);
        }
        else
        {
            Debug.Log("------------切至后台---------");
        }
    }
}
