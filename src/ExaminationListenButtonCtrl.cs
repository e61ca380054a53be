/*
 * Drives a play/stop button pair for one audio clip and drains a fill image while it plays.
 * Init(clip) resets state and wires the buttons. The play button reaches the Play coroutine, which
 * calls ReadPlay to set the timers and swap buttons, hands the clip to AudioController, waits the
 * clip's length, then calls StopPlay. Update and these methods share isPlaying, playTime and
 * playTimeKeep.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationListenButtonCtrl : MonoBehaviour
{
    // 播放按鈕
    public Button playButton;

    // 停止按鈕
    public Button stopButton;

    // 播放進度圖片
    public Image playScheduleImage;

    // 是否正在播放
    private bool isPlaying = false;

    // 播放時間
    private float playTime = 0;

    // 剩餘播放時間
    private float playTimeKeep = 0;

    // 錄音檔案
    public AudioClip audioClip;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // 如果正在播放
        if (isPlaying)
        {
            // Fill is remaining over total: for a 10 s clip, after 4 s it is 6/10 = 0.6. A
            // zero-length clip leaves playTimeKeep at 0, so this guard also avoids dividing by
            // zero.
            if(playTimeKeep > 0)
            {
                playTimeKeep -= Time.deltaTime;
                // 設定播放進度
                playScheduleImage.fillAmount = playTimeKeep / playTime;
            }
        }
    }

    /// <summary>
    /// 初始化函數
    /// </summary>
    /// <param name="audioClip"></param>
    public void Init(AudioClip audioClip)
    {
        playScheduleImage.fillAmount = 1;
        isPlaying = false;
        playTime = 0;
        playButton.gameObject.SetActive(true);
        stopButton.gameObject.SetActive(false);
        // Stopping audio and any pending Play coroutine keeps an earlier clip's wait from calling
        // StopPlay on this one.
        AudioController.Instance.Stop();
        StopAllCoroutines();
        this.audioClip = audioClip;
        InitButton();
    }

    /// <summary>
    /// Resets only the display state. It leaves audio, coroutines and playTimeKeep alone.
    /// </summary>
    public void Init()
    {
        playScheduleImage.fillAmount = 1;
        isPlaying = false;
        playTime = 0;
        playButton.gameObject.SetActive(true);
        stopButton.gameObject.SetActive(false);
    }

    public bool IsHaveAudio()
    {
        // Unity's bool conversion reports a destroyed clip as missing as well as a null one.
        return audioClip ? true : false;
    }

    /// <summary>
    /// Read播放
    /// </summary>
    /// <param name="clip">音訊片段</param>
    private void ReadPlay(AudioClip clip)
    {
        isPlaying = true;
        playTime = clip.length;
        playTimeKeep = clip.length;
        playButton.gameObject.SetActive(false);
        stopButton.gameObject.SetActive(true);
        AudioController.Instance.Stop();
        // The completion callback restores the buttons. It is skipped when no ExamSoundCtrl
        // instance exists.
        ExamSoundCtrl.Instance?.StartPlaySound(clip.length, () =>
        {
            playButton.gameObject.SetActive(true);
            stopButton.gameObject.SetActive(false);
            Init();
            StopAllCoroutines();
        });
    }

    // 播放音訊
    public void PlaySound(System.Action action = null)
    {
        // Refuses to start while AudioController reports any sound playing, not only this
        // control's.
        if (AudioController.Instance.isPlaying)
        {
            return;
        }
        PlaySound(audioClip, action);
    }

    // 播放音訊
    public void PlaySound(AudioClip clip, System.Action action = null)
    {
        // 如果現在沒有音訊在播放
        if (!isPlaying)
        {
            // 如果GameObject未啟用
            if (!gameObject.activeSelf)
            {
                // Coroutines cannot start on an inactive GameObject.
                gameObject.SetActive(true);
            }

            StartCoroutine(Play(clip, action));

        }
    }

    IEnumerator Play(AudioClip clip, System.Action action = null)
    {
        // With a null clip, state is untouched and action runs at once.
        if (clip != null)
        {
            ReadPlay(clip);
            AudioController.Instance.PlaySound(clip);
            yield return new WaitForSeconds(clip.length);
            StopPlay();
        }
        action?.Invoke();
    }

    // 停止播放音訊
    public void StopPlay()
    {
        // Repeated stop calls do nothing once playback has ended.
        if (isPlaying)
        {
            ExamSoundCtrl.Instance?.StopPlayImage();
            // 切換按鈕
            playButton.gameObject.SetActive(true);
            stopButton.gameObject.SetActive(false);
            AudioController.Instance.Stop();
            Init();
            StopAllCoroutines();
        }
    }

    // 初始化按鈕
    private void InitButton()
    {
        // Clearing listeners first stops repeated Init calls from stacking handlers.
        playButton.onClick.RemoveAllListeners();
        playButton.onClick.AddListener(() =>
        {
            PlaySound();
        });

        stopButton.onClick.RemoveAllListeners();
        stopButton.onClick.AddListener(() =>
        {
            StopPlay();
        });
    }

    /// <summary>
    /// 播放進度圖片
    /// </summary>
    public void PlayScheduleImage()
    {
    }
}
