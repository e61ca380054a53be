/*
 * Fetches a remote version record on start and shows the update panel when the app version differs
 * or an upcoming update is announced. PKVersion is the parsed record. VerUpdate chooses which
 * buttons and prompts appear, UpdateShow fills the panel, and UpdateGame hands over to an external
 * updater. The announced time is kept in static fields so IsStick, called from other screens'
 * Update, can show the store badge once that time is near.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PKVersion 
{
    //客户端版本（服务器打包版本）
    public string version;
    //最小版本（若客户端版本低于最小版本则强制更新）
    public string miniVer;
    //文件连接
    public string link;
    //当前时间
    public string nowDate;
    //预计下次更新版本日期(-1表示无预计计划)
    public int nextUpdateDate;
}


public class PKUpdate : MonoBehaviour
{
    public GameObject UpdateBar;
    public GameObject Btn_Close;
    public GameObject Btn_Update;

    //点击游戏图标后进行提示（当前已是最新版本！）
    private static GameObject StickBar;

    public Text UpTime;
    public TextMeshProUGUI UpEssay;

    /// <summary>
    /// 获取版本更新的数据数据
    /// </summary>
    public static PKVersion PkVerData;

    private void Start()
    {
        // StickBar is static and assigned only here, so IsStick depends on this Start having run.
        StickBar = transform.GetChild(0).GetChild(1).gameObject;

        StartCoroutine(VerUpdate());

    }

    static DateTime Time_up = new DateTime();
    private static TimeSpan Time_Span;

    public static bool IsUpdate 
    {
        get 
        {
            // A DateTime left at its default has year 1, so this branch runs only once an update
            // time has been announced.
            if (Time_up.Year != 1)
            {

                // Returns true from ten minutes before the announced time onward. With 12:00
                // announced, 11:55 gives −300 seconds and true, while 11:45 gives −900 and false.
                Time_Span = (DateTime.Now - Time_up);
                //10分钟内显示游戏商店有更新图标
                if (Time_Span.TotalSeconds >= -600)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 点击游戏图标，是否更新远程版本的提示
    /// </summary>
    public static void IsStick() 
    {
        if (IsUpdate == true) 
        {
            StickBar.SetActive(true);
        }
    }

    /// <summary>
    /// 版本更新
    /// </summary>
    /// <param name="action"></param>
    private IEnumerator VerUpdate(Action action = null)
    {
        //检测远程版本
        WWW www = new WWW("https://updates.example/ai/aisys/game/ver");
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            Debug.Log("版本更新获取失败！");
        }
        else
        {
            Debug.Log(www.text);
            // LitJson extracts data.version and serialises it again so JsonUtility can map it onto
            // PKVersion.
            PkVerData = JsonUtility.FromJson<PKVersion>(LitJson.JsonMapper.ToObject(www.text)["data"]["version"].ToJson());

            if (Tools.CompareVersion(Application.version, PkVerData.version) == 0)
            {

                Btn_Close.gameObject.SetActive(true);

                //接下来是检测预告
                if (PkVerData.nextUpdateDate != -1)
                {
                    Debug.Log("有版本更新预告！");
                    Time_up = Tools.GetDateTime(PkVerData.nextUpdateDate.ToString());

                    if (!PlayerPrefs.HasKey("UpdateHint"))
                    {
                        PlayerPrefs.SetString("UpdateHint", "");
                    }
                    // UpdateHint stores the app version for which the announcement was last shown,
                    // so the announcement appears once per installed version.
                    if (PlayerPrefs.GetString("UpdateHint").Equals(Application.version))
                    {

                    }
                    else
                    {
                        UpdateShow();
                        PlayerPrefs.SetString("UpdateHint", Application.version);
                    }
                }

                // VerHint is seeded with the current version on first run, so this panel shows
                // only after the installed version later changes.
                if (!PlayerPrefs.HasKey("VerHint"))
                {
                    PlayerPrefs.SetString("VerHint", Application.version);
                }
                if (PlayerPrefs.GetString("VerHint").Equals(Application.version))
                {

                }
                else
                {
                    UpdateShow();
                    PlayerPrefs.SetString("VerHint", Application.version);
                }

                action?.Invoke();
            }
            else
            {
                Debug.Log("版本可更新！");

                //旧版本号比服务器版本号旧
                Btn_Update.gameObject.SetActive(true);

                //强制更新
                if (Tools.CompareVersion(Application.version, PkVerData.miniVer) >= 0)
                {
                    // The close button is offered only when CompareVersion against miniVer returns
                    // 0 or more; otherwise only the update button is visible.
                    Btn_Close.gameObject.SetActive(true);

                    UpdateShow();
                    yield break;
                }

                //发布更新
                UpdateShow();
            }
        }
    }

    private void UpdateShow()
    {
        // A link of "-1" suppresses the panel entirely; otherwise the link field's text fills
        // UpEssay, and a nowDate of "-1" leaves the date row hidden.
        if (PkVerData.link != "-1")
        {
            if (PkVerData.nowDate != "-1")
            {
                UpTime.transform.parent.gameObject.SetActive(true);
                UpTime.text = PkVerData.nowDate;
            }
            UpEssay.text = PkVerData.link;

            UpdateBar.SetActive(true);
        }
    }

    /// <summary>
    /// 更新游戏
    /// </summary>
    public void UpdateGame()
    {
        // Launches updater.exe from the current working directory, then quits the app.
        System.Diagnostics.Process.Start(System.IO.Path.Combine(Environment.CurrentDirectory, "updater.exe"));
        QuitGame();
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
