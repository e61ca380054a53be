/*
 * Privacy settings page. On enable it hides every pane and labels the storage, microphone and
 * camera buttons by whether Android has granted each permission. Button clicks open panes, and
 * pane 0 is the logout confirmation. Logout calls the web service: on success it removes the
 * stored credentials and returns to login, and on failure it closes the pane and shows a dialog.
 * Other buttons open the reset-password page or a native Android settings call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;

public class PrivacyPanel : MonoBehaviour
{
    public GameObject[] panes;
    public GameObject permissionButton;
    public GameObject logoutButton;
    public TextMeshProUGUI[] buttonTexts;
    // Start is called before the first frame update
    void Start()
    {
        // Hidden only at Start. OnEnable does not show them again.
        permissionButton.SetActive(false);
        logoutButton.SetActive(false);
    }


    private void OnEnable()
    {
        for (int i = 0; i < panes.Length; i++)
        {
            panes[i].SetActive(false);
        }
        // buttonTexts is indexed as 0 for storage, 1 for audio and 2 for camera. Each reads "已开启"
        // when granted and "去设置" otherwise.
        if (Permission.HasUserAuthorizedPermission("android.permission.WRITE_EXTERNAL_STORAGE"))
        {
            buttonTexts[0].text = "已开启";
        }
        else
        {
            buttonTexts[0].text = "去设置";
        }
        if (Permission.HasUserAuthorizedPermission("android.permission.RECORD_AUDIO"))
        {
            buttonTexts[1].text = "已开启";
        }
        else
        {
            buttonTexts[1].text = "去设置";
        }
        if (Permission.HasUserAuthorizedPermission("android.permission.CAMERA"))
        {
            buttonTexts[2].text = "已开启";
        }
        else
        {
            buttonTexts[2].text = "去设置";
        }
    }

    /// <summary>
    /// num indexes panes. Pane 0 also shows its second child.
    /// </summary>
    public void onButtonClicked(int num)
    {
        panes[num].SetActive(true);
        if(num == 0)
        {
            panes[0].transform.GetChild(1).gameObject.SetActive(true);
        }
    }

    public void onLogoutButtonCliked()
    {
        // That child is hidden while the logout request runs.
        panes[0].transform.GetChild(1).gameObject.SetActive(false);
        StartCoroutine(WebTools.LogOutAccount((str, b) => {
            if (b)
            {
                if (PlayerPrefs.HasKey(Constants.ppLoginAccount))
                {
                    PlayerPrefs.DeleteKey(Constants.ppLoginAccount);
                }
                if (PlayerPrefs.HasKey(Constants.ppLoginPassword))
                {
                    PlayerPrefs.DeleteKey(Constants.ppLoginPassword);
                }
                PageManager.Get.ChangePage(Constants.AppPage.Login, false, false);
            }
            else
            {
                panes[0].SetActive(false);
                CoreEngine.Get.ConfirmDialog("注销失败", () => {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => { }, false);
            }
        }));
    }

    public void onPasswordButtonClicked()
    {
        // Opens the reset-password page in the external browser.
        Application.OpenURL(new WWW("https://ai.example/ai/reset_pwd.php").url);
    }

    public void onButtonClicked()
    {
        // Calls the static Java method toSelfSetting on the named plugin class. This only works on
        // Android.
        AndroidJavaObject valdenorActivity = new AndroidJavaObject("com.valdenor.myandroidtool.MainActivity");
        valdenorActivity.CallStatic("toSelfSetting");
    }
}
