/*
 * Runs one pronunciation exercise on top of VoiceModule, with its text and scores read from and
 * written to Chivox. ChangeMode comes first: it sets the record type and the auto or manual flow,
 * shows the matching panes and resizes the panel. LoadSentence or LoadParagraph then sets the text
 * to be read. The record button starts Chivox recording with a time limit that depends on the
 * type, and a pie-chart countdown calls onStopButtonClicked when time runs out.
 * onReturnSentenceReceived fills in the sentence scores. onResultsReceived then either stores
 * results at once (auto) or waits for the go button. CalculateResults saves word or sentence
 * scores, hides the panel and clears the paused variable.
 */
using System.Collections.Generic;
using AC;
using AILayer;
using CP.ProChart;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VoiceModuleFull : VoiceModule {
    public Text sentenceText;
    public Text sentenceScoreText;
    public Text sentenceAccuracyText;
    public Text sentenceIntegrityText;
    public Text sentenceFluencyText;
    public BarChart sentenceBarChart;
    public GameObject sentenceScoreGroup;
    public Text wordText;
    public RectTransform wordScorePane;
    public RectTransform wordPane;
    public RectTransform sentencePane;
    public RectTransform textPane;
    public RectTransform buttonPane;
    public RectTransform bufferPane;
    public GameObject goButton;
    public string soundFilename;

    /// <summary>
    /// Cached in Awake; ChangeMode writes its height.
    /// </summary>
    private RectTransform _rt;
    private AiEngine.RecordType _recordType;
    /// <summary>
    /// _isCustom is the inverse of pUsesStudentList and decides where PlayModelSound gets a
    /// sentence's sound.
    /// </summary>
    private bool _isAuto, _isCustom;

    public override void Awake() {
        base.Awake();
        _rt = gameObject.GetComponent<RectTransform>();
    } 

    /// <summary>
    /// Each time the panel is enabled, the go button is hidden and the replay image is dimmed to
    /// half alpha. onRecordButtonClicked brings it back to full alpha.
    /// </summary>
    private void OnEnable() {
        goButton.SetActive(false);
        Image tReplaySprite = GetReplaySprite();
        if(tReplaySprite != null) {
            tReplaySprite.color = new Color(tReplaySprite.color.r, tReplaySprite.color.g, tReplaySprite.color.b, 0.5f);
        }
    }

    public override void onModelButtonClicked() {
        // isClick blocks repeated presses while a sound or recording is active.
        if (!isClick) {
            if(modelButton != null) {
                PlayModelSound();
                isClick = true;
                // The button is locked for the model clip's length, or 0.1 s when no clip is
                // loaded. The pie chart around the model button counts down that same time with an
                // empty completion callback.
                float tButtonTime = 0.1f;          
                if (audioController.AudioSource.clip != null) {
                    tButtonTime = audioController.AudioSource.clip.length;
                }
                StartCoroutine(CloseTime(tButtonTime));

                RecordTools.SetTime(tButtonTime, modelButton.transform.parent.GetComponent<PieChart>(),
                    () => {
                    
                });
            }
        }
    }

    public override void onRecordButtonClicked() {
        if (!isClick) {
            // With no microphone, the method returns before any state flag is changed, so the
            // button can be pressed again after the dialog.
            if (Microphone.devices.Length == 0) {
                CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风", () => {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => { }, false);
                return;
            }

            _isCalculating = true;
            stopButton.SetActive(true);
            recordButton.SetActive(false);

            recordTime = 0;
            _isRecording = true;
            isClick = true;
            // Time limit in seconds: 2 for types not listed, such as WORD. SENTENCE uses
            // Tools.GetRecordTime floored at 2, so 1.4 becomes 2 and 3.5 stays 3.5. LIMITED gets
            // 10 and PARAGRAPH gets 100.
            float tWaitTime = 2;
            switch (_recordType) {
                case AiEngine.RecordType.SENTENCE:
                    tWaitTime = Tools.GetRecordTime(Chivox.SentText, false);
                    if (tWaitTime < 2) tWaitTime = 2;
                    break;
                case AiEngine.RecordType.LIMITED:
                    tWaitTime = 10;
                    break;
                case AiEngine.RecordType.PARAGRAPH:
                    tWaitTime = 100;
                    break;
            }

            Image tReplaySprite = GetReplaySprite();
            if(tReplaySprite != null) {
                tReplaySprite.color = new Color(tReplaySprite.color.r, tReplaySprite.color.g, tReplaySprite.color.b, 1f);
            }

            // The callback passed to StartRecord starts the countdown on the stop button's pie
            // chart for the same limit and hands it onStopButtonClicked.
            Chivox.StartRecord(Chivox.SentText, _recordType, tWaitTime, () => {
                RecordTools.SetTime(tWaitTime, stopButton.transform.parent.GetComponent<PieChart>(),
                    onStopButtonClicked);
            }, false);
        }
    }

    public override void onStopButtonClicked() {
        base.onStopButtonClicked();
    }

    /// <summary>
    /// In manual mode nothing is stored until onGoButtonClicked calls CalculateResults; sentences
    /// also reveal their score group here.
    /// </summary>
    public void onResultsReceived() {
        if (_isAuto) {
            CalculateResults();
        } else {
            goButton.SetActive(true);
            if (_recordType == AiEngine.RecordType.SENTENCE) sentenceScoreGroup.SetActive(true);
        }
    }

    private void CalculateResults() {
        // Looked up by object name on every call; it is needed after the switch for HideVM.
        AIChat tTalkingController = GameObject.Find(Constants.objGameController).GetComponent<AIChat>();
        switch (_recordType) {
            case AiEngine.RecordType.WORD:
                WordBankData.WordBankObj tWordBankObj = new WordBankData.WordBankObj();
                tWordBankObj.word = Chivox.SentText;
                tWordBankObj.score = Chivox.WordGrade;
                // If the text is not a number, TryParse leaves saidtimes at 0.
                int.TryParse(wordSpokenText.text, out tWordBankObj.saidtimes);
                List<WordBankData.WordBankObj.CharaObj> tListCharaObj = new List<WordBankData.WordBankObj.CharaObj>();
                foreach (WordBankData.WordBankObj.CharaObj tChara in Chivox.Charalist)
                {
                    WordBankData.WordBankObj.CharaObj tCharaObj = new WordBankData.WordBankObj.CharaObj(tChara.chara, tChara.score);
                    tListCharaObj.Add(tCharaObj);
                }
                tWordBankObj.ipaList = tListCharaObj;

                // Any earlier entry for the same word is removed first, so the list keeps only the
                // latest attempt for each word that FindSpeakingWord matches.
                WordBankData.WordBankObj tWordBankData = Data.FindSpeakingWord(Chivox.SentText);
                if (tWordBankData != null)
                {
                    Data.wordSpeakingList.Remove(tWordBankData);
                }
                Data.wordSpeakingList.Add(tWordBankObj);
                Debug.Log("wordSpeakingListcount:" + Data.wordSpeakingList.Count);
                AIChatDataMgr.AddWordScore(Constants.ChatPlayerId, tWordBankObj);
                break;
            case AiEngine.RecordType.SENTENCE:
                SentenceBankData.SentenceBankObj tSentenceBankObj = new SentenceBankData.SentenceBankObj();
                tSentenceBankObj.score = Chivox.WordGrade;
                tSentenceBankObj.fluency = Chivox.FluencyOverall;
                tSentenceBankObj.integrity = Chivox.Integrity;
                tSentenceBankObj.accuracy = Chivox.Accuracy;
                // Stores freshly built CharaObj instances instead of the ones in Chivox.Charalist.
                tSentenceBankObj.wordList = CloneCharaList();
                tSentenceBankObj.sentencetext = Chivox.SentText;
                AIChatDataMgr.AddSentenceScore(Constants.ChatPlayerId, tSentenceBankObj);
                break;
        }

        // Reached for every record type; LIMITED and PARAGRAPH store nothing and only hide the
        // panel and unpause.
        tTalkingController.HideVM();
        GlobalVariables.SetBooleanValue(Constants.VarPaused, false, true);        
    }

    public void onGoButtonClicked() {
        CalculateResults();
    }

    /// <summary>
    /// Hides all four content panes, then adds the height of each shown pane to the button pane's
    /// height. Example: button 80 plus sentence 200 sets and returns 280. Manual mode shows the
    /// score panes. Auto mode shows only word or sentence text, and only when pShowText is set;
    /// otherwise the height stays at the button pane's.
    /// </summary>
    public float ChangeMode(AiEngine.RecordType pType, bool pIsAuto, bool pShowText, bool pUsesStudentList) {
        _recordType = pType;
        _isAuto = pIsAuto;
        _isCustom = !pUsesStudentList;

        wordScorePane.gameObject.SetActive(false);
        wordPane.gameObject.SetActive(false);
        sentencePane.gameObject.SetActive(false);
        textPane.gameObject.SetActive(false);
        float tResultY = buttonPane.sizeDelta.y;

        if (!_isAuto) {
            switch (pType) {
                case AiEngine.RecordType.WORD:
                    wordText.text = Chivox.SentText;
                    wordScorePane.gameObject.SetActive(true);
                    wordPane.gameObject.SetActive(true);
                    tResultY += wordScorePane.sizeDelta.y;
                    tResultY += wordPane.sizeDelta.y;
                    break;
                case AiEngine.RecordType.SENTENCE:
                    sentenceScoreGroup.SetActive(false);
                    sentencePane.gameObject.SetActive(true);
                    tResultY += sentencePane.sizeDelta.y;
                    break;
                case AiEngine.RecordType.LIMITED:
                    textPane.gameObject.SetActive(true);
                    tResultY += textPane.sizeDelta.y;
                    break;
                case AiEngine.RecordType.PARAGRAPH:
                    textPane.gameObject.SetActive(true);
                    tResultY += textPane.sizeDelta.y;
                    break;
            }
        } else if (pShowText){
            if (pType == AiEngine.RecordType.WORD) {
                wordText.text = Chivox.SentText;
                wordPane.gameObject.SetActive(true);
                tResultY += wordPane.sizeDelta.y;
            } else if (pType == AiEngine.RecordType.SENTENCE) {
                sentenceScoreGroup.SetActive(false);
                sentencePane.gameObject.SetActive(true);
                tResultY += sentencePane.sizeDelta.y;
            }
        }

        // Only the height changes; the width is kept.
        _rt.sizeDelta = new Vector2(_rt.sizeDelta.x, tResultY);
        return tResultY;
    }

    public void LoadSentence(string pSentence) {
        Chivox.SentText = pSentence;
        sentenceText.text = pSentence;
        Debug.Log(pSentence);
    }

    public void LoadParagraph(string pParagraph) {
        Chivox.SentText = pParagraph;
        Debug.Log(pParagraph);
    }

    public override void onReturnSentenceReceived() {
        Tools.SetWordScoreBar(sentenceBarChart, Chivox.WordGrade);

        sentenceScoreText.text = Chivox.WordGrade.ToString();
        sentenceAccuracyText.text = Chivox.Accuracy.ToString();
        sentenceIntegrityText.text = Chivox.Integrity.ToString();
        sentenceFluencyText.text = Chivox.FluencyOverall.ToString();

        // PaEssayChange gets its own copy of the character list.
        List<WordBankData.WordBankObj.CharaObj> tListChara = new List<WordBankData.WordBankObj.CharaObj>(Chivox.Charalist);
        string tString = null;
        try {
            // If the conversion throws, tString stays null and null is assigned to sentenceText.
            // The base handler is still called.
            tString = Tools.PaEssayChange(Chivox.SentText, tListChara); //  <===  最容易出错
        } catch (System.Exception) {
            Debug.Log("句子评测报错");
        }
        sentenceText.text = tString;

        base.onReturnSentenceReceived();
    }

    public void PlayModelSound() {
        // Only WORD and SENTENCE play anything. A custom sentence plays soundFilename from the
        // IPA01 folder under Constants.pathClassesRes.
        switch (_recordType) {
            case AiEngine.RecordType.WORD:
                audioController.PlayWordSound(Chivox.SentText);
                break;
            case AiEngine.RecordType.SENTENCE:
                if (_isCustom) {
                    string path = Constants.pathClassesRes + "IPA01/" + soundFilename;
                    audioController.PlaySoundFile(path);
                }
                else {
                    GameObject tGameController = GameObject.Find(Constants.objGameController);
                    AIChat tTalkingController = tGameController.GetComponent<AIChat>();
                    Debug.Log("播放句子声音");
                }
                break;
        }
    }

    public List<WordBankData.WordBankObj.CharaObj> CloneCharaList() {
        List<WordBankData.WordBankObj.CharaObj> tListCharaObj = new List<WordBankData.WordBankObj.CharaObj>();
        foreach (WordBankData.WordBankObj.CharaObj tChara in Chivox.Charalist) {
            WordBankData.WordBankObj.CharaObj tCharaObj = new WordBankData.WordBankObj.CharaObj(tChara.chara, tChara.score);
            tListCharaObj.Add(tCharaObj);
        }

        return tListCharaObj;
    }

    /// <summary>
    /// The Image is fetched from replayButton on first use and then kept in replaySprite.
    /// </summary>
    public Image GetReplaySprite() {
        if(replaySprite == null) {
            replaySprite = replayButton.GetComponent<Image>();
        }
        return replaySprite;
    }

    private Image replaySprite;
}
