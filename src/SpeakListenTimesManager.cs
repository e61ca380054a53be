/*
 * Keeps a running time total and a call count. AddTime adds to both and logs them, and InitTime
 * zeroes them but leaves the two flags unchanged.
 */
using UnityEngine;

public class SpeakListenTimesManager : Singleton<SpeakListenTimesManager>
{
    public float time;
    public int idx;
    public bool isTime;
    public bool isAudioTime;

    public void InitTime()
    {
        time = 0;
        idx = 0;
    }

    public void AddTime(float pTime)
    {
        time += pTime;
        idx++;
        Debug.Log("[用时：]" + time + "   " + idx + "次");
    }
}
