/*
 * Binds a true/false pair of toggles to a ChoiseProblem. Init first restores the saved answer onto
 * the toggles and then attaches the handlers. Restoring happens while no listeners are attached,
 * so setting isOn does not overwrite the answer. In review mode both toggles are locked and the
 * first right answer is shown. Each handler stores "T" or "F", marks the item done and grades it
 * against the first right answer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExamJudgeOptionCtrl : ExamJudgeOptionBase
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }


    //初始化
    public override void Init(ChoiseProblem choise, int index)
    {
        // Nothing is set up when choise is null, so the toggles keep their previous state and
        // listeners.
        base.Init(choise, index);

        if (choise != null)
        {
            //保存答案
            SetSelfAnswer(choise);

            //初始化选择组件
            InitToggle(choise);
        }
    }


    /// <summary>
    /// The saved answer is matched without regard to case: "T" or "A" turns on the true toggle, and
    /// "F" or "B" turns on the false toggle. Any other value leaves both toggles off.
    /// </summary>
    protected override void SetSelfAnswer(ChoiseProblem choise)
    {
        base.SetSelfAnswer(choise);

        // Listeners are removed before isOn is changed, so restoring the saved state fires no
        // handler that could clear or rewrite choise.selfAnswer.
        trueToggle.onValueChanged.RemoveAllListeners();
        falseToggle.onValueChanged.RemoveAllListeners();
        trueToggle.isOn = false;
        falseToggle.isOn = false;
        if (choise.selfAnswer != null && choise.selfAnswer.Count > 0)
        {
            if (choise.selfAnswer[0].ToUpper() == "T" || choise.selfAnswer[0].ToUpper() == "A")
            {
                trueToggle.isOn = true;
            }
            else if (choise.selfAnswer[0].ToUpper() == "F" || choise.selfAnswer[0].ToUpper() == "B")
            {
                falseToggle.isOn = true;
            }
        }
        else
        {
            // An empty list is created so the toggle handlers can call Clear and Add on it.
            choise.selfAnswer = new List<string>();
        }
    }




    //初始化控件
    protected override void InitToggle(ChoiseProblem choise)
    {
        base.InitToggle(choise);

        if (ExamManagerBase.Instance.isLookAnswer)
        {
            trueToggle.interactable = false;
            falseToggle.interactable = false;
            answerText.gameObject.SetActive(true);
            // Only the first right answer is shown, as it is stored (for example "T" or "A").
            answerText.text = "正确答案: " + choise.right_answers[0];
        }


        //添加响应
        trueToggle.onValueChanged.RemoveAllListeners();
        falseToggle.onValueChanged.RemoveAllListeners();
        // Turning on the true toggle stores "T" as the only answer. The item counts as right when
        // the first right answer is "T" or "A", ignoring case.
        trueToggle.onValueChanged.AddListener((b) =>
        {
            if (b)
            {
                choise.selfAnswer.Clear();
                choise.selfAnswer.Add("T");
                choise.isDo = true;
                if (choise.right_answers != null && choise.right_answers.Count > 0)
                {
                    if (choise.right_answers[0].ToUpper() == "T" || choise.right_answers[0].ToUpper() == "A")
                    {
                        choise.isRight = true;
                    }
                    else
                    {
                        choise.isRight = false;
                    }
                }
            }
            else
            {
                // Turning a toggle off clears the answer only when the other toggle is not on, so
                // moving from one choice to the other keeps the answer the newly selected toggle
                // stored.
                if (!falseToggle.isOn)
                {
                    choise.selfAnswer.Clear();
                    choise.isDo = false;
                }
            }
        });
        // This mirrors the true handler: it stores "F" and counts "F" or "B" as right.
        falseToggle.onValueChanged.AddListener((b) =>
        {
            if (b)
            {
                choise.selfAnswer.Clear();
                choise.selfAnswer.Add("F");
                choise.isDo = true;
                if (choise.right_answers != null && choise.right_answers.Count > 0)
                {
                    if (choise.right_answers[0].ToUpper() == "F" || choise.right_answers[0].ToUpper() == "B")
                    {
                        choise.isRight = true;
                    }
                    else
                    {
                        choise.isRight = false;
                    }
                }
            }
            else
            {
                if (!trueToggle.isOn)
                {
                    choise.selfAnswer.Clear();
                    choise.isDo = false;
                }
            }
        });
    }


}
