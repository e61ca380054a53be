/*
 * Shows a fill-in-the-blank problem. Init prepares the title, with the topic labels as a prefix in
 * word-mistake mode, and sets the index label. For a standalone problem (istype false) it creates
 * one input field per '^'-separated segment of the first correct answer. In review mode the fields
 * are filled read-only from userAnswers and coloured per blank. Otherwise each field's end-edit
 * event joins all blanks with '^' into a single stored answer and compares it with every correct
 * answer.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationSelectFillBlankFillBlankCtrl : ExaminationChoiseProblemBase
{
    public InputField inputField;
    public Image image;
    /// <summary>
    /// These are the fields in use: either clones of the template or the template itself when there
    /// is a single blank.
    /// </summary>
    List<InputField> inputFieldList;
    /// <summary>
    /// Holds one trimmed entry per field, in the same order as inputFieldList.
    /// </summary>
    List<string> userAnswerList;
    List<GameObject> gameObjects;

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
        if (image != null)
        {
            image.gameObject.SetActive(false);
        }
        if (gameObjects == null)
        {
            gameObjects = new List<GameObject>();
        }
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
        gameObjects.Clear();
        if (questionTextPro != null)
        {
            questionTextPro.gameObject.SetActive(false);
            string labels = "";
            // The labels prefix is built only in word-mistake mode and only when the topic's
            // labels are non-empty; for example labels "x" give "(x)".
            if (ExaminationManagerBase.Instance.isWordMistake && pExaminationTopicBas.topic.labels != null && pExaminationTopicBas.topic.labels != "")
            {
                labels = "(" + pExaminationTopicBas.topic.labels + ")";
            }
            GetExamTitle(choise.title, questionTextPro, image, ref gameObjects, labels);
        }

        if (istype)
        {
            indexText.text = choise.questions[index].id.ToString() + ".";
        }
        else
        {
            indexText.text = choise.id.ToString() + ".";


            if (inputFieldList == null)
            {
                inputFieldList = new List<InputField>();
            }
            // Clones from the previous Init are destroyed, but the template is skipped because it
            // may itself be in the list for a single blank.
            for (int i = 0; i < inputFieldList.Count; i++)
            {
                if (inputFieldList[i] != inputField) Destroy(inputFieldList[i].gameObject);
            }
            inputFieldList.Clear();
            userAnswerList = new List<string>();

            // A first answer of "a^b^c" gives three cloned fields and hides the template. Empty
            // segments still get a field each. Without '^', the template itself is the only field.
            if (choise.answers[0].Contains("^"))
            {
                inputField.gameObject.SetActive(false);
                var strs = choise.answers[0].Split('^');
                foreach (var item in strs)
                {
                    var obj = Instantiate(inputField, inputField.transform.parent);
                    obj.gameObject.SetActive(true);
                    inputFieldList.Add(obj);
                    userAnswerList.Add("");
                }
            }
            else
            {
                inputField.gameObject.SetActive(true);
                inputFieldList.Add(inputField);
                userAnswerList.Add("");
            }
        }

        if (titleImage != null)
        { 
            titleImage.transform.parent.gameObject.SetActive(false);
        }
        // The input area is moved to the last sibling so it sits below the title pieces.
        inputField.transform.parent.SetAsLastSibling();


        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            if (analyzesText != null)
            {
                analyzesText.gameObject.SetActive(true);
                analyzesText.text = Tools.GetExamTitle(choise.analysis);
            }

            if (answerText != null)
            {
                answerText.gameObject.SetActive(true);
                answerText.transform.SetAsLastSibling();
                // The correct answers are formatted by Tools.GetExamAnalyzes. The text colour is
                // set only when the problem was answered wrongly.
                answerText.text = "正确答案：" + Tools.GetExamAnalyzes(choise.answers);
                if (!choise.isRight)
                {
                    answerText.color = new Color32(0, 199, 13, 255);
                }
            }

            if (inputField)
            {
                // For multi-blank review, the stored answer is split on '^' and piece i goes into
                // field i. When the answer is wrong, GetExamRightList gives per-blank correctness,
                // and if that call throws every blank counts as wrong. Right blanks are shown in
                // green and wrong ones in red.
                if (choise.answers[0].Contains("^"))//多空答案
                {
                    if (choise.userAnswers != null && choise.userAnswers.Count > 0)
                    {
                        var arr = choise.userAnswers[0].Split('^');
                        var b = new List<bool>();
                        if (!choise.isRight)
                        {
                            try
                            {
                                b = Tools.GetExamRightList(arr, choise.answers);
                            }
                            catch (Exception )
                            {
                                Debug.Log("error:" + choise.userAnswers[0]);
                                b = new List<bool>();
                                foreach (var item in arr)
                                {
                                    b.Add(false);
                                }
                            }

                        }

                        for (int i = 0; i < arr.Length; i++)
                        {
                            inputFieldList[i].text = arr[i];
                            inputFieldList[i].interactable = false;
                            if (!choise.isRight)
                            {
                                if (b[i])
                                {
                                    inputFieldList[i].textComponent.color = new Color32(18, 206, 55, 255);
                                }
                                else
                                {
                                    inputFieldList[i].textComponent.color = new Color32(254, 26, 26, 255);
                                }

                            }
                        }
                    }
                }
                else
                {
                    // For a single blank, the stored answers are written into the template field
                    // and coloured red only when wrong.
                    inputField.text = Tools.GetExamTitle(choise.userAnswers);
                    inputField.interactable = false;
                    if (!choise.isRight)
                    {
                        inputField.textComponent.color = new Color32(254, 26, 26, 255);
                    }
                }
            }
        }
        else
        {
            if (inputField)
            {
                for (int i = 0; i < inputFieldList.Count; i++)
                {
                    // pNum is a per-iteration copy, so each listener refers to its own field and
                    // its own slot in userAnswerList.
                    int pNum = i;
                    inputFieldList[pNum].text = "";
                    inputFieldList[pNum].onValueChanged.AddListener((string pStr) =>
                    {
                        StartCoroutine(Tools.UpdateLayout(transform.parent.GetComponent<RectTransform>()));
                    });

                    inputFieldList[pNum].onEndEdit.AddListener((string pStr) =>
                    {
                        // With blanks " a " and "b", the slots become "a" and "b", and GetListStr
                        // gives "a^b". That string, passed through Tools.RemoveSpace, replaces
                        // userAnswers[0]. isRight is set when any correct answer, after the same
                        // RemoveSpace call, equals it exactly.
                        inputFieldList[pNum].text = pStr.Trim();
                        userAnswerList[pNum] = pStr.Trim();
                        if (pStr.Trim() != "")
                        {
                            var str = Tools.RemoveSpace(GetListStr(userAnswerList));

                            if (choise.userAnswers == null)
                            {
                                choise.userAnswers = new List<string>();
                            }
                            if (choise.userAnswers.Count > 0)
                            {
                                choise.userAnswers[0] = str;
                            }
                            else
                            {
                                choise.userAnswers.Add(str);
                            }

                            choise.isDo = true;
                            if (choise.answers.Exists(a => Tools.RemoveSpace(a) == str))
                            {
                                choise.isRight = true;
                            }
                            else
                            {
                                choise.isRight = false;
                            }
                        }
                        else
                        {
                            // Leaving any single blank empty marks the whole problem not done and
                            // not right, whatever the other blanks hold, and leaves userAnswers as
                            // it was.
                            choise.isDo = false;
                            choise.isRight = false; 
                        }

                    });
                }
            }
        }
    }

    /// <summary>
    /// Any '^' typed by the user is removed from each entry, so the separator count always matches
    /// the blank count. The entries are then joined with '^' and trailing separators are trimmed.
    /// For example, ["x", "", "y"] gives "x^^y", while ["x", ""] gives "x", because TrimEnd removes
    /// every trailing '^'.
    /// </summary>
    string GetListStr(List<string> vs)
    {
        string s = "";
        foreach (var item in vs)
        {
            s += item.Replace("^", "") + "^";
        }
        return s.TrimEnd('^');
    }
}
