/*
 * Runs a read-aloud exercise over the paragraphs of an essay. OpenRead picks the first entry of
 * the essay's sentence dictionary, builds a display string and a reference text from its
 * fragments, and loads and auto-plays the model audio. The record button captures the microphone
 * for a time estimated from the paragraph text and draws a live waveform. On stop or timeout, it
 * sends the clip and reference text to the speech engine and shows the score bar. A later CallBack
 * writes sentence scores into the essay, lights stars and colours words by score. Next advances
 * paragraphs or averages all paragraph scores, while Update polls model playback, recording and
 * self-playback, which share the timer s.
 */
using AILayer;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Exposes the component through a static instance set in Awake, so the most recently awakened
/// component is the one returned.
/// </summary>
public class WitRSpeakLink : MonoBehaviour
{
    private static WitRSpeakLink _instance;
    public static WitRSpeakLink instance { 
        get { return _instance;  } 
    }
    /// <summary>
    /// 原条
    /// </summary>
    private Transform _ReadBar, _ReadTestBar, _ReadScoreBar;
    private Transform _OrgAudioPlay, _RecordPlay, _RecordResult;
    private Transform _SelfAudioPlay;
    private Transform _RestBtn, _NextBtn;
    private Sprite _StarY, _StarG;
    private Transform _EssayBar;
    private TextMeshProUGUI _esTex;
    /// <summary>
    /// 语音引擎
    /// </summary>
    private AiEngineManager _mAiEngine;
    /// <summary>
    /// 录音播放图
    /// </summary>
    private GameObject[] _results = new GameObject[128];
    /// <summary>
    /// 星星
    /// </summary>
    private Transform[] _ScoreStar = new Transform[5];
    /// <summary>
    /// 原来音频播放和暂停图
    /// </summary>
    private Sprite _RecPlayBtn, _RecStopBtn;
    /// <summary>
    /// 录音播放音频图
    /// </summary>
    private Sprite _SelfRecPlay, _SelfRecStop;
    /// <summary>
    /// 文章文本
    /// </summary>
    private string _refText;
    /// <summary>
    /// 句子成绩
    /// </summary>
    public Dictionary<string, int> SensScore = new Dictionary<string, int>();
    private bool isdebug;
    #region     变量
    /// <summary>
    /// 当前题号
    /// </summary>
    private int _nowQue = 1;
    /// <summary>
    /// Essay being read: Pars.Sens maps a paragraph key to its sentence fragments, Pars.Audio holds
    /// model audio per key and Pars.Score collects the score of each read paragraph.
    /// </summary>
    private WTR_Essay _essay;
    /// <summary>
    /// 当前段落
    /// </summary>
    private int _nowPa;
    /// <summary>
    /// Plays the model audio; the learner's recording uses the separate AudioSource on _ReadBar,
    /// reached through CurAudioSource.
    /// </summary>
    private AudioSource source;
    private bool _orgPlay = false;
    /// <summary>
    /// While true, PlayOrg refuses to start the model audio.
    /// </summary>
    private bool _isRecord = false;
    /// <summary>
    /// 记录当前时间
    /// </summary>
    private float s;
    /// <summary>
    /// Start sample of the waveform window, the last 128 samples up to the microphone write
    /// position.
    /// </summary>
    private int offset;
    /// <summary>
    /// Number of paragraph entries; _nowQue counts from 1 up to this value.
    /// </summary>
    private int _allque = 1;
    /// <summary>
    /// 当前使用的句子
    /// </summary>
    private string _useSen;

    // 录音时长（秒）
    private int MicSecond;
    /// <summary>
    /// Same length as _results: one sample per waveform bar.
    /// </summary>
    private float[] _AudioData = new float[128];
    /// <summary>
    /// Lets OrgAudioInit auto-play the model audio once after a paragraph loads; TestBarInit sets
    /// it again.
    /// </summary>
    private bool _isone = true;
    /// <summary>
    /// Set when a recording is submitted, so CallBack reacts only once per recording.
    /// </summary>
    private bool isok = false;
    /// <summary>
    /// True while the learner's recording is playing back; toggled by PlaySelfRecord and cleared by
    /// SelfRecordInit.
    /// </summary>
    private bool SelfPause = false;

    /// <summary>
    /// Microphone sample rate in Hz.
    /// </summary>
    private int Frequency = 16000;
    #endregion
    private void Awake()
    {
        _instance = this;
        // Parts are found by child index, so the prefab hierarchy order must match: child 2/1 is
        // the read bar, holding the test bar (0) and score bar (1).
        _ReadBar = transform.GetChild(2).GetChild(1);
        _ReadTestBar = _ReadBar.GetChild(0);
        _ReadScoreBar = _ReadBar.GetChild(1);
        _OrgAudioPlay = _ReadTestBar.GetChild(3);
        _RecordPlay = _ReadTestBar.GetChild(1);
        _RecordResult = _ReadTestBar.GetChild(2);
        // One waveform bar per child of the result panel, filling the first slots of _results.
        for (int j = 0; j < _RecordResult.childCount; j++)
        {
            _results[j] = _RecordResult.GetChild(j).gameObject;
        }
        _SelfAudioPlay = _ReadScoreBar.GetChild(0);
        _RestBtn = _ReadScoreBar.GetChild(3);
        _NextBtn = _ReadScoreBar.GetChild(4);
        for (int j = 0; j < 5; j++)
        {
            _ScoreStar[j] = _ReadScoreBar.GetChild(1).GetChild(j);
        }
        _EssayBar = transform.GetChild(1);
        _esTex = _EssayBar.GetComponent<ScrollRect>().content.GetComponent<TextMeshProUGUI>();
        source = _OrgAudioPlay.GetComponentInChildren<AudioSource>();
        _StarY = Resources.Load<Sprite>("Icon/StarY");
        _StarG = Resources.Load<Sprite>("Icon/StarG");
        _RecPlayBtn = Resources.Load<Sprite>("Icon/RecordPlay");
        _RecStopBtn = Resources.Load<Sprite>("Icon/RecordStop");
        _SelfRecPlay = Resources.Load<Sprite>("Icon/SelfRecordPlay");
        _SelfRecStop = Resources.Load<Sprite>("Icon/SelfRecordPause");

    }
    void Start()
    {
        _OrgAudioPlay.GetComponentInChildren<Button>(true).onClick.AddListener(PlayOrg);
        _RecordPlay.GetComponentInChildren<Button>(true).onClick.AddListener(() =>
        {
            StartRecord();
        });

        _SelfAudioPlay.GetComponentInChildren<Button>(true).onClick.AddListener(() =>
        {
            PlaySelfRecord();
        });

        _RestBtn.GetComponent<Button>().onClick.AddListener(Rest);
        _NextBtn.GetComponent<Button>().onClick.AddListener(Next);
    }

    /// <summary>
    /// Keeps the read bar hidden until OpenRead shows it.
    /// </summary>
    private void OnEnable()
    {
        _ReadBar.gameObject.SetActive(false);
    }

    void Update()
    {
        OrgAudioPlay();
        RecordUpdate();
        SelfRecordUpdate();
    }

    /* ----------- 初始化 ------------- */
    public void OpenRead(WTR_Essay essay)
    {
        _essay = essay;
        _esTex.color = Color.black;
        // Every new essay starts again from the first paragraph.
        _nowQue = 1;
        _allque = _essay.Pars.Sens.Count;
        ChangeEssay();
        TestBarInit();
        _ReadScoreBar.gameObject.SetActive(false);
        _ReadBar.gameObject.SetActive(true);
    }

    /// <summary>
    ///  获取原文字符串
    /// </summary>
    private void ChangeEssay()
    {
        
        // Calls MoveNext _nowQue times to reach the _nowQue-th entry in enumeration order; e.g.
        // _nowQue 2 lands on the second key, which becomes _nowPa.
        Dictionary<int, List<EssayData>>.Enumerator em = _essay.Pars.Sens.GetEnumerator();
        for (int i = 0; i < _nowQue; i++)
        {
            em.MoveNext();
        }
        _nowPa = em.Current.Key;
        // The same cleaned text yields both the on-screen text and the reference text for the
        // engine.
        _useSen = EssayTextDispos(em.Current.Value);
        _esTex.text = EssayShowDispose(_useSen);
        _refText = RecordSenDispose(_useSen);
    }
    /// <summary>
    /// 文本整理
    /// </summary>
    private string EssayTextDispos(List<EssayData> datas)
    {
        // Literal backslash-n sequences become '&' line markers, and a '$' space marker follows a
        // fragment only while the text so far holds no '&'; e.g. fragments "A" and "B" give
        // "A$B$".
        StringBuilder sb = new StringBuilder();
        for (int j = 0; j < datas.Count; j++)
        {
            sb.Append(datas[j].content);
            sb.Replace("\\n", "&");
            if (!sb.ToString().Contains("&"))
                sb.Append("$");
        }
        // 去除中括号内容
        int left = -1;
        // Removes each bracketed span with its brackets and rewinds i to rescan from the removal
        // point; e.g. "ab[c]d" becomes "abd" with the scan continuing at 'd'.
        for (int i = 0; i < sb.Length; i++)
        {
            if (sb[i] == '[')
            {
                left = i;
            }
            if (left != -1 && sb[i] == ']')
            {
                sb.Remove(left, i + 1 - left);
                i -= (i + 1 - left);
            }
        }
        sb.Replace("<p>", "");
        sb.Replace("<k>", "");
        sb.Replace("</k>", "");
        sb.Replace("<u>", "");
        sb.Replace("</u>", "");
        return sb.ToString();
    }
    /// <summary>
    /// Display form of the markers: '&amp;' becomes a newline and '$' a space.
    /// </summary>
    private string EssayShowDispose(string str)
    {
        StringBuilder sb = new StringBuilder(str);
        sb.Replace("&", "\n");
        sb.Replace("$", " ");
        return sb.ToString();
    }
    /// <summary>
    /// 语音理解字符串
    /// </summary>
    /// <param name="str"></param>
    private string RecordSenDispose(string str)
    {
        // Engine form: quotes escaped, em dash to "--", '$' to " | ", '&' to " & ", the Chinese
        // enumeration comma to '*', and line breaks flattened. RecordSenShow largely turns these
        // back for display.
        StringBuilder sb = new StringBuilder(str);
        sb.Replace("\"", "\\\"");
        sb.Replace(@"—", @"--");
        sb.Replace("$", " | ");
        sb.Replace("&", " & ");
        sb.Replace("、", "*");
        sb.Replace("\n", " ");
        sb.Replace("\r", " ");
        return sb.ToString();
    }
    private string RecordSenShow(string str)
    {
        StringBuilder sb = new StringBuilder(str);
        sb.Replace("|", " ");
        sb.Replace("&","\n");
        sb.Replace("\\\"", "\"");
        sb.Replace("*", "、");
        sb.Replace("--", "—");
        return sb.ToString();
    }

    /*-------------- 测试界面 --------------*/
    /// <summary>
    /// 测试界面初始化
    /// </summary>
    private void TestBarInit()
    {
        // Clears the waveform and the record button before loading this paragraph's model audio.
        _ReadTestBar.gameObject.SetActive(true);
        _isone = true;
        ResultInit();
        RecordInit();
        ChangeOrgAudio();
    }

    /// <summary>
    /// 播放原始音频初始化
    /// </summary>
    private void OrgAudioInit()
    {
        source.Stop();
        _orgPlay = false;
        _OrgAudioPlay.GetComponentInChildren<Slider>().value = 0;
        // Label shows elapsed and total as mm:ss; e.g. a 75.4 s clip reads 00:00/01:15.
        _OrgAudioPlay.GetComponentInChildren<Text>().text = string.Format("{0:D2}:{1:D2}/{2:D2}:{3:D2}", 0, 0, (int)source.clip.length / 60, (int)source.clip.length % 60);
        _OrgAudioPlay.GetChild(0).GetComponent<Button>().interactable = true;
        if (_isone)
        {
            PlayOrg();
            _isone = false;
        }
    }
    private void PlayOrg()
    { 
        // Ignored while recording or while the model audio is already playing.
        if (!_isRecord && !_orgPlay)
        {
            source.Play();
            _OrgAudioPlay.GetChild(0).GetComponent<Button>().interactable = false;
            _orgPlay = true;
        }
         
    }
    /// <summary>
    /// 录音显示初始化
    /// </summary>
    private void ResultInit()
    {
        for (int i = 0; i < _results.Length; i++)
        {
            // Scale zero hides every waveform bar.
            _results[i].transform.localScale = new Vector3(0, 0, 0);
        }
    }
    /// <summary>
    /// 录音显示初始化
    /// </summary>
    private void RecordInit()
    {
        _RecordPlay.GetComponent<Image>().fillAmount = 0;
        _RecordPlay.GetChild(0).GetComponent<Image>().sprite = _RecPlayBtn;
        _isRecord = false;
    }
    /// <summary>
    /// 原始音频
    /// </summary>
    private void OrgAudioPlay()
    {
        // Each frame during playback, the slider is time divided by length; once the source stops,
        // OrgAudioInit resets the UI without replaying, since _isone is then false.
        if (_orgPlay)
        {
            _OrgAudioPlay.GetComponentInChildren<Slider>().value = source.time / source.clip.length;
            _OrgAudioPlay.GetComponentInChildren<Text>().text = string.Format("{0:D2}:{1:D2}/{2:D2}:{3:D2}", (int)source.time / 60, (int)source.time % 60, (int)source.clip.length / 60, (int)source.clip.length % 60);
            if (!source.isPlaying)
                OrgAudioInit();
        }
    }
    /// <summary>
    /// 更换音频
    /// </summary>
    private void ChangeOrgAudio()
    {
        // Loads the clip for the current paragraph key in a coroutine, with OrgAudioInit passed as
        // the completion callback.
        StartCoroutine(WitRLoadData.Instance().LoadAudio(_essay.Pars.Audio[_nowPa], _OrgAudioPlay, OrgAudioInit));
    }

    /// <summary>
    /// 录音音频源
    /// </summary>
    private AudioSource CurAudioSource
    {
        // Looked up on each access; it holds the microphone clip and also plays it back later.
        get {
            return _ReadBar.GetComponent<AudioSource>();
        }
    }
    /// <summary>
    /// 开启录音
    /// </summary>
    private void StartRecord()
    {
        // The record button toggles: a second press stops and submits the recording.
        if (_isRecord)
        {
            RecordStop();
            return;
        }
        // Stops and resets model playback before capture begins.
        OrgAudioInit();
        if (Microphone.devices.Length == 0)
        {
            WitRLearnBar.Instance().HintShow("未检测到录音设备，请检查录音设备！");

        } else
        {
            CurAudioSource.Stop();
            CurAudioSource.loop = false;
            // Kept muted so the capture playing on this source is not heard.
            CurAudioSource.mute = true;
            getRecordTime();
            // Default device, looping buffer of MicSecond seconds at 16 kHz; e.g. MicSecond 12
            // gives 192000 samples.
            CurAudioSource.clip = Microphone.Start(null, true, MicSecond, Frequency);
            SecordDisPos();
            // 等待，直到录音开始
            while (Microphone.IsRecording(null) && Microphone.GetPosition(null) <= 0) { }
            CurAudioSource.Play();
            _isRecord = true;
            s = 0;
            _RecordPlay.GetChild(0).GetComponent<Image>().sprite = _RecStopBtn;
        }
    }
    /// <summary>
    /// 计算录音时长
    /// </summary>
    private void getRecordTime()
    {
        // Sums Tools.GetRecordTime over the current paragraph's fragments and truncates to whole
        // seconds; e.g. 4.6 + 3.7 = 8.3 gives 8.
        float second = 0;
        isdebug = true;
        foreach (EssayData _s in _essay.Pars.Sens[_nowPa])
        { 
            second += Tools.GetRecordTime(_s.content, false);
        }
        MicSecond = (int)second;
    }

    /// <summary>
    /// 存储句子位置关联
    /// </summary>
    private void SecordDisPos()
    {
        StringBuilder sb = new StringBuilder();
        Debug.Log(_refText);
    }
 
    /// <summary>
    /// 录音过程
    /// </summary>
    private void RecordUpdate()
    {
        if (_isRecord)
        {
            // The record button ring fills as s / MicSecond, and recording stops automatically
            // once s passes MicSecond.
            s += Time.deltaTime;
            _RecordPlay.GetComponent<Image>().fillAmount = s / MicSecond;
            if (s > MicSecond)
            {
                _isRecord = false;
                RecordStop();
                Debug.Log("录音结束！");
            }
            // e.g. write position 5000 gives offset 4873, covering samples 4873 to 5000; before
            // 127 samples exist the offset is negative and the bars keep their last state.
            offset = Microphone.GetPosition(null) - _results.Length + 1;
            if (offset >= 0)
            {
                CurAudioSource.clip.GetData(_AudioData, offset);
                for (int i = 0; i < _results.Length; i++)
                {
                    // Bar height is sample times 20 clamped to 0–20, so negative samples show as
                    // flat bars.
                    _results[i].transform.localScale = new Vector3(1, Mathf.Clamp(_AudioData[i] * 20, 0, 20), 1);
                }
            }
        }
    }
    /// <summary>
    /// 录音停止
    /// </summary>
    private void RecordStop()
    {
        // Cleared first; when the microphone is no longer recording, nothing is submitted and the
        // score bar stays closed.
        _isRecord = false;
        if (!Microphone.IsRecording(null))
        {
            return;
        }
        Microphone.End(null);

        CurAudioSource.Stop();

        ResultInit();

        if (CurAudioSource.clip != null)
        {
            // Sends the reference text and clip to the speech engine as a paragraph evaluation.
            SingsoundEngine.Get.StartRecorded(_refText, AiEngine.RecordType.PARAGRAPH, CurAudioSource.clip, null);
        }

        // Marks a pending result so the next CallBack opens the scores.
        isok = true;

        ScoreBarInit();
    }

    /// <summary>
    /// 成绩界面初始化
    /// </summary>
    private void ScoreBarInit()
    {
        // Child 5 stays visible until OpenScore hides it once results arrive.
        _ReadScoreBar.GetChild(5).gameObject.SetActive(true);
        Debug.Log(_StarG);
        
        for (int i = 0; i < _ScoreStar.Length; i++)
        {
            _ScoreStar[i].GetComponent<Image>().sprite = _StarG;
        }
        SelfRecordInit();
        // The button reads "next" while paragraphs remain and "submit" on the last one.
        if (_nowQue != _allque)
        {
            _ReadScoreBar.GetChild(4).GetComponentInChildren<Text>(true).text = "下一题";
        }
        else
        {
            _ReadScoreBar.GetChild(4).GetComponentInChildren<Text>(true).text = "提交";
        }
        _ReadScoreBar.gameObject.SetActive(true);
    }
    /// <summary>
    /// 录音播放初始化
    /// </summary>
    private void SelfRecordInit()
    {
        // Resets self-playback and the timer s shared with recording.
        CurAudioSource.Stop();
        SelfPause = false;
        _SelfAudioPlay.GetComponent<Image>().fillAmount = 0;
        _SelfAudioPlay.GetChild(0).GetComponent<Image>().sprite = _SelfRecPlay;
        s = 0;
    }
    /// <summary>
    /// 开启成绩界面
    /// </summary>
    private void OpenScore()
    {
        PaAllScore();
        PaEssayChange();
        _ReadScoreBar.GetChild(5).gameObject.SetActive(false);
    }
    private void PaAllScore()
    {
        // Copies each returned sentence score, in order, into the paragraph's fragments, adding
        // empty fragments when there are more scores than fragments. Scores at or above
        // Constants.wordScoreHigh count as 100, the sum is divided by the number of scores, and
        // one star lights per full 20 points; e.g. a high score, 70 and 40 give 210/3 = 70, three
        // stars.
        int score = 0;
        Dictionary<string, int>.Enumerator em = Chivox.SensScoreList.GetEnumerator();
        int scoreLen = Chivox.SensScoreList.Count;
        for (int i=0;i< Chivox.SensScoreList.Count; i++)
        {
            em.MoveNext();


            if (_essay.Pars.Sens[_nowPa].Count < i + 1)
            {
                _essay.Pars.Sens[_nowPa].Add(new EssayData());
                _essay.Pars.Sens[_nowPa][i].content = "";
            }
            _essay.Pars.Sens[_nowPa][i].score = em.Current.Value;


            if (em.Current.Value >= Constants.wordScoreHigh)
                score += 100;
            else
                score += em.Current.Value;
        }
        score /= scoreLen;
        // Re-reading a paragraph overwrites its earlier score.
        if (_essay.Pars.Score.ContainsKey(_nowPa))
        {
            _essay.Pars.Score[_nowPa] = score;
        }
        else
        {
            _essay.Pars.Score.Add(_nowPa, score);
        }
        int num = score / 20;
        for(int i = 0; i < num; i++)
        {
            _ScoreStar[i].GetComponent<Image>().sprite = _StarY;
        }
    }
    /// <summary>
    /// 文先成绩对象化变换
    /// </summary>
    private void PaEssayChange()
    {
        // Walks the engine's reference text; where the next unmatched word equals the text at the
        // current position, it is wrapped in its score colour and skipped over, else the character
        // is copied. Words are consumed strictly in order, so only the head of the list is ever
        // tried.
        StringBuilder sb = new StringBuilder();
        List<WordBankData.WordBankObj.CharaObj> charas = new List<WordBankData.WordBankObj.CharaObj>(Chivox.Charalist);
        _refText = Chivox.refText;
        Debug.Log(_refText);
        for (int i = 0; i < _refText.Length; i++)
        {
            if(charas.Count != 0)
            {
                Debug.Log("word:" + charas[0].chara);
                try
                {
                    // ToCharArray throws when the word would run past the end of the text; the
                    // catch logs it and the character is copied unchanged.
                    char[] stnChars = _refText.ToCharArray(i, charas[0].chara.Length);
                    String stnword = string.Join("", stnChars);
                    if (JUdeStr(stnword, charas[0].chara))
                    {
                        sb.Append(WordShow(charas[0].score, stnword));
                        i += charas[0].chara.Length - 1;
                        charas.RemoveAt(0);
                        continue;
                    }
                } catch (Exception)
                {
                    Debug.Log("单词匹配出现问题");
                }
            }

            sb.Append(_refText[i]);
        }
        Debug.Log(sb.ToString());
        // Converts the engine markers back to display form, keeping the colour tags.
        _esTex.text = RecordSenShow(sb.ToString());


    }
    private bool JUdeStr(string s1, string s2)
    {
        // Compares letters only, case-insensitively; e.g. "Hello," matches "hello".
        string s1_no = Regex.Replace(s1.ToLower(), "[^a-zA-Z]", "").Trim();
        string s2_no = Regex.Replace(s2.ToLower(), "[^a-zA-Z]", "").Trim();

        return s1_no.Equals(s2_no);
    }
    /// <summary>
    /// 按成绩给单词着色
    /// </summary>
    private string WordShow(int score, string str)
    {
        // -1 leaves the word plain; otherwise TextMeshPro colour tags mark high scores green,
        // those below wordScoreLow red and the rest orange.
        if (score == -1)
        {
            return str;
        }
        else if(score >= Constants.wordScoreHigh)
        {
            return "<color=#33ff33>" + str + "</color>";
        }else if(score < Constants.wordScoreLow)
        {
            return "<color=#ff0033>" + str + "</color>";
        }
        return "<color=#ff6600>" + str + "</color>";
    }

    public void CallBack()
    {
        // Only the first call after a submission opens the scores, because isok is then cleared.
        if (isok)
        {
            Debug.Log("CallBack!!!!");
            isok = false;
            OpenScore();
        }
    }

    /* ---------------- 成绩界面 -------------------*/
    /// <summary>
    /// 当前音自我录音播放
    /// </summary>
    private void PlaySelfRecord()
    {
        // Each press toggles between unmuted, non-looping playback of the recording and pausing
        // it.
        SelfPause = !SelfPause;
        if (SelfPause)
        {
            if (Microphone.IsRecording(null))
            {
                return;
            }
            if (CurAudioSource.clip != null)
            {
                CurAudioSource.mute = false;
                CurAudioSource.loop = false;
                CurAudioSource.Play();
                _SelfAudioPlay.GetChild(0).GetComponent<Image>().sprite = _SelfRecStop;
            }
        }
        else
        {
            CurAudioSource.Pause();
            _SelfAudioPlay.GetChild(0).GetComponent<Image>().sprite = _SelfRecPlay;
        }
    }

    private void SelfRecordUpdate()
    {
        if (SelfPause)
        {
            s += Time.deltaTime;
            // Progress follows the timer s rather than the source position; reaching the clip
            // length resets the playback UI.
            _SelfAudioPlay.GetComponent<Image>().fillAmount = s / CurAudioSource.clip.length;
            if (s >= CurAudioSource.clip.length)
            {
                SelfRecordInit();
            }
        }
    }

    /// <summary>
    /// 一次译文分析
    /// </summary>
    private void Rest()
    {
        // Reloads the same paragraph for another attempt without advancing _nowQue.
        ChangeEssay();
        TestBarInit();
        _ReadScoreBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// 进入文本分析
    /// </summary>
    private void Next()
    {
        SelfRecordInit();
        // On the last paragraph, the button finishes the essay instead of advancing.
        if (_nowQue < _allque)
        {
            _nowQue++;
            ChangeEssay();
            TestBarInit();
            _ReadScoreBar.gameObject.SetActive(false);
        }
        else
        {
            overRead();
        }
    }

    /// <summary>
    /// 结束
    /// </summary>
    private void overRead()
    {
        _ReadBar.gameObject.SetActive(false);
        int score = 0;
        foreach(KeyValuePair<int, int> _s in _essay.Pars.Score)
        {
            score += _s.Value;
        }
        // Integer average over all paragraphs; e.g. 70 and 85 over 2 give 77.
        _essay.Score = score / _allque;
        WitRLearnBar.Instance().OpenScoreBar();
    }
}
