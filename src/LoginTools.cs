/*
 * A Unity component that runs the login flow: it validates the input, posts a signed form to the
 * login server and reads the error code from the last line of the reply. When the code is success,
 * it checks the account's auth level and cards, then runs a second region check before saving the
 * account and opening the loading page. Each failure ends in LoginError, which shows a popup on
 * loginPanel. Login data and session flags are stored in the static Data class, and the
 * credentials are kept in this component's fields between calls.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using LitJson;
using System.Collections.Generic;

public class LoginTools : MonoBehaviour
{
    /// <summary>
    /// Filled by Login for each attempt; InitLogin later reads _account to decide what to save.
    /// </summary>
    private string _safeKey;
    private string _timestamp;
    private string _account;
    private string _password;
    private string _deviceid;

    public LoginPanel loginPanel;

    /// <summary>
    /// Cached by Get; stays null, and Get returns null, while no LoginTools exists in the scene.
    /// </summary>
    private static LoginTools instance;
   
    public float loginTime = 0;

    private float clockTime;

    // Use this for initialization
    void Start()
    {
        clockTime = 0f;
    }

    public static LoginTools Get
    {
        get
        {
            if (instance == null)
            {
                // Lazily looks up the first LoginTools in the scene on first access, so callers
                // don't need a serialized reference.
                instance = FindObjectOfType<LoginTools>();
            }
            return instance;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// 储存用户登入信息
    /// </summary>    
    private void SavePlayerLoginInfo(string pAccount)
    {
        // Only the account is stored; the password is never written here.
        PlayerPrefs.SetString(Constants.ppLoginAccount, pAccount);
    }

    /// <summary>
    /// 读取用户登入信息
    /// </summary>
    public void LoadPlayerLoginInfo()
    {
        //前往主界面
        PageManager.Get.ChangePage(Constants.AppPage.Login, false, false);
    }

    /// <summary>
    /// 清除账号密码储存讯息
    /// </summary>
    public void ClearPlayerLoginInfo()
    {
        // Both keys are overwritten with empty strings rather than deleted, so later reads find an
        // empty value.
        PlayerPrefs.SetString(Constants.ppLoginAccount, "");
        PlayerPrefs.SetString(Constants.ppLoginPassword, "");
    }

    /// <summary>
    /// 玩家登入
    /// </summary>
    public void Login(string pAccount, string pPassword, bool isSave)
    {
        // An empty account or password shows a popup and returns before any request is built or
        // fields are changed.
        if (pAccount.Length == 0 || pPassword.Length == 0)
        {

            LoginError("账户名或密码不能为空");
            return;
        }
        _timestamp = Tools.GetTimeStamp(true);
        // The safekey is hashed from the secret id joined to the same timestamp sent in the form,
        // so both values must come from this one call.
        _safeKey = Tools.UserMd5(Constants.TKsecretid + _timestamp);
        _account = pAccount;
        _password = pPassword;
        // Copied into WebTools so that its later requests can use the plain password.
        WebTools.password = pPassword;
        _deviceid = SystemInfo.deviceUniqueIdentifier;

        WWWForm wForm = new WWWForm();
        wForm.AddField("safekey", _safeKey, Encoding.UTF8);
        wForm.AddField("timestamp", _timestamp, Encoding.UTF8);
        wForm.AddField("account", _account, Encoding.UTF8);
        // The form carries only the hashed password, never the plain text.
        wForm.AddField("password", Tools.UserMd5(_password), Encoding.UTF8);
        wForm.AddField("deviceid", _deviceid, Encoding.UTF8);
        // The result arrives asynchronously and ends either in LoginError or in LoginSuccess.
        StartCoroutine(SendPost(wForm, isSave));
    }

    private IEnumerator SendPost(WWWForm wForm, bool isSave)
    {
        WWW postData = new WWW(Constants.LoginURL, wForm);
        yield return postData;

        //访问失败
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LoginError("网路错误");
            LogManager.WebLog(postData.url, wForm, postData.error);
        }
        //访问成功
        else
        {
            Debug.Log(postData.text);

            string[] listp = postData.text.Split('\n');


            // The reply may have several lines and only the last is parsed as JSON; for example,
            // with "notice\n{json}" only "{json}" is read for errorinfo.errorid.
            int errorId = int.Parse(JsonMapper.ToObject(listp[listp.Length - 1])["errorinfo"]["errorid"].ToString());
            if (errorId == 1)
            {
                Debug.Log("Login OK.");
                Data.LoadLoginData(postData.text);
                // Only auth levels "2" and "3" go on to the card checks; "1" and "0" get an
                // upgrade message, and any other value ends with no message at all.
                if (Data.loginData.data.authsoft == "3" || Data.loginData.data.authsoft == "2")
                {
                    Data.cardObj = Data.loginData.data.Card("HIGHVIP");//检查到期时间
                    if (Data.cardObj != null)
                    {
                        DateTime endTime = Tools.GetDateTime(Data.cardObj.endtime);
                        Debug.Log(Data.cardObj.id + ":" + Data.cardObj.endtime + ":" + Data.cardObj.timeleft);
                        // A HIGHVIP card that has not expired and has time left sets the subject
                        // and time flags. An expired card, or one with no time left, falls back to
                        // InitCardDic, and the login proceeds without the card only if that
                        // returns true.
                        if (endTime >= DateTime.Now)
                        {
                            if (Data.cardObj.timeleft > 0)
                            {
                                Data.loginTime = 0;
                                Data.IsSubject = true;
                                Data.IsTime = true;
                                LoginSuccess(isSave);
                            }
                            else if (Data.InitCardDic())
                            {
                                Data.cardObj = null;
                                Data.loginTime = 0;
                                LoginSuccess(isSave);
                            }
                            else
                            {
                                LoginError("此账号没有智学系统登入权限");
                            }

                        }
                        else
                        {
                            if (Data.InitCardDic())
                            {
                                Data.cardObj = null;
                                Data.loginTime = 0;
                                LoginSuccess(isSave);
                            }
                            else
                            {
                                LoginError("此账号没有智学系统登入权限");
                            }
                        }

                    }
                    else
                    {
                        // Here there is no HIGHVIP card, so only InitCardDic decides whether the
                        // account may log in.
                        if (Data.InitCardDic())
                        {
                            Data.loginTime = 0;
                            LoginSuccess(isSave);
                        }
                        else
                        {
                            LoginError("此账号没有智学系统登入权限");
                        }
                    }


                }
                else if (Data.loginData.data.authsoft == "1" || Data.loginData.data.authsoft == "0")
                {
                    LoginError("请学校联系总部，升级加密方案");
                }


            }
            else if (errorId == 11 || errorId == 12)
            {
                LoginError("安全认证没通过");
                LogManager.WebLog(postData.url, wForm, errorId.ToString());
            }
            else if (errorId == 21)
            {
                LoginError("账号或密码错误");
                LogManager.WebLog(postData.url, wForm, errorId.ToString());
            }
            else
            {
                LoginError("未知错误");
                LogManager.WebLog(postData.url, wForm, errorId.ToString());
            }

        }
    }

    /// <summary>
    /// Asks the login-status endpoint whether logins are allowed. The callback gets (true, "1")
    /// only for code 200 with status 1. When the status is not 1, a popup is shown directly and the
    /// callback is never invoked.
    /// </summary>
    private IEnumerator LoginCtrl(System.Action<bool, string> action = null)
    {
        var timestamp = int.Parse(Tools.GetTimeStamp(true));
        // The sign is hashed from the timestamp joined to a fixed salt; code 401 from the server
        // is reported as a signature error.
        var sign = Tools.UserMd5(timestamp + "YOUR_SIGN_SALT");
        WWWForm wForm = new WWWForm();
        wForm.AddField("timestamp", timestamp);
        wForm.AddField("sign", sign, Encoding.UTF8);

        WWW postData = new WWW(Constants.GetLoginStatus, wForm);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log("登录控制：" + postData.error);
            action?.Invoke(false, "网络错误");
        }
        //访问成功
        else
        {
            Debug.Log(postData.text);


            string[] temp = postData.text.Split('\n');

            JsonData jsonData = JsonMapper.ToObject(temp[temp.Length - 1]);
            var code = int.Parse(jsonData["code"].ToString());

            if (code == 200)
            {
                Debug.Log("获取成功");
                if (int.Parse(jsonData["data"]["status"].ToString()) == 1)
                {
                    action?.Invoke(true, "1");
                }
                else
                {
                    LoginError("该账号不允许登录");
                }
            }
            else if (code == 401)
            {
                Debug.Log("签名错误");

                action?.Invoke(false, "签名错误");
            }
            else
            {
                Debug.Log("登陆控制：" + code);
                action?.Invoke(false, "出现未知错误");
            }

        }
    }

    private void LoginSuccess(bool isSave)
    {
        // Posts the logged-in account to the location URL. Code 200 continues to InitLogin, code
        // 205 shows the server's own info text, and an empty reply or any other code reports a
        // failed region check.
        StartCoroutine(WebTools.SendData(Constants.GetLocationUrl, new Dictionary<string, string>() { { "account", Data.loginData.data.account } },
            (str) =>
            {
                Debug.Log(str);
                if (str != string.Empty)
                {
                    LitJson.JsonData data = LitJson.JsonMapper.ToObject(str);
                    var code = int.Parse(data["code"].ToString());

                    if (code == 200)
                    {
                        InitLogin(isSave);
                    }
                    else if (code == 205)
                    {
                        LoginError(data["info"].ToString());
                    }
                    else
                    {
                        LoginError("区域检查失败");
                    }
                }
                else
                {
                    LoginError("区域检查失败");
                }
            }
            ));

      

    }

    /// <summary>
    /// The account is saved only now, after both the login and the region check have passed.
    /// </summary>
    private void InitLogin(bool isSave)
    {
        if (isSave)
        {
            SavePlayerLoginInfo(_account);
        }
        // The student data and the word bank are loaded before switching to the loading page, and
        // runTime is then reset to zero.
        Data.LoadStudentData();
        Data.LoadStudentWordBankData();
        PageManager.Get.ChangePage(Constants.AppPage.Loading, false, false);
        Data.runTime = 0;
    }
       
    /// <summary>
    /// 显示登入错误讯息
    /// </summary>   
    void LoginError(string pMessage)
    {
        // Every failure path in this class ends here, passing true as the popup's second argument.
        loginPanel.ErrorPopUp(pMessage, true);
    }
}
