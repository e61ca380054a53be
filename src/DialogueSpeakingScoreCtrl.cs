/*
 * Holds one score per dialogue line, keyed by line index, and draws a single line's score into a
 * panel: a colour, a level label and three optional star rows. Init wipes both dictionaries, seeds
 * one entry and one play-once flag per listed score, and hides the panel. Later SetLineScore calls
 * replace or update entries, and GetLineScore reads one back and shows or hides the panel for it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class DialogueSpeakingScoreCtrl : MonoBehaviour
{

    public Image scoreImage;
    public SpeakingScore_StarsCtrl fluencyStarsCtrl;
    public SpeakingScore_StarsCtrl accuracyStarsCtrl;
    public SpeakingScore_StarsCtrl integrityStarsCtrl;
    private Dictionary<int, SpeakingScore> lineScoreDic = new Dictionary<int, SpeakingScore>();
    private Dictionary<int, bool> isPlayAudioClipDic = new Dictionary<int, bool>();
    //索引，得分

    public void Init(List<float> lineScoreList)
    {
        lineScoreDic.Clear();
        isPlayAudioClipDic.Clear();
        SetLineScore(lineScoreList);
        gameObject.SetActive(false);
    }

    private void SetLineScore(List<float> lineScoreList)
    {
        for (int i = 0; i < lineScoreList.Count; i++)
        {
            // Init clears isPlayAudioClipDic first, so Add does not meet an existing key.
            isPlayAudioClipDic.Add(i, true);
            // Seeded entries carry -1 for fluency, accuracy and integrity, which SetScoreUI treats
            // as hiding that star row; because each call redraws the panel, after the loop it
            // holds the last line's score.
            SetLineScore(i, new SpeakingScore(-1, -1, -1, lineScoreList[i], "", null));
        }
    }
    public void SetLineScore(Dictionary<int, float> _lineScoreDic)
    {
        foreach (KeyValuePair<int, float> item in _lineScoreDic)
        {
            // Unknown keys get a new entry with -1 sub-scores, while known keys only have their
            // overall score replaced and keep their sub-scores, text and recording; nothing is
            // redrawn here.
            if (!lineScoreDic.ContainsKey(item.Key))
            {
                lineScoreDic.Add(item.Key, new SpeakingScore(-1, -1, -1, item.Value, "", null));
            }
            else
            {
                lineScoreDic[item.Key].score = item.Value;
            }
        }
    }
    void SortLineScore()
    {
        // Rebuilds the dictionary from its entries ordered by ascending overall score.
        lineScoreDic = lineScoreDic.OrderBy(temp => { KeyValuePair<int, SpeakingScore> temp1 = temp; return temp1.Value.score; }).ToDictionary(pair => pair.Key, pair => pair.Value);

    }
    public List<int> GetScoreSortIndex()
    {
        // Returns the keys in the dictionary's enumeration order.
        return lineScoreDic.Keys.ToList();
    }

    public void SetLineScore(int lineIndex, SpeakingScore lineScore)
    {
        if (!lineScoreDic.ContainsKey(lineIndex))
        {
            lineScoreDic.Add(lineIndex, lineScore);
        }
        else
        {
            lineScoreDic[lineIndex] = lineScore;
        }
        SetScoreUI(lineScore.score, lineScore.fluency, lineScore.accuracy, lineScore.integrity);
    }


    public bool GetLineScore(int lineIndex, out string lineStr, out AudioClip clip,out bool isPlay, out float score)
    {
         lineStr = "";
         clip = null;
         score = 0;
        bool tempState = lineScoreDic.TryGetValue(lineIndex, out SpeakingScore score1);

        if (tempState)
        {
            lineStr = score1.scoreStr;
            clip = score1.recordClip;
            score = score1.score;
            SetScoreUI(score1.score, score1.fluency, score1.accuracy, score1.integrity);
        }
        // The panel is shown only for a stored line whose score is 0 or more, so a seeded -1 score
        // keeps it hidden.
        gameObject.SetActive(tempState && score1.score >= 0);
        // Reports true only on the first request for each line, then clears the flag. A line index
        // with no entry reports false.
        isPlayAudioClipDic.TryGetValue(lineIndex, out isPlay);
        isPlayAudioClipDic[lineIndex] = false;

        return tempState;


    }

    private void SetScoreUI(float score, float _fs, float _as, float _is)
    {
        scoreImage.color = Tools.GetScoreColor(score);
        scoreImage.transform.Find("ScoreLevel").GetComponent<Text>().text = Tools.GetScoreLevel(score, true);
        // A -1 sub-score hides its star row; SetStar still receives the value.
        fluencyStarsCtrl.gameObject.SetActive(!(_fs == -1));
        fluencyStarsCtrl.SetStar(_fs);
        accuracyStarsCtrl.gameObject.SetActive(!(_as == -1));
        accuracyStarsCtrl.SetStar(_as);
        integrityStarsCtrl.gameObject.SetActive(!(_is == -1));
        integrityStarsCtrl.SetStar(_is);
    }

}
