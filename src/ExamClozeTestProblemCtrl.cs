using UnityEngine;

/// <summary>
/// 完型填空控频视图控件
/// </summary>
public class ExamClozeTestProblemCtrl : ExamProblemBase
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void Init(ProblemType problem)
    {
        base.Init(problem);

        InitProblem(problem);

        InitChoiseProblems(problem.problem_list);

        // The layout is rebuilt in a coroutine after the choice views exist, so the content rect
        // can size itself to them.
        StartCoroutine(Tools.UpdateLayout(choiseProblemContentRect));
    }

    public override void Init(ProblemType problem, ChoiseProblem choise, int index)
    {
        base.Init(problem, choise, index);

        InitProblem(problem);

        // This overload builds only the one choice at the given index, not the whole problem_list.
        InitChoiseProblem(choise, index);
    }

    public override void InitProblem(ProblemType problem)
    {
        base.InitProblem(problem);
       
    }

    public override void RefreshScene()
    {
        base.RefreshScene();

    }
}
