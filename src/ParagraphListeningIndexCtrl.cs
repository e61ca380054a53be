/*
 * Splits a paragraph's sentences into groups of sentence indices for listening and loads the
 * audio. The grouping is done once in Init, so the group size must be set beforehand.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParagraphListeningIndexCtrl : ParagraphIndexCtrl
{
    public override void Init(ParagraphData.ParagraphObj paragraph)
    {
        paragraphObj = paragraph;
        paragraphIndex = -1;
        paragraphIndexDic = new Dictionary<int, List<int>>();
        foreach (string str in paragraph.sentences)
        {
            // IndexOf returns the first match, so repeated sentences log the same index.
            Debug.Log($"{paragraph.sentences.IndexOf(str)}: [{str}]");
        }
        SetParagraphGroup();
        LoadAudioClips();
    }

    protected override void SetParagraphGroup()
    {
        int groupIdx = -1;
        for (int i = 0; i < paragraphObj.sentences.Count; i++)
        {
            // A new group opens only where a full group still fits; a shorter tail joins the last
            // group. Example: with GROUP_COUNT 4 and 10 sentences, the groups are {0–3} and {4–9}.
            if (i % GROUP_COUNT == 0 && paragraphObj.sentences.Count - i >= GROUP_COUNT)
            {
                groupIdx += 1;
                paragraphIndexDic.Add(groupIdx, new List<int>());
            }

            // With fewer sentences than GROUP_COUNT, no full group ever opens, so this creates a
            // single group holding everything.
            if (groupIdx == -1)
            {
                groupIdx += 1;
                paragraphIndexDic.Add(groupIdx, new List<int>());
            }

            paragraphIndexDic[groupIdx].Add(i);
        }
    }
}
