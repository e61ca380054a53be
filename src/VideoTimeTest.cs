/*
 * Wraps a VideoPlayer on the same object. Init wires its audio, and SetClip loads a clip and its
 * length. While playing, Update copies frames to the RawImage, shows elapsed over total time,
 * moves the slider and detects the end. At the end it pauses and calls VedioCallback on whichever
 * of explain or grammar is assigned. Init must run first, since every other member uses
 * videoSource.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
/// 
/// </summary>
public class VideoTimeTest : MonoBehaviour
{


    public UnityEngine.Video.VideoClip videoClip;

    public TextMeshProUGUI videoTimeText;
    public Text videoMaxTimeText;

    public Slider videoTimeSlider;

    public GameObject videoPlayButton;
    public GameObject videoPauseButton;

    public Explain explain;
    public Grammar grammar;

    UnityEngine.Video.VideoPlayer videoSource;
    RawImage rawImage;

    int currentHour;
    int currentMinute;
    int currentSecond;

    int clipHour;
    int clipMinute;
    int clipSecond;

    public float playTime;
    public string beginDate;

    public bool isPlaying
    {
        get
        {
            return videoSource.isPlaying;
        }
    }

    public void Init()
    {
        videoSource = GetComponent<UnityEngine.Video.VideoPlayer>();
        rawImage = GetComponent<RawImage>();

        videoSource.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.AudioSource;
        videoSource.playOnAwake = false;
        videoSource.SetTargetAudioSource(0, GetComponent<AudioSource>());
        videoSource.IsAudioTrackEnabled(0);

        Debug.Log("初始化");

    }

    public void SliderEvent()
    {
        Debug.Log("gai");
        // The slider runs from 0 to 1, so 0.5 on a 90 s clip seeks to 45 s.
        videoSource.time = videoTimeSlider.value * videoSource.clip.length;
    }

    void Update()
    {
        if (videoSource.isPlaying)
        {
            ShowAudioTime();
            playTime += Time.deltaTime;

            if (videoSource.clip != null)
            {
                rawImage.texture = videoSource.texture;
                AudioEnd();
            }
        }
    }

    public void ShowAudioTime()
    {
        // Splits seconds: at 125.7 s this gives 0 h, 2 min and 5 s, shown as 02:05; hours are not
        // shown.
        currentHour = (int)videoSource.time / 3600; //当前第几个小时
        currentMinute = ((int)videoSource.time - currentHour * 3600) / 60; //当前分钟数
        currentSecond = (int)videoSource.time - currentHour * 3600 - currentMinute * 60; //当前秒数

        videoTimeText.text = string.Format("{0:D2}:{1:D2}/{2:D2}:{3:D2}", currentMinute, currentSecond, clipMinute, clipSecond);
        videoTimeSlider.value = (float)videoSource.time / (float)videoSource.clip.length;
    }

    //播放结束
    void AudioEnd()
    {
        // Being within 0.1 s of the end counts as finished; Pause clears isPlaying, so Update does
        // not fire the callback again.
        if (videoSource.time >= videoSource.clip.length - 0.1)
        {
            Pause();
            if (explain)
            {
                explain.VedioCallback();
            }
            if (grammar)
            {
                grammar.VedioCallback();
            }
        }
    }

    public void Stop()
    {
        videoSource.Stop();
    }

    public void Pause()
    {
        videoPlayButton.SetActive(true);
        videoPauseButton.SetActive(false);
        videoSource.Pause();
    }

    public void Play()
    {
        videoPlayButton.SetActive(false);
        videoPauseButton.SetActive(true);
        // Resets playTime and beginDate on each call, including a resume after scrubbing.
        playTime = 0;
        beginDate = Tools.GetTimeStamp(true);
        videoSource.Play();
    }
    /// <summary>
    /// 
    /// </summary>
    public void SetClip(UnityEngine.Video.VideoClip pAudioClip)
    {
        videoSource.clip = pAudioClip;

        clipHour = (int)videoSource.clip.length / 3600;
        clipMinute = ((int)videoSource.clip.length - clipHour * 3600) / 60;
        clipSecond = (int)videoSource.clip.length - clipHour * 3600 - clipMinute * 60;
        // Written with the previous current values, then ShowAudioTime refreshes them from the new
        // clip's position.
        videoTimeText.text = string.Format("{0:D2}:{1:D2}/{2:D2}:{3:D2}", currentMinute, currentSecond, clipMinute, clipSecond);
        ShowAudioTime();

    }

}
