/*
 * Builds and refreshes one catalogue row of sub-question entries. A hidden template object is
 * cloned once per sub-question under its own parent, and each clone's CatalogueChoiseProblemCtrl
 * gets the sub-question plus its topic, problem and sub-question indices. The first call creates
 * the clones and adds their number to ExamNormalManager.Get.allChoiseProblemCount. Later calls
 * reuse the stored controls in the same order and only re-run Init. One overload reads a
 * ProblemType with a problem list; the other reads an ExaminationTopicDate that is either a single
 * question or a complex one with several questions.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatalogueProblemCtrl : MonoBehaviour
{
    /// <summary>
    /// Template for each sub-question entry; it is deactivated and only its clones, placed under
    /// the template's parent, are shown.
    /// </summary>
    public GameObject choiseProblemPrefab;
    /// <summary>
    /// Filled only on the first build, in source-list order, so index i here is sub-question i on
    /// every later refresh.
    /// </summary>
    private List<CatalogueChoiseProblemCtrl> choiseProblemCtrls = new List<CatalogueChoiseProblemCtrl>();

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //初始化
    public void InitNormalExam(ProblemType problem , int topicIndex , int problemIndex)
    {
        // A null problem or an empty list leaves the row untouched.
        if (problem != null && problem.problem_list.Count > 0)
        {
            //如果是第一次初始化
            if (choiseProblemCtrls.Count == 0)
            {
                // Hidden before cloning so the template itself never appears as an extra entry.
                choiseProblemPrefab.SetActive(false);
                for (int i = 0; i < problem.problem_list.Count; i++)
                {
                    GameObject choise = Instantiate(choiseProblemPrefab, choiseProblemPrefab.transform.parent);
                    CatalogueChoiseProblemCtrl choise_Ctrl = choise.GetComponent<CatalogueChoiseProblemCtrl>();
                    choise_Ctrl.Init(problem.problem_list[i], topicIndex  ,problemIndex ,i );
                    choise.SetActive(true);
                    choiseProblemCtrls.Add(choise.GetComponent<CatalogueChoiseProblemCtrl>());
                }
                // Counted once, on the first build only, so refreshes do not inflate the total;
                // three sub-questions add 3.
                ExamNormalManager.Get.allChoiseProblemCount += choiseProblemCtrls.Count;
            }
            //非第一次初始化
            else
            {
                for (int i = 0; i < problem.problem_list.Count; i++)
                {
                    // Reuses controls by position: a list longer than the first one throws
                    // ArgumentOutOfRangeException, and a shorter one leaves the trailing entries
                    // with their old content.
                    choiseProblemCtrls[i].Init(problem.problem_list[i], topicIndex , problemIndex , i);
                }
            }
        }
    }

    //初始化
    public void InitNormalExam(ExaminationTopicDate problem, int topicIndex, int problemIndex)
    {
        // A null topic does nothing.
        if (problem != null)
        {
            //如果是选择题
            if (problem.type == 0)
            {
                //如果是第一次初始化
                if (choiseProblemCtrls.Count == 0)
                {
                    choiseProblemPrefab.SetActive(false);
                    //单题
                    GameObject choise = Instantiate(choiseProblemPrefab, choiseProblemPrefab.transform.parent);
                    CatalogueChoiseProblemCtrl choise_Ctrl = choise.GetComponent<CatalogueChoiseProblemCtrl>();
                    // A single question always sits at position 0, so this row has exactly one
                    // entry.
                    choise_Ctrl.Init(problem.single, topicIndex, problemIndex, 0);
                    choise.SetActive(true);
                    choiseProblemCtrls.Add(choise.GetComponent<CatalogueChoiseProblemCtrl>());
                    // The list holds one control at this point, so this adds 1 to the total.
                    ExamNormalManager.Get.allChoiseProblemCount += choiseProblemCtrls.Count;
                }
                //非第一次初始化
                else
                {
                    choiseProblemCtrls[0].Init(problem.single, topicIndex, problemIndex, 0);
                }
            }
            //如果是复合题
            else
            {
                //如果是第一次初始化
                if (choiseProblemCtrls.Count == 0)
                {
                    choiseProblemPrefab.SetActive(false);
                    // Any type other than 0 lands here and builds one entry per question in
                    // problem.complex.questions.
                    for (int i = 0; i < problem.complex.questions.Count; i++)
                    {
                        GameObject choise = Instantiate(choiseProblemPrefab, choiseProblemPrefab.transform.parent);
                        CatalogueChoiseProblemCtrl choise_Ctrl = choise.GetComponent<CatalogueChoiseProblemCtrl>();
                        choise_Ctrl.Init(problem.complex.questions[i], topicIndex, problemIndex, i);
                        choise.SetActive(true);
                        choiseProblemCtrls.Add(choise.GetComponent<CatalogueChoiseProblemCtrl>());
                    }
                    ExamNormalManager.Get.allChoiseProblemCount += choiseProblemCtrls.Count;
                }
                //非第一次初始化
                else
                {
                    for (int i = 0; i < problem.complex.questions.Count; i++)
                    {
                        // Same positional reuse as the first overload; the question count must not
                        // exceed the number of entries built the first time.
                        choiseProblemCtrls[i].Init(problem.complex.questions[i], topicIndex, problemIndex, i);
                    }
                }
            }
           
        }
    }
}
