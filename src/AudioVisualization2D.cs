using UnityEngine;

/// <summary>
/// The sound bars shown while a dialogue line plays: each child bar jumps to a new height every
/// few frames while playing, and all fall flat when stopped.
/// </summary>
public class AudioVisualization2D : MonoBehaviour
{
    public float minHeight = 0.1f;
    public float maxHeight = 1f;
    public float interval = 0.1f;

    private bool isPlay;
    private float nextTime;

    /// <summary>
    /// Lays every bar flat.
    /// </summary>
    public void Init()
    {
        foreach (Transform bar in transform)
            bar.localScale = new Vector3(1, minHeight, 1);
    }

    public void SetIsPlay(bool value)
    {
        isPlay = value;
        if (!value)
            Init();
    }

    void Update()
    {
        if (!isPlay || Time.time < nextTime)
            return;
        nextTime = Time.time + interval;
        foreach (Transform bar in transform)
            bar.localScale = new Vector3(1, Random.Range(minHeight, maxHeight), 1);
    }
}
