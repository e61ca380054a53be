using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 跑步模块数据缓存
/// </summary>
[System.Serializable]
public class RunTaskData
{
    /// <summary>
    /// 课程id
    /// </summary>
    public string courseId;
    /// <summary>
    /// 版本
    /// </summary>
    public string version;
    /// <summary>
    /// 年级
    /// </summary>
    public int grade;
    /// <summary>
    /// 单元
    /// </summary>
    public int unit;
    /// <summary>
    /// 跑步开始时间
    /// </summary>
    public string startTime;
    /// <summary>
    /// 跑步结束时间
    /// </summary>
    public string endTime;
    /// <summary>
    /// 学习页开始时间
    /// </summary>
    public string practiceStartTime;
    /// <summary>
    /// 学习页结束时间
    /// </summary>
    public string practiceEndTime;
    /// <summary>
    /// 徽章部分的所得积分
    /// </summary>
    public int badgeScore;
    /// <summary>
    /// 总得分
    /// </summary>
    public int totalScore;
    /// <summary>
    /// 该次考试的全部得分情况
    /// </summary>
    public int examScore;
    /// <summary>
    /// 如果是自定义考试，所选的考试类型
    /// </summary>
    public CustomExamType type;
    /// <summary>
    /// 做了的题型列表
    /// </summary>
    public List<ProblemScore> titleList;
    /// <summary>
    /// 学到内容的ID（完成记录）
    /// </summary>
    public List<ElementData> elementList;
}

/// <summary>
/// 考试题分数结构
/// </summary>
[System.Serializable]
public class ExamScore
{
    /// <summary>
    /// 考试id
    /// </summary>
    public string id;
    /// <summary>
    /// 分数
    /// </summary>
    public int score;
    /// <summary>
    /// 存下做了的一些题
    /// </summary>
    public List<ProblemScore> problemList;
}
/// <summary>
/// 考题分数结构
/// </summary>
[System.Serializable]
public class ProblemScore
{
    /// <summary>
    /// 考题Id
    /// </summary>
    public string qid;
    /// <summary>
    /// 该题分数
    /// </summary>
    public int score;
    /// <summary>
    /// 考题类型
    /// </summary>
    public ExamType examType;
    /// <summary>
    /// 选择题的答案选项
    /// </summary>
    public string answer;
    /// <summary>
    /// 选择题的选项的分数
    /// </summary>
    public List<WordBankData.WordBankObj.CharaObj> charalist;
}
