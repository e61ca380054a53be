/*
 * Runs a login screen. Each time it is enabled it resets the inputs, toggles and popups, restores
 * a remembered account from PlayerPrefs, snaps every widget to a hidden state and then plays an
 * intro animation. onLogin requires the agreement toggle to be on and passes the account, the
 * password and the remember flag to loginTools. The isClick latch blocks repeat submissions until
 * ErrorPopUp clears it. ErrorPopUp counts the errors it shows, and the third one starts a
 * 30-second countdown that then resets the count. The other handlers recolor the login button,
 * forget stored credentials, show agreement texts and request Android permissions.
 */
using System.Linq;
using static Constants;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using Scene_Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Events;
using UnityEngine.UI;
using UtilityCore_Tools;


public class LoginPanel : MonoBehaviour
{
    public LoginTools loginTools;

    [SerializeField] private InputField _accountInputText;
    [SerializeField] private InputField _passwordInputText;
    [SerializeField] private Text _infoText;
    public GameObject errorPopup;
    public RectTransform mainImage;
    public RectTransform accountInputText;
    public RectTransform passwordInputText;
    public Image logoImage;
    public RectTransform loginButton;
    public Transform passwordButton;
    public TMPro.TextMeshProUGUI text;
    public Transform upDater;
    public Toggle passwordToggle;
    public Toggle agreementToggle;
    public GameObject agreementPane;
    public GameObject hintPane;
    public GameObject userText;
    public GameObject privacyText;
    public GameObject permissionPane;
    public GameObject loadingImage;

    private Image loginButtonImage;
    private TMPro.TextMeshProUGUI loginButtonText;
    protected Sequence seq;
    /// <summary>
    /// Set when a login request is sent and cleared only by ErrorPopUp, so extra presses while a
    /// request is pending do nothing.
    /// </summary>
    private bool isClick = false;
    /// <summary>
    /// Number of error popups opened since the panel was enabled or since the last countdown ended;
    /// reaching 3 starts AutoQuit.
    /// </summary>
    private int errNum;

    private void Start()
    {
        passwordToggle.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "记住账号";
    }

    void Update()
    {
    }

    /// <summary>
    /// Shows loadingImage for about 30 seconds as a countdown: the first child is hidden and the
    /// second child's text shows the seconds left. Afterwards it restores the label and the first
    /// child, hides the image and zeroes errNum, so three more errors are needed for another
    /// countdown.
    /// </summary>
    IEnumerator AutoQuit()
    {
        int t = 30;
        loadingImage.SetActive(true);
        loadingImage.transform.GetChild(0).gameObject.SetActive(false);
        TMPro.TextMeshProUGUI text=loadingImage.transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>();
        while (t>0){
            // The pre-decrement makes the first value shown 29 and the last 0, with one second
            // after each, so the loop runs 30 times.
            text.text = "请稍后再试  " + --t;
            yield return new WaitForSeconds(1);
        }
        errNum = 0;
        text.text = "登录中";
        loadingImage.transform.GetChild(0).gameObject.SetActive(true);
        loadingImage.SetActive(false);
    }

    /// <summary>
    /// After a 0.5 s pause the intro slides mainImage, fills the logo and fades in the title. It
    /// then grows all inputs and toggles together from InitDotween's zero scale, with the login
    /// button overshooting to 1.1 before settling at 1. The steps add up to 0.5+1+0.8+0.8+0.8+0.1 =
    /// 4.0 s, after which the permission pane is hidden.
    /// </summary>
    private void Dotween()
    {
        seq = DOTween.Sequence();
        seq.AppendInterval(.5f);
        // The target is 960 minus the image width. For example, a width of 700 gives 260, so the
        // image moves left by its own width from the 960 set in InitDotween.
        seq.Append(mainImage.DOLocalMoveX(960f - mainImage.sizeDelta.x, 1f));
        seq.Append(logoImage.DOFillAmount(1, .8f));
        seq.Append(text.DOFade(1, .8f));
        seq.Append(accountInputText.DOScale(new Vector3(1, 1, 1), .8f));
        seq.Join(passwordInputText.DOScale(new Vector3(1, 1, 1), .8f));
        seq.Join(passwordButton.DOScale(new Vector3(1, 1, 1), .8f));
        seq.Join(loginButton.DOScale(new Vector3(1.1f, 1.1f, 1), .8f));
        seq.Join(upDater.DOScale(new Vector3(1, 1, 1), .8f));
        seq.Join(passwordToggle.transform.DOScale(new Vector3(1, 1, 1), .8f));
        seq.Join(agreementToggle.transform.DOScale(new Vector3(1, 1, 1), .8f));
        seq.Append(loginButton.DOScale(new Vector3(1, 1, 1), .1f));
        seq.Play().OnComplete(() =>
        {
            permissionPane.SetActive(false);
           
        });
    }
    /// <summary>
    /// Zero-duration tweens snap every animated element to its start state: offset, unfilled,
    /// transparent and scaled to zero. This must run before Dotween, or the intro would start from
    /// whatever state the last visit left.
    /// </summary>
    private void InitDotween()
    {
        seq = DOTween.Sequence();
        seq.Append(mainImage.DOLocalMoveX(960f, 0));
        seq.Join(logoImage.DOFillAmount(0, 0));
        seq.Join(text.DOFade(0, 0));
        seq.Join(accountInputText.DOScale(new Vector3(0, 0, 1), 0));
        seq.Join(passwordInputText.DOScale(new Vector3(0, 0, 1), 0));
        seq.Join(passwordButton.DOScale(new Vector3(0, 0, 1), 0));
        seq.Join(loginButton.DOScale(new Vector3(0, 0, 1), 0));
        seq.Join(upDater.DOScale(new Vector3(0, 0, 1), 0));
        seq.Join(passwordToggle.transform.DOScale(new Vector3(0, 0, 1), 0));
        seq.Join(agreementToggle.transform.DOScale(new Vector3(0, 0, 1), 0));
        seq.Play();
    }

    private void OnEnable()
    {
        // When a session is flagged as logged in, re-enabling clears the typed credentials, hides
        // the main group and drops the flag, so onLogin will accept a new attempt.
        if (Director.IsLogin)
        {
            _accountInputText.text = "";
            _passwordInputText.text = "";
            AppMain.Get.mainGroup.gameObject.SetActive(false);
            Director.IsLogin = false;
        }
        errNum = 0;
        agreementToggle.isOn = false;
        // Reset without its event: the user did not turn "remember account" off (which forgets the stored account).
        passwordToggle.SetIsOnWithoutNotify(false);
        agreementPane.SetActive(false);
        hintPane.SetActive(false);
        // A stored account switches both toggles on. Setting passwordToggle here fires its
        // handler, but with isOn true that handler deletes nothing.
        if (PlayerPrefs.HasKey(Constants.ppLoginAccount))
        {
            agreementToggle.isOn = true;
            passwordToggle.isOn = true;
            _accountInputText.text = PlayerPrefs.GetString(Constants.ppLoginAccount);
        }
        // Closes the popup with an empty message and clears isClick without counting an error,
        // because errNum only grows when pOpen is true.
        ErrorPopUp("", false);
        InitDotween();
        Dotween();
    }

    /// <summary>
    /// Hides the loading image and re-enables login presses on every call. Only an opened popup
    /// counts toward the three-error countdown.
    /// </summary>
    public void ErrorPopUp(string pMessage, bool pOpen = true)
    {
        loadingImage.SetActive(false);
        _infoText.text = pMessage;
        errorPopup.SetActive(pOpen);
        isClick = false;
        if (pOpen)
        {
            errNum++;
            if (errNum >= 3)
            {
                StartCoroutine(AutoQuit());
            }
        }
    }
    public void onLogin()
    {
        if (agreementToggle.isOn)
        {
            // Requires an active object named Savelog in the scene. The SaveLog check makes this
            // setup run once: it adds the component, adds TimeTest in test builds, puts the Canvas
            // prefab under it and closes GlobalSet.
            if (!GameObject.Find("Savelog").GetComponent<SaveLog>())
            {
                GameObject.Find("Savelog").AddComponent<SaveLog>();
                if (Constants.isTest)
                {
                    GameObject.Find("Savelog").AddComponent<TimeTest>();
                }
                Instantiate(Resources.Load(Constants.pathPrefabRes + "Canvas"), GameObject.Find("Savelog").transform);
                UnityUISingletonDontDes<GlobalSet>.Instance.Close();
            }
            // Sends only when no session is flagged and no request is pending. The loading image
            // stays up until ErrorPopUp hides it.
            if (!Director.IsLogin)
            {
                if (isClick)
                    return;
                isClick = true;
                loadingImage.SetActive(true);
                loginTools.Login(_accountInputText.text, _passwordInputText.text, passwordToggle.isOn);
            }
        }
        else
        {
            hintPane.SetActive(true);
        }
    }
    /// <summary>
    /// Hides any error and lazily caches the button's Image and label. The button turns dark blue
    /// with white text only when both fields are non-empty, and grey otherwise.
    /// </summary>
    public void onValueChanged()
    {
        errorPopup.SetActive(false);
        if(!loginButtonImage)
            loginButtonImage = loginButton.GetComponent<Image>();
        if (!loginButtonText)
            loginButtonText = loginButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        if (_accountInputText.text != "" && _passwordInputText.text != "")
        {
            loginButtonImage.color = new Color(0, 49 / 255f, 127 / 255f);
            loginButtonText.color = Color.white;
        }
        else
        {
            loginButtonImage.color = new Color(194 / 255f, 205 / 255f, 220 / 255f);
            loginButtonText.color = new Color(158 / 255f, 167 / 255f, 180 / 255f);
        }
    }

    /// <summary>
    /// Turning remember off deletes both the stored account and the password keys. Turning it on
    /// stores nothing here.
    /// </summary>
    public void onPasswordToggleValueChanged()
    {
        if (!passwordToggle.isOn)
        {
            if (PlayerPrefs.HasKey(Constants.ppLoginAccount))
            {
                PlayerPrefs.DeleteKey(Constants.ppLoginAccount);
            }
            if (PlayerPrefs.HasKey(Constants.ppLoginPassword))
            {
                PlayerPrefs.DeleteKey(Constants.ppLoginPassword);
            }
        }
    }

    public void onPassWordButtonClicked()
    {
        Application.OpenURL(new WWW("https://ai.edu-portal.example/ai/reset_pwd.php").url);
    }

    /// <summary>
    /// Lets the agreement pane's answer set the agreement toggle directly.
    /// </summary>
    public void onYesButtonClicked(bool isOk)
    {
        agreementToggle.isOn = isOk;
    }

    /// <summary>
    /// Shows exactly one of the two texts in the agreement pane, then rebuilds the layout of their
    /// shared parent through a coroutine so the content is sized after the swap.
    /// </summary>
    public void onTextButtonClicked(bool isUser)
    {
        if (isUser)
        {
            privacyText.SetActive(false);
            userText.SetActive(true);
        }

        else
        {
            userText.SetActive(false);
            privacyText.SetActive(true);
        }
        agreementPane.SetActive(true);
        StartCoroutine(Tools.UpdateLayout(userText.transform.parent.GetComponent<RectTransform>()));
    }

    /// <summary>
    /// Accepting the permission prompt also ticks the agreement before the permission requests
    /// start.
    /// </summary>
    public void onPermissionButtonClicked()
    {
        permissionPane.SetActive(false);
        agreementToggle.isOn = true;
        StartCoroutine(GetPermission());
    }

    /// <summary>
    /// Requests each permission in Constants.PermissionList that is not yet granted, pausing 0.02 s
    /// after each request; granted ones are skipped. Being static, any MonoBehaviour can start it.
    /// </summary>
    public static IEnumerator GetPermission()
    {
        foreach (var item in Constants.PermissionList)
        {
            if (!Permission.HasUserAuthorizedPermission(item))
            {
                Permission.RequestUserPermission(item);
                yield return new WaitForSeconds(0.02f);
            }
        }
    }

}
