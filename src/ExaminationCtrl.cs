/*
 * Runs one exam paper scene from start to submission and then a review mode. Start numbers every
 * question, resets the panels, starts a countdown (or a count-up for cloze tests), builds a prefab
 * per supported topic and sets up the catalogue and task score records. Update ticks the timer and
 * submits by itself when a countdown runs out. Submission picks a scoring and upload path by mode
 * and then switches to review mode; an upload success rebuilds the scene for review, and a failure
 * offers a retry of the whole submission. Most click handlers do nothing while the voice module is
 * clicked and still calculating.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 单个任务的试卷控制器
/// </summary>
public class ExaminationCtrl : MonoBehaviour
{
    /// <summary>
    /// 普通文字
    /// </summary>
    public Text tipText;
    /// <summary>
    /// 时间文本
    /// </summary>
    public TextMeshProUGUI timeText;
    /// <summary>
    /// 标题文本
    /// </summary>
    public TextMeshProUGUI titleText;
    /// <summary>
    /// 提示框控制器
    /// </summary>
    public ExamPanelTipCtrl tipCtrl;
    /// <summary>
    /// 上传数据控制器
    /// </summary>
    public ExamUploadDataCtrl uploadDataCtrl;
    /// <summary>
    /// 答案解析面板控制器
    /// </summary>
    public ExamAnswerPanelCtrl answerPanelCtrl;

    /// <summary>
    /// 错字挑错结算面板
    /// </summary>
    public ExaminationWordScoreCtrl wordScoreCtrl;

    /// <summary>
    /// 基础书结算面板
    /// </summary>
    public ExaminationBasicBookScoreCtrl basicBookScoreCtrl;

    /// <summary>
    /// 是否保存练习
    /// </summary>
    public bool isSaveExercisePaper;
    /// <summary>
    /// Parent under which the question prefabs are instantiated; its own parent's RectTransform is
    /// relaid out when the scene is rebuilt.
    /// </summary>
    public Transform problem;

    /// <summary>
    /// Seconds left in a normal exam, but seconds elapsed in a cloze test, where it counts up from
    /// 0.01.
    /// </summary>
    protected float allTime;

    public ExaminationData examinationData;
    public ExaminationScoreData saveExamScoreData;

    /// <summary>
    /// Hidden on back and on submit so an enlarged image never stays over the results.
    /// </summary>
    public ExaminationImagePanel imagePanel;
    public GameObject catalogueObj1;
    public GameObject catalogueObj2;

    public RectTransform catalogueIn;
    public RectTransform catalogueOut;
    public RectTransform selectTypeIn;
    public RectTransform selectTypeOut;
    public Transform     selectType;
    public Transform examSoundImage;

    private static ExaminationCtrl instance;

    /// <summary>
    /// 单例
    /// </summary>
    public static ExaminationCtrl Instance
    {
        get { return instance; }
        set { instance = value; }
    }

    /// <summary>
    /// Subscribers get the id, link and position that onTextClicked forwards.
    /// </summary>
    public Action<string, string, Vector3> textClickedAction;

    /// <summary>
    /// 播放完一题音频进入成绩页
    /// </summary>
    public Action speakCallback;

    private void Awake()
    {

        // Engine callbacks go to Callback from Awake onward; OnBackButtonClicked clears this
        // before the scene is left.
        CoreEngine.Get.action = Callback;
    }

    public void Start()
    {
        // Question ids must be assigned before anything reads them, and this also sets the total
        // question count on the manager.
        InitID(); //初始化Id
        // The audio dictionary is only created here, so AddAudio or GetAudioClip called before
        // Start would throw a NullReferenceException.
        audioDics = new Dictionary<string, AudioClip>();
        tipCtrl.gameObject.SetActive(false);
        uploadDataCtrl.gameObject.SetActive(false);
        ExamInfoCtrl.Instance.gameObject.SetActive(true);
        ExamInfoCtrl.Instance.transform.SetAsLastSibling();
        // In review mode there is no timer: the timer UI is hidden and the info panel shows
        // dashes.
        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            timeText.transform.parent.gameObject.SetActive(false);
            timeText.gameObject.SetActive(false);
            ExamInfoCtrl.Instance.SetTime(("------"));
            ExaminationManager.Get.InitLookAnswerData();
        }
        else
        {
            ExamInfoCtrl.Instance.SetTime("00:00:00");
        }
        isSaveExercisePaper = true;
        answerPanelCtrl.gameObject.SetActive(false);
        // FinishExam sets the time scale to 0, so it is put back to 1 whenever the scene starts.
        Time.timeScale = 1;
        // The singleton is set in Start, not Awake, so Instance does not point to this object
        // until Start has run.
        instance = this;
        ExamSceneButtonCtrl.Instance.Init();
        titleText.text = ExaminationManager.Get.GetExamNormalData().tpName;
        allTime = ExaminationManager.Get.GetExamNormalData().esTime;

        // A cloze test starts at 0.01 rather than 0 so that Update's allTime > 0 branch runs and
        // counts up; the paper's esTime is shown only as a reference time.
        if (ExaminationManagerBase.Instance.isClozeTest)
        {
            allTime = 0.01f;
            var esTime = ExaminationManager.Get.GetExamNormalData().esTime;
            var readTimeSecond = esTime % 60;
            var readTimeMinute = esTime / 60;
            ExamInfoCtrl.Instance.SetClozeText("参考用时", readTimeMinute.ToString("00") + ":" + readTimeSecond.ToString("00"));

            ExamInfoCtrl.Instance.SetClozeTime("");
            if (ExaminationManagerBase.Instance.isLookAnswer)
            {
                ExamInfoCtrl.Instance.SetClozeTime(ExaminationManager.Get.GetExamNormalData().self_time);
            }
        }

        examinationData = ExaminationManager.Get.GetExamNormalData();
        InitExamProblemScene();
        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExaminationManager.Get.GetExamNormalData());
        //添加试卷构建数据
        CatalogueCtrl.Instance.gameObject.SetActive(true);

        ExaminationManager.Get.isWriting = false; //默认是点正常的试卷模式
        // Outside task mode a task score record is initialized here for basic book, cloze or
        // normal papers; submission later writes the score and spend time into Data.taskScoreObj.
        if (!Director.isTask)
        {
            if (Director.inBasicBook)
            {
                Data.InitTaskScoreData(2, UnitType.EXAM);
            }
            else if (Director.inColoz)
            {
                Data.InitTaskClozeScoreData();
            }
            else
            {
                Data.InitTaskExaminationScoreData(ExaminationManager.Get.GetExamNormalData().tpName,
                    ExaminationManager.Get.GetExamNormalData().paperID);
            }
        }
    }

    /// <summary>
    /// Loads the paper JSON from the TPTESTPAPER text asset in Resources and passes it to the
    /// manager for parsing.
    /// </summary>
    public void LoadExamPaper()
    {
        TextAsset exam = Resources.Load<TextAsset>("TPTESTPAPER") as TextAsset;
        string examjson = exam.ToString();
        ExaminationManagerBase.Instance.LoadNormalExamPaper(examjson);
    }

    /// <summary>
    /// 初始化ID
    /// </summary>
    void InitID()
    {
        // Ids are 1-based and run across all papers in order. A type 0 topic takes one id for its
        // single question, and any other type takes one id per sub-question. For example, a single
        // topic followed by a complex topic with three questions gives ids 1, 2, 3, 4; id ends at
        // 5, so the count is 4.
        int id = 1;
        for (int i = 0; i < ExaminationManager.Get.GetExamNormalData().tp.Count; i++)
        {
            for (int j = 0; j < ExaminationManager.Get.GetExamNormalData().tp[i].topic.Count; j++)
            {
                if (ExaminationManager.Get.GetExamNormalData().tp[i].topic[j].type == 0)
                {
                    ExaminationManager.Get.GetExamNormalData().tp[i].topic[j].single.id = id;
                    id++;
                }
                else
                {
                    for (int k = 0; k < ExaminationManager.Get.GetExamNormalData().tp[i].topic[j].complex.questions.Count;
                        k++)
                    {
                        ExaminationManager.Get.GetExamNormalData().tp[i].topic[j].complex.questions[k].id = id;
                        id++;
                    }
                }
            }
        }

        ExaminationManager.Get.allChoiseProblemCount = id-1;
    }


    public void Update()
    {
        // Nothing ticks in review mode, so the last shown time stays on screen.
        if (!ExaminationManagerBase.Instance.isLookAnswer)
        {
            // Time.deltaTime is scaled, so once FinishExam sets the time scale to 0 the clock
            // stops moving.
            if (allTime > 0)
            {
                if (ExaminationManagerBase.Instance.isClozeTest)
                {
                    allTime += Time.deltaTime;
                }
                else
                {
                    allTime -= Time.deltaTime;
                }
                // The cast comes before the modulo. For example, 125.7 seconds becomes 125, which
                // gives minute 2 and second 5, shown as "02:05".
                int second = (int) allTime % 60;
                int minute = (int) allTime / 60;
                timeText.text = minute.ToString("00") + ":" + second.ToString("00");
            }
            else
            {
                // Only a countdown can reach zero; a cloze clock starts positive and only grows.
                if (!ExaminationManagerBase.Instance.isClozeTest)
                {
                    OnSubmitButtonClicked();
                    return;
                }
            }

            if (ExaminationManagerBase.Instance.isClozeTest)
            {
                // Cloze time is green while elapsed seconds are within the reference esTime and
                // red once past it. For example, esTime 120 with 130 elapsed shows red.
                if (allTime <= ExaminationManager.Get.GetExamNormalData().esTime)
                {
                    timeText.text = "<color=green>" + timeText.text + "</color>";
                }
                else
                {
                    timeText.text = "<color=red>" + timeText.text + "</color>";
                }
            }


            ExamInfoCtrl.Instance.SetTime(timeText.text);
        }
    }

    public void OnBackButtonClicked()
    {
        // A click is ignored while the voice module is clicked and still calculating.
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            return;
        }

        if (imagePanel.gameObject.activeSelf)
        {
            imagePanel.gameObject.SetActive(false);
        }

        // Mode flags and paper data are cleared so the next exam opened from the main scene starts
        // from fresh state.
        ExaminationManagerBase.Instance.isBasicBook = false;
        ExaminationManagerBase.Instance.isClozeTest = false;
        ExaminationManager.Get.examinationPaperData = null;
        ExaminationManager.Get.examinationRecordData = null;
        ExaminationManager.Get.basicBookEmphasisData = null;
        Time.timeScale = 1;
        ValsaNiaInit();
        //听说隔离 释放监听
        CoreEngine.Get.action = null;
        SceneManager.LoadScene("AppMain");
    }

    void ValsaNiaInit()
    {
        // Clearing this flag drops the pending new-course paper state when the learner backs out.
        if (Constants.Exam_new_ST) // 新授课试卷必须做一遍才能进入后续页面，此时点返回回到上一页面，需要对本次试卷数据初始化
        {
            Constants.Exam_new_ST = false;
        }
    }

    public void OnCatalogueButtonClicked()
    {
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            return;
        }

        // The catalogue is rebuilt before it is toggled so that it reflects current answers when
        // shown.
        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExaminationManager.Get.GetExamNormalData());
        CatalogueCtrl.Instance.gameObject.SetActive(!CatalogueCtrl.Instance.gameObject.activeSelf);
    }

    public void OnNextButtonClicked()
    {
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            return;
        }

        // The manager moves the current question and refreshes the shown content; the catalogue is
        // then rebuilt and the info panel kept on top.
        ExaminationManager.Get.NextChoiseProblem();
        ExaminationManager.Get.SetCurrentContant();
        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExaminationManager.Get.GetExamNormalData());
        ExamInfoCtrl.Instance.transform.SetAsLastSibling();
    }

    public void OnLastButtonClicked()
    {
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            return;
        }

        // Mirrors OnNextButtonClicked, stepping back one question instead.
        ExaminationManager.Get.LastChoiseProblem();
        ExaminationManager.Get.SetCurrentContant();
        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExaminationManager.Get.GetExamNormalData());
        ExamInfoCtrl.Instance.transform.SetAsLastSibling();
    }

    public void OnAnswerButtonClicked()
    {
        answerPanelCtrl.gameObject.SetActive(true);
    }

    /// <summary>
    /// 总提交试题，上传成绩
    /// </summary>
    public void OnSubmitButtonClicked()
    {
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            return;
        }
        // Question audio and sound images are stopped first; both instances may be absent, hence
        // the null-conditional calls.
        ExamSoundCtrl.Instance?.StopPlayImage();
        AudioController.Instance?.Stop();
        if (imagePanel.gameObject.activeSelf)
        {
            imagePanel.gameObject.SetActive(false);
        }

        // A word-mistake paper uploads nothing here and only shows its score panel. Listeners are
        // removed before one is added so that repeated submits do not stack handlers on the
        // look-score button.
        if (ExaminationManagerBase.Instance.isWordMistake)
        {
            // 显示错字挑错面板
            wordScoreCtrl.transform.SetAsLastSibling();
            wordScoreCtrl.gameObject.SetActive(true);
            wordScoreCtrl.lookScoreButton.onClick.RemoveAllListeners();
            wordScoreCtrl.lookScoreButton.onClick.AddListener((() => { OnLookScoreButtonClicked(); }));
        }
        else if (ExaminationManagerBase.Instance.isBasicBook)
        {
            // A basic book paper always computes its score first. Without emphasis data it uploads
            // the percentage; for example 7 right of 9 gives 77.78, which rounds to 78.
            FinishExam(true);
            if (ExaminationManager.Get.basicBookEmphasisData == null)
            {
                uploadDataCtrl.transform.SetAsLastSibling();
                uploadDataCtrl.SetUploadState(0);

                ExaminationScoreData exam = ExaminationManager.Get.saveExamScoreData;

                StartCoroutine(
                    WebTools.SaveBasicBookExamScore(
                        3,
                        (float)Math.Round(exam.rightNum / (float)exam.allNum * 100.0f, 0),
                        ExaminationManager.Get.saveExamScoreData.spendTime,
                        ExaminationManager.Get.saveExamScoreData.details,
                        () => { SaveAction(); }, () => { SaveErrAction(); }));
            }
            else
            {
                // 显示基础书结算面板
                basicBookScoreCtrl.transform.SetAsLastSibling();
                basicBookScoreCtrl.gameObject.SetActive(true);
                basicBookScoreCtrl.lookScoreButton.onClick.RemoveAllListeners();
                basicBookScoreCtrl.lookScoreButton.onClick.AddListener((() => { OnLookScoreButtonClicked(); }));
            }
        }
        else if (ExaminationManagerBase.Instance.isClozeTest)
        {
            // A cloze test sends the whole elapsed seconds (truncated), the self score and the
            // first topic's id. A single bool callback decides between the success and failure
            // handlers.
            string detai = ExaminationManager.Get.CalculateClozeScore();
            uploadDataCtrl.transform.SetAsLastSibling();
            uploadDataCtrl.SetUploadState(0);
            StartCoroutine(WebTools.SaveClozeTitleScore((int)allTime,
                (int) ExaminationManager.Get.GetExamNormalData().self_score,
                ExaminationManager.Get.GetExamNormalData().tp[0].topic[0].topicID, detai,
                (b) =>
                {
                    if (b)
                    {
                        SaveAction();
                    }
                    else
                    {
                        SaveErrAction();
                    }
                }));
            if (Director.inColoz)
            {
                Data.taskScoreObj.score = (int) ExaminationManager.Get.GetExamNormalData().self_score;
                // Spend time is taken from the task record's prc_date to now. For example, 3
                // minutes 20 seconds gives 200.
                TimeSpan spend = DateTime.Now - Tools.GetDateTime(Data.taskScoreObj.prc_date.ToString());
                Data.taskScoreObj.spend_time = spend.Minutes * 60 + spend.Seconds;
                StartCoroutine(WebTools.SaveTaskData());
            }
        }
        else
        {
            // Upload state 0 is shown before any coroutine starts; SaveAction later moves it to
            // state 2 and SaveErrAction to state 1.
            uploadDataCtrl.transform.SetAsLastSibling();
            uploadDataCtrl.SetUploadState(0);
            // Subject exams use subject scoring (isSub true) and their own upload call.
            if (Director.isSubject && Data.isSubjectExamination)
            {
                FinishExam(true, true);
                StartCoroutine(WebTools.SaveSubjectExaminationScore(ExaminationManager.Get.saveExamScoreData,
                    () => { SaveAction(); },
                    () => { SaveErrAction(); }));
            }
            else if (Director.isNewTask)
            {
                // A new task with a newTaskScoreObj is scored and saved as a unit test, otherwise
                // as a plain new-task exam. Both clear Data.taskCourseList on success.
                if (Data.newTaskScoreObj != null)
                {
                    FinishNewTaskExam(true);
                    StartCoroutine(WebTools.SetNewTaskUnitExaminationScore(ExaminationManager.Get.saveExamScoreData,
                        () =>
                        {
                            Data.taskCourseList = null;
                            SaveAction();
                        },
                        () => { SaveErrAction(); }));
                }
                else
                {
                    FinishNewTaskExam(false);
                    StartCoroutine(WebTools.SaveNewTaskExaminationScore(ExaminationManager.Get.saveExamScoreData,
                        () =>
                        {
                            Data.taskCourseList = null;
                            SaveAction();
                        },
                        () => { SaveErrAction(); }));
                }
                
            }
            else
            {
                FinishExam(true);
                StartCoroutine(WebTools.SaveExaminationScore(ExaminationManager.Get.saveExamScoreData,
                    () => { SaveAction(); },
                    () => { SaveErrAction(); }));
            }

            // The task record is only updated for papers that are neither subject exams nor new
            // tasks.
            if (!Director.isSubject && !Director.isNewTask)
            {
                Data.taskScoreObj.score = (int) ExaminationManager.Get.GetExamNormalData().self_score;
                TimeSpan spend = DateTime.Now - Tools.GetDateTime(Data.taskScoreObj.prc_date.ToString());
                Data.taskScoreObj.spend_time = spend.Minutes * 60 + spend.Seconds;
                StartCoroutine(WebTools.SaveTaskData());
            }
        }


        // Every submission ends in review mode. A normal exam shows the time used, and a cloze
        // test shows its accuracy in place of a time.
        if (!ExaminationManagerBase.Instance.isClozeTest)
        {
            SetEndTime();
        }
        else
        {
            SetClozeEndTime();
        }
    }

    /// <summary>
    /// 点击查看成绩
    /// </summary>
    private void OnLookScoreButtonClicked()
    {
        // The voice module is moved under the scene Canvas as its first child, so it draws behind
        // the rebuilt question objects.
        CoreEngine.Get.voiceModule.transform.SetParent(GameObject.Find("Canvas").transform);
        CoreEngine.Get.voiceModule.transform.SetAsFirstSibling();
        // Rebuilds the questions after submission, when isLookAnswer is already true, so the
        // review catalogue object is shown.
        InitExamProblemScene();
        ExamSceneButtonCtrl.Instance.Init();
        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExaminationManager.Get.GetExamNormalData());
        wordScoreCtrl.gameObject.SetActive(false);
        basicBookScoreCtrl.gameObject.SetActive(false);
        ExamSceneButtonCtrl.Instance.SetButtonStage("submit", false);
        ExamSceneButtonCtrl.Instance.SetButtonStage("answer", false);
        timeText.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// 进入解析模式；
    /// 整题计时，查看成绩，套题正确率，查看解析
    /// </summary>
    void SetEndTime()
    {
        ExaminationManagerBase.Instance.isLookAnswer = true;
        Time.timeScale = 1;
        //答题时间
        var readTime = (int) (ExaminationManager.Get.GetExamNormalData().esTime - allTime);
        var readTimeSecond = readTime % 60;
        var readTimeMinute = readTime / 60;
        ExamInfoCtrl.Instance.SetEndTime(readTimeMinute.ToString("00") + ":" + readTimeSecond.ToString("00"));

        ExamSceneButtonCtrl.Instance.SetButtonStage("submit", false);
        ExamSceneButtonCtrl.Instance.submitButtonObj.SetActive(false);
    }

    void SetClozeEndTime()
    {
        // Review mode also stops Update from touching the timer text.
        ExaminationManagerBase.Instance.isLookAnswer = true;
        Time.timeScale = 1;
        //正确率
        ExamInfoCtrl.Instance.SetClozeText("正确率",
            ExaminationManager.Get.GetExamNormalData().self_score + "%");

        ExamSceneButtonCtrl.Instance.SetButtonStage("submit", false);

        ExamSceneButtonCtrl.Instance.submitButtonObj.SetActive(false);
    }

    void SaveAction()
    {
        // Upload state 2 gets a callback that rebuilds the scene for review with submit, answer
        // and timer hidden, the same steps as OnLookScoreButtonClicked.
        uploadDataCtrl.SetUploadState(2, null, () =>
        {
            CoreEngine.Get.voiceModule.transform.SetParent(GameObject.Find("Canvas").transform);
            CoreEngine.Get.voiceModule.transform.SetAsFirstSibling();
            uploadDataCtrl.gameObject.SetActive(false);
            InitExamProblemScene();
            ExamSceneButtonCtrl.Instance.Init();
            CatalogueCtrl.Instance.InitNormalExamCatalogue(ExaminationManager.Get.GetExamNormalData());
            ExamSceneButtonCtrl.Instance.SetButtonStage("submit", false);
            ExamSceneButtonCtrl.Instance.SetButtonStage("answer", false);
            timeText.transform.parent.gameObject.SetActive(false);
        });
    }

    void SaveErrAction()
    {
        // The retry passed with state 1 reruns the whole submission, including score calculation,
        // not just the upload.
        uploadDataCtrl.SetUploadState(1, OnSubmitButtonClicked);
    }

    public void OnCatalogueChoiseProblemButtonClicked(int topicIndex, int problemIndex, int choiseProblemIndex, int allTopicNum=0)
    {
        //选项没加载完 暂时不可点
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            Debug.Log("不可点击");
            return;
        }
        // Jumping is also blocked while question audio is playing.
        if (AudioController.Instance != null && AudioController.Instance.isPlaying)
        {
            return;
        }
        try
        {
            // The first index selects the paper's list and the second the entry within it, which
            // holds the position in problemObjList. A wrong index throws, is caught here and is
            // only logged.
            ScrollViewNevigation.Get.Nevigate(
                ExaminationManager.Get.problemObjList[topicNumList[topicIndex][problemIndex]].GetComponent<RectTransform>());
        }
        catch (Exception)
        {
            Debug.Log("[Error:]" + topicIndex + " " + problemIndex);
        }
        //设置界面显示
        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExaminationManager.Get.GetExamNormalData());
    }

    /// <summary>
    /// 初始化试卷上的小题
    /// </summary>
    public void InitExamProblemScene()
    {
        GameObject obj = null;
        //初始化试题对象列表
        if (null == ExaminationManager.Get.problemObjList)
        {
            ExaminationManager.Get.problemObjList = new List<GameObject>();
        }
        //清除原有的试题对象
        for (int i = 0; i < ExaminationManager.Get.problemObjList.Count; i++)
        {
            Destroy(ExaminationManager.Get.problemObjList[i]);
        }
        ExaminationManager.Get.problemObjList.Clear();
        StartCoroutine(Tools.UpdateLayout(problem.transform.parent.GetComponent<RectTransform>()));
        int paperIndex = 0, problemIndex = 0;

        problemIndex = 0;
        topicNumList = new List<List<int>>();
        foreach (ExaminationPaperDate paper in ExaminationManager.Get.GetExamNormalData().tp)
        {
            // topicIndex counts every topic in the paper, including skipped ones. problemIndex
            // counts only instantiated objects, so it equals the object's position in
            // problemObjList.
            int topicIndex = 0;
            topicNumList.Add(new List<int>());
            foreach (ExaminationTopicDate topic in paper.topic)
            {
                // Topics whose typeid is not in typeidList get no object. For example, if paper 0
                // has topics supported, unsupported, supported, the objects get topicIndex 0 and 2
                // and topicNumList[0] is [0, 1].
                if (typeidList.Contains(topic.typeid))
                {
                    // The prefab is loaded by appending the typeid to the type prefab path.
                    obj = GameObject.Instantiate(Resources.Load<GameObject>(Constants.ExaminationTypePrefabPath + topic.typeid), problem);
                    ExaminationTopicBase examintion = obj.GetComponent<ExaminationTopicBase>();
                    examintion.paperIndex = paperIndex;
                    examintion.topicIndex = topicIndex;
                    topicNumList[paperIndex].Add(problemIndex);
                    obj.SetActive(true);
                    // Indexes are set and the object is activated before Init receives the topic
                    // data.
                    examintion.Init(topic);
                    ExaminationManager.Get.problemObjList.Add(obj);
                    StartCoroutine(Tools.UpdateLayout(problem.GetComponent<RectTransform>()));
                    problemIndex++;
                }
                topicIndex++;
            }
            paperIndex++;
        }
        
        StartCoroutine(Tools.UpdateLayout(problem.GetComponent<RectTransform>()));
        //将目录按钮放到最顶层
        CatalogueCtrl.Instance.transform.parent.SetAsLastSibling();
        //将试卷信息显示在最顶层
        ExamInfoCtrl.Instance.transform.SetAsLastSibling();
        // catalogueObj1 is shown while answering and catalogueObj2 in review mode.
        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            catalogueObj1.SetActive(false);
            catalogueObj2.SetActive(true);
        }
        else
        {
            catalogueObj1.SetActive(true);
            catalogueObj2.SetActive(false);
        }
    }

    /// <summary>
    /// 结束考试
    /// </summary>
    protected void FinishExam(bool isSaveScore,bool isSub = false)
    {
        // A time scale of 0 freezes the countdown in Update at the moment of submission.
        Time.timeScale = 0;
        if (isSub)
        {
            ExaminationManager.Get.CalculateSubjectScore(isSaveScore);
        }
        else
        {
            ExaminationManager.Get.CalculateScore(isSaveScore);
        }
        //保存成绩
        saveExamScoreData = ExaminationManager.Get.saveExamScoreData;
        ExaminationManager.Get.saveExamScoreData.spendTime = (int) (ExaminationManager.Get.GetExamNormalData().esTime - allTime);
        Debug.Log("<color=green>剩余时间: "+ allTime + "</color>");
        Debug.Log("<color=green>剩余时间: 总时长： " + ExaminationManager.Get.GetExamNormalData().esTime + "</color>");
        Debug.Log("<color=green>剩余时间: 使用时长: " + ExaminationManager.Get.saveExamScoreData.spendTime + "</color>");
    }
    
    //新任务单元测试完成返回结果
    protected void FinishNewTaskExam(bool isUnit)
    {
        // Same steps as FinishExam, using new-task scoring; isUnit chooses unit-test scoring.
        Time.timeScale = 0;
        if (isUnit)
        {
            ExaminationManager.Get.CalculateNawTaskUnitScore();
        }
        else
        {
            ExaminationManager.Get.CalculateNawTaskScore();
        }
        //保存成绩
        saveExamScoreData = ExaminationManager.Get.saveExamScoreData;
        ExaminationManager.Get.saveExamScoreData.spendTime = (int) (ExaminationManager.Get.GetExamNormalData().esTime - allTime);
        Debug.Log("<color=green>剩余时间: "+ allTime + "</color>");
        Debug.Log("<color=green>剩余时间: 总时长： " + ExaminationManager.Get.GetExamNormalData().esTime + "</color>");
        Debug.Log("<color=green>剩余时间: 使用时长: " + ExaminationManager.Get.saveExamScoreData.spendTime + "</color>");
    }

    /// <summary>
    /// 设置提示文字
    /// </summary>
    public void SetTipText(string content, bool isActive)
    {
        // The text is set even when it is being hidden.
        tipText.text = content;
        tipText.gameObject.SetActive(isActive);
    }

    public void onTextClicked(string pId, string pLink, Vector3 pVector3)
    {
        // Does nothing when nobody has subscribed.
        textClickedAction?.Invoke(pId, pLink, pVector3);
    }

    public void OnCatalogueOutButtonClicked()
    {
        // 目录滑出动画
        // 隐藏目录区域
        Sequence se = DOTween.Sequence();
        // Append starts the catalogue move, and each Join runs alongside it, so all three slide
        // out together over one second.
        se.Append(CatalogueCtrl.Instance.transform.parent.DOLocalMoveX(catalogueOut.localPosition.x, 1));
        se.Join(selectType.DOLocalMoveX(selectTypeOut.localPosition.x, 1));
        // The sound image reuses the select-type target positions.
        se.Join(examSoundImage.DOLocalMoveX(selectTypeOut.localPosition.x, 1));
        se.Play().OnComplete(() =>
        {
            // 显示箭头按钮
            CatalogueCtrl.Instance.transform.parent.Find("CatalogInButton").gameObject.SetActive(true);
        });
    }

    public void OnCatalogueInButtonClicked()
    {
        // 隐藏箭头按钮
        CatalogueCtrl.Instance.transform.parent.Find("CatalogInButton").gameObject.SetActive(false);
        Sequence se = DOTween.Sequence();
        se.Append(CatalogueCtrl.Instance.transform.parent.DOLocalMoveX(catalogueIn.localPosition.x, 1));
        se.Join(selectType.DOLocalMoveX(selectTypeIn.localPosition.x, 1));
        se.Join(examSoundImage.DOLocalMoveX(selectTypeIn.localPosition.x, 1));
        se.Play();
    }

    #region 音频播放功能

    public Dictionary<string, AudioClip> audioDics;

    /// <summary>
    /// Runs when the engine fires the action set in Awake: it hides the sound control, then runs
    /// whatever speakCallback is set.
    /// </summary>
    public void Callback()
    {
        ExamSoundCtrl.Instance?.gameObject.SetActive(false);
        speakCallback?.Invoke();
    }


    public void AddAudio(string id, AudioClip audioClip)
    {
        // An existing id is overwritten, so the latest clip for an id wins.
        if (audioDics.ContainsKey(id))
        {
            audioDics[id] = audioClip;
        }
        else
        {
            audioDics.Add(id, audioClip);
        }

    }

    public AudioClip GetAudioClip(string id)
    {
        // Returns null for an id that was never added.
        AudioClip audioClip = null;
        if (audioDics.ContainsKey(id))
        {
            audioClip = audioDics[id];
        }

        return audioClip;
    }
    #endregion
    /// <summary>
    /// Type ids that get a question object; each must match a prefab name under the type prefab
    /// path.
    /// </summary>
    private List<string> typeidList = new List<string>()
    {
        "ListenQ-ComMC","ListenQ-EssayMC","MC-SingleMC","ReadCQ-SingleMC","ReadCQ-MB",
        "ReadCQ-OptionMB","Cloze-SingleMC","Cloze-MB","Writing-ReadWrite","Writing-SummaryWriting",
        "Writing-ReadingExpression","Writing-PracticalWriting","TransQ-ChToEn","TransQ-EnToCh",
        "CorrectWQ-EssayCorrection","FillBlank-FillBlank","ReadCQ-ReadingExpression","ReadCQ-TF",
        "Cloze-OptionMB","ListenQ-OptionMB2T","ListenQ-EssayMB","FillBlank-OptionMB","Word-ChToEn",
        "Word-EnToCh","Word-ListenQ","ListenQ-OptionMB","CorrectWQ-SentenceCorrection","ListenQ-Sort",
        "MC-OptionMB","ListenQ-TF","ListenQ-MB","FillBlank-OptionAndMB","TF-FillBlank","Speak-SingleMC",
        "Speak-PassageReading","Speak-TopicExpression","listenWrite","speakWord","speakSentence"
    };

    //保存每个小题在ProblemList中的下标
    //用题目类能表示不方便的问题
    public List<List<int>> topicNumList;

}
