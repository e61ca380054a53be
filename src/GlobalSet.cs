/*
 * Persistent global UI that holds the full screen and quit icons and runs an idle timeout.
 * SetLogin and IsPauseTimer turn the static idle check on or off. Update then records the time of
 * the last key press or mouse movement. After MaxTime seconds without input, it opens a confirm
 * dialog through CoreEngine that counts down ten seconds and quits the application unless the No
 * button calls Continue. The full screen icons switch resolution, and only the icon for the other
 * state is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class GlobalSet : UnityUISingletonDontDes<GlobalSet>
{
    private GameObject fullScreenIconObj;
    private GameObject _fullScreenIconObj;
    private Button _quitButton;
    private RectTransform hintObj;
    private TextMeshProUGUI hintText;

    public float MaxTime = 300;
    /// <summary>
    /// Static, like _time_last, so the static IsPauseTimer can change the idle check without an
    /// instance.
    /// </summary>
    private static bool isopenCheck = false;
    private float nowTime;
    private float offsetTime;

    private static float _time_last = 0f;


    // Start is called before the first frame update
    public override void Awake()
    {
        Init();
        base.Awake();
    }

    public void SetLogin(bool islogin)
    {
        if (islogin)
        {
            _time_last = Time.time;
            // A login with the account compared here does not enable the idle check.
            if (Data.loginData.data.account != "00000000000")
            {
                isopenCheck = true;
            }
        }
        else
        {
            isopenCheck = false;
        }
    }

    public void Init()
    {
        fullScreenIconObj = transform.Find("GlobalIcons/FullScreen").gameObject;
        _fullScreenIconObj = transform.Find("GlobalIcons/_FullScreen").gameObject;
        fullScreenIconObj.GetComponent<Button>().onClick.AddListener(() =>
        {
            SetFullScreenState(true);
            transform.Find("GlobalIcons").GetComponent<MyUIEvent>().ResetUI();
        });
        _fullScreenIconObj.GetComponent<Button>().onClick.AddListener(() =>
        {
            SetFullScreenState(false);
            transform.Find("GlobalIcons").GetComponent<MyUIEvent>().ResetUI();
        });

        _quitButton = transform.Find("GlobalIcons/Quit").GetComponent<Button>();
        _quitButton.onClick.AddListener(() =>
        {
            _quitButton.transform.parent.GetComponent<MyUIEvent>().ResetUI();
            Application.Quit();
        });
        RefreshIcon();
    }

    // Update is called once per frame
    void Update()
    {
        if (isopenCheck == true)
        {
            // Time.time is scaled, so while Time.timeScale is 0 the idle interval doesn't grow.
            nowTime = Time.time;
            if (Input.anyKey || (Input.GetAxis("Mouse X") > 0 || Input.GetAxis("Mouse Y") > 0))
            {
                _time_last = nowTime;
            }
            offsetTime = Mathf.Abs(nowTime - _time_last);
            if (offsetTime > MaxTime)
            {
                Debug.Log("当前时间是：" + nowTime);
                Debug.Log("上次记录的时间是：" + _time_last);
                Debug.Log("长时间无操作,提示退出！");
                // The check is turned off first so the dialog is opened only once; Continue turns
                // it back on.
                isopenCheck = false;
                OverGame();
            }
        }
    }

    private void OverGame()
    {
        // Started by name so that Continue can stop it with StopCoroutine and the same string,
        // which only stops coroutines that were started by name.
        StartCoroutine("TimeOver");
    }
    IEnumerator TimeOver()
    {
        CoreEngine.Get.ConfirmDialog("", () =>
        {

        }, () =>
        {
            Continue();
            CoreEngine.Get.confirmDialog.SetActive(false);
            Destroy(CoreEngine.Get.confirmDialog);
        });

        // Only the No button stays, and it cancels the quit.
        CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/YesButton").gameObject.SetActive(false);
        var Hint = CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>();
        float s = 10;
        // Shows 10 down to 1 with a one-second wait after each, then quits after about 10 seconds;
        // WaitForSeconds uses scaled time.
        for (int i = 0; i < 10; i++)
        {
            Hint.text = "长时间未操作，将在 <color=red>" + s + "</color> 秒后退出";
            yield return new WaitForSeconds(1);
            s--;
        }
        Debug.Log("正式退出！");
        Application.Quit();
    }

    public void Continue()
    {
        StopCoroutine("TimeOver");
        // Counting from now gives the user a full MaxTime again.
        _time_last = Time.time;
        isopenCheck = true;
    }

    public static void IsPauseTimer(bool b)
    {
        if (b == true)
        {
            Debug.Log("---停止3分钟闲置计时---");
            isopenCheck = false;
        }
        else
        {
            Debug.Log("---开始3分钟闲置计时---");
            _time_last = Time.time;
            isopenCheck = true;
        }
    }

    public void RefreshIcon()
    {
        // Shows only the icon for the state the screen can switch to.
        fullScreenIconObj.SetActive(!Screen.fullScreen);
        _fullScreenIconObj.SetActive(Screen.fullScreen);
        Debug.Log("currentresolution: " + Screen.currentResolution);
    }

    public void SetState(bool isFullScreen)
    {
        fullScreenIconObj.SetActive(!isFullScreen);
        _fullScreenIconObj.SetActive(isFullScreen);
    }

    public void SetFullScreenState(bool isFullScreen)
    {
        SetState(isFullScreen);
        if (isFullScreen)
        {
            // Full screen uses 1920x1080 and windowed mode uses 1280x720; the choice is saved
            // under the fullscreen key as True or False.
            Screen.SetResolution(1920, 1080, true);
        }
        else
        {
            Screen.SetResolution(1280, 720, false);
        }
        PlayerPrefs.SetString("fullscreen", isFullScreen.ToString());
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        RefreshIcon();
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
