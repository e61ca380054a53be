/*
 * Builds the grammar exercise results panel each time it is enabled. For each question it adds a
 * result row of the matching type and appends a per-question record to ExplainManager's score
 * data. It then works out a percentage score and a time spent. Unless the data is marked isAll, it
 * uploads the results: only to the mistakes endpoint when Director.inExaminationMistakes is set,
 * otherwise as exam data plus task data.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScorePanel_GrammarChoiseProblem : MonoBehaviour
{
    public ScoreItem_Exercise scoreItem;
    public ScoreItem_FiLLing scoreItem_fill;
    public TextMeshProUGUI scoreText;
    public List<Grammar_ChoiseProblemObj> exercise_ChoiseProblemObjList;
    public int rightNum;

    public void Init()
    {
        int index = 1; rightNum = 0;
        foreach (Grammar_ChoiseProblemObj obj in exercise_ChoiseProblemObjList)
        {
            bool isRight = false;
            // Multiple-choice questions use the exercise row and every other type uses the fill-in
            // row; both rows go under scoreItem's parent.
            if (obj.TYPE == ExplainType.MC.ToString())
            {
                ScoreItem_Exercise item = Instantiate(scoreItem, scoreItem.transform.parent);
                item.gameObject.SetActive(true);
                isRight = item.Init(obj, index);
            }
            else
            {
                ScoreItem_FiLLing item = Instantiate(scoreItem_fill, scoreItem.transform.parent);
                item.gameObject.SetActive(true);
                isRight = item.Init(obj, index);
            }

            Exercise_GrammarScoreObjStruct exercise_GrammarScoreObjStruct = new Exercise_GrammarScoreObjStruct();
            exercise_GrammarScoreObjStruct.tid = obj.ID;
            exercise_GrammarScoreObjStruct.mold = obj.TYPE;
            if (isRight)
            {
                // right is stored as 1 or 0; details is left empty for each question.
                exercise_GrammarScoreObjStruct.right = 1;
            }
            else
            {
                exercise_GrammarScoreObjStruct.right = 0;
            }
            
            exercise_GrammarScoreObjStruct.answers = obj.selfAnswer;
            exercise_GrammarScoreObjStruct.details = new List<string>();
            ExplainManager.exercise_GrammarScoreData.details.details.Add(exercise_GrammarScoreObjStruct);
            if (isRight)
            {
                rightNum++;
            }
            index++;
        }

        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>(), null));
        // The percentage of correct answers; for example, 7 of 10 gives 70.
        float score = (float)rightNum / (float)exercise_ChoiseProblemObjList.Count * 100f;
        // The layout under the rows is rebuilt again after 0.1 seconds, through rect.
        Invoke("rect",0.1f);

        scoreText.text = Tools.GetScoreLevel(score, false);

        ExplainManager.exercise_GrammarScoreData.score = score;

        System.TimeSpan spanTime = Tools.GetDateTime(Tools.GetTimeStamp(true)) - Tools.GetDateTime(ExplainManager.exercise_GrammarScoreData.beginDate);

        // Built from the span's Minutes and Seconds parts; for example, 2 minutes 5 seconds gives
        // 125.
        ExplainManager.exercise_GrammarScoreData.spendTime = spanTime.Minutes * 60 + spanTime.Seconds; ;
        if (!ExplainManager.exercise_GrammarScoreData.isAll)
        {
            if (Director.inExaminationMistakes)
            {
                // In mistake review, spendTime is the whole seconds since
                // ExplainManager.beginDate, and the value sent as beginDate is that start time in
                // Unix seconds, converted to UTC first.
                System.TimeSpan span = System.DateTime.Now - ExplainManager.beginDate;
                int usetime = (int)span.TotalSeconds;
                System.TimeSpan TimeSpan = ExplainManager.beginDate.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                string endDateUnixTimestamp = System.Convert.ToInt64(TimeSpan.TotalSeconds).ToString();
                string Jsondata = JsonUtility.ToJson(ExplainManager.exercise_GrammarScoreData.details, true);
                StartCoroutine(WebTools.SendData(Constants.Set_Gm_Errors_ScoreUrl, new Dictionary<string, string>() { { "account", Data.loginData.data.account },
                        { "beginDate", endDateUnixTimestamp }, { "spendTime", usetime + "" }, { "score", ((int)score) + "" }, { "details", Jsondata } },
                        (System.Action<string>)((str) =>
                        {
                            Debug.Log(str);
                            return;
                        })));
                // Returning here skips the exam and task saves below.
                return;
            }
            StartCoroutine(WebTools.SaveGrammarExamData(null));

            // The task record gets the same score and time before it is saved.
            Data.taskScoreObj.score = score;
            Data.taskScoreObj.spend_time = ExplainManager.exercise_GrammarScoreData.spendTime;
            StartCoroutine(WebTools.SaveTaskData(null));
        }
    }

    /// <summary>
    /// Init runs on every enable, so each showing adds new rows and records again.
    /// </summary>
    private void OnEnable()
    {
        Init();
    }

    public void onQuitButton()
    {
        Director.QuitGame();
    }
  
    private void rect()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(scoreItem.transform.parent.GetComponent<RectTransform>());
    }
}
