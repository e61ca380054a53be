/*
 * Drives a branching grammar lesson made of pages fetched through Data.GetExercise. A video page
 * plays its clip; a choice page shows shuffled options, each pointing to another page.
 * VideoTimeTest calls VedioCallback when a clip ends, which moves to the page in P or finishes the
 * lesson when P is empty. Finishing stamps the score record, and Savetask uploads it and then
 * quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
/// <summary>
/// 
/// 播放视频
/// 
/// </summary>
public class Explain : GameModule
{
    public ExplainItem explainItem;
    public ExplainChoose explainChoose;

    public TopicPanel_Explain topicPanel;

    public VideoTimeTest videoTimeTest;
    int videoType;

    public string lastPage;

    int num;

    void Awake()
    {
        videoTimeTest.Init();
    }

    public override void Start()
    {
        GameObject canvasObj = GameObject.Find("Canvas");

        string tarPath = Constants.pathPrefabRes + "GameTopBar";

        gameTopBar = Instantiate(Resources.Load<GameTopBarCtrl>(tarPath));

        gameTopBar.gameObject.transform.SetParent(canvasObj.transform, false);

        gameTopBar.gameObject.transform.SetAsLastSibling(); ;

        gameTopBar.Init();

        gameTopBar.progressSlider.gameObject.SetActive(false);
        gameTopBar.goldText.transform.parent.gameObject.SetActive(false);
        gameTopBar.timerText.gameObject.SetActive(false);

        gameTopBar.titleText.text = "语法学习";

        // Init also ran in Awake; calling it again reassigns the same components and settings.
        videoTimeTest.Init();
        NextExplain(ExplainManager.startPage);
    }

    /// <summary>
    /// Builds a choice from the page's non-empty options, pairing each text with its target page,
    /// then shuffles them, so the on-screen letter no longer matches A to D of the data.
    /// </summary>
    public ExplainChoose Random(ExplainItem pExplainItem)
    {
        ExplainChoose explainChoose = new ExplainChoose
        {
            content = pExplainItem.content,
            options = new List<ExplainChoose.Options>()
        };

        List<ExplainChoose.Options> optionList = new List<ExplainChoose.Options>();

        if (pExplainItem.A != "")
        {
            optionList.Add(new ExplainChoose.Options(pExplainItem.A, pExplainItem.AP));
        }
        if (pExplainItem.B != "")
        {
            optionList.Add(new ExplainChoose.Options(pExplainItem.B, pExplainItem.BP));
        }
        if (pExplainItem.C != "")
        {
            optionList.Add(new ExplainChoose.Options(pExplainItem.C, pExplainItem.CP));
        }
        if (pExplainItem.D != "")
        {
            optionList.Add(new ExplainChoose.Options(pExplainItem.D, pExplainItem.DP));
        }

        explainChoose.options = Tools.RandomSortList(optionList);

        return explainChoose;
    }

    public void VedioCallback()
    {
        // An empty next page ends the lesson with a full score of 100 and is_end 1.
        if (explainItem.P == "" || explainItem.P == null)
        {
            Data.explainScoreData.score = 100;
            Data.explainScoreData.is_end = 1;
            ExplainQuit();
            return;
        }

        NextExplain(explainItem.P);
    }

    public void NextExplain(string pPage)
    {
        // The page is looked up by the unit name and by a key made of the chosen version, an
        // underscore and the chosen grade.
        explainItem = Data.GetExercise(pPage, Data.bookWordData.units[Data.currentUnit].unitname, Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);

        if (explainItem.type == ExplainType.VI.ToString())
        {
            // lastPage is set only on video pages, so the back button returns to the most recent
            // video, even from a question.
            lastPage = explainItem.page;
            topicPanel.gameObject.SetActive(false);
            videoTimeTest.Stop();
            videoTimeTest.SetClip(AssetbundleManager.BookBundle.LoadAsset<UnityEngine.Video.VideoClip>(explainItem.content));
            videoTimeTest.Play();

            Debug.Log("播放视频");

        }
        else if (explainItem.type == ExplainType.MC.ToString())
        {
            explainChoose = Random(explainItem);
            topicPanel.gameObject.SetActive(true);
            topicPanel.Init(this);
            Debug.Log("选择");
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

        Data.explainScoreData.e_ts = int.Parse(Tools.GetTimeStamp(true));
        Data.explainScoreData.schedule = explainItem.page;
        Data.explainScoreData.rate = explainItem.page;

        // Only the Minutes and Seconds parts are used: a span of 3 min 7 s gives 187.
        System.TimeSpan spanTime = Tools.GetDateTime(Data.explainScoreData.e_ts.ToString()) - Tools.GetDateTime(Data.explainScoreData.b_ts.ToString());
        Data.explainScoreData.spend_time = spanTime.Minutes * 60 + spanTime.Seconds;

        StartCoroutine(Savetask());
    }

    /// <summary>
    /// Copies score and time into the task record, then waits for SaveTaskData before starting
    /// UpdateCourseScore with Director.QuitGame as its callback.
    /// </summary>
    public IEnumerator Savetask(){
        Data.taskScoreObj.score = Data.explainScoreData.score;
        Data.taskScoreObj.spend_time = Data.explainScoreData.spend_time;
        yield return WebTools.SaveTaskData();

        //更新成绩
        yield return WebTools.UpdateCourseScore(Data.explainScoreData, true, new System.Action(Director.QuitGame));
    }
}
