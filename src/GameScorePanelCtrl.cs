/*
 * Builds the word-speaking score report when the panel starts. The tallied score drives the stars,
 * pie chart, weak-IPA buttons and learned-word text. This score and the stored high score count up
 * through one DOTween sequence. The word scores are uploaded, along with task results when a task
 * object exists. OnDisable clears Data.wordSpeakingList, which GetLearnCount and the upload read.
 */
using System.Collections.Generic;
using CP.ProChart;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameScorePanelCtrl : MonoBehaviour
{
    /// <summary>
    /// Static list shared across scenes; GameScoreScene clears it on restart.
    /// </summary>
    public static List<string> GameName = new List<string>();

    public Transform finalScorePanel;
    public Transform unitScorePanel;
    public Transform paragraphScorePanel;

    public Text finalTime;
    public StarCtrl starCtrl;
    public PieChart scorePie;
    public Text scoreText;
    public IpaCtrl ipaCtrl;
    public Text resultText;
    public Text thisScoreText;
    public Text historyScoreText;
    int score;

    public AudioSource audioSource;
    public AudioClip addScoreClip;

    private Sequence mScoreSequence;
    void Start()
    {
        mScoreSequence = DOTween.Sequence();
        // The sequence is kept alive so tweens appended by SetScore play one after another, this
        // score first and then the high score.
        mScoreSequence.SetAutoKill(false);

        paragraphScorePanel.gameObject.SetActive(false);
        finalScorePanel.gameObject.SetActive(false);
        unitScorePanel.gameObject.SetActive(true);

        finalTime.text = "单词结果报告";

        score = Director.TallyGameScore();
        starCtrl.SetStars(score);
        Tools.SetPieChart(scorePie, scoreText, score, Constants.wordScoreMax);
        ipaCtrl.SetIPA(Data.GetWeakIpaList());

        resultText.text = "单元单词量：" + GetLearnCount() + "/" + Data.wordSpeakingList.Count.ToString() + "\n口语练习次数:" + GameBase.speakCount;

        SetScore(thisScoreText, 0, GameBase.hScore);
        // The record key is "version_grade_unit". The text is set here and then animated from 0 by
        // the next call.
        historyScoreText.text = Data.GetRecordGame(Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "_" + Director.currentIPAUnit, GameBase.gameID).highscore.ToString();
        SetScore(historyScoreText, 0, Data.GetRecordGame(Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "_" + Director.currentIPAUnit, GameBase.gameID).highscore);

        WordBankData wordbank = new WordBankData();
        wordbank.wordbank = Data.wordSpeakingList;
        StartCoroutine(WebTools.SaveSpeakingWordScore(wordbank));

        if (Data.taskScoreObj != null)
        {
            Data.taskScoreObj.score = score;
            // The score is sent with a fixed 300 as the time spent.
            Data.taskScoreObj.spend_time = 300;
            StartCoroutine(WebTools.SaveTaskData());
        }

        if (Data.newTaskScoreObj != null)
        {
            System.DateTime begin = System.DateTime.Now;
            System.DateTime end = Tools.GetDateTime(Data.newTaskScoreObj.prc_date.ToString());

            int duration = 300;

            StartCoroutine(
                WebTools.SendData(
                    Constants.SetNewTaskScore,
                    new Dictionary<string, string>{
                    { "account", Data.loginData.data.account },
                    { "score", score.ToString() },
                    { "duration", duration.ToString()},
                    { "taskId", Data.newTaskScoreObj.taskId }
                    }, (str) =>
                    {
                        // The server reply is only logged.
                        Debug.Log(str);
                    }
                )
            );
        }
    }

    public void SetScore(Text te, float beginScore = 0, float highScore = 0)
    {
        // The add-score sound plays on each call, even though the tween may start later in the
        // sequence.
        audioSource.Play();
        mScoreSequence.Append(DOTween.To(
        value =>
        {
            // Floor keeps the counter on whole numbers during the 1-second tween, so 42.7 shows as
            // 42.
            double tempScore = System.Math.Floor(value);

            if (te != null)
                te.text = tempScore + "";
        },
        beginScore, highScore, 1));
    }

    public int GetLearnCount()
    {
        int count = 0;
        foreach (var obj in Data.wordSpeakingList)
        {
            // A word counts as learned at or above Constants.wordScoreHigh.
            if (obj.score >= Constants.wordScoreHigh)
            {
                count += 1;
            }
        }
        return count;
    }

    // Update is called once per frame
    void Update()
    {
    }
    void OnDisable()
    {
        // Clears the shared list when the panel is hidden, so later reports start empty.
        Data.wordSpeakingList.Clear();
    }
}
