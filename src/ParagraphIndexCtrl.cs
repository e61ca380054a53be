/*
 * Splits an essay's sentences into numbered groups and steps through them, giving out the current
 * group's sentence indexes, its joined text and its model audio clips. Init stores the essay,
 * resets the position to -1, lets a subclass fill the group dictionary in SetParagraphGroup, and
 * then loads one clip list for all sentences. Next, Last and GetParagraphByIndex move the
 * position, build the group string, and refresh the "n/total" label and the previous/next buttons
 * from that same state. Group keys are treated as contiguous from 0, because the bounds checks and
 * the label use the dictionary count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ParagraphIndexCtrl : MonoBehaviour
{
    protected int GROUP_COUNT = 3;

    //当前组的索引
    public int paragraphIndex;

    //key:每一组的index  value:这个组含有那几个句子的索引
    public Dictionary<int, List<int>> paragraphIndexDic;

    //文章数据
    protected ParagraphData.ParagraphObj paragraphObj;

    protected List<AudioClip> audioClips;

    public Text indexText;
    public Button lastButton;
    public Button nextButton;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetGroupCount(int count)
    {
        GROUP_COUNT = count;
    }

    public virtual void Init(ParagraphData.ParagraphObj paragraph)
    {
        this.paragraphObj = paragraph;
        paragraphIndex = -1;
        paragraphIndexDic = new Dictionary<int, List<int>>();
        SetParagraphGroup();
        LoadAudioClips();
    }

    protected virtual void SetParagraphGroup()
    {
    }

    protected virtual void LoadAudioClips()
    {
        // Picks the clip loader by whether the course's chosen version is in the old-course list.
        // Both loaders fetch clips for sentence indexes 0 up to the sentence count.
        if (Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
        {
            audioClips = LoadAudioSources.loadEssayAudioList(paragraphObj.id, 0, paragraphObj.sentences.Count);
        }
        else
        {
            audioClips = LoadAudioSources.loadBBCEssayAudioList(paragraphObj.id, 0, paragraphObj.sentences.Count);
        }
    }

    public virtual List<AudioClip> GetAudioClips()
    {
        List<AudioClip> clips = new List<AudioClip>();
        // A group must be selected first. A sentence whose clip was not loaded yields null, so the
        // result has one entry for each sentence in the group.
        foreach (var i in paragraphIndexDic[paragraphIndex])
        {
            clips.Add(audioClips.Count > i ? audioClips[i] : null);
        }
        return clips;
    }

    /// <summary>
    /// 下一个按钮
    /// </summary>
    /// <returns>是否不是最后一个</returns>
    public virtual bool NextParagraph(out List<int> groupIndexList, out string groupStr)
    {
        // This is computed before moving, so it is false only when the position is already on the
        // last group, and the Min clamp then keeps it there. For example, with 3 groups at index 2
        // the position stays 2 and the method returns false.
        var b = paragraphIndex + 1 != paragraphIndexDic.Count;
        this.paragraphIndex = Mathf.Min(paragraphIndex + 1, paragraphIndexDic.Count - 1);
        groupIndexList = paragraphIndexDic[paragraphIndex];
        groupStr = "";
        foreach(var item in groupIndexList)
        {
            // Sentences are joined with "*" and the trailing one is cut off, so "A" and "B" give
            // "A*B". This needs a non-empty group, because Substring with a length of -1 throws.
            groupStr += paragraphObj.sentences[item] + "*";
        }
        groupStr = groupStr.Substring(0, groupStr.Length - 1);
        GetAudioClips();
        SetIndexText();
        SetButtonState();
        return b;
    }

    /// <summary>
    /// 直接获取段落通过index；
    /// </summary>
    public virtual bool GetParagraphByIndex(int idx, out List<int> groupIndexList, out string groupStr)
    {
        // An unknown index leaves the position unchanged and returns empty outputs, without
        // touching the label or the buttons.
        var b = paragraphIndexDic.ContainsKey(idx);
        if (!b)
        {
            groupIndexList = new List<int>();
            groupStr = "";
            return false;
        }
        this.paragraphIndex = idx;
        groupIndexList = paragraphIndexDic[paragraphIndex];
        groupStr = "";
        foreach (var item in groupIndexList)
        {
            groupStr += paragraphObj.sentences[item] + "*";
        }
        groupStr = groupStr.Substring(0, groupStr.Length - 1);
        GetAudioClips();
        SetIndexText();
        SetButtonState();
        return b;
    }

    /// <summary>
    /// 上个按钮
    /// </summary>
    /// <returns>是否不是第一个</returns>
    public virtual bool LastParagraph(out List<int> groupIndexList, out string groupStr)
    {
        // At group 0 this returns false, and the Max clamp keeps the position at 0.
        var b = paragraphIndex != 0;
        this.paragraphIndex = Mathf.Max(paragraphIndex - 1, 0);
        groupIndexList = paragraphIndexDic[paragraphIndex];
        groupStr = "";
        foreach (var item in groupIndexList)
        {
            groupStr += paragraphObj.sentences[item] + "*";
        }
        groupStr = groupStr.Substring(0, groupStr.Length - 1);
        GetAudioClips();
        SetIndexText();
        SetButtonState();
        return b;
    }

    public virtual List<string> GetSentences()
    {
        List<string> options = new List<string>();
        for (int i = 0; i < paragraphIndexDic[paragraphIndex].Count; i++)
        {
            options.Add(paragraphObj.sentences[paragraphIndexDic[paragraphIndex][i]]);
        }
        return options;
    }

    public virtual int GetParagraphIndex()
    {
        return paragraphIndex;
    }

    public virtual void SetParagraphIndex(int index)
    {
        paragraphIndex = index;
    }

    protected virtual void SetIndexText()
    {
        // Shows the one-based position in green over the group count; for example, index 1 of 4
        // groups reads "2/4".
        indexText.text = "<color=#4BC553>" + (paragraphIndex + 1) + "</color>/" + paragraphIndexDic.Count;
    }

    /// <summary>
    /// 是否是最后一组
    /// </summary>
    public virtual bool IsLastGroup()
    {
        return paragraphIndex == paragraphIndexDic.Count - 1;
    }

    protected virtual void SetButtonState()
    {
        lastButton.interactable = paragraphIndex != 0;
        nextButton.interactable = paragraphIndex + 1 != paragraphIndexDic.Count;
    }

    public void SetButtonState_Recording(bool b)
    {
        // Each button needs b to be true as well as not being at its end of the list, so passing
        // false disables navigation whatever the position.
        lastButton.interactable = paragraphIndex != 0 && b;
        nextButton.interactable = paragraphIndex + 1 != paragraphIndexDic.Count && b;
    }

    public void SetButtonState(string buttonName, bool b)
    {
        // Names other than "last" and "next" change nothing.
        switch (buttonName)
        {
            case "last":
                lastButton.interactable = paragraphIndex != 0 && b;
                break;
            case "next":
                nextButton.interactable = paragraphIndex + 1 != paragraphIndexDic.Count && b;
                break;
        }
    }
}
