/*
 * Opens the end-of-dialogue score page. Init shows the averages, weak sentences and weak words,
 * then UpScore and UpGold save the results. UpScore copies each line's word grade into
 * Director.element, stores their average as the speaking score, uploads the element, and adds it
 * to the unit's dialogue-speaking list before uploading the book plan. UpGold evaluates the score
 * with Director and uploads any gold gained beyond Director.gold, tagged with the element, course
 * and unit.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class ScorePageCtrl : MonoBehaviour
{

    public Text titleText;
    public DialogueScoreControl dialogueScoreControl;
    public ScorePage_SentenceCtrl sentenceCtrl;
    public ScorePage_WordCtrl wordCtrl;
    public GradeReportCtrl reportCtrl;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Init()
    {

        titleText.text = Data.courseStruct.coursename;
        gameObject.SetActive(true);
        dialogueScoreControl.SetStars();
        sentenceCtrl.Init();
        wordCtrl.Init();
        // UpScore runs before UpGold, so SpeakEvaluate sees the speaking score that was just
        // computed.
        UpScore();
        UpGold();
    }

    private void UpGold()
    {
        Director.SpeakEvaluate((int)Director.element.speakingScore);
        int newGold = Data.mastery.gold - Director.gold;
        string type = Director.element.type.ToString();
        if (Director.gameName != "")
        {
            type = type + "_" + Director.gameName;
            Director.gameName = "";
        }
        GoldData goldData = new GoldData(type, Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade, Data.currentUnit.ToString(), Director.gameType.ToString());
        // Gold is sent only when the difference is positive; e.g. 120 now against 100 recorded
        // sends 20.
        if (newGold > 0)
            StartCoroutine(WebTools.SetGold(newGold, goldData));
    }

    public void UpScore()
    {

        float score2 = 0;
        int i = 0;
        foreach (float item in DialogueScoreCtrl.wordGrade)
        {
            score2 += item;
            // Writes by index into listSpeakingScore, so that list needs at least as many entries
            // as there are lines.
            Director.element.listSpeakingScore[i] = item;
            i++;
        }
        // This is the same average as the score panel shows, with unscored lines counting as 0.
        score2 /= DialogueScoreCtrl.wordGrade.Count;
        Director.element.speakingScore = score2;
        StartCoroutine(WebTools.UpdataElement(Director.element, 0.5f));

        if (!Data.bookPlanObj.units[Data.currentUnit].GroupList(ElementType.Dialogue, GameType.Speaking).elementList.Contains(Director.element.index))
        {
            Data.bookPlanObj.units[Data.currentUnit].GroupList(ElementType.Dialogue, GameType.Speaking).elementList.Add(Director.element.index);
        }
        // The list is deduplicated after the add, so each element index appears only once.
        Data.bookPlanObj.units[Data.currentUnit].GroupList(ElementType.Dialogue, GameType.Speaking).elementList = Data.bookPlanObj.units[Data.currentUnit].GroupList(ElementType.Dialogue, GameType.Speaking).elementList.Distinct().ToList();
        Data.RefreshBookPlan();
        StartCoroutine(WebTools.UpdataGetBookPlan(Data.bookPlanData, 0.5f));
    }

    //查看报告
    public void OnReportButtonClicked()
    {
        reportCtrl.Init();
    }

    public void OnRePlayButtonClicked()
    {
        // Reloads the Dialogue scene. The static score lists keep their contents until
        // DialogueScoreCtrl.Init runs again.
        SceneManager.LoadScene("Dialogue");
    }
    /// <summary>
    /// Both buttons open the same grade report.
    /// </summary>
    public void OnRecordAudioButtonClicked()
    {
        reportCtrl.Init();
    }


}
