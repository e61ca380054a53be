/*
 * A listening quiz. It plays a word's audio and fills the cards with Chinese meanings; one card
 * carries the played word's meanings and the rest carry random words. A card click sets gameTime
 * to 0, reports a right or wrong answer through GameModule, and marks every card. FlagDone ends
 * the game when the answer is right; otherwise it shows the next button. Enter triggers OK or Next
 * depending on whether the next button is visible, and Ctrl replays the audio. EndGame turns the
 * result into a time and a score for Director.GameEvaluate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class WordCard3_Listening : GameModule
{
    public List<Transform> cardImage = new List<Transform>();
    public TextMeshProUGUI wordText;
    public Button playButton;
    /// <summary>
    /// This stays -1 until SetChineseText picks the card that holds the right meaning.
    /// </summary>
    int rightindex = -1;
    public override void Start()
    {
        base.Start();

        gameTopBar.SetTitle("单词听力");
        ShowWrongGroup(false);
        gameTopBar.progressSlider.value = 1f;
        gameTopBar.progressSlider.gameObject.SetActive(true);
        StartGame();
    }

    public override void Update()
    {
        base.Update();
        // While the next button is hidden, Enter submits; once it is shown, Enter advances.
        if (!nextButton.activeSelf)
        {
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
        if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
        {
            soundPlayer.PlaySound(BundleData.GetWordAudio(word));
        }
    }

    public override void onTimeEnd()
    {
        // When time runs out, it submits, counts the answer as wrong and reveals which card was
        // right.
        base.onTimeEnd();
        onOkButtonClicked();
        onWrongAnswer();
        SetImage(rightindex);
    }

    public override void StartGame()
    {
        base.StartGame();
        LoadQuestion();
        // The listener is added each time StartGame runs, and the sound plays whichever word is
        // current when clicked.
        playButton.onClick.AddListener(() => 
        {
            soundPlayer.PlaySound(BundleData.GetWordAudio(word));
        });
    }

    public override void EndGame()
    {
        float score;
        float spendTime;
        if (answerIsCorrect)
        {
            // A right answer reports 90% of the answer time at full score; for example, gameOKTime
            // 4 gives 3.6. A wrong answer reports 110% of the maximum time with score 0.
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
        SetChineseText();
        soundPlayer.PlaySound(BundleData.GetWordAudio(word), ()=> 
        {
            // The time limit is set in the sound's callback, which passes it after the audio has
            // been played.
            gameTime = gameMaxTime = Director.gameScoreDataStruct.spendTime;
        });
    }

    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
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
            ShowWrongGroup(true);
        }
    }


    private void ShowWrongGroup(bool show)
    {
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

    void SetChineseText()
    {
        // Four random words are fetched. A random slot from 0 to 3 (Range with ints excludes the
        // upper bound) is then overwritten with the target word, so the loop expects at most four
        // cards.
        List<string> words = GetRandomWords(4,word);

        rightindex = Random.Range(0, 4);

        words[rightindex] = word;

        for (int i = 0; i < cardImage.Count; i++)
        {
            WordData.WordObj w = Data.FindMasterWord(words[i]);
            string c = "";
            if (w.c1 != "" && w.c1 != " ")
            {
                c =  w.c1.Replace(" ", "\u00A0");
            }
            if (w.c2 != "" && w.c2 != " ")
            {
                c += "\n" + w.c2.Replace(" ", "\u00A0");
            }
            if (w.c3 != "" && w.c3 != " ")
            {
                c += "\n" + w.c3.Replace(" ", "\u00A0");
            }
            cardImage[i].GetComponentInChildren<TextMeshProUGUI>().text = c.Trim();
            // Each card object is renamed after the word whose meanings it shows.
            cardImage[i].name = words[i];
            if (rightindex == i)
            {
                // Listeners are added, not replaced, each time this method fills the same cards.
                cardImage[i].GetComponent<Button>().onClick.AddListener(() => 
                {
                    gameTime = 0;
                    onCorrectAnswer();
                    SetImage(rightindex);
                });
            }
            else
            {
                cardImage[i].GetComponent<Button>().onClick.AddListener(() =>
                {
                    gameTime = 0;
                    onWrongAnswer();
                    SetImage(rightindex);
                });
            }
        }
    }

    /// <summary>
    /// It shows the CorrectImage child on the right card and the WrongImage child on every other
    /// card; each card needs children with those exact names.
    /// </summary>
    public void SetImage(int rightindex)
    {
        for (int i = 0; i < cardImage.Count; i++)
        {
            if(rightindex == i)
            {
                cardImage[i].transform.Find("CorrectImage").gameObject.SetActive(true);
            }
            else
            {
                cardImage[i].transform.Find("WrongImage").gameObject.SetActive(true);
            }
        }
    }
}
