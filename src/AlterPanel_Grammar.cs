/*
 * Lets the learner correct a sentence one word at a time. Init splits the item's content into
 * wordList, and InitText draws each word as a TextMeshPro link whose id is that word's position.
 * onTextClicked records the clicked position, highlights it and shows the action bar.
 * onButtonClicked picks the action; replace and insert wait for onOkButtonClicked, which edits
 * wordList and redraws. onNextButtonClicked joins the words back together and compares them with
 * the item's answer.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AlterPanel_Grammar : MonoBehaviour
{
    public TextMeshProUGUI titltText;// 题面
    public TMP_InputField inputField;// 输入框
    public GameObject buttonImage;// 提示条
    public Image okImage;
    public Image nextImage;
    public Sprite sprite;
    public Sprite okSprite;

    //数据
    private Grammar grammar;
    /// <summary>
    /// Action code read by onOkButtonClicked: 0 replace, 1 delete, 2 insert before, 3 insert after
    /// the word at index.
    /// </summary>
    private int num;
    private int index;// 选中的ID
    private List<string> wordList;//分割后的句子
    // Start is called before the first frame update
    void Start()
    {
        titltText.GetComponent<TMPro.Examples.TMP_TextSelector_B>().Init();
    }

    public void Init(Grammar pGrammar)
    {
        if (wordList == null)
            wordList = new List<string>();
        else
            wordList.Clear();

        grammar = pGrammar;
        // Splits on single spaces only, so "I  go" gives "I", "" and "go", and the empty entry
        // becomes an empty link.
        string[] temps = grammar.explainItem.content.Trim().Split(' ');
        foreach (var temp in temps)
            wordList.Add(temp);

        InitText();

        buttonImage.SetActive(false);
        inputField.gameObject.SetActive(false);
        // nextImage switches to okSprite only after the first edit is applied.
        nextImage.sprite = sprite;
    }


    #region 按钮控制

    // 初始化题面
    public void InitText(int pIdx = -1)
    {
        // The text is rebuilt in full each time. For {"He","go"} with pIdx 1 it becomes
        // <link="0">He</link> followed by a coloured <link="1">go</link>. The default -1 matches
        // no position, so no word is highlighted.
        titltText.text = "";
        for (int i = 0; i < wordList.Count; i++)
        {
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
        // Delete needs no typed word, so it is applied at once.
        if (num == 1)
        {
            onOkButtonClicked();
            inputField.gameObject.SetActive(false);
        }
        else
        {
            okImage.sprite = okSprite;
            inputField.text = "";
            inputField.gameObject.SetActive(true);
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

        // While the input is shown, blank text is refused so no empty word enters the list.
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
                // Inserting after the last word appends it: {"He","go"}, index 1, "home" gives
                // {"He","go","home"}.
                wordList.Insert(index + 1, inputField.text.Trim());
                break;

        }
        nextImage.sprite = okSprite;
        inputField.gameObject.SetActive(false);
        InitText();
    }
    #endregion

    internal void onTextClicked(string pId, string pLink, Vector3 pVector3)
    {
        // pId is the position InitText wrote as the link id; int.Parse throws on anything that is
        // not a number.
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
        // Both sides pass through Tools.RemoveSentensSymbol and are then compared with an exact,
        // case-sensitive string.Equals.
        string tempText = Tools.RemoveSentensSymbol(tempAnswer);
        string ans = grammar.explainItem.answer.Trim();
        ans = Tools.RemoveSentensSymbol(ans);
        if (tempText.Equals(ans))
        {
            return true;
        }
        inputField.gameObject.SetActive(false);
        return false;

    }
}
