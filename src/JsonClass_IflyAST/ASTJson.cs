using System;
using UnityEngine;

namespace JsonClass_IflyAST
{
    /// <summary>
    /// 语音评测接口 命令参数(common)
    /// </summary>
    [Serializable]
    public class Common
    {
        /// <summary>
        /// Member names act as the request's JSON keys, and Root bundles the common, business and
        /// data parts of one assessment. Audio goes in chunks, each base64-encoded in audio with
        /// its status. For mono audio/L16;rate=16000 (16-bit samples), one second is 32000 bytes. A
        /// 40 ms chunk is then 1280 bytes, which base64 makes 1708 characters (ceil(1280/3) × 4).
        /// </summary>
        public string app_id { get; set; }
    }

    /// <summary>
    /// 语音评测接口 命令参数(business)
    /// </summary>
    [Serializable]
    public class Business
    {
        /// <summary>
        /// 功能：语言 取值： 
        ///    en_us: 英语 
        ///    en_uk: 英语aise分档（en_us模式都可以返回aise分档、总时长、总停顿、读速等结果，en_uk模式包含aise分档结果、总时长、总停顿） 
        ///    zh_cn: 中文 
        /// </summary>
        public string language { get; set; }

        /// <summary>
        /// 功能：评测类型 取值： 
        ///  read_syllable : 音节朗读 
        ///  read_word : 单词朗读 
        ///  read_sentence: 句子朗读 
        ///  read_chapter：篇章朗读 
        ///  simple_expression：英文表述(文档) 
        /// genera_expression：英文表述(Ai听说)
        /// read_choice：英文自由说
        /// topspeakers_expression：英文专业类（对标astmaster白描结果至少在core层级差异小于2%）
        /// </summary>
        public string domain { get; set; }

        /// <summary>
        /// 功能：方言口音 
        ///    mandarin ：普通话 
        ///    sichuanese: 川渝口音 
        ///    taiwanese: 台湾口音
        /// </summary>
        public string accent { get; set; }

        /// <summary>
        /// 功能：动态修正 取值： 
        /// wpgs：开启流式结果返回功能 
        /// 如果您的会话场景只关心结果，可以不用设置该参数(并不减低评测的准确率、推荐使用开启) 
        /// </summary>
        public string dwa { get; set; }

        /// <summary>
        /// 功能：尾端点(毫秒) 
        /// 如果您使用的评测方式为段落或句子评测，则您可以通过vad_eos参数控制用户音频中允许的尾部最大静音时长，单位：毫秒 
        /// 取值范围：[1,5000] 
        /// 若不设置vad_eos参数，则表示使用默认值为1800毫秒 
        /// </summary>
        public int vad_eos { get; set; }
    }

    /// <summary>
    /// 语音评测接口 命令参数(data)
    /// </summary>
    [Serializable]
    public class Data
    {
        /// <summary>
        /// 功能：状态 
        /// 0:第一块音频（会话开始） 
        /// 1：中间数据（会话保持） 
        /// 2：最后一块音频（会话结束） 
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 功能：音频格式 
        /// 格式定义：audio/L16;rate=采样率 
        /// 示例（16k，16bit数据）：audio/L16;rate=16000 
        /// </summary>
        public string format { get; set; }

        /// <summary>
        /// 功能：音频采样精(编码方式) 
        /// 取值：raw(字节流，不含数据头) wav
        /// </summary>
        public string encoding { get; set; }

        /// <summary>
        /// 功能：音频内容 
        /// status=0，第一块音频内容base64编码 
        /// status=1， 中间音频内容base64编码 
        /// status=2，结束音频内容base64编码 
        /// </summary>
        public string audio { get; set; }

    }

    /// <summary>
    /// 语音评测接口 命令参数
    /// </summary>
    [Serializable]
    public class Root
    {
        /// <summary>
        /// 语音评测接口 命令参数(common)
        /// </summary>
        public Common common { get; set; }

        /// <summary>
        /// 语音评测接口 命令参数(business)
        /// </summary>
        public Business business { get; set; }

        /// <summary>
        /// 语音评测接口 命令参数(data)
        /// </summary>
        public Data data { get; set; }

    }
}
