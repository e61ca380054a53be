/*
 * Shows a choice page from Explain: fewer than four options use the first layout, and four use the
 * second. A tapped letter is mapped to the shuffled option at that position, and its target page
 * is passed back to Explain.NextExplain.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
/// 题目
/// </summary>
public class TopicPanel_Explain : MonoBehaviour
{
    public GameObject topicOne;
    public Options_Explain optionsOne;

    public GameObject topicTwo;
    public Options_Explain optionsTwo;

    ExplainChoose explainChoose;

    Explain explain;

    public void Init(Explain pExplain)
    {
        explain = pExplain;
        explainChoose = pExplain.explainChoose;
        // At least two options are needed, since indexes 0 and 1 are read unconditionally.
        if (explainChoose.options.Count < 4)
        {
            topicOne.SetActive(true);
            optionsOne.gameObject.SetActive(true);

            topicTwo.SetActive(false);
            optionsTwo.gameObject.SetActive(false);

            topicOne.GetComponentInChildren<TextMeshProUGUI>().text = explainChoose.content;
            LayoutRebuilder.ForceRebuildLayoutImmediate(topicOne.GetComponentInChildren<TextMeshProUGUI>().GetComponent<RectTransform>());

            // Three options fill A to C; two leave C empty, which hides that row.
            if (explainChoose.options.Count > 2)
            {
                optionsOne.Init(explainChoose.options[0].option, explainChoose.options[1].option, explainChoose.options[2].option, "");
            }
            else
            {
                optionsOne.Init(explainChoose.options[0].option, explainChoose.options[1].option, "", "");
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
            optionsTwo.Init(explainChoose.options[0].option, explainChoose.options[1].option, explainChoose.options[2].option, explainChoose.options[3].option);
        }

        // Layout is rebuilt three times: the text now, both topic roots after 0.2 s, and the panel
        // through Tools.UpdateLayout.
        Invoke("LayoutRebuilderRect", 0.2f);
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));

    }

    public void LayoutRebuilderRect()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(topicOne.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(topicTwo.GetComponent<RectTransform>());
    }

    public void onOptionClicked(string pOption)
    {
        string tarO = "";
        // Letters follow display order, so A means options[0] after shuffling, not the data's
        // option A.
        switch (pOption)
        {
            case "A":
                tarO = explainChoose.options[0].p;
                break;
            case "B":
                tarO = explainChoose.options[1].p;
                break;
            case "C":
                tarO = explainChoose.options[2].p;
                break;
            case "D":
                tarO = explainChoose.options[3].p;
                break;
        }

        // An unmatched letter passes an empty page.
        explain.NextExplain(tarO);
    }
}
