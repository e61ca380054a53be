using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.Linq;


/// <summary>
/// 获取试卷
/// </summary>
[Serializable]
public class GetPaperData
{
    /// <summary>
    /// 返回码
    /// </summary>
    public string code;
    /// <summary>
    /// 信息
    /// </summary>
    public string info;
    /// <summary>
    /// 数据
    /// </summary>
    public PaperData data;
    /// <summary>
    /// 数据
    /// </summary>
    [Serializable]
    public class PaperData
    {
        /// <summary>
        /// 试卷
        /// </summary>
        public ExamConstanData paper;
        /// <summary>
        /// 成绩
        /// </summary>
        public SaveExamScoreData results;
    }
    
}

/// <summary>
/// 获取试卷
/// </summary>
[Serializable]
public class GetAllExamPaperData
{
    /// <summary>
    /// 返回码
    /// </summary>
    public string code;
    /// <summary>
    /// 信息
    /// </summary>
    public string info;
    /// <summary>
    /// 数据
    /// </summary>
    public ExamPaperListData data;
    /// <summary>
    /// 数据
    /// </summary>
    [Serializable]
    public class ExamPaperListData
    {
        /// <summary>
        /// The levels run paper_list, then type, then test_level, then paper_list; each Find method
        /// walks one level.
        /// </summary>
        public List<ExamPaperTypeData> paper_list;
        public ExamPaperTypeData FindTypePaper(string type)
        {
            // Returns null for an unknown type and throws if a type appears twice.
            return paper_list.Where(obj=>obj.type==type).SingleOrDefault();
        }
        [Serializable]
        public class ExamPaperTypeData
        {
            public string type;
            public List<LevelList> list;
            public LevelList FindLevelList(string level)
            {
                // Compares test_level as a string, so "1" and "01" do not match.
                return list.Where(obj=>obj.test_level==level).SingleOrDefault();
            }
            /// <summary>
            /// 等级列表
            /// </summary>
            [Serializable]
            public class LevelList 
            {
                public string test_level;
                public List<ExamPaperData> paper_list;
                /// <summary>
                /// 查找某一份试卷
                /// </summary>
                /// <param name="paperID"></param>
                /// <returns></returns>
                public ExamPaperData FindPaperData(string paperID)
                {
                    // Returns null on a miss and throws if a paper_id appears twice at this level.
                    return paper_list.Where(obj => obj.paper_id == paperID).SingleOrDefault();
                }
                /// <summary>
                /// 试卷内容
                /// </summary>
                [Serializable]
                public class ExamPaperData
                {
                    /// <summary>
                    /// id is a float while paper_id is a string; lookups in this file use paper_id.
                    /// </summary>
                    public string paper_id;
                    public bool is_exam;
                    public float score;
                    /// <summary>
                    /// data is an opaque string and is not parsed here.
                    /// </summary>
                    public string data;
                    public float id;
                }
            }
        }
    }
}

#region 历史练习
/// <summary>
/// 获取已练习历史记录
/// </summary>
[Serializable]
public class GetPaperHistoryData
{
    /// <summary>
    /// 返回码
    /// </summary>
    public string code;
    /// <summary>
    /// 信息
    /// </summary>
    public string info;
    /// <summary>
    /// 数据
    /// </summary>
    public PaperHistoryData data;

    /// <summary>
    /// paper_list is a single object at this level, not a list.
    /// </summary>
    [Serializable]
    public class PaperHistoryData
    {
        /// <summary>
        /// A single PapersData holding its own paper_list, unlike the list-typed fields elsewhere.
        /// </summary>
        public PapersData paper_list;
        [Serializable]
        public class PapersData
        {
            public string paper_id;
            public List<PaperDataItm> paper_list;
            public PaperDataItm FindPaperHistoryData(string id)
            {
                // Matches the record id, not paper_id; several records can share one paper_id.
                return paper_list.Where(obj => obj.id == id).SingleOrDefault();
            }
            [Serializable]
            public class PaperDataItm
            {
                public string paper_id;
                public float score;
                public string id;
            }
        }
    }
}
#endregion

#region 相似练习
/// <summary>
/// 获取相识性练习
/// </summary>
[Serializable]
public class GetPaperSimilarityData
{
    /// <summary>
    /// 返回码
    /// </summary>
    public int code;
    /// <summary>
    /// 信息
    /// </summary>
    public string info;
    /// <summary>
    /// 数据
    /// </summary>
    public PaperSimilarityData data;

    /// <summary>
    /// Unlike the other paper responses, code here is an int.
    /// </summary>
    [Serializable]
    public class PaperSimilarityData
    {
        /// <summary>
        /// 相似的试卷
        /// </summary>
        public List<PaperData> similarity;
        /// <summary>
        /// 查找导航
        /// </summary>
        public SelectorData selector;

        public PaperData FindePaperData(string id)
        {
            // List.Find returns the first match or null and never throws on duplicates, unlike the
            // SingleOrDefault finders elsewhere.
            return similarity.Find(p => p.paper_id == id);
        }
        [Serializable]
        public class PaperData : IComparable
        {
            public string paper_id;
            public string paper_name;
            public string test_level;
            public string test_type;
            public string paper_type;
            public string paper_year;
            public string paper_area;
            public List<SimilarityData> paper_list;
            /// <summary>
            /// Orders by paper_id with ordinal string comparison, so "10" sorts before "9".
            /// </summary>
            public int CompareTo(object obj)
            {

                try
                {
                    // The as cast yields null for non-PaperData input, and the next line then
                    // throws on comperaTo.paper_id.
                    PaperData comperaTo = obj as PaperData;
                    // A null paper_id on this instance also throws.
                    return paper_id.CompareTo(comperaTo.paper_id);
                }
                catch (Exception e)
                {
                    // Logs the error, then rethrows a plain Exception that keeps only the message,
                    // so the original type and stack trace are lost.
                    Debug.Log("排序异常：" + e.Message);
                    throw new Exception(e.Message);
                }
            }
            [Serializable]
            public class SimilarityData
            {
                public string paper_id;
                public string paper_name;
                public string paper_area;
                public string paper_year;
                public string test_type;
                public string test_level;
                /// <summary>
                /// similarity is a string and must be parsed before it can be ranked.
                /// </summary>
                public string similarity;
            }
        }
        [Serializable]
        public class SelectorData
        {
            /// <summary>
            /// year, area and type are the available filter values used for navigation.
            /// </summary>
            public List<string> year;
            public List<string> area;
            public List<string> type;
        }
    }
}
#endregion

#region 考试相关条件
/// <summary>
/// 获取条件筛选数据
/// </summary>
[Serializable]
public class PaperElementData
{
    /// <summary>
    /// 等级
    /// </summary>
    public string paper_level;
    /// <summary>
    /// 区域
    /// </summary>
    public string district;
    /// <summary>
    /// 年份
    /// </summary>
    public string year;
    /// <summary>
    /// 类型
    /// </summary>
    public string type;
}
#endregion

/// <summary>
/// 答题记录模块
/// </summary>
[System.Serializable]
public class ExamRecordsData
{
    /// <summary>
    /// 笔试手写文字
    /// </summary>
    public List<RecordData> written;
    /// <summary>
    /// 听力选择
    /// </summary>
    public List<RecordData> listen;
    /// <summary>
    /// 口语发音
    /// </summary>
    public List<RecordData> spoken;
    /// <summary>
    /// 查找试卷记录对象
    /// </summary>
    /// <param name="id"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public RecordData FindRecordData(string id, string type)
    {
        // Stays null when type is not one of the three names or nothing matches.
        RecordData data = null;
        // The type names are case-sensitive and must be exactly written, listen or spoken.
        if (type == "written")
        {
            // The loop does not break, so when several records match, the last one wins.
            foreach (var item in written)
            {
                // The comparison ignores case and surrounding whitespace. A null paper_id or null
                // id throws.
                if (item.paper_id.ToLower().Trim() == id.ToLower().Trim())
                {
                    data = item;
                }
            }
        }
        else if (type == "listen")
        {
            foreach (var item in listen)
            {
                if (item.paper_id.ToLower().Trim() == id.ToLower().Trim())
                {
                    data = item;
                }
            }
        }
        else if (type == "spoken")
        {
            foreach (var item in spoken)
            {
                if (item.paper_id.ToLower().Trim() == id.ToLower().Trim())
                {
                    data = item;
                }
            }
        }
        return data;
    }
    /// <summary>
    /// 记录数据
    /// </summary>
    [System.Serializable]
    public class RecordData
    {
        public string paper_id;
        public string paper_name;
        public string paper_type;
        public float paper_total_score;
        public int is_test;
        /// <summary>
        /// begin and end capture the state at the start and end of an attempt.
        /// </summary>
        public EasyData begin;
        public EasyData end;
        /// <summary>
        /// 操作数据
        /// </summary>
        [System.Serializable]
        public class EasyData
        {
            public string test_date;
            public float test_score;
            /// <summary>
            /// use_time is a string, so it must be parsed before it can be summed.
            /// </summary>
            public string use_time;
        }
    }
}
/// <summary>
/// 考试上传数据
/// </summary>
[Serializable]
public class ExamTestedPaper
{
    /// <summary>
    /// 试卷
    /// </summary>
    public ExamConstanData paper;
    /// <summary>
    /// 考试上传日期
    /// </summary>
    public string test_date;
    /// <summary>
    /// 考试得分
    /// </summary>
    public float test_score;
    /// <summary>
    /// 考试时间
    /// </summary>
    public string exam_time;
}
/// <summary>
/// 考试音频数据
/// </summary>
[Serializable]
public class UpLoadAudioData
{
    /// <summary>
    /// Each answer is raw bytes; JSON serializers normally encode byte arrays as Base64 strings.
    /// </summary>
    public List<byte[]> answers;
}
/// <summary>
/// 练习度数据
/// </summary>
[Serializable]
public class PracticeDegreeData
{
    public Data data;
    /// <summary>
    /// 通过类型去查找相应的练习度
    /// </summary>
    /// <param name="titleType"></param>
    /// <returns></returns>
    public PracticeDegree FindPracticeDegree(string titleType)
    {
        // Returns the first match or null, and throws if data or result is null.
        return data.result.Find(p => p.title_type == titleType);
    }

    /// <summary>
    /// 转换类
    /// </summary>
    [Serializable]
    public class Data
    {
        public List<PracticeDegree> result;
    }

    /// <summary>
    /// 返回结果
    /// </summary>
    [Serializable]
    public class PracticeDegree
    {
        /// <summary>
        /// 题目类型
        /// </summary>
        public string title_type;
        /// <summary>
        /// 得分均分
        /// </summary>
        public float scoring_average;
        /// <summary>
        /// 二级题型列表
        /// </summary>
        public List<PracticeDegreeStruct> secondary;
    }

    /// <summary>
    /// Same fields as PracticeDegree but without a further level of nesting.
    /// </summary>
    [Serializable]
    public class PracticeDegreeStruct
    {
        /// <summary>
        /// 标题名称
        /// </summary>
        public string title_type;
        /// <summary>
        /// 得分均分
        /// </summary>
        public float scoring_average;

    }
}
/// <summary>
/// 网络任务包
/// </summary>
[Serializable]
public class WebTaskData
{
    /// <summary>
    /// 状态码
    /// </summary>
    public int code;
    /// <summary>
    /// 信息
    /// </summary>
    public string info;
    /// <summary>
    /// 包
    /// </summary>
    public WebTaskObj data;

    /// <summary>
    /// 任务包
    /// </summary>
    [Serializable]
    public class WebTaskObj
    {
        /// <summary>
        /// 任务文本
        /// </summary>
        public string taskInfo;
    }
}


/// <summary>
/// 网络课程文章
/// </summary>
[Serializable]
public class CourseParagraphData
{
    /// <summary>
    /// 序号
    /// </summary>
    public int index;
    /// <summary>
    /// 评测总结果
    /// </summary>
    public int score;
    /// <summary>
    /// 流畅度得分
    /// </summary>
    public int fluency;
    /// <summary>
    /// 准确度
    /// </summary>
    public int accuracy;
    /// <summary>
    /// 完整度
    /// </summary>
    public int integrity;
    /// <summary>
    /// 单词结果
    /// </summary>
    public List<CourseWordData> words;


    /// <summary>
    /// 单词数据
    /// </summary>
    [Serializable]
    public class CourseWordData
    {
        /// <summary>
        /// This type has no parameterless constructor, so deserialization depends on matching the
        /// constructor parameter names to the JSON keys.
        /// </summary>
        public string word;
        public int score;

        public CourseWordData(string word, int score)
        {
            this.word = word;
            this.score = score;
        }
    }
}
/// <summary>
/// 单词库对象
/// </summary>
[Serializable]
public class WordBankData
{
    /// <summary>
    /// 账户
    /// </summary>
    public string account;
    /// <summary>
    /// 单词库内容 单词对象列表
    /// </summary>
    public List<WordBankObj> wordbank;

    /// <summary>
    /// 单词库对象
    /// </summary>
    [Serializable]
    public class WordBankObj
    {
        /// <summary>
        /// 单词
        /// </summary>
        public string word;
        /// <summary>
        /// 得分
        /// </summary>
        public int score;
        /// <summary>
        /// 不跟踪用不到赋值为-1即可
        /// </summary>
        public int saidtimes;
        /// <summary>
        /// 每个单词发音列表
        /// </summary>
        public List<CharaObj> ipaList;
        /// <summary>
        /// 单字母或音素
        /// </summary>
        [Serializable]
        public class CharaObj
        {
            /// <summary>
            /// Shared by word, sentence, paragraph and exam records as a per-unit score.
            /// </summary>
            public string chara;
            public int score;

            /// <summary>
            /// Parameterless constructor so serializers can create instances.
            /// </summary>
            public CharaObj() { }
            public CharaObj(string chara, int score)
            {
                this.chara = chara;
                this.score = score;
            }
        }
        
    }
}
/// <summary>
/// 音标内容的数据
/// </summary>
[Serializable]
public class WordData
{
    /// <summary>
    /// 单词库内容 单词对象列表
    /// </summary>
    public List<WordObj> wordlist;
    /// <summary>
    /// Ipa结构
    /// </summary>
    public List<IPAStruct> ipalist;
    /// <summary>
    /// 音标结构体
    /// </summary>
    [Serializable]
    public class WordObj
    {
        /// <summary>
        /// 单词
        /// </summary>
        public string word;
        /// <summary>
        /// 音标
        /// </summary>
        public string IPA;
        /// <summary>
        /// ipa组1
        /// </summary>
        public string c1;
        /// <summary>
        /// ipa组2
        /// </summary>
        public string c2;
        /// <summary>
        /// ipa组3
        /// </summary>
        public string c3;
        /// <summary>
        /// ipa组4
        /// </summary>
        public string s1;
        /// <summary>
        /// 单词所在模块的主题
        /// </summary>
        public string theme;
    }
    /// <summary>
    /// Ipa结构
    /// </summary>
    [Serializable]
    public struct IPAStruct
    {
        /// <summary>
        /// Ipa编号
        /// </summary>
        public string ipacode;
        /// <summary>
        /// Ipa解释文本
        /// </summary>
        public string description;
    }
}
