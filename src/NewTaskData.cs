using System;
using System.Collections.Generic;

/// <summary>
/// 任务Data
/// </summary>
[Serializable]
public class MasteryData
{
    /// <summary>
    /// 总掌握积分
    /// </summary>
    public int masterscore;
    /// <summary>
    /// 个人获得金币数
    /// </summary>
    public int gold;
    /// <summary>
    /// 总学习时长
    /// </summary>
    public float totaltime;
    /// <summary>
    /// 获得徽章总数
    /// </summary>
    public int badgetotal;
    /// <summary>
    /// 单词掌握总数
    /// </summary>
    public int wordtotal;
    /// <summary>
    /// 文章掌握总数
    /// </summary>
    public int paragraphtotal;
    /// <summary>
    /// 考试题型总数
    /// </summary>
    public int examtotal;

    /// <summary>
    /// 模块掌握数据
    /// </summary>
    public List<ElementData> elementlist = new List<ElementData>();
}
/// <summary>
/// 新任务课件
/// </summary>
[Serializable]
public class TaskCourseWebData
{
    /// <summary>
    /// Stays null when the JSON has no "course" key; callers should check it before iterating.
    /// </summary>
    public List<TaskCourseData> course;
}
/// <summary>
/// 新任务课程包数据
/// </summary>
[Serializable]
public class TaskCourseData
{
    /// <summary>
    /// 课程包名称
    /// </summary>
    public string courseName;
    /// <summary>
    /// 年级数据
    /// </summary>
    public List<TaskGradeData> grade;
}
/// <summary>
/// 年级数据
/// </summary>
[Serializable]
public class TaskGradeData
{
    /// <summary>
    /// 课程id（单词课程包对应的课程id）
    /// </summary>
    public string courseId;
    /// <summary>
    /// 年级Id
    /// </summary>
    public int gradeId;
    /// <summary>
    /// 年级名称
    /// </summary>
    public string gradeName;
    /// <summary>
    /// 年级下的所有单元
    /// </summary>
    public List<string> units;
}
/// <summary>
/// 书架数据
/// </summary>
[Serializable]
public class TaskBookShelfData
{
    /// <summary>
    /// 年级
    /// </summary>
    public string gradeType;
    /// <summary>
    /// 单词课程包名称
    /// </summary>
    public string name;

   

    /// <summary>
    /// 书架构造
    /// </summary>
    /// <param name="gradeType">年级</param>
    /// <param name="name">单词课程包名称</param>
    public TaskBookShelfData(string gradeType,string name)
    {
        // There is no parameterless constructor, so a deserializer has to map the JSON keys onto
        // gradeType and name to build this type.
        this.gradeType = gradeType;
        this.name = name;
    }
}
/// <summary>
/// 获取用户缓存的书架数据
/// </summary>
[Serializable]
public class TaskBookShelfWeb
{
    /// <summary>
    /// Read-side wrapper keyed "bookshelf"; the write side in SetTaskBookShelfWeb uses "data"
    /// instead, so the two are not interchangeable.
    /// </summary>
    public List<TaskBookShelfData> bookshelf;
}
/// <summary>
/// 设置书架数据
/// </summary>
[Serializable]
public class SetTaskBookShelfWeb
{
    /// <summary>
    /// Same list type as TaskBookShelfWeb.bookshelf, but serialized under the key "data".
    /// </summary>
    public List<TaskBookShelfData> data;
}
/// <summary>
/// 新任务数据
/// </summary>
[Serializable]
public class NewTaskData
{
    /// <summary>
    /// 课程id
    /// </summary>
    public string courseId;
    /// <summary>
    /// The field names must match the JSON keys exactly, because there are no JsonProperty
    /// attributes to rename them.
    /// </summary>
    public string wordCourseName;
    public string gradeName;
    /// <summary>
    /// Kept separate from units, so start tasks are not tied to any unit.
    /// </summary>
    public List<NewTaskStruct> startTest;
    public List<NewTaskUnitData> units;
}
/// <summary>
/// 新任务单元数据
/// </summary>
[Serializable]
public class NewTaskUnitData
{
    public string unitName;
    /// <summary>
    /// A string rather than a number, so it must be parsed before it can be compared or summed.
    /// </summary>
    public string completeRate;
    public List<NewTaskStruct> task;
}
/// <summary>
/// 新任务结构
/// </summary>
[Serializable]
public class NewTaskStruct
{
    public string tagName;
    public string moduleId;
    public string moduleName;
    public string taskModuleName;
    /// <summary>
    /// esTime and duration are ints in the same unit as esTime in NewTaskScoreObj, which says it
    /// holds an estimated duration.
    /// </summary>
    public int esTime;
    public int index;
    public string taskId;
    public string studyDate;
    public int duration;
    public int score;
    /// <summary>
    /// makeStatus and openStatus are independent flags; the code does not enforce any combination
    /// of the two.
    /// </summary>
    public bool makeStatus;
    public bool openStatus;
}
/// <summary>
/// 成绩上传数据
/// </summary>
[Serializable]
public class NewTaskScoreObj
{
    /// <summary>
    /// 课本版本名称
    /// </summary>
    public string bookName;
    /// <summary>
    /// 年级名称
    /// </summary>
    public string gradeName;
    /// <summary>
    /// 单元名称
    /// </summary>
    public string unitName;
    /// <summary>
    /// wordCourseName
    /// </summary>
    public string wordCourseName;
    /// <summary>
    /// Mirrors NewTaskStruct.tagName so that an uploaded score can be matched back to its task.
    /// </summary>
    public string tagName;
    /// <summary>
    /// 模块id
    /// </summary>
    public string moduleId;
    /// <summary>
    /// 模块名称
    /// </summary>
    public string moduleName;
    /// <summary>
    /// 任务名称
    /// </summary>
    public string taskModuleName;
    /// <summary>
    /// 预估时长
    /// </summary>
    public int esTime;
    /// <summary>
    /// index and taskId are copied from the NewTaskStruct being scored.
    /// </summary>
    public int index;
    public string taskId;
    /// <summary>
    /// 实际得分
    /// </summary>
    public int score;
    /// <summary>
    /// 消耗时长
    /// </summary>
    public int prc_date;
}
/// <summary>
/// Response shape for a start exam: each question type arrives as its own list under title.
/// </summary>
[Serializable]
public class NewTaskStartExamObj
{
    public string id;
    public int es_time;
    /// <summary>
    /// 开始考试数据
    /// </summary>
    public NewTaskStartExamTitleObj title;
}
/// <summary>
/// Any of these lists stays null when the JSON omits that question type.
/// </summary>
[Serializable]
public class NewTaskStartExamTitleObj
{
    /// <summary>
    /// 4选一
    /// </summary>
    public List<ExaminationTopicDate> en_select;
    /// <summary>
    /// 听写
    /// </summary>
    public List<ExaminationTopicDate> listen_write;
    /// <summary>
    /// 单词朗读
    /// </summary>
    public List<ExaminationTopicDate> speak_word;
    /// <summary>
    /// 句子朗读
    /// </summary>
    public List<ExaminationTopicDate> speak_sentence;
    /// <summary>
    /// 语法
    /// </summary>
    public List<ExaminationTopicDate> grammar;
    
}
/// <summary>
/// Unlike NewTaskStartExamObj, title here is a flat list with no split by question type.
/// </summary>
[Serializable]
public class NewTaskExamObj
{
    public List<ExaminationTopicDate> title;
    public string name;
}
