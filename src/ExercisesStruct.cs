/*
 * Exercise catalog and statistics data. Subjects hold phases, phases hold grades, editions hold
 * grades found by book version, and the knowledge and wrong-question trees nest through children
 * lists of their own type. The remaining types are flat records for progress, calendars, daily
 * counts, homework, exam records and module links. Phase and grade lookups go by list position,
 * catch any failure, log it and return null, while the edition lookup matches a field instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ExercisesSubject
{
    public int id;
    public string courseName;
    public List<ExercisesPharse> ver_list;

    /// <summary>
    /// Looks up by position in ver_list, not by the pharseId field: PharseData(2) returns the third
    /// entry whatever its pharseId is. An out-of-range index or a null list throws inside the try,
    /// is logged, and yields null, so callers must check the result for null.
    /// </summary>
    public ExercisesPharse PharseData(int pharseId)
    {
        ExercisesPharse data = null;
        try
        {
            data = ver_list[pharseId];
        }
        catch (System.Exception)
        {
            Debug.Log("null PharseData");
        }
        return data;
    }
}

[Serializable]
public class ExercisesPharse
{
    public int pharseId;
    public string level;
    public string bookName;
    public List<ExercisesGrade> children;

    /// <summary>
    /// Follows the same pattern as PharseData: children[gradeId] by position and null on any
    /// exception, and the log text still reads "null PharseData".
    /// </summary>
    public ExercisesGrade GradeData(int gradeId)
    {
        ExercisesGrade data = null;
        try
        {
            data = children[gradeId];
        }
        catch (System.Exception)
        {
            Debug.Log("null PharseData");
        }
        return data;
    }
}

[Serializable]
public class ExercisesEdition
{
    public int editionId;
    public string name;
    public List<ExercisesGrade> list;
    /// <summary>
    /// Unlike GradeData on ExercisesPharse, this matches the bookVerId field rather than a list
    /// position; no match gives null and duplicate bookVerId values throw.
    /// </summary>
    public ExercisesGrade GradeData(int gradeId)
    {
        var g = list.Where(obj => obj.bookVerId == gradeId).SingleOrDefault();
        return g;
    }
}
[Serializable]
public class ExercisesGrade
{
    public int bookVerId;
    public string gradeName;
    public int gradeId;
    public int baseId;
    public int selected;
}

/// <summary>
/// The children list holds nodes of this same type, so knowledge points can nest to any depth; a
/// node with no children ends its branch.
/// </summary>
[Serializable]
public class ExercisesKnowledge
{
    public int id;
    public string name;
    public List<ExercisesKnowledge> children;
}

[Serializable]
public class ExercisesBook
{
    public int baseId;
    public List<ExercisesKnowledge> data;
}

[Serializable]
public class ExercisesUnit
{
    public int id;
    public string name;
    public int unit;
}

/// <summary>
/// A generic wrapper, so a response whose payload is a bare list can be read through one data field
/// for any element type.
/// </summary>
[Serializable]
public class ListData<T>
{
    public List<T> data;
}

[Serializable]
public class ExercisesModule
{
    public int mode1;
    public int mode2;
    public int mode2_number;
    public int mode2_next_date;
}

/// <summary>
/// 每月做题记录数据解析
/// </summary>
[Serializable]
public class MonthlyRecordsData {
    /// <summary>
    /// // 日期（第几天）
    /// </summary>
    public int day;
    /// <summary>
    /// 教师布置的作业 tp tinyint(1) 是否有教师布置的作业 0 没有 1 有，非必要字段
    /// </summary>
    public int tp;
    /// <summary>
    /// // 考试（智能组卷） autoTp tinyint(1) 是否有完成的智能组卷 0 没有 1 有 ，非必要字段
    /// </summary>
    public int autoTp;
    /// <summary>
    /// // 错题（占时没有做错题本功能） topic tinyint(1) 是否有错题 0 没有 1 有，非必要字段
    /// </summary>
    public int topic;
    /// <summary>
    /// // 是否有成就
    /// </summary>
    public int type;
}

[Serializable]
public class WrongSubjectData
{
    public int id;
    public string value;
}

[Serializable]
public class WrongPharseData
{
    public int id;
    public string bookName;
    public string level;
    public List<WrongGradeData> children;
}

[Serializable]
public class WrongGradeData
{
    public int id;
    public string gradeName;
    public List<WrongUnitsData> tree;
}

/// <summary>
/// Nests itself the same way as ExercisesKnowledge and forms the unit tree under a wrong-question
/// grade.
/// </summary>
[Serializable]
public class WrongUnitsData
{
    public int id;
    public string name;
    public List<WrongUnitsData> children;
}

[Serializable]
public class WrongKnowledgeData
{
    public int id;
    public string name;
}

/// <summary>
/// Fields ending in 1 and in 2 hold two matching sets of total, already, master and notMaster
/// counts, each with its own grade field, while version and usetime are shared.
/// </summary>
[Serializable]
public class LearnProgressData
{
    public string date;
    public int total1;
    public int already1;
    public int master1;
    public int notMaster1;
    public int usetime;
    public string grade1;
    public string grade2;
    public string version;
    public int total2;
    public int already2;
    public int master2;
    public int notMaster2;
}

[Serializable]
public class TopicCountData
{
    public string date;
    public int total;
    public int rate;
}

[Serializable]
public class WeakKnowledgeData
{
    public string name;
    public int total;
    public int rate;
    public string grade1;
    public string grade2;
    public string version;
    public List<int> tree_id;
}

[Serializable]
public class StudyCalendarData
{
    public int ts;
    public int total;
    public int correct_num; //答对数
    public int accuracy;
    public string date;
}

/// <summary>
/// The totals and accuracy here sit beside a list of the same figures split by diff.
/// </summary>
[Serializable]
public class TodayTopicsData
{
    public int total;
    public int correct_num;
    public float accuracy;
    public List<TodayTopicsStruct> list;
}

[Serializable]
public class TodayTopicsStruct
{
    public int diff;
    public int total;
    public int correct_num;
    public float accuracy;
}

[Serializable]
public class HomeworkRecordData
{
    public int id;
    public string name;
}

[Serializable]
public class SubjectExaminationRecordData
{
    public int rid;// 记录id
    public string name;// 试卷名称
    public string date;// 完成日期
    public string spendTime;// 完成时间
    public int rate;// 正确率
}

[Serializable]
public class SubjectExaminationTitltData
{
    public string verName;
    public List<SubjectExaminationTitltStruct> units;
}

[Serializable]
public class SubjectExaminationTitltStruct
{
    public string unit;
    public int total;// 总题数
    public int right;// 答对数
}

[Serializable]
public class HomeworkTypeStruct
{
    public string type;
    public int correct_num;
    public int total_num;
    public int rate;
}

[Serializable]
public class HomeworkTypeData
{
    public int correct_num;
    public int total_num;
    public int rate;
    public List<HomeworkTypeStruct> list;
}

/// <summary>
/// Holds two entries, ppt and video, each with a status and a link.
/// </summary>
[Serializable]
public class ExercisesModule_Knowledge
{
    public ExercisesModule_KnowledgeData ppt;
    public ExercisesModule_KnowledgeData video;
}

[Serializable]
public class ExercisesModule_KnowledgeData
{
    public int status;
    public string link;
}

[Serializable]
public class ExercisesLastRecordData
{
    public string courseName;
    public string level;
    public string bookName;
    public string gradeName;
    public int baseId;
    public int bookVerId;
    public int topId;
}
