/*
 * Base behaviour for a game scene, with virtual methods that each game type can override. Start
 * builds the top bar, finds the AudioController, loads the answer sounds and registers the
 * instance as Director.game. A question is answered through onCorrectAnswer or onWrongAnswer,
 * which show the blocker, play a sound and slide a banner. The next button then calls EndGame,
 * which scores the answer through Director and advances, or shows the word pause menu in word
 * tasks after 15 words. Pausing and quitting change Time.timeScale around the saved prevTimeScale,
 * and quitting may save progress through WebTools before handing control to Director.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameModule : MonoBehaviour
{
    public Transform bannerCorrect;
    public Transform bannerWrong;
    public GameObject nextButton;
    public GameObject clearBlocker;
    public AudioClip seCorrect;
    public AudioClip seWrong;

    /// <summary>
    /// Set by onCorrectAnswer or onWrongAnswer and passed to Director.Evaluate in EndGame, so one
    /// of them has to run before EndGame.
    /// </summary>
    protected bool answerIsCorrect;
    public ElementData element;
    protected string word;
    public ParagraphData.ParagraphObj paragraph;
    public DialogueObj dialogue;
    protected GameTopBarCtrl gameTopBar;
    protected GameObject confirmDialog;
    protected AudioController soundPlayer;
    protected bool isPaused;
    protected bool inAnimation;
    protected List<int> numList;

    // 答完所有的单词
    protected bool isEnd;

    protected Sequence seq;

    /// <summary>
    /// Time scale saved on pause and restored on continue or on quit.
    /// </summary>
    internal float prevTimeScale = 1f;
    /// <summary>
    /// Countdown state used by Update: gameTime counts down toward 0, gameMaxTime is the full span
    /// for the slider, and gameOKTime is the time already used.
    /// </summary>
    public float gameMaxTime = 0f;
    public float gameTime = 0f;
    public float gameOKTime = 0f;
    // Start is called before the first frame update

    public virtual void Start()
    {
        // The top bar has to exist before UpdateGold, which writes into its gold text.
        CreateGameBar();
        UpdateGold();

        var soundGO = GameObject.Find(Constants.objGameController);
        soundPlayer = soundGO.GetComponent<AudioController>();
        soundPlayer.AudioSource.playOnAwake = false;
        soundPlayer.Stop();
        seCorrect = Resources.Load<AudioClip>(Constants.pathAudioRes + "AnswerCorrect");
        seWrong = Resources.Load<AudioClip>(Constants.pathAudioRes + "AnswerWrong");

        Director.game = this;
        isEnd = false;
    }

    public virtual void StartGame()
    {
        isPaused = false;
        // Hides clearBlocker, which the answer handlers show.
        clearBlocker.SetActive(false);
    }

    /// <summary>
    /// 按顺序一个一个地加载要学习的单词、句子或者对话
    /// </summary>
    public virtual void LoadQuestion()
    {
        element = Director.element;

        if (element.type == Constants.TaskType.Word)
        {
            // The answer card count is the remaining elements plus the words in the mistake list.
            gameTopBar.InitCard(Data.runTaskData.elementList.Count + Director.wordMistakeList.Count, Director.GetHighWordCount(), Director.GetNoWordCount(), Director.wordMistakeList.Count);
        }
    }

    #region Game Buttons Callback

    public virtual void onPauseButtonClicked()
    {
        isPaused = true;
        // The current scale is saved rather than assumed to be 1, so onContinueButtonClicked and
        // ConfirmSwitch restore whatever was in effect.
        prevTimeScale = Time.timeScale;
        Time.timeScale = 0;
        gameTopBar.ShowPauseMenu(true);
    }

    public virtual void onContinueButtonClicked()
    {
        isPaused = false;
        Time.timeScale = prevTimeScale;
        gameTopBar.ShowPauseMenu(false);
    }

    // 点击当前页面Ok按钮 搞定按钮 
    public virtual void onOkButtonClicked()
    {
        // Setting gameTime to 0 stops the countdown in Update without calling onTimeEnd.
        gameTime = 0;
    }

    public virtual void onNextButtonClicked()
    {
        EndGame();
    }

    public virtual void onCorrectAnswer()
    {
        clearBlocker.SetActive(true);
        answerIsCorrect = true;
        soundPlayer.PlaySystemSound(seCorrect);
        FlagEnterExit(bannerCorrect);

        if (element.type == Constants.TaskType.Word)
        {
            // Each answered word index is added to wordNumDic once with the value 0; a repeated
            // answer leaves the existing entry as it is.
            if (!Director.wordNumDic.ContainsKey(element.index))
            {
                Director.wordNumDic.Add(element.index, 0);
            }
        }
    }

    public virtual void onWrongAnswer()
    {
        clearBlocker.SetActive(true);
        answerIsCorrect = false;
        soundPlayer.PlaySystemSound(seWrong);
        FlagEnterExit(bannerWrong);
        if (element.type == Constants.TaskType.Word)
        {
            if (!Director.wordNumDic.ContainsKey(element.index))
            {
                Director.wordNumDic.Add(element.index, 0);
            }
        }
    }

    public virtual void FlagDone()
    {
    }

    /// <summary>
    /// 结束当前游戏
    /// </summary>
    public virtual void EndGame()
    {
        // Evaluate reads answerIsCorrect, so an answer handler has to run before this.
        Director.Evaluate(answerIsCorrect, false);
        UpdateGold();
        if (element.type == Constants.TaskType.Word)
        {
            // From 15 words on, the game waits on the word pause menu: its Yes button quits
            // through ConfirmSwitch, and its No button resets the counter and continues.
            if (Director.gameAllWordIdx >= 15)
            {
                gameTopBar.wordPauseMenu.SetActive(true);
            }
            else
            {
                Director.NextElement();
            }
        }
        else
        {
            Director.NextElement();
        }
    }

    public void onQuitButtonClicked()
    {
        ConfirmDialog("确认退出吗？", onConfirmYesClicked, onConfirmNoClicked);
    }

    void onConfirmYesClicked()
    {
        confirmDialog.SetActive(false);
        ConfirmSwitch();

        // For non-word tasks, the gold held by Director is copied into Data.mastery after the quit
        // has been started.
        if (element.type != Constants.TaskType.Word)
        {
            if (Data.mastery.gold != Director.gold)
            {
                Data.mastery.gold = Director.gold;
            }
        }
    }

    void onConfirmNoClicked()
    {
        confirmDialog.SetActive(false);
    }

    void ConfirmSwitch()
    {
        // Clears the current task and undoes any pause before leaving.
        Data.task = null;

        isPaused = false;
        Time.timeScale = prevTimeScale;

        // The GER version and examination-mistake review leave through ExplainQuit, which
        // subclasses implement. Grammar leaves through Director directly, and every other case
        // goes through QuitGame, which may save progress first.
        if (Data.courseObj.chosenversion == "GER" || Director.inExaminationMistakes)
        {
            ExplainQuit();
            return;
        }

        if (Director.inGrammar)
        {
            Director.QuitGame();
        }
        else
        {
            QuitGame();
        }
    }

    public void QuitGame()
    {
        // 　 听说游戏部分分多趟听说时保存每次访问
        Time.timeScale = 1;

        // Word tasks stop through Director.StopRun. Other tasks may save progress first, and in
        // that case they reach Director.QuitGame from the save callbacks.
        if (element.type != Constants.TaskType.Word)
        {
            if (Director.gameType != GameType.Reading)
            {
                // A speak-listen save is made only when the SpeakListenTimesManager index is above
                // 0. The book name joins course id, chosen version and chosen grade with
                // underscores, and mastery is written as paragraphIdx/total, e.g. 4/12.
                if (Singleton<SpeakListenTimesManager>.Instance.idx > 0)
                {
                    var bookName = Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade;
                    int reCord = Tools.GetElementIdxScore(element, Director.gameType, Director.paragraphStartIdx, Director.paragraphIdx);
                    string mastery = Director.paragraphIdx + "/" + element.listReadingScore.Count;

                    StartCoroutine(WebTools.SaveSpeakListenTimes(Tools.GetBookModuleId(Director.gameType, element.type, bookName),
                                                                    bookName, Data.currentUnit.ToString(),
                                                                    reCord, mastery,
                                                                    Singleton<SpeakListenTimesManager>.Instance.idx,
                                                                    (int)Math.Round(Singleton<SpeakListenTimesManager>.Instance.time, 0), (B) =>
                                                                    {
                                                                        // A game plan is saved only if at least one
                                                                        // paragraph was passed since paragraphStartIdx and
                                                                        // the book name doesn't contain BBC. Its duration in
                                                                        // seconds is built from the Minutes and Seconds
                                                                        // parts of the time since prc_date.
                                                                        if ((Director.paragraphIdx - Director.paragraphStartIdx) > 0 && !bookName.Contains("BBC"))
                                                                        {
                                                                            TimeSpan end_time = (DateTime.Now - Tools.GetDateTime(Data.taskScoreObj.prc_date.ToString()));
                                                                            StartCoroutine(WebTools.SaveGamePlan(Director.element, SceneManager.GetActiveScene().name, (int)(end_time.Minutes * 60 + end_time.Seconds), (b) =>
                                                                            {
                                                                                Director.QuitGame();
                                                                            }));
                                                                        }
                                                                        else
                                                                        {
                                                                            Director.QuitGame();
                                                                        }
                                                                    }));
                }
                else
                {
                    Director.QuitGame();
                }
            }
            else
            {
                // Reading skips the speak-listen save and saves a game plan only when paragraphs
                // were passed.
                if ((Director.paragraphIdx - Director.paragraphStartIdx) > 0)
                {
                    TimeSpan end_time = (DateTime.Now - Tools.GetDateTime(Data.taskScoreObj.prc_date.ToString()));
                    StartCoroutine(WebTools.SaveGamePlan(Director.element, SceneManager.GetActiveScene().name, (int)(end_time.Minutes * 60 + end_time.Seconds), (b) =>
                    {
                        Director.QuitGame();
                    }));
                }
                else
                {
                    Director.QuitGame();
                }

            }
        }
        else
        {
            Director.StopRun();
        }
    }

    public virtual void Update()
    {
        // Time.deltaTime is scaled, so the countdown also halts while Time.timeScale is 0.
        // Example: gameMaxTime 20 and gameTime 5 give a slider value of 0.25 and gameOKTime 15.
        if (!isPaused && gameTime > 0 && gameTopBar != null)
        {
            gameTime -= Time.deltaTime;
            gameTopBar.progressSlider.value = gameTime / gameMaxTime;
            gameOKTime = gameMaxTime - gameTime;
            if (gameTopBar.progressSlider.value <= 0)
            {
                // gameTime is set to 0 so the condition above fails on later frames, and onTimeEnd
                // runs once.
                gameTime = 0;
                gameTopBar.progressSlider.value = 0;
                //当时间结束时调用
                onTimeEnd();
            }
        }
    }

    /// <summary>
    /// 更新显示的计时
    /// </summary>
    protected void UpdateTime()
    {
        if (gameTopBar.timerText)
        {
            // Rounding in ToString("00") can turn a remainder such as 59.6 into "60". That case is
            // shown as the next whole minute with 00 seconds, so 119.6 reads 2:00 rather than
            // 1:60.
            var min = Mathf.Floor(Data.runData.totalTime / 60f);
            var sec = (Data.runData.totalTime % 60).ToString("00");
            if (sec == "60")
            {
                min = Mathf.Ceil(Data.runData.totalTime / 60f);
                sec = "00";
            }
            var minute = min.ToString();
            gameTopBar.timerText.text = minute + ":" + sec;
        }
    }

    /// <summary>
    /// 更新显示的金币
    /// </summary>
    protected void UpdateGold()
    {
        gameTopBar.goldText.text = Data.mastery.gold.ToString();
    }

    protected void FlagEnterExit(Transform pTransform)
    {
        if (!inAnimation)
        {
            // The banner slides to world x -960 in 0.5 s, stays 1 s, and leaves to x -1560 in 0.5
            // s. After another 0.5 s FlagDone is called, about 2.5 s in all.
            seq = DOTween.Sequence();
            seq.Append(pTransform.DOMoveX(-960f, .5f));
            seq.AppendInterval(1f);
            seq.Append(pTransform.DOMoveX(-1560f, .5f));
            seq.AppendInterval(.5f);
            seq.Play().OnComplete(FlagDone);
        }
    }

    /// <summary>
    /// 创建游戏条
    /// </summary>
    private void CreateGameBar()
    {
        // Created only once per instance. The bar is parented to the object named Canvas and set
        // as last sibling so it draws on top, and Init wires its buttons to this module.
        if (gameTopBar == null)
        {
            GameObject canvasGO = GameObject.Find("Canvas");
            string gameBarPath = Constants.pathPrefabRes + "GameTopBar";
            gameTopBar = Instantiate(Resources.Load<GameTopBarCtrl>(gameBarPath));
            gameTopBar.gameObject.transform.SetParent(canvasGO.transform, false);
            gameTopBar.gameObject.transform.SetAsLastSibling();
            gameTopBar.Init();
        }
    }

    private void ConfirmDialog(string pMessage, UnityAction onConfirmYesClicked, UnityAction onConfirmNoClicked, bool cancelEnabled = true)
    {
        // The dialog is instantiated on first use and reused afterwards.
        if (confirmDialog == null)
        {
            GameObject canvasGO = GameObject.Find("Canvas");
            string confirmPath = Constants.pathPrefabRes + "ConfirmGroup";
            confirmDialog = Instantiate(Resources.Load<GameObject>(confirmPath));
            confirmDialog.gameObject.transform.SetParent(canvasGO.transform, false);
            confirmDialog.gameObject.transform.SetAsLastSibling();
        }
        confirmDialog.gameObject.SetActive(true);
        confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text = pMessage;
        var noButton = confirmDialog.transform.Find("ConfirmDialog/NoButton").gameObject;
        // cancelEnabled hides the No button for dialogs that only offer Yes.
        noButton.SetActive(cancelEnabled);
        // Old listeners are removed before new ones are added, so callbacks from an earlier call
        // don't also fire.
        noButton.GetComponent<Button>().onClick.RemoveAllListeners();
        noButton.GetComponent<Button>().onClick.AddListener(onConfirmNoClicked);
        confirmDialog.transform.Find("ConfirmDialog/YesButton").GetComponent<Button>().onClick.RemoveAllListeners();
        confirmDialog.transform.Find("ConfirmDialog/YesButton").GetComponent<Button>().onClick.AddListener(onConfirmYesClicked);
    }

    /// <summary>
    /// 从当前单词列表中随机挑选几个单词，或者直接从字典中挑选。
    /// </summary>
    /// <param name="pWordTotal"></param>
    protected List<string> GetRandomWords(int pWordTotal, string pCorrectAnswer = "")
    {
        Dictionary<int, string> dic = GetRandomList(Data.runData.wordList);
        // The requested count is capped at the number of available words, and entries equal to
        // pCorrectAnswer are not added.
        if (pWordTotal > dic.Count)
        {
            pWordTotal = dic.Count;
        }
        List<string> words = new List<string>();
        for (int i = 0; i < pWordTotal; i++)
        {
            foreach (var e in dic)
            {
                if (e.Value != pCorrectAnswer)
                {
                    words.Add(e.Value);
                }
            }
        }
        return words;
    }

    public virtual void onResultsGot()
    {

    }

    /// <summary>
    /// 从所有句子中挑选一些地址以便玩家点击，并在点击时读该地址处的句子
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public List<string> SetParagraphSentencesIdx(List<string> list)
    {
        var idx = Director.paragraphIdx;
        List<string> idx_list = new List<string>();
        // With fewer than 3 items the whole list is returned. Otherwise the item at paragraphIdx
        // comes first, followed by 2 random items from other indices. For example, 5 items and
        // paragraphIdx 2 give list[2] plus two picks from indices 0, 1, 3 and 4. paragraphIdx has
        // to be a valid index into the list.
        if (list.Count < 3)
        {
            idx_list.AddRange(list);
        }
        else
        {
            idx_list.Add(list[idx]);
            int k = 0;
            while (k < 2)
            {
                // Draws repeat until an index other than paragraphIdx comes up.
                var temp = UnityEngine.Random.Range(0, list.Count);
                if (temp != idx)
                {
                    idx_list.Add(list[temp]);
                    k++;
                }
            }
        }
        return idx_list;
    }

    #endregion

    /// <summary>
    /// 超链接开始回调
    /// </summary>
    public virtual void Callback()
    {
    }
    /// <summary>
    /// 超链接被点击
    /// </summary>
    /// <param name="pId"></param>
    /// <param name="pLink"></param>
    /// <param name="pVector3"></param>
    public virtual void onTextClicked(string pId, string pLink, Vector3 pVector3)
    {
    }

    /// <summary>
    /// 光标放置到 Input 上
    /// </summary>
    /// <param name="inputField"></param>
    public virtual void OnInputSelect(InputField inputField)
    {
    }

    public virtual void OnInputSelect(TMP_InputField inputField)
    {
    }

    // 问题解析界面返回时
    public virtual void ExplainQuit()
    {
    }

    // 当时间结束时调用
    public virtual void onTimeEnd()
    {

    }

    #region 确认暂停
    public void onWordPaseYesButtonClicked()
    {
        ConfirmSwitch();
    }

    public void onWordPaseNoButtonClicked()
    {
        // Resets the 15-word counter checked in EndGame and moves on to the next element.
        Director.gameAllWordIdx = 0;
        Director.NextElement();
    }
    #endregion
}
