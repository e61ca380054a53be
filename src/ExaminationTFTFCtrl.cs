/*
 * Shows a true/false question with two toggles. Init hides the extra texts, rebuilds the title and
 * sets the index. SetSelfAnswer then restores any earlier answer onto the toggles before any new
 * listener is attached. After that, Init either locks the toggles and shows the analysis and
 * correct answer, or attaches listeners that record the choice and grade it. Answers "T" or "A"
 * mean true and "F" or "B" mean false, in any case. istype chooses whether choise.questions[index]
 * or choise itself holds the data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationTFTFCtrl : ExaminationChoiseProblemBase
{
    public Toggle trueToggle;
    public Toggle falseToggle;
    public Image image;
    public ExaminationListenButtonCtrl examinationListenButtonCtrl; //听录音

    /// <summary>
    /// Title elements created by GetExamTitle. Each Init destroys them before rebuilding.
    /// </summary>
    private List<GameObject> gameObjects;
    public override void Start()
    {
    }


    public override void Update()
    {
    }
    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(gameObject.GetComponent<RectTransform>()));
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
        // The optional image is hidden first; GetExamTitle may show it again if the title contains
        // one.
        if (image)
        {
            image.gameObject.SetActive(false);
        }
        if (titleImage != null)
        {
            titleImage.transform.parent.gameObject.SetActive(false);
            titleImage.gameObject.SetActive(false);
        }


        if (gameObjects == null)
        {
            gameObjects = new List<GameObject>();
        }
        //先删掉原有组件
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
        gameObjects.Clear();

        if (questionTextPro != null)
        {
            questionTextPro.gameObject.SetActive(false);
            GetExamTitle(choise.title, questionTextPro, image, ref gameObjects,"");

        }

        // The index text takes the form "id.", so id 3 gives "3.".
        if (istype)
        {
            indexText.text = choise.questions[index].id + ".";
        }
        else
        {
            indexText.text = choise.id + ".";
        }

        // Setting isOn fires onValueChanged. Clearing first keeps SetSelfAnswer from triggering
        // handlers left by an earlier Init, which would overwrite saved answers.
        trueToggle.onValueChanged.RemoveAllListeners();
        falseToggle.onValueChanged.RemoveAllListeners();
        SetSelfAnswer(choise, index, istype);
        // The toggle row moves after the freshly built title elements. In look-answer mode the
        // answer text is then moved after the toggle row.
        trueToggle.transform.parent.SetAsLastSibling();
        if (ExaminationManagerBase.Instance.isLookAnswer)
        {

            //禁用按钮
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
                answerText.transform.SetAsLastSibling();
                if (istype)
                {
                    if (choise.questions[index].answers != null && choise.questions[index].answers.Count > 0)
                    {
                        // Only the first expected answer is shown, as written in the data.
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
            // The toggles are unlocked here because an earlier look-answer Init may have locked
            // them.
            trueToggle.interactable = true;
            falseToggle.interactable = true;

            trueToggle.onValueChanged.RemoveAllListeners();
            falseToggle.onValueChanged.RemoveAllListeners();
            // Turning True on replaces userAnswers with "T" and sets isDo. isRight is set only
            // when answers exist, and is true when answers[0] is "T" or "A" in any case. For
            // example, "t" is right and "F" is wrong. With no answers, isRight keeps its earlier
            // value.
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
                            if ((choise.questions[index].answers[0].ToUpper() == "T" || choise.questions[index].answers[0].ToUpper() == "A"))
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
                            if ((choise.answers[0].ToUpper() == "T" || choise.answers[0].ToUpper() == "A"))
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
                    // When True turns off, the answer is cleared only if False is not on. Moving
                    // the choice to False therefore keeps the "F" written by False's handler.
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
            // This mirrors the True handler: it writes "F" and counts answers[0] of "F" or "B", in
            // any case, as right.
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
                    // When False turns off, the answer is cleared only if True is not on, so
                    // moving the choice to True keeps its "T".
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


        // The listen button is optional and plays choise.listeningAudio for both istype cases.
        if (examinationListenButtonCtrl)
        {
            examinationListenButtonCtrl.Init(ExaminationManager.Get.GetAudioClipByID(choise.listeningAudio));
        }



    }
    /// <summary>
    /// Both toggles are switched off first, then the one matching the stored answer is switched on.
    /// A stored value other than T, A, F or B leaves both off. A null or empty answer list is
    /// replaced with a new empty list, so the handlers can call Clear and Add on it directly.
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
