/*
 * Shows a passage-reading question. Init rebuilds the passage from choise.single.title and
 * initialises the embedded question with choise.single. In look-answer mode it swaps recording for
 * replay and shows the stored score. Recording sends the first expected answer as reference text,
 * using the record type set on the instance. CallBack saves the clip under the embedded question's
 * index text and stores the grade as the only user answer. A later look-answer Init reads that
 * grade back as "口语得分:" followed by the number.
 */
using static AILayer.AiEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 短文朗读
/// </summary>
public class ExaminationSpeakPassageReadingTopic : ExaminationTopicBase
{
    public GameObject recordButton; //录音按钮
    public GameObject stopButton; //停止按钮
    public GameObject replayButton; //回放按钮
    public TextMeshProUGUI text;  //显示结果 
    private AudioClip replayClip; //回放录音

    public ExaminationChoiseProblemBase examinationChoiseProblemBase;  //选择题

    public RectTransform rectTransform;
    public Image image;
    public TextMeshProUGUI paragraphText;

    /// <summary>
    /// Each instance supplies its own record type; it is passed unchanged to the voice module.
    /// </summary>
    public RecordType recordType;

    /// <summary>
    /// Passage elements created by GetExamTitle. The next Init destroys them before building new
    /// ones.
    /// </summary>
    private List<GameObject> gameObjects;

    public override void Start()
    {
    }
    public override void Update() 
    {
        base.Update(); 
    }
    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(gameObject.GetComponent<RectTransform>()));
    }
    public override void Init(ExaminationTopicDate choise)
    {
        base.Init(choise);
        topic = choise;

        // The image and paragraph text start hidden and empty. GetExamTitle decides which of them
        // to fill and show.
        image.transform.gameObject.SetActive(false);
        paragraphText.text = "";
        paragraphText.transform.gameObject.SetActive(false); 

        if (gameObjects == null)
        {
            gameObjects = new List<GameObject>();
        }
        //先删掉原有组件
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
        gameObjects.Clear(); 
        GetExamTitle(choise.single.title, paragraphText, image,ref gameObjects);

        // This must run before the index text is read below, because that text is the key for the
        // saved recording.
        examinationChoiseProblemBase.Init(choise.single, 0, true, this);

        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            //获取音频 
            replayClip = ExaminationCtrl.Instance.GetAudioClip(examinationChoiseProblemBase.indexText.text);

            recordButton?.SetActive(false);
            stopButton?.transform.parent.gameObject.SetActive(false); 
            replayButton?.transform.parent.gameObject.SetActive(replayClip != null);
            replayButton?.GetComponent<Button>().onClick.RemoveListener(OnReplayButtonClicked);
            replayButton?.GetComponent<Button>().onClick.AddListener(OnReplayButtonClicked);
             
            // The score is shown only for an answered question with a list of answers.
            // userAnswers[0] holds the grade string written by CallBack, so "85" shows as
            // "口语得分:85".
            if(topic.single.isDo && topic.single.userAnswers != null)
            { 
                text.text = "口语得分:" + topic.single.userAnswers[0];
            }
        }
        StartCoroutine(Tools.UpdateLayout(examinationChoiseProblemBase.transform.parent.parent.GetComponent<RectTransform>())); 
        // Each listener is removed before it is added, so repeated Init calls leave a single
        // handler per button.
        recordButton?.GetComponent<Button>().onClick.RemoveListener(onRecordButtonClicked);
        recordButton?.GetComponent<Button>().onClick.AddListener(onRecordButtonClicked);
        stopButton?.GetComponent<Button>().onClick.RemoveListener(onStopButtonClicked);
        stopButton?.GetComponent<Button>().onClick.AddListener(onStopButtonClicked);
    }


    // 录音按钮点击事件  
    public void onRecordButtonClicked()
    {
        if (!CoreEngine.Get.voiceModule.isClick && !WordCheckerManager.isLookAnswer)
        {
            ExaminationCtrl.Instance.speakCallback = CallBack;
            CoreEngine.Get.voiceModule.recordButton = recordButton;
            CoreEngine.Get.voiceModule.stopButton = stopButton;

            // The reference text is answers[0], so answers must hold at least one entry.
            Chivox.SentText = topic.single.answers[0];
            ExamSoundCtrl.Instance?.gameObject.SetActive(true);
            CoreEngine.Get.voiceModule.onRecordButtonClicked(recordType, Chivox.SentText, null, -1f);
        }
    }

    // 停止按钮点击事件  
    public void onStopButtonClicked()
    {
        CoreEngine.Get.voiceModule.onStopButtonClicked();
    }

    //回放按钮点击事件
    public void OnReplayButtonClicked()
    {
        if (!CoreEngine.Get.voiceModule.isClick)
        {
            if (AudioController.Instance.isPlaying) //如果正在回放，点击无效
            {
                return;
            }
            CoreEngine.Get.voiceModule.replayButton = replayButton;
            CoreEngine.Get.voiceModule.OnReplayButtonClicked(replayClip);
        }
        else
        {
            //如果有回放按钮正在点击，则先重置 
            CoreEngine.Get.voiceModule.OnReplayStopButtonClicked();
            //再进行回显
            if (CoreEngine.Get.voiceModule.replayButton != replayButton)
            {
                OnReplayButtonClicked();
            }
        } 
    }


    #region 语音评测处理
    //创建一个回掉函数
    public override void CallBack()
    {
        base.CallBack();
        text.text = "";

        //将录音记录添加
        ExaminationCtrl.Instance.AddAudio(examinationChoiseProblemBase.indexText.text, Chivox.GetAudioClip());

        // Any grade above 0 counts as right: a grade of 0 gives false and a grade of 1 gives true.
        // userAnswers is replaced with a new list holding only the grade.
        topic.single.isDo = true;
        topic.single.isRight = (Chivox.WordGrade > 0);
        topic.single.userAnswers = new List<string>();
        topic.single.userAnswers.Add(Chivox.WordGrade.ToString());
    }

    #endregion

}
