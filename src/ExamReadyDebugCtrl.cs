/*
 * Shows the paper name and user details, checks for a microphone, and lets the user record a short
 * sentence, replay it and play a sample clip. Each of these actions locks the buttons and runs
 * StartTimeKeeping, which counts down on the text and ring in 0.1-second steps and then calls back
 * to unlock them. The OK button loads "ExamScene" and the exit button loads "ExamMain", both by
 * name.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ExamReadyDebugCtrl : MonoBehaviour
{
    public RawImage headImage;
    public Text nameText;
    public Text accountText;
    public Text titleText;
    public AudioClip debugClip;

    public Slider soundVolumeSlider;
    public Slider micVolumeSlider;
    public TextMeshProUGUI timeText;
    public Image timeImage;
    public Button recordButton;
    public Button playButton;
    public Button clearButton;
    public GameObject recordingPanel;
    public GameObject playingPanel;

    /// <summary>
    /// Length in seconds used for recording and for the replay countdown.
    /// </summary>
    private float time = 5.0f;
    // Start is called before the first frame update
    private void Start()
    {
        titleText.text = ExamNormalManager.Get.paperName;

        playButton.gameObject.SetActive(false);
        clearButton.gameObject.SetActive(true);
        recordingPanel.SetActive(false);
        playingPanel.SetActive(true);
        // Shows remaining/total for the sample clip, with the first number in orange; a
        // 3.24-second clip reads 3.2/3.2.
        timeText.text = "<color=#FFAF36>" + debugClip.length.ToString("0.0") + "</color>/" + debugClip.length.ToString("0.0");

        //初始化头像和名字
        if (WebTools.UserPortrait)
        {
            headImage.texture = WebTools.UserPortrait;
        }
        nameText.text = Data.loginData.data.username;
        accountText.text = "ID: " + Data.loginData.data.account;

        // The dialog's confirm handler only closes it if a microphone has appeared since, so it
        // stays open while none is connected.
        if (Microphone.devices.Length == 0)
        {
            CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风", () =>
            {
                if (GetMicoDevices())
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }
            }, () =>
            {
            }, false);
        }
    }

    /// <summary>
    /// 检测录音设备
    /// </summary>
    /// <returns></returns>
    public bool GetMicoDevices()
    {
        if (Microphone.devices.Length == 0)
        {
            return false;
        }
        return true;
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// 录音按钮回调
    /// </summary>
    public void OnRecordButtonClicked()
    {
        Chivox.SentText = "What are you doing?";
        //开麦谈话
        if (Microphone.devices.Length == 0)
        {
            CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风", () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () =>
            {
            }, false);
            // Returning here stops the recording panel from switching on when there is no device.
            return;
        }
        // The countdown and button locks start from the recording call's callback, not right away,
        // while the panels below switch immediately.
        Chivox.StartRecord(Chivox.SentText, AILayer.AiEngine.RecordType.SENTENCE, time, // 开始开麦录音
        () =>
        {
            recordButton.interactable = false;
            clearButton.gameObject.SetActive(false);
            StartCoroutine(StartTimeKeeping(time, () =>
            {
                recordButton.interactable = true;
                playButton.gameObject.SetActive(true);
                clearButton.gameObject.SetActive(true);
            }));
        }, true);
        recordingPanel.SetActive(true);
        playingPanel.SetActive(false);
        // Passes the recorder's clip to UseMicrophone if that singleton exists.
        UseMicrophone.Instance?.StartRecord(Chivox.GetAudioClip());
    }

    /// <summary>
    /// 回放按钮回调
    /// </summary>
    public void onReplayButtonClicked()
    {
        recordingPanel.SetActive(false);
        playingPanel.SetActive(true);
        //回放
        Chivox.StartPlayback();
        // All three buttons stay locked for the fixed 5-second countdown, whatever the recording's
        // actual length.
        recordButton.interactable = false;
        playButton.interactable = false;
        clearButton.interactable = false;
        //回放结束
        StartCoroutine(StartTimeKeeping(time, () =>
        {
            recordButton.interactable = true;
            playButton.interactable = true;
            clearButton.interactable = true;
        }));
    }

    /// <summary>
    /// 时间计数
    /// </summary>
    private IEnumerator StartTimeKeeping(float ti = 5.0f, System.Action action = null)
    {
        float countTi = ti;
        timeImage.fillAmount = 1.0f;
        // Counts down 0.1 seconds per 0.1-second wait, so 5.0 seconds takes about 50 steps. The
        // fill is ti over the start value, so 2.5 of 5.0 gives 0.5.
        while (ti > 0)
        {
            //检测到返回当前时间
            timeText.text = "<color=#FFAF36>" + ti.ToString("0.0") + "</color>/" + countTi.ToString("0.0");
            timeImage.fillAmount = ti / countTi;
            yield return new WaitForSeconds(0.1f);
            ti -= 0.1f;
        }
        //时间为0时退出
        timeText.text = "<color=#FFAF36>" + 0 + "</color>/" + countTi.ToString("0.0");
        // The text has already been set to 0 remaining when the callback unlocks the buttons.
        action?.Invoke();
    }

    /// <summary>
    /// 播放按钮回调
    /// </summary>
    public void OnPlayButtonClicked()
    {
        recordingPanel.SetActive(false);
        playingPanel.SetActive(true);
        recordButton.interactable = false;
        playButton.interactable = false;
        clearButton.interactable = false;
        //测试录音好坏
        AudioController.Instance.PlaySound(debugClip);

        // Unlike replay, this countdown follows the sample clip's real length.
        StartCoroutine(StartTimeKeeping(debugClip.length, () =>
        {
            recordButton.interactable = true;
            playButton.interactable = true;
            clearButton.interactable = true;
        }));
    }

    /// <summary>
    /// 确认按钮回调
    /// </summary>
    public void OnOkButtonClicked()
    {
        SceneManager.LoadScene("ExamScene");
    }

    /// <summary>
    /// 退出按钮回调
    /// </summary>
    public void OnExitButtonClicked()
    {
        SceneManager.LoadScene("ExamMain");
    }
}
