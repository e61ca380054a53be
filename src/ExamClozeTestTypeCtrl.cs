/*
 * Cloze question-type view whose start, update, init, problem loading, title and refresh steps all
 * defer to ExamTitleTypeBase without adding any behaviour.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// 完型填空题型控件
/// </summary>
public class ExamClozeTestTypeCtrl : ExamTitleTypeBase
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
    }

    public override void LoadNormalExamProblem()
    {
        base.LoadNormalExamProblem();
    }

    public override void SetTitleText()
    {
        base.SetTitleText();
    }

    public override void RefreshScene()
    {
        base.RefreshScene();

    }
}
