/*
 * A paragraph-completion section controller that passes lifecycle, loading, title and refresh
 * calls on to ExamTitleTypeBase. The exception is Update, whose empty override skips the base
 * per-frame Update.
 */
using UnityEngine;

public class ExamParagraphCompletionTypeCtrl : ExamTitleTypeBase
{
    protected override void Start()
    {
        base.Start();
    }

    //初始化
    public override void Init()
    {
        base.Init();
    }

    //加载整个大题 段落补齐
    public override void LoadNormalExamProblem()
    {
        base.LoadNormalExamProblem();
    }



    //修改标题栏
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
