/*
 * Serializable word check result: the CheckerData fields plus questionInfos, a list of
 * WordQuestion items. Each item has an id, a numeric type, options, a right answer and a character
 * list.
 */
using System.Collections.Generic;

/// <summary>
/// 单词测评数据
/// </summary>
[System.Serializable]
public class WordCheckerData : CheckerData
{
    public List<WordQuestion> questionInfos;

    /// <summary>
    /// 题目
    /// </summary>
    [System.Serializable]
    public class WordQuestion : Question
    {
        public string id;
        public int type;  // 0：看单词选意思,1：看意思选单词,2：看音频选单词，3：看音频写句子，4：看单词读音，5：看句子读音,6:看提示语写句子
        public List<Option> options;
        /// <summary>
        /// Compared with answer by exact string equality when results are reviewed.
        /// </summary>
        public string right_Answer;
        public List<WordBankData.WordBankObj.CharaObj> charalist;

        [System.Serializable]
        public class Option
        {
            public string id;
            public string content;
        }
    }
}
