/// <summary>
/// A word looked up while reading: its meanings, the British and American audio and phonetics.
/// </summary>
public class Wtr_WordData
{
    public string name;
    /// <summary>
    /// 释义，一行一条
    /// </summary>
    public string sense = "";
    /// <summary>
    /// 英式发音音频地址
    /// </summary>
    public string uk = "";
    /// <summary>
    /// 美式发音音频地址
    /// </summary>
    public string us = "";
    /// <summary>
    /// 英式音标
    /// </summary>
    public string dj = "";
    /// <summary>
    /// 美式音标
    /// </summary>
    public string kk = "";
}
