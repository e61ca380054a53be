using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class SentenceBankData
{
    /// <summary>
    /// 账户
    /// </summary>
    public string account;
    /// <summary>
    /// 句子库内容 单词对象列表
    /// </summary>
    public List<SentenceBankObj> sentencebank;

    /// <summary>
    /// 句子库对象
    /// </summary>
    [System.Serializable]
    public class SentenceBankObj
    {
        /// <summary>
        /// 句子索引
        /// </summary>
        public string id;
        /// <summary>
        /// 	句子类型0简单1困难
        /// </summary>
        public int type;
        /// <summary>
        /// 得分
        /// </summary>
        public int score;
        /// <summary>
        /// 准确度
        /// </summary>
        public int accuracy;
        /// <summary>
        /// 完整度
        /// </summary>
        public int integrity;
        /// <summary>
        /// 流畅度
        /// </summary>
        public int fluency;
        /// <summary>
        /// 朗读次数
        /// </summary>
        public int saidtimes;
        /// <summary>
        /// 判断该句子是否学过
        /// </summary>
        public bool isLearned;
        /// <summary>
        /// 每个单词的数据
        /// </summary>
        public List<WordBankData.WordBankObj.CharaObj> wordList;
        /// <summary>
        /// 对话内容
        /// </summary>
        public string sentencetext;
    }
}
