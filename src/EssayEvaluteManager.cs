/*
 * Keeps shared essay-exam state in a singleton created on first access: the loaded topic data, the
 * look-answer flag and the evaluation result. LoadNormalExamPaper parses topic JSON into
 * ExamConstanData, and SetScore and SetDSScore parse evaluation JSON into essayEvaluteData while
 * keeping the raw response text in answers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EssayEvaluteManager
{
    public bool isLookAnswer;

    /// <summary>
    /// Maps term names to grade numbers used by GetGrade; the upper and lower terms of a year share
    /// one grade.
    /// </summary>
    Dictionary<string, int> gradeDic = new Dictionary<string, int>()
    {
        {"三年级上",3},
        {"三年级下",3},
        {"四年级上",4},
        {"四年级下",4},
        {"五年级上",5},
        {"五年级下",5},
        {"六年级上",6},
        {"六年级下",6},
        {"七年级上",7},
        {"七年级下",7},
        {"八年级上",8},
        {"八年级下",8},
        {"九年级上",9},
        {"九年级下",9},
        {"高一上",10},
        {"高一下",10},
        {"高二上",11},
        {"高二下",11},
        {"高三上",12},
        {"高三下",12},
        {"高三",12}
    };

    private ExaminationTopicDate examConstanData;
    public ExaminationTopicDate ExamConstanData
    {
        get
        {
            return examConstanData;
        }
        set
        {
            examConstanData = value;
        }
    }

    private static EssayEvaluteManager get;

    public static EssayEvaluteManager Get
    {
        get
        {
            if (get == null)
            {
                get = new EssayEvaluteManager();
            }
            return get;
        }
        set
        {
            get = value;
        }
    }

    public bool LoadNormalExamPaper(string jsonStr)
    {
        return LoadExamPaper<ExaminationTopicDate>(out examConstanData, jsonStr);
    }

    /// <summary>
    /// Returns false and leaves t at its default when the text is null or whitespace or when
    /// parsing throws; the exception is only logged.
    /// </summary>
    bool LoadExamPaper<T>(out T t, string jsonStr)
    {
        bool isExeu = false;
        t = default; // 使用 default 来初始化默认值
        if (jsonStr != null && jsonStr.Trim() != "")
        {
            try
            {
                Debug.Log("--"+ jsonStr+"--");
                t = JsonUtility.FromJson<T>(jsonStr);

                Debug.Log("加载试卷成功");
                isExeu = true;
            }
            catch (Exception e)
            {
                Debug.Log("数据转换出现异常: " + e.Message);
            }
        }
        return isExeu;
    }

    /// <summary>
    /// Names not in the table give 1.
    /// </summary>
    public int GetGrade(string grade)
    {
        int value = 1;
        if (gradeDic.ContainsKey(grade))
        {
            value = gradeDic[grade];
        }
        return value;
    }
    public string answers;
    public EssayEvalute.EssayEvaluteData essayEvaluteData;
    public void SetScore(string scoreStr)
    {
        LitJson.JsonData data = LitJson.JsonMapper.ToObject(scoreStr);

        answers = data["response"].ToJson();
        essayEvaluteData = JsonUtility.FromJson<EssayEvalute.EssayEvaluteData>(scoreStr);

    }

    /// <summary>
    /// The result's "data" object is turned back into JSON, kept in answers, and parsed as the
    /// Response of a new EssayEvaluteData.
    /// </summary>
    public void SetDSScore(string scoreStr)
    {
        LitJson.JsonData data = LitJson.JsonMapper.ToObject(scoreStr);

        answers = data["data"].ToJson();
        essayEvaluteData =  new EssayEvalute.EssayEvaluteData();
        essayEvaluteData.response = JsonUtility.FromJson<EssayEvalute.EssayEvaluteData.Response>(answers);
    }
}
