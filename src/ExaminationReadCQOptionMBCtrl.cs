/*
 * Drives one typed-answer sub-question of a reading topic, with the same flow as the listening
 * answer row but without the audio button and with a numbered label in place of the title. Init
 * hides the feedback widgets, labels the row and sizes the input field. In review mode it then
 * shows the analysis, the correct answer and the locked user answer. Otherwise it clears the field
 * and attaches listeners that store the trimmed answer as the single entry of userAnswers and set
 * isDo and isRight on the shared question data.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationReadCQOptionMBCtrl : ExaminationChoiseProblemBase
{
    public InputField inputField;
    /// <summary>
    /// 是否允许 A B C D
    /// </summary>
    public bool isLetter = false;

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
        // Feedback widgets start hidden and come back only in the review branch below.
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
                questionTextPro.gameObject.SetActive(true);
                // Sub-questions show their 1-based position in parentheses, so index 0 gives
                // "(1)"; the question title itself is not shown.
                questionTextPro.text = "(" + (index + 1) + ")";
            }


        }
        if (istype)
        {
            indexText.text = choise.questions[index].id + ".";
        }
        else
        {
            indexText.text = choise.id + ".";

        }
        // The title image's parent is always hidden for this row type.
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

            #region 选择题正确答案
            if (answerText)
            {
                answerText.gameObject.SetActive(true);
                answerText.text = "正确答案: ";
                string theanswer = "";
                if (choise.questions[index].answers != null && choise.questions[index].answers.Count > 0)
                {

                    foreach (var option in choise.questions[index].answers)
                    {
                        // Answers are joined with " / " and the trailing separator is stripped, as
                        // in ["B","C"] giving "B / C".
                        theanswer += (option) + " / ";

                    }
                    theanswer = theanswer.Trim().TrimEnd('/').Trim();
                    if (isLetter)
                    {
                        // Exceptions from the option lookup are swallowed, which leaves theanswer
                        // as the joined text; isRight is only ever set to true here, never
                        // cleared.
                        try
                        {
                            // 再从theanswer答案文本里面找到选择题的字母代号类型
                            theanswer = Tools.IntToLetter(choise.options.IndexOf(choise.Option(theanswer)));
                            if (choise.questions[index].userAnswers != null
                                && choise.questions[index].userAnswers.Count > 0
                                && choise.questions[index].userAnswers[0] == theanswer)
                            {
                                choise.questions[index].isRight = true;
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                answerText.text += theanswer;
                // The correct answer is drawn green only when the student's answer was not right.
                if (!choise.questions[index].isRight)
                {
                    answerText.color = new Color32(0, 199, 13, 255);
                }
            }
            #endregion
            if (inputField)
            {
                // The field is locked and shows the stored answers, in red when isRight is false.
                inputField.interactable = false;
                {
                    inputField.text = Tools.GetExamTitle(choise.questions[index].userAnswers);
                    if (!choise.questions[index].isRight)
                    {
                        inputField.textComponent.color = new Color32(254, 26, 26, 255);
                    }
                }

            }

        }
        else if (inputField)
        {
            inputField.text = "";
            // On end of edit the trimmed text goes through Tools.RemoveSpace and is kept as the
            // only entry of userAnswers, overwriting slot 0; isRight is reset before it is checked
            // again.
            inputField.onEndEdit.AddListener((string pStr) =>
            {
                inputField.text = pStr.Trim();
                string str = Tools.RemoveSpace(pStr.Trim() );
                if (pStr.Trim() != "")
                {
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

                if (isLetter)
                    {
                        // The letter is converted with Tools.LetterToInt and used to index
                        // options, and the answer is right when that option's id appears in
                        // answers.
                        if (choise.questions[index].answers.Contains(choise.options[Tools.LetterToInt(pStr.Trim())].id))
                        {
                            choise.questions[index].isRight = true;
                        }
                    }
                    else if (choise.questions[index].answers.Contains(str))
                    {
                        choise.questions[index].isRight = true;
                    }
                }
                else
                {
                    // An emptied field marks the question as not done and not right, but the
                    // earlier entry in userAnswers stays.
                    choise.questions[index].isDo = false;
                    choise.questions[index].isRight = false;

                }
            });

            inputField.onValueChanged.AddListener((string pStr) =>
            {
                // Every text change refreshes the layout of the parent container.
                StartCoroutine(Tools.UpdateLayout(transform.parent.GetComponent<RectTransform>()));
            });

        }
        #endregion


    }
}
