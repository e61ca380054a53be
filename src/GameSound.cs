/*
 * Plays one of five inspector-assigned clips on the AudioSource beside it and, through a
 * coroutine, calls an optional delegate once the clip's length has passed. The last instance to
 * run Awake becomes the static Instance.
 */
using System.Collections;
using UnityEngine;
/// <summary>
/// 游戏音效控制
/// </summary>
public class GameSound : MonoBehaviour
{
    [SerializeField]
    public AudioClip waitClip;
    [SerializeField]
    public AudioClip winClip;
    [SerializeField]
    public AudioClip loseClip;
    [SerializeField]
    public AudioClip secondClip;
    [SerializeField]
    public AudioClip startClip;

    protected AudioSource audioSource;

    private static GameSound instance;
    public static GameSound Instance { get { return instance; } set { instance = value; } }

    public virtual void Awake()
    {
        Instance = this;
        audioSource = gameObject.GetComponent<AudioSource>();
    }
    public virtual void Start()
    {

    }

    public delegate void PlayEndDelegate();

    /// <summary>
    /// Returns early while waitClip is already the assigned clip, even if it has finished playing,
    /// so it restarts only after another Play method has swapped the clip.
    /// </summary>
    public virtual void PlayWaitClip(PlayEndDelegate playEnd = null)
    {
        if (audioSource.clip == waitClip)
            return;
        audioSource.clip = waitClip;
        StartCoroutine(PlaySound(playEnd));
    }
    public virtual void PlaySecondClip(PlayEndDelegate playEnd = null)
    {
        audioSource.clip = secondClip;
        StartCoroutine(PlaySound(playEnd));
    }
    public void PlayStartClip(PlayEndDelegate playEnd = null)
    {
        audioSource.clip = startClip;
        StartCoroutine(PlaySound(playEnd));
    }

    public virtual void PlayWinClip(PlayEndDelegate playEnd = null)
    {
        audioSource.clip = winClip;
        StartCoroutine(PlaySound(playEnd));
    }
    public virtual void PlayLoseClip(PlayEndDelegate playEnd = null)
    {
        audioSource.clip = loseClip;
        StartCoroutine(PlaySound(playEnd));
    }

    /// <summary>
    /// The wait uses the clip length in scaled time, and Stop does not end this coroutine, so the
    /// delegate still fires after a stop.
    /// </summary>
    public virtual IEnumerator PlaySound(PlayEndDelegate playEnd)
    {
        audioSource.Play();
        yield return new WaitForSeconds(audioSource.clip.length);
        playEnd?.Invoke();
    }

    public virtual void Stop()
    {
        audioSource.Stop();
    }

    public virtual AudioSource GetAudioSource()
    {
        return audioSource;
    }
}
