/*
 * Serializable classes with public fields that a serializer such as JsonUtility maps by field
 * name. They hold paper lists, correction records, answer-and-score payloads, wrong-word
 * corrections, score-panel figures and group entries. ExaminationScoreData is the only class with
 * behaviour: a lookup that adds a per-type score entry when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class ExaminationWebListData
{
    /// <summary>
    /// Paper lists are nested one level down, split into privateGroups and publicGroups lists of
    /// the same entry type.
    /// </summary>
    public ExaminationWebListDataObj data;

}
[Serializable]
public class ExaminationWebListDataObj
{
    public List<ExaminationPaperData> privateGroups;
    public List<ExaminationPaperData> publicGroups;
}

[Serializable]
public class ExaminationPaperData
{
    public string did;//试卷分组
    public string paperID;//试卷id
    public string author;//作者
    public string date;//时间
    public int dateTs;//时间时间戳
    public string tpName;//卷子名称
    public int totalScore;//总分
    public string estimatedTime;//预计时间
    public string status;//是否批改 0：未批改1：已批改
}

[Serializable]
public class ExaminationWebData
{
    /// <summary>
    /// code is a string here, while wrappers such as ExaminationMistakesListWebData and
    /// ExaminationScorePanelWebData declare it as an int.
    /// </summary>
    public string code;
    public ExaminationData data;
}
[Serializable]
public class ExaminationWebDataStruct
{
    public int esTime;
    /// <summary>
    /// Pairs an int esTime with the paper payload in tp.
    /// </summary>
    public ExaminationData tp;
}

/// <summary>
/// 批改记录接口数据
/// </summary>
[Serializable]
public class ExaminationWebRecordData
{
    public List<ExaminationRecordData> data;
}
/// <summary>
/// 批改记录
/// </summary>
[Serializable]
public class ExaminationRecordData
{
    public string recordID;//这条批改的id
    public string tpName;//卷子名称
    public string date;//时间
    public string spendTime;//答题用时
    public float score;//得分
    public string markStatus;//批改状态
    public string markDate;//批改时间
}

/// <summary>
/// 批改后传回试卷数据
/// </summary>
[Serializable]
public class ExaminationScoreData
{
    public string did;
    public string pid;
    public float score;
    public int spendTime;
    public int writing; //是否书写过 1是批改 0是答卷
    public ExaminationScoreDetail details;
    public SubjectExaminationScoreDetail subjectdetails;
    public int rightNum;
    public int allNum;
    public List<ExaminationTypeScore> examinationTypeScoreList;
    public ExaminationNewTaskScore newTaskDetails;
    public ExaminationNewTaskUnitScore newTaskUnitDetails;


    /// <summary>
    /// 查找当前题型是否存在
    /// </summary>
    /// <param name="pType"></param>
    public ExaminationTypeScore FindExaminationTypeScore(string pType,int pTypeNum)
    {
        // Where throws ArgumentNullException if examinationTypeScoreList is null, and
        // SingleOrDefault throws InvalidOperationException if two entries share the type.
        // Otherwise this yields the match or null.
        var findType = examinationTypeScoreList.Where(obj => obj.type == pType).SingleOrDefault();
        if (findType == null)
        {
            // A missing type is appended with zero counts and the given typeNum. Repeated calls
            // with the same pType therefore return the same object, and the typeNum of an existing
            // entry is never updated.
            findType = new ExaminationTypeScore();
            findType.type = pType;
            findType.typeNum = pTypeNum;
            examinationTypeScoreList.Add(findType);
        }
        return findType;
    }
}
[Serializable]
public class ExaminationTypeScore
{
    public string type;
    public int rightNum;
    public int allNum;
    /// <summary>
    /// Set only when FindExaminationTypeScore creates the entry.
    /// </summary>
    public int typeNum;
}
[Serializable]
public class ExaminationScoreDetail
{
    public List<ExaminationScoreDetailStruct> data;
}
[Serializable]
public class ExaminationScoreDetailStruct
{
    /// <summary>
    /// answers1, answers2 and answers3 hold three different shapes: flat strings, wrapped string
    /// lists, and correction structs.
    /// </summary>
    public string tid;
    public float duration;
    public int tNum;
    public int nodeId;
    public List<string> answers1;
    public List<ExaminationScoreDetailStructData> answers2;
    public List<CorrectWQDateStruct> answers3;
    /// <summary>
    /// This wrapper makes answers2 a list of objects that each hold a string list. Unity's
    /// JsonUtility can serialize that shape, but it cannot serialize a bare nested list.
    /// </summary>
    [Serializable]
    public class ExaminationScoreDetailStructData
    {
        public List<string> answers;
    }
}
[Serializable]
public class ExaminationNewTaskScore
{
    public List<ExaminationNewTaskScoreStruct> data;

}
[Serializable]
public class ExaminationNewTaskScoreStruct
{
    public string id;
    public int score;
    public List<string> answers;

}
[Serializable]
public class ExaminationNewTaskUnitScore
{
    public List<ExaminationNewTaskUnitScoreStruct> data;

}
[Serializable]
public class ExaminationNewTaskUnitScoreStruct
{
    public string id;
    public int score;
    public List<List<string>> answers;

}
[Serializable]
public class SubjectExaminationScoreDetail
{
    public List<SubjectExaminationScoreDetailStruct> data;
}
[Serializable]
public class SubjectExaminationScoreDetailStruct
{
    /// <summary>
    /// Same layout as ExaminationScoreDetailStruct, except that tid is an int and the class has its
    /// own nested wrapper type.
    /// </summary>
    public int tid;
    public float duration;
    public int tNum;
    public int nodeId;
    public List<string> answers1;
    public List<ExaminationScoreDetailStructData> answers2;
    public List<CorrectWQDateStruct> answers3;
    [Serializable]
    public class ExaminationScoreDetailStructData
    {
        public List<string> answers;
    }
}


/// <summary>
/// 批改记录接口数据
/// </summary>
[Serializable]
public class ExaminationWebScoreData
{
    public string code;
    public List<ExaminationPaperDate> data;

}

/// <summary>
/// 辅助结构   改写  增加 删除  修改
/// </summary>
[Serializable]
public class CorrectWQDate
{
    /// <summary>
    /// Wraps the correction list so it can be serialized as an object with an answers field.
    /// </summary>
    public List<CorrectWQDateStruct> answers;
}
[Serializable]
public class CorrectWQDateStruct
{
    public string word;     // 单词   type=1,表示判断错误，word为选项
    public string modify;   // 应该修改为
    public string status;   // 1 正确，2错误
    public string mystatus;
    public string myword;
}

[Serializable]
public class ExaminationMistakesListWebData
{
    /// <summary>
    /// Each entry pairs a title list with type and typeid strings.
    /// </summary>
    public List<ExaminationMistakesWebData> data;
    public int code;
}
[Serializable]
public class ExaminationMistakesWebData
{

    public List<ExaminationTopicDate> title;
    public string type;
    public string typeid;

}

/// <summary>
/// 分数面板
/// </summary>
[Serializable]
public class ExaminationScorePanelWebData
{
    public List<ExaminationScorePanelData> data;
    public int code;
}
[Serializable]
public class ExaminationScorePanelData
{
    public string paperName;
    public int pid;
}
[Serializable]
public class ExaminationScorePanelAllScoreWebData
{
    public int code;
    public ExaminationScorePanelAllScoreWebDataObj data;
}
[Serializable]
public class ExaminationScorePanelAllScoreWebDataObj
{
    public string title;
    public float score;
    public float time;
    public int star;
    public float school_score;
    public float school_time;
    /// <summary>
    /// Per-entry figures, each holding its own score, average, wrong count, star and school values
    /// beside the overall ones above.
    /// </summary>
    public List<ExaminationScorePanelAllScoreWebDataObjStruct> data;
}
[Serializable]
public class ExaminationScorePanelAllScoreWebDataObjStruct
{
    public string mold;
    public int esTime;
    public int num;
    public int total;
    public float score;
    public float avg_score;
    public float avg_time;
    public int wrong;
    public int star;
    public float school_score;
    public float school_time;
}
[Serializable]
public class ExaminationScorePanelChartWebData
{
    public int code;
    public List<ExaminationScorePanelChartWebDataObj> data;
}
[Serializable]
public class ExaminationScorePanelChartWebDataObj
{
    public int date;
    public float score;
    public float time;
}


[Serializable]
public class ExaminatioMistakesTimeWebData
{
    public int esTime;
    public string paperID;
    public int tCounts;
}
[Serializable]
public class ExaminatioGroupData
{
    public int id;
    public string name;
    public int update;

}
