/*
 * Problem view for sentence read-aloud items. Each Init, display and refresh override forwards its
 * arguments unchanged to ExamSpokenProblemBase.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExamSpokenSentenceProblemCtrl : ExamSpokenProblemBase
{
    /// <summary>
    /// Start and Update have empty bodies, so this component does no work of its own at start-up or
    /// per frame.
    /// </summary>
    void Start()
    {

    }

    void Update()
    {

    }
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

    public override void SetSpokenAnswerText(string answer, AudioClip audio = null)
    {
        base.SetSpokenAnswerText(answer,audio);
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
