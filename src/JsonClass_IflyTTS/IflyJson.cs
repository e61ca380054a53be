using System;
using UnityEngine;

namespace JsonClass_IflyTTS
{
    /// <summary>
    /// 文本转语音接口 命令参数(common)
    /// </summary>
    [Serializable]
    public class Common
    {
        /// <summary>
        /// The lower-case, underscored member names here act as the request's JSON keys, so
        /// renaming them changes the message. Root bundles the common, business and data parts of
        /// one text-to-speech request, and status in data marks the transfer stage of the text.
        /// </summary>
        public string app_id { get; set; }
    }

    /// <summary>
    /// 文本转语音接口 命令参数(business)
    /// </summary>
    [Serializable]
    public class Business
    {
        /// <summary>
        /// 功能：音频格式 合成音频的编码格式，合成音频支持格式以“audio/L16;rate=xxxx”左右的格式指定，支持如下音频格式： 
        /// 取值	描述
        /// raw L16格式的原始音频格式。
        /// wav xxx
        /// lame xxx
        /// </summary>
        public string aue { get; set; }

        /// <summary>
        /// 发音人
        /// </summary>
        public string vcn { get; set; }

        /// <summary>
        /// 功能：文本编码格式 合成文本的编码格式，支持：gb2312,gbk,unicode,utf-8,utf-16等
        /// </summary>
        public string tte { get; set; }
    }

    /// <summary>
    /// 文本转语音接口 命令参数(data)
    /// </summary>
    [Serializable]
    public class Data
    {
        /// <summary>
        /// 功能：表示传输状态
        /// 	取值	描述
        ///    0	开始传输文本信息
        ///    1	完成传输文本信息
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 功能：文本内容 需合成的文本 使用utf-8编码； 
        /// 合成文本语言种类和发音人相关，中英文混合文本请选用zh_cn 如果文本过长，请分多次传输（最后一次status=2） 
        /// </summary>
        public string text { get; set; }
    }

    /// <summary>
    /// 文本转语音接口 命令参数
    /// </summary>
    [Serializable]
    public class Root
    {
        /// <summary>
        /// 文本转语音接口 命令参数(common)
        /// </summary>
        public Common common { get; set; }

        /// <summary>
        /// 文本转语音接口 命令参数(business)
        /// </summary>
        public Business business { get; set; }

        /// <summary>
        /// 文本转语音接口 命令参数(data)
        /// </summary>
        public Data data { get; set; }
    }
}
