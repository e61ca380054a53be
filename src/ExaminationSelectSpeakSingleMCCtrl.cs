/*
 * Shows one spoken-choice question. Its options appear as image or text toggles the user cannot
 * click, and the answer is picked by speaking one of them. Init fills the title, index, analysis
 * and replay controls, picks the option panel and copies each option's op string into vs.
 * onRecordButtonClicked registers CallBack with ExaminationCtrl and passes vs to the voice module
 * as a 10-second limited recording. CallBack stores the clip under the index text and, for a
 * WordGrade of at least 30, switches on the option at SentIdx. In look-answer mode, replay plays
 * the clip stored under that same index text.
 */
using static AILayer.AiEngine;
using System;
using System.Collections.Generic;
using TMPro; 
using UnityEngine;
using UnityEngine.UI;

public class ExaminationSelectSpeakSingleMCCtrl :ExaminationChoiseProblemBase
{
    /// <summary>
    /// Only one of the two option containers is active, chosen by optionsType in Init.
    /// </summary>
    public GameObject textOptionsObj;
    public GameObject imageOptionObj;
    public ExaminationListenButtonCtrl examinationListenButtonCtrl; //听录音

    public GameObject recordButton; //录音按钮
    public GameObject stopButton; //停止按钮
    public GameObject replayButton; //回放按钮
    public TextMeshProUGUI text;  //显示结果 
    /// <summary>
    /// Filled only in look-answer mode, from the recording that was saved under this question's
    /// index text.
    /// </summary>
    private AudioClip replayClip; //回放录音

    /// <summary>
    /// Title elements created by GetExamTitle when istype is false. They are destroyed at the start
    /// of the next Init that takes that branch.
    /// </summary>
    private List<GameObject> gameObjects;
    /// <summary>
    /// Set in Init from whichever option panel is activated. CallBack uses it to select the
    /// recognised option.
    /// </summary>
    private ExamSelectOptionsCtrl examSelectOptionsCtrl;

    //用于识别打印文本
    private List<string> vs;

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

    /// <summary>
    /// When istype is true the question is choise.questions[index]. When it is false the question
    /// is choise itself, and the option control receives -1 as its index.
    /// </summary>
    public override void Init(ExaminationChoiseProblemDate choise, int index, bool istype,ExaminationTopicBase pExaminationTopicBas)
    { 
        base.Init(choise, index, istype, pExaminationTopicBas); 
        choiseProblem = choise;
        // The answer, analysis, explanation and comment texts start hidden on every Init. Of
        // these, only the analysis is shown again, and only in look-answer mode.
        if (answerText != null)
        {
            answerText.gameObject.SetActive(false);
        }
        if (analyzesText != null)
        {
            analyzesText.gameObject.SetActive(false);
        }

        if(explainText != null)
        { 
            explainText.gameObject.SetActive(false);
        }

        if (commentText != null)
        {
            commentText.gameObject.SetActive(false);

        }
        if (titleImage != null)
        {
            titleImage.transform.parent.gameObject.SetActive(false);
            titleImage.gameObject.SetActive(false);
        }
        if (questionTextPro != null)
        {
            questionTextPro.text = "";
            questionTextPro.transform.parent.gameObject.SetActive(true);
            // Sub-question: the title is a single text. In word-mistake mode it is prefixed with
            // the labels in brackets, so labels "U3" gives "(U3)" before the title. Literal "\n"
            // sequences are then turned into real line breaks.
            if (istype)
            {
                //如果是错词复现模式
                if (ExaminationManagerBase.Instance.isWordMistake && pExaminationTopicBas.topic.labels != null && pExaminationTopicBas.topic.labels !="")
                { 
                    questionTextPro.text = "(" + pExaminationTopicBas.topic.labels + ")";
                }

                if (choise.questions[index].title != null && choise.questions[index].title.Count > 0)
                {
                    questionTextPro.gameObject.SetActive(true);
                    questionTextPro.text += Tools.GetExamTitle(choise.questions[index].title);
                    questionTextPro.text = questionTextPro.text.Replace("\\n", "\n");
                }
                else
                {
                    questionTextPro.gameObject.SetActive(false);
                }
            }
            else
            {
                // Whole-problem title: it is built as separate objects. This branch resets the
                // label text rather than keeping the single text.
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
                questionTextPro.gameObject.SetActive(false);

                if (choise.title != null && choise.title.Count > 0)
                {
                    GetExamTitle(choise.title, questionTextPro, titleImage, ref gameObjects, "");

                    //如果是错词复现模式
                    if (ExaminationManagerBase.Instance.isWordMistake && pExaminationTopicBas.topic.labels != null && pExaminationTopicBas.topic.labels !="")
                    {
                        // The label goes in front of the first text element only; the break stops
                        // at that element.
                        for (int i = 0; i < gameObjects.Count; i++)
                        {
                            if (gameObjects[i].GetComponent<TextMeshProUGUI>())
                            {
                                var text = gameObjects[i].GetComponent<TextMeshProUGUI>();
                                text.text = "(" + pExaminationTopicBas.topic.labels + ")" + text.text;
                                break;
                            }
                        }
                    }
                }
            }
        }

        // The index text has the form "id.", so id 7 gives "7.". The same string is the key used
        // to save and fetch this question's recording.
        if (istype)
        {
            indexText.text = choise.questions[index].id + ".";
        }
        else
        {
            indexText.text = choise.id + ".";
        }

        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            if (analyzesText != null)
            {
                analyzesText.gameObject.SetActive(true);
                analyzesText.text = Tools.GetExamTitle(choise.analysis);
            }

            // Answer review turns recording off by hiding the record button and the stop button's
            // parent.
            recordButton?.SetActive(false);
            stopButton?.transform.parent.gameObject.SetActive(false);  
            //获取音频 
            replayClip = ExaminationCtrl.Instance.GetAudioClip(indexText.text);  
            // The replay control appears only when a recording exists for this index text.
            replayButton?.transform.parent.gameObject.SetActive(replayClip != null);
            // The listener is removed before it is added, so an object that is
            // initialised again still fires the handler once per click.
            replayButton?.GetComponent<Button>().onClick.RemoveListener(OnReplayButtonClicked);
            replayButton?.GetComponent<Button>().onClick.AddListener(OnReplayButtonClicked);
        }

        if (choise != null)
        {
            if (istype)
            {
                 if (choise.questions[index].options != null && choise.questions[index].options.Count > 0)
                 {
                     
                    // "IMG" picks the image panel and "TXT" the text panel. For any other value
                    // both panels keep their current state and examSelectOptionsCtrl keeps its
                    // earlier value.
                    if (choise.questions[index].optionsType == "IMG")
                    {
                        imageOptionObj.SetActive(true);
                        textOptionsObj.SetActive(false);
                        examSelectOptionsCtrl = imageOptionObj.GetComponent<ExamSelectOptionsCtrl>();
                    }
                    else if (choise.questions[index].optionsType == "TXT")
                    {
                        imageOptionObj.SetActive(false);
                        textOptionsObj.SetActive(true);
                        examSelectOptionsCtrl = textOptionsObj.GetComponent<ExamSelectOptionsCtrl>();
                    }
                    // vs is rebuilt here so the next recording is checked against this question's
                    // options, in their listed order.
                    GetList(choise.questions[index].options);


                    examSelectOptionsCtrl.Init(choise, index); 
                    // 禁止用户手动点击Toggle  
                    examSelectOptionsCtrl.SetToggleInteractable(false);
                }
                 
            }
            else
            {
                if (choise.options != null && choise.options.Count >0)
                {
                    if (choise.optionsType == "IMG")
                    {
                        imageOptionObj.SetActive(true);
                        textOptionsObj.SetActive(false);
                        examSelectOptionsCtrl = imageOptionObj.GetComponent<ExamSelectOptionsCtrl>();
                    }
                    else if (choise.optionsType == "TXT")
                    {
                        imageOptionObj.SetActive(false);
                        textOptionsObj.SetActive(true);
                        examSelectOptionsCtrl = textOptionsObj.GetComponent<ExamSelectOptionsCtrl>();
                    }
                    GetList(choise.options);
                    // The index is -1 because the options belong to the problem itself, not to a
                    // sub-question.
                    examSelectOptionsCtrl.Init(choise, -1); 
                    // 禁止用户手动点击Toggle 
                    examSelectOptionsCtrl.SetToggleInteractable(false);
                }
            }
                    
        }

        // The listen button is optional. When present it always plays choise.listeningAudio, even
        // in the sub-question case.
        if (examinationListenButtonCtrl)
        {
            examinationListenButtonCtrl.Init(ExaminationManager.Get.GetAudioClipByID(choise.listeningAudio));
        } 

        recordButton?.GetComponent<Button>().onClick.AddListener(onRecordButtonClicked);
        stopButton?.GetComponent<Button>().onClick.AddListener(onStopButtonClicked);
    }

    // 录音按钮点击事件  
    public void onRecordButtonClicked()
    { 
        // A recording starts only when the voice module is idle and answer review is off.
        if (!CoreEngine.Get.voiceModule.isClick && !WordCheckerManager.isLookAnswer)
        {
            ExaminationCtrl.Instance.speakCallback = CallBack;
            CoreEngine.Get.voiceModule.recordButton = recordButton;
            CoreEngine.Get.voiceModule.stopButton = stopButton; 

            //设置10s倒计时
            float limitTime = 10f;
            ExamSoundCtrl.Instance?.gameObject.SetActive(true);
            // The option strings in vs serve as the candidates, with a 10-second limit. CallBack
            // is already registered, so the result comes back to this instance.
            CoreEngine.Get.voiceModule.onRecordButtonClicked(RecordType.LIMITED, vs, limitTime);
        }
    }

    // 停止按钮点击事件  
    public void onStopButtonClicked()
    {
        // Stopping is left entirely to the voice module, which received this stop button when
        // recording began.
        CoreEngine.Get.voiceModule.onStopButtonClicked();
    }

    //回放按钮点击事件
    public void OnReplayButtonClicked()
    {
        // When the module is idle and no audio is playing, this button is handed to the module and
        // the saved clip is played. When the module is busy, its current replay is stopped. If
        // that replay belonged to another button, this method runs again to start this one.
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
        // Runs after evaluation. The result text is cleared and the clip is saved under the index
        // text so look-answer mode can replay it.
        base.CallBack();
        text.text = "";

        //将录音记录添加
        ExaminationCtrl.Instance.AddAudio(indexText.text, Chivox.GetAudioClip());

        //语音评说完回掉函数里写逻辑
        if (Chivox.WordGrade < 30)
        {
            // A grade below 30 means no option was recognised. A grade of 29 shows this message,
            // while 30 selects an option.
            text.text = "未识别到所读选项";
        }
        else
        { 
            // The evaluation's SentIdx is used directly as the option position to switch on.
            examSelectOptionsCtrl.SetToggleValue(Chivox.SentIdx, true);
        } 
    }

    #endregion


    #region 数据处理

    //获取数据
    private void GetList(List<ExaminationOptionDate> options )
    {
        // Each call builds a new list holding the op value of every option, in order. Init calls
        // this only when the options list is not empty.
        vs = new List<string>();
        foreach (var item in options)
        {
            vs.Add(item.op);
        }
    } 

    #endregion
}
