/*
 * Shows one multiple-choice question, optionally with audio. Init hides the auxiliary texts and
 * builds the title from questions[index] (istype true) or from the problem itself, with the topic
 * labels as a prefix in word-mistake mode. It sets the index label and shows the analysis in
 * review mode. Depending on optionsType, it then activates either the image options object or the
 * text options object and passes the problem and index to that object's ExamSelectOptionsCtrl.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationSelectListenQComMCCtrl : ExaminationChoiseProblemBase
{
    public GameObject textOptionsObj;
    public GameObject imageOptionObj;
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
            if (istype)
            {
                // The labels prefix is written first and the sub-question title is appended after
                // it. Literal backslash-n sequences are then turned into real line breaks. With an
                // empty title the text object is hidden, prefix included.
                if (ExaminationManagerBase.Instance.isWordMistake && pExaminationTopicBas.topic.labels != null && pExaminationTopicBas.topic.labels != "")
                {
                    questionTextPro.text = "(" + pExaminationTopicBas.topic.labels + ")";
                }
                if (choise.questions[index].title != null && choise.questions[index].title.Count > 0)
                {
                    questionTextPro.gameObject.SetActive(true);
                    questionTextPro.text += Tools.GetExamTitle(choise.questions[index].title);
                    questionTextPro.text = questionTextPro.text.Replace("\\n", "\n");
                }
                else
                {
                    questionTextPro.gameObject.SetActive(false);

                }
            }
            else
            {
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
                    // In word-mistake mode, "(labels)" is prepended only to the first created
                    // piece that has a TextMeshProUGUI. The loop stops after that piece, so any
                    // later text pieces are left unchanged.
                    if (ExaminationManagerBase.Instance.isWordMistake && pExaminationTopicBas.topic.labels != null && pExaminationTopicBas.topic.labels != "")
                    {
                        for (int i = 0; i < gameObjects.Count; i++)
                        {
                            if (gameObjects[i].GetComponent<TextMeshProUGUI>())
                            {
                                var textMeshProUGUI = gameObjects[i].GetComponent<TextMeshProUGUI>();
                                textMeshProUGUI.text = "(" + pExaminationTopicBas.topic.labels + ")" + textMeshProUGUI.text;
                                break;
                            }
                        }
                    }
                }

            }

        }


        if (istype)
        {
            indexText.text = choise.questions[index].id.ToString() + ".";
        }
        else
        {
            indexText.text = choise.id.ToString() + ".";
        }

        if (ExaminationManagerBase.Instance.isLookAnswer && analyzesText != null)
        {
            analyzesText.gameObject.SetActive(true);
            analyzesText.text = Tools.GetExamTitle(choise.analysis);
        }

        if (choise != null)
        {
            if (istype)
            {
                // An optionsType other than "IMG" or "TXT", or an empty options list, leaves both
                // option objects in their current active state.
                if (choise.questions[index].options != null && choise.questions[index].options.Count > 0)
                {
                    if (choise.questions[index].optionsType == "IMG")
                    {
                        imageOptionObj.SetActive(true);
                        textOptionsObj.SetActive(false);
                        imageOptionObj.GetComponent<ExamSelectOptionsCtrl>().Init(choise, index);
                    }
                    else if (choise.questions[index].optionsType == "TXT")
                    {
                        imageOptionObj.SetActive(false);
                        textOptionsObj.SetActive(true);
                        textOptionsObj.GetComponent<ExamSelectOptionsCtrl>().Init(choise, index);
                    }
                }
            }
            else
            {
                if (choise.options != null && choise.options.Count > 0)
                {
                    if (choise.optionsType == "IMG")
                    {
                        imageOptionObj.SetActive(true);
                        textOptionsObj.SetActive(false);
                        // Index -1 is passed for a standalone problem, as opposed to the
                        // sub-question index used above.
                        imageOptionObj.GetComponent<ExamSelectOptionsCtrl>().Init(choise, -1);
                    }
                    else if (choise.optionsType == "TXT")
                    {
                        imageOptionObj.SetActive(false);
                        textOptionsObj.SetActive(true);
                        textOptionsObj.GetComponent<ExamSelectOptionsCtrl>().Init(choise, -1);
                    }
                }
            }
        }
        // The clip is looked up by the problem's own listeningAudio id, whichever source the title
        // came from.
        if (examinationListenButtonCtrl)
        {
            examinationListenButtonCtrl.Init(ExaminationManager.Get.GetAudioClipByID(choise.listeningAudio));
        }
    }
}
