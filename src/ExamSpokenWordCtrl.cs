/*
 * Runs a word read-aloud item. Init binds the shared record button, and ReadyRecord picks the
 * target text, then chooses word or sentence evaluation and a time limit. CallBack scores
 * Chivox.WordGrade and builds the coloured answer. The RecordType field carries the chosen mode
 * from ReadyRecord to CallBack.
 */
using System.Collections.Generic;
using static AILayer.AiEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ExamSpokenWordCtrl : ExamSpokenBase
{

    /// <summary>
    /// Shares its name with the enum; in RecordType.WORD and RecordType.SENTENCE the name resolves
    /// to the enum type.
    /// </summary>
    private RecordType RecordType;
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

        var recordButton = CoreEngine.Get.voiceModule.recordButton;
        recordButton.GetComponent<Button>().onClick.RemoveAllListeners();
        recordButton.GetComponent<Button>().onClick.AddListener(() =>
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

    public override void ReadyRecord(System.Action<float> action = null)
    {
        base.ReadyRecord();
        // Without right answers, the previous Chivox.SentText is kept as the target.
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
        RecordType = RecordType.WORD;
        // Sentence mode needs a first character that upper-casing leaves unchanged and a last
        // character that is neither letter nor digit. So "Good morning." is a sentence, while
        // "apple" and "Apple" stay words.
        if (Chivox.SentText[0].ToString() == Chivox.SentText[0].ToString().ToUpper() && !char.IsLetterOrDigit(Chivox.SentText[Chivox.SentText.Length - 1]))
        {
            RecordType = RecordType.SENTENCE;
        }
        // The default limit is 2 seconds. At primary level it is 5 seconds, or
        // Tools.GetLongRecordTime for text containing a space; at other levels, text with a space
        // uses Tools.GetRecordTime. So "apple" outside primary gets 2.
        var second = 2f;
        if (ExamNormalManager.Get.GetExamNormalData().test_level == "primary")
        {
            second = 5;
            if (Chivox.SentText.Split(' ').Length > 1)
            {
                second = Tools.GetLongRecordTime(Chivox.SentText, false);
            }
        }
        else
        {
            if (Chivox.SentText.Split(' ').Length > 1)
            {
                second = Tools.GetRecordTime(Chivox.SentText, false);
            }
        }

        CoreEngine.Get.voiceModule.onRecordExamButtonClicked(RecordType, Chivox.SentText, second);
        ExamSceneButtonCtrl.Instance.SetIsInteractable(false);
        action?.Invoke(second);
    }

    public override void CallBack()
    {
        ExamNormalCtrl.Instance.SetTipText("正在计算测评分数，请勿点击其他按钮。", true);

        Debug.Log("口语分数：" + Chivox.WordGrade);
        choiseProblem.user_score = new List<float>();

        // Grade 95 on a 3-point topic stores 3, and grade 70 stores (int)2.1 = 2.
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
                choiseProblem.user_score.Add((int)((Chivox.WordGrade / 100f) * problem.topic_score));
        }

        string contentText = null;

        // A single word is coloured as a whole by its overall grade through SetTextClor; sentence
        // mode passes the target text to PaEssayChange instead.
        if (RecordType == RecordType.WORD)
        {
            contentText = SetTextClor(Chivox.SentText, Chivox.WordGrade);
        }
        else
        {
            contentText = PaEssayChange(Chivox.SentText);
        }

        choiseProblem.selfAnswer = new List<string>() { "", "" };
        choiseProblem.selfAnswer[1] = contentText;
        choiseProblem.user_answer = choiseProblem.selfAnswer;

        problemCtrl.SetSpokenAnswerText(contentText, Chivox.GetAudioClip());
        problemCtrl.SetSpokenScoreText(problem.topic_score, Chivox.WordGrade,
            Chivox.WordGrade / 100f * problem.topic_score);

        ExamNormalCtrl.Instance.SetTipText("", false);

        base.CallBack();
    }
}
