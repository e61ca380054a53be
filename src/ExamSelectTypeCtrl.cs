/*
 * Adds no behaviour to ExamTitleTypeBase: each override only calls the base version, except
 * Update, which is emptied so the base per-frame code does not run.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExamSelectTypeCtrl : ExamTitleTypeBase
{

    protected override void Start()
    {
        base.Start();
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

    protected override void Update()
    {
        
    }

    public override void RefreshScene()
    {
        base.RefreshScene();
    }


}
