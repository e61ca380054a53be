/*
 * Shows one multiple-choice question from an Exercise_ChoiseProblemObj with up to four options,
 * hiding C and D when their text is null or empty. Clicking an option highlights it, stores its
 * letter in selfAnswer, fills firstAnswer only while it is still empty, and then calls the owning
 * Exercise_Explain's onClicked. Init can be called again for the next question because it replaces
 * every listener and resets all colours.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class ExercisePanel_Explain : MonoBehaviour
{
    public TextMeshProUGUI topicText;
    public Button A;
    public Button B;
    public Button C;
    public Button D;
    public Image[] butonList;

    private Exercise_ChoiseProblemObj problemObj;
    private Exercise_Explain exercise_Explain;

    public void Init(Exercise_ChoiseProblemObj pProblemObj, Exercise_Explain pExercise_Explain)
    {
        exercise_Explain = pExercise_Explain;
        problemObj = pProblemObj;
        topicText.text = "                       " + problemObj.question;

        A.GetComponentInChildren<TextMeshProUGUI>().text = problemObj.A;
        B.GetComponentInChildren<TextMeshProUGUI>().text = problemObj.B;
        // C and D search inactive children too, because their parent rows may still be hidden from
        // a previous question. A and B are searched only among active children.
        C.GetComponentInChildren<TextMeshProUGUI>(true).text = problemObj.C;
        D.GetComponentInChildren<TextMeshProUGUI>(true).text = problemObj.D;

        if (problemObj.C == null || problemObj.C == "")
        {
            // The whole parent row is hidden. Its old listener stays attached, but it cannot be
            // clicked while the row is hidden.
            C.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            C.transform.parent.gameObject.SetActive(true);
            // Listeners are removed first. Otherwise each Init would stack another handler, and a
            // single click would call exercise_Explain.onClicked once per stacked handler.
            C.onClick.RemoveAllListeners();
            C.onClick.AddListener(() =>
            {
                onClicked(C);
                problemObj.selfAnswer = "C";
                // Only an empty-string firstAnswer is filled, so a null value stays null. For
                // example, clicking B and then D leaves firstAnswer as "B" and selfAnswer as "D".
                if (problemObj.firstAnswer == "")
                {
                    problemObj.firstAnswer = problemObj.selfAnswer;
                }
                exercise_Explain.onClicked();
            });
        }
        if (problemObj.D == null || problemObj.D == "")
        {
            D.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            D.transform.parent.gameObject.SetActive(true);
            D.onClick.RemoveAllListeners();
            D.onClick.AddListener(() =>
            {
                onClicked(D);
                problemObj.selfAnswer = "D";
                if (problemObj.firstAnswer == "")
                {
                    problemObj.firstAnswer = problemObj.selfAnswer;
                }
                exercise_Explain.onClicked();
            });
        }
        A.onClick.RemoveAllListeners();
        A.onClick.AddListener(() =>
        {
            onClicked(A);
            problemObj.selfAnswer = "A";
            if (problemObj.firstAnswer == "")
            {
                problemObj.firstAnswer = problemObj.selfAnswer;
            }
            exercise_Explain.onClicked();
        });
        B.onClick.RemoveAllListeners();
        B.onClick.AddListener(() =>
        {
            onClicked(B);
            problemObj.selfAnswer = "B";
            if (problemObj.firstAnswer == "")
            {
                problemObj.firstAnswer = problemObj.selfAnswer;
            }
            exercise_Explain.onClicked();
        });

        // Every option is reset to white with black text, so a highlight left from the previous
        // question does not carry over.
        for (int i = 0; i < butonList.Length; i++)
        {
            butonList[i].color = new Color(1, 1, 1);
            butonList[i].GetComponentInChildren<TextMeshProUGUI>(true).color = new Color(0, 0, 0);
        }
    }
    /// <summary>
    /// Clears every entry in butonList first. It then colours the clicked button's own Image blue
    /// (26, 140, 254 out of 255) and sets its text to white.
    /// </summary>
    public void onClicked(Button button)
    {
        for (int i = 0; i < butonList.Length; i++)
        {
            butonList[i].color = new Color(1, 1, 1);
            butonList[i].GetComponentInChildren<TextMeshProUGUI>(true).color = new Color(0, 0, 0);
        }
        button.GetComponent<Image>().color = new Color(26 / 255f, 140 / 255f, 254 / 255f);
        button.GetComponentInChildren<TextMeshProUGUI>().color = new Color(1, 1, 1);
    }

}
