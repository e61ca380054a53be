/*
 * Shows one question of a grammar explanation and handles the answer. Init picks one of two
 * layouts by option count and fills in the text and options. onOptionClicked has two modes. With
 * no stored answer it branches the explanation through the chosen option's p value. Otherwise it
 * compares the choice with the correct option's text and tells the Grammar to continue. isOk holds
 * the last result, and onNextButtonClicked reads it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TopicPanel_Grammar : MonoBehaviour
{
    public GameObject topicOne;
    public Options_Explain optionsOne;
    public GameObject topicTwo;
    public Options_Explain optionsTwo;

    private ExplainChoose explainChoose;
    private Grammar explain;
    public bool isOk;
    public void Init(Grammar pGrammar)
    {
        explain = pGrammar;

        explainChoose = pGrammar.explainChoose;
        // Two or three options use the first layout, with an empty third slot when there are only
        // two. Four or more use the second layout, which shows only the first four.
        if (explainChoose.options.Count < 4)
        {
            topicOne.SetActive(true);
            optionsOne.gameObject.SetActive(true);
            topicTwo.SetActive(false);
            optionsTwo.gameObject.SetActive(false);
            topicOne.GetComponentInChildren<TextMeshProUGUI>().text = explainChoose.content;
            LayoutRebuilder.ForceRebuildLayoutImmediate(topicOne.GetComponentInChildren<TextMeshProUGUI>().GetComponent<RectTransform>());
            if (explainChoose.options.Count > 2)
            {
                optionsOne.Init(explainChoose.options[0].option, explainChoose.options[1].option,
                    explainChoose.options[2].option, "", false);
            }
            else
            {
                optionsOne.Init(explainChoose.options[0].option, explainChoose.options[1].option,
                    "", "", false);
            }
        }
        else
        {
            topicOne.SetActive(false);
            optionsOne.gameObject.SetActive(false);
            topicTwo.SetActive(true);
            optionsTwo.gameObject.SetActive(true);
            topicTwo.GetComponentInChildren<TextMeshProUGUI>().text = explainChoose.content;
            LayoutRebuilder.ForceRebuildLayoutImmediate(topicTwo.GetComponentInChildren<TextMeshProUGUI>().GetComponent<RectTransform>());
            optionsTwo.Init(explainChoose.options[0].option, explainChoose.options[1].option,
                explainChoose.options[2].option, explainChoose.options[3].option, false);
        }
        // The option rows are rebuilt again after 0.2 seconds, through LayoutRebuilderRect, and
        // the panel through a coroutine.
        Invoke("LayoutRebuilderRect", 0.2f);
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>(),null));
    }

    public void LayoutRebuilderRect()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(topicOne.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(topicTwo.GetComponent<RectTransform>());
    }

    public void onOptionClicked(string pOption)
    {
        // An empty answer marks a branching step: the chosen option's p value picks the next
        // explanation, and isOk is left unchanged.
        if (explain.explainItem.answer == "")
        {
            string p = "";
            switch (pOption)
            {
                case "A":
                    p = explainChoose.options[0].p;
                    break;
                case "B":
                    p = explainChoose.options[1].p;
                    break;
                case "C":
                    p = explainChoose.options[2].p;
                    break;
                case "D":
                    p = explainChoose.options[3].p;
                    break;
            }
            explain.NextExplain(p);
            return;
        }
        // The answer letter is replaced by that choice's text on explainItem, so on a later click
        // the stored text is compared directly.
        switch (explain.explainItem.answer.Trim())
        {
            case "A":
                explain.explainItem.answer = explain.explainItem.A;
                break;
            case "B":
                explain.explainItem.answer = explain.explainItem.B;
                break;
            case "C":
                explain.explainItem.answer = explain.explainItem.C;
                break;
            case "D":
                explain.explainItem.answer = explain.explainItem.D;
                break;
        }
        string str = "";
        switch (pOption)
        {
            case "A":
                str = explainChoose.options[0].option;
                break;
            case "B":
                str = explainChoose.options[1].option;
                break;
            case "C":
                str = explainChoose.options[2].option;
                break;
            case "D":
                str = explainChoose.options[3].option;
                break;
        }

        // For example, with answer B and explainItem.B equal to went, picking an option whose text
        // is went sets isOk to true.
        if (str.Equals(explain.explainItem.answer))
        {
            isOk = true;
        }
        else
        {
            isOk = false;
        }
        explain.onExplainOkButtonCilcked();
    }


    public bool onNextButtonClicked()
    {
        return isOk;
    }
}
