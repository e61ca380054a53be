/*
 * Drives an exam scene over ExamNormalManager's data. The navigation handlers move the manager's
 * current position and call InitProblemScene, which shows a cached view or creates one from a
 * prefab chosen by question type. Each navigation and submit handler first ignores input while the
 * voice module is clicked and still calculating. Submit scores and uploads the paper, and once the
 * user confirms success it destroys all views and reopens the first question in answer-review
 * mode. Back leaves directly, saves an exercise paper first, or asks for confirmation, and every
 * exit restores Time.timeScale to 1 before loading ExamMain or, in task mode, AppMain.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using TMPro;
using System;

/// <summary>
/// 中考考试部分控件
/// </summary>
public class ExamNormalCtrl : ExamCtrlBase
{
    /// <summary>
    /// Set in Start after base.Start, so it stays null until this object's Start has run.
    /// </summary>
    private static ExamNormalCtrl instance;
    public static ExamNormalCtrl Instance { get => instance; set => instance = value; }

    public override void Start()
    {
        base.Start();

        instance = this;

        // The catalogue is filled from the loaded paper and shown before the first question view
        // is built.
        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExamNormalManager.Get.GetExamNormalData());
        CatalogueCtrl.Instance.gameObject.SetActive(true);

        ExamSceneButtonCtrl.Instance.Init();

        // Builds the view for the manager's current position. allTime is then seeded with the
        // paper's full time, which FinishExam later subtracts from.
        InitProblemScene();
        allTime = ExamNormalManager.Get.GetExamNormalData().time;


        //口语测试界面，口语时间设置
        if (ExamNormalManager.Get.paperName.Contains("口语"))
        {
            // Papers whose name contains 口语 also start the speak/listen timer, whose idx and time
            // are sent on submit.
            Singleton<SpeakListenTimesManager>.Instance.InitTime();
            Singleton<SpeakListenTimesManager>.Instance.isTime = true;
        }
    }

    public override void LoadExamPaper()
    {
        base.LoadExamPaper();

        // The TextAsset must exist at this path; its text is passed to the manager as the paper.
        string path = Constants.pathDataFromResource + "beijingshi-2019-zhongkaomoni-spoken";
        TextAsset ta = Resources.Load<TextAsset>(path);
        string examPaper = ta.ToString();
        ExamNormalManager.Get.LoadNormalExamPaper(examPaper);
    }

    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// 退出
    /// </summary>
    public override void OnBackButtonClicked()
    {
        // While the voice module is clicked and still calculating, the press is ignored entirely.
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            return;
        }
        base.OnBackButtonClicked();

        // There are four exits. Reviewing answers leaves at once. Exercise mode with a pending
        // paper saves it first, and exercise mode otherwise leaves. A real exam leaves at once
        // only while the upload panel is active, and otherwise asks the user to confirm.
        if (!ExamManagerBase.Instance.isLookAnswer)
        {
            if (ExamManagerBase.Instance.isExerciseModel)
            {
                if (isSaveExercisePaper)
                {

                    // FinishExam(false) pauses time and fills saveExamScoreData without saving a
                    // score. The tip has no buttons, so the user waits for the save result.
                    FinishExam(false);
                    tipCtrl.SetContent("温馨提示", "正在保存您此次的试卷，请稍等。");
                    tipCtrl.cancleButton.gameObject.SetActive(false);
                    tipCtrl.okButton.gameObject.SetActive(false);

                    // Uploads with look-answer flag 0; the first callback runs on success and the
                    // second on failure.
                    StartCoroutine(WebTools.SaveExam(ExamNormalManager.Get.saveExamScoreData, 0, () =>
                    {
                        // Cleared so a later back press leaves without saving again.
                        isSaveExercisePaper = false;
                        tipCtrl.transform.SetAsLastSibling();
                        tipCtrl.okButton.gameObject.SetActive(true);

                        Debug.Log("保存锻炼试卷");

                        if (ExamManagerBase.Instance.isTrueExerciseModel)
                        {
                            // A local copy is also written. Its name is the last '-' segment of
                            // paper_id, lowercased, plus _1 in the true exercise model or _0
                            // otherwise; for example, paper_id "A-B-Q7" gives "q7_1.json".
                            Tools.SaveData(
                                             Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/",
                                             ExamNormalManager.Get.GetExamNormalData().paper_id.Split('-')[ExamNormalManager.Get.GetExamNormalData().paper_id.Split('-').Length - 1].ToLower() + "_1.json",
                                             ExamNormalManager.Get.GetExamNormalData());
                        }
                        else
                        {
                            Tools.SaveData(
                             Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/",
                             ExamNormalManager.Get.GetExamNormalData().paper_id.Split('-')[ExamNormalManager.Get.GetExamNormalData().paper_id.Split('-').Length - 1].ToLower() + "_0.json",
                             ExamNormalManager.Get.GetExamNormalData());
                        }

                        tipCtrl.SetContent("温馨提示", "保存成功，点击“确定”返回主页面。"
                            , () =>
                            {
                                // FinishExam left timeScale at 0, and timeScale persists across
                                // scene loads, so it is reset before leaving. Task mode clears
                                // isLookAnswer and returns to AppMain; otherwise the scene is
                                // ExamMain.
                                Time.timeScale = 1;
                                if (!Director.isTask)
                                {
                                    YangZhouInit();
                                    SceneManager.LoadScene("ExamMain");
                                }
                                else
                                {
                                    ExamManagerBase.Instance.isLookAnswer = false;
                                    YangZhouInit();
                                    SceneManager.LoadScene("AppMain");
                                }
                            }
                            , null);
                    }, () =>
                    {
                        // On failure both buttons show, and OK leaves the same way as the success
                        // path.
                        tipCtrl.transform.SetAsLastSibling();
                        tipCtrl.okButton.gameObject.SetActive(true);
                        tipCtrl.cancleButton.gameObject.SetActive(true);

                        tipCtrl.SetContent("温馨提示", "保存失败，点击“确定”返回主页面，点击“取消”关闭该页面。"
                            , ""
                            , ""
                            , () =>
                            {
                                Time.timeScale = 1;
                                if (!Director.isTask)
                                {
                                    YangZhouInit();
                                    SceneManager.LoadScene("ExamMain");
                                }
                                else
                                {
                                    ExamManagerBase.Instance.isLookAnswer = false;
                                    YangZhouInit();
                                    SceneManager.LoadScene("AppMain");
                                }
                            }
                            , () =>
                            {
                                // Cancel closes the tip and resumes time. isSaveExercisePaper
                                // stays set, so the next back press tries the save again.
                                tipCtrl.gameObject.SetActive(false);
                                Time.timeScale = 1;
                            });
                    }));
                }
                else
                {
                    // Nothing is pending to save in exercise mode, so the user leaves directly.
                    Time.timeScale = 1;

                    if (!Director.isTask)
                    {
                        YangZhouInit();
                        SceneManager.LoadScene("ExamMain");
                    }
                    else
                    {
                        ExamManagerBase.Instance.isLookAnswer = false;
                        YangZhouInit();
                        SceneManager.LoadScene("AppMain");
                    }
                }
            }
            else
            {
                // The upload panel is shown by submit; while it is active the user leaves without
                // a prompt.
                if (uploadDataCtrl.gameObject.activeSelf)
                {
                    Time.timeScale = 1;

                    if (!Director.isTask)
                    {
                        YangZhouInit();
                        SceneManager.LoadScene("ExamMain");
                    }
                    else
                    {
                        ExamManagerBase.Instance.isLookAnswer = false;
                        YangZhouInit();
                        SceneManager.LoadScene("AppMain");
                    }
                }
                else
                {
                    // Otherwise a centred confirmation is brought to the front. Confirming leaves;
                    // cancelling only hides the tip.
                    tipCtrl.transform.SetAsLastSibling();
                    tipCtrl.contentText.alignment = TextAnchor.MiddleCenter;
                    tipCtrl.contentText.fontSize=48;
                    tipCtrl.SetContent("", "确定退出？\n您本次测验将不做记录", () =>
                    {
                        Time.timeScale = 1;
                        if (!Director.isTask)
                        {
                            YangZhouInit();
                            SceneManager.LoadScene("ExamMain");
                        }
                        else
                        {
                            ExamManagerBase.Instance.isLookAnswer = false;
                            YangZhouInit();
                            SceneManager.LoadScene("AppMain");
                        }
                    }, () =>
                    {
                        tipCtrl.gameObject.SetActive(false);
                    });
                }
            }
        }
        else
        {
            // While reviewing answers, the user leaves directly.
            Time.timeScale = 1;
            if (!Director.isTask)
            {
                YangZhouInit();
                SceneManager.LoadScene("ExamMain");
            }
            else
            {
                ExamManagerBase.Instance.isLookAnswer = false;
                YangZhouInit();
                SceneManager.LoadScene("AppMain");
            }
        }
    }



    /// <summary>
    /// Clears Constants.Exam_new_ST. Every scene load in this class is preceded by this call, so
    /// the flag does not carry into the next scene. Submit reads the flag before any such call to
    /// adjust listenIdx.
    /// </summary>
    private void YangZhouInit()
    {
        if (Constants.Exam_new_ST)
        {
            Constants.Exam_new_ST = false;
        }
    }

    /// <summary>
    /// 激活目录
    /// </summary>
    public override void OnCatalogueButtonClicked()
    {
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            return;
        }
        base.OnCatalogueButtonClicked();

        // The catalogue is rebuilt from the current exam data before its visibility is toggled.
        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExamNormalManager.Get.GetExamNormalData());
        CatalogueCtrl.Instance.gameObject.SetActive(!CatalogueCtrl.Instance.gameObject.activeSelf);
    }

    /// <summary>
    /// 下一小题
    /// </summary>
    public override void OnNextButtonClicked()
    {
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            return;
        }

        base.OnNextButtonClicked();

        // Moves the manager's position, then SetCurrentContant syncs its current content. The
        // buttons and the view are refreshed after the move, since SetButtonStage and
        // InitProblemScene read the manager's new position.
        ExamNormalManager.Get.NextChoiseProblem();
        ExamNormalManager.Get.SetCurrentContant();

        SetButtonStage();

        InitProblemScene();

        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExamNormalManager.Get.GetExamNormalData());

        ExamInfoCtrl.Instance.transform.SetAsLastSibling(); // 见到最前面
    }

    /// <summary>
    /// 上一小题
    /// </summary>
    public override void OnLastButtonClicked()
    {
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            return;
        }

        base.OnLastButtonClicked();

        // The same sequence as next, stepping back; here the view is rebuilt before the button
        // states.
        ExamNormalManager.Get.LastChoiseProblem();
        ExamNormalManager.Get.SetCurrentContant();

        InitProblemScene();

        SetButtonStage();

        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExamNormalManager.Get.GetExamNormalData());

        ExamInfoCtrl.Instance.transform.SetAsLastSibling(); // 见到最前面
    }

    public override void OnAnswerButtonClicked()
    {
        base.OnAnswerButtonClicked();

    }

    /// <summary>
    /// 交卷
    /// </summary>
    public override void OnSubmitButtonClicked()
    {
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            return;
        }

        // Any playing audio is stopped. The catalogue jump used after a successful upload returns
        // early while audio is playing.
        if (AudioController.Instance != null &&  AudioController.Instance.isPlaying)
        {
            AudioController.Instance.Stop();
        }

        base.OnSubmitButtonClicked();

        // Pauses time and calculates the score with saving enabled, filling saveExamScoreData
        // before it is uploaded.
        FinishExam(true);

        // Look-answer flag sent with the upload: 0 in exercise mode, 1 otherwise. Exercise mode
        // also clears isSaveExercisePaper so back does not save the finished paper again.
        int examLookAnswerInt;
        if (ExamManagerBase.Instance.isExerciseModel)
        {
            examLookAnswerInt = 0;

            isSaveExercisePaper = false;
        }
        else
        {
            examLookAnswerInt = 1;
        }

        // The upload panel is raised and shown as uploading. SaveExam runs as a coroutine, so the
        // code after this call runs right away, before the upload result is known.
        uploadDataCtrl.transform.SetAsLastSibling();
        uploadDataCtrl.SetUploadState(UploadState.uploadding);
        StartCoroutine(WebTools.SaveExam(ExamNormalManager.Get.saveExamScoreData, examLookAnswerInt,
            () =>
            {
                // The panel's confirm callback switches to review. The voice module is moved to
                // the Canvas as first child before all cached question views are destroyed and the
                // cache is cleared. isLookAnswer is then set before the jump to 0,0,0, so that
                // question's view is rebuilt from scratch in review mode.
                uploadDataCtrl.SetUploadState(UploadState.successed, null, () =>
                 {
                     CoreEngine.Get.voiceModule.transform.SetParent(GameObject.Find("Canvas").transform);
                     CoreEngine.Get.voiceModule.transform.SetAsFirstSibling();

                     if (ExamNormalManager.Get.problemObjDic != null && ExamNormalManager.Get.problemObjDic.Count > 0)
                     {
                         foreach (KeyValuePair<string, GameObject> keyValue in ExamNormalManager.Get.problemObjDic)
                         {
                             Destroy(keyValue.Value);
                         }
                         ExamNormalManager.Get.problemObjDic.Clear();
                     }
                     uploadDataCtrl.gameObject.SetActive(false);

                     ExamManagerBase.Instance.isLookAnswer = true;

                     //初始化按钮状态
                     ExamSceneButtonCtrl.Instance.Init();
                     // Submit and answer buttons are set to false after Init has reset all button
                     // states.
                     ExamSceneButtonCtrl.Instance.SetButtonStage("submit", false);
                     ExamSceneButtonCtrl.Instance.SetButtonStage("answer", false);

                     OnCatalogueChoiseProblemButtonClicked(0, 0, 0);

                     //隐藏倒计时
                     timeText.transform.parent.gameObject.SetActive(false);
                 });

                // After a successful upload the local exercise copy is deleted. Its name here is
                // test_type, lowercased, plus _1 or _0, chosen by the same true-exercise flag as
                // the save on back.
                if (ExamManagerBase.Instance.isExerciseModel)
                {
                    if (ExamManagerBase.Instance.isTrueExerciseModel)
                    {
                        Tools.DeleteFile(
                       Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/",
                       ExamNormalManager.Get.GetExamNormalData().test_type.ToLower() + "_1.json");
                    }
                    else
                    {
                        Tools.DeleteFile(
                       Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/",
                       ExamNormalManager.Get.GetExamNormalData().test_type.ToLower() + "_0.json");
                    }
                }
            },
            () =>
            {
                // Failure offers a retry that reruns this whole handler, including FinishExam and
                // the task-score save.
                uploadDataCtrl.SetUploadState(UploadState.failed, OnSubmitButtonClicked);
            }));

        // The task-score save starts without waiting for the paper upload. Outside task mode it
        // runs only for pattern 1 and also records the paper id and name; in task mode it sends
        // only score and time.
        if (!Director.isTask)
        {
            // 保存练习成绩
            if (ExamManagerBase.Instance.pattern == 1)
            {
                Data.taskScoreObj.book_id = ExamNormalManager.Get.saveExamScoreData.paper_id;
                Data.taskScoreObj.book_name = ExamNormalManager.Get.paperName;
                Data.taskScoreObj.score = ExamNormalManager.Get.saveExamScoreData.test_scores;
                Data.taskScoreObj.spend_time = ExamNormalManager.Get.saveExamScoreData.take_time;

                StartCoroutine(WebTools.SaveTaskData());
            }
        }
        else
        {
            Data.taskScoreObj.score = ExamNormalManager.Get.saveExamScoreData.test_scores;
            Data.taskScoreObj.spend_time = ExamNormalManager.Get.saveExamScoreData.take_time;

            StartCoroutine(WebTools.SaveTaskData());
        }

        if (ExamNormalManager.Get.paperName.Contains("口语"))
        {
            // For spoken papers, the speak/listen record is sent with idx reduced by one while
            // Exam_new_ST is set. Its time is rounded to a whole number, so 83.6 becomes 84.
            int listenIdx = Singleton<SpeakListenTimesManager>.Instance.idx;

            if (Constants.Exam_new_ST)
            {
                listenIdx--;
            }

            StartCoroutine(WebTools.SaveSpeakListenTimes("1", "", "", 0, "",listenIdx,
              (int)Math.Round(Singleton<SpeakListenTimesManager>.Instance.time, 0)));
        }
    }

    protected override void SetButtonStage()
    {
        // ISFirst and ISLast must run first: they refresh isFirst and isLast, which then set the
        // next and last button states.
        ExamNormalManager.Get.ISFirst();
        ExamNormalManager.Get.ISLast();

        ExamSceneButtonCtrl.Instance.SetButtonStage("next", ExamNormalManager.Get.isLast);
        ExamSceneButtonCtrl.Instance.SetButtonStage("last", ExamNormalManager.Get.isFirst);
    }
    public override void OnCatalogueChoiseProblemButtonClicked(int topicIndex, int problemIndex, int choiseProblemIndex)
    {
        if (CoreEngine.Get.voiceModule.isClick && CoreEngine.Get.voiceModule.IsCalculating)
        {
            Debug.Log("不可点击");
            return;
        }

        // Besides the voice-module guard, jumps are refused while audio is playing.
        if (AudioController.Instance != null && AudioController.Instance.isPlaying)
        {
            return;
        }

        base.OnCatalogueChoiseProblemButtonClicked(topicIndex, problemIndex, choiseProblemIndex);

        // Moves the manager to the given topic, problem and sub-question, then rebuilds the view,
        // the buttons and the catalogue in that order.
        ExamNormalManager.Get.SetCurrentContant(topicIndex, problemIndex, choiseProblemIndex);

        InitProblemScene();

        SetButtonStage();

        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExamNormalManager.Get.GetExamNormalData());

        ExamInfoCtrl.Instance.transform.SetAsLastSibling(); // 见到最前面
    }

    /// <summary>
    /// 初始化视图
    /// </summary>
    public void InitProblemScene()
    {
        // Views are cached in problemObjDic under the key topic_problem; topic 2, problem 0 gives
        // "2_0". Sub-questions of one problem therefore share a single view.
        GameObject go = null;

        // 获取当前题目的题型 ( WL1 WL2 ....)
        string titleTypeId = ExamNormalManager.Get.GetProblemData().title_typeid;

        // 获取目前的大题和小题的下标
        string topicIndex = ExamNormalManager.Get.GetTopicIndex().ToString();
        string problemIndex = ExamNormalManager.Get.GetProblemIndex().ToString();

        // The previous view is hidden before another is shown or created.
        ExamNormalManager.Get.curProbmeObj?.SetActive(false);

        if (!ExamNormalManager.Get.problemObjDic.ContainsKey(topicIndex + "_" + problemIndex))
        {
            Debug.Log("没有: " + titleTypeId);
            if (ExamNormalManager.Get.GetProblemData() != null)
            {
                string resource = "";
                // Question type ids map to prefab paths. An id not listed leaves resource empty,
                // so no view is created and go stays null.
                if (titleTypeId == "WL1" || titleTypeId == "WL2" || titleTypeId == "WR2" || titleTypeId == "WR3" || titleTypeId == "SWL2" || titleTypeId == "SWL1")
                {
                    resource = Constants.ExamSelectTypePrefabPath;
                }
                else if (titleTypeId == "WR8" || titleTypeId == "WL3" || titleTypeId == "WL4" || titleTypeId == "WR8" || titleTypeId == "WR11" || titleTypeId == "WR14" || titleTypeId == "SWL3")
                {
                    resource = Constants.ExamParagraphCompletionPrefabPath;
                }
                else if (titleTypeId == "WL5")
                {
                    resource = Constants.ExamJudgeTypePrefabPath;
                }
                else if (titleTypeId == "WL6" || titleTypeId == "WR1" || titleTypeId == "WR4" || titleTypeId == "WL7")
                {
                    resource = Constants.ExamSentenceCompletionTypePrefabPath;
                }
                else if (titleTypeId == "WR5" || titleTypeId == "WR6" || titleTypeId == "WR16")
                {
                    resource = Constants.ExamShortAnswerTypePrefabPath;
                }
                else if (titleTypeId == "WR12")
                {
                    resource = Constants.ExamClozeTestTypePrefabPath;
                }
                else if (titleTypeId == "WR7")
                {
                    resource = Constants.ExamParagraphSelectTypePath;
                }
                else if (titleTypeId == "WR9")
                {
                    resource = Constants.ExamParagraphJudgeTypePath;
                }
                else if (titleTypeId == "WR10" || titleTypeId == "WR13")
                {
                    resource = Constants.ExamParagraphShortAnswerTypePath;
                }
                else if (titleTypeId == "WS7")
                {
                    resource = Constants.ExamSpokenSentenceTypePath;
                }
                else if (titleTypeId == "WS3" ||
                    titleTypeId == "WS9" || titleTypeId == "WS2")
                {
                    resource = Constants.ExamSpokenParagraphTypePath;
                }
                else if (titleTypeId == "WS1" ||
                    titleTypeId == "WS5")
                {
                    resource = Constants.ExamSpokenShortAnswerTypePath;
                }
                else if (titleTypeId == "WS10")
                {
                    resource = Constants.ExamSpokenWordTypePath;
                }

                if (resource != "")
                {
                    // New views are created under the Canvas, initialised, named and cached under
                    // their key, so a later visit reuses them.
                    go = Instantiate<GameObject>(Resources.Load<GameObject>(resource), GameObject.Find("Canvas").transform);
                    go.GetComponent<ExamTitleTypeBase>().Init();
                    go.name = topicIndex + "_" + problemIndex;
                    ExamNormalManager.Get.problemObjDic.Add(topicIndex + "_" + problemIndex, go);
                    go.SetActive(true);
                }
            }
        }
        else
        {
            // A cached view is reactivated and refreshed.
            go = ExamNormalManager.Get.problemObjDic[topicIndex + "_" + problemIndex];
            go.SetActive(true);
            go.GetComponent<ExamTitleTypeBase>().RefreshScene();
        }

        // CoreEngine's action is pointed at the current view's CallBack. The view becomes
        // curProbmeObj, so the next call hides it.
        CoreEngine.Get.action = go.GetComponent<ExamTitleTypeBase>().CallBack;

        ExamNormalManager.Get.curProbmeObj = go;

        // Refreshed once it is current, for new and cached views alike.
        go.GetComponent<ExamTitleTypeBase>().RefreshScene();

        // The catalogue's parent and then the info panel are moved last, so they draw over the
        // question view.
        CatalogueCtrl.Instance.transform.parent.SetAsLastSibling();
        ExamInfoCtrl.Instance.transform.SetAsLastSibling(); // 见到最前面
    }

    /// <summary>
    /// 完结考试
    /// </summary>
    /// <param name="isSaveScore">是否计算成绩</param>
    protected override void FinishExam(bool isSaveScore)
    {
        base.FinishExam(isSaveScore);

        // Setting timeScale to 0 pauses the game; every exit path resets it to 1.
        Time.timeScale = 0;
        ExamNormalManager.Get.CalculateScore(isSaveScore);

        // take_time is the paper's time minus allTime, truncated to int; a time of 1800 and an
        // allTime of 600 give 1200.
        ExamNormalManager.Get.saveExamScoreData.take_time = (int)(ExamNormalManager.Get.GetExamNormalData().time - allTime);
        Debug.Log("<color=green>剩余时间: " + allTime + "</color>");
        Debug.Log("<color=green>剩余时间: 总时长： " + ExamNormalManager.Get.GetExamNormalData().time + "</color>");
        Debug.Log("<color=green>剩余时间: 使用时长: " + ExamNormalManager.Get.saveExamScoreData.take_time + "</color>");
    }

    public override void SetTipText(string content,bool isActive)
    {
        base.SetTipText(content,isActive);
    }
}
