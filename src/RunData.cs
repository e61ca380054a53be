using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 跑步任务数据
/// </summary>
public class RunData
{
    /// <summary>
    /// 现阶段可展示的单元
    /// </summary>
    public int unitindex;

    /// <summary>
    /// 跑步进程
    /// </summary>
    public float runProgress;
    /// <summary>
    ///紧急时间
    /// </summary>
    public float totalTime;
    /// <summary>
    /// PK页面的单词列表
    /// </summary>
    public List<string> wordList;
    /// <summary>
    /// 文章Dictionary
    /// </summary>
    public Dictionary<string, ParagraphData.ParagraphObj> paragraphDict;
    /// <summary>
    /// 会话Dictionary
    /// </summary>
    public Dictionary<string, DialogueObj> dialogueDict;
}
