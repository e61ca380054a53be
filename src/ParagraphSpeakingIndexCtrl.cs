/*
 * Builds the groups for the speaking exercise: a sentence that contains the "\p" marker starts a
 * new group, and every other sentence joins the current one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParagraphSpeakingIndexCtrl : ParagraphIndexCtrl
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    protected override void SetParagraphGroup()
    {
        base.SetParagraphGroup();
        var groupCount = -1;
        for (int i = 0; i < paragraphObj.sentences.Count; i++)
        {
            if (paragraphObj.sentences[i].Contains("\\p"))
            {
                // Every group is created together with its first sentence, so this condition holds
                // whenever a marker appears. For example, sentences S0, S1\p, S2 and S3\p give the
                // groups {0:[0], 1:[1,2], 2:[3]}, with keys contiguous from 0.
                if ((paragraphIndexDic.ContainsKey(groupCount) && paragraphIndexDic[groupCount].Count > 0) || !paragraphIndexDic.ContainsKey(groupCount))
                {
                    groupCount++;
                    paragraphIndexDic.Add(groupCount, new List<int>());
                }
                paragraphIndexDic[groupCount].Add(i);
                Debug.Log("分段: " + groupCount);
                continue;
            }
            else
            {
                // A first sentence without the marker opens group 0 here.
                groupCount = Mathf.Max(0, groupCount);
                if (!paragraphIndexDic.ContainsKey(groupCount))
                {
                    paragraphIndexDic.Add(groupCount, new List<int>());
                }
                paragraphIndexDic[groupCount].Add(i);
            }
        }
    }
}
