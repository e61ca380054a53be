/*
 * Drives one fill-in-the-blank sub-question of a reading topic, where a first answer containing
 * '^' stands for several blanks. Init hides the feedback widgets, sets the title and index, and
 * for sub-questions builds one input field per blank. When there is only one blank, it reuses the
 * template field instead. In review mode it splits the stored answer back over the fields, locks
 * them and shows the correct answer. Otherwise each field's end-edit listener updates its own slot
 * in userAnswerList and joins all slots with '^' through GetListStr. The joined text is stored as
 * the single user answer, together with isDo and isRight.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationReadCQMBCtrl : ExaminationChoiseProblemBase
{
    public InputField inputField;
    /// <summary>
    /// Fields that currently hold the blanks, in blank order; in the one-blank case this is just
    /// the template itself.
    /// </summary>
    private List<InputField> inputFieldList;
    /// <summary>
    /// Per-blank text, index-aligned with inputFieldList; GetListStr joins it into the stored
    /// answer.
    /// </summary>
    private List<string> userAnswerList;
    public override void Start()
    {
        
    }

    public override void Update()
    {
       
    }
    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    public override void Init(ExaminationChoiseProblemDate choise, int index, bool istype, ExaminationTopicBase pExaminationTopicBas)
    {
        base.Init(choise, index, istype, pExaminationTopicBas);
        choiseProblem = choise;
        # region 原型设置
        if (answerText != null)
        {
            answerText.gameObject.SetActive(false);
        }
        if (analyzesText != null)
        {
            analyzesText.gameObject.SetActive(false);
        }
        if (explainText != null)
        {
            explainText.gameObject.SetActive(false);
        }
        if (commentText != null)
        {
            commentText.gameObject.SetActive(false);
        }



        if (questionTextPro != null)
        {
            questionTextPro.text = "";
            if (istype)
            {
                // Sub-questions show their own title, and whole questions show the parent title;
                // an empty or missing title hides the text.
                if (choise.questions[index].title != null && choise.questions[index].title.Count > 0)
                {
                    questionTextPro.gameObject.SetActive(true);
                    questionTextPro.text = Tools.GetExamTitle(choise.questions[index].title);
                }
                else
                {
                    questionTextPro.gameObject.SetActive(false);
                }
            }
            else if (choise.title != null && choise.title.Count > 0)
            {
                questionTextPro.gameObject.SetActive(true);
                questionTextPro.text = Tools.GetExamTitle(choise.title);
            }
            else
            {
                questionTextPro.gameObject.SetActive(false);
            }


        }

        if (istype)
        {
            indexText.text = choise.questions[index].id + ".";
            if (inputFieldList == null)
            {
                inputFieldList = new List<InputField>();
            }
            // Old blank fields are destroyed, except the template, which is reused and must
            // survive.
            for (int i = 0; i < inputFieldList.Count; i++)
            {
                if (inputFieldList[i] != inputField)
                {
                    Destroy(inputFieldList[i].gameObject);
                }
            }
            inputFieldList.Clear();
            // A fresh list on each Init, so blank slots never carry over from an earlier question.
            userAnswerList = new List<string>();
            // answers[0] must exist here, and its '^'-separated parts set the number of blanks:
            // "go^went" makes two cloned fields. The template is hidden because the clones take
            // its place.
            if (choise.questions[index].answers[0].Contains("^"))
            {
                inputField.gameObject.SetActive(false);
                foreach (var item in choise.questions[index].answers[0].Split('^'))
                {
                    var input = Instantiate(inputField, inputField.transform.parent);
                    input.gameObject.SetActive(true);
                    inputFieldList.Add(input);
                    userAnswerList.Add("");
                }
            }
            else
            {
                // With one blank the template itself becomes the only field.
                inputFieldList.Add(inputField);
                userAnswerList.Add("");
            }


        }
        else
        {
            indexText.text = choise.id + ".";

        }
        if (titleImage != null)
        {
            titleImage.transform.parent.gameObject.SetActive(false);
        }


        if (inputField)
        {
            inputField.gameObject.AddComponent<InputFieldScaler>();
            InputFieldScaler inputFieldScaler = inputField.GetComponent<InputFieldScaler>();
            inputFieldScaler.fontSize = 26;
            inputFieldScaler.fixedWidth = true;
        }


        if (ExaminationManagerBase.Instance.isLookAnswer)
        {

            if (analyzesText != null)
            {
                analyzesText.gameObject.SetActive(true);
                analyzesText.text = Tools.GetExamTitle(choise.analysis);

            }
            if (inputField)
            {
                if (choise.questions[index].answers[0].Contains("^"))
                {
                    if (choise.questions[index].userAnswers != null && choise.questions[index].userAnswers.Count > 0)
                    {
                        // The stored answer is split on '^' and each part goes into the field at
                        // the same position, in red when isRight is false.
                        string[] strings = choise.questions[index].userAnswers[0].Split('^');
                        for (int i = 0; i < strings.Length; i++)
                        {
                            inputFieldList[i].text = strings[i];
                            if (!choise.questions[index].isRight)
                            {
                                inputFieldList[i].textComponent.color = new Color32(254, 26, 26, 255);
                            }
                        }
                    }
                    for (int i = 0; i < inputFieldList.Count; i++)
                    {
                        inputFieldList[i].interactable = false;
                    }
                }
                else
                {
                    // A single-blank question shows the stored answers in the template field,
                    // locked.
                    inputField.text = Tools.GetExamTitle(choise.questions[index].userAnswers);
                    inputField.interactable = false;
                    if (!choise.questions[index].isRight)
                    {
                        inputField.textComponent.color = new Color32(254, 26, 26, 255);
                    }
                }
            }
            #region 选择题正确答案

            if (answerText && answerText)
            {
                answerText.gameObject.SetActive(true);
                answerText.text = "正确答案: ";
                string theanswer = "";
                if (choise.questions[index].answers != null && choise.questions[index].answers.Count > 0)
                {
                    // Answers are joined with " / " and the trailing separator is stripped, as in
                    // "A / B / " becoming "A / B".
                    foreach (string option in choise.questions[index].answers)
                    {
                        theanswer += (option) + " / ";
                    }
                    theanswer = theanswer.Trim().TrimEnd('/').Trim();
                    // A purely numeric answer is converted to a letter; any other text makes
                    // int.Parse throw, and it is then shown unchanged.
                    try
                    {
                        theanswer = Tools.IntToLetter(int.Parse(theanswer));
                    }
                    catch (System.Exception)
                    {
                    }
                }
                answerText.text += theanswer;
                if (!choise.questions[index].isRight)
                {
                    // The correct answer turns green only when the student's answer was not right.
                    answerText.color = new Color32(0, 199, 13, 255);
                }
            }
            #endregion
        }
        else if (inputField)
        {
            // The null check in the loop condition covers whole-question mode, where
            // inputFieldList is never built and no listeners are attached.
            for (int i = 0; inputFieldList != null && i < inputFieldList.Count; i++)
            {
                // pNum copies i because a C# for-loop variable is shared by all iterations; each
                // listener needs its own index to update its own blank.
                int pNum = i;
                inputFieldList[pNum].text = "";

                inputFieldList[pNum].onValueChanged.AddListener((string pStr) =>
                {
                    StartCoroutine(Tools.UpdateLayout(transform.parent.GetComponent<RectTransform>()));
                });

                #region 绑定输入方法
                inputFieldList[pNum].onEndEdit.AddListener((string pStr) =>
                {
                    inputFieldList[pNum].text = pStr.Trim();
                if (pStr.Trim() != "")
                    {
                        // Each end of edit updates only this blank's slot and then rebuilds the
                        // whole answer: blanks "go" and "went" become "go^went" before
                        // Tools.RemoveSpace is applied.
                        userAnswerList[pNum] = pStr.Trim();
                        string str = Tools.RemoveSpace(GetListStr(userAnswerList));
                            if (choise.questions[index].userAnswers == null)
                            {
                                choise.questions[index].userAnswers = new List<string>();
                            }
                            if (choise.questions[index].userAnswers.Count > 0)
                            {
                                choise.questions[index].userAnswers[0] = str;
                            }
                            else
                            {
                                choise.questions[index].userAnswers.Add(str);
                            }
                            choise.questions[index].isDo = true;
                            choise.questions[index].isRight = false;
                            // The answer is right when any stored answer, after Tools.RemoveSpace,
                            // equals the joined text.
                            if (choise.questions[index].answers.Exists(a => Tools.RemoveSpace(a) == str))
                            {
                                choise.questions[index].isRight = true;
                            }
                    }
                    else
                    {
                        // Clearing any one blank empties its slot and marks the whole question not
                        // done and not right, even if other blanks hold text; userAnswers keeps
                        // its previous joined value.
                        userAnswerList[pNum] = "";
                        choise.questions[index].isDo = false;
                        choise.questions[index].isRight = false;
                    }
                });
                #endregion
            }
        }
        #endregion
    }

    /// <summary>
    /// Joins the items with '^' and strips trailing separators, which also drops empty trailing
    /// slots: ["a","",""] gives "a^^^" and then "a", while ["","b"] gives "^b".
    /// </summary>
    private string GetListStr(List<string>  vs)
    {
        string res = "";
        foreach (var item in vs)
        {
            res += item + "^";
        }
        return res.TrimEnd('^');
    }
}
