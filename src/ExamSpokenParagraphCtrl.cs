/*
 * Runs a paragraph read-aloud item. Init takes the first right answer as the evaluation text in
 * Chivox.SentText and binds the shared record button. ReadyRecord then starts a timed exam
 * recording, and CallBack turns Chivox.WordGrade into the item's score, stored answer and
 * on-screen result. The static IsBT flag is set in Init and read by both later calls; it switches
 * to the RecordType.TB flow.
 */
using System.Collections.Generic;
using static AILayer.AiEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ExamSpokenParagraphCtrl : ExamSpokenBase
{
    /// <summary>
    /// Static, so every instance shares it; each Init resets it before deciding.
    /// </summary>
    private static bool IsBT;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void Init()
    {
        base.Init();

        isNeedUpload = true;
        IsBT = false;

        var recordButton = CoreEngine.Get.voiceModule.recordButton;
        // The button is shared through CoreEngine, so old handlers are cleared before binding, and
        // a refresh does not stack several ReadyRecord calls on one click. With no right answers,
        // the button is left with no handler.
        recordButton.GetComponent<Button>().onClick.RemoveAllListeners();
        if (choiseProblem.right_answers != null && choiseProblem.right_answers.Count > 0)
        {
            if (Constants.Exam_new_ST)
            {
                string L_str = choiseProblem.right_answers[0];
                if (L_str.Contains("|") || L_str.Contains("^"))
                {
                    IsBT = true;
                }
            }
            // Line breaks are stripped from the evaluation text; ReadyRecord refuses to record
            // when it is null or blank.
            Chivox.SentText = choiseProblem.right_answers[0];
            Chivox.SentText = Chivox.SentText.Replace("\n","");

            recordButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (ExamManagerBase.Instance.isExerciseModel)
                {
                    ReadyRecord();
                }
            });
        }
    }

    public override void LoadNormalExamProblem()
    {
        base.LoadNormalExamProblem();
    }

    public override void RefreshScene()
    {
        // Init runs first so that IsBT, Chivox.SentText and the button handler match the current
        // item before the base refresh.
        Init();
        base.RefreshScene();
    }

    public override void ReadyRecord(System.Action<float> action = null)
    {
        // The optional callback is not passed to the base; it is invoked below with the chosen
        // limit in seconds. In look-answer mode, or with blank text, nothing is recorded.
        base.ReadyRecord();
        if (ExamManagerBase.Instance.isLookAnswer)
        {
            return;
        }

        if (Chivox.SentText == null || Chivox.SentText.Trim() == "")
        {
            return;
        }

        isNeedUpload = true;
        if (Constants.Exam_new_ST && IsBT)
        {
            CoreEngine.Get.voiceModule.onRecordExamButtonClicked(RecordType.TB,Chivox.SentText, 90);
            ExamSceneButtonCtrl.Instance.SetIsInteractable(false);
            action?.Invoke(90);
        }
        else
        {
            // The Tools.GetRecordTime estimate gets 5 extra seconds, while the IsBT branch above
            // uses a fixed 90.
            var second = Tools.GetRecordTime(Chivox.SentText, false)+5;
            CoreEngine.Get.voiceModule.onRecordExamButtonClicked(RecordType.PARAGRAPH, Chivox.SentText, second);
            ExamSceneButtonCtrl.Instance.SetIsInteractable(false);
            action?.Invoke(second);
        }
    }

    public override void CallBack()
    {
        ExamNormalCtrl.Instance.SetTipText("正在计算测评分数，时间可能会比较长，请勿点击其他按钮。", true);

        Debug.Log("口语分数：" + Chivox.WordGrade);
        choiseProblem.user_score = new List<float>();

        // A topic worth 1 or less is pass/fail at grade 60, and a lower grade leaves user_score
        // empty. Otherwise a grade above 90 earns full marks and lower grades earn the truncated
        // share: topic 10 with grade 75 stores 7.
        if (problem.topic_score <= 1)
        {
            if (Chivox.WordGrade >= 60)
                choiseProblem.user_score.Add(1);
        }
        else
        {
            if (Chivox.WordGrade > 90)
                choiseProblem.user_score.Add(problem.topic_score);
            else
                choiseProblem.user_score.Add((int) ((Chivox.WordGrade / 100f) * problem.topic_score));
        }

        List<WordBankData.WordBankObj.CharaObj> chara_list = new List<WordBankData.WordBankObj.CharaObj>(Chivox.Charalist);
        string word = choiseProblem.title.Trim();
        string contentText = null;

        if (chara_list != null)
        {
            contentText += PaEssayChange(word);
            Debug.Log("返回口语详细分值：" + contentText);
        }
        else
        {
            Debug.Log("没有返回详细分值");
        }

        // Slot 0 stays empty and slot 1 carries the answer; user_answer is set to this same list
        // instance.
        choiseProblem.selfAnswer = new List<string>() { "", "" };
        if (Constants.Exam_new_ST && IsBT)
        {
            // In the marked mode the stored answer is the part after the first "|" (the whole answer
            // when there is no "|"), with "^" shown as "/".
            string[] answerParts = choiseProblem.right_answers[0].Split('|');
            choiseProblem.selfAnswer[1] = answerParts[answerParts.Length > 1 ? 1 : 0].Replace("^", "/");
        }
        else
        {
            choiseProblem.selfAnswer[1] = contentText;
        }
        choiseProblem.user_answer = choiseProblem.selfAnswer;

        problemCtrl.SetSpokenAnswerText(contentText, Chivox.GetAudioClip());
        // The third value is the untruncated share, so grade 75 on a 10-point topic shows 7.5
        // while user_score holds 7.
        problemCtrl.SetSpokenScoreText(problem.topic_score, Chivox.WordGrade,
            Chivox.WordGrade / 100f * problem.topic_score);

        ExamNormalCtrl.Instance.SetTipText("", false);
        base.CallBack();
    }
}
