/*
 * Problem view for spoken short-answer items. Every override, including both Init overloads,
 * InitProblem, InitChoiseProblem, the answer and score display setters and RefreshScene, forwards
 * its arguments unchanged to ExamSpokenProblemBase.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExamSpokenShortAnswerProblemCtrl : ExamSpokenProblemBase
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
        base.SetSpokenAnswerText(answer,audioClip);
    }

    public override void SetSpokenScoreText(float score1, float score2, float score3)
    {
        base.SetSpokenScoreText(score1, score2, score3);
    }

    public override void RefreshScene()
    {
        base.RefreshScene();
    }
}
