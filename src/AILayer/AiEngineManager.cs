/*
 * Singleton that selects one of two evaluation backends through Constants.isAiEngine: Aiengine1
 * when true, SSoundEngine when false. It routes start, feed, stop, playback and teardown to
 * whichever one Init created. It also drives microphone capture: StartRecordInWin records into
 * _mTempClip, and StopRecordInWin ends the microphone, starts a session, feeds the whole clip as
 * WAV bytes in one call and stops. Init must run before any record call, because those calls
 * dereference the engine fields without checks.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

namespace AILayer
{
    public class AiEngineManager : Singleton<AiEngineManager>
    {
        public int _maxRecordLength = 10;
        /// <summary>
        /// Passed to Microphone.Start. It matches the 16000 sampleRate that the request params
        /// declare.
        /// </summary>
        public int _recordFrequency = 16000;
        private Aiengine1 _mAiEngine;
        private SSoundEngine _sSoundEngine;
        private string _mActiveDevice = null;
        private AudioClip _mTempClip = null;
        private AudioSource _audioRecorder;
        public AudioSource AudioRecorder
        {
            get
            {
                return _audioRecorder;
            }
            set
            {
                _audioRecorder = value;
            }
        }

        public AudioClip ReplayClip
        {
            get
            {
                return _mTempClip;
            }
            set
            {
                _mTempClip = value;
            }
        }

        /// <summary>
        /// Pumps the static engine update and the Aiengine1 engine each frame. Exceptions are
        /// logged and swallowed, so one failing frame does not propagate to the caller.
        /// </summary>
        public void Update()
        {
            try
            {
                ChivoxAIEngine.Engine.StaticUnityUpdate();
                if (_mAiEngine != null)
                {
                    _mAiEngine.MEngine.UnityUpdate();
                }

            }
            catch (Exception e)
            {
                Debug.Log("Update caught an exception");

                Debug.Log(e.Message);
                Debug.Log(e.StackTrace);
            }
        }

        /// <summary>
        /// Creates the backend only while its field is null, so repeated calls reuse the existing
        /// engine. Results from Aiengine1 reach CallBack through its static _CallBack.
        /// </summary>
        public void Init()
        {
            if (Constants.isAiEngine)
            {
                if (_mAiEngine == null)
                {
                    _mAiEngine = new Aiengine1();
                    Aiengine1._CallBack = new Action<string>(CallBack);
                }
            }
            else
            {
                if (_sSoundEngine == null)
                {
                    _sSoundEngine = new SSoundEngine();
                }
            }

            Debug.Log("初始化评测引擎");
        }

        /// <summary>
        /// With b false, re-points Aiengine1's static callback to this manager. The return value is
        /// null unless Init has created Aiengine1.
        /// </summary>
        public Aiengine1 PKInit(bool b = false)
        {
            if (!b)
            {
                Aiengine1._CallBack = new Action<string>(CallBack);
            }
            return _mAiEngine;
        }

        public void StartRecord(string input, AiEngine.RecordType recordType)
        {
            if (Constants.isAiEngine)
            {
                _mAiEngine.Run(input, recordType);
            }
            else
            {
                // SSoundEngine also needs the static warrantId, which it puts into every request
                // except WORD.
                _sSoundEngine.Run(input, recordType, Chivox.warrantId);
            }

        }

        public void StartRecord(string input, AiEngine.RecordType recordType, float pRrcordTime, Action action = null)
        {
            // Rounds seconds to whole seconds, using ties-to-even, then converts to milliseconds:
            // 2.5 becomes 2 and then 2000, and 3.5 becomes 4 and then 4000. This overload always
            // uses Aiengine1, whatever the flag.
            int _time = Int32.Parse(Math.Round(System.Convert.ToDouble(pRrcordTime.ToString()), 0).ToString())*1000;

            Debug.Log(_time);
            if (action != null)
            {
                action();
            }
            _mAiEngine.Run(input, recordType, _time);
        }

        public void StartRecordInWin(string input, AiEngine.RecordType recordType, float pRrcordTime, Action action = null)
        {
            // Here the value stays in whole seconds, because Microphone.Start takes its length in
            // seconds. The clip is non-looping on the default device and is assigned to the
            // recorder but not played.
            int _time = Int32.Parse(Math.Round(System.Convert.ToDouble(pRrcordTime.ToString()), 0).ToString());

            Debug.Log(_time);
            if (action != null)
            {
                action();
            }
            _mTempClip = Microphone.Start(null, false, _time, _recordFrequency);
            _audioRecorder.clip = _mTempClip;

        }

        public void StopRecord()
        {
            if (Constants.isAiEngine)
            {
                _mAiEngine.Stop();
            }
            else
            {
                _sSoundEngine.Stop();
            }

        }
        public void FeedRecord(AudioClip audioClip)
        {
            if (Constants.isAiEngine)
                _mAiEngine.Feed(WavUtility.FromAudioClip(audioClip));
            else
                _sSoundEngine.Feed(WavUtility.FromAudioClip(audioClip));

        }
        public void StopRecordInWin(string input, AiEngine.RecordType recordType, AudioClip audioClip = null)
        {
            string outtext = input;
            if (recordType == AiEngine.RecordType.WORD)
            {
                // For WORD only, text matching Constants.WordSymbol is replaced before evaluation.
                // Double quotes are then backslash-escaped before Run receives the text.
                outtext = Regex.Replace(input, Constants.WordSymbol, Constants.WordChangeSymbol);
                Debug.Log("[去除特殊字符后]" + outtext);

            }
            int _lastPos = Microphone.GetPosition(null);
            // The microphone is ended before Feed, so the clip is final when it is encoded. A
            // non-null audioClip argument replaces the recorded clip.
            Microphone.End(null);

            _mAiEngine.Run(outtext.Replace("\"", "\\\""), recordType);

            if (_mTempClip == null)
            {
                Debug.Log("录音为空");
            }
            if (audioClip != null)
            {
                _mTempClip = audioClip;
            }
            // The whole clip goes to the engine in one Feed call, and Stop follows at once to
            // finish the session.
            _mAiEngine.Feed(WavUtility.FromAudioClip(_mTempClip));
            _mAiEngine.Stop();
        }
        public void StopsSoundEngineRecordInWin(string input, AiEngine.RecordType recordType, AudioClip audioClip = null)
        {
            string outtext = input;
            if (recordType == AiEngine.RecordType.WORD)
            {
                outtext = Regex.Replace(input, Constants.WordSymbol, Constants.WordChangeSymbol);
                Debug.Log("[去除特殊字符后]" + outtext);
            }
            int _lastPos = Microphone.GetPosition(null);
            Microphone.End(null);
            // Same sequence as StopRecordInWin, routed to SSoundEngine together with the static
            // warrantId.
            _sSoundEngine.Run(outtext.Replace("\"", "\\\""), recordType, Chivox.warrantId);
            if (_mTempClip == null)
            {
                Debug.Log("录音为空");
            }
            if (audioClip != null)
            {
                _mTempClip = audioClip;
            }

            _sSoundEngine.Feed(WavUtility.FromAudioClip(_mTempClip));
            _sSoundEngine.Stop();
        }


        /// <summary>
        /// Outside an exam with Aiengine1, the clip is reloaded from the engine's GetAudio.
        /// Otherwise the last recorded or supplied _mTempClip is replayed.
        /// </summary>
        public void StartPlayback()
        {
            _audioRecorder.Stop();

            if (Constants.isAiEngine)
            {
                if (!Director.inExam)
                {
                    _mTempClip = _mAiEngine.GetAudio();
                }
            }

            _audioRecorder.clip = _mTempClip;
            _audioRecorder.Play();
        }

        public void StopPlayback()
        {
            _audioRecorder.Stop();
        }
        public AudioClip GetAudioClip()
        {

            if (_mTempClip != null)
            {
                Debug.Log("录音不为空");
            }
            if (Constants.isAiEngine)
            {
                if (!Director.inExam)
                {
                    // Same source rule as StartPlayback. During an exam, or with SSoundEngine, the
                    // stored clip is returned unchanged.
                    _mTempClip = _mAiEngine.GetAudio();
                }
            }

            return _mTempClip;
        }
        public void DeleteEngin()
        {
            // Releases only the backend that the flag selects and nulls its field, so a later Init
            // can create it again.
            if (Constants.isAiEngine)
            {
                if (_mAiEngine != null)
                {
                    _mAiEngine.DeleteEngine();//整个APP工程 单例类只有在工程结束 对象才销毁
                    _mAiEngine = null;
                }
            }

            else
            {
                if (_sSoundEngine != null)
                {
                    _sSoundEngine.DeleteEngine();//整个APP工程 单例类只有在工程结束 对象才销毁
                    _sSoundEngine = null;
                }
            }
            Debug.Log("关闭评测引擎");
        }

        /// <summary>
        /// Releases both backends whatever the flag says, skipping any that were never created.
        /// </summary>
        public void DeleteAllEngin()
        {
            if (_mAiEngine != null)
            {
                _mAiEngine.DeleteEngine();//整个APP工程 单例类只有在工程结束 对象才销毁
                _mAiEngine = null;
            }
            if (_sSoundEngine != null)
            {
                _sSoundEngine.DeleteEngine();//整个APP工程 单例类只有在工程结束 对象才销毁
                _sSoundEngine = null;
            }
        }
        //获取SoundEngine的设备SerialNumber
        public string GetDevice_id()
        {
            // Needs a created SSoundEngine; otherwise _sSoundEngine is null and the call throws.
            return _sSoundEngine.getSerialNumber();
        }

        public void CallBack(string result)
        {
            // Results are dropped while CoreEngine.Get is null.
            if (CoreEngine.Get != null)
            {
                CoreEngine.Get.startEngineCallback(result);
            }
        }
    }
}
