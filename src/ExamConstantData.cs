/*
 * Exam paper structure: a paper holds topics, each topic holds problem types, and each problem
 * type holds its own list of choice questions. A question carries options, right answers and the
 * user's answers and scores. Answers on ChoiseProblem are lists, so one question can hold several
 * answers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ExamConstanData
{
    public string test_level;
    public string test_type;
    public string paper_id;
    public int time;
    public int total_score;
    public float self_score;
    /// <summary>
    /// Each topic groups problem types under a part title and has its own audio field, in addition
    /// to the audio fields on each problem.
    /// </summary>
    public List<TopicsDate> topics;
}
[Serializable]
public class TopicsDate
{
    public string title_part;
    public string title_type;
    public string audio;
    public List<ProblemType> title_list;
}
[Serializable]
public class ProblemType
{
    public int id;
    public string serial;
    public string problem_desc;
    public string title_type;
    public string title_typeid;
    public int topic_num;
    public float topic_score;
    public int list_length;
    public string title_id;
    public string title;
    public string title_image;
    public string audio;
    public string audioscript;
    
    public List<string> title_points;
    public List<Option> title_options;

    /// <summary>
    /// ChoiseProblem here is the top-level class declared below, not the nested
    /// ChoiseProblemData.ChoiseProblem.
    /// </summary>
    public List<ChoiseProblem> problem_list;    // 答题选题数据
    public string analyzes;                    // 全文解析
    public string explain;                    // 解析
    public string comment;                    // 评语
    public string test_level;
    public string paper_id;
    public string test_type;
    public int classify_type;//分类
}
/// <summary>
/// isDo and isRight are plain stored flags; nothing in this class works them out from the answer
/// lists. The int id is separate from the string title_id.
/// </summary>
[Serializable]
public class ChoiseProblem
{
    public string title_id;                         // 题目id
    public string title;                            // 题目
    public string image;                            // 图片
    public string audio;                            // 音频
    public List<Option> options;                    // 选项
    public List<string> right_answers;              // 正确答案
    public List<string> selfAnswer;                 // 自选答案
    public string audioscript;                      // 录音文稿
    public bool isDo;                               // 是否做过
    public bool isRight;                            // 所有类型的答案都是否正确
    public List<float> user_score;                  //分数数组
    public List<string> user_answer;                //答案数组
    public string analyzes;                         // 解析
    public string explain;                    // 解析
    public string comment;                    // 评语
    public int id;                             //客户端保存口语分数用的id
    public string title_points;                     //嵌套题干
}

[Serializable]
public class Option
{
    public string id;
    public string type;
    public string option;
}
