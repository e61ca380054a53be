/*
 * Builds the numbered question catalogue for a word check and later updates it to show progress or
 * results. Init hides eight template entries and the panels that group them. It then walks
 * WordCheckerManager.checkerData.questionInfos, shows the group for each question type that
 * occurs, and clones that type's template under the template's own parent. Each clone is numbered
 * from 1 and named with its zero-based question index. Refresh parses that name back to find the
 * question, so the names set in Init must stay plain integers. Awake stores the component in a
 * static Instance, through which WordCheckerCtrl.Init calls Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BookGameCatalogueCtrl : MonoBehaviour
{
    /// <summary>
    /// Holds the component whose Awake ran last, so if there are two in the scene the later one
    /// replaces the earlier.
    /// </summary>
    static BookGameCatalogueCtrl instance;
    public static BookGameCatalogueCtrl Instance
    {
        get { return instance; }
        set { instance = value; }
    }

    /// <summary>
    /// Cloned entries in questionInfos order; each entry's name is its zero-based index, which
    /// Refresh reads with int.Parse.
    /// </summary>
    private List<Transform> questions = new List<Transform>();

    private bool isLookAnswer;
    public bool InLookAnswer
    {
        get { return isLookAnswer; }
        set { isLookAnswer = value; }
    }

    /// <summary>
    /// Templates for question types 0 to 7 in order. Each template's parent is the row its clones
    /// go into, and the parent's parent is the group panel, shown only when that type occurs.
    /// </summary>
    public Transform typeQuestionPrefab1;
    public Transform typeQuestionPrefab2;
    public Transform typeQuestionPrefab3;
    public Transform typeQuestionPrefab4;
    public Transform typeQuestionPrefab5;
    public Transform typeQuestionPrefab6;
    public Transform typeQuestionPrefab7;
    public Transform typeQuestionPrefab8;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init()
    {
        // Every group starts hidden, so the loop below shows again only the groups that receive at
        // least one clone.
        typeQuestionPrefab1.parent.parent.gameObject.SetActive(false);
        typeQuestionPrefab2.parent.parent.gameObject.SetActive(false);
        typeQuestionPrefab3.parent.parent.gameObject.SetActive(false);
        typeQuestionPrefab4.parent.parent.gameObject.SetActive(false);
        typeQuestionPrefab5.parent.parent.gameObject.SetActive(false);
        typeQuestionPrefab6.parent.parent.gameObject.SetActive(false);
        typeQuestionPrefab7.parent.parent.gameObject.SetActive(false);
        typeQuestionPrefab8.parent.parent.gameObject.SetActive(false);

        // The templates themselves are hidden so they never appear as an entry; each clone is
        // activated on its own further down.
        typeQuestionPrefab1.gameObject.SetActive(false);
        typeQuestionPrefab2.gameObject.SetActive(false);
        typeQuestionPrefab3.gameObject.SetActive(false);
        typeQuestionPrefab4.gameObject.SetActive(false);
        typeQuestionPrefab5.gameObject.SetActive(false);
        typeQuestionPrefab6.gameObject.SetActive(false);
        typeQuestionPrefab7.gameObject.SetActive(false);
        typeQuestionPrefab8.gameObject.SetActive(false);

        // Without checker data nothing is cloned and the groups stay hidden. questions stays
        // empty, so Refresh does nothing.
        if (WordCheckerManager.checkerData != null)
        {
            foreach (var item in WordCheckerManager.checkerData.questionInfos)
            {
                Transform questionPrefab = null;
                // type picks the template: type 0 uses typeQuestionPrefab1, type 1 the second, and
                // so on up to type 7 with typeQuestionPrefab8.
                if (item.type == 0)
                {
                    typeQuestionPrefab1.parent.parent.gameObject.SetActive(true);
                    // Cloning under the template's parent puts the entry in that type's row, after
                    // the children already there.
                    questionPrefab = Instantiate(typeQuestionPrefab1, typeQuestionPrefab1.parent);
                }
                else if (item.type == 1)
                {
                    typeQuestionPrefab2.parent.parent.gameObject.SetActive(true);
                    questionPrefab = Instantiate(typeQuestionPrefab2, typeQuestionPrefab2.parent);
                }
                else if (item.type == 2)
                {
                    typeQuestionPrefab3.parent.parent.gameObject.SetActive(true);
                    questionPrefab = Instantiate(typeQuestionPrefab3, typeQuestionPrefab3.parent);
                }
                else if (item.type == 3)
                {
                    typeQuestionPrefab4.parent.parent.gameObject.SetActive(true);
                    questionPrefab = Instantiate(typeQuestionPrefab4, typeQuestionPrefab4.parent);
                }
                else if (item.type == 4)
                {
                    typeQuestionPrefab5.parent.parent.gameObject.SetActive(true);
                    questionPrefab = Instantiate(typeQuestionPrefab5, typeQuestionPrefab5.parent);
                }
                else if (item.type == 5)
                {
                    typeQuestionPrefab6.parent.parent.gameObject.SetActive(true);
                    questionPrefab = Instantiate(typeQuestionPrefab6, typeQuestionPrefab6.parent);
                }
                else if (item.type == 6)
                {
                    typeQuestionPrefab7.parent.parent.gameObject.SetActive(true);
                    questionPrefab = Instantiate(typeQuestionPrefab7, typeQuestionPrefab7.parent);
                }
                else if (item.type == 7)
                {
                    typeQuestionPrefab8.parent.parent.gameObject.SetActive(true);
                    questionPrefab = Instantiate(typeQuestionPrefab8, typeQuestionPrefab8.parent);
                }

                // IndexOf gives the zero-based position and the label shows position plus one: the
                // third question (index 2) is labelled "3" and named "2".
                questionPrefab.Find("Image/index").GetComponent<TextMeshProUGUI>().text = (WordCheckerManager.checkerData.questionInfos.IndexOf(item) + 1) + "";
                questionPrefab.name = WordCheckerManager.checkerData.questionInfos.IndexOf(item).ToString();
                questionPrefab.gameObject.SetActive(true);
                // Entries are added in loop order, so this list follows questionInfos even though
                // the clones sit in different rows by type.
                questions.Add(questionPrefab);
            }
        }

        // Runs only after every clone exists. It starts Tools.UpdateLayout as a coroutine on the
        // RectTransform three levels above typeQuestionPrefab1.
        StartCoroutine(Tools.UpdateLayout(typeQuestionPrefab1.parent.parent.parent.GetComponent<RectTransform>()));
    }

    /// <summary>
    /// Marks each entry by state. An answered entry gets its Image enabled while the user is
    /// answering, or hidden with a green or red marker in review. An unanswered entry in answer
    /// mode shows its select marker only when it is the current question.
    /// </summary>
    public void Refresh()
    {
        if (questions.Count > 0)
        {
            for (int i = 0; i < questions.Count; i++)
            {
                // The entry's name is turned back into the index into questionInfos that Init
                // stored.
                var question = WordCheckerManager.checkerData.questionInfos[int.Parse(questions[i].name)];
                // An answer counts only when it is non-null and not blank after trimming, so "  "
                // is treated as unanswered.
                if (question != null && question.answer != null && question.answer.Trim() != "")
                {
                    if (!WordCheckerManager.isLookAnswer)
                    {
                        questions[i].GetComponent<Image>().enabled = true;
                    }
                    else
                    {
                        questions[i].GetComponent<Image>().enabled = false;
                        // Exact, case-sensitive string comparison: "Apple" against "apple" shows
                        // the red marker.
                        if (question.answer == question.right_Answer)
                        {
                            questions[i].Find("Image/green").gameObject.SetActive(true);
                        }
                        else
                        {
                            questions[i].Find("Image/red").gameObject.SetActive(true);
                        }
                    }
                    // i + 1 equals the stored index plus one, because questions is in
                    // questionInfos order. Answered labels are wrapped in a white colour tag.
                    questions[i].Find("Image/index").GetComponent<TextMeshProUGUI>().text = "<color=white>" + (i + 1) + "</color>";
                }
                else
                {
                    if (!WordCheckerManager.isLookAnswer)
                    {
                        // Only the entry whose index equals WordCheckerManager.questionIndex shows
                        // its select marker. The other branch checks that the marker exists before
                        // hiding it.
                        if (WordCheckerManager.questionIndex == int.Parse(questions[i].name))
                        {
                            questions[i].Find("Image/select").gameObject.SetActive(true);
                        }
                        else if (questions[i].Find("Image/select") != null)
                        {
                            questions[i].Find("Image/select").gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

}
