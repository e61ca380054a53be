/*
 * A dictation exercise. It plays a word's audio and the player types the word; a picture hint can
 * be slid in and out with DOTween. The time limit starts only after the audio has played and
 * allows one spendTime per character. The first submission is scored through onCorrectAnswer or
 * onWrongAnswer. A wrong first answer reveals the word and asks for it again; later wrong answers
 * only play a sound, and a later right answer shows the next button. FlagDone ends the game on a
 * right answer, and EndGame reports the time per character.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class WordCardGame4 : GameModule
{
    public GameObject okButton;
    public List<Transform> cardImage = new List<Transform>();
    public Button playButton;
    public TMP_InputField inputField;
    public TextMeshProUGUI answerText;
    /// <summary>
    /// isOK becomes true after the first submission, so every later submission stays unscored.
    /// </summary>
    public bool isOK = false;
    public Image image;
    public RectTransform imageTf;
    public Transform inTf;
    public Transform outTf;
    public GameObject openButtonObj;
    public GameObject closeButtonObj;

    public override void Start()
    {
        base.Start();

        gameTopBar.SetTitle("单词听力");
        gameTopBar.progressSlider.value = 1f;
        ShowWrongGroup(false);
        StartGame();
        gameTopBar.progressSlider.gameObject.SetActive(true);
    }

    public override void Update()
    {
        base.Update();
        if (!nextButton.active)
        {
            // While the next button is hidden, Enter submits; once it is shown, Enter advances.
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                onOkButtonClicked();
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                onNextButtonClicked();
            }
        }
        // Ctrl replays the current word's audio, the same as the play button.
        if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
        {
            soundPlayer.PlaySound(BundleData.GetWordAudio(word));
        }
    }

    public override void StartGame()
    {
        inputField.transform.Find("Text Area/Text").GetComponent<TextMeshProUGUI>().color = new Color(0.2f, 0.2f, 0.2f);
        base.StartGame();
        LoadQuestion();
        // The listener reads word at click time, so it always plays the current question's audio.
        playButton.onClick.AddListener(() => 
        {
            soundPlayer.PlaySound(BundleData.GetWordAudio(word));
        });
        inputField.ActivateInputField();
    }

    public override void EndGame()
    {
        float score;
        float spendTime;
        if (answerIsCorrect)
        {
            // The time is divided by the character count. For example, gameOKTime 6 for "apple"
            // gives 6 × 0.9 / 5 = 1.08. The wrong branch is not divided.
            spendTime = gameOKTime * 0.9f / Tools.RemoveSentensSymbol(word).Length;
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
        image.sprite = Tools.LoadWordSprite(word);
        soundPlayer.PlaySound(BundleData.GetWordAudio(word), ()=> 
        {
            // The time limit is set in the sound's callback, so the countdown starts only once the
            // audio has played.
            gameTime = gameMaxTime = Tools.RemoveSentensSymbol(word).Length * Director.gameScoreDataStruct.spendTime;
        });
        // This instruction stays until a wrong first answer replaces it with the correct word.
        answerText.text = "点击上方播放键或按Ctrl键播放声音，并在下方输入正确答案";
    }

    public override void onTimeEnd()
    {
        base.onTimeEnd();
        onOkButtonClicked();
    }

    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
        if (Tools.isWordWrong(inputField.text, word))
        {
            inputField.transform.Find("Text Area/Text").GetComponent<TextMeshProUGUI>().color = new Color(0.2f, 0.2f, 0.2f);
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
            if (!isOK)
            {
                // It shows the correct word followed by a reminder, using a TextMeshPro rich-text
                // color tag.
                answerText.text = "正确答案：" + word + "     <color=#FF6464>*请再次输入答案</color>";
                onWrongAnswer();
            }
            else
            {
                // Wrong answers after the first only play the wrong sound; the score already
                // stands.
                soundPlayer.PlaySystemSound(seWrong);
            }
            // Rejected input is cleared and the field refocused so the player can retype.
            inputField.text = null;
            inputField.ActivateInputField();
        }
        isOK = true;
        clearBlocker.SetActive(false);
    }

    public override void onNextButtonClicked()
    {
        base.onNextButtonClicked();
    }

    public void OnTipButtonClicked()
    {
        Sequence seq = DOTween.Sequence();
        // The picture slides to inTf over 1 second. The open and close buttons swap only after the
        // move ends.
        seq.Append(imageTf.DOMove(inTf.position, 1));
        seq.AppendCallback(delegate
        {
            openButtonObj.SetActive(false);
            closeButtonObj.SetActive(true);
        });
    }

    public void OnCloseTipButtonClicked()
    {
        Sequence seq = DOTween.Sequence();
        // This reverses the hint: the picture slides back to outTf over 1 second, and then the
        // open button comes back.
        seq.Append(imageTf.DOMove(outTf.position, 1));
        seq.AppendCallback(delegate
        {
            openButtonObj.SetActive(true);
            closeButtonObj.SetActive(false);
        });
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

    public void JudgeAnswer()
    {
        // This is an exact string comparison, unlike the Tools.isWordWrong check that
        // onOkButtonClicked uses.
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
