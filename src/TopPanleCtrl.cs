/*
 * Drives the top bar: profile, gold, a running clock and the exam/simulation tab switch. On the
 * first enable, while Director.IsLogin is false, it starts a batch of WebTools requests that fill
 * shared Data fields, then sets IsLogin so later enables only refresh the gold text. Several
 * requests retry from their own callbacks: the game score and game plan until they succeed, and
 * the basic book list and AI login up to 15 attempts each. GetCardTime and GetCardList show a
 * once-a-day dialog for cards that expire within a week.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TopPanleCtrl : MonoBehaviour
{
    public RawImage headImage;
    public Text nameText;
    public Text levelText;
    public Slider levelSlider;
    public TMPro.TextMeshProUGUI goldText;
    public TMPro.TextMeshProUGUI timeText;
    public Button setButton;

    public GameObject examPanelObj;
    public GameObject simulationPanelObj;
    public RectTransform examButtonRect;
    public RectTransform simulationButtonRect;

    /// <summary>
    /// Filled from Data.gamePlanDataList once GetGamePlan succeeds.
    /// </summary>
    public List<GamePlanData> gameScoreDataStructs;

    // Use this for initialization
    void Start()
    {
       
    }

    /// <summary>
    /// Formats Data.runTime as minutes:seconds every frame. The "00" format rounds the seconds, so
    /// a fractional value can round up to 60; the minute is then taken by ceiling and the seconds
    /// show 00. E.g. 119.7 gives floor 1 and 59.7 rounded to "60", so the text becomes 2:00 instead
    /// of 1:60.
    /// </summary>
    private void Update()
    {
        float minute = Mathf.Floor(Data.runTime / 60);
        string seconds = (Data.runTime % 60).ToString("00");
        if (seconds == "60")
        {
            minute = Mathf.Ceil(Data.runTime / 60);
            seconds = "00";
        }
        string minuteStr = minute.ToString();
        timeText.text = minuteStr + ":" + seconds;
    }

    private void OnEnable()
    {
        // The requests below are started together and none waits for another. IsLogin is set right
        // after they are started, not when they finish.
        if (!Director.IsLogin)
        {
            goldText.text = "0";


            // The session bank is reset to an empty list before any request can fill it.
            Data.sessionBank = new SessionBankData();
            Data.sessionBank.sessionData = new List<SessionData>();

            StartCoroutine(WebTools.GetElementList());


            //初始化金币数量
            StartCoroutine(WebTools.GetGold(() =>
            {
                goldText.text = Data.mastery.gold.ToString();
            }));

            //初始化学习计划
            StartCoroutine(WebTools.GetBookPlanData());

            //初始化验证器
            StartCoroutine(WebTools.GetCheckerData());

            //初始化等级。
            StartCoroutine(WebTools.GetLevel(
                (b) =>
                {
                    // If the level fetch fails, a level derived from the login grade is saved
                    // first and GetGameScore runs as its callback. On success the score is fetched
                    // directly.
                    if(!b)
                    {
                        StartCoroutine(WebTools.SaveLevel(Tools.GetGrade(Data.loginData.data.grade), GetGameScore));
                    }
                    else
                    {
                        GetGameScore();
                    }
                }
                ));

            //获取中台数据

            StartCoroutine(WebTools.GetModel());

            /*
            基础书籍列表
           */
            basicBookNum = 0;
            GetBasicBookList();

            /*
             *提前请求返回根校内
             */
            basicBookNum = 0;
            // LogInAi counts its attempts in logInAiNum, a separate field from basicBookNum.
            LogInAi();
            Director.IsLogin = true;

            /*
            获取到期时间
           */
            GetCardTime();

            /*
            自招词
           */
            StartCoroutine(WebTools.GetClozeGardeList((b, data,readingType) => 
            {
                // The same request is made three times, each with a different exam type. Each
                // callback passes its data to the matching Data initializer only when the fetch
                // succeeded.
                if (b == true)
                {
                    Data.InitClozePharseDataList(data);
                }
            },Data.CourseExam.Cloze));

            /*
            翻译
           */

            StartCoroutine(WebTools.GetClozeGardeList((b, data,readingType) =>
            {
                if (b == true)
                {
                    Data.InitReadCQPharseDataList(data,readingType);
                }
            }, Data.CourseExam.ReadCQ));

            /*
            写作
           */

            StartCoroutine(WebTools.GetClozeGardeList((b, data,readingType) =>
            {
                if (b == true)
                {
                    Data.InitEssayPharseDataList(data,readingType);
                }
            }, Data.CourseExam.Essay));

            /*
            单词跟读评分
           */

            StartCoroutine(WebTools.GetSpeakingWordScore((b, data) => 
            {
                // A failed fetch sets an empty list rather than leaving the word bank unchanged.
                if (b == true)
                {
                    Data.SetWordBankList(data.data);
                }
                else
                {
                    Data.SetWordBankList(new List<WordBankData.WordBankObj>());
                }
            }));

            StartCoroutine(WebTools.GetCheckStudyRecord((b, exercises, testbook) => 
            {
               // On failure the study record is created with both counts at 0.
               if (b)
                {
                    Data.studyRecordData = new StudyRecordData( testbook, exercises);
                }
                else
                {
                    Data.studyRecordData = new StudyRecordData(0, 0);
                }
            }));

            StartCoroutine(WebTools.GetCheckUser((b, isQuit)=> 
            {
                // When the user check succeeds, the Pcas code list is fetched. The sign-up panel
                // is filled with it and the isQuit value, then shown.
                if(b)
                {
                    StartCoroutine(WebTools.GetPcasCodeData((isok, data)=> 
                    {
                        if(isok)
                        {
                            PageManager.Get.signUpPanel.InitPcasCodeList(data, isQuit);
                            PageManager.Get.signUpPanel.gameObject.SetActive(true);
                        }
                    }));
                }
            }));

                GlobalSet.Instance.Show();
        }
        else
        {
            // Later enables skip all requests and only show the gold already held in Data.mastery.
            Debug.Log(Data.mastery.gold.ToString());
            goldText.text = Data.mastery.gold.ToString();
        }

        // Runs on every enable, unlike the block above.
        GetGamePlan();
        headImage.texture = WebTools.UserPortrait;
        nameText.text = Data.loginData.data.username;

        if(examButtonRect != null)
        {
            examButtonRect.GetComponent<Image>().color = new Color(0, 0, 0);
        }
    }

    /// <summary>
    /// Calls itself from the failure callback, so the request repeats with no attempt limit until
    /// it succeeds; only then is the score list built.
    /// </summary>
    public void GetGameScore()
    {
        StartCoroutine(WebTools.GetGameScoreTime(b =>
        {
            if (!b)
            {
                GetGameScore();
            }
            else
            {
                Data.InitGameScoreList();
            }
        }));
    }

    /// <summary>
    /// Retries the same way as GetGameScore, with no limit.
    /// </summary>
    public void GetGamePlan()
    {
        StartCoroutine(WebTools.GetGamePlan(b =>
        {
            if (!b)
            {
                GetGamePlan();
            }
            else
            {
                gameScoreDataStructs = Data.gamePlanDataList;
            }
        }));
    }

    /// <summary>
    /// basicBookNum is both the attempt count and an argument to the request. After each failure it
    /// goes up by one, and the call repeats while it is below 15, so attempts 0 through 14 make at
    /// most 15 requests.
    /// </summary>
    public void GetBasicBookList()
    {
        StartCoroutine(WebTools.GetBasicBookList(basicBookNum, (data, b) =>
        {
            if (!b)
            {
                basicBookNum++;
                if(basicBookNum < 15)
                {
                    GetBasicBookList();
                }
            }
            else
            {
                Data.BasicBookList = data;
            }
        }));
    }

    /// <summary>
    /// Uses the same bounded retry as GetBasicBookList, counted in logInAiNum. On success a SaveOut
    /// component is added to the Savelog object unless one is already there.
    /// </summary>
    public void LogInAi()
    {
        StartCoroutine(WebTools.Login_AI(logInAiNum, (b) =>
        {
            if (!b)
            {
                logInAiNum++;
                
                if(logInAiNum < 15)
                {
                    LogInAi();
                }
            }else if(!GameObject.Find("Savelog").GetComponent<SaveOut>())
            {
                GameObject.Find("Savelog").AddComponent<SaveOut>();
            }
        }));
    }

    public void onButtonCLieked()
    {
        PageManager.Get.ChangePage(Constants.AppPage.Me, false, false);
    }

    public void onBrakButtonCLieked()
    {
        PageManager.Get.mePanel.SetActive(false);
    }

    private int basicBookNum = 0;
    private int logInAiNum = 0;

    //打开考试界面
    public void onExamButtonClicked()
    {
        // The selected tab's button is drawn black and the other grey; the simulation handler
        // below does the reverse.
        examPanelObj.SetActive(true);
        simulationPanelObj.SetActive(false);
        if (examButtonRect != null)
        {
            examButtonRect.gameObject.SetActive(true);
            examButtonRect.GetComponent<Image>().color = new Color(0, 0, 0);
        }
        if (simulationButtonRect != null)
        {
            simulationButtonRect.gameObject.SetActive(true);
            simulationButtonRect.GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f);
        }
    }

    //打开模拟考界面
    public void onSimulationClicked()
    {
        examPanelObj.SetActive(false);
        simulationPanelObj.SetActive(true);
        if (examButtonRect != null)
        {
            examButtonRect.gameObject.SetActive(true);
            examButtonRect.GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f);
        }
        if (simulationButtonRect != null)
        {
            simulationButtonRect.gameObject.SetActive(true);
            simulationButtonRect.GetComponent<Image>().color = new Color(0, 0, 0);
        }
    }

    /// <summary>
    /// Skips the check when a reminder time is stored and falls on today, so the dialog appears at
    /// most once a day. With no stored time the check always runs.
    /// </summary>
    public void GetCardTime()
    {
        if (PlayerPrefs.HasKey(Constants.ppHintTime))
        {
            if (!Tools.isToday(Tools.GetDateTime(PlayerPrefs.GetString(Constants.ppHintTime))))
            {
                GetCardList();
            }
        }
        else
        {
            GetCardList();
        }
    }

    public void GetCardList()
    {
        List<string> arr = new List<string>();
        // Converts the current timestamp and each card's endtime (epoch seconds) to days, so that
        // limit is the number of days remaining.
        float time = float.Parse(Tools.GetTimeStamp(true)) / (60 * 60 * 24);
        // The general card is listed when its remaining time is strictly between 0 and 7 days.
        // E.g. an end time three days ahead gives a limit of 3 and is listed, while an expired
        // card gives a negative limit and is not.
        if (Data.cardObj != null)
        {
            var cardData = Data.cardObj;
            if (cardData != null)
            {
                float limit = float.Parse(cardData.endtime) / (60 * 60 * 24) - time;
                if (limit < 7 && limit > 0)
                {
                    arr.Add("AI智学系统一卡通");
                }
            }
        }
        // Removes repeated ids from Constants.CardsList so each card is checked once; ids with no
        // card in the login data are skipped.
        List<string> bookIdList = new List<string>();
        foreach (var item in Constants.CardsList)
        {
            if (!bookIdList.Contains(item))
            {
                bookIdList.Add(item);
            }
        }
        foreach (var item in bookIdList)
        {
            var cardData = Data.loginData.data.Card(item);
            if (cardData != null)
            {
                float limit = float.Parse(cardData.endtime) / (60 * 60 * 24) - time;
                if (limit < 7 && limit > 0)
                {
                    arr.Add(Constants.CardNameDic[cardData.id]);
                }
            }
        }


        // The reminder time is stored only when a dialog is shown, so a day with nothing expiring
        // is checked again on the next call.
        if (arr.Count > 0)
        {
            PlayerPrefs.SetString(Constants.ppHintTime, Tools.GetTimeStamp(true));
            string msg = "";
            foreach (var item in arr)
            {
                // Names are joined with a trailing separator that TrimEnd removes; e.g. A and B
                // give "A、B、", then "A、B".
                msg = msg + item + "、";
            }
            CoreEngine.Get.ConfirmDialog(msg.TrimEnd(new char[] { '、' }) + "即将过期", () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () =>
            {
            }, false);
        }
    }

}
