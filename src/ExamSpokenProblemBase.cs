/*
 * Spoken-question controller that adds a recording area to ExamProblemBase and passes answer text
 * and scores on to the sub-question prefab when one exists.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 口语题
/// </summary>
public class ExamSpokenProblemBase : ExamProblemBase
{
    public Transform recordButtonArea;

    public override void Init(ProblemType problem)
    {
        base.Init(problem);
        InitProblem(problem);
    }

    public override void Init(ProblemType problem, ChoiseProblem choise, int index)
    {
        base.Init(problem, choise, index);
        InitProblem(problem);
        InitChoiseProblem(choise, index);
    }

    public override void InitProblem(ProblemType problem)
    {
        base.InitProblem(problem);
        //播放按钮
        if (ExamManagerBase.Instance.isLookAnswer)
        {
            // When isLookAnswer is set, the recording area is hidden and the shared voice module
            // stays where it is.
            recordButtonArea.gameObject.SetActive(false);
            return;
        }
        // Moves the shared voice module's parent under this question's recording area and hides
        // the container of its replay button.
        CoreEngine.Get.voiceModule.transform.parent.SetParent(recordButtonArea);
        CoreEngine.Get.voiceModule.replayButton.transform.parent.gameObject.SetActive(false);
    }

    public override void SetSpokenAnswerText(string answer, AudioClip audioClip = null)
    {
        base.SetSpokenAnswerText(answer, audioClip);
        //更改子问题的选项文本框
        if (choiseProblemPrefab != null)
        {
            // The prefab must carry ExamSpokenChoiseProblemBase; otherwise GetComponent returns
            // null and this call throws.
            choiseProblemPrefab.GetComponent<ExamSpokenChoiseProblemBase>().SetSpokenAnswerText(answer, audioClip);
        }
    }

    public override void SetSpokenScoreText(float score1, float score2, float score3)
    {
        base.SetSpokenScoreText(score1, score2, score3);
        //更改子问题的选项文本框
        if (choiseProblemPrefab != null) {
            choiseProblemPrefab.GetComponent<ExamSpokenChoiseProblemBase>().SetTestScore(score1, score2, score3);
        }
    }

    public override void RefreshScene()
    {
        base.RefreshScene();
    }


    protected override void InitChoiseProblem(ChoiseProblem choise, int index)
    {
        base.InitChoiseProblem(choise, index);
    }
}
