/*
 * Same word-editing panel as the grammar item, driven by an exercise problem. The sentence comes
 * from the problem's QUESTION field. Visibility is toggled on the input field's parent object
 * rather than on the field itself. onNextButtonClicked also stores the learner's sentence on the
 * problem object. It accepts any one of several answers separated by '^'.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AlterPanel_GrammarExercise : MonoBehaviour
{
    public TextMeshProUGUI titltText;// 题面
    public TMP_InputField inputField;// 输入框
    public GameObject buttonImage;// 提示条
    public Image okImage;
    public Sprite sprite;
    public Sprite okSprite;

    //数据
    private Exercise_Grammar grammar;
    private int num;
    private int index;// 选中的ID
    private List<string> wordList;//分割后的句子
    /// <summary>
    /// Problem being edited; Init supplies the sentence, and onNextButtonClicked reads its ANSWER
    /// and writes its selfAnswer.
    /// </summary>
    private Grammar_ChoiseProblemObj grammar_ChoiseProblemObj;
    // Start is called before the first frame update
    void Start()
    {
        titltText.GetComponent<TMPro.Examples.TMP_TextSelector_B>().Init();
    }

    public void Init(Exercise_Grammar pGrammar, Grammar_ChoiseProblemObj pExercise_ChoiseProblemObj)
    {
        // The list is reused across Init calls so one panel can load problem after problem.
        if (wordList == null)
            wordList = new List<string>();
        else
            wordList.Clear();

        grammar = pGrammar;
        grammar_ChoiseProblemObj = pExercise_ChoiseProblemObj;
        string[] temps = grammar_ChoiseProblemObj.QUESTION.Trim().Split(' ');
        foreach (var temp in temps)
            wordList.Add(temp);

        InitText();

        buttonImage.SetActive(false);
        // Hides the container holding the input field; onButtonClicked shows it again for replace
        // and insert.
        inputField.transform.parent.gameObject.SetActive(false);
    }


    #region 按钮控制

    // 初始化题面
    public void InitText(int pIdx = -1)
    {
        titltText.text = "";
        for (int i = 0; i < wordList.Count; i++)
        {
            // The highlighted word keeps its link tag inside the colour tag, so it stays
            // clickable.
            if (i == pIdx)
                titltText.text += "<color=#F5A623><link=\"" + i + "\">" + wordList[i] + "</link></color>";
            else
                titltText.text += "<link=\"" + i + "\">" + wordList[i] + "</link>";

            if (i < wordList.Count - 1)
                titltText.text += " ";
        }
    }

    public void onButtonClicked(int pNum)
    {
        num = pNum;
        // Delete runs straight through onOkButtonClicked with the current index; the other codes
        // open the input and wait.
        if (num == 1)
        {
            onOkButtonClicked();
            inputField.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            okImage.sprite = okSprite;
            inputField.text = "";
            inputField.transform.parent.gameObject.SetActive(true);
        }
        buttonImage.SetActive(false);
    }

    public void onValueChanger()
    {
        if (inputField.text.Trim() != "")
            okImage.sprite = okSprite;
    }

    public void onOkButtonClicked()
    {

        // Blank input is rejected only while the field reports itself active; a rejected press
        // leaves wordList and the UI unchanged.
        if (inputField.gameObject.active)
        {
            if (inputField.text.Trim() == "")
                return;
        }

        switch (num)
        {
            case 0:
                wordList[index] = inputField.text.Trim();
                break;
            case 1:
                wordList.RemoveAt(index);
                break;
            case 2:
                wordList.Insert(index, inputField.text.Trim());
                break;
            case 3:
                // index + 1 may equal Count, which List.Insert allows, so this appends after the
                // last word.
                wordList.Insert(index + 1, inputField.text.Trim());
                break;

        }
        inputField.transform.parent.gameObject.SetActive(false);
        InitText();
    }
    #endregion

    internal void onTextClicked(string pId, string pLink, Vector3 pVector3)
    {
        // The link id is the word position written by InitText; it is kept for the next action.
        index = int.Parse(pId);
        InitText(index);

        buttonImage.SetActive(true);

    }

    public bool onNextButtonClicked()
    {
        string tempAnswer = "";

        for (int i = 0; i < wordList.Count; i++)
        {
            tempAnswer += wordList[i];
            if (i < wordList.Count - 1)
            {
                tempAnswer += " ";
            }
        }
        // The joined, trimmed sentence is stored on the problem object whether or not it turns out
        // correct.
        grammar_ChoiseProblemObj.selfAnswer = tempAnswer.Trim();
        string tempText = Tools.RemoveSentensSymbol(grammar_ChoiseProblemObj.selfAnswer);
        if (grammar_ChoiseProblemObj.ANSWER.Contains("^"))
        {
            string[] ansArray = grammar_ChoiseProblemObj.ANSWER.Split('^');
            bool isSuccess = false;
            for (int i = 0; i < ansArray.Length; i++)
            {
                if (tempText.Equals(Tools.RemoveSentensSymbol(ansArray[i].Trim())))
                {
                    isSuccess = true;
                    break;
                }
            }
            return isSuccess;
        }
        else
        {
            // With no '^', the single answer is trimmed, stripped and compared exactly.
            string ans = grammar_ChoiseProblemObj.ANSWER.Trim();
            ans = Tools.RemoveSentensSymbol(ans);
            if (tempText.Equals(ans))
            {
                return true;
            }
            return false;
        }
    }
}
