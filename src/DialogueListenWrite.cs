/*
 * Runs a dictation exercise over a dialogue, one line at a time starting at Director.paragraphIdx.
 * The line's clip plays, its text is spread across the input fields of SetInputFields, and the
 * learner types the words. The first grading of a line writes its listening score, adds gold and
 * reports timing to Director.GameEvaluate; isOK keeps later gradings of that line from scoring.
 * onNextButtonClicked advances inputNum until the last line, and EndGame averages the per-line
 * scores.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogueListenWrite : GameModule {
    public Button playButton;

    public Text sentanswerText;
    public SetInputFields setInputFields;
    private Text answerText;

    private List<AudioClip> audioClips;

    public int inputNum;

    public SentenceItem sentenceItem;
    public List<SentenceItem> sentenceItemList;

    public GameObject hintObj;
    public DiaInputNavigator inputNavigator;

    private bool isOK;
    public Scrollbar scrollbar;
    public int runNum;
    public GameObject okButton;
    private int ipaLength;
    public override void Start() {
        base.Start();
        inputNum = Director.paragraphIdx;
        ShowWrongGroup(false);
        StartGame();
        gameTopBar.progressSlider.value = 1;
        gameTopBar.progressSlider.gameObject.SetActive(true);
    }

    public override void Update() {
        base.Update();
        // Enter is read on key release; it grades while the next button is hidden, and advances
        // once it is shown and seq is no longer playing.
        if(!nextButton.activeSelf) {
            if(Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)) {
                Debug.Log("按下OK");
                onOkButtonClicked();
            }
        } else {
            if(!seq.IsPlaying()) {
                if(Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)) {
                    Debug.Log("按下next");
                    onNextButtonClicked();
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl)) {
            // Either Control key replays the current line's clip, like the play button.
            soundPlayer.PlaySound(audioClips[inputNum]);
        }

        if (Input.GetKeyDown(KeyCode.Space)) {
            runNum++;
            // Space cycles focus through the input fields and wraps: with three fields, runNum 2
            // becomes 0.
            if(runNum >= setInputFields.onInputFields.Count) {
                runNum = 0;
            }
            setInputFields.onInputFields[runNum].ActivateInputField();
        }
    }

    public override void StartGame() {
        base.StartGame();
        LoadQuestion();
        playButton.onClick.AddListener(() => {
            soundPlayer.PlaySound(audioClips[inputNum]);
        });
        answerText = sentanswerText;
        gameTopBar.SetTitle("对话听力");
        setInputFields.gameObject.SetActive(true);
        // The line is trimmed and stripped of the backslash-p sequence, tabs and newlines before
        // it fills the fields; grading applies the same cleanup when it reveals the full line.
        setInputFields.SetTextAndInputFields(dialogue.lines[inputNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));
        sentenceItemList[inputNum].image.color = new Color(1, 0.7686275f, 0);
        isOK = false;
        inputNavigator._system = UnityEngine.EventSystems.EventSystem.current;
        setInputFields.onInputFields[0].ActivateInputField();
        runNum = 0;
        // The scrollbar follows progress from top to bottom: line index 2 of 8 gives 1 - 2/8 =
        // 0.75.
        scrollbar.value = 1 - (float) inputNum / dialogue.lines.Count;

        gameTopBar.teText.text = (inputNum + 1).ToString() + "/" + dialogue.lines.Count;
        gameTopBar.teText.gameObject.SetActive(true);
        InitTime();
    }

    public override void EndGame() {
        float sum = 0;
        // Only non-negative listening scores enter the sum, but the average divides by the full
        // count, so 100, -1 and 0 give 100 / 3 = 33.
        for(int i = 0; i < element.listListeningScore.Count; i++) {
            if(element.listListeningScore[i] >= 0) {
                sum += element.listListeningScore[i];
            }

            // Each line's total is the truncated mean of its three skill scores: (100 + 0 + 50) /
            // 3 = 50.
            element.listTotalScore[i] = (int)((element.listListeningScore[i] + element.listReadingScore[i] +
                                              element.listSpeakingScore[i]) / 3f);
        }

        element.listeningScore = (int)(sum / element.listListeningScore.Count);
        element.attemptListening++;
        Tools.SetTotalScore(element);
        Director.NextElement();
    }

    public override void LoadQuestion() {
        base.LoadQuestion();
        dialogue = Data.runData.dialogueDict[element.index];
        // Courses in the old list load clips through the older loader; every other course uses the
        // four-digit numbering of loadBBCEssayAudioList.
        if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion)) {
            audioClips = LoadAudioSources.loadBBCEssayAudioList(dialogue.id, 0, dialogue.lines.Count);
        } else {
            audioClips = LoadAudioSources.loadEssayAudioList(dialogue.id, 0, dialogue.lines.Count);
        }
        soundPlayer.PlaySound(audioClips[inputNum]);
        sentenceItemList = new List<SentenceItem>();
        for(int i = 0; i < dialogue.lines.Count; i++) {
            SentenceItem item = Instantiate(sentenceItem, sentenceItem.transform.parent);
            item.numText.text = (i + 1).ToString();
            // Lines before the starting one show speaker and full text, later ones only the
            // speaker, so a resumed session shows what was already done.
            if(i < inputNum) {
                item.sentenceText.text = dialogue.speakers[(int) dialogue.lines[i].s] + " : " + dialogue.lines[i].line;
            } else {
                item.sentenceText.text = dialogue.speakers[(int) dialogue.lines[i].s] + " : ";
            }
            item.numImage.SetActive(false);
            item.gameObject.SetActive(true);
            sentenceItemList.Add(item);
        }
    }

    public override void onOkButtonClicked() {
        base.onOkButtonClicked();
        bool isRight = true;
        foreach(InputField item in setInputFields.onInputFields) {
            // A field counts as right when its trimmed text equals its own GameObject name, so the
            // field names carry the expected words; every field is coloured red or green.
            if(item.gameObject.name != item.text.Trim()) {
                isRight = false;
                item.textComponent.color = new Color(1, 0, 0);
            } else {
                item.textComponent.color = new Color(0.1333333f, 1, 0.4705882f);
            }
        }

        var gameTime = 0f;
        var gameOKTime = 0f;

        if(isRight) {
            if (!isOK) {
                sentenceItemList[inputNum].SetItemText(dialogue.speakers[dialogue.lines[inputNum].s] + " : " + dialogue.lines[inputNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));
                element.listListeningScore[inputNum] = 100;
                Data.mastery.gold += 5;
                UpdateGold();
                onCorrectAnswer();
                gameOKTime = 100;
                // Reads the inherited gameOKTime, not the local, minus the clip length when
                // longer, times 0.9 over ipaLength: 12 with a 4-second clip and ipaLength 20 gives
                // 8 * 0.9 / 20 = 0.36.
                if (this.gameOKTime > audioClips[inputNum].length) {
                    gameTime = (this.gameOKTime - audioClips[inputNum].length) * 0.9f / ipaLength;
                } else {
                    gameTime = this.gameOKTime * 0.9f / ipaLength;
                }

            } else {
                // A right answer on a line already graded only shows the next button; no score or
                // gold is added again.
                ShowWrongGroup(true);
            }
        } else {
            if (!isOK) {
                hintObj.SetActive(true);
                // Invoke finds ShowHintImage by name and hides the hint 1.5 seconds later; the
                // full line is revealed even on a wrong answer.
                Invoke("ShowHintImage",1.5f);
                sentenceItemList[inputNum].SetItemText(dialogue.speakers[dialogue.lines[inputNum].s] + " : " + dialogue.lines[inputNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));
                element.listListeningScore[inputNum] = 0;
                onWrongAnswer();
                gameTime = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
                gameOKTime = 0f;
            } else {
                soundPlayer.PlaySystemSound(seWrong);
            }
        }

        if (!isOK) {
            Debug.Log("[更新时间]"+gameTime+"  "+gameOKTime);
            Director.GameEvaluate(gameTime, gameOKTime);
        }
        isOK = true;
    }

    private void ShowHintImage() {
        hintObj.SetActive(false);
    }

    private void InitTime() {
        float gameOKTime = 0f;
        // A local, separate from the inherited gameOKTime that onOkButtonClicked reads.
        gameOKTime += audioClips[inputNum].length;
        
        ipaLength = 0;
        foreach (var item in setInputFields.onInputFields) {
            ipaLength+=Tools.RemoveSentensSymbol(item.name).Length;
        }
        // The limit is clip length plus a per-character allowance: a 3-second clip, ipaLength 20
        // and spendTime 0.5 give 13.
        gameTime = gameMaxTime = gameOKTime + (ipaLength * Director.gameScoreDataStruct.spendTime);
    }

    public override void onTimeEnd() {
        base.onTimeEnd();
        onOkButtonClicked();
    }

    public override void onNextButtonClicked() {
        sentenceItemList[inputNum].image.color = Color.white;
        inputNum++;
        nextButton.SetActive(false);
        if(inputNum < dialogue.lines.Count) {
            Director.paragraphIdx = inputNum;
            ShowWrongGroup(false);
            answerText = sentanswerText;
            setInputFields.gameObject.SetActive(true);
            soundPlayer.Stop();
            soundPlayer.PlaySound(audioClips[inputNum]);
            // Clearing first keeps one listener per button, so a click plays the clip once instead
            // of once per line passed.
            playButton.onClick.RemoveAllListeners();
            playButton.onClick.AddListener(() => {
                soundPlayer.PlaySound(audioClips[inputNum]);
            });
            setInputFields.SetTextAndInputFields(dialogue.lines[inputNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));
            sentenceItemList[inputNum].image.color = new Color(1, 0.7686275f, 0);
            inputNavigator._system = UnityEngine.EventSystems.EventSystem.current;
            hintObj.SetActive(false);
            isOK = false;
            setInputFields.onInputFields[0].ActivateInputField();

            gameTopBar.teText.text = (inputNum + 1).ToString() + "/" + dialogue.lines.Count;
            scrollbar.value = 1 - (float) inputNum / dialogue.lines.Count;
           InitTime();
        } else {
            answerIsCorrect = false;
            base.onNextButtonClicked();
        }
    }

    public override void OnInputSelect(InputField inputField) {
        base.OnInputSelect(inputField);
        // Keeps runNum on the field selected by click or navigation so Space continues from there;
        // a field not in the list gives -1, which Space turns into 0.
        runNum = setInputFields.onInputFields.IndexOf(inputField);
    }

    public override void FlagDone() {
        base.FlagDone();
        if (answerIsCorrect) {
            onNextButtonClicked();
        }else {
            clearBlocker.SetActive(false);
        }
    }
    /// <summary>
    /// true raises the blocker and next button and hides the OK button; false does the reverse.
    /// </summary>
    private void ShowWrongGroup(bool show) {
        clearBlocker.SetActive(show);
        nextButton.SetActive(show);
        okButton.SetActive(!show);
    }
  
    public override void onPauseButtonClicked() {
        base.onPauseButtonClicked();
    }

    public override void onContinueButtonClicked() {
        base.onContinueButtonClicked();
    }

    public override void onCorrectAnswer() {
        base.onCorrectAnswer();
    }

    public override void onWrongAnswer() {
        base.onWrongAnswer();
    }

    public override void onResultsGot() {
        base.onResultsGot();
    }
}
