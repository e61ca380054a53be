/*
 * A spelling exercise. It shows the Chinese meanings of element.index and asks the player to type
 * the English word, with a time limit of one spendTime per character. The first submission decides
 * the score through onCorrectAnswer or onWrongAnswer. After it, isOK is true, so a later accepted
 * input only shows the next button and a later rejected one only plays the wrong sound. num counts
 * submissions: the answer appears for 3 seconds on the second submission, and stays visible on the
 * third or later one when that input is rejected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
public class WordCard9_Reading : GameModule
{
    public TextMeshProUGUI chineseText;
    public TMP_InputField inputField;
    public TextMeshProUGUI answerText;
    public bool isOK = false;
    public GameObject okButton;
    /// <summary>
    /// The submission count that ShowWord uses to decide whether to reveal the answer.
    /// </summary>
    int num = 0;
    public override void Start()
    {
        base.Start();

        gameTopBar.SetTitle("单词阅读");
        ShowWrongGroup(false);
        gameTopBar.progressSlider.value = 1f;
        gameTopBar.progressSlider.gameObject.SetActive(true);
        StartGame();
    }
  
    public override void Update()
    {
        base.Update();
        if (!nextButton.active)
        {
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                onOkButtonClicked();
                return;
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                onNextButtonClicked();
                return;
            }
        }
    }

    public override void StartGame()
    {
        // Rejected input turns the text red, so the dark grey color is restored before each start.
        inputField.transform.Find("Text Area/Text").GetComponent<TextMeshProUGUI>().color = new Color(0.2f, 0.2f, 0.2f);
        base.StartGame();
        LoadQuestion();
        inputField.ActivateInputField();
    }

    public override void EndGame()
    {
        float score;
        float spendTime;
        if (answerIsCorrect)
        {
            spendTime = gameOKTime * 0.9f;
            score = 100;
        }
        else
        {
            spendTime = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
            score = 0;
        }
        Debug.Log("[更新时间]" + spendTime + "  " + score);
        Director.GameEvaluate(spendTime, score);
        base.EndGame();
    }

    public override void LoadQuestion()
    {
        base.LoadQuestion();
        word = element.index;
        WordData.WordObj w = Data.FindMasterWord(word);
        string c = "";
        // Unlike the listening cards, the meanings are joined with no line break and are not
        // trimmed.
        if (w.c1 != "" && w.c1 != " ")
        {
            c =  w.c1.Replace(" ", "\u00A0");
        }
        if (w.c2 != "" && w.c2 != " ")
        {
            c += w.c2.Replace(" ", "\u00A0");
        }
        if (w.c3 != "" && w.c3 != " ")
        {
            c += w.c3.Replace(" ", "\u00A0");
        }
        chineseText.text = c;
        // The answer text holds the word from the start, but only ShowWord makes it visible.
        answerText.text = word;
        // For example, "apple" gives 5 × spendTime, counted after RemoveSentensSymbol strips
        // symbols.
        gameTime = gameMaxTime = Tools.RemoveSentensSymbol(word).Length * Director.gameScoreDataStruct.spendTime;
    }

    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
        num++;
        // The true result of isWordWrong is the branch handled as an accepted answer.
        if (Tools.isWordWrong(inputField.text, word))
        {
            inputField.transform.Find("Text Area/Text").GetComponent<TextMeshProUGUI>().color = new Color(0.2f, 0.2f, 0.2f);
            // isOK is false only on the first submission, so only that submission is scored.
            if (!isOK)
            {
                onCorrectAnswer();
            }
            else
            {
                ShowWrongGroup(true);
            }
        }
        else
        {
            inputField.textComponent.color = new Color(1f, 0, 0);
            ShowWord();
            if (!isOK)
            {
                onWrongAnswer();
            }
            else
            {
                soundPlayer.PlaySystemSound(seWrong);
            }
            // Rejected input is cleared and the field refocused so the player can type again at
            // once.
            inputField.text = null;
            inputField.ActivateInputField();
        }
        isOK = true;
        clearBlocker.SetActive(false);
    }

    void ShowWord()
    {
        // On the third or later submission it cancels any pending CloseWord, so the answer stays
        // shown. The second submission shows the answer for 3 seconds, and the first shows
        // nothing.
        if(num >= 3)
        {
            CancelInvoke();
            answerText.gameObject.SetActive(true);
        }
        else if(num > 1)
        {
            
            answerText.gameObject.SetActive(true);
            Invoke("CloseWord", 3f);
        }
    }

    public override void onTimeEnd()
    {
        // Time running out submits whatever has been typed so far.
        base.onTimeEnd();
        onOkButtonClicked();
    }

    void CloseWord()
    {
        answerText.gameObject.SetActive(false);
    }

    public override void onNextButtonClicked()
    {
        base.onNextButtonClicked();
    }

    public override void FlagDone()
    {
        base.FlagDone();
        if (answerIsCorrect)
        {
            EndGame();
        }
        else
        {
            // After a wrong answer, it hides the blocker so the player can keep retyping.
            clearBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// It swaps the OK button for the next button and puts up the blocker at the same time.
    /// </summary>
    private void ShowWrongGroup(bool show)
    {
        clearBlocker.SetActive(show);
        nextButton.SetActive(show);
        okButton.SetActive(!show);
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
    /// This is an exact string comparison, unlike the Tools.isWordWrong check that
    /// onOkButtonClicked uses.
    /// </summary>
    public void JudgeAnswer()
    {
        if (inputField.text == word)
        {
            onCorrectAnswer();
        }
        else
        {
            onWrongAnswer();
        }
    }
}
