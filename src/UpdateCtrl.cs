/*
 * Shows a version-check panel while the user is not logged in. Awake hides it if Director.IsLogin
 * is already set. Otherwise it starts the check and a coroutine that hides the panel once login
 * happens. The check asks the server for the latest and minimum versions. It hides the panel when
 * the running version matches or is newer than the latest, opens the forced update page when it is
 * below the minimum, and otherwise shows an update button that launches an updater and quits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AIAndroid;
using Debug = UnityEngine.Debug;


public class UpdateCtrl : MonoBehaviour
{
    /// <summary>
    /// 显示文字刷新
    /// </summary>
    public TMPro.TextMeshProUGUI text;
    public GameObject ignoreButtonObj;
    public GameObject updateButtonObj;

    public ADVerManager adVerManager;

    List<string> storeList = new List<string>() { "com.tencent.android.qqdownloader", "com.pp.assistant", "com.huawei.appmarket" };
    void Awake()
    {
        if (Director.IsLogin)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
            CheckeVersion();
            StartCoroutine(Stop());
        }
    }
    // Start is called before the first frame update
    void Start()
    {
       
    }

    public IEnumerator Stop()
    {
        // The login flag is polled every 0.1 s. Deactivating the object, as the version check may
        // do, also stops this coroutine.
        while (!Director.IsLogin)
        {
            yield return new WaitForSeconds(0.1f);
        }
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
      
    }
    /// <summary>
    /// 检查版本号
    /// </summary>
    public void CheckeVersion()
    {
        //显示
        text.text = "正在检测版本号...";
        //按钮隐藏
        ignoreButtonObj.gameObject.SetActive(false);
        updateButtonObj.gameObject.SetActive(false);
        // The callback receives the latest version, the minimum version and a flag. When the flag
        // is false, the checking text stays and no button appears.
        StartCoroutine(WebTools.GetVersion((s, miniver, b) =>
        {
            if (b)
            {
                Debug.Log($"获取版本号：{s.Replace("\"", "")}  {Application.version}  {miniver.Replace("\"", "")}");
                // Quotes are stripped from both server values before comparing, and an exact
                // string match skips the numeric checks.
                if (Application.version == s.Replace("\"", ""))
                {
                    //版本号相同
                    text.text = "检测到是最新版本，无需更新";
                    this.gameObject.SetActive(false);
                }
                else
                {
                    //版本号不同
                    text.text = "检测到新版本是否前往更新？";
                    updateButtonObj.gameObject.SetActive(true);

                    // Versions are compared part by part as integers, e.g. "1.2.3" has parts
                    // 1, 2 and 3. A part that is not digits makes int.Parse throw.
                    var minversion = miniver.Replace("\"", "");
                    var currentversion = Application.version;//当前版本
                    var webversion = s.Replace("\"", "");//远程版本
                    // Below the minimum, the forced update page opens. The panel stays active, and
                    // the next check can still hide it.
                    if (Tools.CompareVersion(currentversion, minversion) < 0)
                    {
                        //强制更新商城版式
                        PageManager.Get.ChangePage(Constants.AppPage.Update, true, true);
                    }
                    // A running version equal to or newer than the remote one, e.g. 1.3.0 against
                    // 1.2.9, hides the panel even though the strings differ.
                    if (Tools.CompareVersion(currentversion, webversion) >= 0)//屏蔽远程顶级版本
                    {
                        //版本号相同
                        text.text = "检测到是最新版本，无需更新";
                        this.gameObject.SetActive(false);
                    }
                }
            }
        }));
    }

    public void UpdateButton()
    {
        try
        {
            // The updater is looked for in the current working directory. If starting it throws,
            // both this panel and the update panel are hidden instead of quitting.
            Process.Start(Path.Combine(Environment.CurrentDirectory, "updater.exe"));
            Application.Quit();
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            this.gameObject.SetActive(false);
            PageManager.Get.updatePanel.SetActive(false);
        }
    }
    public void IgnorButton()
    {
        this.gameObject.SetActive(false);
    }
}
