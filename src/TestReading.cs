/*
 * Runs one vocabulary spelling item: it shows the Chinese meanings of the word named by
 * element.index and an optional picture hint, then checks what the player types. Only the first OK
 * press counts as right or wrong. A wrong answer shows the correct word, clears the field and
 * waits for a retry, and a later correct entry reveals the next button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TestReading : GameModule
{
    public Text chineseText;
    public InputField wordinputField;
    public Text wordanswerText;
    public bool isOK;
    public Image image;
    InputField inputField;
    Text answerText;
    string sign;
    public override void Start()
    {
        base.Start();
        ShowWrongGroup(false);
        image.gameObject.SetActive(false);
        StartGame();
    }

    public override void Update()
    {
        base.Update();
        // Enter submits while the next button is hidden, and advances once it is shown.
        if (!nextButton.active)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                onOkButtonClicked();
                return;
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                onNextButtonClicked();
            }
        }
    }

    public override void StartGame()
    {

        base.StartGame();
        LoadQuestion();
        // The inputField and answerText fields point to these inspector fields; OK and the hint
        // use the aliases.
        inputField = wordinputField; answerText = wordanswerText;
        gameTopBar.SetTitle("Vocabulary");
        inputField.transform.Find("Text").GetComponent<Text>().color = new Color(0, 0, 0);
        answerText.text = "请在此处输入正确答案！";
        inputField.ActivateInputField();
    }



    public override void EndGame()
    {
        base.EndGame();
    }


    public override void LoadQuestion()
    {
        //资源加载
        base.LoadQuestion();
        // The element's index is the English word itself, used for lookup, sprite and answer.
        word = element.index;

        WordData.WordObj wordObj = Data.FindMasterWord(word);
        // The three meanings are joined with non-breaking spaces, and any spaces inside them are
        // converted too, so the Text component won't wrap in the middle of a line break point
        // between meanings.
        string jjj = wordObj.c1 + "\u00A0" + wordObj.c2 + "\u00A0" + wordObj.c3;
        if (jjj.Contains(" "))
        {
            jjj = jjj.Replace(" ", "\u00A0");
        }
        chineseText.text = jjj;
        image.sprite = Tools.LoadWordSprite(word);
    }

    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
        // Both sides pass through RemoveSentensSymbol and Trim, so surrounding spaces and whatever
        // symbols that helper removes don't affect the match.
        var str1 = Tools.RemoveSentensSymbol(inputField.text.Trim());
        if (Tools.RemoveSentensSymbol(word.Trim()) == str1)
        {
            inputField.transform.Find("Text").GetComponent<Text>().color = new Color(0, 0, 0);
            //当输入的string和正确的单词匹配时 
            if (!isOK)
            {
                onCorrectAnswer();
            }
            else
            {
                // A correct entry after an earlier wrong one only shows the next button, with no
                // score.
                ShowWrongGroup(true);
            }
        }
        else
        {
            //当输入的string和正确的单词匹配不相同时
            inputField.textComponent.color = new Color(1, 0, 0);
            if (!isOK)
            {
                // The first wrong try shows the answer and asks for it again; later wrong tries
                // only play the wrong sound.
                answerText.text = "正确答案：" + word + "     <color=#FF6464>*请再次输入答案</color>";//#FF6464
                onWrongAnswer();
            }
            else
            {
                soundPlayer.PlaySystemSound(seWrong);
            }
            //自动清空输入框，并且激活输入框焦点
            inputField.text = null;
            // The field is cleared and refocused so the player can type again at once.
            inputField.ActivateInputField();
        }
        // Set after every press, so only the first press scores.
        isOK = true;
    }

    public override void onNextButtonClicked()
    {
        base.onNextButtonClicked();
    }

    public void onHintButtonClicked()
    {
        // The hint only turns the picture on; it stays on for the rest of the item.
        if (!image.gameObject.active)
        {
            image.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// After the feedback, a correct answer ends the game; otherwise the blocker is removed so
    /// input is possible again.
    /// </summary>
    public override void FlagDone()
    {
        base.FlagDone();
        //当输入为错误时将再次等待输入
        if (answerIsCorrect)
        {
            EndGame();
        }
        else
        {
            //清除掉子GameObject的遮挡区
            clearBlocker.SetActive(false);
        }
    }
    private void ShowWrongGroup(bool show)
    {

        clearBlocker.SetActive(show);
        nextButton.SetActive(show);
    }
    public override void onPauseButtonClicked()
    {
        base.onPauseButtonClicked();
    }
    public override void onContinueButtonClicked()
    {
        base.onContinueButtonClicked();
    }
    public override void onCorrectAnswer()
    {
        base.onCorrectAnswer();
    }
    public override void onWrongAnswer()
    {
        base.onWrongAnswer();
    }
    public override void onResultsGot()
    {
        base.onResultsGot();
    }

    /// <summary>
    /// 跳转到UI上的  按键结果判定 -- 点击OK的判定条件
    /// </summary>
    public void JudgeAnswer()
    {
        // Exact comparison, with no trimming or symbol removal, unlike onOkButtonClicked.
        if(inputField.text == word)
        {
            onCorrectAnswer();
        }
        else
        {
            onWrongAnswer();
        }
    }

}
