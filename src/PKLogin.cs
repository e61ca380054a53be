/*
 * Handles the login form. Tab switches focus between the fields, and Enter or Click sends the
 * username and hashed password to the login endpoint. The reply decides whether the loading panel
 * opens or a hint is shown. Success also needs a card whose end time has not passed; sales
 * accounts further need remaining uses and a positive login status.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PKLogin : MonoBehaviour
{
    //登录错误提示
    public GameObject Bar_Hint;
    /// <summary>
    /// Tracks whether the hint is visible, working together with the pending CloseHint call; see
    /// SetHint for how the two interact.
    /// </summary>
    private bool Show_hint = false;

    public InputField userName;
    public InputField passWord;

    /// <summary>
    /// Static, so a login in progress blocks further requests until the finally block in SenPost
    /// clears it.
    /// </summary>
    private static bool isclick = false;

    public GameObject loadingPanelObj;
    void Start()
    {
        userName.Select();
    }

    void Update()
    {
        TabDown();
        // Needs PKUpdate.Start to have assigned its static StickBar before IsUpdate turns true.
        PKUpdate.IsStick();
    }

    void TabDown()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (userName.isFocused)
            {
                passWord.Select();
            }
            else if (passWord.isFocused)
            {
                userName.Select();
            }
        }
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            Click();
        }
    }

    public void Click()
    {
        if (isclick)
            return;
        // The password is hashed here, so Login and the form only ever see the hash.
        Login(userName.text, Tools.UserMd5(passWord.text));
    }

    void Login(string UserName, string PassWord)
    {
        if (UserName.Length == 0 || PassWord.Length == 0)
        {
            SetHint("账号或密码不能为空！");
            return;
        }

        isclick = true;

        var form = new WWWForm();
        var timestamp = Tools.GetTimeStamp(true);
        // safekey is the UserMd5 of Constants.TKsecretid followed by the same timestamp sent in
        // this form.
        form.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + timestamp), System.Text.Encoding.UTF8);
        form.AddField("timestamp", timestamp, System.Text.Encoding.UTF8);
        form.AddField("account", UserName, System.Text.Encoding.UTF8);
        form.AddField("password", PassWord, System.Text.Encoding.UTF8);
        form.AddField("deviceid", SystemInfo.deviceUniqueIdentifier, System.Text.Encoding.UTF8);

        StartCoroutine(SenPost(form));
    }

    IEnumerator SenPost(WWWForm from)
    {
        WWW postData = new WWW(Constants.LoginURL, from);
        yield return postData;
        try
        {

        if (postData.error != null)
        {
            Debug.Log(postData.error);

            SetHint("网路错误");
            LogManager.WebLog(postData.url, from, postData.error);
        }
        else
        {
            Debug.Log(postData.text);
            // Only the last line of the response is parsed as JSON, so any text before the final
            // newline is ignored; errorinfo.errorid carries the result code.
            var textList = postData.text.Split('\n');
            int info = int.Parse(LitJson.JsonMapper.ToObject(textList[textList.Length - 1])["errorinfo"]["errorid"].ToString());
            if (info == 1)
            {
                Debug.Log("账号密码正确");

                Data.LoadLoginData(postData.text);

                // Picks the first card whose end time has not yet passed, checking cards in the
                // order the reply lists them.
                foreach (var item in Data.loginData.data.card)
                {
                    if (Tools.GetDateTime(item.endtime) >= System.DateTime.Now)
                    {
                        Data.cardObj = item;
                        break;
                    }
                }
                if (Data.cardObj != null)
                {
                    System.DateTime EndTime = Tools.GetDateTime(Data.cardObj.endtime);
                    Debug.Log(Data.cardObj.id + ":" + Data.cardObj.endtime + ":" + Data.cardObj.timeleft);
                    //判断使用权限
                    if (EndTime >= System.DateTime.Now)
                    {
                        // Sales accounts need remaining uses and a positive status from LoginCtrl;
                        // other account types need time left on the card.
                        if (Data.loginData.data.type == "sales")
                        {
                            if (Data.cardObj.countremain > 0)
                            {
                                StartCoroutine(LoginCtrl((b,s) => 
                                {
                                    if (b)
                                    {
                                        BeginGame();
                                    }
                                    else 
                                    {
                                        SetHint(s);
                                    }
                                }));
                            }
                       }
                        else
                        {
                            if (Data.cardObj.timeleft > 0)
                            {
                                BeginGame();
                            }
                            else
                            {
                                SetHint("此账号课程时间已用完");
                            }
                        }
                    }
                    else
                    {
                        SetHint("此账号没有登入权限");
                    }
                }
                else
                {
                    SetHint("此账号没有登入权限");
                }
            }
            else if (info == 11 || info == 12)
            {
                // Codes 11 and 12 are security failures and 21 means wrong credentials; both cases
                // are logged through LogManager, and any other code shows nothing.
                SetHint("安全认证没通过");
                LogManager.WebLog(postData.url, from, info.ToString());
            }
            else if (info == 21)
            {
                SetHint("账号或密码错误");
                LogManager.WebLog(postData.url, from, info.ToString());
            }
        }

        }
        finally
        {
            // Runs even if parsing throws, so a malformed reply does not leave logins blocked.
            isclick = false;
        }
    }

    public void SetHint(string str)
    {
        Bar_Hint.GetComponent<Text>().text = str;
        // A hint at 0s shows the bar and schedules CloseHint for 5s. A second hint at 2s replaces
        // the text and clears Show_hint. At 5s, CloseHint finds it false, sets it back and
        // reschedules for 10s, when the bar finally hides.
        if (Show_hint)
        {
            Show_hint = false;
        }
        else
        {
            Bar_Hint.SetActive(true);
            Show_hint = true;

            Invoke("CloseHint", 5f);
        }
    }

    void CloseHint()
    {
        if (Show_hint)
        {
            Show_hint = false;
            Bar_Hint.SetActive(false);
        }
        else
        {
            Show_hint = true;
            Invoke("CloseHint", 5f);
        }
    }

    void BeginGame()
    {
        loadingPanelObj.SetActive(true);
    }

    IEnumerator LoginCtrl(System.Action<bool,string> action =null)
    {
        // The timestamp is parsed to an int, and the sign is the UserMd5 of its decimal text
        // followed by a fixed salt string.
        var timestamp = int.Parse(Tools.GetTimeStamp(true));
        var sign = Tools.UserMd5(timestamp + "YOUR_LOGIN_STATUS_SALT");
        var form = new WWWForm();
        form.AddField("timestamp", timestamp);
        form.AddField("sign", sign, System.Text.Encoding.UTF8);

        var sendPost = new WWW(Constants.GetLoginStatus, form);
        yield return sendPost;
        if (sendPost.error != null)
        {
            Debug.Log("登录控制：" + sendPost.error);
            action?.Invoke(false,"网络错误");
        }
        else
        {
            Debug.Log(sendPost.text);
            var textList = sendPost.text.Split('\n');
            var json = LitJson.JsonMapper.ToObject(textList[textList.Length - 1]);
            // As in SenPost, only the last line is parsed; code 200 means the status was fetched
            // and 401 means a bad signature.
            int info = int.Parse(json["code"].ToString());
            if (info == 200)
            {
                Debug.Log("获取成功");
                int status = int.Parse(json["data"]["status"].ToString());
                if (status == 1)
                {
                    action?.Invoke(true, "1");
                }
                else 
                {
                    // A status other than 1 shows this hint directly and never invokes the
                    // callback, so the caller's handler does not run.
                    SetHint("该账号不允许登录");
                }
            }
            else if (info == 401)
            {
                Debug.Log("签名错误");
                action?.Invoke(false, "签名错误");
            }
            else
            {
                Debug.Log("登陆控制：" + info);
                action?.Invoke(false, "出现未知错误");
            }
        }
    }
}
