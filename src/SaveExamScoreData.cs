/*
 * Holds the answer data submitted for a paper: per-topic score and answer lists, the total score
 * and the time taken. FindTopic returns the topic for a title id, giving null when none matches
 * and throwing when two share the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 保存答题数据，提交试卷
/// </summary>
[Serializable]
public class SaveExamScoreData
{
    [Serializable]
    public class Topic
    {
        public string title_id;
        public string title_typeid;
        public List<float> score_list;
        public List<string> answer_list;
    }
    public string test_level;
    public string test_type;
    public string paper_id;
    public float test_scores;
    public int take_time;
    public List<Topic> results;

    public Topic FindTopic(string id)
    {
        var g = results.Where(t => t.title_id == id).SingleOrDefault();
        return g;
    }
}
