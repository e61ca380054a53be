/*
 * Assembled exam papers: a paper holds typed sections, each section holds topics, and each topic
 * holds a single or a complex choice problem, the user's essay response, a teacher comment and a
 * history of attempts. A complex problem nests several questions, each with its own options,
 * answers and user answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ExaminationData
{
    [Serializable]
    public class WordData
    {
        public string word;
        public List<int> ids;
    }

    public string id;
    public string did;
    public string paperID;
    public string author;
    public string date;
    public string tpName;
    public float totalScore;
    public int esTime;
    public float self_score;
    public string self_time;
    /// <summary>
    /// Sections are kept in list order; totalScore and eachScore are stored values and are not
    /// computed from the topics.
    /// </summary>
    public List<ExaminationPaperDate> tp;
    public List<WordData> words;
}

[Serializable]
public class ExaminationPaperDate
{
    public string type;
    public float totalScore;
    public float eachScore;
    public List<ExaminationTopicDate> topic;
}
[Serializable]
public class ExaminationTopicDate
{
    public int topicID;
    public int estimatedTime;
    public int type;
    public string titleid;
    public string gradeMain;
    public List<string> gradeSub;
    public string typeMain;
    public string typeSub;
    public string typeid;
    public string labels;
    /// <summary>
    /// single and complex share one type; a complex problem uses its questions list for the nested
    /// sub-questions.
    /// </summary>
    public ExaminationChoiseProblemDate single;
    public ExaminationChoiseProblemDate complex;
    public float duration;// 用毫秒计
    public int nodeId;// 题目在系统中数据库的id
    public EssayEvalute.EssayEvaluteData.Response userEssayAnswers;
    public string teacherComment;
    public List<Examination_MistakesRecordData> record;// 做题记录
}
[Serializable]
public class ExaminationChoiseProblemDate
{
    public List<string> title;
    public string titleDesc;
    public string listeningAudio;
    public string listeningText;
    public List<ExaminationOptionDate> options;
    public string optionsType;
    public List<ExaminationQuestionDate> questions;
    public List<string> answers;
    public List<string> userAnswers;
    public List<string> grammar;
    public List<string> analysis;
    public List<string> correction;
    public string remarks;
    public bool isDo;
    public bool isRight;
    public int id;

    /// <summary>
    /// Finds an option by id with SingleOrDefault: null when none matches, an exception when two
    /// options share the id or when options is null.
    /// </summary>
    public ExaminationOptionDate Option(string pID)
    {
        var k = options.Where(obj => obj.id == pID).SingleOrDefault();
        return k;
    }
}
[Serializable]
public class ExaminationOptionDate
{
    public string id;
    public string op;
}
[Serializable]
public class ExaminationQuestionDate
{
    public bool isDo;
    public bool isRight;
    public int id;
    public List<string> title;
    public string listeningAudio;
    public List<ExaminationOptionDate> options;
    public string optionsType;
    public List<string> answers;
    public List<string> userAnswers;
    public List<string> grammar;
    public List<CorrectWQDateStruct> userAnswers_CorrectWQ;//纠正问句
    public string remarks;
}

/// <summary>
/// One attempt in a topic's record: its date, a numeric result and the answers given.
/// </summary>
[Serializable]
public class Examination_MistakesRecordData
{
    public string date;
    public int result;
    public List<string> userAnswers;
}
