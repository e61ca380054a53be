/*
 * Drives a play/stop control for a question's audio clip. Init resets the buttons and the progress
 * ring. When asked, it also looks the clip up through ExamNormalManager by topic and problem
 * index, falls back to a sub-question key, and binds the buttons. PlaySound starts the Play
 * coroutine, which sends the clip to the shared AudioController, while ReadPlay sets the countdown
 * that Update drains into the ring. When playback ends or StopPlay is called, Init(false) restores
 * the idle state without reloading the clip, and ExamSoundCtrl is told to start or stop its own
 * countdown alongside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ExamListenButtonCtrl : MonoBehaviour
{
    //播放按钮
    public Button playButton;
    //暂停按钮
    public Button stopButton;
    //播放进度图
    public Image playScheduleImage;
    //是否播放
    bool isPlaying;
    //播放时间
    float playTime;
    /// <summary>
    /// Seconds left on the countdown; playTime holds the total so Update can compute a fraction.
    /// </summary>
    float playTimeKeep;
    //音频
    public AudioClip audioClip;
    //是否已经播放了音频
    public bool isPlayed;

    /// <summary>
    /// True when the clip was found under the whole-problem key, false when the sub-question key
    /// was used.
    /// </summary>
    public bool isBigQuestionClip;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The fill is remaining time over total time, so 3 of 12 seconds left gives 0.25; it stops
        // changing once the time runs out.
        if (isPlaying && playTimeKeep >0)
        {
            playTimeKeep -= Time.deltaTime;
            playScheduleImage.fillAmount = playTimeKeep / playTime;
        }
    }

    public void Init(bool isInitAudio = true)
    {
        Debug.Log("------------------初始化音频："+ isInitAudio);
        //初始化进度条
        playScheduleImage.fillAmount = 1;
        isPlaying = false;
        playTime = 0;
        playButton.gameObject.SetActive(true);
        stopButton.gameObject.SetActive(false);
        // When neither exercise mode nor isLookAnswer is set, the buttons stay visible but cannot
        // be clicked.
        if (!ExamManagerBase.Instance.isExerciseModel&&!ExamManagerBase.Instance.isLookAnswer)
        {
            playButton.interactable = false;
            stopButton.interactable = false;
        }

        AudioController.Instance.Stop();
        if (isInitAudio)
        {
            isPlayed = false;
            //读取音频
            Debug.Log("------------------加载音频: "+ ExamNormalManager.Get.GetTopicIndex()+"_"+ ExamNormalManager.Get.GetProblemIndex());
            // The whole-problem key is the topic and problem index joined by "_", for example
            // "2_0". If no clip is found, it tries "2_0_3", with the sub-question index appended.
            audioClip = ExamNormalManager.Get.GetAudioClipByID(ExamNormalManager.Get.GetTopicIndex() + "_" + ExamNormalManager.Get.GetProblemIndex());
            isBigQuestionClip = true;
            if (audioClip == null)
            {
                isBigQuestionClip = false;
                audioClip = ExamNormalManager.Get.GetAudioClipByID(ExamNormalManager.Get.GetTopicIndex() + "_" + ExamNormalManager.Get.GetProblemIndex() + "_" + ExamNormalManager.Get.GetChoiseProblemIndex());
            }
            // Rebinding only happens on a full init. RemoveAllListeners runs first so repeated
            // inits do not stack handlers.
            InitButton();
        }
    }

    public bool IsHaveAudio()
    {
        // Uses Unity's object-to-bool conversion, so a destroyed clip also counts as missing.
        return audioClip?true:false;
    }

    /// <summary>
    /// 播放声音
    /// </summary>
    void ReadPlay(AudioClip clip)
    {
        isPlaying = true;
        playTime = clip.length;
        playTimeKeep = clip.length;
        // For primary-level spoken exams, Play plays the clip twice, so the countdown doubles to
        // match; a 12-second clip gives 24.
        if (Director.inExam && ExamNormalManager.Get.GetExamNormalData().test_level == "primary" && ExamNormalManager.Get.GetExamNormalData().test_type == "Spoken")
        {
            playTime = clip.length * 2;
            playTimeKeep = clip.length * 2;
        }
        playButton.gameObject.SetActive(false);
        stopButton.gameObject.SetActive(true);
        AudioController.Instance.Stop();
        ExamSoundCtrl.Instance?.StartPlaySound(clip.length);
    }

    public void PlaySound(System.Action action = null)
    {
        // In exercise mode or with isLookAnswer set, isPlayed is reset after each press, so the
        // clip can be replayed. Otherwise the first press marks it played, and later presses do
        // nothing until Init(true).
        if (!isPlayed)
        {
            PlaySound(audioClip, action);
        }

        if (ExamManagerBase.Instance.isLookAnswer || ExamManagerBase.Instance.isExerciseModel)
        {
            Debug.Log("playButton锻炼模式");
            isPlayed = false;
        }else
        {
            isPlayed = true;
        }
    }

    public void PlaySound(AudioClip clip, System.Action action = null)
    {
        // Calls are ignored while audio is playing. The object is activated first because a
        // coroutine cannot start on an inactive GameObject.
        if (!isPlaying)
        {

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            StartCoroutine(Play(clip, action));
        }
    }

    /// <summary>
    /// 协程，播放一个音频clip
    /// </summary>
    IEnumerator Play(AudioClip clip, System.Action action = null)
    {
        if (clip != null)
        {
            ReadPlay(clip);
            //最高等级的听力播放两遍
            if (Director.inExam && ExamNormalManager.Get.GetExamNormalData().test_level == "primary" && ExamNormalManager.Get.GetExamNormalData().test_type == "Spoken")
            {
                AudioController.Instance.PlaySound(clip);
                yield return new WaitForSeconds(clip.length);
            }
            AudioController.Instance.PlaySound(clip);
            yield return new WaitForSeconds(clip.length);
            // Restores the idle buttons and ring without reloading the clip. The callback runs
            // afterwards, and it runs at once if the clip is null.
            Init(false);
        }
        action?.Invoke();
    }
    public void StopPlay()
    {
        //判断播放状态
        if (isPlaying)
        {
            // Init(false) also stops the shared AudioController.
            Init(false);
            //停止图片播放
            ExamSoundCtrl.Instance?.StopPlayImage();
        }
    }

    /// <summary>
    /// 绑定一个按钮
    /// </summary>
    void InitButton()
    {
        playButton.onClick.RemoveAllListeners();
        playButton.onClick.AddListener(delegate ()
        {
            PlaySound();
        });
        stopButton.onClick.RemoveAllListeners();
        stopButton.onClick.AddListener(delegate ()
        {
            StopPlay();
        });
    }

    public void PlayScheduleImage()
    {

    }
}
