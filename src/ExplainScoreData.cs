/*
 * Serializable shapes for the score upload and the web reply. ExplainScoreData is the record
 * filled by Explain and ScorePanel_ChoiseProblem. The reply nests a record with four per-stage
 * results, and ExplainScoreAnswers lists per-question answers.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 讲解成绩
/// </summary>
[Serializable]
public class ExplainScoreData
{
    public string grade; //年级
    public string mold; //模块ID
    /// <summary>
    /// Parsed from Tools.GetTimeStamp text; spend_time is derived, in seconds, from the gap between
    /// b_ts and e_ts.
    /// </summary>
    public int b_ts;  //开始时间
    public int e_ts; //结束时间
    public int spend_time; //用时
    public float score; //分数
    /// <summary>
    /// Set to the current page on quitting a lesson, and to fixed values after a choice session.
    /// </summary>
    public string schedule;
    public string rate;
    public int is_end;
    public int genre; //课型
}

[Serializable]
public class ExplainScoreWebData
{
    public string code;
    public string info;
    public ExplainScoreWebStruct data;
}

[Serializable]
public class ExplainScoreWebStruct
{
    public ExplainScoreWebObj record;
}

[Serializable]
public class ExplainScoreWebObj
{
    public ExplainScoreWebObjStruct first_test;
    public ExplainScoreWebObjStruct interactive_video;
    public ExplainScoreWebObjStruct topic_practice;
    public ExplainScoreWebObjStruct last_test;
}

[Serializable]
public class ExplainScoreWebObjStruct
{
    public float score;
    public string schedule;
    public int is_end;
    public float study;
}

[Serializable]
public class ExplainScoreAnswers
{
    public List<ExplainScoreAnswersObj> answers;
}

[Serializable]
public class ExplainScoreAnswersObj
{
    public string id;
    public string answer;
    public string right;

    public ExplainScoreAnswersObj(string id,string answer,string right)
    {
        this.id = id;
        this.answer = answer;
        this.right = right;
    }
}
