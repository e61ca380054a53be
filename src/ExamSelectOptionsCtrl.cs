/*
 * Builds and tracks the option toggles of one choice question and turns the user's selection into
 * a stored answer. Init clones optionPrefab once per option, names each clone after its option id
 * and initialises it through ExamSelectOptionBase. The option toggles then call ResiveAnswer or
 * ResiveExamAnswer on this object through SendMessage. Those methods read the name of the active
 * toggle in the ToggleGroup and write isDo, the answer list and isRight back into the question
 * record kept from Init, so Init must run before any answer is reported.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExamSelectOptionsCtrl : MonoBehaviour
{
    /// <summary>
    /// Template that stays inactive; clones are placed beside it under the same parent.
    /// </summary>
    public Transform optionPrefab;

    /// <summary>
    /// Clones from the latest Init, in option order; each Init destroys and clears them, and
    /// SetToggleValue indexes into them.
    /// </summary>
    List<GameObject> choiseObjs = new List<GameObject>();

    private ChoiseProblem choiseProblem;

    [NonSerialized]
    public ExaminationChoiseProblemDate examinationChoiseProblem;

    /// <summary>
    /// True when the options come from one sub-question, questions[index], rather than from the
    /// question itself; ResiveExamAnswer uses it to choose which record to update.
    /// </summary>
    public bool isType = false;
    public int index;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init(ChoiseProblem choise)
    {
        choiseProblem = choise;

        optionPrefab.gameObject.SetActive(false);
        if (choiseObjs.Count > 0)
        {
            for (int i = 0; i < choiseObjs.Count; i++)
            {
                Destroy(choiseObjs[i]);
            }
            choiseObjs.Clear();
        }

        if (choise!= null)
        {
            if (choise.options != null && choise.options.Count>0)
            { 
                foreach (var item in choise.options)
                {
                    Transform optionObj = Instantiate(optionPrefab, optionPrefab.parent);
                    // The clone's name carries the option id, which ResiveAnswer later reads back
                    // as the chosen answer.
                    optionObj.name = item.id;
                    // Every option receives the first right answer, so right_answers needs at
                    // least one entry whenever options exist.
                    optionObj.GetComponent<ExamSelectOptionBase>().Init(item,choise.isDo,choise.selfAnswer,choise.isRight,choise.right_answers[0]);
                    optionObj.gameObject.SetActive(true);
                    choiseObjs.Add(optionObj.gameObject);
                }
            }
        }

        Tools.UpdateLayout(GetComponent<RectTransform>());
    }

    /// <summary>
    /// A negative idx (the default -1) means the question's own options, with index set to 0. An
    /// idx of 2 means the options of questions[2], with isType true.
    /// </summary>
    public void Init(ExaminationChoiseProblemDate choise,int idx = -1)
    {
        isType = true;
        if (idx < 0)
        {
            isType = false;
            idx = 0;
        }
        index = idx;

        examinationChoiseProblem = choise;

        optionPrefab.gameObject.SetActive(false);
        if (choiseObjs.Count > 0)
        {
            for (int i = 0; i < choiseObjs.Count; i++)
            {
                Destroy(choiseObjs[i]);
            }
            choiseObjs.Clear();
        }

        if (choise != null)
        {
            if (choise.options != null && choise.options.Count > 0 && isType == false)
            {
                // pIdx counts up from 0 and selects each option's letter label.
                int pIdx = 0;
                foreach (var item in choise.options)
                {
                    Transform optionObj = Instantiate(optionPrefab, optionPrefab.parent);
                    optionObj.name = item.id;
                    optionObj.GetComponent<ExamSelectOptionBase>().Init(item, choise.isDo, choise.userAnswers, choise.isRight, choise.answers[0],pIdx);
                    optionObj.gameObject.SetActive(true);
                    choiseObjs.Add(optionObj.gameObject);
                    pIdx++;
                }
            }

            // An idx at or beyond the sub-question count builds no options at all.
            if (choise.questions != null && choise.questions.Count >0 && isType == true && idx < choise.questions.Count)
            {
                int pIdx = 0;
                foreach (var item in choise.questions[idx].options)
                {
                    Transform optionObj = Instantiate(optionPrefab, optionPrefab.parent);
                    optionObj.name = item.id;
                    optionObj.GetComponent<ExamSelectOptionBase>().Init(item, choise.questions[idx].isDo, choise.questions[idx].userAnswers, choise.questions[idx].isRight, choise.questions[idx].answers[0],pIdx);
                    optionObj.gameObject.SetActive(true);
                    choiseObjs.Add(optionObj.gameObject);
                    pIdx++;
                }
            }
        }

        Tools.UpdateLayout(GetComponent<RectTransform>());
    }

    public void SetToggleInteractable(bool value)
    {
        foreach (var item in choiseObjs)
        {
            item.GetComponent<Toggle>().interactable = value;
        }
    }

    /// <summary>
    /// idx follows option order, so 0 is the first option built by the last Init.
    /// </summary>
    public void SetToggleValue(int idx, bool value)
    {
        choiseObjs[idx].GetComponent<Toggle>().isOn = value;
    }

    /// <summary>
    /// Called through SendMessage by the option toggles. With no toggle on, val stays empty and the
    /// question is marked unanswered; if several are on, the last one read wins.
    /// </summary>
    public void ResiveAnswer()
    {
        var activeToggles = GetComponent<ToggleGroup>().ActiveToggles();
        string val = "";
        foreach (var item in activeToggles)
        {
            if (item.isOn)
            {
                val = item.transform.name;
            }
        }

        if (choiseProblem!= null)
        {
            if (val != null && val.Trim() != "")
            {
                choiseProblem.isDo = true;
                if (choiseProblem.selfAnswer != null)
                {
                    choiseProblem.selfAnswer.Clear();
                }
                else
                {
                    choiseProblem.selfAnswer = new List<string>();
                }
                choiseProblem.selfAnswer.Add(val);

                if (choiseProblem.right_answers != null && choiseProblem.right_answers.Count > 0)
                {
                    // Only the right answer is trimmed, and the match is case-sensitive: " B"
                    // matches "B", but "b" does not.
                    if (choiseProblem.right_answers[0].Trim() == val)
                    {
                        choiseProblem.isRight = true;
                    }
                    else
                    {
                        choiseProblem.isRight = false;
                    }
                }
            }
            else
            {
                // isRight keeps its previous value when the selection is cleared.
                choiseProblem.isDo = false;
                choiseProblem.selfAnswer?.Clear();
            }

        }

    }


    /// <summary>
    /// Follows ResiveAnswer, but writes to questions[index] or to the question itself, depending on
    /// isType from the last Init.
    /// </summary>
    public void ResiveExamAnswer()
    {
        var activeToggles = GetComponent<ToggleGroup>().ActiveToggles();
        string val = "";
        foreach (var item in activeToggles)
        {
            if (item.isOn)
            {
                val = item.transform.name;
            }
        }

        if (examinationChoiseProblem != null)
        {
            if (isType)
            {
                if (val != null && val.Trim() != "")
                {
                    examinationChoiseProblem.questions[index].isDo = true;
                    if (examinationChoiseProblem.questions[index].userAnswers != null)
                    {
                        examinationChoiseProblem.questions[index].userAnswers.Clear();
                    }
                    else
                    {
                        examinationChoiseProblem.questions[index].userAnswers = new List<string>();
                    }
                    examinationChoiseProblem.questions[index].userAnswers.Add(val);

                    if (examinationChoiseProblem.questions[index].answers != null && examinationChoiseProblem.questions[index].answers.Count > 0)
                    {
                        if (examinationChoiseProblem.questions[index].answers[0].Trim() == val)
                        {
                            examinationChoiseProblem.questions[index].isRight = true;
                        }
                        else
                        {
                            examinationChoiseProblem.questions[index].isRight = false;
                        }
                    }
                }
                else
                {
                    examinationChoiseProblem.questions[index].isDo = false;
                    examinationChoiseProblem.questions[index].userAnswers?.Clear();
                }
            }
            else
            {
                if (val != null && val.Trim() != "")
                {
                    examinationChoiseProblem.isDo = true;
                    if (examinationChoiseProblem.userAnswers != null)
                    {
                        examinationChoiseProblem.userAnswers.Clear();
                    }
                    else
                    {
                        examinationChoiseProblem.userAnswers = new List<string>();
                    }
                    examinationChoiseProblem.userAnswers.Add(val);

                    if (examinationChoiseProblem.answers != null && examinationChoiseProblem.answers.Count > 0)
                    {
                        if (examinationChoiseProblem.answers[0].Trim() == val)
                        {
                            examinationChoiseProblem.isRight = true;
                        }
                        else
                        {
                            examinationChoiseProblem.isRight = false;
                        }
                    }
                }
                else
                {
                    examinationChoiseProblem.isDo = false;
                    examinationChoiseProblem.userAnswers?.Clear();
                }
            }
        }
    }
}
