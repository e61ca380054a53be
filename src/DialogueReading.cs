/*
 * Runs a word-ordering exercise over a dialogue. For the line at runNum, its words become tiles in
 * verticalPanel, and the learner taps them in order into topVertical. Earlier lines show as
 * finished bubbles, and the current bubble shows only the speaker until graded. The first grading
 * of a line writes its reading score and reports to Director.GameEvaluate. onNextButtonClicked
 * then advances until the last line. While isPlay is set, Update ignores the keyboard.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogueReading : GameModule {
    public SentencePrefab_RedingGame sentencePrefab;
    public Button playButton;

    private SentencePrefab_RedingGame sentencePrefab_RedingGame;
    public List<GameObject> gameObjects;
    private int runNum;

    public List<string> wordList;
    public GameObject playImage;
    public bool isok;
    public bool isPlay;
    public Scrollbar scrollbar;
    public VerticalPanel verticalPanel;
    public TopVerticalPanel topVertical;
    public Transform parent;
    private Dictionary<int, string> lineDic;
    public override void Start() {
        base.Start();
        gameTopBar.SetTitle("对话阅读");
        runNum = Director.paragraphIdx;
        gameTopBar.progressSlider.value = 1;
        gameTopBar.progressSlider.gameObject.SetActive(true);
        // gameTime starts at -1; in this file only ImageCallback sets a real limit.
        gameTime = -1;
        StartGame();
        isok = false;
        isPlay = false;
        gameTopBar.teText.gameObject.SetActive(true);
    }

    public override void Update() {
        base.Update();
        if(!isPlay) {
            // Enter grades while the next button is hidden, and advances once it is shown and seq
            // is no longer playing.
            if(!nextButton.active) {
                if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
                    onOkButtonClicked();
                }
            } else {
                if(!seq.IsPlaying()) {
                    if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
                        onNextButtonClicked();
                    }
                }
            }

            if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl)) {
                isPlay = true;
                isPaused = true;
                playImage.SetActive(true);
            }
        }
    }

    public override void StartGame() {
        playButton.onClick.AddListener(() => {
            isPlay = true;
            playImage.SetActive(true);
            isPaused = true;
        });
        base.StartGame();
        LoadQuestion();
    }

    public override void EndGame() {
        float sum = 0;
        for (int i = 0; i < element.listReadingScore.Count; i++) {
            // Only non-negative reading scores are summed and get their line total recomputed, but
            // the average divides by the full count: 100, -1 and 0 give 33.
            if (element.listReadingScore[i] >= 0) {
                sum += element.listReadingScore[i];
                element.listTotalScore[i] = (int)((element.listListeningScore[i] + element.listReadingScore[i] +
                                                  element.listSpeakingScore[i]) / 3f);
            }
        }

        element.readingScore = (int)(sum / element.listReadingScore.Count);
        element.attemptReading++;
        Tools.SetTotalScore(element);
        Director.NextElement();
    }

    public override void LoadQuestion() {
        base.LoadQuestion();
        dialogue = Data.runData.dialogueDict[element.index];
        // Rebuilds bubbles for already finished lines, with full text, before Init makes the
        // current line's bubble.
        if (runNum > 0) {
            for (int i = 0; i < runNum; i++) {
                sentencePrefab_RedingGame = Instantiate(sentencePrefab, sentencePrefab.transform.parent);
                sentencePrefab_RedingGame.gameObject.SetActive(true);
                sentencePrefab_RedingGame.Init(dialogue.speakers[(int) dialogue.lines[i].s]);
                sentencePrefab_RedingGame.SetText(dialogue.lines[i].line);
            }
        }
        Init();
    }

    private void Init() {

        sentencePrefab_RedingGame = Instantiate(sentencePrefab, sentencePrefab.transform.parent);
        sentencePrefab_RedingGame.gameObject.SetActive(true);
        sentencePrefab_RedingGame.Init(dialogue.speakers[(int) dialogue.lines[runNum].s]);
        if (wordList == null) {
            wordList = new List<string>();
        }
        wordList.Clear();
        // Words split on single spaces keep punctuation attached, so "donuts." is one tile; the
        // order of wordList is the answer key.
        var lines = dialogue.lines[runNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", "").Split(' ');
        foreach (var item in lines) {
            wordList.Add(item);
        }
        lineDic = GetRandomList(wordList);
        InitWord();

        isok = false;
        playImage.SetActive(true);
        clearBlocker.SetActive(false);
        ScrollViewNevigation.Get.Nevigate(sentencePrefab_RedingGame.GetComponent<RectTransform>());
        gameTopBar.teText.text = (runNum + 1) + "/" + dialogue.lines.Count;
    }

    public void InitWord() {
        verticalPanel.Init();
        // Init(true) also destroys tiles already chosen, so every call starts with all words back
        // in the bottom panel.
        topVertical.Init(true);
        foreach (var item in lineDic) {
            WordItem_ReadingGame wordItem = Instantiate(verticalPanel.wordItem, parent);
            wordItem.gameObject.SetActive(true);
            wordItem.Init(item.Key, item.Value);
            // A tile joins verticalPanel only after its layout update has run, so its width is
            // known when placed.
            StartCoroutine(Tools.UpdateLayout(wordItem.GetComponent<RectTransform>(), () => {
                verticalPanel.AddWordItem(wordItem);
            }));
            wordItem.button.onClick.AddListener(() => {
                if (wordItem.wordItemObj.isTop) {
                    topVertical.DeleteWordItem(wordItem.wordItemObj);
                }
                else {
                    topVertical.AddWordItem(wordItem.wordItemObj);
                    // Choosing the last word grades at once, when the top panel holds as many
                    // tiles as wordList.
                    if (topVertical.wordItemList.Count >= wordList.Count) {
                        onOkButtonClicked();
                    }
                }
                wordItem.wordItemObj.isTop = !wordItem.wordItemObj.isTop;
            });
        }
    }

    public override void onTimeEnd() {
        base.onTimeEnd();
        onOkButtonClicked();
    }

    public override void onOkButtonClicked() {
        base.onOkButtonClicked();
        bool isRight = true;

        if(topVertical.wordItemList.Count != wordList.Count) {
            isRight = false;
        } else {
            // Compares strings by position, so identical words may be picked in either order.
            for(int i = 0; i < wordList.Count; i++) {
                if(!wordList[i].Equals(topVertical.wordItemList[i].word)) {
                    isRight = false;
                }
            }
        }

        var gameTime = 0f;
        var gameOKTime = 0f;
        if(isRight) {
            if(!isok) {
                element.listReadingScore[runNum] = 100;
                Data.mastery.gold += 5;
                UpdateGold();
                onCorrectAnswer();
                // The inherited gameOKTime times 0.9 over the word count: 10 with 5 words gives
                // 1.8.
                gameTime = this.gameOKTime * 0.9f / wordList.Count;
                gameOKTime = 100;
            } else {
                ShowWrongGroup(true);
            }
          
        } else {
            if (!isok) {
                element.listReadingScore[runNum] = 0;
                onWrongAnswer();
                gameTime = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
                gameOKTime = 0f;
            } else {
                soundPlayer.PlaySystemSound(seWrong);
            }

            // Every wrong grading, first or later, rebuilds the tiles so the line starts over.
            InitWord();
        }

        if (!isok) {    //Lần 2 trở lên bấm ok sẽ không ảnh hưởng tới total score
            // The full line is revealed on the first grading, right or wrong.
            sentencePrefab_RedingGame.SetText(dialogue.lines[runNum].line);
            ScrollViewNevigation.Get.Nevigate(sentencePrefab_RedingGame.GetComponent<RectTransform>());
            Debug.Log("[更新时间]"+gameTime+"  "+gameOKTime);
            Director.GameEvaluate(gameTime, gameOKTime);
        }
        isok = true;
    }

    public override void onNextButtonClicked() {
        runNum++;
        if(runNum < dialogue.lines.Count) {
            Director.paragraphIdx = runNum;
            for(int i = 0; i < gameObjects.Count; i++) {
                Destroy(gameObjects[i]);
            }
            gameObjects.Clear();
            Init();
            nextButton.SetActive(false);
            isok = false;
            // Invoke calls Refresh by name one second later.
            Invoke("Refresh", 1);
        } else {
            answerIsCorrect = false;
            base.onNextButtonClicked();
        }
    }

    /// <summary>
    /// Unlike the listening game, the OK button is left alone; only the blocker and next button
    /// toggle.
    /// </summary>
    private void ShowWrongGroup(bool show) {
        clearBlocker.SetActive(show);
        nextButton.SetActive(show);
    }

    public override void FlagDone() {
        base.FlagDone();
        if (answerIsCorrect) {
            onNextButtonClicked();
        }else {
            clearBlocker.SetActive(false);
        }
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

    public void ImageCallback() {
        if(!isPaused) {
            // While isPaused is set the limit is kept; otherwise it becomes words times spendTime,
            // e.g. 8 words at 1.5 give 12. isPaused is cleared either way.
            gameTime = gameMaxTime = wordList.Count * Director.gameScoreDataStruct.spendTime;
        }

        isPaused = false;
    }
}
