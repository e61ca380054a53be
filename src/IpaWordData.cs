using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ipa对应单词表
/// </summary>
[System.Serializable]
public class IpaWordData
{
    /// <summary>
    /// 音标单词库
    /// </summary>
    public List<IpaWordsObj> ipawords;

    /// <summary>
    /// 查找对应IPA
    /// </summary>
    /// <param name="pIpa"></param>
    /// <returns></returns>
    public IpaWordsObj IpaWord(string pIpa)
    {
        // SingleOrDefault returns null when no entry has this ipa and throws when two do, so ipa
        // values must be unique. A null ipawords list throws here.
        return ipawords.Where(obj => obj.ipa == pIpa).SingleOrDefault();
    }

    /// <summary>
    /// 语音单词数据
    /// </summary>
    [System.Serializable]
    public class IpaWordsObj
    {
        /// <summary>
        /// IPA音标
        /// </summary>
        public string ipa;
        /// <summary>
        /// IPA对应的单词列表
        /// </summary>
        public List<string> words;
    }
}
