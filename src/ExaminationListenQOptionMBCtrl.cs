/*
 * Drives one answer row of a listening question in which the student types a response, which is
 * read as an option letter when isLetter is set. Init first hides every feedback text and the
 * audio button. It then fills the title, the index label and the audio button from the
 * sub-question at index, and sizes the input field. In review mode
 * (ExaminationManagerBase.Instance.isLookAnswer) it shows the analysis, the correct answer and the
 * locked user answer, colored by isRight. Otherwise it clears the field and attaches listeners
 * that write userAnswers, isDo and isRight into the question data passed to Init.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationListenQOptionMBCtrl : ExaminationChoiseProblemBase
{
    public InputField inputField;

    public ExaminationListenButtonCtrl listenButton;

    /// <summary>
    /// When true, the typed text is treated as an option letter and checked against option ids, and
    /// the shown answer is converted to a letter; when false, the raw text is compared with the
    /// answers list.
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
        // Runs the layout refresh coroutine on this row's own RectTransform each time the object
        // is enabled.
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    public override void Init(ExaminationChoiseProblemDate choise, int index, bool istype, ExaminationTopicBase pExaminationTopicBas)
    {
        base.Init(choise, index, istype, pExaminationTopicBas);
        choiseProblem = choise;
        # region 原型设置
        // All feedback widgets start hidden and are turned on again only in the review branch
        // below, so a row in answer mode never shows the solution.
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

        if (listenButton)
        {
            listenButton.gameObject.SetActive(false);
        }

        // The title is filled only for sub-questions (istype); for a whole question the text is
        // emptied but the object's active state is left as it was.
        if (questionTextPro != null)
        {
            questionTextPro.text = "";
            if (istype)
            {
                if (choise.questions[index].title != null && choise.questions[index].title.Count > 0)
                {
                    questionTextPro.gameObject.SetActive(true);
                    questionTextPro.text += Tools.GetExamTitle(choise.questions[index].title);
                    // Titles may contain a backslash followed by n as two plain characters; this
                    // turns each such pair into a real line break.
                    questionTextPro.text = questionTextPro.text.Replace("\\n", "\n");
                }
                else
                {
                    questionTextPro.gameObject.SetActive(false);
                }
            }

        }


        if (istype)
        {
            indexText.text = choise.questions[index].id + ".";
            // The audio button is shown only when listeningAudio is non-null and not blank after
            // trimming; otherwise it stays hidden by the reset above.
            if (choise.questions[index].listeningAudio != null && choise.questions[index].listeningAudio.Trim () != "")
            {
                listenButton.Init(ExaminationManager.Get.GetAudioClipByID(choise.questions[index].listeningAudio));
                listenButton.gameObject.SetActive(true);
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
            // The scaler is set to a 26-point font and fixed width on every Init call.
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

                    // Answers are joined with " / " and the trailing separator is removed:
                    // ["B","C"] gives "B / C / ", Trim gives "B / C /", and TrimEnd('/') followed
                    // by Trim gives "B / C".
                    foreach (var option in choise.questions[index].answers)
                    {
                        theanswer += (option) + " / ";

                    }
                    theanswer = theanswer.Trim().TrimEnd('/').Trim();
                    if (isLetter)
                    {
                        // The answer text is looked up as an option, and its position in options
                        // becomes a letter; isRight is then set when the first user answer equals
                        // that letter. Any exception is swallowed, which leaves theanswer as the
                        // joined text and isRight unchanged.
                        try
                        {
                            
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
            #region 操作题输入框
            if (inputField)
            {
                {
                    // The stored user answers are shown in a locked field, in red when isRight is
                    // false.
                    inputField.text = Tools.GetExamTitle(choise.questions[index].userAnswers);
                    inputField.interactable = false;
                    if (!choise.questions[index].isRight)
                    {
                        inputField.textComponent.color = new Color32(254, 26, 26, 255);
                    }
                }

            }
            #endregion

        }
        else if (inputField)
        {
            inputField.text = "";

            #region 绑定方法
            // On end of edit the field is trimmed, and the stored answer is the trimmed text
            // passed through Tools.RemoveSpace. It always sits in slot 0 of userAnswers, replacing
            // any earlier entry rather than appending.
            inputField.onEndEdit.AddListener((string pStr) =>
            {
                inputField.text = pStr.Trim();
                string str = Tools.RemoveSpace(pStr.Trim());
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
                    // isRight is reset before the check so that an earlier correct entry cannot
                    // survive a changed answer.
                    choise.questions[index].isRight = false;
                    if (isLetter )
                    {
                        // Letter mode converts the trimmed input (not the RemoveSpace result) with
                        // Tools.LetterToInt, uses it to index options, and counts the answer right
                        // if that option's id is in answers.
                        if (choise.questions[index].answers.Contains(choise.options[Tools.LetterToInt(pStr.Trim())].id))
                        {
                            choise.questions[index].isRight = true;
                        }
                    }
                    else if (choise.questions[index].answers.Contains(str) )
                    {
                        choise.questions[index].isRight = true;
                    }
                }
                else
                {
                    // Clearing the field marks the question as not done and not right, but the
                    // previous entry in userAnswers is kept.
                    choise.questions[index].isDo = false;
                    choise.questions[index].isRight = false;

                }
            });

            inputField.onValueChanged.AddListener((string pStr) =>
            {
                // Every change to the text refreshes the layout of the parent container rather
                // than of this row alone.
                StartCoroutine(Tools.UpdateLayout(transform.parent.GetComponent<RectTransform>()));
            });



            #endregion
        }
        #endregion


    }
}
