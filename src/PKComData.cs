/*
 * Loads ComData.json from streaming assets into a static field inside a coroutine, then runs an
 * optional callback. The JSON needs a top-level object with a ComList array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PKComData
{
    public static ComData data;
    public static IEnumerator ReadJson(Action action = null)
    {
        WWW www = new WWW(Application.streamingAssetsPath + "/ComData.json");
        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log(www.text);
            data = (JsonUtility.FromJson<ComData>(www.text));

        }

        // This runs even when the load failed. In that case data keeps its previous value, which
        // is null before any successful load.
        action?.Invoke();
    }

}
[Serializable]
public class ComData
{
    public List<Data_Com> ComList;
}
[Serializable]
public class Data_Com
{
    /// <summary>
    /// 游戏唯一id
    /// </summary>
    public string gameID;
    /// <summary>
    /// 曲库名字
    /// </summary>
    public string name;
    /// <summary>
    /// 时长
    /// </summary>
    public string time;
    /// <summary>
    /// 封面图
    /// </summary>
    public string icon;

}
