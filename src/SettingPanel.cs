/*
 * Drives a settings panel with tabs: a log-upload tab, a feedback tab, a tab showing the save
 * folder, and staged full-screen and keyboard toggles. onButtonClicked switches tabs and, for tabs
 * 1 and 2, rebinds the upload widgets to that tab's children through InitUpdateImage. SendTXT
 * posts a form (the log file on tab 1, otherwise 1024 zero bytes), while Update mirrors the
 * request's progress onto the bound slider. The toggles only change private flags and icons until
 * onFileYesButtonClicked applies them together with any new save path.
 */
using System;
using System.IO;
using System.Text;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

using DG.Tweening;

using LitJson;

public class SettingPanel : MonoBehaviour
{
    public TextMeshProUGUI text;

    // 对话、更新、反馈
    public GameObject[] images;
    public GameObject[] buttons;
    // 更新
    public TextMeshProUGUI textMesh;
    public TextMeshProUGUI sliderText;
    public Slider slider;
    public GameObject UpdateButton;
    // 反馈
    public TMP_InputField inputField;
    // 文件
    public TextMeshProUGUI fileText;
    public TextMeshProUGUI goldText;
    public TextMeshProUGUI timeText;
    public GameObject screenButton;
    public GameObject keyboardButton;
    public GameObject phonePanel;

    /// <summary>
    /// Staged values shown by the toggle icons; nothing changes the real screen mode or keyboard
    /// setting until onFileYesButtonClicked.
    /// </summary>
    private bool isFullScreen = false;
    private bool isKeyboard = false;

    private float minutes;
    private string secondsStr;
    private string minutesStr;

    private void Start()
    {
        text.text = "当前版本：V." + Application.version;
    }

    private void OnEnable()
    {
        CircleMamager.Get.ChangeCircle(CircleType.SET);
        // Opening the panel always returns to tab 0, which also cancels any pending
        // ResetUpdateImage call.
        onButtonClicked(0);
        goldText.text = Data.mastery.gold.ToString();
        // Staged flags are reloaded from the live settings on each enable, so toggles left
        // unconfirmed when the panel closed are dropped.
        isFullScreen = Screen.fullScreen;
        SetScreenButton();
        isKeyboard = Director.keyboardEnter;
        SeKeyboardButton();

        phonePanel?.SetActive(false);
    }

    /// <summary>
    /// -1 means no tab selected yet, so the first onButtonClicked has nothing to deselect; SendTXT
    /// also reads it to decide whether to send the log file.
    /// </summary>
    int lastNum = -1;

    public void onUpdateButtonClicked()
    {
        // The button stays hidden while the request runs; the callback shows it again only when b
        // is false, so after a successful upload it stays hidden until the tab is rebuilt.
        UpdateButton.SetActive(false);
        string desc = inputField.text;
        StartCoroutine(SendTXT(Application.persistentDataPath + "/AI/Unitylog.txt", desc, (string str, bool b) => {
            UpdateButton.SetActive(!b);
            textMesh.text = str;
            sliderText.text = "100%";
            slider.value = 1;
            // After 1.5 seconds the tab that is selected then, if it is the log or feedback tab, is
            // rebuilt, which clears the message and the progress bar.
            this.Invoke("ResetUpdateImage", 1.5f);
        }));
    }

    private void ResetUpdateImage()
    {
        // Checks the tab selected when the timer fires, not the one the upload started from.
        if (lastNum == 1 || lastNum == 2)
        {
            InitUpdateImage(lastNum);
        }
    }


    public void onButtonClicked(int num)
    {
        if (lastNum >= 0)
        {
            images[lastNum].SetActive(false);
            buttons[lastNum].GetComponentInChildren<Image>().enabled = false;
            buttons[lastNum].GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.6f, 0.6f, 0.6f);
        }
        // Without this, a reset scheduled by an earlier upload could clear the input of the tab
        // opened now.
        CancelInvoke("ResetUpdateImage");
        images[num].SetActive(true);
        buttons[num].GetComponentInChildren<Image>().enabled = true;
        buttons[num].GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.2f, 0.2f, 0.2f);
        lastNum = num;
        // Tabs 1 and 2 are rebuilt so each visit starts with an empty message, 0% and an empty
        // input; tab 3 shows the stored save path.
        switch (num)
        {
            case 1:
                InitUpdateImage(num);
                break;
            case 2:
                InitUpdateImage(num);
                break;
            case 3:
                fileText.text = Data.filePath;
                break;
        }
    }

    private void InitUpdateImage(int num)
    {
        // Find returns null when a child name is missing, and GetComponent on it then throws, so
        // both tab objects need children named Text, SliderText, Slider, InputField and Button.
        textMesh = images[num].transform.Find("Text").GetComponent<TextMeshProUGUI>();
        sliderText = images[num].transform.Find("SliderText").GetComponent<TextMeshProUGUI>();
        slider = images[num].transform.Find("Slider").GetComponent<Slider>();
        inputField = images[num].transform.Find("InputField").GetComponent<TMP_InputField>();
        UpdateButton = images[num].transform.Find("Button").gameObject;
        textMesh.text = "";
        sliderText.text = "0%";
        slider.value = 0;
        inputField.text = "";
        UpdateButton.SetActive(true);

        // Only the log tab shows progress; the feedback tab hides the bar and its percentage.
        if (num == 1)
        {
            sliderText.gameObject.SetActive(true);
            slider.gameObject.SetActive(true);
        }
        else
        {
            sliderText.gameObject.SetActive(false);
            slider.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        TimeUpdate();
        // Runs every frame while a request is in flight; for example progress 0.374 gives slider
        // 0.374 and text (int)37.4 = "37%".
        if (postData != null && !postData.isDone)
        {
            slider.value = postData.progress;
            sliderText.text = (int)(postData.progress * 100) + "%";
        }
    }

    WWW postData = null;

    /// <summary>
    /// 关闭按钮
    /// </summary>
    public void onQuitButtonClicked()
    {
        // Only deactivates; OnEnable sets the tab and toggle state again when the panel reopens.
        gameObject.SetActive(false);
    }

    // 发送log
    public System.Collections.IEnumerator SendTXT(string path, string desc, Action<string, bool> action = null)
    {
        byte[] fileData = null;
        if (lastNum == 1)
        {
            // If the file cannot be opened, File.OpenRead throws and the coroutine stops before
            // any request or callback.
            using (FileStream fs = File.OpenRead(path))
            {
                int currentIndex = 0;
                long docLength = fs.Length;
                fileData = new byte[docLength];
                // Reads in chunks of at most 1024 bytes, shrinking the last chunk to what remains;
                // a 2500-byte file reads 1024, 1024, then 452. An empty file skips the loop.
                int pack = fileData.Length > 1024 ? 1024 : fileData.Length;
                while (currentIndex < docLength)
                {
                    int readLength = fs.Read(fileData, currentIndex, pack);
                    currentIndex = currentIndex + readLength;
                    long templength = docLength - currentIndex;
                    pack = templength > pack ? pack : (int)templength;
                }
                Debug.Log("Read Done");
            }
        }
        else fileData = new byte[1024];
        string timesamp = Tools.GetTimeStamp(true);
        // The signature is built from the same timestamp string that is sent, so both fields must
        // come from this one call.
        string sign = Tools.UserMd5(timesamp + "SIGN_SALT_PLACEHOLDER");
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddBinaryData("loginfo", fileData);
        form.AddField("timestamp", timesamp, Encoding.UTF8);
        form.AddField("sign", sign, Encoding.UTF8);
        form.AddField("desc", desc, Encoding.UTF8);
        form.AddField("sw_name", "aisys", Encoding.UTF8);
        // Assigning postData starts the request and makes Update begin polling its progress.
        postData = new WWW(Constants.SaveEngine_log, form);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("网络错误");
            Debug.Log(postData.error);
            action?.Invoke("网络错误", false);
        }
        else
        {
            Debug.Log(postData.text);
            var jsonData = LitJson.JsonMapper.ToObject(postData.text);
            // Codes other than 200, 203, 413 and 500 invoke no callback, so the button and message
            // stay as they were.
            int code = int.Parse(jsonData["code"].ToString());
            if (code == 200)
            {
                Debug.Log("上传成功");
                action?.Invoke("上传成功", true);
            }
            else if (code == 203)
            {
                Debug.Log("操作频繁,请十分钟后再试");
                action?.Invoke("操作频繁,请十分钟后再试", false);
            }
            else if (code == 413)
            {
                Debug.Log("上传失败，文件过大");
                action?.Invoke("上传失败，文件过大", false);
            }
            else if (code == 500)
            {
                Debug.Log("上传失败，响应错误");
                action?.Invoke("上传失败，响应错误", false);
            }
        }
    }


    /// <summary>
    /// 打开文件按钮
    /// </summary>
    public void onOpenFileButtonClicked()
    {
        // Opens the Windows folder browser; SHGetPathFromIDList then writes the chosen folder as a
        // null-terminated string into charArray.
        IntPtr intPtr = WindowDll.SHBrowseForFolder(new OpenDialogDir()
        {
            pszDisplayName = new string(new char[2000]),
            lpszTitle = "Open Project"
        });
        char[] charArray = new char[2000];
        for (int i = 0; i < 2000; i++)
        {
            charArray[i] = '\0';
        }
        WindowDll.SHGetPathFromIDList(intPtr, charArray);
        string path = new string(charArray);
        // Cuts the string at the first null; an empty result leaves the shown path unchanged.
        path = path.Substring(0, path.IndexOf('\0'));
        if (path != "")
        {
            fileText.text = path;
            Debug.Log("[更改保存路径]" + path);
        }
    }


    /// <summary>
    /// 文件确定按钮
    /// </summary>
    public void onFileYesButtonClicked()
    {
        // Saves only a non-empty path that differs from the current one.
        if (fileText.text != "" && fileText.text != Data.filePath)
        {
            Data.SavePath(fileText.text);
        }
        //全屏
        if (this.isFullScreen != Screen.fullScreen)
        {
            Screen.fullScreen = this.isFullScreen;
        }
        //键盘 
        if (this.isKeyboard != Director.keyboardEnter)
        {
            // The new keyboard setting is stored before WebTools.SetModel starts.
            Director.keyboardEnter = this.isKeyboard;
            StartCoroutine(WebTools.SetModel());
        }
    }

    private void TimeUpdate()
    {
        // Called every frame from Update; the run time is truncated to whole seconds before
        // formatting.
        timeText.text = Tools.sec_to_hms((int)Data.runTime);
    }


    private void SetScreenButton()
    {

        // Child icons are looked up once and cached; Unity's bool conversion also treats a
        // destroyed object as missing, so it is looked up again.
        if (!noImage)
        {
            noImage = screenButton.transform.Find("NoImage").gameObject;
        }
        if (!yesImage)
        {
            yesImage = screenButton.transform.Find("YesImage").gameObject;
        }
        if (this.isFullScreen)
        {
            yesImage.SetActive(true);
            noImage.SetActive(false);
        }
        else
        {
            yesImage.SetActive(false);
            noImage.SetActive(true);
        }
    }
    GameObject noImage;
    GameObject yesImage;
    GameObject noKeyImage;
    GameObject yesKeyImage;

    public void onScreenButtonClicked()
    {
        // Flips only the staged flag and its icon; onFileYesButtonClicked applies it.
        this.isFullScreen = !this.isFullScreen;
        SetScreenButton();
    }


    public void onKeyboardButtonClicked()
    {
        this.isKeyboard = !this.isKeyboard;
        SeKeyboardButton();
    }


    private void SeKeyboardButton()
    {

        if (!noKeyImage)
        {
            noKeyImage = keyboardButton.transform.Find("NoImage").gameObject;
        }
        if (!yesKeyImage)
        {
            yesKeyImage = keyboardButton.transform.Find("YesImage").gameObject;
        }
        if (this.isKeyboard)
        {
            yesKeyImage.SetActive(true);
            noKeyImage.SetActive(false);
        }
        else
        {
            yesKeyImage.SetActive(false);
            noKeyImage.SetActive(true);
        }
    }
}
