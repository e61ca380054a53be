/*
 * Binds one fill-in blank to a ChoiseProblem. It shows the item id and restores the first saved
 * answer into the input field. In review mode it locks the field and lists the right answers. When
 * editing ends, it grades the typed text against the '$'-separated alternatives of each right
 * answer and saves the text as the item's only answer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExamInputOptionCtrl : ExamInputOptionBase
{

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }



    /// <summary>
    /// The index is only forwarded to the base Init; this override labels the row with choise.id
    /// instead.
    /// </summary>
    public override void Init(ChoiseProblem choise, int index)
    {
        base.Init(choise, index);
        //题目序号
        indexText.text = choise.id.ToString();

        //添加用户答案
        if (choise != null)
        {
            // The field is cleared first, so a reused row never keeps text from the item it showed
            // before.
            inputField.text = "";
            if (choise.selfAnswer != null)
            {
                if (choise.selfAnswer.Count > 0)
                {
                    inputField.text = choise.selfAnswer[0];
                }
            }
            else
            {
                // An empty list is created so the end-edit handler always has a list to clear and
                // add to.
                choise.selfAnswer = new List<string>();
            }
        }

        // The input's Image is switched on only when this row is the selected object in the
        // current EventSystem.
        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == gameObject)
        {
            if (GetComponent<Image>() != null)
            {
                inputField.GetComponent<Image>().enabled = true;
            }
        }

        // In review mode the field cannot be edited and the right answers are shown below it.
        if (ExamManagerBase.Instance.isLookAnswer)
        {
            inputField.interactable = false;

            answerText.gameObject.SetActive(true);
            answerText.text = "正确答案: ";
            if (choise.right_answers != null && choise.right_answers.Count > 0)
            {
                foreach (string str in choise.right_answers)
                {
                    // For right_answers ["a$b","c"] the loop builds "正确答案: a b / c / ". Trim then
                    // drops the trailing space and TrimEnd drops the slash, which leaves "正确答案: a
                    // b / c " with one space at the end.
                    answerText.text += str.Replace("$", " ") + " / ";
                }

                answerText.text = answerText.text.Trim().TrimEnd('/');
            }

        }


        // Old listeners are removed so that calling Init again does not stack handlers that write
        // into items shown earlier.
        inputField.onEndEdit.RemoveAllListeners();
        //添加通知
        inputField.onEndEdit.AddListener((str) =>
        {
            if (GetComponent<Image>() != null)
            {
                GetComponent<Image>().enabled = false;
            }

            // Input that is blank or only whitespace marks the item as not done and leaves any
            // saved answer as it was.
            if (str.Trim() != "")
            {
                choise.isDo = true;

                // Grading and saving happen only when right answers exist; otherwise the item is
                // marked done but nothing is stored.
                if (choise.right_answers != null && choise.right_answers.Count > 0)
                {
                    foreach (string str1 in choise.right_answers)
                    {
                        // Any '$' part of a right answer may match the input, ignoring case and
                        // edges; the first match stops the search.
                        string[] inputAnswers = str1.Split('$');
                        if (inputAnswers != null)
                        {
                            for (int i = 0; i < inputAnswers.Length; i++)
                            {
                                // For example, typing " Apple" matches the alternative "apple ".
                                if (inputAnswers[i].ToLower().Trim() == str.ToLower().Trim())
                                {
                                    choise.isRight = true;
                                    break;
                                }
                                else
                                {
                                    choise.isRight = false;
                                }
                            }

                            // On a miss the loop goes on to the next right answer, so isRight ends
                            // false only when no alternative of any right answer matched.
                            if (!choise.isRight)
                            {
                                continue;
                            }

                            break;
                        }
                        else
                        {
                            if (str1 == str)
                            {
                                choise.isRight = true;
                                break;
                            }
                        }
                    }

                    // The typed string replaces any earlier answer, so the list always holds at
                    // most one entry.
                    choise.selfAnswer?.Clear();
                    choise.selfAnswer?.Add(str);
                }
            }
            else
            {
                choise.isDo = false;
            }
        });
    }
}
