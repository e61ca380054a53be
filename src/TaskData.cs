using System;
using System.Collections.Generic;

/// <summary>
/// 任务Data
/// </summary>
[Serializable]
public class TaskData
{
    /// <summary>
    /// 学习计划任务
    /// </summary>
    public List<TaskObj> plan;
    
}

/// <summary>
/// 任务Obj
/// </summary>
[Serializable]
public class TaskObj
{
    /// <summary>
    /// 任务唯一Id
    /// </summary>
    public int id;
    /// <summary>
    /// 操作时间戳
    /// </summary>
    public int date;
    /// <summary>
    /// 消耗时长
    /// </summary>
    public int prc_date;
    /// <summary>
    /// 预估时长
    /// </summary>
    public int plan_date;
    /// <summary>
    /// 单词学习 = false 课程学习 = true
    /// </summary>
    public bool is_study;
    /// <summary>
    /// 状态值（10 已制作未开始 20 已开始 30 已完成
    /// </summary>
    public int status;
    /// <summary>
    /// 记录列表
    /// </summary>
    public TaskStruct list;
    /// <summary>
    /// 当前总Word数
    /// </summary>
    public int num;
}

/// <summary>
/// ta.sk对象
/// </summary>
[Serializable]
public class TaskStruct
{
    /// <summary>
    /// plan and record share the element type TaskStructObj.
    /// </summary>
    public List<TaskStructObj> plan;
    /// <summary>
    /// 记录
    /// </summary>
    public List<TaskStructObj> record;
}

[Serializable]
public class TaskStructObj
{
    /// <summary>
    /// 任务ID
    /// </summary>
    public int id;
    /// <summary>
    /// 任务名称
    /// </summary>
    public string tag;
    /// <summary>
    /// 书本名称
    /// </summary>
    public string book_name;
    /// <summary>
    /// 书本id
    /// </summary>
    public string book_id;
    /// <summary>
    /// 年级
    /// </summary>
    public string grade;
    /// <summary>
    /// 单元
    /// </summary>
    public string unit;
    /// <summary>
    /// 模块类型
    /// </summary>
    public string mold;
    /// <summary>
    /// 子模块类型
    /// </summary>
    public string mold2;
    /// <summary>
    /// 编号
    /// </summary>
    public int dialogue_index;
    /// <summary>
    /// 唯一id值（仅制作到模块时会使用）
    /// </summary>
    public string uniqueID;
    /// <summary>
    /// 消耗时长
    /// </summary>
    public int prc_date;
    /// <summary>
    /// Sits beside prc_date; the two are separate fields and nothing keeps them in step.
    /// </summary>
    public int spend_time;
    /// <summary>
    /// 分数
    /// </summary>
    public float score;
    /// <summary>
    /// 错误端口（0 正确 1 错误）
    /// </summary>
    public int code;
    /// <summary>
    /// 预估时长
    /// </summary>
    public int estimated_time;
    /// <summary>
    /// 完成率（该值仅供参考
    /// </summary>
    public string rate;
}
/// <summary>
/// 任务分数结构
/// </summary>
[Serializable]
public class TaskScoreObj
{
    /// <summary>
    /// 任务唯一Id
    /// </summary>
    public int id;
    /// <summary>
    /// 模块名称
    /// </summary>
    public string module;
    /// <summary>
    /// 书本名称
    /// </summary>
    public string book_name;
    /// <summary>
    /// 书本id
    /// </summary>
    public string book_id;
    /// <summary>
    /// 年级
    /// </summary>
    public string grade;
    /// <summary>
    /// 单元
    /// </summary>
    public string unit;
    /// <summary>
    /// 模块类型
    /// </summary>
    public string mold;
    /// <summary>
    /// 编号
    /// </summary>
    public int dialogue_index;
    /// <summary>
    /// 唯一id值（仅制作到模块时会使用）
    /// </summary>
    public string uniqueID;
    /// <summary>
    /// 完成率（该值仅供参考
    /// </summary>
    public string rate;
    /// <summary>
    /// 消耗时长
    /// </summary>
    public int prc_date;
    /// <summary>
    /// Stored alongside prc_date; nothing here derives one from the other.
    /// </summary>
    public int spend_time;
    /// <summary>
    /// 分数
    /// </summary>
    public float score;
    /// <summary>
    /// 计数
    /// </summary>
    public int count;
}


/// <summary>
/// 返回任务页面时返回数据
/// </summary>
[Serializable]
public class TaskWebData
{
    /// <summary>
    /// An int, while GetPaperData.code is a string, so error checks differ between the two
    /// responses.
    /// </summary>
    public int code;
    public TaskData data;
}

/// <summary>
/// 返回考试页面时返回的数据
/// </summary>
[Serializable]
public class TaskWebExamData
{
    /// <summary>
    /// Same int code convention as TaskWebData.
    /// </summary>
    public int code;
    public TaskExamData data;
}
/// <summary>
/// 考试页面返回的数据
/// </summary>
[Serializable]
public class TaskExamData
{
    /// <summary>
    /// 通过的考试列表
    /// </summary>
    public List<string> wordList;
}
