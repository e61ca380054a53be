/*
 * Renders one reviewed question: a numbered header coloured by correctness, the option rows, the
 * correct option's background in green and, if the first answer was wrong, that choice in red.
 * Init returns the correctness so ScorePanel_ChoiseProblem can tally it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
/// 
/// </summary>
public class ScoreItem_ChoiseProblem : MonoBehaviour
{
    public TextMeshProUGUI topText;
    public TextMeshProUGUI A;
    public TextMeshProUGUI B;
    public TextMeshProUGUI C;
    public TextMeshProUGUI D;

    Exercise_ChoiseProblemObj choiseProblemObj;
    bool isRight ;
    /// <summary>
    /// num is the 1-based position shown before the question.
    /// </summary>
    public bool Init(Exercise_ChoiseProblemObj pChoiseProblemObj, int num)
    {
        isRight = false;
        choiseProblemObj = pChoiseProblemObj;

        // Correctness is judged by firstAnswer, not selfAnswer, so a question put right only on a
        // later repeat still counts as wrong.
        if (choiseProblemObj.firstAnswer == choiseProblemObj.answer)
        {
            isRight = true;
        }

        if (isRight)
        {
            topText.text = "<color=#28D648>" + num + "." + choiseProblemObj.question + "</color>";
        }
        else
        {
            topText.text = "<color=#FE421A>" + num + "." + choiseProblemObj.question + "</color>";
        }

        A.text = choiseProblemObj.A;
        B.text = choiseProblemObj.B;
        C.text = choiseProblemObj.C;
        D.text = choiseProblemObj.D;

        // An empty C or D hides that row, the label's grandparent, for two- or three-option
        // questions.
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

        // An answer outside A to D colours nothing.
        switch (choiseProblemObj.answer)
        {
            case "A":
                A.transform.parent.GetComponent<Image>().color = new Color32(40, 214, 72, 255);
                break;
            case "B":
                B.transform.parent.GetComponent<Image>().color = new Color32(40, 214, 72, 255);
                break;
            case "C":
                C.transform.parent.GetComponent<Image>().color = new Color32(40, 214, 72, 255);
                break;
            case "D":
                D.transform.parent.GetComponent<Image>().color = new Color32(40, 214, 72, 255);
                break;
        }

        // Red goes on the first chosen option; an empty firstAnswer leaves only the green one.
        if (!isRight)
        {
            switch (choiseProblemObj.firstAnswer)
            {
                case "A":
                    A.transform.parent.GetComponent<Image>().color = new Color32(254, 66, 26, 255);
                    break;
                case "B":
                    B.transform.parent.GetComponent<Image>().color = new Color32(254, 66, 26, 255);
                    break;
                case "C":
                    C.transform.parent.GetComponent<Image>().color = new Color32(254, 66, 26, 255);
                    break;
                case "D":
                    D.transform.parent.GetComponent<Image>().color = new Color32(254, 66, 26, 255);
                    break;
            }
        }

        // The header is rebuilt now and its parent 0.04 s later, by name through Invoke, so
        // renaming rect breaks the second pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(topText.GetComponent<RectTransform>());
        Invoke("rect", 0.04f);
        return isRight;
    }

    /// <summary>
    /// Second layout pass over the row container, after the header has its size.
    /// </summary>
    void rect()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(topText.transform.parent.GetComponent<RectTransform>());
    }
}
