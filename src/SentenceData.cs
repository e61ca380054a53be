/// <summary>
/// 口语句子
/// </summary>
public class SentenceData
{
    public string id;
    public string sentence;

    /// <summary>
    /// Stores the given id and sentence text unchanged, with no checks.
    /// </summary>
    public SentenceData(string id, string sentence)
    {
        this.id = id;
        this.sentence = sentence;
    }
}
