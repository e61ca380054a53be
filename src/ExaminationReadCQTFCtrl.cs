/*
 * Shows one true/false question. Its data comes either from questions[index] of a compound problem
 * (istype true) or from the problem's own fields (istype false). Init resets the auxiliary texts,
 * fills the title and index label, and restores the toggles from the saved userAnswers. It then
 * either shows the correct answer read-only when isLookAnswer is set, or wires toggle listeners.
 * The listeners write a single "T" or "F" into userAnswers and update isDo and isRight.
 * Comparisons are made in upper case, with "T"/"A" meaning true and "F"/"B" meaning false.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationReadCQTFCtrl : ExaminationChoiseProblemBase
{
    public Toggle trueToggle, falseToggle;
    public ExaminationListenButtonCtrl examinationListenButtonCtrl;
    /// <summary>
    /// Title pieces created by GetExamTitle in the istype false path; the next Init destroys them.
    /// </summary>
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

    /// <summary>
    /// The order of steps matters: old listeners are removed before the saved answer is restored,
    /// and new listeners are added only afterwards.
    /// </summary>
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
        if (titleImage != null)
        {
            titleImage.transform.parent.gameObject.SetActive(false);
            titleImage.gameObject.SetActive(false);
        }

        if (questionTextPro != null)
        {
            questionTextPro.text = "";
            questionTextPro.transform.parent.gameObject.SetActive(true);
            // For a sub-question, the title is plain text from questions[index].title, and the
            // text object is hidden when that title is null or empty.
            if (istype)
            {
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
            else
            {
                // For a standalone problem, earlier title pieces are destroyed and the single text
                // object is hidden. GetExamTitle then rebuilds the title from choise.title.
                if (gameObjects == null)
                {
                    gameObjects = new List<GameObject>();
                }
                for (int i = 0; i < gameObjects.Count; i++)
                {
                    Destroy(gameObjects[i]);
                }
                gameObjects.Clear();
                questionTextPro.gameObject.SetActive(false);
                if (choise.title != null && choise.title.Count > 0)
                {
                    GetExamTitle(choise.title, questionTextPro, titleImage, ref gameObjects);
                }
            }
        }

        // The index label is the id followed by a dot, for example id 3 gives "3.".
        if (istype)
        {
            indexText.text = choise.questions[index].id.ToString() + ".";
        }
        else
        {
            indexText.text = choise.id.ToString() + ".";
        }

        // These removals must come before SetSelfAnswer. Setting isOn there would otherwise fire
        // listeners from a previous Init, whose off branch clears userAnswers and would erase the
        // answer being restored.
        trueToggle.onValueChanged.RemoveAllListeners();
        falseToggle.onValueChanged.RemoveAllListeners();
        SetSelfAnswer(choise, index , istype);

        // In review mode both toggles are locked, the analysis is shown, and the first correct
        // answer is printed raw. If there are no answers, answerText keeps whatever text it
        // already had.
        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            trueToggle.interactable = false;
            falseToggle.interactable = false;

            if (analyzesText != null)
            {
                analyzesText.gameObject.SetActive(true);
                analyzesText.text = Tools.GetExamTitle(choise.analysis);
            }

            if (answerText)
            {
                answerText.gameObject.SetActive(true);

                if (istype)
                {
                    if (choise.questions[index].answers != null && choise.questions[index].answers.Count > 0)
                    {
                        answerText.text = "正确答案: " + choise.questions[index].answers[0];
                    }
                }
                else
                {
                    if (choise.answers != null && choise.answers.Count > 0)
                    {
                        answerText.text = "正确答案: " + choise.answers[0];
                    }
                }
            }

        }
        else
        {
            trueToggle.interactable = true;
            falseToggle.interactable = true;

            trueToggle.onValueChanged.RemoveAllListeners();
            falseToggle.onValueChanged.RemoveAllListeners();

            // Turning the true toggle on replaces userAnswers with ["T"] and marks the item done.
            // isRight becomes true when the first correct answer, upper-cased, is "T" or "A"; for
            // example "a" counts as correct. With no correct answers listed, isRight is left
            // unchanged.
            trueToggle.onValueChanged.AddListener((b) =>
            {
                if (b)
                {
                    if (istype)
                    {
                        choise.questions[index].userAnswers.Clear();
                        choise.questions[index].userAnswers.Add("T");
                        choise.questions[index].isDo = true;

                        if (choise.questions[index].answers != null && choise.questions[index].answers.Count > 0)
                        {
                            if (choise.questions[index].answers[0].ToUpper() == "T" || choise.questions[index].answers[0].ToUpper() == "A")
                            {
                                choise.questions[index].isRight = true;
                            }
                            else
                            {
                                choise.questions[index].isRight = false;
                            }
                        }
                    }
                    else
                    {
                        choise.userAnswers.Clear();
                        choise.userAnswers.Add("T");
                        choise.isDo = true;

                        if (choise.answers != null && choise.answers.Count > 0)
                        {
                            if (choise.answers[0].ToUpper() == "T" || choise.answers[0].ToUpper() == "A")
                            {
                                choise.isRight = true;
                            }
                            else
                            {
                                choise.isRight = false;
                            }
                        }
                    }
                }
                else
                {
                    // Turning the toggle off clears the answer only if the other toggle is also
                    // off. When the user switches sides, the answer written by the other toggle is
                    // therefore kept.
                    if (istype)
                    {
                        if (!falseToggle.isOn)
                        {
                            choise.questions[index].userAnswers.Clear();
                            choise.questions[index].isDo = false;
                        }
                    }
                    else
                    {
                        if (!falseToggle.isOn)
                        {
                            choise.userAnswers.Clear();
                            choise.isDo = false;
                        }
                    }
                }
            });

            // This mirrors the true toggle: it stores ["F"] and treats "F" or "B" as the matching
            // correct answer. For example, a correct answer "b" with the user choosing false gives
            // isRight true.
            falseToggle.onValueChanged.AddListener((b) =>
            {
                if (b)
                {
                    if (istype)
                    {
                        choise.questions[index].userAnswers.Clear();
                        choise.questions[index].userAnswers.Add("F");
                        choise.questions[index].isDo = true;

                        if (choise.questions[index].answers != null && choise.questions[index].answers.Count > 0)
                        {
                            if (choise.questions[index].answers[0].ToUpper() == "F" || choise.questions[index].answers[0].ToUpper() == "B")
                            {
                                choise.questions[index].isRight = true;
                            }
                            else
                            {
                                choise.questions[index].isRight = false;
                            }
                        }
                    }
                    else
                    {
                        choise.userAnswers.Clear();
                        choise.userAnswers.Add("F");
                        choise.isDo = true;

                        if (choise.answers != null && choise.answers.Count > 0)
                        {
                            if (choise.answers[0].ToUpper() == "F" || choise.answers[0].ToUpper() == "B")
                            {
                                choise.isRight = true;
                            }
                            else
                            {
                                choise.isRight = false;
                            }
                        }
                    }
                }
                else
                {
                    if (istype)
                    {
                        if (!trueToggle.isOn)
                        {
                            choise.questions[index].userAnswers.Clear();
                            choise.questions[index].isDo = false;
                        }
                    }
                    else
                    {
                        if (!trueToggle.isOn)
                        {
                            choise.userAnswers.Clear();
                            choise.isDo = false;
                        }
                    }
                }
            });

        }

        // The listen button is initialised whenever it is assigned, with the clip looked up by
        // this problem's own listeningAudio, even in istype true mode.
        if (examinationListenButtonCtrl)
        {
            examinationListenButtonCtrl.Init(ExaminationManager.Get.GetAudioClipByID(choise.listeningAudio));
        }
    }


    /// <summary>
    /// Both toggles are reset first, and then only the one matching the first saved answer is
    /// turned on. An unrecognised value leaves both off. A null or empty answer list is replaced by
    /// a new empty list, so the listeners can Clear and Add without checking for null.
    /// </summary>
    protected void SetSelfAnswer(ExaminationChoiseProblemDate choise, int index, bool istype)
    {
        trueToggle.isOn = false;
        falseToggle.isOn = false;
        if (istype)
        {
            if (choise.questions[index].userAnswers != null && choise.questions[index].userAnswers.Count > 0)
            {
                if (choise.questions[index].userAnswers[0].ToUpper() == "T" || choise.questions[index].userAnswers[0].ToUpper() == "A")
                {
                    trueToggle.isOn = true;
                }
                else if (choise.questions[index].userAnswers[0].ToUpper() == "F" || choise.questions[index].userAnswers[0].ToUpper() == "B")
                {
                    falseToggle.isOn = true;
                }
            }
            else
            {
                choise.questions[index].userAnswers = new List<string>();
            }
        }
        else
        {
            if (choise.userAnswers != null && choise.userAnswers.Count > 0)
            {
                if (choise.userAnswers[0].ToUpper() == "T" || choise.userAnswers[0].ToUpper() == "A")
                {
                    trueToggle.isOn = true;
                }
                else if (choise.userAnswers[0].ToUpper() == "F" || choise.userAnswers[0].ToUpper() == "B")
                {
                    falseToggle.isOn = true;
                }
            }
            else
            {
                choise.userAnswers = new List<string>();
            }
        }
    }
}
