/*
 * Base class for exam question-type views that ties ExamNormalManager's current topic, problem and
 * sub-question to a problem controller. Init reads the current indices and uses isBigProblem to
 * decide whether the question is shown whole or per sub-question. It then sets the heading,
 * initialises problemCtrl to match, and starts audio questions automatically when neither
 * isLookAnswer nor exercise mode is set. With isLookAnswer set, OnEnable calls RefreshScene, which
 * reloads the same data and, for questions shown per sub-question, refreshes the controller.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



/// <summary>
/// 真题题型脚本基类
/// </summary>
public class ExamTitleTypeBase : MonoBehaviour
{
    public TextMeshProUGUI describeText;
    public RectTransform contentRect;

    //听力标识
    public bool isListening;
    //音频英语标识
    public bool isSpoken;
    //测试者数据
    public TopicsDate topic;
    public ProblemType problem;
    public ChoiseProblem choiseProblem;
    public ExamProblemBase problemCtrl;
    public int choiseProblemIndex;
    public int problemIndex;
    public int topicIndex;
    //音频播放标识
    public bool isDo;

    protected Dictionary<string, AudioClip> audioDics = new Dictionary<string, AudioClip>();

    // Start is called before the first frame update
    protected virtual void Start()
    {

    }

    // Update is called once per frame
    protected virtual void Update()
    {

    }

    protected virtual void OnEnable()
    {
        if (ExamManagerBase.Instance.isLookAnswer)
        {
            RefreshScene();
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void Init()
    {
        LoadNormalExamProblem();
        SetTitleText();
        if (!ExamNormalManager.Get.isBigProblem)
        {
            // LoadNormalExamProblem has just set isBigProblem. False passes the current
            // sub-question and its index; true passes the whole problem.
            problemCtrl.Init(ExamNormalManager.Get.GetProblemData(), ExamNormalManager.Get.GetChoiseProblem(), ExamNormalManager.Get.GetChoiseProblemIndex());
        }
        else
        {
            problemCtrl.Init(ExamNormalManager.Get.GetProblemData());
        }
        if (!ExamManagerBase.Instance.isLookAnswer)
        {
            if (!ExamManagerBase.Instance.isExerciseModel)
            {
                //是听力类考试，开始自动播放
                if (isListening || isSpoken || problemCtrl.listenButtonCtrl.IsHaveAudio())
                {
                    // isDo limits auto-play to once per instance, and nothing here resets it.
                    // After playback starts, next and last are locked, since true means disabled
                    // in SetButtonStage.
                    if (!isDo)
                    {
                        problemCtrl.AutoStart(problem);
                        isDo = true;
                        //如果音频有下一题按钮、上一题按钮，禁用题
                        ExamSceneButtonCtrl.Instance.SetButtonStage("next", true);
                        ExamSceneButtonCtrl.Instance.SetButtonStage("last", true);
                    }
                }
            }
        }
        else
        {
            if (isListening || isSpoken)
            {
                ExamSoundCtrl.Instance.Init(true);
            }
        }
    }


    /// <summary>
    /// 加载正常模式题
    /// </summary>
    public virtual void LoadNormalExamProblem()
    {
        topic = ExamNormalManager.Get.GetTopicData();
        problem = ExamNormalManager.Get.GetProblemData();
        choiseProblem = ExamNormalManager.Get.GetChoiseProblem();
        choiseProblemIndex = ExamNormalManager.Get.GetChoiseProblemIndex();
        problemIndex = ExamNormalManager.Get.GetProblemIndex();
        topicIndex =  ExamNormalManager.Get.GetTopicIndex();
        isListening = false;
        isSpoken = false;
        //大题分发
        if (topic.title_type.ToLower() == "listening" || topic.title_type == "听力" || problemCtrl.listenButtonCtrl.IsHaveAudio())
        {
            //听力题
            isListening = true;
            // A listening topic is "listening" in any case, "听力", or any topic whose
            // listenButtonCtrl already holds a clip. If classify_type is 1 it is shown per
            // sub-question; any other value shows it whole.
            if(problem.classify_type == 1)
            {
                ExamNormalManager.Get.isBigProblem = false;
            }
            else
            {
                ExamNormalManager.Get.isBigProblem = true;
            }
            // Moves the sound panel to the end of its siblings so it draws on top.
            ExamSoundCtrl.Instance.transform.SetAsLastSibling();
        }
        else
        {
            // Non-listening topics default to whole problems, except spoken ones, which are shown
            // per sub-question.
            ExamNormalManager.Get.isBigProblem = true;
            if (topic.title_type.ToLower() == "spoken" || topic.title_type == "口语")
            {
                //口语题
                isSpoken = true;
                ExamNormalManager.Get.isBigProblem = false;
                ExamSoundCtrl.Instance.transform.SetAsLastSibling();
            }
        }

        // These checks run last, so they override the choice above. Type WS5 is split into
        // sub-questions when Constants.Exam_new_ST is set, and WS7 is always split.
        if (Constants.Exam_new_ST)
        {
            if(ExamNormalManager.Get.GetProblemData().title_typeid == "WS5")
            {
                ExamNormalManager.Get.isBigProblem = false;
            }
        }

        //新口头表达
        if(ExamNormalManager.Get.GetProblemData().title_typeid == "WS7")
        {
                ExamNormalManager.Get.isBigProblem = false;
        }
    }

    /// <summary>
    /// 特殊题型准备录制
    /// </summary>
    /// <param name="action"></param>
    public virtual void ReadyRecord(Action<float> action = null)
    {

    }


    public virtual void SetTitleText()
    {
        describeText.gameObject.SetActive(false);
        if (topic != null)
        {
            switch (topic.title_type)
            {
                default:
                    break;
            }
        }
        // The heading shows the problem's own title_type and stays hidden when that is null.
        if (problem != null && problem.title_type != null)
        {
            describeText.gameObject.SetActive(true);
            describeText.text = problem.title_type;
        }
    }

    /// <summary>
    /// 刷新场景
    /// </summary>
    public virtual void RefreshScene()
    {
        LoadNormalExamProblem();
        //小题在此处加载
        if (!ExamNormalManager.Get.isBigProblem)
        {
            // Questions shown whole are not refreshed here. The layout step targets contentRect's
            // parent.
            problemCtrl.RefreshScene();
            StartCoroutine(Tools.UpdateLayout(contentRect.parent.GetComponent<RectTransform>()));
        }
    }

    /// <summary>
    /// 回调
    /// </summary>
    public virtual void CallBack()
    {

    }
}
