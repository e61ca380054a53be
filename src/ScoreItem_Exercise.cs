/*
 * Fills one result row for a choice question and returns whether it was answered right, which
 * means firstAnswer matches ANSWER. The numbered question is coloured by that result, and the C
 * and D rows are hidden when empty. The option whose text equals ANSWER gets the right colour. On
 * a wrong answer, the option matching firstAnswer gets the wrong colour, and the analysis is shown
 * unless it is null, empty or 暂无.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreItem_Exercise : MonoBehaviour
{
    public TextMeshProUGUI topText;
    public TextMeshProUGUI A;
    public TextMeshProUGUI B;
    public TextMeshProUGUI C;
    public TextMeshProUGUI D;

    public GameObject analysisImage;
    public TextMeshProUGUI analysisText;


    private Grammar_ChoiseProblemObj choiseProblemObj;

    private List<TextMeshProUGUI> list;
    private bool isRight;

    public bool Init(Grammar_ChoiseProblemObj pChoiseProblemObj, int num)
    {
        isRight = false;
        choiseProblemObj = pChoiseProblemObj;
        if (choiseProblemObj.firstAnswer == choiseProblemObj.ANSWER)
        {
            isRight = true;
        }

        if (isRight)
        {
            topText.text = "<color=#28D648>" +num+"."+ choiseProblemObj.QUESTION + "</color>";
        }
        else
        {
            topText.text = "<color=#FE421A>" + num + "."+choiseProblemObj.QUESTION + "</color>";
        }

        A.text = choiseProblemObj.A;
        B.text = choiseProblemObj.B;
        C.text = choiseProblemObj.C;
        D.text = choiseProblemObj.D;

        list = new List<TextMeshProUGUI>();

        list.Add(A);
        list.Add(B);
        list.Add(C);
        list.Add(D);


        // Two parents up is the whole option row, so an empty C or D removes that row, not just
        // its text.
        if (choiseProblemObj.C == null || choiseProblemObj.C == "")
        {
            C.transform.parent.parent.gameObject.SetActive(false);
        }
        else
        {
            C.transform.parent.parent.gameObject.SetActive(true);
        }

        if (choiseProblemObj.D == null || choiseProblemObj.D == "")
        {
            D.transform.parent.parent.gameObject.SetActive(false);
        }
        else
        {
            D.transform.parent.parent.gameObject.SetActive(true);
        }

        // Options are matched by their displayed text, so ANSWER and firstAnswer must hold option
        // text. If two options share a text, both get tinted.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].text == choiseProblemObj.ANSWER)
            {
                list[i].transform.parent.GetComponent<Image>().color =
                    new Color(40 / 255f, 214 / 255f, 72 / 255f);
            }
        }

        if (!isRight)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].text == choiseProblemObj.firstAnswer)
                {
                    list[i].transform.parent.GetComponent<Image>().color =
                        new Color(254 / 255f, 66 / 255f, 26 / 255f);
                }
            }
        }

        if (!isRight && pChoiseProblemObj.analysis != null && pChoiseProblemObj.analysis != "暂无" &&
            pChoiseProblemObj.analysis != "")
        {
            analysisText.text = pChoiseProblemObj.analysis;
            analysisImage.SetActive(true);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(topText.GetComponent<RectTransform>());
        // The question text is rebuilt at once, and its parent is rebuilt again 0.04 seconds later
        // through rect.
        Invoke("rect", 0.04f);
        return isRight;
    }

    private void rect()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(topText.transform.parent.GetComponent<RectTransform>());
    }
}
