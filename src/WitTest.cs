/*
 * Records the microphone for a fixed set of sentences and passes the audio to an AiEngine. OnClick
 * joins the sentences with '|' into one script, starts the engine in paragraph mode and runs the
 * Record coroutine. Record captures audio for up to MicSecond seconds, feeds the clip's bytes to
 * the engine and then stops it. The AudioSource found among the children holds the microphone
 * clip: it stays muted while recording and is unmuted by PlayRecordAudio for playback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AILayer; 
public class WitTest : MonoBehaviour
{

    public int DeviceLength;                        //获取引擎设备数量
    public string Frequency="16000";                //采样频率
    private int MicSecond;                          //设置讲述时间
    public int Samplerate =16000;
    private string infoLog = "";
    private UnityEngine.AudioSource _curAudioSource;
    /// <summary>
    /// The AudioSource is looked up once among the children and cached, so later calls reuse it.
    /// </summary>
    private UnityEngine.AudioSource CurAudioSource
    {
        get
        {
            if (_curAudioSource == null)
            {
                _curAudioSource = this.transform.GetComponentInChildren<UnityEngine.AudioSource>();
            }
            return _curAudioSource;
        }
    }

    private AiEngine _mAiEngine;
    bool recordStop = false;

    private void GameInit()
    {

    }
    /// <summary>
    /// 按钮接口
    /// </summary>
    public void OnClick()
    {
        // The engine is created on the first click and reused afterwards.
        if (_mAiEngine == null)
        {
            _mAiEngine = new AiEngine();
        }
        GetMicrophoneDevice();

        List<string> SenList = new List<string>() { "Good morning, everyone!", "How are you?", "I'm Fine,Thanks!" };

        //文本检查
        string SentScript = "";
        float _time = 0;
        for (int j = 0; j < SenList.Count; j++)
        {
            //添加分隔符
            if (j == 0)
            {
                SentScript = Senreplace(SenList[j]);
            }
            else
            {
                SentScript = SentScript + "|" + Senreplace(SenList[j]);
            }
            _time += Tools.GetRecordTime(SenList[j], false);
            // MicSecond keeps the total time of all sentences, truncated. 3.8 seconds becomes 3.
            // Because it is a field, it never shrinks between clicks.
            if (_time > MicSecond)
            {
                MicSecond = (int)_time;
            }
        }
        
        _mAiEngine.Run(SentScript, AiEngine.RecordType.PARAGRAPH); 
        recordStop = false;
        StartCoroutine(Record());
    }
    /// <summary>
    /// 文本检查，转义
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private string Senreplace(string s)
    {
        s = s.Replace("\"", "");
        return s;
    }

    /// <summary>
    /// 录音
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator Record()
    {

        StartRecordAudio();
        float _second = 0;
        Debug.Log(MicSecond);
        // Waits one frame per pass until the summed frame time exceeds MicSecond or recordStop
        // becomes true.
        while (recordStop == false)
        {
            yield return 0;
            _second = _second + Time.deltaTime;
            if (_second > MicSecond)
            {
                break;
            }
        }
        Debug.Log("录音结束");
        StopRecordAudio();
        // The clip is fed only when one exists, but Stop is called on the engine either way.
        if (CurAudioSource.clip != null)
        {
            _mAiEngine.Feed(Tools.AudioClipToByte(CurAudioSource.clip));
        }
        _mAiEngine.Stop();
    }


    /// <summary>
    /// Logs the sentence text and the character list count held in static fields elsewhere.
    /// </summary>
    public static void CallBack()
    {
        Debug.Log(Chivox.SentText);
        Debug.Log(Chivox.Charalist.Count);
       
    }

    /// <summary>
    /// 获取设备
    /// </summary>
    public void GetMicrophoneDevice()
    {
        string[] temp = Microphone.devices;
        //设备的数量
        DeviceLength = temp.Length;
        // With no devices this only logs a message, and OnClick carries on to start recording.
        if (DeviceLength == 0)
        {
            Debug.Log("没有录音设备！");
        }
    }

    /// <summary>
    /// 开始获取音频
    /// </summary>
    public void StartRecordAudio()
    {
        // The source is muted so that the default microphone (null) is not heard while it records
        // into a looping clip MicSecond seconds long at the Frequency rate.
        CurAudioSource.Stop();
        CurAudioSource.loop = false;
        CurAudioSource.mute = true;
        CurAudioSource.clip = Microphone.Start(null, true, MicSecond, int.Parse(Frequency));

        // Blocks the main thread while the microphone is recording until it reports a position
        // past zero, so playback starts on real data.
        do
        { }
        //等待麦克风采集数据
        while (Microphone.IsRecording(null) && !(Microphone.GetPosition(null) > 0));

        CurAudioSource.Play();
    }

    /// <summary>
    /// 停止获取音频
    /// </summary>
    public void StopRecordAudio()
    {
        // Acts only while recording, so a second call does nothing.
        if (Microphone.IsRecording(null))
        {
            Microphone.End(null);
            CurAudioSource.Stop();
        }
    }

    /// <summary>
    /// 播放麦克风数据
    /// </summary>
    public void PlayRecordAudio()
    {
        // Plays back only after recording has ended and a clip exists, and unmutes the source that
        // StartRecordAudio muted.
        if (Microphone.IsRecording(null))
            return;
        if (CurAudioSource.clip == null)
            return;

        CurAudioSource.mute = false;
        CurAudioSource.loop = false;
        CurAudioSource.Play();
    }

    public void PlaySound()
    {
        CurAudioSource.Play();
    }
}
