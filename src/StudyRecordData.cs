/// <summary>
/// 学习记录
/// </summary>
public class StudyRecordData
{
    /// <summary>
    /// 学习课本页面的次数
    /// </summary>
    public int textBook;
    /// <summary>
    /// 本地文件是否一致
    /// </summary>
    public bool isTextBook = false;
    /// <summary>
    /// 学习练习页面次数
    /// </summary>
    public int exercises;
    /// <summary>
    /// 本地文件是否一致
    /// </summary>
    public bool isExercises = false;

    /// <summary>
    /// The flags default to false, meaning not yet in sync with the local file.
    /// </summary>
    public StudyRecordData() { }

    /// <summary>
    /// Sets only the counters; isTextBook and isExercises stay false.
    /// </summary>
    public StudyRecordData(int textBook, int exercises)
    {
        this.textBook = textBook;
        this.exercises = exercises;
    }
}
