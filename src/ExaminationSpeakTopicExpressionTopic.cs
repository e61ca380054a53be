/*
 * Shows a topic-expression speaking question. Init rebuilds the prompt from choise.single.title
 * and initialises the embedded question. In look-answer mode it enables replay, shows the stored
 * score and fills the analysis text from the expected answers. Recording uses the SQA type with
 * one reference text, which is the single answer or all answers joined by Tools.GetSent. CallBack
 * saves the clip under the embedded question's index text and writes the grade into userAnswers,
 * which a later look-answer Init shows as the score.
 */
using static AILayer.AiEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 话题表达
/// </summary>
public class ExaminationSpeakTopicExpressionTopic : ExaminationTopicBase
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
    /// Prompt elements created by GetExamTitle. The next Init destroys them first.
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
        GetExamTitle(choise.single.title, paragraphText, image, ref gameObjects);
        // The embedded question is initialised first, because its index text is the key for saving
        // and fetching the recording.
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

            // userAnswers[0] is the grade string saved by CallBack. A grade of 72 shows as
            // "口语得分:72".
            if (topic.single.isDo && topic.single.userAnswers != null)
            {
                text.text = "口语得分:" + topic.single.userAnswers[0];
            }


            // Each answer is split on '|' and its second part is appended, followed by a blank
            // line. For example, "k|Sample reply" adds "Sample reply\n\n". Every answer must
            // therefore contain at least one '|'.
            if (examinationChoiseProblemBase.analyzesText != null)
            {
                examinationChoiseProblemBase.analyzesText.gameObject.SetActive(true);
                examinationChoiseProblemBase.analyzesText.text = "";
                foreach (var item in topic.single.answers)
                {
                    examinationChoiseProblemBase.analyzesText.text += (item.Split('|')[1] + "\n\n");
                }
            }
        }
        StartCoroutine(Tools.UpdateLayout(examinationChoiseProblemBase.transform.parent.parent.GetComponent<RectTransform>())); 
        // Each listener is removed before it is added, so calling Init again does not stack
        // handlers.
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

            //判断 如果多个句子进行拼接
            Chivox.SentText = topic.single.answers[0]; 
            // With two or more answers, the reference text is built from all of them by
            // Tools.GetSent. With one answer, answers[0] is used as is.
            if(topic.single.answers.Count > 1)
            {
                Chivox.SentText = Tools.GetSent(topic.single.answers);
            }
            ExamSoundCtrl.Instance?.gameObject.SetActive(true);
            // SQA recording takes no candidate list and passes -1 as the time limit.
            CoreEngine.Get.voiceModule.onRecordButtonClicked(RecordType.SQA, Chivox.SentText, null, -1f);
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
        Debug.Log("按下");
        // This method follows the same replay rules as the other speaking questions: play when
        // idle, or stop the active replay and restart for this button if it belonged to another.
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

        // Any grade above 0 marks the answer right. userAnswers is replaced by a new list holding
        // only the grade as text.
        topic.single.isDo = true;
        topic.single.isRight = (Chivox.WordGrade > 0);
        topic.single.userAnswers = new List<string>();
        topic.single.userAnswers.Add(Chivox.WordGrade.ToString());
    }

    #endregion
}
