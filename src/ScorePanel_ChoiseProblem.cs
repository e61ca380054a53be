/*
 * Builds the results list from the questions set by Exercise_Explain and computes a percentage
 * score into Data.explainScoreData. It uploads that score whenever the panel is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
///
/// </summary>
public class ScorePanel_ChoiseProblem : MonoBehaviour
{
    public ScoreItem_ChoiseProblem scoreItem;
    public TextMeshProUGUI scoreText;
    public List<Exercise_ChoiseProblemObj> exercise_ChoiseProblemObjList;

    public int rightNum;
    public void Init()
    {
        int num = 1;
        rightNum = 0;
        foreach (var item in exercise_ChoiseProblemObjList)
        {
            // Clones the template item under its own parent; the template itself is left as it is.
            ScoreItem_ChoiseProblem scoreItem_ChoiseProblem = Instantiate(scoreItem, scoreItem.transform.parent);
            bool isRight = scoreItem_ChoiseProblem.Init(item, num);
            scoreItem_ChoiseProblem.gameObject.SetActive(true);

            if (isRight)
            {
                rightNum ++;
            }
            num++;
        }

        // Percentage of first-try rights, e.g. 3 of 4 gives 75; an empty list gives 0/0, which is
        // NaN.
        float score = (float)rightNum / (float)exercise_ChoiseProblemObjList.Count * 100;

        Invoke("rect", 0.1f);

        scoreText.text = Tools.GetScoreLevel(score, false);

        //上传分数
        Data.explainScoreData.e_ts = int.Parse(Tools.GetTimeStamp(true));
        Data.explainScoreData.is_end = 1;
        Data.explainScoreData.schedule = "0";
        Data.explainScoreData.score = score;
        Data.explainScoreData.rate = "100";

        System.TimeSpan spanTime = Tools.GetDateTime(Data.explainScoreData.e_ts.ToString()) - Tools.GetDateTime(Data.explainScoreData.b_ts.ToString());
        Data.explainScoreData.spend_time = spanTime.Minutes * 60 + spanTime.Seconds;
    }

    /// <summary>
    /// Runs on every activation, so it depends on Init having filled the record first. The two
    /// uploads start side by side, unlike Explain.Savetask, which runs them in sequence.
    /// </summary>
    private void OnEnable()
    {
        //上传完成状态
        Data.taskScoreObj.score = Data.explainScoreData.score;
        Data.taskScoreObj.spend_time = Data.explainScoreData.spend_time;
        StartCoroutine(WebTools.SaveTaskData());
        StartCoroutine(WebTools.UpdateCourseScore(Data.explainScoreData, false));
    }

    public void onQuitButton()
    {
        Director.QuitGame();
    }

    /// <summary>
    /// Invoked by name 0.1 s after Init so the list relayouts once the items have their sizes.
    /// </summary>
    void rect()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(scoreItem.transform.parent.GetComponent<RectTransform>());
    }
}
