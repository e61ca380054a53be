/*
 * Fills one result row for a filling or ME question and returns whether it counted as right, which
 * here means a nonzero score. Non-ME rows show the question and clone the hidden template A once
 * per blank, tinting each blank with the learner's text; a wrong row also shows the full answer.
 * ME rows hide the blank area and put the learner's answer, plus the correct one when wrong, under
 * the question. Analysis appears only for wrong rows, and a layout update coroutine runs last.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreItem_FiLLing : MonoBehaviour
{
    public TextMeshProUGUI topText;

    public TextMeshProUGUI rightText;
    public GameObject A;


    public GameObject analysisImage;
    public TextMeshProUGUI analysisText;

    private Grammar_ChoiseProblemObj choiseProblemObj;
    private bool isRight;

    public bool Init(Grammar_ChoiseProblemObj pChoiseProblemObj, int num)
    {
        isRight = false;

        choiseProblemObj = pChoiseProblemObj;

        if (choiseProblemObj.score != 0)
        {
            isRight = true;
        }

        if (pChoiseProblemObj.TYPE != ExplainType.ME.ToString())
        {
            string str = choiseProblemObj.QUESTION;

            // MP questions are split on '|', and only the first two parts are shown, one per line.
            if (pChoiseProblemObj.TYPE == ExplainType.MP.ToString())
            {
                string[] questions = choiseProblemObj.QUESTION.Split('|');
                str = questions[0].Trim() + "\n" + questions[1].Trim();
            }

            // The row colour follows the score, not the per-blank matches below, so a blank can be
            // tinted wrong in a row marked right.
            if (isRight)
            {
                topText.text = "<color=#28D648>" + num + "." + str + "</color>";
            }
            else
            {
                topText.text = "<color=#FE421A>" + num + "." + str + "</color>";
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(topText.GetComponent<RectTransform>());
            //创建正确答案  ANSWER

            List<string> listStrings = new List<string>();
            // ANSWER holds one entry per blank separated by '|', and selfAnswer is split the same
            // way and matched by position. For ANSWER "is^was|go" and selfAnswer "was|went", two
            // clones appear: the first tinted right, the second wrong.
            if (choiseProblemObj.ANSWER.Contains("|"))
            {
                string[] strings = choiseProblemObj.ANSWER.Split('|');
                foreach (string s in strings)
                {
                    listStrings.Add(s.Trim());
                }
            }
            else
            {
                listStrings.Add(choiseProblemObj.ANSWER.Trim());
            }

            string[] selfStrings = choiseProblemObj.selfAnswer.Split('|');

            int index = 0;
            foreach (var s in listStrings)
            {
                GameObject go = Instantiate(A, A.transform.parent);
                go.SetActive(true);
                go.GetComponentInChildren<TextMeshProUGUI>().text = selfStrings[index];

                // A blank passes when one of its answer alternatives equals the trimmed learner text, so
                // alternatives joined by "^" all count. For example "is^was" accepts "was".
                if (s.Split('^').Any(alt => alt.Trim() == selfStrings[index].Trim()))
                {
                    go.transform.Find("BGImage").GetComponent<Image>().color =
                        new Color(40 / 255f, 214 / 255f, 72 / 255f);
                }
                else
                {
                    go.transform.Find("BGImage").GetComponent<Image>().color =
                        new Color(254 / 255f, 66 / 255f, 26 / 255f);
                }

                index++;
            }


            if (!isRight)
            {
                rightText.gameObject.SetActive(true);
                // The correct-answer line joins the "^" alternatives with 或.
                rightText.text = "<color=#28D648>正确答案：" + choiseProblemObj.ANSWER.Replace("^", " 或 ") + "</color>";
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(rightText.GetComponent<RectTransform>());
        }
        else
        {
            A.transform.parent.gameObject.SetActive(false);

            topText.text = "";
            if (isRight)
            {
                topText.text = num + "."+choiseProblemObj.QUESTION + "\n<color=#28D648>" + choiseProblemObj.selfAnswer +
                               "</color>";
            }
            else
            {
                topText.text = num + "."+choiseProblemObj.QUESTION + "\n<color=#FE421A>" + choiseProblemObj.selfAnswer +
                               "</color>" + "\n<color=#28D648>正确答案：" +
                               choiseProblemObj.ANSWER.Replace("^", " 或 ") + "</color>";
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(topText.GetComponent<RectTransform>());
        }


        if (!isRight && pChoiseProblemObj.analysis != null && pChoiseProblemObj.analysis != "暂无" &&
            pChoiseProblemObj.analysis != "")
        {
            analysisText.text = pChoiseProblemObj.analysis;
            analysisImage.SetActive(true);
        }


        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
        return isRight;
    }
}
