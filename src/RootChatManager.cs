/*
 * Runs a voice chat screen. Pressing the microphone starts speech recognition, and while it
 * records, Update draws a level meter from the last 128 microphone samples. Recognised text is
 * logged as a player message and posted to a web endpoint. The reply either starts an exam
 * download or is logged as speaker 1 and spoken through text-to-speech. Messages are kept in
 * RootChatDataMgr: LogMessage appends one and resizes the LoopListView2, which builds bubbles
 * through OnGetItemByIndex. OnEnable calls RootChatDataMgr.Init and refreshes the list, creating
 * the list only on the first enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using LitJson;
using RootChat;

public class RootChatManager : MonoBehaviour
{
   


    public RectTransform chatPanelRect;         //聊天框背景
    public LoopListView2 mLoopListView;
    public GameObject audioImage;
    public Transform recordResult;
    /// <summary>
    /// These are the meter bars, one per entry of _AudioData. Start fills them in order from
    /// recordResult's children.
    /// </summary>
    GameObject[] _results = new GameObject[128];
    bool scrollviewInited = false;
    AudioSource _audioRecorder;
    bool _isRecording;
    int offset;
    /// <summary>
    /// The array's length of 128 sets how many samples GetData copies each frame.
    /// </summary>
    float[] _AudioData = new float[128];

    void Start()
    {
        //复制list结果
        for (int i = 0; i < recordResult.childCount; i++)
        {
            _results[i] = recordResult.GetChild(i).gameObject;
        }
        recordResult.gameObject.SetActive(false);
        ResultInit();
        _audioRecorder = gameObject.GetComponent<AudioSource>();
    }

    void ResultInit()
    {
        for (int i = 0; i < _results.Length; i++)
        {
            // A zero scale hides each bar, so the meter starts flat for every recording.
            _results[i].transform.localScale = new Vector3(0f, 0f, 0f);
        }
    }

    void OnEnable()
    {
        RootChatDataMgr.Init();//进入话题发起
        RefreshScrollView();
    }
    //开始语音识别
    public void StartASTEngine()
    {
        audioImage.SetActive(false);
        recordResult.gameObject.SetActive(true);
        _isRecording = true;
        // The second callback ends recording without a result, resets the meter and brings the mic
        // button back.
        ASTEngine_Ifly.Get.StartRecorded(ASTCallBack, () =>
        {
            _isRecording = false;
            recordResult.gameObject.SetActive(false);
            ResultInit();
            audioImage.SetActive(true);
        });
    }

    void Update()
    {
        if (_isRecording)
        {
            // The window starts 127 samples before the microphone's write position, e.g. position
            // 1000 gives offset 873. Until 127 samples exist the offset is negative, and that
            // frame is skipped.
            offset = Microphone.GetPosition(null) - 128 + 1;
            if (offset >= 0)
            {
                // GetData fills all 128 entries starting at offset, so the window ends at the
                // current write position.
                ASTEngine_Ifly.Get.GetAudioClip().GetData(_AudioData, offset);
                for (int i = 0; i < _results.Length; i++)
                {
                    // Bar height is the sample times 20, clamped to 0..20. A sample of 0.3 gives
                    // 6, and negative samples give 0.
                    _results[i].transform.localScale = new Vector3(1f, Mathf.Clamp(_AudioData[i] * 20f, 0f, 20f), 1f);
                }
            }
        }
    }
    //语音转文字回调
    private void ASTCallBack(string message)
    {
        _isRecording = false;
        recordResult.gameObject.SetActive(false);
        ResultInit();
        // An empty result shows the microphone button again at once. A non-empty result leaves it
        // hidden until StartRoot's reply arrives.
        if (message != string.Empty)
        {

            LogMessage(Constants.ChatPlayerId, message);
            StartRoot(message);
        }
        else
        {
            audioImage.SetActive(true);
        }
    }
    //开始讯飞语音合成。
    public void StartTTSEngine(string text)
    {
        TTSEngine_Ifly.Get.StartRecorded(text, TTSCallBack, null);
    }
    //讯飞语音合成完毕素材
    private void TTSCallBack(List<AudioClip> audioClip)
    {
        StartCoroutine(PlayAudioClips(audioClip));
    }

    IEnumerator PlayAudioClips(List<AudioClip> audioClips)
    {
        // Clips play one after another on the same AudioSource, each waiting its own length before
        // the next starts. Null entries are skipped.
        if (audioClips != null)
        {
            foreach (AudioClip clip in audioClips)
            {
                if (clip != null)
                {
                    _audioRecorder.clip = clip;
                    _audioRecorder.Play();
                    yield return new WaitForSeconds(clip.length);
                }
            }
        }
    }

    private void PlayClipsSequentially(List<AudioClip> audioClips)
    {
        double time = AudioSettings.dspTime;
        for (int i = 0; i < audioClips.Count; i++)
        {
            _audioRecorder.PlayScheduled(time);
            time += audioClips[i].length;
        }
    }

    void RootMessage(string message)
    {
        // Speaker id 1 is neither the player nor the middle id, so this reply appears as a left
        // bubble and is also sent to text-to-speech.
        LogMessage(1, message);
        StartTTSEngine(message);
    }
    void StartRoot(string text)
    {
        // This posts the account and the recognised text. The callback gets the response body as a
        // string, and an empty string is answered with a retry prompt.
        StartCoroutine(WebTools.SendData("https://api.example/ai/paper/auto_speak", new Dictionary<string, string>()
        {
            { "account",Data.loginData.data.account},
            { "text",text},
        }, (str) =>
        {
            Debug.Log(str);
            // The microphone button returns for every reply, before the body is parsed.
            audioImage.SetActive(true);
            if (str != string.Empty)
            {
                JsonData json = JsonMapper.ToObject(str);
                // Code 200 starts an exam. Code 201 gives a fixed message, 204 repeats the
                // server's info text, and any other code asks the user to retry.
                int ret = int.Parse(json["code"].ToString());
                if (ret == 200)
                {
                    ExaminationWebData ew = JsonUtility.FromJson<ExaminationWebData>(str);

                    // This replaces the manager's current paper with one named from info and with
                    // did "-1", and clears the record data.
                    ExaminationManager.Get.examinationPaperData  = new ExaminationPaperData() { tpName =  json["info"].ToString(),};
                    ExaminationManager.Get.examinationRecordData = null;
                    ExaminationManager.Get.examinationPaperData.did = "-1";
                    //初始化滑动条
                    Exam_DownLoadAssetsCtrl loadAss = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
                    loadAss.InitSlider();
                    loadAss.gameObject.SetActive(true);
                    // Only the data part of the response is serialised back to indented JSON and
                    // handed to the download controller.
                    loadAss.LoadRootExam(JsonUtility.ToJson(ew.data, true), null, null);
                }
                else if (ret == 201)
                {
                    RootMessage("当前课本没有题目资源,请重新选择");
                }
                else if (ret == 204)
                {
                    //数量不足
                    RootMessage(json["info"].ToString());
                }
                else
                {
                    //中断
                    RootMessage("请重试");
                }
            }
            else
            {
                RootMessage("请重试");
            }
        }));
    }
    //往话题列表添加消息
    public void LogMessage(int pSpeakerId, string pMessage)
    {
        RootChatDataMgr.AddMessage(pSpeakerId, pMessage);

        RefreshChatView();
    }

    void RefreshChatView()
    {
        // The second argument is false here and true in RefreshScrollView, which runs on enable.
        mLoopListView.SetListItemCount(RootChatDataMgr.TotalItemCount, false);
        mLoopListView.RefreshAllShownItem();
        // The item count is passed as the target index so the panel moves to the end, where the
        // new message was added.
        mLoopListView.MovePanelToItemIndex(RootChatDataMgr.TotalItemCount, 0);
    }

    void RefreshScrollView()
    {
        if (scrollviewInited == true)
        {
            mLoopListView.SetListItemCount(RootChatDataMgr.TotalItemCount, true);
            mLoopListView.RefreshAllShownItem();
        }
        else
        {
            Debug.Log("InitLoopListView");
            mLoopListView.InitListView(RootChatDataMgr.TotalItemCount, OnGetItemByIndex, null);

            scrollviewInited = true;
        }
    }

    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        // Returning null tells the list view that no item exists at that index, e.g. one past the
        // last message.
        if (index < 0 || index >= RootChatDataMgr.TotalItemCount)
        {
            return null;
        }

        RootChatMsg dataUsed = RootChatDataMgr.GetChatMsgByIndex(index);
        if (dataUsed == null)
        {
            return null;
        }

        LoopListViewItem2 item = null;
        if (dataUsed.mPersonId == Constants.ChatPlayerId)
        {
            // The player gets the right-hand prefab, the middle id gets the middle prefab, and
            // every other speaker gets the left prefab.
            item = listView.NewListViewItem("ChatBubbleRight");
        }
        else if (dataUsed.mPersonId == Constants.ChatMiddleId)
        {
            item = listView.NewListViewItem("ChatBubbleMiddle");
        }
        else
        {
            item = listView.NewListViewItem("ChatBubbleLeft");
        }

        RootChatItem itemScript = item.GetComponent<RootChatItem>();
        // Init runs once per item instance because the flag stays on the item, while SetItemData
        // runs on every fetch.
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
            itemScript.Init();
        }

        itemScript.SetItemData(dataUsed, index);
        return item;
    }

    private void OnDisable()
    {
        // This stops the clip that is currently playing when the screen is disabled.
        _audioRecorder.Stop();
    }
}
