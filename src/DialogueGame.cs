/*
 * Runs a dialogue practice game and is reached through the static Get set in Awake. Selecting a
 * line goes through the DialogueContent property. That property plays the line's model clip or,
 * for the user's turn in interchange mode, starts recording. When evaluation finishes, Callback
 * colours the sentence word by word from Chivox.Charalist, stores scores and the recording on the
 * line, in DialogueScoreCtrl and in Director tables keyed by line index, and reports a time and
 * grade to Director.GameEvaluate. Model playback and replay are tracked by two flags so that
 * StopPlay can end either one before new audio starts.
 */
using AILayer;
using static AILayer.AiEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class DialogueGame : GameModule
{
    public static DialogueGame Get
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    private static DialogueGame instance = null;
    //连续说话内容
    private DialogueContent dialogueContent;
    //总共练习时长（普通模式和听读模式）
    public static float recoredTime = 0;
    public static bool CALLBACKOVER = false;
    public static AiEngine.RecordType recordType = AiEngine.RecordType.PARAGRAPH;

    //金币
    public Text goldText;
    //调试词
    public Text debugText;

    //音浪
    public AudioVisualization2D audioVisualization;

    //新的问答组件
    public Dialogue dialogueCtrl;

    //连续说话组件
    public InterChangeModuleCtrl interChangeModuleCtrl;

    //选人组件
    public SelectRoleCtrl roleCtrl;


    //进入的是否为互动模式
    public bool isInterChangeModule;

    //是否正在播放原音
    private bool isModelPlaying;
    //是否正在播放录音
    private bool isReplaying;

    public GameObject practiceModuleObj;
    public GameObject interChangeModuleObj;
    public GameObject goButtonObj;
    public GameObject maskImageObj;


    /// <summary>
    /// The setter stores nothing directly; everything goes through SetClickedDialogueEvent, which
    /// may ignore the value.
    /// </summary>
    public DialogueContent DialogueContent
    {
        get
        {
            return dialogueContent;
        }
        set
        {
            Debug.Log("赋值DialogueContent");
            SetClickedDialogueEvent(value);
        }
    }

    private void Awake()
    {
        Get = this;
    }

    public override void Start()
    {
        // StartGame assigns dialogue, so it must run before the Init calls below that receive it.
        StartGame();
        practiceModuleObj.SetActive(true);
        interChangeModuleObj.SetActive(false);
        DialogueScoreCtrl.Init(dialogue);
        dialogueCtrl.Init(dialogue);
        goldText.text = Data.mastery.gold.ToString();
    }

    public override void Update()
    {
    }

    public override void StartGame()
    {
        base.StartGame();

        LoadQuestion();

        //对话集合
        dialogue = Data.FindDialogue(element.index);

        // Must come after dialogue is assigned, because it is keyed by dialogue.id and sized by
        // its line count.
        SetSelfAudio();

        audioVisualization?.Init();
        audioVisualization?.SetIsPlay(true);

        isModelPlaying = false;
        isReplaying = false;
    }
    /// <summary>
    /// 设置自己录制的音频
    /// </summary>
    private void SetSelfAudio()
    {
        // Each entry is replaced with a list holding one null per line, so recordings from an
        // earlier run of this dialogue are dropped. For example, a 4-line dialogue gets four null
        // slots.
        if (!Director.parAndDiaAudioDic.ContainsKey(dialogue.id))
        {
            Director.parAndDiaAudioDic.Add(dialogue.id, new List<AudioClip>());
        }
        else
        {
            Director.parAndDiaAudioDic[dialogue.id] = new List<AudioClip>();
        }

        for (int i = 0; i < dialogue.lines.Count; i++)
        {
            Director.parAndDiaAudioDic[dialogue.id].Add(null);
        }
    }

    /// <summary>
    /// 设置点击选中当前句子
    /// </summary>
    /// <param name="dc"></param>
    private void SetClickedDialogueEvent(DialogueContent dc)
    {
        Debug.Log(CoreEngine.Get.voiceModule.IsRecording + "    " + CoreEngine.Get.voiceModule.IsCalculating);
        // Selection changes are ignored while recording or evaluation is running, so the line
        // being scored cannot be swapped out.
        if (CoreEngine.Get.voiceModule.IsRecording || CoreEngine.Get.voiceModule.IsCalculating)
            return;
        if (dialogueContent != null)
        {
            dialogueContent.SetIsSelected(false);
        }
        dialogueContent = dc;
        dialogueContent?.SetIsSelected(true);
        // Replay and model buttons are hidden in interchange mode, where playback and recording
        // follow the flow of the dialogue instead.
        CoreEngine.Get.voiceModule.replayButton.transform.parent.gameObject.SetActive(!isInterChangeModule);
        CoreEngine.Get.voiceModule.modelButton.transform.parent.gameObject.SetActive(!isInterChangeModule);
        if (isInterChangeModule)
        {
            // In interchange mode, another speaker's line plays its model clip, and the completion
            // callback advances to the next line. The user's line moves the voice module to the
            // end of the sibling order, hides the mask and starts recording at once.
            if (!dialogueContent.IsNeedRecord())
            {
                CoreEngine.Get.voiceModule.transform.SetAsFirstSibling();
                if (dialogueContent.GetModleClip() != null)
                {
                    OnModelButtonClicked();
                }
            }
            else
            {
                CoreEngine.Get.voiceModule.transform.SetAsLastSibling();
                maskImageObj.transform.SetAsLastSibling();
                maskImageObj.gameObject.SetActive(false);
                OnRecordButtonClicked();
            }
        }
        else
        {
            CoreEngine.Get.voiceModule.transform.SetAsLastSibling();
            if (dialogueContent.GetModleClip()!=null)
            {
                OnModelButtonClicked();
            }
        }
    }

    /// <summary>
    /// 范音播放
    /// </summary>
    public void OnModelButtonClicked()
    {
        StopPlay();
        // Reading through the property returns the current line.
        if (DialogueContent != null && DialogueContent.GetModleClip() != null)
        {
            CoreEngine.Get.voiceModule.onModelButtonClicked(DialogueContent.GetModleClip(), null, () => {
                //若是连续说话模块
                if (isInterChangeModule)
                {
                    // Advancing here is what carries interchange mode through the other speakers'
                    // lines.
                    interChangeModuleCtrl.NextLine();
                }
            });
            isModelPlaying = true;
        }
    }

    /// <summary>
    /// 录音按键
    /// </summary>
    public void OnRecordButtonClicked()
    {
        StopPlay();
        // The word page (WordInfoCtrl) sets WORD and the word to say in Chivox.SentText.
        if (recordType == AiEngine.RecordType.WORD)
        {
            // In WORD mode the text to say is already set elsewhere, so only the plain record call
            // is made.
            CoreEngine.Get.voiceModule.onRecordButtonClicked();
            return;
        }
        // Newlines are stripped so the evaluated text is one line, matching the text later
        // recoloured in Callback.
        Chivox.SentText = DialogueContent.GetDialogueLine().Replace("\n", "").Trim();
        CoreEngine.Get.voiceModule.onRecordButtonClicked(AiEngine.RecordType.PARAGRAPH, Chivox.SentText, () => {
            // This callback disables the model and replay buttons; Callback re-enables them based
            // on which clips exist.
            CoreEngine.Get.voiceModule.modelButton.GetComponent<Button>().interactable = false;
            CoreEngine.Get.voiceModule.replayButton.GetComponent<Button>().interactable = false;
        }, Director.gameScoreDataStruct.spendTime);
    }

    /// <summary>
    /// 录音播放
    /// </summary>
    public void OnReplayButtonClicked()
    {
        StopPlay();
        if (DialogueContent != null && DialogueContent.GetSelfAudioClip() != null)
        {
            CoreEngine.Get.voiceModule.OnReplayButtonClicked(DialogueContent.GetSelfAudioClip());
            isReplaying = true;
        }
    }

    /// <summary>
    /// 停止播放原音
    /// </summary>
    private void StopPlayModel()
    {
        if (isModelPlaying)
        {
            CoreEngine.Get.voiceModule.StopPlaySound();
            CoreEngine.Get.voiceModule.modelButton.SetActive(true);
            CoreEngine.Get.voiceModule.modelStopButton.SetActive(false);
            isModelPlaying = false;
        }
    }

    /// <summary>
    /// 停止播放录音
    /// </summary>
    private void StopReplay()
    {
        if (isReplaying)
        {
            CoreEngine.Get.voiceModule.StopPlaySound();
            isReplaying = false;
        }
    }

    /// <summary>
    /// 停止播放录音和原音
    /// </summary>
    private void StopPlay()
    {
        StopReplay();
        StopPlayModel();
    }
    public void OnClickGoBtn()
    {
        if (CoreEngine.Get.voiceModule.IsRecording || CoreEngine.Get.voiceModule.IsCalculating)
            return;
        StopPlay();
        practiceModuleObj.SetActive(false);
        interChangeModuleObj.SetActive(false);
        roleCtrl.Init(dialogue);
        roleCtrl.gameObject.SetActive(true);
    }
    public override void Callback()
    {
        base.Callback();
        // Without a result nothing is stored and no time is reported.
        if (Chivox.Result==null)
            return;
        if (recordType == AiEngine.RecordType.PARAGRAPH)
        {
            if (Chivox.Charalist != null)
            {
                string str = null;
                // Builds the coloured sentence from the same newline-stripped text that was sent
                // for evaluation.
                str = PaEssayChange(DialogueContent.GetDialogueLine().Replace("\n", "").Trim());
                DialogueContent?.SetScore(str, Chivox.WordGrade, Chivox.FluencyOverall, Chivox.Accuracy, Chivox.Integrity);
                DialogueContent?.SetAudioClip(Chivox.GetAudioClip());
                // The word grade is stored under the line index in several places: the element's
                // score list, DialogueScoreCtrl and Director.parAndDiaScoreDic, which is created
                // for the index on first use.
                element.listSpeakingScore[DialogueContent.GetDialogueLineIndex()] = Chivox.WordGrade;
                DialogueScoreCtrl.AddScore(Chivox.WordGrade, Chivox.FluencyOverall, Chivox.Accuracy, Chivox.Integrity, DialogueContent.GetDialogueLineIndex());
                DialogueScoreCtrl.AddSentenceScoreInfo(str, Chivox.WordGrade, DialogueContent.GetDialogueLineIndex());
                foreach (WordBankData.WordBankObj.CharaObj chara in Chivox.Charalist)
                    DialogueScoreCtrl.AddWordScoreInfo(chara.chara, Tools.SetTextClor(chara.chara, chara.score), chara.score);

                if (!Director.parAndDiaScoreDic.ContainsKey(DialogueContent.GetDialogueLineIndex()))
                {
                    Director.parAndDiaScoreDic.Add(DialogueContent.GetDialogueLineIndex(), new ParAndDiaScoreData());
                }

                Director.parAndDiaScoreDic[DialogueContent.GetDialogueLineIndex()].content = str;
                Director.parAndDiaScoreDic[DialogueContent.GetDialogueLineIndex()].FluencyOverall = Chivox.FluencyOverall;
                Director.parAndDiaScoreDic[DialogueContent.GetDialogueLineIndex()].Integrity = Chivox.Integrity;
                Director.parAndDiaScoreDic[DialogueContent.GetDialogueLineIndex()].Accuracy = Chivox.Accuracy;
            }

            if (isInterChangeModule)
            {
                // After the user's line is scored, interchange mode moves on and shows the mask
                // again.
                interChangeModuleCtrl.NextLine();
                maskImageObj.gameObject.SetActive(true);
            }
        }
        // A button is enabled only when a current line exists and has the matching clip.
        CoreEngine.Get.voiceModule.replayButton.GetComponent<Button>().interactable = DialogueContent != null && DialogueContent.GetSelfAudioClip() != null;
        CoreEngine.Get.voiceModule.modelButton.GetComponent<Button>().interactable = DialogueContent != null && DialogueContent.GetModleClip() != null;

        string[] words = Chivox.SentText.Split(' ');
        float sentcneTmp;
        // A high grade reports 0.9 times the recorded time per word; for example, 5 seconds over
        // 10 words gives 0.45. Otherwise it reports 1.1 times gameMaxTime; for example, 20 gives
        // 22.
        if (Chivox.WordGrade >= Constants.AllScoreHigh)
        {
            sentcneTmp = RecordTools.GetTime() * 0.9f / words.Length;
        }
        else
        {
            sentcneTmp = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
        }
        Debug.Log("[更新时间]" + sentcneTmp + "  " + Chivox.WordGrade);
        Director.GameEvaluate(sentcneTmp, Chivox.WordGrade);
    }

    /// <summary>
    /// Walks the sentence character by character and matches the recognised words strictly in their
    /// returned order, one word at a time. For example, with words Hi and Tom, the text Hi, Tom.
    /// becomes the coloured Hi, then the comma and space as they are, then the coloured Tom and the
    /// full stop. While the first remaining word does not match at a position, that character is
    /// copied unchanged.
    /// </summary>
    private string PaEssayChange(string sentTextNow)
    {
        StringBuilder builder = new StringBuilder();
        List<WordBankData.WordBankObj.CharaObj> charaList = new List<WordBankData.WordBankObj.CharaObj>(Chivox.Charalist);
        for (int i = 0; i < sentTextNow.Length; i++) {//文章再测评遍历
            if (charaList.Count != 0 && i + charaList[0].chara.Length <= sentTextNow.Length) {//Chivox.Charalist 是返回的结果单词
                // Only compares when enough characters are left for the next word.
                char[] charSentting = sentTextNow.ToCharArray(i, charaList[0].chara.Length);//识别到的单词位置
                string _charcul = string.Join("", charSentting);//取出识别到的单词
                if (JUdeStr(_charcul, charaList[0].chara)) {//判断暂时取出的内容在句子中位置中是否相等
                    builder.Append(Tools.SetTextClor(_charcul, charaList[0].score));
                    // Jumps past the matched word; the loop's own increment supplies the final
                    // step.
                    i += charaList[0].chara.Length - 1;
                    charaList.RemoveAt(0);
                    continue;
                }
            }
            builder.Append(sentTextNow[i]);
        }
        return builder.ToString();
    }

    private bool JUdeStr(string s1, string s2) {
        // Compares only letters, ignoring case, so Tom. and tom count as equal.
        return Regex.Replace(s1.ToLower(), "[^a-zA-Z]", "").Trim().Equals(Regex.Replace(s2.ToLower(), "[^a-zA-Z]", "").Trim());
    }

    IEnumerator AutoStop(float t, Action action = null)
    {
        // Waits the given number of seconds plus 0.1 before invoking the optional action.
        yield return new WaitForSeconds(t + 0.1f);
        action?.Invoke();
    }
}
