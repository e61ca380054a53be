/*
 * A judgement section controller that only passes Start, Update, Init, loading and refreshing on
 * to ExamTitleTypeBase without adding any behaviour.
 */
using UnityEngine;

public class ExamJudgeTypeCtrl : ExamTitleTypeBase
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    //初始化
    public override void Init()
    {
        base.Init();
    }

    //加载整个大题 判断选择题
    public override void LoadNormalExamProblem()
    {
        base.LoadNormalExamProblem();
    }

    public override void RefreshScene()
    {
        base.RefreshScene();
    }
}
