/*
 * Holds exam state shared across screens. A lazily created singleton keeps the parsed paper data,
 * the current topic, problem and sub-question indices, mode flags, progress counts and a cache of
 * audio clips keyed by id. Papers are parsed from JSON by one generic helper into one of three
 * typed fields. InitManager clears the normal and spoken data, the indices and the audio cache.
 * Audio is either downloaded from a URL, saved under StreamingAssets/Listening/<paper_id> and
 * cached, or read as a .wav from that folder; both read paper_id from ExamNormalManager.Get's
 * normal data, so that data must be loaded first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using System;

public class ExamManagerBase
{
    public GetPaperSimilarityData.PaperSimilarityData.PaperData paper;

    /// <summary>
    /// The first clip stored for an id is kept; later downloads or loads with the same id leave it
    /// unchanged.
    /// </summary>
    protected Dictionary<string, AudioClip> audioDics = new Dictionary<string, AudioClip>();

    protected ExamConstanData examConstanData = null;
    protected ExamSpokenConstanData examSpokenConstanData = null;
    protected ExamTestedPaper testedPaper = null;

    protected int currentTopicIndex;
    protected int currentProblemIndex;
    protected int currentChoiseProblemIndex;

    public string paperName;

    public bool isLookAnswer;
    public bool isExerciseModel;
    public bool isTrueExerciseModel;

    public int pattern;

    public bool isFirst;
    public bool isLast;
    public bool isBigProblem;

    private static ExamManagerBase instance;

    /// <summary>
    /// Incremented by each catalogue row on its first build; shown against doChoisePorblemCount in
    /// the progress display.
    /// </summary>
    public int allChoiseProblemCount;
    public int doChoisePorblemCount;

    /// <summary>
    /// Created on the first read if nothing was assigned; the setter lets a derived manager replace
    /// it, and later reads return that object.
    /// </summary>
    public static ExamManagerBase Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ExamManagerBase();
            }
            return instance;
            
        }
        set
        {
            instance = value;
        }
    }

    /// <summary>
    /// 读取试卷
    /// </summary>
    /// <param name="jsonStr">试卷数据</param>
    public virtual bool LoadNormalExamPaper(string jsonStr)
    {
        return LoadExamPaper<ExamConstanData>(out examConstanData, jsonStr);
    }

	public virtual bool LoadTestedPaper(string jsonStr)
	{
        return LoadExamPaper<ExamTestedPaper>(out testedPaper, jsonStr);
    }
    /// <summary>
    /// 读取试卷
    /// </summary>
    /// <param name="jsonStr">试卷数据</param>
    public virtual bool LoadSpokenExamPaper(string jsonStr)
    {
        return LoadExamPaper<ExamSpokenConstanData>(out examSpokenConstanData, jsonStr);
    }
    ///<summary>
    ///功能描述: 初始化试卷
    ///</summary>
    private bool LoadExamPaper<T>(out T t,string jsonStr)
    {
        bool isSu = false;
        // An out parameter must be assigned on every path, so it starts as default(T) and stays so
        // on blank input or a parse error.
        t = default(T);
        if (jsonStr != null && jsonStr.Trim() != "")
        {
            try
            {
                Debug.Log("--" + jsonStr + "--");
                // Uses Unity's JsonUtility, which fills serializable fields whose names match the
                // JSON keys; any exception is logged and the method returns false.
                t = JsonUtility.FromJson<T>(jsonStr);
                Debug.Log("加载试卷成功");
                isSu = true;
            }
            catch (Exception e)
            {
                Debug.Log("数据转换出现异常: " + e.Message);
            }
        }
        // True only when parsing finished without throwing.
        return isSu;
    }
    ///<summary>
    ///功能描述: 初始化管理类
    ///</summary>
    public virtual void InitManager()
    {
        examConstanData = null;
        examSpokenConstanData = null;
        currentChoiseProblemIndex = 0;
        currentTopicIndex = 0;
        currentProblemIndex = 0;
        audioDics.Clear();
    }

    public virtual ExamConstanData GetExamNormalData()
    {
        return examConstanData;
    }
    public virtual ExamSpokenConstanData GetExamSpokenConstanData()
	{
        return examSpokenConstanData;
    }
    /// <summary>
    /// 重置试卷
    /// </summary>
    protected virtual void ResetExamPaper()
    {

    }
    /// <summary>
    /// 下一部分
    /// </summary>
    protected virtual void NextPart()
    {

    }
    /// <summary>
    /// 下一最大题号
    /// </summary>
    protected virtual void NextProblem()
    {

    }
    /// <summary>
    /// 下一小题
    /// </summary>
    public virtual void NextChoiseProblem()
    {

    }
    /// <summary>
    /// 设置当前选过的题目
    /// </summary>
    public virtual void SetCurrentContant()
    {

    }

    public virtual void SetCurrentContant(int cIndex)
    {

    }
    public virtual void SetCurrentContant(int tIndex,int pIndex ,int cIndex)
    {

    }
    /// <summary>
    /// 上一部分
    /// </summary>
    protected virtual void LastPart()
    {

    }
    /// <summary>
    /// 上一最大题号
    /// </summary>
    protected virtual void LastProblem()
    {

    }
    /// <summary>
    /// 上一小题
    /// </summary>
    public virtual void LastChoiseProblem()
    {

    }
    /// <summary>
    /// 是否是第一题
    /// </summary>
    public virtual void ISFirst()
	{
        // The base version always sets false; derived managers override it.
        isFirst = false;
    }

    /// <summary>
    /// 是否是最后一题
    /// </summary>
    public virtual void ISLast()
    {
        // Likewise always false in the base class.
        isLast = false;
    }
    /// <summary>
    /// 统计分数
    /// </summary>
    /// <param name="isDoOver">是否统计做的错误的</param>
    public virtual void CalculateScore(bool isDoOver)
	{

    }

    public IEnumerator DownLoadAudioClip(string url , string id ,Action suAction = null , Action failAction=null)
    {
        Debug.Log("[audio url]-->" + url);
        // This is a coroutine and must run through StartCoroutine; the yield waits until the
        // request completes.
        WWW postData = new WWW(url);
        yield return postData;
        // On a network error only failAction runs; nothing is cached or written.
        if (postData.error != null)
        {
            Debug.Log("下载音频出现网络问题");
            failAction?.Invoke();
        }
        else
        {
            AudioClip audioClip = postData.GetAudioClip();
            // The folder path uses the normal paper's paper_id, so GetExamNormalData() must not be
            // null here.
            string mulu = Application.streamingAssetsPath + "/Listening/" + ExamNormalManager.Get.GetExamNormalData().paper_id;
            if (File.Exists(mulu))
            {
                File.Create(mulu);
            }
            // Saved under the id inside that folder; LoadAudio later reads <id>.wav from the same
            // folder.
            SavWav.Instance.Save(mulu + "/" + id, audioClip);

            if (!audioDics.ContainsKey(id))
            {
                audioDics.Add(id , audioClip);
            }

            // suAction runs after caching, so a caller can fetch the clip with GetAudioClipByID
            // inside it.
            suAction?.Invoke();
        }
    }

    public IEnumerator LoadAudio(string id, Action suAction = null, Action failAction = null)
	{
        string path = Application.streamingAssetsPath + "/Listening/" + ExamNormalManager.Get.GetExamNormalData().paper_id + "/" + id + ".wav";
        WWW www = new WWW(path);
        yield return www;
        // Success needs an empty error string; if the clip is still null, neither callback runs.
        if(string.IsNullOrEmpty(www.error))
		{
            AudioClip audioClip = www.GetAudioClip();
            if(audioClip!=null)
			{
                if (!audioDics.ContainsKey(id))
                {
                    audioDics.Add(id, audioClip);
                }
                suAction?.Invoke();
            }
        }
        else
		{
            failAction?.Invoke();
        }
    }

    public virtual AudioClip GetAudioClipByID(string id)
	{
        // Returns null for unknown ids, for example before a download or load for that id has
        // finished.
        if(audioDics.ContainsKey(id))
		{
            return audioDics[id];
        }
        return null;
    }

    public virtual void LoadPaperByTask(string paperID, int pattern = 1, Action LoadAudioAction = null)
	{

    }
}
