/*
 * Drives a pronunciation-practice panel: it plays model audio, records the learner through Chivox
 * with a computed maximum length, replays recordings, and shows the returned scores. A start
 * handler checks for a microphone, swaps recordButton for stopButton and starts a PieChart
 * countdown through RecordTools.SetTime, whose end calls onStopButtonClicked. Stopping shows the
 * wait cover until a return handler hides it; onReturnValueReceived also stores the word score and
 * redraws the score text and phoneme bars. The isClick flag is one busy lock shared by model
 * playback, recording and replay. LoadWord must set Chivox.SentText first, because the word
 * record, model and result paths all read it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;
using TMPro;
using CP.ProChart;
using Newtonsoft.Json;
using static WordBankData;
using UnityEngine.Networking;
using SuperScrollView;

namespace AILayer
{
    /// <summary>
    /// Most handlers are virtual, so a subclass can replace any start, stop or return step while
    /// keeping the shared flags.
    /// </summary>
    public class VoiceModule : MonoBehaviour
    {
        /// <summary>
        /// Passed to CoreEngine.Get.SetIpaBar as the container in scenes other than BasicWord and
        /// BasicWord3.
        /// </summary>
        public GameObject content;
        /// <summary>
        /// 单词分数柱形展示
        /// </summary>
        public BarChart wordBar;
        /// <summary>
        /// 单词分数
        /// </summary>
        public TextMeshProUGUI wordScoreText;
        /// <summary>
        /// 单词遍数
        /// </summary>
        public TextMeshProUGUI wordSpokenText;
        /// <summary>
        /// 音标的预制
        /// </summary>
        public GameObject iPAPanel;

        /// <summary>
        /// Paired with stopButton: each record start hides this and shows stopButton, and
        /// onStopButtonClicked swaps them back.
        /// </summary>
        public GameObject recordButton;

        /// <summary>
        /// 点击开始录音后的对勾按钮
        /// </summary>
        public GameObject stopButton;

        /// <summary>
        /// 展示标准音频的按钮
        /// </summary>
        public GameObject modelButton;
        /// <summary>
        /// 展示标准音频停止的按钮
        /// </summary>
        public GameObject modelStopButton;

        /// <summary>
        /// 显示自己录音按钮
        /// </summary>
        public GameObject replayButton;
        /// <summary>
        /// 停止自己的录音展示按钮
        /// </summary>
        public GameObject replayStopButton;

        /// <summary>
        /// Gates OnSelectClicked; while false, a selected symbol is not written to
        /// Tools.loadedFilename.
        /// </summary>
        public bool ipaAvailable = false;

        /// <summary>
        /// Optional list view; when assigned, its shown items are redrawn after each word result so
        /// they pick up the new score.
        /// </summary>
        public LoopListView2 dictionarySV;

        /// <summary>
        /// Public and set directly by the record and return handlers, which bypasses the
        /// IsCalculating setter and its logging.
        /// </summary>
        public bool _isCalculating;
        /// <summary>
        /// Only writes through this property log the start or end of scoring.
        /// </summary>
        public bool IsCalculating
        {
            get => _isCalculating; set
            {
                _isCalculating = value;
                if (value) Debug.Log("正在计算分数");
                else Debug.Log("计算完成");
            }
        }

        /// <summary>
        /// 右下角播放录音的音频组件
        /// </summary>
        public AudioController audioController;

        /// <summary>
        /// 练习后的返回结果展示 small packge
        /// </summary>
        public GameObject _waitCover;

        /// <summary>
        /// Seconds recorded so far, counted up in Update while _isRecording is true. Replay uses it
        /// as the countdown and unlock delay. It is reset to 0 on each record start and in
        /// OnEnable.
        /// </summary>
        public float recordTime = 0;

        protected bool _isRecording;

        public bool IsRecording
        {
            get
            {
                return _isRecording;
            }
            set
            {
                _isRecording = value;
            }
        }

        /// <summary>
        /// Busy lock: while true, every model, record and replay start returns without acting.
        /// CloseTime clears it after a clip's length, as do onStopButtonClicked,
        /// OnReplayStopButtonClicked, StopPlaySound and OnEnable.
        /// </summary>
        public bool isClick = false;

        /// <summary>
        /// 卡片的文本
        /// </summary>
        public GameObject cardText;


        /// <summary>
        /// Hands the game controller's AudioSource to the shared AiEngineManager as the recorder
        /// and clears any ReplayClip left there. If no object has the Constants.objGameController
        /// name, Find returns null and GetComponent throws.
        /// </summary>
        public virtual void Awake()
        {
            Singleton<AiEngineManager>.Instance.AudioRecorder = GameObject.Find(Constants.objGameController).GetComponent<AudioSource>();
            Singleton<AiEngineManager>.Instance.ReplayClip = null;
        }

        private void Start()
        {
            // The wait cover must exist before onStopButtonClicked or a return handler runs,
            // because they toggle it without a null check.
            CreateWaitCover();
            // When the parent has no "NextButton" child, Find returns null and .gameObject throws;
            // the empty catch leaves nextButton null, which onStopButtonClicked checks.
            try
            {
                nextButton = transform.parent.Find("NextButton").gameObject;
            }
            catch (Exception)
            {

            }
        }

        private void Update()
        {
            // Time accumulates only between a record start and onStopButtonClicked, so recordTime
            // ends up as the length actually recorded.
            if (_isRecording)
            {
                recordTime += Time.deltaTime;
            }
        }

        private void OnEnable()
        {
            // Clears all flags each time the panel is enabled, since coroutines that would clear
            // isClick stop when the object is disabled. The AudioController is looked up again on
            // every enable.
            isClick = false;
            recordTime = 0;
            _isRecording = false;
            _isCalculating = false;
            GameObject objGameController = GameObject.Find(Constants.objGameController);
            audioController = objGameController.GetComponent<AudioController>();
        }

        private void OnDisable()
        {
        }

        private void CreateWaitCover()
        {
            // Built only once per component. The prefab is loaded from Resources at
            // Constants.pathPrefabRes + "WaitCover" and placed under the object named "Canvas",
            // keeping its local layout. It is made the last sibling so it draws over the others,
            // and it starts hidden.
            if (_waitCover == null)
            {
                GameObject canvas = GameObject.Find("Canvas");
                string resource_path = Constants.pathPrefabRes + "WaitCover";
                _waitCover = Instantiate(Resources.Load<GameObject>(resource_path));
                _waitCover.transform.SetParent(canvas.transform, false);
                _waitCover.transform.SetAsLastSibling();
                _waitCover.SetActive(false);
            }
        }

        /// <summary>
        /// 标准录音模块，点击展示标准音频
        /// </summary>
        public virtual void onModelButtonClicked()
        {
            // Plays the model sound for Chivox.SentText and then reads the length of the clip now
            // loaded in AudioController.Instance's source. That length sets both the unlock delay
            // and the countdown on the PieChart of modelButton's parent.
            if (!isClick && modelButton != null)
            {
                audioController.PlayWordSound(Chivox.SentText);
                isClick = true;
                var clipTime = AudioController.Instance.AudioSource.clip.length;

                StartCoroutine(CloseTime(clipTime));

                RecordTools.SetTime(clipTime, modelButton.transform.parent.GetComponent<PieChart>(), () =>
                {

                });
            }
        }

        public void OnSelectClicked(string barXipa)
        {
            // When ipaAvailable is false the call does nothing.
            if (ipaAvailable)
            {
                Tools.loadedFilename = barXipa;
            }

        }

        /// <summary>
        /// 标准录音模块，点击展示标准音频
        /// </summary>
        /// <param name="audioClip"></param>
        /// <param name="startAction"></param>
        /// <param name="stopAction"></param>
        public virtual void onModelButtonClicked(AudioClip audioClip, Action startAction = null, Action stopAction = null)
        {
            // Audio that is still playing while the lock is free is stopped and its countdown
            // cancelled before the new clip starts. startAction runs right after playback begins,
            // and stopAction runs when the countdown finishes.
            if (!isClick && modelButton != null)
            {
                if (audioController.isPlaying)
                {
                    audioController.Stop();
                    RecordTools.StopTime(false);
                    isClick = false;
                }
                audioController.PlaySound(audioClip);
                startAction?.Invoke();
                isClick = true;
                var clipTime = AudioController.Instance.AudioSource.clip.length;
                StartCoroutine(CloseTime(clipTime));
                RecordTools.SetTime(clipTime, modelButton.transform.parent.GetComponent<PieChart>(), () =>
                {
                    stopAction?.Invoke();
                });

            }
        }

        /// <summary>
        /// 点击单个单词录音，开始录音展示，停止录音展示的方法
        /// </summary>
        public virtual void onRecordButtonClicked()
        {
            if (!isClick)
            {
                // With no microphone, a dialog whose confirm action hides it is shown, and the
                // method returns before any flag or button changes.
                if (Microphone.devices.Length == 0)
                {
                    CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风", () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, () =>
                    {

                    }, false);
                    return;
                }

                // Flags and buttons are switched before Chivox starts, so a second click is
                // already blocked by isClick.
                _isCalculating = true;
                stopButton.SetActive(true);
                recordButton.SetActive(false);
                // This word path first works out the planned length in recordTime, then resets it
                // to 0 like the other start paths, so Update counts it up while _isRecording is true.
                recordTime = 2f;
                if (Chivox.SentText.Length > 10)
                {
                    // The division is integer division on the length: 23 characters give 4 seconds
                    // and 11 give 2. Texts of 10 characters or fewer keep the 2-second default.
                    recordTime = Chivox.SentText.Length / 5;
                }
                _isRecording = true;
                isClick = true;
                // The planned length and the WORD type go to GetRecordTypeMaxTime, and its result
                // is both the recording limit and the countdown length.
                var wordTime = Chivox.GetRecordTypeMaxTime(recordTime, AiEngine.RecordType.WORD);
                recordTime = 0;
                // The callback given to StartRecord starts the countdown on stopButton's parent;
                // when the countdown runs out it calls onStopButtonClicked, ending the recording
                // without a click.
                Chivox.StartRecord(Chivox.SentText, AiEngine.RecordType.WORD, wordTime, () =>
                {
                    RecordTools.SetTime(wordTime,
                        stopButton.transform.parent.GetComponent<PieChart>(), onStopButtonClicked);
                });
                // Both helpers are reached through null-conditional calls, so recording goes on
                // when either singleton is absent.
                UseMicrophone.Instance?.StartRecord(Chivox.GetAudioClip());
                ExamSoundCtrl.Instance?.StartPlayImage(wordTime, null);
            }
        }

        /// <summary>
        /// 点击卡片开始录音，开始录音展示，停止录音展示的模块
        /// </summary>
        /// <param name="recordType"></param>
        /// <param name="content"></param>
        /// <param name="startRecordAction"></param>
        /// <param name="pTime"></param>
        public virtual void onRecordButtonClicked(AiEngine.RecordType recordType, string content, Action startRecordAction = null, float pTime = -1)
        {
            // The text scored is always Chivox.SentText; content only feeds the time estimate. A
            // negative pTime means the time is estimated from content alone; any other value goes
            // to the other GetRecordTime overload together with content.
            if (!isClick)
            {
                if (Microphone.devices.Length == 0)
                {
                    CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风", () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, () =>
                    {

                    }, false);
                    return;
                }

                _isCalculating = true;
                stopButton.SetActive(true);
                recordButton.SetActive(false);
                recordTime = 0;
                _isRecording = true;
                isClick = true;

                float time;

                if (pTime < 0)
                {
                    time = Tools.GetRecordTime(content, false);
                }
                else
                {
                    time = Tools.GetRecordTime(content, pTime);
                }

                time = Chivox.GetRecordTypeMaxTime(time, recordType);
                Chivox.StartRecord(Chivox.SentText, recordType, time, () =>
                {
                    startRecordAction?.Invoke();
                    RecordTools.SetTime(time,
                        stopButton.transform.parent.GetComponent<PieChart>(), onStopButtonClicked);
                });
                UseMicrophone.Instance?.StartRecord(Chivox.GetAudioClip());
                ExamSoundCtrl.Instance?.StartPlayImage(time, null);
            }
        }

        /// <summary>
        /// 自定义时间 开始录音
        /// </summary>
        /// <param name="recordType"></param>
        /// <param name="content"></param>
        /// <param name="time"></param>
        public virtual void onRecordButtonClicked(AiEngine.RecordType recordType, string content, float time)
        {
            // The caller's time is still passed through GetRecordTypeMaxTime for the given type
            // before it is used.
            if (!isClick)
            {
                if (Microphone.devices.Length == 0)
                {
                    CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风", () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, () =>
                    {

                    }, false);
                    return;
                }

                _isCalculating = true;
                stopButton.SetActive(true);
                recordButton.SetActive(false);
                recordTime = 0;
                _isRecording = true;
                isClick = true;

                time = Chivox.GetRecordTypeMaxTime(time, recordType);

                Chivox.StartRecord(Chivox.SentText, recordType, time, () =>
                {
                    RecordTools.SetTime(time,
                        stopButton.transform.parent.GetComponent<PieChart>(), onStopButtonClicked);
                });
                UseMicrophone.Instance?.StartRecord(Chivox.GetAudioClip());
                ExamSoundCtrl.Instance?.StartPlayImage(time, null);
            }
        }

        /// <summary>
        /// 考试系统开始录音
        /// </summary>
        /// <param name="recordType"></param>
        /// <param name="content"></param>
        /// <param name="time"></param>
        public virtual void onRecordExamButtonClicked(AiEngine.RecordType recordType, string content, float time)
        {
            // Unlike the other start paths, the caller's time is used as is, without
            // GetRecordTypeMaxTime, and StartRecord gets an extra true argument.
            if (!isClick)
            {
                if (Microphone.devices.Length == 0)
                {
                    CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风", () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, () =>
                    {

                    }, false);
                    return;
                }

                _isCalculating = true;
                stopButton.SetActive(true);
                recordButton.SetActive(false);
                recordTime = 0;
                _isRecording = true;
                isClick = true;

                Chivox.StartRecord(Chivox.SentText, recordType, time, () =>
                {
                    RecordTools.SetTime(time,
                        stopButton.transform.parent.GetComponent<PieChart>(), onStopButtonClicked);
                }, true);
                UseMicrophone.Instance?.StartRecord(Chivox.GetAudioClip());
                ExamSoundCtrl.Instance?.StartPlayImage(time, null);
            }
        }

        /// <summary>
        /// 选择句子录音
        /// </summary>
        /// <param name="recordType"></param>
        /// <param name="listSentence"></param>
        /// <param name="pTime"></param>
        public virtual void onRecordButtonClicked(AiEngine.RecordType recordType, List<string> listSentence, float pTime = -1)
        {
            // Starts a recording scored against a list of candidate sentences through
            // Chivox.ChooseSentenceRecord.
            if (!isClick)
            {
                if (Microphone.devices.Length == 0)
                {
                    CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风", () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, () =>
                    {

                    }, false);
                    return;
                }

                _isCalculating = true;
                stopButton.SetActive(true);
                recordButton.SetActive(false);
                recordTime = 0;
                _isRecording = true;
                isClick = true;

                var time = pTime;
                // With no given time, the longest estimate among the sentences is used, e.g.
                // estimates 3, 5 and 4 give 5. An empty list keeps 2 seconds.
                if (time < 0)
                {
                    time = 2f;
                    if (listSentence.Count > 0)
                    {
                        time = Tools.GetRecordTime(listSentence[0], false);
                        for (var i = 0; i < listSentence.Count; i++)
                        {
                            var t = Tools.GetRecordTime(listSentence[i], false);
                            if (t > time)
                            {
                                time = t;
                            }
                        }
                    }
                }

                time = Chivox.GetRecordTypeMaxTime(time, recordType);
                Chivox.ChooseSentenceRecord(listSentence, time, () =>
                {
                    //  调用UI方法：倒计时
                    RecordTools.SetTime(time,
                        stopButton.transform.parent.GetComponent<PieChart>(), onStopButtonClicked);
                }, false);
                UseMicrophone.Instance?.StartRecord(Chivox.GetAudioClip());
                ExamSoundCtrl.Instance?.StartPlayImage(time, null);
            }
        }

        /// <summary>
        /// 停止的方法
        /// </summary>
        public virtual void onStopButtonClicked()
        {
            // The buttons and flags are restored first, then the countdown is stopped, the wait
            // cover is shown and the recorders are stopped. Any exception is logged and the
            // remaining steps are skipped.
            try
            {
                recordButton.SetActive(true);
                stopButton.SetActive(false);
                _isRecording = false;
                isClick = false;

                if (nextButton)
                {
                    // When a next button was found in Start, the graphic of its child Mask is
                    // hidden.
                    nextButton.GetComponentInChildren<Mask>().showMaskGraphic = false;
                }

                RecordTools.StopTime(false);
                // The cover stays up until one of the return handlers hides it.
                _waitCover.SetActive(true);
                Chivox.StopRecord();
                UseMicrophone.Instance?.StopRecord();
                ExamSoundCtrl.Instance?.StopRecord();
            }
            catch (Exception e)
            {
                LogManager.Log("error: " + e.ToString());
            }
        }

        /// <summary>
        /// 回放自己读音
        /// </summary>
        public void onReplayButtonClicked()
        {
            // recordTime must be positive. It stays 0 until some time has passed while recording.
            if (recordTime > 0 && !isClick && replayButton != null)
            {
                isClick = true;

                StartCoroutine(CloseTime(recordTime));

                RecordTools.SetTime(recordTime, replayButton.transform.parent.GetComponent<PieChart>(), () =>
                {

                });
                Chivox.StartPlayback();
            }
        }

        /// <summary>
        /// 点击回放 识别出现的声音
        /// </summary>
        /// <param name="audio"></param>
        public void OnReplayButtonClicked(AudioClip audio)
        {
            // Needs a non-null clip of positive length, a free lock and an assigned replayButton;
            // otherwise nothing happens.
            if (audio != null && audio.length > 0 && !isClick && replayButton != null)
            {
                isClick = true;

                StartCoroutine(CloseTime(audio.length));

                RecordTools.SetTime(audio.length, replayButton.transform.parent.GetComponent<PieChart>(), () =>
                {

                });

                AudioController.Instance.PlaySound(audio);
            }
        }

        /// <summary>
        /// 停止回放
        /// </summary>
        public void OnReplayStopButtonClicked()
        {
            if (isClick && replayButton != null)
            {
                // StopAllCoroutines cancels every pending CloseTime on this component, including
                // one started by model playback, so isClick is cleared here instead.
                StopAllCoroutines();
                isClick = false;
                RecordTools.StopTime(false);
                AudioController.Instance.Stop();
            }
        }

        /// <summary>
        /// 回放自己录得读音
        /// </summary>
        /// <param name="audio"></param>
        /// <param name="startAction"></param>
        /// <param name="stopAction"></param>
        public void OnReplayButtonClicked(AudioClip audio, Action startAction = null, Action stopAction = null)
        {
            // Same as the single-argument overload, plus startAction right after playback starts
            // and stopAction when the countdown ends.
            if (audio != null && audio.length > 0 && !isClick && replayButton != null)
            {
                isClick = true;

                StartCoroutine(CloseTime(audio.length));

                RecordTools.SetTime(audio.length, replayButton.transform.parent.GetComponent<PieChart>(), () =>
                {
                    stopAction?.Invoke();
                });

                AudioController.Instance.PlaySound(audio);
                startAction?.Invoke();
            }
        }

        /// <summary>
        /// 识别结算的返回之
        /// </summary>
        /// <param name="pWordScore"></param>
        /// <param name="pCharaList"></param>
        /// <param name="pScoreList"></param>
        public void onReturnValueReceived(float pWordScore, List<string> pCharaList, List<int> pScoreList)
        {
            // Stores the result for the word in Chivox.SentText: the score is truncated, so 87.6
            // becomes 87, and the spoken count goes up by one.
            var wordObj = Data.FindStudentWord(Chivox.SentText);
            wordObj.score = (int)pWordScore;
            wordObj.saidtimes++;
            // The phoneme list is replaced, pairing the two lists by index, so pScoreList must be
            // at least as long as pCharaList or indexing throws.
            wordObj.ipaList.Clear();
            for (var i = 0; i < pCharaList.Count; i++)
            {
                var item = new WordBankObj.CharaObj();
                item.chara = pCharaList[i];
                item.score = pScoreList[i];
                wordObj.ipaList.Add(item);
            }
            // The data is saved before the UI is redrawn, and then the cover is hidden and the
            // calculating flag cleared.
            Data.SaveStudentWordBankData();
            RefreshWord(wordObj);
            _waitCover.SetActive(false);
            _isCalculating = false;
            if (dictionarySV)
            {
                dictionarySV.RefreshAllShownItem();
            }
        }

        /// <summary>
        /// 句配 段配 的返回模块
        /// </summary>
        public virtual void onReturnSentenceReceived()
        {
            // Only ends the wait state; scoring data for sentences is not stored here.
            _waitCover.SetActive(false);
            _isCalculating = false;
        }

        /// <summary>
        /// 句配 段配的返回模块
        /// </summary>
        public virtual void onReturnParagraphReceived()
        {
            _waitCover.SetActive(false);
            _isCalculating = false;
        }

        /// <summary>
        /// Null when Start found no "NextButton" sibling.
        /// </summary>
        private GameObject nextButton;

        /// <summary>
        /// 加载单词
        /// </summary>
        /// <param name="pWord"></param>
        public void LoadWord(string pWord)
        {
            // Sets the text that later record, model and result calls read.
            Chivox.SentText = pWord;

            WordBankObj wordObj = Data.FindStudentWord(pWord);
            if (wordScoreText)
            {
                // Hides the score panel until RefreshWord shows it again with a result.
                wordScoreText.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 刷新单词的评分和读音标页面
        /// </summary>
        /// <param name="wordObj"></param>
        public void RefreshWord(WordBankObj wordObj)
        {

            // In the AiChat scene the score is shown as a number followed by "/" (e.g. "87/").
            // Other scenes show Tools.GetScoreLevel text and tint the panel with the score colour.
            if (wordBar)
            {
                Tools.SetWordScoreBar(wordBar, wordObj.score);
            }
            string traceScene = SceneManager.GetActiveScene().name;

            if (traceScene == Constants.SceneAiChat)
            {
                if (wordScoreText)
                {
                    wordScoreText.transform.parent.gameObject.SetActive(true);
                    wordScoreText.text = wordObj.score.ToString() + "/";
                }
                if (wordSpokenText)
                {
                    wordSpokenText.text = wordObj.saidtimes.ToString();
                }
            }
            else
            {
                if (wordScoreText)
                {
                    wordScoreText.transform.parent.gameObject.SetActive(true);
                    wordScoreText.text = Tools.GetScoreLevel((float)wordObj.score, true);
                    wordScoreText.transform.parent.GetComponent<Image>().color = Tools.GetScoreColor((float)wordObj.score);
                }
                if (wordSpokenText)
                {
                    wordSpokenText.text = wordObj.saidtimes.ToString();
                }
            }

            // BasicWord and BasicWord3 draw the phoneme bars here with scroll thresholds of 7 and
            // 11; all other scenes pass them to CoreEngine.Get.SetIpaBar.
            if (wordObj.ipaList != null && iPAPanel)
            {
                if (traceScene == "BasicWord")
                {
                    SetIpaBar(wordObj, 7);
                }
                else if (traceScene == "BasicWord3")
                {
                    SetIpaBar(wordObj, 11);
                }
                else
                {
                    CoreEngine.Get.SetIpaBar(wordObj, content, barXLabels, barXipas, iPAPanel);
                }
            }
        }


        /// <summary>
        /// 更新音标小标签
        /// </summary>
        private void SetIpaBar(WordBankObj pWordObj, int maxIdx = 7)
        {
            // Moves the card text up and shrinks it by half over 0.2 seconds to make room for the
            // bars.
            cardText?.transform.DOLocalMoveY(210, 0.2f);
            cardText?.transform.DOScale(new Vector3(0.5f, 0.5f, 1), 0.2f);

            var ipaPanelParent = iPAPanel.transform.parent;
            // Relies on a fixed hierarchy: the ScrollRect sits two levels above the panel's
            // parent.
            var scrollRect = ipaPanelParent.parent.parent.GetComponent<ScrollRect>();
            scrollRect.horizontal = false;
            ipaPanelParent.GetComponent<ContentSizeFitter>().enabled = false;
            // GetComponentInChildren checks the object itself first, so this returns the parent's
            // own RectTransform, and the loop walks its direct children. Only active children are
            // destroyed, so an inactive template survives.
            foreach (RectTransform item in ipaPanelParent.GetComponentInChildren<RectTransform>())
            {
                if (item.gameObject.activeSelf)
                {
                    Destroy(item.gameObject);
                }
            }

            // Scrolling and auto-sizing are turned on only at the threshold: with maxIdx 7, eight
            // symbols scroll, while five keep the fixed width.
            if (pWordObj.ipaList.Count >= maxIdx)
            {
                scrollRect.horizontal = true;
                ipaPanelParent.GetComponent<ContentSizeFitter>().enabled = true;
            }

            foreach (var item in pWordObj.ipaList)
            {
                GameObject ipaTrace = Instantiate(iPAPanel, ipaPanelParent);
                ipaTrace.gameObject.SetActive(true);
                ipaTrace.transform.localScale = Vector3.one;
                TextMeshProUGUI traceXLabel = ipaTrace.GetComponentInChildren<TextMeshProUGUI>();
                Image traceXipa = ipaTrace.transform.Find("ScoreImage").GetComponent<Image>();
                // Logs the unknown symbol. The lookup below then shows the raw symbol instead.
                if (!Constants.ipaChart.ContainsKey(item.chara))
                {
                    Debug.Log("不存在的音标------>" + item.chara);
                }
                string barXLabelString = Constants.ipaChart.ContainsKey(item.chara) ? Constants.ipaChart[item.chara] : item.chara;
                traceXLabel.text = barXLabelString;
                traceXipa.fillAmount = 0;
                // The fill grows from 0 to score/100 over 0.2 seconds, e.g. a score of 65 fills to
                // 0.65.
                traceXipa.DOFillAmount((float)item.score / 100, 0.2f);
                traceXipa.color = Tools.GetScoreColor((float)item.score);
            }
        }

        /// <summary>
        /// Releases the busy lock once the given time has passed. StopAllCoroutines or disabling
        /// the object cancels it.
        /// </summary>
        protected IEnumerator CloseTime(float time)
        {
            yield return new WaitForSeconds(time);
            isClick = false;
        }

        /// <summary>
        /// This class never adds to these lists; they are only handed to CoreEngine.Get.SetIpaBar.
        /// </summary>
        private List<Text> barXLabels = new List<Text>();
        private List<string> barXipas = new List<string>();

        /// <summary>
        /// Stops the countdown and audio at once; a CloseTime coroutine already running keeps going
        /// and clears isClick again when it ends.
        /// </summary>
        public void StopPlaySound()
        {
            RecordTools.StopTime(false);
            audioController.Stop();
            isClick = false;
        }
    }
}
