using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// The JSON key is "paragraphebank" with that spelling; renaming the field stops it from
/// deserializing.
/// </summary>
[System.Serializable]
public class ParagraphBankData
{
    public string account;
    public List<ParagraphBankObj> paragraphebank;

    /// <summary>
    /// 文章词库对象
    /// </summary>
    [System.Serializable]
    public class ParagraphBankObj
    {
        /// <summary>
        /// Paragraph页面传递过来的PID
        /// </summary>
        public string id;
        /// <summary>
        /// 跟读综合分
        /// </summary>
        public int overall;       
        /// <summary>
        /// 准确度
        /// </summary>
        public int accuracy;
        /// <summary>
        /// 流畅度
        /// </summary>
        public int fluency;
        /// <summary>
        /// 完整度
        /// </summary>
        public int integrity;
        /// <summary>
        /// 第几遍朗读文章文本
        /// </summary>
        public int saidtimes;
        /// <summary>
        /// 判断此文章是否学过
        /// </summary>
        public bool isLearned;
        /// <summary>
        /// 每个单词的数据
        /// </summary>
        public List<WordBankData.WordBankObj.CharaObj> wordList;
    }
}
/// <summary>
/// Not Serializable, so it only lives in memory. The casing differs from ParagraphBankObj
/// (FluencyOverall against fluency).
/// </summary>
public class ParAndDiaScoreData 
{
    public string content;
    public int FluencyOverall;
    public int Integrity;
    public int Accuracy;
    public List<WordBankData.WordBankObj.CharaObj> wordList;
}
[System.Serializable]
public class ParagraphData
{
    public List<ParagraphObj> paragraphlist;
    /// <summary>
    /// Returns null for an unknown id and throws on duplicate ids or a null list.
    /// </summary>
    public ParagraphObj Paragraph(string pId)
    {
        return paragraphlist.Where(obj => obj.id == pId).SingleOrDefault();
    }
    [System.Serializable]
    public class ParagraphObj
    {
        /// <summary>
        /// 文章id
        /// </summary>
        public string id;
        /// <summary>
        /// 文章
        /// </summary>
        public List<string> sentences;
        /// <summary>
        /// 翻译
        /// </summary>
        public List<string> chinese;
    }
}
