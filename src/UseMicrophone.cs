using UnityEngine;

/// <summary>
/// The microphone check: it records from the default microphone, tells whether one is there, and
/// measures the loudness of the clip being recorded.
/// </summary>
public class UseMicrophone : MonoBehaviour
{
    public static UseMicrophone Instance { get; private set; }

    /// <summary>
    /// The loudness of the latest samples of the watched clip, 0 to 1.
    /// </summary>
    public float Volume { get; private set; }

    private AudioClip clip;
    private string device;
    private bool ownRecording;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public bool IsAvailable()
    {
        return Microphone.devices.Length > 0;
    }

    /// <summary>
    /// Starts a recording of its own from the default microphone, when there is one.
    /// </summary>
    public void Init()
    {
        if (!IsAvailable())
        {
            Debug.Log("没有可用的麦克风");
            return;
        }
        device = Microphone.devices[0];
        StartRecord(Microphone.Start(device, true, 10, 16000));
        ownRecording = true;
    }

    /// <summary>
    /// Watches a clip that is being recorded.
    /// </summary>
    public void StartRecord(AudioClip recordingClip)
    {
        clip = recordingClip;
        ownRecording = false;
    }

    public void StopRecord()
    {
        if (ownRecording && Microphone.IsRecording(device))
            Microphone.End(device);
        ownRecording = false;
        clip = null;
        Volume = 0;
    }

    void Update()
    {
        if (clip == null)
            return;
        int position = Microphone.GetPosition(device);
        const int window = 256;
        if (position < window)
            return;
        float[] samples = new float[window];
        clip.GetData(samples, position - window);
        float max = 0;
        foreach (float s in samples)
            max = Mathf.Max(max, Mathf.Abs(s));
        Volume = max;
    }
}
