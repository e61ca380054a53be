/*
 * Holds the state of one exam paper: the paper parsed from JSON, the current section, problem and
 * choice-question indices, several view-mode flags, and a cache of audio clips keyed by id.
 * Callers load a paper with LoadNormalExamPaper and then move through it with the virtual Next,
 * Last and SetCurrentContant methods, which are empty here. Audio enters the cache through
 * DownLoadAudioClip, which fetches a URL and also writes a local copy, or through LoadAudio, which
 * reads that local .wav copy. GetAudioClipByID then serves clips from the cache. InitManager
 * clears the paper, the indices and the cache between papers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 试卷控制器
/// 
/// </summary>
public class ExaminationManagerBase
{
    //试卷数据（不变）
    protected ExaminationData examConstanData;
    //当前卷子大题索引
    protected int currentPaperIndex;
    //当前小题索引
    protected int currentTopicIndex;
    //当前选择题索引
    protected int currentChoiseProblemIndex;

    //判断是否查看答题情况
    public bool isLookAnswer = false;
    public bool isWordMistake = false;
    public bool isBasicBook = false;

    //是否为完形填空
    public bool isClozeTest = false;

    //是否为第一道题
    public bool isFirst = false;
    //是否为最后一道题
    public bool isLast = false;
    //是否为大题型-----送分题 应该先得个数
    public bool isBigProblem = false;



    //监听加载音频
    protected Dictionary<string, AudioClip> audioDics = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Backing field for Instance. The setter accepts any value, including null, and a null field
    /// makes the next get create a fresh base instance.
    /// </summary>
    private static ExaminationManagerBase instance;

    public static ExaminationManagerBase Instance          //属性
    {
        get
        {
            if (instance == null)
            {
                instance = new ExaminationManagerBase();
            }
            return instance;
        }
        set
        {
            instance = value;
        }
    }
    public string paperName;
    /// <summary>
    /// 全部选择题数量
    /// </summary>
    public int allChoiseProblemCount = 0;
    /// <summary>
    /// 完成的选择题数量
    /// </summary>
    public int doChoisePorblemCount = 0;
    #region 加载试卷
    /// <summary>
    /// 通过试卷数据加载
    /// </summary>
    /// <param name="jsonStr"></param>
    /// <returns></returns>
    public virtual bool LoadNormalExamPaper(string jsonStr)
    {
        // Parses straight into examConstanData. On failure the field ends up null, because
        // LoadExamPaper resets its out parameter to default before parsing.
        return LoadExamPaper<ExaminationData>(out examConstanData, jsonStr);
    }

    private bool LoadExamPaper<T>(out T t, string jsonStr)
    {
        bool b = false;
        // An out parameter must be assigned on every path, so it is set here before the
        // empty-input and exception paths can return.
        t = default(T);
        // Null, empty or whitespace-only input skips parsing entirely and returns false.
        if (jsonStr != null && jsonStr.Trim() != "")
        {
            try
            {
                Debug.Log("--" + jsonStr + "--");
                // An exception from JsonUtility is caught below and only logged, so the caller
                // sees the failure only as a false result with t still default.
                t = JsonUtility.FromJson<T>(jsonStr);
                Debug.Log("加载试卷成功");
                b = true;
                
            }
            catch (Exception e)
            {
                Debug.Log("数据转换出现异常: " + e.Message);
            }
        }
        return b;
    }
    #endregion
    #region 操作方法
    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void InitManager()
    {
        // Returns the manager to its state before any paper was loaded. Because audioDics is
        // cleared, GetAudioClipByID no longer returns clips from the previous paper.
        examConstanData = null;
        currentChoiseProblemIndex = 0;
        currentPaperIndex = 0;
        currentTopicIndex = 0;
        audioDics.Clear();
    }
    /// <summary>
    /// 获得普通试卷数据
    /// </summary>
    /// <returns></returns>
    public virtual ExaminationData GetExamNormalData()
    {
        return examConstanData;
    }


    #endregion
    /// <summary>
    /// 获取下一个部分
    /// </summary>
    protected virtual void NextPart() { }
    /// <summary>
    /// 获取下一个题目
    /// </summary>
    protected virtual void NextProblem() { }
    /// <summary>
    /// 获取 下一个选择题目
    /// </summary>
    public virtual void NextChoiseProblem() { }

    /// <summary>
    /// 根据参数设置当前数据：第几部分----第几题目----第几选择题 自动生成
    /// </summary>
    public virtual void SetCurrentContant()
    {
       
    }
    /// <summary>
    /// 根据部分序列索引设置当前数据
    ///综合填空设置部分索引
    /// </summary>
    /// <param name="cIndex">第几部分的部分索引</param>
    public virtual void SetCurrentContant(int cIndex)
    {
     
    }
    /// <summary>
    /// 根据参数设置当前数据：第几部分----第几题目----第几选择题
    /// </summary>
    public virtual void SetCurrentContant(int tIndex, int pIndex, int cIndex)
    {

    }
    /// <summary>
    /// 自动加载跳转上一题目的相关内容
    /// </summary>
    protected virtual void LastPart() { }
    /// <summary>
    /// 自动加载跳转上一道题目的相关内容
    /// </summary>
    protected virtual void LastProblem() { }
    /// <summary>
    /// 自动加载跳转上一道选择题的相关内容
    /// </summary>
    public virtual void LastChoiseProblem() { }


    /// <summary>
    /// 设置当前是不是第一题
    /// </summary>
    public virtual void ISFirst()
    {
        // The base always reports false. Subclasses that override this method set the real value.
        isFirst = false;
    }
    /// <summary>
    /// 设置当前是不是最后一较题
    /// </summary>
    public virtual void ISLast()
    {
        isLast = false;
    }
    #region 计算成绩
    public virtual void CalculateScore(bool isDoOver)
    {

    }
    #endregion
    /// <summary>
    /// 下载音频
    /// </summary>
    /// <param name="url">下载地址</param>
    /// <param name="id">下载ID</param>
    /// <param name="suAction"></param>
    /// <param name="failAction"></param>
    /// <returns></returns>
    public System.Collections.IEnumerator DownLoadAudioClip(string url, string id, System.Action suAction = null, System.Action failAction = null)
    {
        Debug.Log("[audio url]-->" + url);
        // Yielding the WWW object suspends the coroutine until the request either finishes or
        // fails.
        WWW postData = new WWW(url);
        yield return postData;
        // On a network error only failAction runs. Nothing is saved to disk or added to the cache.
        if (postData.error != null)
        {
            Debug.Log("下载音频出现网络问题");
            if (failAction != null)
            {
                failAction();
            }
            yield break;
        }
        AudioClip audioClip = postData.GetAudioClip();
        // Clips are stored per paper under persistentDataPath/ExamListening/<paperID>. LoadAudio
        // later looks for <id>.wav in the same folder, so a paper must already be loaded for
        // GetExamNormalData to return non-null.
        string savePath = Application.persistentDataPath + "/ExamListening/" + ExaminationManager.Get.GetExamNormalData().paperID;

        if (File.Exists(savePath))
        {
            File.Create(savePath);
        }
        //保存在本地
        SavWav.Instance.Save(savePath + "/" + id, audioClip);

        // If the id is already cached, the cache keeps its first clip. The new clip is still
        // written to disk, and suAction still runs.
        if (!audioDics.ContainsKey(id))
        {
            audioDics.Add(id, audioClip);
        }
        if (suAction != null)
        {
            suAction();
        }

    }
    /// <summary>
    /// 加载本地音频
    /// </summary>
    /// <param name="id"></param>
    /// <param name="suAction"></param>
    /// <param name="failAction"></param>
    /// <returns></returns>
    public IEnumerator LoadAudio(string id,System.Action suAction=null, System.Action failAction = null)
    {
        // Builds the same per-paper folder path as DownLoadAudioClip and adds a .wav extension to
        // the id.
        string filePath = Application.persistentDataPath + "/ExamListening/" + ExaminationManager.Get.GetExamNormalData().paperID + "/" + id+".wav";
        WWW www = new WWW(filePath);
        yield return www;
         
        if (string.IsNullOrEmpty(www.error))
        {
            AudioClip audioClip = www.GetAudioClip();
            // If the request succeeds but yields no clip, neither callback runs.
            if (audioClip != null)
            {

                if (!audioDics.ContainsKey(id))
                {
                    audioDics.Add(id, audioClip);
                }
                if (suAction!=null)
                {
                    suAction();
                }
            }
        }
        else
        {
            if (failAction!=null)
            {
                failAction();
            }
        }
    }
    /// <summary>
    /// 通过Key取值
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public virtual AudioClip GetAudioClipByID(string id)
    {
        // An unknown id returns null rather than throwing.
        if (audioDics.ContainsKey(id))
        {
            return audioDics[id];
        }

        return null;
    }
    /// <summary>
    /// 增加一个音频
    /// </summary>
    /// <param name="id">ID</param>
    /// <param name="audioClip">音频</param>
    public virtual void AddAudioClipByID(string id, AudioClip audioClip)
    {
        // The first clip stored for an id wins. Later adds with the same id are ignored, which
        // matches the rule in both loaders.
        if (!audioDics.ContainsKey(id))
        {
            audioDics.Add(id, audioClip);
        }
    }

    /// <summary>
    /// 加载错题本模板
    /// </summary>
    public virtual void LoadPaperByTask(string paperID, int pattern = 1, System.Action LoadAudioAction = null)
    {

    }
}
