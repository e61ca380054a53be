/*
 * Builds one section of the exam catalogue. For every item of a topic it clones a heading from one
 * template and a row from another. It hands the item to that row's CatalogueProblemCtrl with the
 * section index and the item's position. Clones are created only on the first call; later calls
 * re-run InitNormalExam on the stored rows in order and leave the headings as first written. One
 * overload reads TopicsDate.title_list, the other ExaminationPaperDate.topic.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CatalogueTopicCtrl : MonoBehaviour
{
    public GameObject partText;
    public GameObject problemTextPrefab;
    /// <summary>
    /// Row template; each clone must carry a CatalogueProblemCtrl, because GetComponent is used on
    /// it without a check.
    /// </summary>
    public GameObject problemPrefab;
    /// <summary>
    /// Index i matches item i of the list given on the first build.
    /// </summary>
    private List<CatalogueProblemCtrl> problemCtrls = new List<CatalogueProblemCtrl>();

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //初始化
    public void InitNormaExamCatalogue(TopicsDate topic ,int topicIndex)
    {
        // A null or empty topic leaves the section as it is.
        if (topic!=null && topic.title_list.Count>0)
        {
            // Both templates are hidden on every call so that only clones are visible.
            problemTextPrefab.SetActive(false);
            problemPrefab.SetActive(false);
            //如果是第一次初始化
            if (problemCtrls.Count==0)
            {
                for (int i = 0; i < topic.title_list.Count; i++)
                {
                    // A heading is cloned only when this topic-level field is non-null; its text
                    // then comes from each item's own title_type.
                    if (topic.title_type != null)
                    {
                        GameObject parText = Instantiate(problemTextPrefab, problemTextPrefab.transform.parent);
                        // Needs a child named "ProblemText" holding a TextMeshProUGUI; Find
                        // returns null when it is absent, and the GetComponent call then throws.
                        TextMeshProUGUI text = parText.transform.Find("ProblemText").GetComponent<TextMeshProUGUI>();
                        text.text = topic.title_list[i].title_type;
                        parText.SetActive(true);
                    }
                    GameObject problem = Instantiate(problemPrefab, problemPrefab.transform.parent);
                    CatalogueProblemCtrl problemCtrl = problem.GetComponent<CatalogueProblemCtrl>();
                    // i is passed as problemIndex, so each sub-question entry knows which row of
                    // this section it belongs to.
                    problemCtrl.InitNormalExam(topic.title_list[i], topicIndex , i);
                    problem.SetActive(true);
                    problemCtrls.Add(problemCtrl);
                }
            }
            //非第一次初始化
            else
            {
                for (int i = 0; i < topic.title_list.Count; i++)
                {
                    // A refresh updates rows only, and the new list must be no longer than the one
                    // used on the first build.
                    problemCtrls[i].InitNormalExam(topic.title_list[i], topicIndex , i);
                }
            }
        }
    }

    //初始化
    public void InitNormaExamCatalogue(ExaminationPaperDate topic, int topicIndex) 
    {
        if (topic != null && topic.topic.Count > 0)
        {
            problemTextPrefab.SetActive(false);
            problemPrefab.SetActive(false);
            //如果是第一次初始化
            if (problemCtrls.Count == 0)
            {
                for (int i = 0; i < topic.topic.Count; i++)
                {
                    if (topic.type != null)
                    {
                        GameObject parText = Instantiate(problemTextPrefab, problemTextPrefab.transform.parent);
                        TextMeshProUGUI text = parText.transform.Find("ProblemText").GetComponent<TextMeshProUGUI>();
                        // The heading joins the main and sub type with a dash: typeMain "X" and
                        // typeSub "Y" give "X-Y".
                        text.text = topic.topic[i].typeMain + "-" + topic.topic[i].typeSub;
                        parText.SetActive(true);
                    }
                    GameObject problem = Instantiate(problemPrefab, problemPrefab.transform.parent);
                    CatalogueProblemCtrl problemCtrl = problem.GetComponent<CatalogueProblemCtrl>();
                    problemCtrl.InitNormalExam(topic.topic[i], topicIndex, i);
                    problem.SetActive(true);
                    problemCtrls.Add(problemCtrl);
                }
            }
            //非第一次初始化
            else
            {
                for (int i = 0; i < topic.topic.Count; i++)
                {
                    problemCtrls[i].InitNormalExam(topic.topic[i], topicIndex, i);
                }
            }
        }
    }
   
}
