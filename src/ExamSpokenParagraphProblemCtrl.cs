/*
 * Problem view for paragraph read-aloud items. Every override forwards its arguments unchanged to
 * ExamSpokenProblemBase, so initialisation, answer display, score display and refresh all come
 * from the base class.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExamSpokenParagraphProblemCtrl : ExamSpokenProblemBase
{
    public override void Init(ProblemType problem)
    {
        base.Init(problem);
    }

    public override void Init(ProblemType problem, ChoiseProblem choise, int index)
    {
        base.Init(problem, choise,index);
    }

    public override void InitProblem(ProblemType problem)
    {
        base.InitProblem(problem);
    }

    protected override void InitChoiseProblem(ChoiseProblem choise, int index)
    {
        base.InitChoiseProblem(choise, index);
    }

    public override void SetSpokenAnswerText(string answer, AudioClip audioClip = null)
    {
        base.SetSpokenAnswerText(answer, audioClip);
    }

    /// <summary>
    /// Callers pass the topic's full score, the raw grade and the untruncated weighted share, in
    /// that order.
    /// </summary>
    public override void SetSpokenScoreText(float score1, float score2, float score3)
    {
        base.SetSpokenScoreText(score1, score2, score3);
    }

    public override void RefreshScene()
    {
        base.RefreshScene();
    }
}
