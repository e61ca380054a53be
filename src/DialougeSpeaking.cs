/*
 * Runs a dialogue speaking exercise: it shows one dialogue line at a time with the speaker's name
 * and portrait, plays a model recording, records the learner and shows the evaluation score.
 * StartGame seeds the per-line scores from element.listSpeakingScore, passes them to
 * dialogueIndexCtrl, then jumps to the line at Director.paragraphIdx. Each navigation shows the
 * line through SetLineText, stops playback and restores any saved result through SetScoreLine.
 * Callback takes the Chivox result, colours the words, stores the clip and score for the line,
 * unlocks the next button and reports timing to Director. The isModulePlaying and isReplayPlaying
 * flags record which playback is running, and starting one stops the other.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialougeSpeaking : GameModule
{
    public Text dialogueText;

    public Text roleName;
    public Image roleImage;

    public GameObject endBuggonObj;

    public Text scoreText;

    public DialogueIndexCtrl dialogueIndexCtrl;

    public DialogueSpeakingScoreCtrl dialogueSpeakingScoreCtrl;

    public AudioVisualization2D audioVisualization2D;

    /// <summary>
    /// Current line with "\p", tabs and newlines removed; it is shown, handed to recording, and
    /// coloured in Callback.
    /// </summary>
    string dialogueLine;

    bool isModulePlaying;
    bool isReplayPlaying;

    /// <summary>
    /// Taken from the saved line data in SetScoreLine; when true, the model audio plays at once and
    /// recording starts as soon as it ends.
    /// </summary>
    bool isAutoRecord;
    /// <summary>
    /// Learner's latest recording for the current line, replayed by OnReplayButton; it can be null.
    /// </summary>
    AudioClip myTempClip;
    public override void Start()
    {
        base.Start();
        gameTopBar.titleText.text = "对话口语";
        //隐藏滑动条
        gameTopBar.progressSlider.gameObject.SetActive(false);
        StartGame();
    }

    public override void Update()
    {
        base.Update();
    }

    public override void StartGame()
    {
        base.StartGame();
        endBuggonObj.SetActive(false);
        LoadQuestion();
        dialogue = Data.FindDialogue(element.index);

        // Every line starts at -1, which marks it as unscored; the list has one entry per
        // element.listSpeakingScore entry.
        List<float> scoreList = new List<float>();
        foreach (var item in element.listSpeakingScore)
        {
            scoreList.Add(-1);
        }
        dialogueSpeakingScoreCtrl.Init(scoreList);
        if (Director.paragraphIdx != 0)
        {
            Dictionary<int, float> keyValuePairs = new Dictionary<int, float>();
            for (int i = 0; i <= Director.paragraphIdx; i++)
            {
                keyValuePairs.Add(i, element.listSpeakingScore[i]);
            }
            dialogueSpeakingScoreCtrl.SetLineScore(keyValuePairs);
        }
        dialogueIndexCtrl.InitDialogue(dialogue, dialogueSpeakingScoreCtrl.GetScoreSortIndex());
        isModulePlaying = false;

        // Must run after dialogue is assigned, since it keys on dialogue.id.
        InitSelfAudios();
        SetColorLine();
        GetDialogueLineByIndex(Director.paragraphIdx);
    }

    /// <summary>
    /// Resets this dialogue's recording list to one null slot per line, dropping clips from any
    /// earlier run; Callback later writes into these slots by line index.
    /// </summary>
    void InitSelfAudios()
    {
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
    /// Makes sure Director.parAndDiaScoreDic has an entry for each line index from 0 to
    /// lines.Count-1 so Callback can write into it; entries that already exist are kept. The keys
    /// are line indexes alone, not dialogue ids.
    /// </summary>
    void SetColorLine()
    {
        ////初始化颜色都为白色
        for (int i = 0; i < dialogue.lines.Count; i++)
        {
            if (!Director.parAndDiaScoreDic.ContainsKey(i))
            {
                Director.parAndDiaScoreDic.Add(i, new ParAndDiaScoreData());
            }
        }
    }

    /// <summary>
    /// The jump, next and previous handlers share this order: show the line if the index control
    /// returns one, stop playback, then restore the saved score state.
    /// </summary>
    void GetDialogueLineByIndex(int idx)
    {
        if (dialogueIndexCtrl.GetDialogueLineByIndex(idx, out string line, out string role))
        {
            SetLineText(line, role);
        }
        StopPlayAudio();
        SetScoreLine();
    }

    public void NextDialogueLine()
    {
        if (dialogueIndexCtrl.NextDialogueLine(out string line, out string role))
        {
            SetLineText(line, role);
        }
       
        StopPlayAudio();
        SetScoreLine();
    }

    public void LastDialogueLine()
    {
        if (dialogueIndexCtrl.LastDialogueLine(out string line, out string role))
        {
            SetLineText(line, role);
        }
        StopPlayAudio();
        SetScoreLine();
    }

    void StopPlayAudio()
    {
        if (isModulePlaying|| isReplayPlaying)
        {
            CoreEngine.Get.voiceModule.StopPlaySound();
            isModulePlaying = false;
            isReplayPlaying = false;
            CoreEngine.Get.voiceModule.modelButton.SetActive(!isModulePlaying);
            CoreEngine.Get.voiceModule.modelStopButton.SetActive(isModulePlaying);
        }
    }
    void SetLineText(string line,string role)
    {
        // Keeps Director.paragraphIdx on the current line so a restart resumes here.
        Director.paragraphIdx = dialogueIndexCtrl.dialogueIndex;
        // For example "Hello,\tTom.\n" becomes "Hello,Tom.".
        dialogueLine = line.Replace("\\p", "").Replace("\t", "").Replace("\n", "");
        dialogueText.text = dialogueLine;
        // Stored on Chivox so Callback can read it back, for example to count words in the timing
        // step.
        Chivox.SentText = dialogueLine;
        roleName.text = role;
        roleImage.sprite = GetRoleSprite(role);
    }

    /// <summary>
    /// Builds a Resources path from the chosen version. For "BBC" it also adds the grade and the
    /// 1-based unit, e.g. grade 3, currentUnit 0 and role "Tom" give "HeadPortrait/BBC3/1/Tom".
    /// "PE3" above grade 6 uses the "PEP" folder. If nothing loads, it falls back to
    /// HeadPortrait/AllPurpose.
    /// </summary>
    public Sprite GetRoleSprite(string role)
    {
        Sprite sprite;
        if (Data.courseObj.chosenversion == "BBC")
        {
            sprite = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "/" + (Data.currentUnit + 1).ToString() + "/" + role);
        }
        else
        {
            if (Data.courseObj.chosenversion=="PE3"&& Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade>6)
            {
                sprite = Resources.Load<Sprite>("HeadPortrait/PEP" + "/" + role);
            }
            else
            {
                sprite = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + "/" + role);
            }
        }
        if (sprite == null)
        {
            sprite = Resources.Load<Sprite>("HeadPortrait/AllPurpose");
        }
        return sprite;
    }

    /// <summary>
    /// Restores the saved result for the current line: the coloured text (or the plain line when
    /// the saved text is empty), the clip, and the score clamped at 0, so an unscored -1 shows as
    /// 0. The next button is enabled only for a score above 0. Returns whether a saved result
    /// existed.
    /// </summary>
    bool SetScoreLine()
    {
        bool haveSave =  dialogueSpeakingScoreCtrl.GetLineScore(dialogueIndexCtrl.GetLineIndex(), out string line, out AudioClip audioClip,out bool isAutoRecord,out float score);
        if (haveSave)
        {
            dialogueText.text = line == "" ? dialogueLine : line;
            myTempClip = audioClip;
            scoreText.text = Mathf.Max(score,0)+"分";
        }
        // Assigned even when haveSave is false, using whatever out value GetLineScore returned.
        this.isAutoRecord = isAutoRecord; 
        dialogueIndexCtrl.SetButtonState("next", score>0);

        // Auto-record starts the model audio here; ModelStopPlayAction then starts recording once
        // it finishes.
        if (isAutoRecord)
        {
            OnModuleButton();
        }
        return haveSave;
    }

    /// <summary>
    /// Playback always stops; while recording is in progress the pause itself is refused.
    /// </summary>
    public override void onPauseButtonClicked()
    {
        StopPlayAudio();
        if (CoreEngine.Get.voiceModule.IsRecording)
        {
            return;
        }
        base.onPauseButtonClicked();
    }

    public void OnRecordButton()
    {
        StopPlayAudio();
        // The start callback clears auto-record, disables the model and replay buttons, and sets
        // the index control's buttons from IsRecording. The result arrives later in Callback,
        // which re-enables both buttons.
        CoreEngine.Get.voiceModule.onRecordButtonClicked(AILayer.AiEngine.RecordType.PARAGRAPH, dialogueLine, () =>
        {
            isAutoRecord = false;
            CoreEngine.Get.voiceModule.modelButton.GetComponent<Button>().interactable = false;
            CoreEngine.Get.voiceModule.replayButton.GetComponent<Button>().interactable = false;
            dialogueIndexCtrl.SetButtonState_Recording(!CoreEngine.Get.voiceModule.IsRecording);
        },Director.gameScoreDataStruct.spendTime);
    }

    /// <summary>
    /// Toggles model playback. Starting it stops any replay and resets the visualizer, and its play
    /// and stop callbacks swap the model and stop buttons. Nothing plays when the index control has
    /// no clip for the line.
    /// </summary>
    public void OnModuleButton()
    {
        if (isModulePlaying)
        {
            StopModelPlay();
        }
        else
        {
            if (isReplayPlaying)
            {
                CoreEngine.Get.voiceModule.StopPlaySound();
                isReplayPlaying = false;
            }
            audioVisualization2D.SetIsPlay(false);
            audioVisualization2D.Init();
            if(dialogueIndexCtrl.GetAudioClip(out AudioClip audioClip))
            {
                CoreEngine.Get.voiceModule.onModelButtonClicked(audioClip, () =>
                {
                    ModelPlayAction();
                }, () =>
                {
                    ModelStopPlayAction();
                });
            }      
        }
    }

    void StopModelPlay()
    {
        CoreEngine.Get.voiceModule.StopPlaySound();
        isModulePlaying = false;
        CoreEngine.Get.voiceModule.modelButton.SetActive(!isModulePlaying);
        CoreEngine.Get.voiceModule.modelStopButton.SetActive(isModulePlaying);
    }

    void ModelPlayAction()
    {
        audioVisualization2D.SetIsPlay(true);
        isModulePlaying = true;
        CoreEngine.Get.voiceModule.modelButton.SetActive(!isModulePlaying);
        CoreEngine.Get.voiceModule.modelStopButton.SetActive(isModulePlaying);
    }

    /// <summary>
    /// With auto-record on, recording starts right after the model audio ends, which chains
    /// listening and speaking.
    /// </summary>
    void ModelStopPlayAction()
    {
        audioVisualization2D.SetIsPlay(false);

        Debug.Log("isAutoRecord: " + isAutoRecord);
        if (isAutoRecord)
        {
            OnRecordButton();
        }

        isModulePlaying = false;

        CoreEngine.Get.voiceModule.modelButton.SetActive(!isModulePlaying);
        CoreEngine.Get.voiceModule.modelStopButton.SetActive(isModulePlaying);

    }

    /// <summary>
    /// Toggles replay of the learner's recording and stops the model audio first. The visualizer is
    /// reset and animated only when a clip exists, but voiceModule is called even with a null clip.
    /// </summary>
    public void OnReplayButton()
    {
        if (isReplayPlaying)
        {
            CoreEngine.Get.voiceModule.StopPlaySound();
            isReplayPlaying = false;
        }
        else
        {
            if (isModulePlaying)
            {
                CoreEngine.Get.voiceModule.StopPlaySound();
                isModulePlaying = false;
            }
            audioVisualization2D.SetIsPlay(false);
            if (myTempClip!=null)
            {
                audioVisualization2D.Init();
            }
            CoreEngine.Get.voiceModule.OnReplayButtonClicked(myTempClip, () =>
            {
                if (myTempClip != null)
                {
                     audioVisualization2D.SetIsPlay(true);
                }
                isReplayPlaying = true;
            }, () =>
            {
                audioVisualization2D.SetIsPlay(false);
                isReplayPlaying = false;
            });
        }
        
    }

    public override void Callback()
    {
        base.Callback();
       string sentText = Chivox.SentText;
        // Word colouring and the detailed scores are stored only when per-word results exist;
        // otherwise the uncoloured SentText is shown.
        if (Chivox.Charalist != null && Chivox.Charalist.Count > 0)
        {
            //高亮单词颜色
            sentText = PaEssayChange(dialogueLine);
            Director.parAndDiaScoreDic[dialogueIndexCtrl.GetLineIndex()].content = sentText;
            Director.parAndDiaScoreDic[dialogueIndexCtrl.GetLineIndex()].FluencyOverall = Chivox.FluencyOverall;
            Director.parAndDiaScoreDic[dialogueIndexCtrl.GetLineIndex()].Integrity = Chivox.Integrity;
            Director.parAndDiaScoreDic[dialogueIndexCtrl.GetLineIndex()].Accuracy = Chivox.Accuracy;
        }

        scoreText.text = Chivox.WordGrade.ToString()+"分";

        myTempClip = Chivox.GetAudioClip();
        CoreEngine.Get.voiceModule.modelButton.GetComponent<Button>().interactable = true; 
        CoreEngine.Get.voiceModule.replayButton.GetComponent<Button>().interactable = true;
        
        // Fills the slot created by InitSelfAudios for this line index.
        Director.parAndDiaAudioDic[dialogue.id][dialogueIndexCtrl.GetLineIndex()] = myTempClip;

        // Written back into the element so StartGame can restore it when the exercise resumes.
        element.listSpeakingScore[dialogueIndexCtrl.GetLineIndex()] = (float)Chivox.WordGrade;
        dialogueText.text = sentText;
        dialogueIndexCtrl.SetButtonState_Recording(!CoreEngine.Get.voiceModule.IsRecording&&!CoreEngine.Get.voiceModule.IsCalculating);

        dialogueSpeakingScoreCtrl.gameObject.SetActive(true);
        dialogueSpeakingScoreCtrl.SetLineScore(dialogueIndexCtrl.GetLineIndex(), new SpeakingScore((float)Chivox.FluencyOverall, (float)Chivox.Accuracy,(float)Chivox.Integrity,(float)Chivox.WordGrade,sentText,myTempClip));

        dialogueIndexCtrl.SetButtonState("next", Chivox.WordGrade > 0);

        // The end button appears once the last line scores above 0.
        if (Chivox.WordGrade>0 && !endBuggonObj.activeSelf && dialogueIndexCtrl.GetLineIndex()+1==dialogue.lines.Count)
        {
            endBuggonObj.SetActive(true);
        }
        float useTime = 0.0f;
        //计算更新时间
        string[] strings =  Chivox.SentText.Split(' ');
        // A score at or above Constants.AllScoreHigh reports 90% of RecordTools.GetTime() divided
        // by the word count of SentText, e.g. 6 over 4 words gives 6*0.9/4 = 1.35. A lower score
        // reports 110% of gameMaxTime.
        if (Chivox.WordGrade>=Constants.AllScoreHigh)
        {
            useTime = RecordTools.GetTime() * 0.9f / strings.Length;
        }
        else
        {
            useTime = Director.gameScoreDataStruct.gameMaxTime* 1.1f;
        }
        Debug.Log("[更新时间]"+ useTime+"  "+Chivox.WordGrade);
        Director.GameEvaluate(useTime, Chivox.WordGrade);
    }

    /// <summary>
    /// Evaluates, updates gold, then moves Director to the next element.
    /// </summary>
    public override void EndGame()
    {
        base.EndGame();
        Director.Evaluate(false, true);
        UpdateGold();
        Director.NextElement();
    }

    /// <summary>
    /// Walks the line character by character and tries to match the next expected word from
    /// Chivox.Charalist at each position. On a match, that slice is wrapped by Tools.SetTextClor
    /// with the word's score and skipped; otherwise the character is copied. Words are consumed in
    /// order, so one unmatched word leaves all later words uncoloured. Example: "Hi, Tom." with
    /// words "Hi" and "Tom" colours "Hi" at 0 and "Tom" at 4 and copies ", " and ".".
    /// </summary>
    string PaEssayChange(string sentTextNow)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
       

        List<WordBankData.WordBankObj.CharaObj> charalist = new List<WordBankData.WordBankObj.CharaObj>(Chivox.Charalist);

        for (int i = 0; i < sentTextNow.Length; i++)
        {
            if (charalist.Count != 0 && i + charalist[0].chara.Length <= sentTextNow.Length)
            {
                char[] chSlice = sentTextNow.ToCharArray(i, charalist[0].chara.Length);
                string str = string.Join("", chSlice);
                if (JUdeStr(str, charalist[0].chara))
                {
                    stringBuilder.Append(Tools.SetTextClor(str, charalist[0].score));
                    i += charalist[0].chara.Length - 1;
                    charalist.RemoveAt(0);
                    continue;
                }
            }    
            stringBuilder.Append(sentTextNow[i]);
        }
       
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Compares lowercased text with non-letters removed, so "Tom." and "tom," both reduce to "tom"
    /// and match.
    /// </summary>
    bool JUdeStr(string s1, string s2)
    {
        return System.Text.RegularExpressions.Regex.Replace(s1.ToLower(), "[^a-zA-Z]", "").Trim().Equals(System.Text.RegularExpressions.Regex.Replace(s2.ToLower(), "[^a-zA-Z]", "").Trim());
    }
}
