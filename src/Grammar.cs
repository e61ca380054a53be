/*
 * Drives a grammar lesson as a chain of items fetched from Data by page key. NextExplain loads an
 * item, hides the panel shown before, then either plays a video or opens the topic, filling, alter
 * or SF panel, passing itself so the panel can read explainItem and call back. Panels and the
 * video callback move the chain on through the item's P, or AP to DP. An empty key ends the lesson
 * in ExplainOver, which fetches the choice-problem bank and starts the exam through Director. The
 * serializable classes at the end hold server replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;
using Random = UnityEngine.Random;

/// <summary>
/// 语法精讲 部分 使用类似 模块类 的东西进行管理
/// </summary>
public class Grammar : GameModule
{
    //变量相关
    public TopicPanel_Grammar topicPanel;
    public VideoTimeTest videoTimeTest;
    public FillingPanel_Grammar fillingPanel;
    public AlterPanel_Grammar alterPanel;
    public SFPanel_Grammar sfPanel;

    public GameObject analysisPanel;

    private int num = 0;

    public ExplainItem explainItem;

    public ExplainChoose explainChoose; //选择题数据

    private int videoType = 0;

    private GameObject lastPanel;
    public string lastPage;

    public GameObject analysisButton;
    public GameObject nextGrammarButton;
    public GameObject okButton;

    private ExplainItem nextItem;

    private void Awake()
    {
        videoTimeTest.Init();
    }

    public override void Start()
    {
        // Builds the top bar from a Resources prefab under the scene's Canvas, and
        // SetAsLastSibling draws it above the other Canvas children. Its progress, gold and timer
        // parts are hidden here.
        var canvas = GameObject.Find("Canvas");
        var path = Constants.pathPrefabRes + "GameTopBar";
        gameTopBar =
            UnityEngine.Object.Instantiate(Resources.Load<GameTopBarCtrl>(path));
        gameTopBar.gameObject.transform.SetParent(canvas.transform, false);
        gameTopBar.gameObject.transform.SetAsLastSibling();
        gameTopBar.Init();
        gameTopBar.progressSlider.gameObject.SetActive(false);
        gameTopBar.goldText.transform.parent.gameObject.SetActive(false);
        gameTopBar.timerText.gameObject.SetActive(false);

        // The praise and trample images get Button components added at runtime so their clicks
        // reach onPraiseButtonClicked and onTrampleButtonClicked.
        gameTopBar.praiseImage.AddComponent<Button>();
        gameTopBar.trampleImage.AddComponent<Button>();
        gameTopBar.praiseImage.GetComponent<Button>().onClick.AddListener(onPraiseButtonClicked);
        gameTopBar.trampleImage.GetComponent<Button>().onClick.AddListener(onTrampleButtonClicked);

        gameTopBar.titleText.text = ExplainManager.grammarTag;
        videoTimeTest.Init();
        // NextExplain must run before UpdateButton, which reads explainItem to decide whether the
        // praise and trample buttons show.
        NextExplain(ExplainManager.startPage);
        UpdateButton();
    }

    /// <summary>
    /// Builds the choice data for an MC item. Each of A to D that is not the empty string becomes
    /// an option paired with its AP to DP key, and the list is passed through Tools.RandomSortList.
    /// For example, with A and B set and C and D empty, two options result.
    /// </summary>
    public ExplainChoose Random(ExplainItem pExplainItem)
    {
        ExplainChoose explainChoose = new ExplainChoose();
        explainChoose.content = pExplainItem.content;
        explainChoose.options = new List<ExplainChoose.Options>();

        List<ExplainChoose.Options> options = new List<ExplainChoose.Options>();
        if (pExplainItem.A != "")
        {
            options.Add(new ExplainChoose.Options(pExplainItem.A, pExplainItem.AP));
        }

        if (pExplainItem.B != "")
        {
            options.Add(new ExplainChoose.Options(pExplainItem.B, pExplainItem.BP));
        }

        if (pExplainItem.C != "")
        {
            options.Add(new ExplainChoose.Options(pExplainItem.C, pExplainItem.CP));
        }

        if (pExplainItem.D != "")
        {
            options.Add(new ExplainChoose.Options(pExplainItem.D, pExplainItem.DP));
        }
        
        explainChoose.options = Tools.RandomSortList(options);
        return explainChoose;
    }

    //视频播放完毕的回调
    public void VedioCallback()
    {
        // Only clips whose content contains GM report watch time. The id is the trimmed content
        // without .mp4, the start stamp is parsed from beginDate and the play time is cast to int.
        if (explainItem.content.Contains("GM"))
        {
            StartCoroutine(WebTools.SaveVideoTime(explainItem.content.Trim().Replace(".mp4", ""),
                int.Parse(videoTimeTest.beginDate),
                (int) videoTimeTest.playTime));
        }

        if (explainItem.P == "" || explainItem.P == null)
        {
            ExplainOver();
        }
        else
        {
            NextExplain(explainItem.P);
        }
    }

    /// <summary>
    /// Every step goes through here. An empty or null key ends the lesson; otherwise the item is
    /// fetched for the current grammar tag and grade, and the branch for its type shows the
    /// matching view. Each branch hides lastPanel first, so only one panel is visible.
    /// </summary>
    public void NextExplain(string pPage)
    {
        if (pPage == "" || pPage == null)
        {
            ExplainOver();
            return;
        }

        // All three action buttons start hidden for each item; only MB and MP items then show the
        // ok button.
        InitButton(0);

        explainItem = Data.GetGrammarExplain(pPage, ExplainManager.grammarTag, ((int) Data.gradeType).ToString());
        Debug.Log(pPage + ExplainManager.grammarTag);
        if (explainItem.type == ExplainType.VI.ToString())
        {
            if (lastPanel)
            {
                lastPanel.SetActive(false);
            }

            // lastPage is set only for VI items, so onBackButtonClicked replays the most recent
            // video rather than the previous question.
            lastPage = explainItem.page;
            videoTimeTest.Stop();
            videoTimeTest.SetClip(AssetbundleManager.BookBundle.LoadAsset<VideoClip>(explainItem.content));
            videoTimeTest.Play();
            Debug.Log("播放视频");
        }
        else if (explainItem.type == ExplainType.MC.ToString())
        {
            if (lastPanel)
            {
                lastPanel.SetActive(false);
            }

            // explainChoose is rebuilt before topicPanel.Init(this) runs, so it holds this item's
            // options when the panel is initialised.
            explainChoose = Random(explainItem);

            topicPanel.gameObject.SetActive(true);
            topicPanel.Init(this);
            lastPanel = topicPanel.gameObject;
            Debug.Log("选择");
        }
        else if (explainItem.type == ExplainType.MB.ToString() || explainItem.type == ExplainType.MP.ToString())
        {
            if (lastPanel)
            {
                lastPanel.SetActive(false);
            }

            fillingPanel.gameObject.SetActive(true);
            fillingPanel.Init(this);
            InitButton(1);
            lastPanel = fillingPanel.gameObject;
            Debug.Log("填空翻译");
        }
        else if (explainItem.type == ExplainType.ME.ToString())
        {
            if (lastPanel)
            {
                lastPanel.SetActive(false);
            }

            alterPanel.gameObject.SetActive(true);
            alterPanel.Init(this);
            lastPanel = alterPanel.gameObject;
            Debug.Log("改错");
        }
        else if (explainItem.type == ExplainType.SC.ToString() || explainItem.type == ExplainType.SF.ToString() ||
                 explainItem.type == ExplainType.SS.ToString())
        {
            if (lastPanel)
            {
                lastPanel.SetActive(false);
            }

            sfPanel.gameObject.SetActive(true);
            sfPanel.Init(this);
            lastPanel = sfPanel.gameObject;
            Debug.Log(explainItem.type);
        }
    }

    public void onBackButtonClicked()
    {
        if (lastPage != "" && lastPage != null)
        {
            Debug.Log("上一页");
            NextExplain(lastPage);
        }
    }

    public override void Update()
    {
    }

    public override void ExplainQuit()
    {
        base.ExplainQuit();


        Director.QuitGame();
    }

    /// <summary>
    /// Loads the choice-problem bank for the current tag and grade before the exam starts. On
    /// failure a dialog offers a retry, which calls ExplainOver again, or a cancel that only closes
    /// the dialog and leaves the learner on the current page.
    /// </summary>
    public void ExplainOver()
    {
        StartCoroutine(WebTools.GetGrammarChoiseProblem(ExplainManager.grammarTag, (int) Data.gradeType, (bool b) =>
        {
            if (!b)
            {
                CoreEngine.Get.ConfirmDialog("获取题库数据失败，是否重新获取", () =>
                {
                    ExplainOver();
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => { CoreEngine.Get.confirmDialog.SetActive(false); });
            }
            else
            {
                Director.InitGeammarExam(ExplainManager.grammarTag);
            }
        }));
    }


    /// <summary>
    /// 初始化按钮
    /// </summary>
    private void InitButton(int pNum)
    {
        switch (pNum)
        {
            case 0:
                analysisButton.SetActive(false);
                nextGrammarButton.SetActive(false);
                okButton.SetActive(false);
                break;
            case 1:
                analysisButton.SetActive(false);
                nextGrammarButton.SetActive(false);
                okButton.SetActive(true);
                break;
            case 2:
                analysisButton.SetActive(true);
                nextGrammarButton.SetActive(true);
                okButton.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Asks the panel for the current type for a result, and a true result advances straight
    /// through P. Any other type leaves the result false. On false, the item keyed by P is
    /// prefetched into nextItem (null when P is empty), and the analysis and next buttons replace
    /// the ok button.
    /// </summary>
    public void onExplainOkButtonCilcked()
    {
        var b = false;
        if (explainItem.type == ExplainType.MB.ToString() || explainItem.type == ExplainType.MP.ToString())
        {
            b = fillingPanel.onOkButtonClicked();
        }
        else if (explainItem.type == ExplainType.ME.ToString())
        {
            b = alterPanel.onNextButtonClicked();
        }
        else if (explainItem.type == ExplainType.MC.ToString())
        {
            b = topicPanel.onNextButtonClicked();
        }

        if (b)
        {
            NextExplain(explainItem.P);
        }
        else
        {
            if (explainItem.P != null && explainItem.P != "")
            {
                nextItem = Data.GetGrammarExplain(explainItem.P, ExplainManager.grammarTag,
                    ((int) Data.gradeType).ToString());
            }
            else
            {
                nextItem = null;
            }

            InitButton(2);
        }
    }

    public void onNextExplainButtonCilcked()
    {
        if (analysisPanel.active)
        {
            analysisPanel.SetActive(false);
        }

        // With a prefetched item, the lesson moves to the key in that item's own P. With none, or
        // with an empty P, the lesson ends.
        if (nextItem != null)
        {
            if (nextItem.P != "" && nextItem != null)
            {
                NextExplain(nextItem.P);
            }
            else
            {
                ExplainOver();
            }
        }
        else
        {
            ExplainOver();
        }
    }

    public void onAnalysisButtonButtonCilcked()
    {
        analysisPanel.GetComponentInChildren<TextMeshProUGUI>(true).text = explainItem.analysis;
        analysisPanel.SetActive(true);
    }

    public void onAnalysisQuitButtonButtonCilcked()
    {
        analysisPanel.SetActive(false);
    }

    /// <summary>
    /// These GameModule hooks are each forwarded to one panel: text clicks to alterPanel, input
    /// selection to fillingPanel and voice results to sfPanel, the last two after the base
    /// handling.
    /// </summary>
    public override void onTextClicked(string pId, string pLink, Vector3 pVector3)
    {
        alterPanel.onTextClicked(pId, pLink, pVector3);
    }
    
    /// <summary>
    /// Starts the exam directly with the same fetch, retry and cancel flow as ExplainOver, retrying
    /// through this method.
    /// </summary>
    public void onGrammatButtonClcked()
    {
        StartCoroutine(WebTools.GetGrammarChoiseProblem(ExplainManager.grammarTag, (int) Data.gradeType, (bool b) =>
        {
            if (!b)
            {
                CoreEngine.Get.ConfirmDialog("获取题库数据失败，是否重新获取", () =>
                {
                    onGrammatButtonClcked();
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => { CoreEngine.Get.confirmDialog.SetActive(false); });
            }
            else
            {
                Director.InitGeammarExam(ExplainManager.grammarTag);
            }
        }));
    }

    /// <summary>
    /// 更新观看页面按钮
    /// </summary>
    public void UpdateButton()
    {
        // Praise and trample buttons are shown only for a VI item, keyed by grammarName and the
        // item's teacher joined with an underscore. The reply index sets the marks: 0 clears both,
        // 1 marks praise, 2 marks trample, and any other value leaves them unchanged while the
        // buttons still appear.
        if (explainItem != null && explainItem.type == ExplainType.VI.ToString())
        {
            StartCoroutine(WebTools.GetVideoDetails(ExplainManager.grammarName + "_" + explainItem.teacher, (int idx) =>
            {
                switch (idx)
                {
                    case 0:
                        gameTopBar.isPraiseImage.gameObject.SetActive(false);
                        gameTopBar.isTrampleImage.gameObject.SetActive(false);
                        break;
                    case 1:
                        gameTopBar.isPraiseImage.gameObject.SetActive(true);
                        gameTopBar.isTrampleImage.gameObject.SetActive(false);
                        break;
                    case 2:
                        gameTopBar.isPraiseImage.gameObject.SetActive(false);
                        gameTopBar.isTrampleImage.gameObject.SetActive(true);
                        break;
                }

                gameTopBar.praiseImage.gameObject.SetActive(true);
                gameTopBar.trampleImage.gameObject.SetActive(true);
            }));
        }
        else
        {
            gameTopBar.praiseImage.gameObject.SetActive(false);
            gameTopBar.trampleImage.gameObject.SetActive(false);
        }
    }

    public void onPraiseButtonClicked()
    {
        // A request is sent only while the praise mark is off, so clicks while praised do nothing.
        // Success turns praise on and trample off, keeping the two marks exclusive.
        if (!gameTopBar.isPraiseImage.active)
        {
            StartCoroutine(WebTools.PraiseOrTrampleVideo(ExplainManager.grammarName + "_" + explainItem.teacher, true,
                () =>
                {
                    gameTopBar.isPraiseImage.gameObject.SetActive(true);
                    gameTopBar.isTrampleImage.gameObject.SetActive(false);
                }));
        }
    }

    public void onTrampleButtonClicked()
    {
        // Mirrors praise: a request is sent only while trample is unmarked, and success switches
        // the marks the other way.
        if (!gameTopBar.isTrampleImage.active)
        {
            StartCoroutine(WebTools.PraiseOrTrampleVideo(ExplainManager.grammarName + "_" + explainItem.teacher, false,
                () =>
                {
                    gameTopBar.isPraiseImage.gameObject.SetActive(false);
                    gameTopBar.isTrampleImage.gameObject.SetActive(true);
                }));
        }
    }

    public override void OnInputSelect(TMP_InputField inputField)
    {
        base.OnInputSelect(inputField);
        fillingPanel.OnInputSelect(inputField);
    }

    public override void Callback()
    {
        base.Callback();
        sfPanel.Callback();
    }
}

/// <summary>
/// 用于服务器 数据接受的类
/// </summary>
[Serializable]
public class GrammarVideoData
{
    public int code;
    public string info;
    public GrammarVideoDataObj data;
}

[Serializable]
public class GrammarVideoDataObj
{
    public List<GrammarVideoDataStruct> gVideoList;
}

[Serializable]
public class GrammarVideoDataStruct
{
    public string vid;
    public int upNum;
    public int downNum;
    public int playNum;
    public GrammarVideoDataStructObj per;
}

[Serializable]
public class GrammarVideoDataStructObj
{
    public bool up;
    public bool down;
    public int ts;
}


[Serializable]
public class Grammar_ChoiseProblemData
{
    public List<Grammar_ChoiseProblemObj> choiseproblemlist;
    public List<Grammar_ChoiseProblemObj> primarychoiseproblemlist;

    /// <summary>
    /// Searches only choiseproblemlist, not primarychoiseproblemlist. SingleOrDefault gives null
    /// when no ID matches and throws when two entries share the ID.
    /// </summary>
    public Grammar_ChoiseProblemObj Choise(string pID)
    {
        return choiseproblemlist.Where(obj => obj.ID == pID).SingleOrDefault();
    }
}

[Serializable]
public class Grammar_ChoiseProblemObj
{
    public string ID;
    public string TYPE;
    public string ANSWER;
    /// <summary>
    /// QUESTION, the options and both answer fields default to the empty string, so comparisons see
    /// "" rather than null when an object is built without them.
    /// </summary>
    public string QUESTION = "";
    public string A = "";
    public string B = "";
    public string C = "";
    public string D = "";
    public string TAG;
    /// <summary>
    /// ScoreItem_FiLLing counts any nonzero score as a correct answer.
    /// </summary>
    public float score;
    public string active;
    public string analysis;
    public string selfAnswer = "";
    /// <summary>
    /// ScoreItem_Exercise grades by comparing firstAnswer with ANSWER as option text.
    /// </summary>
    public string firstAnswer = "";
}

[Serializable]
public class Grammar_ChoiseProblemObjWebData
{
    public List<Grammar_ChoiseProblemObj> data;
}

[Serializable]
public class Grammar_MistakesWebData
{
    public string points;
    public int count;
}

[Serializable]
public class Grammar_MistakesRecordWebData
{
    public string date;
    public int count;
    public Grammar_ChoiseProblemObj title;
    public List<Grammar_MistakesRecordData> record;
}

[Serializable]
public class Grammar_MistakesRecordData
{
    public string date;
    public int result;
    public string userAnswers;
}
