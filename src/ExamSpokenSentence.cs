/*
 * Runs a sentence read-aloud item. Init binds the shared record button, and ReadyRecord picks the
 * target sentence and starts a RecordType.SENTENCE recording. CallBack then scores
 * Chivox.WordGrade and builds the coloured answer text. Chivox.SentText carries the target
 * sentence from ReadyRecord to CallBack.
 */
using System.Collections.Generic;
using static AILayer.AiEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ExamSpokenSentence : ExamSpokenBase
{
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
        // Handlers are cleared before binding, so repeated Init calls on refresh leave a single
        // handler. The button is bound even when the item has no right answer.
        CoreEngine.Get.voiceModule.recordButton.GetComponent<Button>().onClick.RemoveAllListeners();
        CoreEngine.Get.voiceModule.recordButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (ExamManagerBase.Instance.isExerciseModel)
            {
                ReadyRecord();
            }
        });
    }

    public override void LoadNormalExamProblem()
    {
        base.LoadNormalExamProblem();
    }

    public override void RefreshScene()
    {
        Init();
        base.RefreshScene();
    }

    public override void SetTitleText()
    {
        base.SetTitleText();
    }

    public override void ReadyRecord(System.Action<float> action = null)
    {
        base.ReadyRecord();
        // The title is the fallback target, replaced by the first right answer when one exists.
        // This happens before the look-answer check, so SentText is updated even when nothing is
        // recorded.
        Chivox.SentText = choiseProblem.title;
        if (choiseProblem.right_answers != null && choiseProblem.right_answers.Count > 0)
        {
            Chivox.SentText = choiseProblem.right_answers[0];
        }

        Debug.Log("口语句子：" + Chivox.SentText);

        if (ExamManagerBase.Instance.isLookAnswer)
        {
            return;
        }
        if (Chivox.SentText == null || Chivox.SentText.Trim() == "")
        {
            return;
        }

        isNeedUpload = true;
        // The limit is the Tools.GetRecordTime estimate plus 5 seconds, and the same value goes to
        // the optional callback.
        var second = Tools.GetRecordTime(Chivox.SentText, false)+5;
        CoreEngine.Get.voiceModule.onRecordExamButtonClicked(RecordType.SENTENCE, Chivox.SentText, second);
        ExamSceneButtonCtrl.Instance.SetIsInteractable(false);
        action?.Invoke(second);
    }

    public override void CallBack()
    {
        ExamNormalCtrl.Instance.SetTipText("正在计算测评分数，请勿点击其他按钮。", true);

        Debug.Log("口语分数：" + Chivox.WordGrade);
        choiseProblem.user_score = new List<float>();

        // Grade 60 passes a 1-point topic, and above 90 earns full marks. Otherwise, for example,
        // grade 50 on a 4-point topic stores 2.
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

        problemCtrl.SetSpokenScoreText(problem.topic_score, Chivox.WordGrade,
                   Chivox.WordGrade / 100f * problem.topic_score);

        List<WordBankData.WordBankObj.CharaObj> chara_list = Chivox.Charalist;

        string contentText = null;

        // Any exception from Tools.PaEssayChange falls back to joining each scored unit through
        // SetTextClor. If Chivox.Charalist is null as well, the answer text stays null.
        try
        {
            contentText = Tools.PaEssayChange(Chivox.SentText, Chivox.Charalist);
        }
        catch (System.Exception)
        {
            if (chara_list != null)
            {
                for (int i = 0; i < chara_list.Count; i++)
                {
                    contentText += SetTextClor(chara_list[i].chara, chara_list[i].score);
                }
            }
        }
        choiseProblem.selfAnswer = new List<string>() { "", "" };
        choiseProblem.selfAnswer[1] = contentText;
        choiseProblem.user_answer = choiseProblem.selfAnswer;

        problemCtrl.SetSpokenAnswerText(contentText, Chivox.GetAudioClip());
        ExamNormalCtrl.Instance.SetTipText("", false);

        base.CallBack();
    }
}
