/*
 * Runs an essay speaking exercise in which the learner reads one sentence group at a time, records
 * it, and gets word-colored feedback and scores. StartGame loads the essay, has
 * ParagraphSpeakingIndexCtrl build the groups, and resumes at the group whose first sentence
 * matches the saved sentence offset in Director.paragraphIdx. Every group change goes through
 * SetParagraphText, which recomputes that offset, prepares the recording text and restores any
 * stored result. Callback takes the scoring result, colors the reference text word by word, stores
 * it, and writes per-sentence scores, clips and details into Director and element.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using AILayer;

public class ParagraphSpeaking : GameModule
{
    //文章文本
    public Text paragraphText;
    
    //完成后 访问播放gif
    public GameObject endBuggonObj;

    //当前显示的句子列表的索引
    private List<int> groupIndexList;

    //当前显示的文章str
    private string paraRecordStr;

    private AiEngine.RecordType recordType;

    //换行符
    private List<int> newLineSignIndexList;

    //段落切换控制
    public ParagraphSpeakingIndexCtrl paragraphIndexCtrl;

    //段落的分数 星星等
    public ParagraphScoreCtrl paragraphScoreCtrl;

    /// <summary>
    /// This is true from a model clip's start callback until ModelStopPlayAction runs. It also
    /// turns the model button into a stop toggle.
    /// </summary>
    private bool isModulePlaying = false;

    private bool isReplayPlaying = false;

    /// <summary>
    /// The clip the replay button plays. After a group change it is that group's stored recording;
    /// after scoring it is the newest recording.
    /// </summary>
    private AudioClip myTempClip;

    public override void Start()
    {
        base.Start();
        gameTopBar.titleText.text = "文章口语";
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
        paragraph = Data.FindParagraphData(element.index);

        
        paragraphIndexCtrl.Init(paragraph);
        InitSelfAudios();
        // This stays 0 when no saved offset matches the start of a group, so the exercise then
        // opens at the first group.
        var groupIndex = 0;
        if (Director.paragraphIdx != 0)
        {
            Dictionary<int, float> dict = new Dictionary<int, float>();
            // Saved scores for sentences 0 through the offset are passed on, keyed by sentence
            // index.
            for(int i = 0; i <= Director.paragraphIdx; ++i)
            {
                dict.Add(i, element.listSpeakingScore[i]);
            }
            paragraphScoreCtrl.InitScoreByGroup(dict);
            var sentenceIndex = 0;
            // Adds up group sizes until the running total equals the saved offset. For example,
            // with groups of 1, 2 and 1 sentences, an offset of 3 selects group 2.
            foreach(var item in paragraphIndexCtrl.paragraphIndexDic.Keys)
            {
                if(sentenceIndex == Director.paragraphIdx)
                {
                    groupIndex = item;
                    break;
                }
                else
                {
                    sentenceIndex += paragraphIndexCtrl.paragraphIndexDic[item].Count;
                }
            }
        }
        Debug.Log(groupIndex);
        GetParagraphByIndex(groupIndex);
    }

    private void InitSelfAudios()
    {
        // Appends one null slot for each sentence, so that Callback can later store each
        // sentence's recording by its index.
        for(int i = 0; i < paragraph.sentences.Count; i++)
        {
            Director.parAudioList.Add(null);
        }
    }

    /// <summary>
    /// 按索引获取段落组
    /// </summary>
    /// <param name="idx">段落组的索引</param>
    private void GetParagraphByIndex(int idx)
    {
        if (paragraphIndexCtrl.GetParagraphByIndex(idx, out groupIndexList, out string groupStr))
        {
            SetParagraphText(groupIndexList.Count, groupStr);
        }
        StopPlayAudio();
    }

    /// <summary>
    /// 下一个
    /// </summary>
    public void NextParagraph()
    {
        // At the last group the control returns false, so the text is not rebuilt, but any
        // playback is still stopped.
        if (paragraphIndexCtrl.NextParagraph(out groupIndexList, out string groupStr))
        {
            SetParagraphText(groupIndexList.Count, groupStr);
        }
        StopPlayAudio();
    }

    /// <summary>
    /// 上一个按钮
    /// </summary>
    public void LastParagraph()
    {
        if(paragraphIndexCtrl.LastParagraph(out groupIndexList, out string groupStr))
        {
            SetParagraphText(groupIndexList.Count, groupStr);
        }
        StopPlayAudio();
    }

    /// <summary>
    /// 根据上一个与下一个按钮 改变文章组 设置文章
    /// </summary>
    /// <param name="sentenceCount">这组有几句话</param>
    /// <param name="para">这组文章 含转义符</param>
    private void SetParagraphText(int sentenceCount, string para)
    {
        // Director.paragraphIdx becomes the index of the group's first sentence, which is the sum
        // of the sizes of all earlier groups. For example, group sizes 1 and 2 before group 2 give
        // 3. This assumes that every group key from 0 up to the current one exists.
        if(paragraphIndexCtrl.paragraphIndex == 0)
        {
            Director.paragraphIdx = paragraphIndexCtrl.paragraphIndex;
        }
        else
        {
            Director.paragraphIdx = 0;
            for (int i = 0; i < paragraphIndexCtrl.paragraphIndex; ++i)
            {
                Director.paragraphIdx += paragraphIndexCtrl.paragraphIndexDic[i].Count;
            }
        }
        Debug.Log(Director.paragraphIdx);
        recordType = sentenceCount > 1 ? AiEngine.RecordType.PARAGRAPH : AiEngine.RecordType.PARAGRAPH;
        // The recording text keeps the "*" separators and turns newlines into "&", while the shown
        // text drops the separators. PaEssayChange turns any "&" in the scored text back into
        // newlines.
        paraRecordStr = para.Replace("\\p", "").Replace("\t", "").Replace("\n", "&").Trim();
        paragraphText.text = para.Replace("\\p", "").Replace("\t", "").Replace("*", "").Trim();

        myTempClip = null;
        // A group that was already scored shows its stored colored text, and its recording becomes
        // available for replay.
        if (paragraphScoreCtrl.GetParagraph(paragraphIndexCtrl.GetParagraphIndex(), out string color_str, out AudioClip recordClip, out float sc))
        {
            paragraphText.text = color_str;
            myTempClip = recordClip;
        }

        // Moving on needs a stored overall score above 0.
        paragraphIndexCtrl.SetButtonState("next", sc > 0);
    }

    public void OnRecordButtonClicked()
    {
        Debug.Log("开始录音：" + paraRecordStr);
        StopPlayAudio();

        Chivox.SentText = paraRecordStr;
        // The callback passed here disables the model and replay buttons and sets navigation from
        // the voice module's recording state. Callback enables model and replay again.
        CoreEngine.Get.voiceModule.onRecordButtonClicked(recordType, paraRecordStr,
            () => 
            {
                CoreEngine.Get.voiceModule.modelButton.GetComponent<Button>().interactable = false;
                CoreEngine.Get.voiceModule.replayButton.GetComponent<Button>().interactable = false;
                paragraphIndexCtrl.SetButtonState_Recording(!CoreEngine.Get.voiceModule.IsRecording);
            },
            Director.gameScoreDataStruct.spendTime);
    }

    public void OnModelButtonClicked()
    {
        if(isModulePlaying)
        {
            ModelStopPlayAction();
            return;
        }

        if (isReplayPlaying)
        {
            CoreEngine.Get.voiceModule.StopPlaySound();
            isReplayPlaying = false;
        }
        Debug.Log("播放标准音");
        var clips = paragraphIndexCtrl.GetAudioClips();
        if (clips != null && clips.Count > 0)
        {
            PlayModelClip(clips, 0);
        }
    }

    private void PlayModelClip(List<AudioClip> clips, int index)
    {
        // Plays the group's clips one after another. Each clip's end callback resets the play
        // state and starts the next index, until the list runs out.
        CoreEngine.Get.voiceModule.onModelButtonClicked(clips[index],()=> 
        {
            ModelPlayAction();
        },()=> 
        {
            ModelStopPlayAction();
            if (++index < clips.Count)
            {
                PlayModelClip(clips, index);
            }
        });
    }

    private void ModelPlayAction()
    {
        isModulePlaying = true;
        CoreEngine.Get.voiceModule.modelButton.SetActive(!isModulePlaying);
        CoreEngine.Get.voiceModule.modelStopButton.SetActive(isModulePlaying);
    }

    private void ModelStopPlayAction()
    {
        CoreEngine.Get.voiceModule.StopPlaySound();
        isModulePlaying = false;
        CoreEngine.Get.voiceModule.modelButton.SetActive(!isModulePlaying);
        CoreEngine.Get.voiceModule.modelStopButton.SetActive(isModulePlaying);
    }

    private void StopPlayAudio()
    {
        // Both flags are cleared together, because ModelStopPlayAction stops whatever the voice
        // module is playing.
        if(isModulePlaying || isReplayPlaying)
        {
            ModelStopPlayAction();
            isReplayPlaying = false;
        }
    }

    public void OnReplayButtonClicked()
    {
        Debug.Log("播放录音");
        if (isReplayPlaying)
        {
            CoreEngine.Get.voiceModule.StopPlaySound();
            isReplayPlaying = false;
            return;
        }

        if (isModulePlaying)
        {
            ModelStopPlayAction();
        }
        CoreEngine.Get.voiceModule.OnReplayButtonClicked(myTempClip,
            ()=> isReplayPlaying = true,
            ()=> isReplayPlaying = false);
    }

    /// <summary>
    /// 重写ai得分回调，避免统一得分
    /// </summary>
    public override void Callback()
    {
        base.Callback();

        CoreEngine.Get.voiceModule.modelButton.GetComponent<Button>().interactable = true;
        CoreEngine.Get.voiceModule.replayButton.GetComponent<Button>().interactable = true;
        myTempClip = Chivox.GetAudioClip();
        // Navigation opens again only when neither recording nor scoring is in progress. The next
        // button is then reset from this result's grade alone.
        paragraphIndexCtrl.SetButtonState_Recording(!CoreEngine.Get.voiceModule.IsRecording && !CoreEngine.Get.voiceModule.IsCalculating);
        paragraphIndexCtrl.SetButtonState("next", Chivox.WordGrade > 0);

        string str = PaEssayChange();
        paragraphText.text = str.Replace("*", "");
        paragraphScoreCtrl.gameObject.SetActive(true);
        // The colored text is stored under the group index, so coming back to the group shows it
        // again.
        paragraphScoreCtrl.ResultScore(paragraphIndexCtrl.GetParagraphIndex(), Chivox.FluencyOverall, Chivox.Accuracy, Chivox.Integrity, Chivox.WordGrade, paragraphText.text, myTempClip);
        if(Chivox.WordGrade > 0 && !endBuggonObj.activeSelf && paragraphIndexCtrl.IsLastGroup())
        {
            endBuggonObj.SetActive(true);
        }

        // Every sentence in the group gets the same group grade and the same recording.
        foreach (var item in groupIndexList)
        {
            element.listSpeakingScore[item] = Chivox.WordGrade;
            Director.parAudioList[item] = Chivox.GetAudioClip();
        }

        var speckTempArray = Chivox.SentText.Split(' ');
        float speckTime;
        // A high grade gives 90% of RecordTools.GetTime() for each space-separated word of the
        // sent text; for example, 10 over 20 words gives 0.45. Any other grade reports 1.1 times
        // the game's maximum time.
        if (Chivox.WordGrade >= Constants.AllScoreHigh)
        {
            speckTime = RecordTools.GetTime() * 0.9f / speckTempArray.Length;
        }
        else
        {
            speckTime = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
        }
        Debug.Log("[更新时间]" + speckTime + "  " + Chivox.WordGrade);
        Director.GameEvaluate(speckTime, Chivox.WordGrade);

        List<WordBankData.WordBankObj.CharaObj> tempCharaList = new List<WordBankData.WordBankObj.CharaObj>();
        foreach (var c in Chivox.Charalist)
        {
            tempCharaList.Add(c);
        }

        Debug.Log(Director.paragraphIdx);
        // The colored text is split on "*", and each piece updates the entry at the group's
        // sentence offset plus the piece's position. Entries are created on first use, and every
        // piece gets the same fluency, integrity and accuracy.
        var strArray = str.Trim().Split('*');
        for (int i = 0; i < strArray.Length; ++i)
        {
            if (!Director.parAndDiaScoreDic.ContainsKey(Director.paragraphIdx  + i))
            {
                Director.parAndDiaScoreDic.Add(Director.paragraphIdx + i, new ParAndDiaScoreData());
            }
            Director.parAndDiaScoreDic[Director.paragraphIdx + i].content = strArray[i].Trim();
            Director.parAndDiaScoreDic[Director.paragraphIdx + i].FluencyOverall = Chivox.FluencyOverall;
            Director.parAndDiaScoreDic[Director.paragraphIdx + i].Integrity = Chivox.Integrity;
            Director.parAndDiaScoreDic[Director.paragraphIdx + i].Accuracy = Chivox.Accuracy;
        }

    }

    public override void EndGame()
    {
        Director.Evaluate(false, true);
        // Sets the offset to the sentence count, one past the last sentence, before moving to the
        // next element.
        Director.paragraphIdx = paragraph.sentences.Count;
        Director.NextElement();
    }
    #region 文章句子内容改变
    /// <summary>
    /// 翻译修改过的
    /// </summary>
    private string PaEssayChange()
    {
        StringBuilder PaEssayStr = new StringBuilder();
        List<WordBankData.WordBankObj.CharaObj> tempCharList = new List<WordBankData.WordBankObj.CharaObj>(Chivox.Charalist);
        string targetStr = Chivox.refText;
        Debug.Log(targetStr);
        // Walks the reference text once, trying to match only the first remaining scored word at
        // each position. A match appends the colored word and skips past it; otherwise the
        // character is copied. Words are therefore matched in order, and a word that is never
        // found stops coloring for all later words.
        for (int i = 0; i < targetStr.Length; ++i)
        {

            if (tempCharList.Count == 0)
            {
                PaEssayStr.Append(targetStr[i]);
            }
            else
            {
                Debug.Log("word:" + tempCharList[0].chara);
                try
                {
                    // This throws when fewer characters than the word's length remain, and the
                    // catch then copies the character unchanged.
                    char[] tempArray = targetStr.ToCharArray(i, tempCharList[0].chara.Length);
                    string tempStr = string.Join("", tempArray);
                    if (JUdeStr(tempStr, tempCharList[0].chara))
                    {
                        PaEssayStr.Append(WordShow(tempCharList[0].score, tempStr));
                        i += tempCharList[0].chara.Length - 1;
                        tempCharList.RemoveAt(0);
                    }
                    else
                    {
                        PaEssayStr.Append(targetStr[i]);
                    }
                }
                catch (Exception)
                {
                    Debug.Log("单词匹配出现问题");
                    PaEssayStr.Append(targetStr[i]);
                }
            }
        }
        Debug.Log(PaEssayStr.ToString().Replace("&", "\n"));
        return PaEssayStr.ToString().Replace("&", "\n");
    }

    private bool JUdeStr(string s1, string s2)
    {
        // Compares only ASCII letters, without regard to case, so "Tom," and "tom" match. Two
        // strings with no letters both reduce to empty and also match.
        string str1 = Regex.Replace(s1.ToLower(), "[^a-zA-Z]", "").Trim();
        string str2 = Regex.Replace(s2.ToLower(), "[^a-zA-Z]", "").Trim();
        if (str1.Equals(str2))
        {
            return true;
        }
        return false;
    }

    private string WordShow(int score, string str)
    {

        // -1 means the word was not scored, so it stays uncolored. Otherwise the word is green at
        // or above the high threshold, red below the low one, and orange in between.
        if (score == -1)
        {
            return str;
        }
        else if (score >= Constants.wordScoreHigh)
        {
            return "<color=#33ff33>" + str + "</color>";
        }
        else if (score < Constants.wordScoreLow)
        {
            return "<color=#ff0033>" + str + "</color>";
        }
        else
        {
            return "<color=#ff6600>" + str + "</color>";
        }
    }

    private List<int> AllIndexesOf(string sourceStr, string value)
    {
        if (string.IsNullOrEmpty(value))
            throw new ArgumentException("the string to find may not be empty", "value");
        List<int> indexes = new List<int>();
        // The search resumes past each match, so matches do not overlap; "aaaa" with "aa" gives 0
        // and 2.
        for (int index = 0; ; index += value.Length)
        {
            index = sourceStr.IndexOf(value, index);
            if (index == -1)
                return indexes;
            indexes.Add(index);
        }
    }

    private string InserNewLineSign(string targetStr, string value)
    {
        if (newLineSignIndexList != null && newLineSignIndexList.Count > 0)
        {
            var index = 0;
            foreach (var item in newLineSignIndexList)
            {
                // Each position is reduced by the number of inserts made so far, and the loop
                // stops at the first position beyond the current length. For example, "abcde" with
                // positions 2 and 5 and "&" gives "ab&c&de".
                if (targetStr.Length < item - index)
                {
                    break;
                }
                targetStr = targetStr.Insert(item - index, value);
                index++;
            }
        }
        return targetStr;
    }

    #endregion
}
