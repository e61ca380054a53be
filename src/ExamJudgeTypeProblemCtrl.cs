/*
 * Shows a judgement problem. The first Init clones the option template once for each item in
 * problem_list and binds each clone through ExamJudgeOptionCtrl. The second Init binds the
 * template itself to a single item. Both paths then start a coroutine that rebuilds the layout of
 * the content rect once the rows are in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExamJudgeTypeProblemCtrl : ExamProblemBase
{
    /// <summary>
    /// Holds the rows cloned by CreateChoiseProblems; the next rebuild destroys them.
    /// </summary>
    List<GameObject> choiseObjs = new List<GameObject>();
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }


    //初始化
    public override void Init(ProblemType problem)
    {
        //初始化数据
        base.Init(problem);
        //添加文本数据
        InitProblem(problem);
        //创建选项
        CreateChoiseProblems(problem);

        //刷新布局
        if (choiseProblemContentRect != null)
        {
            // The layout is refreshed in a coroutine after the rows are created, so the content
            // rect takes in the new children.
            StartCoroutine(Tools.UpdateLayout(choiseProblemContentRect));
        }
    }

    //初始化
    public override void Init(ProblemType problem, ChoiseProblem choise, int index)
    {
        //初始化数据
        base.Init(problem, choise, index);
        //添加文本数据
        InitProblem(problem);

        // The single-item path makes no clone: it initialises the ExamJudgeOptionCtrl on the
        // template object directly.
        choiseProblemPrefab.GetComponent<ExamJudgeOptionCtrl>().Init(choise, index);


        //刷新布局
        if (choiseProblemContentRect != null)
        {
            StartCoroutine(Tools.UpdateLayout(choiseProblemContentRect));
        }
    }

    //初始化题目
    public override void InitProblem(ProblemType problem)
    {
        base.InitProblem(problem);
    }


    public override void RefreshScene()
    {
        base.RefreshScene();
    }


    //创建选项题目
    void CreateChoiseProblems(ProblemType problem)
    {
        // Rows from the previous problem are destroyed first, so calling Init again does not leave
        // duplicate rows.
        if (choiseObjs.Count > 0)
        {
            for (int i = 0; i < choiseObjs.Count; i++)
            {
                Destroy(choiseObjs[i]);
            }
            choiseObjs.Clear();
        }

        if (problem != null && problem.problem_list != null && problem.problem_list.Count > 0)
        {
            for (int i = 0; i < problem.problem_list.Count; i++)
            {
                //生成obj
                GameObject obj = Instantiate(choiseProblemPrefab, choiseProblemPrefab.transform.parent);

                obj.GetComponent<ExamJudgeOptionCtrl>().Init(problem.problem_list[i], i);

                obj.SetActive(true);
                choiseObjs.Add(obj);
            }
        }

    }
}
