/*
 * Keeps the score result of each sentence group, keyed by group index, and shows it as a colored
 * level badge plus three star rows. ResultScore stores a fresh result and redraws the panel.
 * GetParagraph shows the panel only for groups already scored and hands back the saved colored
 * text, recording and overall score. InitScoreByGroup seeds entries from saved overall scores.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParagraphScoreCtrl : MonoBehaviour
{
    public Image scoreImage;

    public SpeakingScore_StarsCtrl fluencyStarsCtrl;
    public SpeakingScore_StarsCtrl accuracyStarsCtrl;
    public SpeakingScore_StarsCtrl integrityStarsCtrl;

    private Dictionary<int, bool> isPlayAudioClipDic = new Dictionary<int, bool>();

    // key 为 GroupIndex
    private Dictionary<int, SpeakingScore> paraScoreDic = new Dictionary<int, SpeakingScore>();
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 进入文章时初始化该文章得分
    /// </summary>
    public void InitScoreByGroup(Dictionary<int, float> scoreDic)
    {
        // Restored scores carry only the overall value. New entries get -1 sub-scores (star rows
        // hidden), no clip and empty text, and existing entries keep their other fields.
        foreach (var item in scoreDic)
        {
            if (paraScoreDic.ContainsKey(item.Key))
            {
                paraScoreDic[item.Key].score = item.Value;
            }
            else
            {
                paraScoreDic.Add(item.Key, new SpeakingScore
                {
                    score = item.Value,
                    recordClip = null,
                    scoreStr = "",
                    fluency = -1,
                    accuracy = -1,
                    integrity = -1,
                });
            }
        }
    }

    /// <summary>
    /// 获取某一组的录音得分
    /// </summary>
    public bool GetParagraph(int index, out string color_str, out AudioClip recordClip, out float sc)
    {
        // The whole panel is hidden for a group with no entry, and the outputs stay empty, null
        // and 0.
        bool b = paraScoreDic.ContainsKey(index);
        color_str = "";
        sc = 0f;
        recordClip = null;
        gameObject.SetActive(b);
        if (b)
        {
            //这句已经测评过
            SetScoreUI(paraScoreDic[index].score, paraScoreDic[index].fluency, paraScoreDic[index].accuracy, paraScoreDic[index].integrity);

            //分数文本重新赋值
            color_str = paraScoreDic[index].scoreStr;
            recordClip = paraScoreDic[index].recordClip;
            // ParagraphSpeaking uses sc to enable the next button, so an unscored group yields 0
            // and keeps it disabled.
            sc = paraScoreDic[index].score;
        }
        return b;
    }
    
    /// <summary>
    /// 当前为第某组的结果 设置结果及改变分数状态
    /// </summary>
    public void ResultScore(int index, float fls, float acs, float ins, float s, string color_Str, AudioClip clip)
    {
        if(!paraScoreDic.ContainsKey(index))
        {
            paraScoreDic.Add(index, null);
        }
        // Any earlier result for the group is replaced as a whole, including its recording and its
        // colored text.
        paraScoreDic[index] = new SpeakingScore(fls, acs, ins, s, color_Str, clip);
        SetScoreUI(s, fls, acs, ins);
    }

    /// <summary>
    /// 刷新得分
    /// </summary>
    private void SetScoreUI(float score, float _fs, float _as, float _is)
    {
        // The badge color and the level text depend only on the overall score.
        scoreImage.color = Tools.GetScoreColor(score);
        scoreImage.transform.Find("ScoreLevel").GetComponent<Text>().text = Tools.GetScoreLevel(score, true);
        // A sub-score of -1 hides its star row, but the stars are still set to that value.
        fluencyStarsCtrl.gameObject.SetActive(_fs != -1);
        fluencyStarsCtrl.SetStar(_fs);
        accuracyStarsCtrl.gameObject.SetActive(_as != -1);
        accuracyStarsCtrl.SetStar(_as);
        integrityStarsCtrl.gameObject.SetActive(_is != -1);
        integrityStarsCtrl.SetStar(_is);
    }
}
