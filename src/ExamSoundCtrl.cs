/*
 * Shows record and playback indicators and a countdown panel for exam audio, through a static
 * Instance set in Awake. StartPlaySound switches to the playback style and starts the Play
 * coroutine, which shows the timer, waits the given seconds and then resets everything through
 * Init(true). Meanwhile, Update drains changeTime into the fill image and an m:ss text.
 * StopPlayImage and StopRecord cut this short. Panel visibility goes through the private
 * SetActive, which only acts in the listed non-exam Director modes.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 音频录制模块
/// 播放声音与录制声音会在音频录制模块区显示两动图
/// playSoundImages为播放声音，recordSoundImages为录制声音
/// 录制声音动图调用ExamSoundCtrl.Instance.recordSoundImages.SetActive(true);即可显示
/// 播放声音需调用StartPlaySound(倒计时时间)
/// </summary>
public class ExamSoundCtrl : MonoBehaviour
{
    private static ExamSoundCtrl instance;
    public static ExamSoundCtrl Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    //录制声音动图
    public GameObject recordSoundImages;
    //播放声音动图
    public GameObject playSoundImages;
    //录音标识图
    public GameObject recordImage;
    //播放标识图
    public GameObject playImage;
    //倒计时文本
    public TextMeshProUGUI timeText;
    //倒计时图
    public Image scheduleImage;
    //提示
    public TextMeshProUGUI tipText;
    //时间
    private float time;
    /// <summary>
    /// Seconds left on the countdown; time holds the start value so the fill can be a fraction.
    /// </summary>
    private float changeTime;
    private bool isPlaying;

    private Coroutine coroutine;
    /// <summary>
    /// Callback handed to StartPlaySound. It only runs if a later StartPlaySound interrupts this
    /// countdown, and StopPlayImage discards it.
    /// </summary>
    private System.Action stopAction;

    private void Awake()
    {
        timeText.gameObject.SetActive(false);
        scheduleImage.transform.parent.gameObject.SetActive(false);
        playImage.SetActive(false);
        recordImage.SetActive(false);
        isPlaying = false;
        instance = this;
        SetActive(false);
    }

    void Start()
    {
    }


    void Update()
    {
        if (isPlaying && changeTime >0)
        {
            changeTime -= Time.deltaTime;
            scheduleImage.fillAmount = changeTime / time;
            scheduleImage.fillAmount = changeTime / time;
            // Minutes and seconds come from the time left; 75.4 seconds shows as 1:15.
            timeText.text = ((int)changeTime / 60).ToString("0") + ":" + ((changeTime%60)).ToString("00");
        }
        // The record indicator mirrors the recording animation every frame, and the play indicator
        // turns on whenever the shared audio source is playing.
        recordImage.SetActive(recordSoundImages.activeSelf);
        if(AudioController.Instance.AudioSource.isPlaying)
        {
            playImage.SetActive(true);
        }
    }

    /// <summary>
    /// 初始化或者将其销毁
    /// </summary>
    /// <param name="b"></param>
    public void Init(bool b)
    {
        // Unlike the private SetActive, this toggles the object in every mode.
        gameObject.SetActive(b);

        playImage.SetActive(false);
        recordImage.SetActive(false);
        timeText.gameObject.SetActive(false);
        scheduleImage.transform.parent.gameObject.SetActive(false);
        isPlaying = false;
        tipText.gameObject.SetActive(false);
    }

    /// <summary>
    /// 开始录音
    /// 调用此方法会更改录制声音与播放声音图形切换为更改样式
    /// </summary>
    /// <param name="t">倒计时时间</param>
    public void StartRecord(float t)
    {
        //改为录制样式
        recordSoundImages.SetActive(true);
        playSoundImages.SetActive(false);
        playImage.SetActive(false);
    }

    public void StartPlaySound(float t, System.Action action = null)
    {
        if (isPlaying)
        {
            // If an earlier countdown is still running, its stored callback is invoked and its
            // coroutines stopped before the new one starts.
            stopAction?.Invoke();
            StopAllCoroutines();
        }
        SetActive(true);
        recordSoundImages.SetActive(false);
        playSoundImages.SetActive(true);
        playImage.SetActive(true);
        recordImage.SetActive(false);
        StartPlayImage(t);
        // The callback is stored after StartPlayImage and is not passed to it, so it is not called
        // when the countdown ends normally.
        stopAction = action;
    }

    /// <summary>
    /// 开始倒计时
    /// </summary>
    /// <param name="t"></param>
    public void StartPlayImage(float t, System.Action action = null)
    {
        time = t;
        changeTime = t;
        if (isPlaying)
        {
            StopAllCoroutines();
        }
        coroutine =  StartCoroutine(Play(changeTime, action));
    }

    public void StopPlayImage()
    {
        stopAction = null;
        isPlaying = false;
        StopAllCoroutines();
        // Only hides the panel in the non-exam modes. The countdown coroutine is stopped.
        SetActive(false);
    }

    /// <summary>
    /// 停止录音
    /// </summary>
    public void StopRecord()
    {
        Init(true);
        SetActive(false);
    }

    public void SetTipText(string str)
    {
        Debug.Log("提示：" + str);
        tipText.gameObject.SetActive(true);
        tipText.text = str;
    }

    private IEnumerator Play(float t, System.Action action = null)
    {
        timeText.gameObject.SetActive(true);
        scheduleImage.fillAmount = 1;
        scheduleImage.transform.parent.gameObject.SetActive(true);
        isPlaying = true;
        yield return new WaitForSeconds(t);
        // After t seconds, the indicators and timer are reset before the callback runs.
        Init(true);
        action?.Invoke();
    }

    private void OnDestroy()
    {
        // Clears the static reference so Instance does not point at a destroyed object.
        instance = null;
    }

    private void SetActive(bool isActive)
    {
        // In exam mode the object's active state is left unchanged.
        if (Director.inExamination || Director.inExaminationMistakes || Director.inCourse || Director.inBasicBook || Director.inColozForm || Director.inColoz)
        {
            gameObject.SetActive(isActive);
        }
    }
}
