/*
 * Builds the list of question cards for one problem section. The first Init overload destroys the
 * cards from the previous call and clones choiseProblemPrefab once per entry of problem_list. It
 * then initialises each clone with its question and position and starts layout refreshes for each
 * card and for the content area. The second overload fills a single question through the base
 * InitChoiseProblem instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExamSelectTypeProblemCtrl : ExamProblemBase
{

    List<GameObject> choiseProblemObjs = new List<GameObject>();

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

        // A null problem skips the rebuild and leaves earlier cards in place, but the content
        // layout is still refreshed.
        if (problem != null)
        {
            if (choiseProblemObjs.Count > 0)
            {
                for (int i = 0; i < choiseProblemObjs.Count; i++)
                {
                    Destroy(choiseProblemObjs[i]);
                }
                choiseProblemObjs.Clear();
            }

            if (problem.problem_list != null && problem.problem_list.Count > 0)
            {
                for (int i = 0; i < problem.problem_list.Count; i++)
                {
                    // Clones are added to choiseProblemObjs, so a repeated Init destroys them
                    // in the clearing above.
                    var choiseObj = Instantiate(choiseProblemPrefab, choiseProblemPrefab.transform.parent);
                    choiseProblemObjs.Add(choiseObj);
                    choiseObj.GetComponent<ExamChoiseProblemBase>().Init(problem.problem_list[i], i);
                    // Activated only after Init, so if the template is inactive, the card's
                    // OnEnable runs with its data already set.
                    choiseObj.SetActive(true);
                    StartCoroutine(Tools.UpdateLayout(choiseObj.transform.GetComponent<RectTransform>()));
                }
            }
        }

        if (choiseProblemContentRect != null)
        {
            StartCoroutine(Tools.UpdateLayout(choiseProblemContentRect));
        }
    }

    /// <summary>
    /// Shows one given question through InitChoiseProblem instead of cloning a card per list entry.
    /// </summary>
    public override void Init(ProblemType problem,ChoiseProblem choise,int index)
    {
        base.Init(problem, choise, index);
        InitProblem(problem);
        InitChoiseProblem(choise,index);

        if (choiseProblemContentRect != null)
        {
            StartCoroutine(Tools.UpdateLayout(choiseProblemContentRect));
        }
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
