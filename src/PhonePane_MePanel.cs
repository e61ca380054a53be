/*
 * Form for changing the account's phone number. The send-code button checks the number, requests a
 * code and runs a 120-second countdown that blocks resending. Click checks the phone and code,
 * then posts them with a timestamp-based safekey to the modify-phone URL. The errorid on the last
 * line of the response selects a success dialog or a hint. The flags isCodeclick and isclick block
 * duplicate requests while one is pending.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using LitJson;
using TMPro;
using UnityEngine;

public class PhonePane_MePanel : MonoBehaviour
{
    public GameObject Bar_Hint;
    public TMP_InputField phone,code;
    public TextMeshProUGUI codeText;
    /// <summary>
    /// True from a code request until the countdown ends or the request fails.
    /// </summary>
    private bool isCodeclick;
    private bool Show_hint;
    /// <summary>
    /// True while the phone-change post is pending.
    /// </summary>
    private bool isclick;

    private void OnEnable()
    {
        isCodeclick = false;
        codeText.text = "发送验证码";
        phone.text = string.Empty;
        code.text = string.Empty;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
      
    }



    /// <summary>
    /// With the default t of 120, the label counts 120 down to 1 once per second. It then resets
    /// and allows another code request.
    /// </summary>
    IEnumerator AutoQuit(int t = 120)//时间触发代码
    {
        while (t>0)
        {
            codeText.text = "发送验证码("+t+"s)";
            t--;
            yield return new WaitForSeconds(1.0f);
        }
        codeText.text = "发送验证码";
        isCodeclick = false;
    }


    /// <summary>
    /// If a hint is already showing, the flag is only cleared. The pending CloseHint then sees
    /// false, sets it back and reschedules, so a new message stays another 5 s. Example: first hint
    /// at 0 s, second at 2 s, hidden at 10 s.
    /// </summary>
    public void SetHint(string str)
    {
        Bar_Hint.GetComponent<TextMeshProUGUI>().text = str;
        if (Show_hint)
        {
            Show_hint = false;
        }
        else
        {
            Bar_Hint.SetActive(true);
            Show_hint = true;
            Invoke("CloseHint", 5);
        }
    }


    private void CloseHint()//时间触发代码
    {
        if (Show_hint)
        {
            Show_hint = false;
            Bar_Hint.SetActive(false);
        }
        else
        {
            Show_hint = true;
            Invoke("CloseHint", 5);
        }
    }


    public void OnGetCodeButtonClicked()
    {
        if (isCodeclick) return;
        // Only the length is checked, so any 11 characters pass.
        if (phone.text.Length != 11)
        {
            SetHint("请输入正确的手机号");
            return;
        }
        // Set before the request so repeated taps are ignored until it answers.
        isCodeclick = true;
        StartCoroutine(WebTools.GetCode(phone.text, (b, str) => {
            if (b)
            {
                StartCoroutine(AutoQuit());
            }
            else
            {
                isCodeclick = false;
                SetHint(str);
            }

        }));
    }

    public void Click()
    {
        if (isclick) return;
            LoginPhone(phone.text, code.text);
    }

    private void LoginPhone(string Phone,string Code)
    {
        if (Phone.Length != 11)
        {
            SetHint("请输入正确的手机号");
            return;
        }
        if (Code.Length == 0)
        {
            SetHint("验证码不能为空");
            return;
        }
        isclick = true;
        WWWForm From = new WWWForm();

        string timestamp = Tools.GetTimeStamp(true);
        // The safekey is Tools.UserMd5 of TKsecretid concatenated with the same timestamp that is
        // sent alongside it.
        From.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + timestamp));
        From.AddField("timestamp", timestamp);
        From.AddField("account", Data.loginData.data.account);
        From.AddField("phone", Phone);
        From.AddField("code", Code);
        StartCoroutine(SenPost(From, Constants.ModifyUserPhoneUrl));

    }

    IEnumerator SenPost(WWWForm from, string Url, System.Action action = null)
    {
        WWW postData = new WWW(Url, from);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            SetHint("网路错误");
            LogManager.WebLog(postData.url, from, postData.error);
            // Cleared on a network error so the user can submit again.
            isclick = false;
        }
        else
        {
            Debug.Log(postData.text);
            // Only the last line of the response is parsed as JSON. An errorid of 1 means success,
            // 11 means a wrong code, 22 means the phone already exists, and anything else is a
            // failure.
            string[] texts = postData.text.Split('\n');
            int errorid = int.Parse(JsonMapper.ToObject(texts[texts.Length - 1])["errorinfo"]["errorid"].ToString());
            if(errorid == 1)
            {
                CoreEngine.Get.ConfirmDialog("修改成功", () => {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                    // On success the dialog closes and this pane hides itself.
                    this.gameObject.SetActive(false);
                }, () => { }, false);
            }
            else if (errorid == 11)
            {
                SetHint("验证码错误");
            }
            else if (errorid == 22)
            {
                SetHint("手机号码已经存在");
            }
            else
            {
                SetHint("修改失败");
            }

            // Reset once a response arrives.
            isclick = false;
        }
    }


}
