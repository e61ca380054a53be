/*
 * Fills an answer-review panel each time it is enabled, reading the current topic, problem and
 * sub-question from the ExamNormalManager singleton. OnEnable first blanks and hides every text
 * field and destroys the entries it cloned last time. It then branches on the topic type: a
 * listening topic shows its audio transcript, and any other topic gets one cloned entry per
 * sub-question from SetChoiseProblemList. The prefabs list is the shared record of those clones,
 * so each refill can remove them before it builds new ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExamAnswerPanelCtrl : MonoBehaviour
{
    public Text titleText;
    public Text listenParagraphText;
    public Text answerText;
    public Text analysisText;
    public Text explainText;
    public Text commentText;

    /// <summary>
    /// Template entry that stays hidden and is only cloned under its own parent, so the clones land
    /// in the same layout.
    /// </summary>
    public Transform prefab;
    public RectTransform contentRect;
    /// <summary>
    /// Clones made by SetChoiseProblemList, kept so the next refill can destroy them.
    /// </summary>
    private List<Transform> prefabs = new List<Transform>();

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        titleText.text = "";
        listenParagraphText.text = "";
        listenParagraphText.gameObject.SetActive(false);
        answerText.text = "";
        answerText.gameObject.SetActive(false);
        analysisText.text = "";
        analysisText.gameObject.SetActive(false);
        explainText.text = "";
        explainText.gameObject.SetActive(false);
        commentText.text = "";
        commentText.gameObject.SetActive(false);

        // Destroying the old clones before rebuilding stops entries from an earlier problem piling
        // up when the panel is reopened.
        prefab.gameObject.SetActive(false);
        for (int i = 0; i < prefabs.Count; i++)
        {
            Destroy(prefabs[i].gameObject);
        }
        prefabs.Clear();

        // Both the exam data and the topic must exist; otherwise the panel stays blank and only
        // the layout step below runs.
        if (ExamNormalManager.Get.GetExamNormalData() != null && ExamNormalManager.Get.GetTopicData() != null)
        {
            // This is an exact, case-sensitive match on the topic type.
            if (ExamNormalManager.Get.GetTopicData().title_type == "Listening")
            {
                listenParagraphText.gameObject.SetActive(true);
                if(ExamNormalManager.Get.GetProblemData() != null)
                {
                    // The problem index is zero-based, so index 0 gives the heading 第1题.
                    titleText.text = "第" + (ExamNormalManager.Get.GetProblemIndex() + 1) + "题";
                    // A whole problem carries its own transcript; otherwise the transcript comes
                    // from the current sub-question, and it stays empty if there is none.
                    if (ExamNormalManager.Get.isBigProblem)
                    {
                        listenParagraphText.text = "听力原文\n" + ExamNormalManager.Get.GetProblemData().audioscript;
                    }
                    else
                    {
                        if(ExamNormalManager.Get.GetChoiseProblem() != null)
                        {
                            listenParagraphText.text = "听力原文\n" + ExamNormalManager.Get.GetChoiseProblem().audioscript;
                        }
                    }
                }
            }
            else
            {
                if(ExamNormalManager.Get.GetProblemData() != null)
                {
                    titleText.text = "第" + (ExamNormalManager.Get.GetProblemIndex() + 1) + "大题";
                    SetChoiseProblemList(ExamNormalManager.Get.GetProblemData().problem_list);
                }
            }
        }
        // Tools.UpdateLayout runs on contentRect once the text and entries have changed. The panel
        // then moves to the end of its sibling list, so it draws above its siblings.
        StartCoroutine(Tools.UpdateLayout(contentRect));
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Builds one entry per sub-question, numbered from 1 in list order.
    /// </summary>
    private void SetChoiseProblemList(List<ChoiseProblem> choiseProblems)
    {
        if (prefabs.Count > 0)
        {
            for (int i = 0; i < prefabs.Count; i++)
            {
                Destroy(prefabs[i].gameObject);
            }
            prefabs.Clear();
        }
        prefab.gameObject.SetActive(false);
        int count = 1;
        foreach (var item in choiseProblems)
        {
            Transform go = Instantiate(prefab, prefab.parent);
            go.gameObject.SetActive(true);
            // Child objects are found by name, so renaming answerText, analysisText, explainText
            // or commentText in the template makes Find return null and this line throw.
            go.Find("answerText").GetComponent<Text>().text = "第" + count+ "题: \n答案: ";
            foreach (var answer in item.right_answers)
            {
                // Each answer has "$" replaced by " / ", so "A$B" shows as "A / B". Several
                // answers are appended back to back with no separator.
                go.Find("answerText").GetComponent<Text>().text += answer.Replace("$"," / ");
            }

            //题目说明
            if (item.analyzes != null && item.analyzes.Trim() != "")
            {
                // Null or whitespace-only text hides the section instead of showing an empty
                // heading; explain and comment follow the same rule.
                go.Find("analysisText").GetComponent<Text>().text = "题目说明: \n<size=26>" + item.analyzes+"</size>";
            }
            else
            {
                go.Find("analysisText").gameObject.SetActive(false);
            }

            //解析
            if (item.explain != null && item.explain.Trim() != "")
            {
                go.Find("explainText").GetComponent<Text>().text = "答案解析: \n<size=26>" + item.explain+"</size>";
            }
            else
            {
                go.Find("explainText").gameObject.SetActive(false);
            }

            if (item.comment != null && item.comment.Trim() != "")
            {
                go.Find("commentText").GetComponent<Text>().text = "评论: \n<size=26>" + item.comment + "</size>";
            }
            else
            {
                go.Find("commentText").gameObject.SetActive(false);
            }
            count++;
            prefabs.Add(go);
        }
    }

    /// <summary>
    /// Shows a single sub-question in the panel's own fixed text fields instead of cloned entries,
    /// and destroys any existing clones first.
    /// </summary>
    private void SetChoiseProblem(ChoiseProblem choiseProblem)
    {
        if (prefabs.Count > 0)
        {
            for (int i = 0; i < prefabs.Count; i++)
            {
                Destroy(prefabs[i].gameObject);
            }
            prefabs.Clear();
        }
        answerText.gameObject.SetActive(true);
        foreach (var item in choiseProblem.right_answers)
        {
            // Appends to whatever answerText already holds; OnEnable resets it to empty.
            answerText.text +=  item.Replace("$", " / ");
        }

        if (choiseProblem.analyzes != null && choiseProblem.analyzes.Trim() != "")
        {
            analysisText.gameObject.SetActive(true);
            analysisText.text = "<color=gray>评论: </color>" + choiseProblem.analyzes;
        }
        if (choiseProblem.explain != null && choiseProblem.explain.Trim() != "")
        {
            explainText.gameObject.SetActive(true);
            explainText.text = "<color=gray>评论: </color>" + choiseProblem.explain;
        }
        if(choiseProblem.comment != null && choiseProblem.comment.Trim() != "")
        {
            commentText.gameObject.SetActive(true);
            commentText.text = "<color=gray>评论: </color>" + choiseProblem.comment;
        }
    }
}
