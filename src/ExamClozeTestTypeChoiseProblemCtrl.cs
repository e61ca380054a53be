/*
 * Builds one toggle per TEXT option of a cloze sub-question from a hidden template and restores
 * the stored answer. When a toggle turns on, it records that option's id as the only answer and
 * sets isDo and isRight.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExamClozeTestTypeChoiseProblemCtrl : ExamChoiseProblemBase
{
    public Transform togglePrefab;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void Init(ChoiseProblem choise, int index)
    {
        base.Init(choise, index);

        if (choise != null)
        {
            // The template stays hidden, and each clone is activated on its own.
            togglePrefab.gameObject.SetActive(false);

            // selfAnswer is created when null so the toggle handler can Clear and Add on it; only
            // its first entry counts as the stored choice.
            string selfAns = "";
            if (choise.selfAnswer != null &&  choise.selfAnswer.Count > 0)
            {
                selfAns = choise.selfAnswer[0];
            }
            else
            {
                choise.selfAnswer = new List<string>();
            }

            string rightAnswer = "";
            if (choise.right_answers != null && choise.right_answers.Count > 0)
            {
                rightAnswer = choise.right_answers[0];
            }

            // Each clone is named by its option id, which the handler reads back as the answer.
            // isOn is restored before the listener is attached, so restoring a choice does not
            // rewrite the answer.
            foreach (Option option in choise.options)
            {
                if (option.type == "TEXT")
                {
                    Transform optionTf = Instantiate(togglePrefab, togglePrefab.parent);
                    optionTf.Find("Label").GetComponent<Text>().text = option.option;
                    optionTf.name = option.id;
                    optionTf.gameObject.SetActive(true);

                    if (selfAns == option.id)
                    {
                        optionTf.GetComponent<Toggle>().isOn = true;
                    }

                    optionTf.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                    optionTf.GetComponent<Toggle>().onValueChanged.AddListener((b) =>
                    {
                        // Only switching a toggle on records anything. The id is trimmed and
                        // uppercased, so an id of " b" is stored as "B" and counts as right when
                        // right_answers[0] is "B".
                        if (b)
                        {
                            choise.isDo = true;
                            choise.selfAnswer.Clear();
                            choise.selfAnswer.Add(optionTf.name.Trim().ToUpper());

                            if (rightAnswer == optionTf.name.Trim().ToUpper())
                            {
                                choise.isRight = true;
                            }
                            else
                            {
                                choise.isRight = false;
                            }
                        }
                    });
                }
            }
        }
    }
}
