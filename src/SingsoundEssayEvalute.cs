using System;
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sends an essay to the SingSound essay-marking service and hands back its result: on success the
/// whole answer, whose "data" holds the scores and comments; on failure the error code and message.
/// </summary>
public class SingsoundEssayEvalute : MonoBehaviour
{
    public const string EssayScoreUrl = "https://api.cloud.ssapi.cn/essay/score";

    private static SingsoundEssayEvalute instance;
    /// <summary>
    /// The marker of the scene; one is made, and kept across scenes, when there is none.
    /// </summary>
    public static SingsoundEssayEvalute Get
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<SingsoundEssayEvalute>();
            if (instance == null)
            {
                instance = new GameObject("SingsoundEssayEvalute").AddComponent<SingsoundEssayEvalute>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    /// <summary>
    /// Marks the essay written for the topic in spendTime seconds.
    /// </summary>
    public void StartDSRecorded(string essay, string topicId, int spendTime, Action<string> onSuccess, Action<string> onFail)
    {
        StartCoroutine(Mark(essay, topicId, spendTime, onSuccess, onFail));
    }

    IEnumerator Mark(string essay, string topicId, int spendTime, Action<string> onSuccess, Action<string> onFail)
    {
        WWWForm form = new WWWForm();
        form.AddField("appid", Singleton<SingsoundEngineManager>.Instance.Appid ?? "");
        form.AddField("warrant_id", Chivox.warrantId);
        form.AddField("user_id", Data.loginData.data.account);
        form.AddField("topic_id", topicId);
        form.AddField("spend_time", spendTime);
        form.AddField("text", essay);

        UnityWebRequest webRequest = UnityWebRequest.Post(EssayScoreUrl, form);
        yield return webRequest.SendWebRequest();
        if (!string.IsNullOrEmpty(webRequest.error))
        {
            LogManager.WebLog(webRequest.url, form, webRequest.error);
            onFail?.Invoke(webRequest.error);
            yield break;
        }
        JsonData jd = JsonMapper.ToObject(webRequest.downloadHandler.text);
        if (jd.ContainsKey("data") && jd["data"] != null && jd.ContainsKey("code") && jd["code"].ToString() == "200")
            onSuccess?.Invoke(webRequest.downloadHandler.text);
        else
            onFail?.Invoke(jd.ContainsKey("code") ? jd["code"] + " " + (jd.ContainsKey("msg") ? jd["msg"].ToString() : "") : webRequest.downloadHandler.text);
    }
}
