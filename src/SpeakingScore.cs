using UnityEngine;

/// <summary>
/// 口语得分情况结构
/// </summary>
public class SpeakingScore
{
    /// <summary>
    /// 流畅度得分
    /// </summary>
    public float fluency;
    /// <summary>
    /// 准确度得分
    /// </summary>
    public float accuracy;
    /// <summary>
    /// 完整度得分
    /// </summary>
    public float integrity;
    /// <summary>
    /// 总得分
    /// </summary>
    public float score;
    /// <summary>
    /// 转义的文本
    /// </summary>
    public string scoreStr;
    /// <summary>
    /// 录音剪辑文件
    /// </summary>
    public AudioClip recordClip;
    /// <summary>
    /// The parameterless constructor is kept for deserializers and for callers that fill fields one
    /// by one.
    /// </summary>
    public SpeakingScore() { }
    /// <summary>
    /// Parameter order is fluency, accuracy, integrity, score, text, clip; swapping the first three
    /// floats compiles without any error.
    /// </summary>
    public SpeakingScore(float f, float a, float i, float _score, string _line, AudioClip clip)
    {
        fluency = f;
        accuracy = a;
        integrity = i;
        score = _score;
        scoreStr = _line;
        recordClip = clip;
    }
}
