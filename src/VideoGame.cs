using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// The VideoGame scene that Director.InitNcv and ExercisesPanel load: plays the video at VideoManager.url, and goes
/// back through Director.QuitGame when it ends or is quit.
/// </summary>
public class VideoGame : MonoBehaviour
{
    public VideoPlayer player;

    void Start()
    {
        player.url = Singleton<VideoManager>.Instance.url;
        player.loopPointReached += source => Director.QuitGame();
        player.Play();
    }

    public void onQuitButtonClicked()
    {
        player.Stop();
        Director.QuitGame();
    }
}
