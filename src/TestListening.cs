/*
 * Runs one sentence of a paragraph listening exercise: plays the clip for Director.paragraphIdx
 * and shows the sentence with random blanks through SetInputFields. The time limit is the clip
 * length plus a per-letter allowance for the blanked words. OK compares each blank with its
 * expected word, scores only the first submission, and reveals the sentence in the list. EndGame
 * moves on to the next element and runs the paragraph evaluation after the last sentence.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestListening : GameModule
{
    public Button playButton;
    public bool isOK;
    public SetInputFields setInputFields;
    private List<AudioClip> audioClips;
    public int inputNum;
    public SentenceItem sentenceItem;
    public List<SentenceItem> sentenceItemList;
    public GameObject hintObj;
    public Scrollbar scrollbar;
    public GameObject okButton;
    public override void Start()
    {
        base.Start();
        gameTopBar.progressSlider.value = 1.0f;
        gameTopBar.progressSlider.gameObject.SetActive(true);
        ShowWrongGroup(false);
        StartGame();
        isOK = false;
    }
    /// <summary>
    /// Index into onInputFields of the focused blank; Space and OnInputSelect keep it current.
    /// </summary>
    private int runNum;
    public override void Update()
    {
        base.Update();
        // While the next button is hidden, Enter submits. Once it is shown, Enter advances, but
        // only when the seq tween is not playing.
        if (!nextButton.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                onOkButtonClicked();
            }
        }
        else if (!seq.IsPlaying())
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                onNextButtonClicked();
            }
        }
        // Either Ctrl key replays the current sentence's clip.
        if(Input.GetKeyDown(KeyCode.LeftControl)|| Input.GetKeyDown(KeyCode.RightControl))
        {
            soundPlayer.PlaySound(audioClips[Director.paragraphIdx]);
        }
        // Space moves focus to the next blank and wraps to the first after the last.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            runNum++;
            if(runNum >= setInputFields.onInputFields.Count)
            {
                runNum = 0;
            }
            setInputFields.onInputFields[runNum].ActivateInputField();
        }
    }

    public override void StartGame()
    {
        // inputNum is copied before base.StartGame so the timer and scrollbar use the sentence
        // index in effect at start.
        inputNum = Director.paragraphIdx;
        base.StartGame();
        LoadQuestion();
        playButton.onClick.AddListener(() => {
            soundPlayer.PlaySound(audioClips[Director.paragraphIdx]);
        });
        gameTopBar.SetTitle("文章听力");
        setInputFields.gameObject.SetActive(true);
        // Removing "\p", tabs and newlines leaves words split only by spaces, which
        // SetTextAndInputFields splits on.
        setInputFields.SetTextAndInputFields(paragraph.sentences[Director.paragraphIdx].Trim().Replace("\\p","").Replace("\t","").Replace("\n", ""));
        gameTopBar.teText.text = (inputNum+1).ToString()+"/"+paragraph.sentences.Count;
        gameTopBar.teText.gameObject.SetActive(true);
        // Focus starts on the first blank, so the sentence must yield at least one blank.
        setInputFields.onInputFields[0].ActivateInputField();
        runNum = 0;
        Debug.Log(element.type);
        InitTime();
    }
    int ipaLength = 0;
    /// <summary>
    /// Max time is the clip length plus the letters in all blanks times spendTime. For a 4 s clip,
    /// 9 letters and a spendTime of 0.5, that is 4 + 4.5 = 8.5 s.
    /// </summary>
    private void InitTime()
    {
        float audioTime = 0;
        audioTime += audioClips[inputNum].length;
        ipaLength = 0;
        foreach (var item in setInputFields.onInputFields)
        {
            ipaLength += Tools.RemoveSentensSymbol(item.name).Length;
        }
        gameMaxTime = audioTime + ipaLength * Director.gameScoreDataStruct.spendTime; ;
        gameTime = gameMaxTime;
    }
    public override void onTimeEnd()
    {
        base.onTimeEnd();
        // Running out of time submits whatever has been typed.
        onOkButtonClicked();
    }
    /// <summary>
    /// Evaluation runs only when this is the paragraph's last sentence; every sentence then moves
    /// to the next element.
    /// </summary>
    public override void EndGame()
    {
        //异步，要知道最后一题
        if (Director.paragraphIdx == paragraph.sentences.Count-1)
        {
            Director.Evaluate(answerIsCorrect, true);
        }
        Director.NextElement();
    }

    public override void LoadQuestion()
    {
        base.LoadQuestion();
        paragraph = Data.runData.paragraphDict[element.index];
        // Courses outside oldCouresrList use four-digit clip ids, and the rest use two-digit ids.
        // A list is loaded for the whole paragraph and indexed by sentence.
        if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
        {
            audioClips = LoadAudioSources.loadBBCEssayAudioList(paragraph.id, 0, paragraph.sentences.Count);
        }
        else
        {
            audioClips = LoadAudioSources.loadEssayAudioList(paragraph.id, 0, paragraph.sentences.Count);
        }
        soundPlayer.PlaySound(audioClips[Director.paragraphIdx]);

        sentenceItemList = new List<SentenceItem>();
        // One list row per sentence; only sentences before the current one show their text.
        for (int i = 0; i < paragraph.sentences.Count; i++)
        {
            var item = Instantiate(sentenceItem, sentenceItem.transform.parent);
            item.numText.text = (i + 1).ToString();
            item.numImage.SetActive(false);
            item.gameObject.SetActive(true);
            sentenceItemList.Add(item);
            if (i < Director.paragraphIdx)
            {
                item.sentenceText.text = paragraph.sentences[i].Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", "");
            }
        }
        sentenceItemList[Director.paragraphIdx].numImage.SetActive(false);
        // Delayed so the new rows are laid out before the scroll position is set.
        Invoke("SetScrollbarValue", 0.2f);
    }

    private void SetScrollbarValue()
    {
        // Scrolls from the top by progress: sentence 2 of 8 gives 1 - 0.25 = 0.75.
        scrollbar.value = 1 - ((float)inputNum / (float)paragraph.sentences.Count);
    }

    /// <summary>
    /// Blanks are marked red or green on every press, but isOK lets only the first press score.
    /// After that, a correct retry shows the next button and a wrong one just plays a sound.
    /// </summary>
    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
        bool flag = true;
        foreach (var item in setInputFields.onInputFields)
        {
            if (item.gameObject.name != item.text.Trim())
            {
                flag = false;
                item.textComponent.color = new Color(1, 0, 0);
            }
            else
            {

                item.textComponent.color = new Color(34F/255F, 255F/255F, 120F/255F);
            }
        }
        float time = 0;
        float pom = 0;
        if (flag)
        {
            if (!isOK)
            {
                sentenceItemList[Director.paragraphIdx].SetItemText(paragraph.sentences[Director.paragraphIdx].Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""), () => { });
                element.listListeningScore[Director.paragraphIdx] = 100;
                Data.mastery.gold += 5;
                UpdateGold();
                onCorrectAnswer();
                pom = 100;

                // Seconds per letter, derived from answer time. With gameOKTime 10, a 4 s clip and
                // 12 letters: (10 - 4) * 0.9 / 12 = 0.45.
                if (gameOKTime > audioClips[inputNum].length)
                {
                    //当输入时间大于听力时间时，更新时间为输入时间减听力时间
                    time = (gameOKTime - audioClips[inputNum].length) * 0.9f / ipaLength;
                }
                else
                {
                    //当输入时间小于听力时间时，时间为听力时间
                    time = gameOKTime * 0.9f / ipaLength;
                }

                

            }
            else
            {
                ShowWrongGroup(true);
            }
        }
        else
        {
            if (!isOK)
            {
                hintObj.SetActive(true);
                Invoke("ShowHintImage", 1.5f);
                sentenceItemList[Director.paragraphIdx].SetItemText(paragraph.sentences[Director.paragraphIdx].Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""), () => { });
                element.listListeningScore[Director.paragraphIdx] = 0;

                onWrongAnswer();

                // A wrong answer reports 1.1 times the game's max time with score 0.
                time = (Director.gameScoreDataStruct.gameMaxTime * 1.1f);
                pom = 0;
            }
            else
            {
                soundPlayer.PlaySystemSound(seWrong);
            }
        }
        if (!isOK)
        {
            Debug.Log("[更新时间]" + time + "  " + pom);
            Director.GameEvaluate(time, pom);
        }
        // Set after the first submission, so later presses skip scoring and gold.
        isOK = true;
    }
    public override void onNextButtonClicked()
    {
        answerIsCorrect = false;
        base.onNextButtonClicked();
    }
    private void ShowHintImage()
    {
        hintObj.SetActive(false);
    }
    public override void OnInputSelect(InputField inputField)
    {
        base.OnInputSelect(inputField);
        // Syncs runNum with a clicked blank so the next Space continues from it.
        runNum = setInputFields.onInputFields.IndexOf(inputField);
    }
    /// <summary>
    /// After the feedback ends, a correct answer ends the game; otherwise the blocker is lifted for
    /// another try.
    /// </summary>
    public override void FlagDone()
    {
        base.FlagDone();
        if (answerIsCorrect)
        {
            EndGame();
        }
        else
        {
            clearBlocker.SetActive(false);
        }
    }
    /// <summary>
    /// Shows the blocker and next button while hiding OK, or the other way round.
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
}
