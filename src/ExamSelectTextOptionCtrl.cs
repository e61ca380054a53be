/*
 * Drives one text answer option, a Toggle showing a label and the option text. Each Init overload
 * resets and fills both texts. In answer-review mode it locks the toggle and colours the user's
 * choice blue when right or red when wrong, plus the correct unchosen option green; outside review
 * it reselects the saved answer. Only after this state is set does it attach the handler that
 * recolours on change and reports to the ToggleGroup's object. The first overload uses
 * ExamManagerBase, id labels and ResiveAnswer; the second uses ExaminationManagerBase, position
 * letters and ResiveExamAnswer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ExamSelectTextOptionCtrl : ExamSelectOptionBase
{
    public TextMeshProUGUI questionText;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public override void Init(Option option, bool isDo, List<string> selfAnswer, bool isRight, string rightAnswer)
    {
        base.Init(option, isDo, selfAnswer, isRight, rightAnswer);

        // Cleared first so that null fields leave empty text rather than values from an earlier
        // Init.
        indexText.text = "";
        questionText.text = "";

        if (option != null)
        {
            ///设置选项标识
            if (option.id != null)
            {
                indexText.text = option.id;
            }

            ///设置选项配图描述
            if (option.option != null)
            {
                questionText.text = option.option;
            }

            // The old handler is removed before isOn is reset, and the new one is added only at
            // the end, so none of the isOn assignments during setup call ResiveAnswer.
            GetComponent<Toggle>().onValueChanged.RemoveAllListeners();

            GetComponent<Toggle>().isOn = false;

            ///如果是查看试卷答案
            if (ExamManagerBase.Instance.isLookAnswer)
            {
                GetComponent<Toggle>().interactable = false;
                ///如果参与过考试
                if (isDo)
                {
                    ///如果参与答题的答案
                    if (option.id == selfAnswer[0])
                    {
                        GetComponent<Toggle>().isOn = true;
                        ///如果答案正确
                        if (isRight)
                        {
                            // A right choice hides the green marker and shows the selected marker
                            // with blue text.
                            greenObj?.SetActive(false);
                            selectedObj?.SetActive(true);
                            questionText.text = "<color=#5B9CFF>" + option.option + "</color>";
                            indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                        }
                        else
                        {
                            // A wrong choice shows the red marker and red text.
                            redObj?.SetActive(true);
                            questionText.text = "<color=#FF0909>" + option.option + "</color>";
                            indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                        }
                    }
                    else
                    {
                        GetComponent<Toggle>().isOn = false;
                        // The correct option the user did not pick is marked green, so review
                        // shows both the wrong pick and the right one.
                        if (option.id == rightAnswer)
                        {
                            greenObj?.SetActive(true);
                            questionText.text = "<color=#16BEA1>" + option.option + "</color>";
                            indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                        }
                    }
                }
                else
                {
                    GetComponent<Toggle>().isOn = false;
                    if (option.id == rightAnswer)
                    {
                        greenObj?.SetActive(true);
                        questionText.text = "<color=#16BEA1>" + option.option + "</color>";
                        indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                    }
                }
            }
            else
            {
                // Plain text is restored first, and only the saved choice is then recoloured.
                questionText.text = option.option;
                // Example: saved answer "c" matches option "C", which is switched on and coloured
                // blue.
                if (isDo && selfAnswer != null && selfAnswer.Count > 0 && option.id.ToUpper() == selfAnswer[0].ToUpper())
                {
                    GetComponent<Toggle>().isOn = true;
                    questionText.text = "<color=#5B9CFF>" + option.option + "</color>";
                    indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                }
            }

            GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool b) {

                if (b)
                {
                    questionText.text = "<color=#5B9CFF>" + option.option + "</color>";
                    indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                    if (selectedObj != null)
                    {
                        selectedObj.SetActive(true);
                    }
                }
                else
                {
                    // Deselecting restores plain option text and a blue label.
                    indexText.text = "<color=#5B9CFF>" + option.id + "</color>";
                    questionText.text = option.option;
                    if (selectedObj != null)
                    {
                        selectedObj.SetActive(false);
                    }
                }

                // Changes are reported only outside review mode.
                if (!ExamManagerBase.Instance.isLookAnswer)
                {
                    GetComponent<Toggle>().group.gameObject.SendMessage("ResiveAnswer");
                }

            });

        }
    }


    /// <summary>
    /// Same flow for ExaminationOptionDate, with option.op as the text, letters from pIdx as labels
    /// and ResiveExamAnswer as the report target.
    /// </summary>
    public override void Init(ExaminationOptionDate option, bool isDo, List<string> selfAnswer, bool isRight, string rightAnswer, int pIdx)
    {
        base.Init(option, isDo, selfAnswer, isRight, rightAnswer, pIdx);

        indexText_Tmp.text = "";
        questionText.text = "";

        if (option != null)
        {
            ///设置选项标识
            if (option.id != null)
            {
                // The letter comes from pIdx, so pIdx must be 0 to 25; option.id is only checked
                // for null here.
                indexText_Tmp.text = bigLetters[pIdx].ToString();
            }

            ///设置选项配图描述
            if (option.op != null)
            {
                questionText.text = option.op;
            }

            GetComponent<Toggle>().onValueChanged.RemoveAllListeners();

            GetComponent<Toggle>().isOn = false;

            ///如果是查看试卷答案
            if (ExaminationManagerBase.Instance.isLookAnswer)
            {
                GetComponent<Toggle>().interactable = false;
                ///如果参与过考试
                if (isDo)
                {
                    ///如果参与答题的答案
                    if (option.id == selfAnswer[0])
                    {
                        GetComponent<Toggle>().isOn = true;
                        ///如果答案正确
                        if (isRight)
                        {
                            greenObj?.SetActive(false);
                            selectedObj?.SetActive(true);
                            questionText.text = "<color=#5B9CFF>" + option.op + "</color>";
                            indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";
                        }
                        else
                        {
                            redObj?.SetActive(true);
                            questionText.text = "<color=#FE1A1A>" + option.op + "</color>";
                            indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";
                        }
                    }
                    else
                    {
                        GetComponent<Toggle>().isOn = false;
                        if (option.id == rightAnswer)
                        {
                            greenObj?.SetActive(true);
                            questionText.text = "<color=#00C70D>" + option.op + "</color>";
                            indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";
                        }
                    }
                }
                else
                {
                    GetComponent<Toggle>().isOn = false;
                    if (option.id == rightAnswer)
                    {
                        greenObj?.SetActive(true);
                        questionText.text = "<color=#00C70D>" + option.op + "</color>";
                        indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";
                    }
                }
            }
            else
            {
                questionText.text = option.op;
                if (isDo && selfAnswer != null && selfAnswer.Count > 0 && option.id.ToUpper() == selfAnswer[0].ToUpper())
                {
                    GetComponent<Toggle>().isOn = true;
                    // Outside review the restored choice is coloured green, while the handler
                    // colours a fresh selection blue.
                    questionText.text = "<color=#00C70D>" + option.op + "</color>";
                    indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";
                }
            }

            GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool b) {

                if (b)
                {
                    questionText.text = "<color=#5B9CFF>" + option.op + "</color>";
                    indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";

                    if (selectedObj != null)
                    {
                        selectedObj.SetActive(true);
                    }
                }
                else
                {
                    // Deselected letters turn grey, unlike the blue of the first overload.
                    indexText_Tmp.text = "<color=#666666>" + bigLetters[pIdx].ToString() + "</color>";
                    questionText.text = option.op;

                    if (selectedObj != null)
                    {
                        selectedObj.SetActive(false);
                    }
                }

                if (!ExaminationManagerBase.Instance.isLookAnswer)
                {
                    GetComponent<Toggle>().group.gameObject.SendMessage("ResiveExamAnswer");
                }

            });

        }
    }

    /// <summary>
    /// Position letters for the second overload, 26 entries.
    /// </summary>
    private List<char> bigLetters = new List<char> { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
}
