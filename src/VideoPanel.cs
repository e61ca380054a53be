/*
 * Shows a video clip on a `RawImage` with its sound routed through an `AudioSource` whose volume
 * starts at 0.1 and eases toward 1 each frame. When the clip reaches its end, the panel switches
 * to the Login page and deactivates itself. `Init` must run before the first `Update`, because
 * every other member uses the components it fetches.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using DG.Tweening;

public class VideoPanel : MonoBehaviour
{
    public VideoClip videoClip;
    private VideoPlayer videoSource;
    private RawImage rawImage;
    private AudioSource audioSource;
    public bool isPlaying => videoSource.isPlaying;

    public void Init()
    {
        videoSource = this.GetComponent<VideoPlayer>();
        rawImage = this.GetComponent<RawImage>();
        audioSource = this.GetComponent<AudioSource>();

        audioSource.volume = 0.1f;
        videoSource.audioOutputMode = VideoAudioOutputMode.AudioSource;
        videoSource.playOnAwake = false;
        // Routes the video's audio track 0 to the component's `AudioSource`, which is what lets
        // `Update` control its volume.
        videoSource.SetTargetAudioSource(0, audioSource);
        videoSource.IsAudioTrackEnabled(0);

        // Calling `Init` twice subscribes twice, which would run the end handler twice.
        videoSource.loopPointReached += endCallBack;
        Debug.Log("初始化");
    }

    private void endCallBack(VideoPlayer video)
    {
        Debug.Log("播放完毕");
        PageManager.Get.ChangePage(Constants.AppPage.Login, false, true);
        this.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (videoSource.isPlaying && videoSource.clip != null)
        {
            // Copies the player's current texture into the `RawImage` every frame while a clip is
            // playing.
            rawImage.texture = videoSource.texture;
        }
        // With `t` = `deltaTime`, about 63% of the remaining gap to 1 closes each second. At 60
        // fps, the first frame moves the volume from 0.1 to about 0.115.
        audioSource.volume = Mathf.Lerp(audioSource.volume, 1, 1f * Time.deltaTime);
    }

    private void AudioEnd()
    {
        // Calls before 5 seconds of playback do nothing; from 5 seconds on, the panel pauses,
        // hides and goes to the Login page.
        if (videoSource.time >= 5)
        {
            Pause();
            this.gameObject.SetActive(false);
            PageManager.Get.ChangePage(Constants.AppPage.Login, false, true);
        }
    }

    public void Stop()
    {
        videoSource.Stop();
    }

    public void Pause()
    {
        videoSource.Pause();
    }

    public void Play()
    {
        videoSource.Play();
    }
}
