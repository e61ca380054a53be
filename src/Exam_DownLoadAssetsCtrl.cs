/*
 * Fetches an exam paper, parses it into one of several managers, preloads every audio clip the
 * paper refers to while showing a progress panel, and then sets global mode flags and loads the
 * scene that runs the paper. Most public loaders follow the same chain: a WebTools coroutine
 * returns (text, ok), a manager's LoadNormalExamPaper parses the text, DownLoadAudios runs, and
 * its success callback calls StopAllCoroutines, sets Director, Data or ExaminationManagerBase
 * flags and calls SceneManager.LoadScene. The two DownLoadAudios overloads share the slider, the
 * text fields and the sucDownLoad flag with the SetTipText coroutine. Calling StopAllCoroutines
 * before the scene load ends that tip animation along with any other coroutine still running on
 * this component.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UnityEngine.Networking;
using System.Linq;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives on the loading panel object. The loaders hide this object when a fetch fails, and some
/// also hide it when parsing fails.
/// </summary>
public class Exam_DownLoadAssetsCtrl : MonoBehaviour {
    /// <summary>
    /// The value counts audio items that have finished downloading or loading. DownLoadAudios sets
    /// maxValue to the number of items. The slider's parent object is the progress panel that is
    /// shown and hidden.
    /// </summary>
    public Slider slider;

    /// <summary>
    /// Set to true when an audio batch starts and to false when any item fails. SetTipText keeps
    /// animating only while it is true.
    /// </summary>
    private bool sucDownLoad = false;

    /// <summary>
    /// Shows the percentage, which the listener added in InitSlider keeps up to date.
    /// </summary>
    public Text sliderText;
    /// <summary>
    /// Shows the animated downloading text, or the retry text after a failure.
    /// </summary>
    public Text tipText;
    /// <summary>
    /// Shows finished items over total items, for example "(3/8)".
    /// </summary>
    public Text scheduleText;

    /// <summary>
    /// The paper in ExamConstanData form, set by LoadPaper and LoadAssets. It is used only to
    /// decide which scene comes next.
    /// </summary>
    ExamConstanData constanData;

    /// <summary>
    /// The last paper parsed through ExaminationManager, refreshed by every loader that uses that
    /// manager.
    /// </summary>
    public ExaminationData examinationData;

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// 初始化进度条
    /// </summary>
    public void InitSlider() {
        // InitSlider leaves both this object and the slider hidden. The listener set up below
        // stays active for later downloads.
        this.gameObject.SetActive(false);
        sliderText.text = "0%";
        // Maps the slider value to a whole percentage. For example, value 3 of maxValue 8 gives
        // 3/8*100 = 37.5, and the int cast turns it into "37%". Each call to InitSlider adds one
        // more listener.
        slider.onValueChanged.AddListener((float f) => {
            // The division uses the current maxValue, so the text is correct only after
            // DownLoadAudios has set the total.
            sliderText.text = (int)((f / slider.maxValue) * 100) + "%";
        });
        // Only the slider is hidden here. The listening branches of LoadPaper and LoadAssets
        // switch it back on.
        slider.gameObject.SetActive(false);
    }

    /// <summary>
    /// 获取卷子
    /// </summary>
    /// <param name="paperID"></param>
    public void LoadPaper(string paperID, int pattern = 1, Action action = null) {
        // The callback gets the response text and a success flag. When the flag is true the text
        // is the paper JSON; when it is false the text is logged as the error.
        StartCoroutine(WebTools.GetNormalPaper(paperID, pattern, (string str, bool b) => {
            if (b) {
                //获取试题数据
                if (ExamNormalManager.Get.LoadNormalExamPaper(str)) {
                    // Reads back the paper the manager just parsed.
                    constanData = ExamNormalManager.Get.GetExamNormalData();
                    // Finds the first topic whose first title_list entry is one of the two spoken
                    // types. Each topic examined before a match must have at least one title_list
                    // entry. FirstOrDefault stops at the first match, and the result is null when
                    // nothing matches.
                    var jsonData = constanData.topics.Where(obj => obj.title_list[0].title_type == "口语-短文简答" || obj.title_list[0].title_type == "口语-转述").FirstOrDefault();
                    // With no matching topic, Constants.Exam_new_ST is left as it was.
                    if(jsonData!=null) {
                        // Checks only the first right answer of the first problem of that topic.
                        // This call requires that such an answer exists.
                        var i = jsonData.title_list[0].problem_list[0].right_answers[0];
                        // Either separator character turns on the global Constants.Exam_new_ST
                        // flag. Nothing in this method sets it back to false.
                        if (i.Contains("^") || i.Contains("|")) {
                            Constants.Exam_new_ST = true;
                            Debug.Log("含有新题型");
                        }
                    }

                    // The first listening or spoken topic starts the preload that leads to
                    // ExamReady; a paper without one preloads and opens ExamScene.
                    foreach (TopicsDate topics in constanData.topics) {
                        // English type names are compared after lowercasing, and the Chinese names
                        // are compared exactly.
                        if (topics.title_type.ToLower() == "listening" || topics.title_type == "听力" || topics.title_type.ToLower() == "spoken" || topics.title_type == "口语") {
                            //预加载音频文件
                            slider.gameObject.SetActive(true);
                            // The paper is read again from ExamNormalManager, so it is the same
                            // data just stored in constanData.
                            DownLoadAudios(ExamNormalManager.Get.GetExamNormalData(), () => {
                                // Stops SetTipText and any load coroutines still running on this
                                // component before the scene changes.
                                StopAllCoroutines();
                                //进入试卷界面
                                SceneManager.LoadScene("ExamReady");
                            }, null);
                            // Returns so the fallback preload below does not start a second batch
                            // for the same paper.
                            return;
                        }
                    }

                    // Papers without listening or spoken topics still go through the preload,
                    // because problems or title lists may carry their own audio. Completion then
                    // opens ExamScene instead of ExamReady.
                    DownLoadAudios(ExamNormalManager.Get.GetExamNormalData(), () => {
                        StopAllCoroutines();
                        //进入试卷界面
                        SceneManager.LoadScene("ExamScene");
                    }, null);
                }
                else {
                    // A parse failure is only logged. The panel stays as it is and action is not
                    // invoked.
                    Debug.Log("请重试");
                }

            }
            else {
                // Logs the error text returned by WebTools.
                Debug.Log("获取试卷失败: " + str);
                // A fetch failure hides the panel and then lets the caller react through action.
                this.gameObject.SetActive(false);
                action?.Invoke();
            }
        }));
    }

    /// <summary>
    /// Works like the other ExaminationManager loaders, but takes a paper string already in hand,
    /// so no web request is made.
    /// </summary>
    public void LoadRootExam(string paperStr, Action action = null, Action errAction = null) {
        // Parsing runs synchronously. Only the audio preload that follows is asynchronous.
        if (ExaminationManager.Get.LoadNormalExamPaper(paperStr)) {
            // Keeps a reference to the parsed paper. DownLoadAudios will rewrite its
            // listeningAudio fields in place.
            examinationData = ExaminationManager.Get.GetExamNormalData();
            DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                // Stops the tip animation and the remaining load coroutines before switching
                // scenes.
                StopAllCoroutines();
                // These flags are set before LoadScene so the incoming ExaminationScene can read
                // the mode.
                Director.inExamination = true;
                Director.inGame = true;
                // Data.isMain is set only on this entry path.
                Data.isMain = true;
                //进入试卷界面
                SceneManager.LoadScene("ExaminationScene");
            }, null);
        }
        else {
            // Logs that the paper string could not be parsed.
            Debug.Log("获取试卷失败");
            // Hides the panel when parsing fails.
            gameObject.SetActive(false);
            // errAction is the only callback this method can invoke, and only on parse failure.
            if (errAction != null) {
                errAction();
            }
        }
    }

    /// <summary>
    /// 获取综合端点卷子
    /// </summary>
    /// <param name="paperID"></param>
    public void LoadExamInationPaper(string paperID, bool isRecord, Action action = null, Action errAction = null) {
        // isRecord chooses the endpoint. A new attempt uses GetExaminationData, and a recorded
        // attempt uses GetExaminationScoreData with the same paperID.
        if (!isRecord) {
            // The callback receives the response text and a success flag, as in LoadPaper.
            StartCoroutine(WebTools.GetExaminationData(paperID, (string str, bool b) => {
                if (b) {
                    // A parse failure is only logged on this branch, and errAction is not invoked.
                    if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                        examinationData = ExaminationManager.Get.GetExamNormalData();
                        // The success callback below runs once every audio item in the paper has
                        // finished.
                        DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                            // Stops the tip animation and any remaining loads before the flags
                            // change.
                            StopAllCoroutines();
                            Director.inExamination = true;
                            Director.inGame = true;
                            // When action is given, the two Director flags just set are cleared
                            // again and action runs. ExaminationScene is then loaded in both
                            // cases.
                            if (action != null) {
                                Director.inExamination = false;
                                Director.inGame = false;
                                action();
                            }
                            //进入试卷界面
                            SceneManager.LoadScene("ExaminationScene");
                        }, null);
                    }
                    else {
                        Debug.Log("请重试");
                    }

                }
                else {
                    // A fetch failure hides the panel and invokes errAction.
                    Debug.Log("获取试卷失败: " + str);
                    gameObject.SetActive(false);
                    errAction?.Invoke();
                }
            }));
        }
        else {
            // Loads the recorded score version of the paper for review.
            StartCoroutine(WebTools.GetExaminationScoreData(paperID, (string str, bool b) => {
                if (b) {
                    // A parse failure is only logged on this branch, as on the first one.
                    if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                        examinationData = ExaminationManager.Get.GetExamNormalData();
                        DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                            StopAllCoroutines();
                            // Sets the same Director flags as a new attempt.
                            Director.inExamination = true;
                            Director.inGame = true;
                            // Data.isExaminationScore is set only when Director.isSubject is
                            // already true.
                            if (Director.isSubject)
                                Data.isExaminationScore = true;
                            //进入试卷界面
                            SceneManager.LoadScene("ExaminationScene");
                        }, null);
                    }
                    else {
                        Debug.Log("请重试");
                    }

                }
                else {
                    // A fetch failure hides the panel and invokes errAction, as on the first
                    // branch.
                    Debug.Log("获取试卷失败: " + str);
                    gameObject.SetActive(false);
                    errAction?.Invoke();
                }
            }));
        }
    }



    /// <summary>
    /// 获取错题本试卷
    /// </summary>
    /// <param name="paperID"></param>
    public void LoadExamInationPaper(string paperID) {
        // A null or empty id skips the web request and builds an empty paper locally.
        if (paperID != null && paperID != "") {
            // Fetches the mistake paper for the given paperID.
            StartCoroutine(WebTools.GetExaminationMistakesData(paperID, (string str, bool b) => {
                if (b) {
                    // A parse failure is only logged, and the panel stays shown.
                    if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                        // Keeps the parsed mistake paper for the scene.
                        examinationData = ExaminationManager.Get.GetExamNormalData();
                        DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                            // Stops remaining coroutines before switching to the mistakes mode.
                            StopAllCoroutines();
                            // Mistakes mode uses inExaminationMistakes instead of inExamination.
                            Director.inExaminationMistakes = true;
                            Director.inGame = true;
                            // Clears Data.inPaper and loads the word bundle before the scene
                            // opens. Both branches do this the same way.
                            Data.inPaper = "";
                            // Loads the word asset bundle before the scene change, the same as the
                            // local branch below.
                            AssetbundleManager.LoadWordBundle();
                            //进入试卷界面
                            SceneManager.LoadScene("ExaminationScene");
                        }, null);
                    }
                    else {
                        Debug.Log("请重试");
                    }

                }
                else {
                    // A fetch failure hides the panel. This overload takes no error callback.
                    Debug.Log("获取试卷失败: " + str);
                    gameObject.SetActive(false);
                }
            }));
        }
        else {
            // Serializes a fresh ExaminationData with JsonUtility and feeds it through the same
            // parser, so the scene receives a default paper.
            if (ExaminationManager.Get.LoadNormalExamPaper(JsonUtility.ToJson(new ExaminationData(), true))) {
                // Keeps the default paper as examinationData.
                examinationData = ExaminationManager.Get.GetExamNormalData();
                // Preloads audio for the default paper with the same success steps as the fetched
                // branch.
                DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                    StopAllCoroutines();
                    // Sets the same mistakes-mode flags as the fetched branch.
                    Director.inExaminationMistakes = true;
                    Director.inGame = true;
                    // Clears Data.inPaper here as well.
                    Data.inPaper = "";
                    // Loads the word bundle here as well.
                    AssetbundleManager.LoadWordBundle();
                    //进入试卷界面
                    SceneManager.LoadScene("ExaminationScene");
                }, null);
            }
            else {
                // Parse failure of the default paper is only logged.
                Debug.Log("请重试");
            }

        }
    }
    /// <summary>
    /// 课本端点
    /// </summary>
    public void LoadBasicBookExam() {
        // The textbook endpoint takes no arguments.
        StartCoroutine(WebTools.GetBasicBookExamData((string str, bool b) => {
            if (b) {
                // A parse failure is only logged.
                if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                    // Stores the textbook paper.
                    examinationData = ExaminationManager.Get.GetExamNormalData();
                    DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                        // Stops remaining coroutines before setting textbook mode.
                        StopAllCoroutines();
                        // Textbook mode is marked in both Director and ExaminationManagerBase.
                        Director.inGame = true;
                        Director.inBasicBook = true;

                        // ExaminationManagerBase.Instance must exist at this point, because the
                        // flag is written on it.
                        ExaminationManagerBase.Instance.isBasicBook = true;
                        //进入试卷界面
                        SceneManager.LoadScene("ExaminationScene");
                    }, null);
                }
                else {
                    // Parse failure is only logged.
                    Debug.Log("请重试");
                }

            }
            else {
                // A fetch failure hides the panel.
                Debug.Log("获取试卷失败: " + str);
                gameObject.SetActive(false);
            }
        }));
    }

    /// <summary>
    /// 获取完形填空
    /// </summary>
    /// <param name="titleid"></param>
    public void LoadClozeTitleExam(int titleid = 0, bool isRecord = false, string timeText = "") {

        // A titleid of 0 fetches a cloze title chosen by the server. A nonzero titleid fetches
        // that title, either as a record or fresh, depending on isRecord.
        if (titleid == 0) {
            // This is the same GetClozeTitle overload used with a bookid in
            // LoadClozeTitleExamInBookid; here the last argument is null.
            StartCoroutine(WebTools.GetClozeTitle((string str, bool b) => {
                if (b) {
                    // A parse failure is only logged.
                    if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                        // Keeps the cloze paper.
                        examinationData = ExaminationManager.Get.GetExamNormalData();
                        DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                            // Stops remaining coroutines before entering cloze mode.
                            StopAllCoroutines();
                            Director.inGame = true;
                            // This path sets inColoz. The titleid paths below set inColozForm
                            // instead.
                            Director.inColoz = true;

                            // Marks the paper as a cloze test for ExaminationManagerBase.
                            ExaminationManagerBase.Instance.isClozeTest = true;
                            //进入试卷界面
                            SceneManager.LoadScene("ExaminationScene");
                        }, null);
                    }
                    else {
                        // Logs the parse failure and leaves the panel shown.
                        Debug.Log("请重试");
                    }
                }
                else {
                    // Logs the fetch failure text.
                    Debug.Log("获取试卷失败: " + str);
                    // The dialog appears only when the course exam is ReadCQ and the failure text
                    // is exactly "201". Its confirm action closes the dialog, and its cancel
                    // action does nothing.
                    if (Data.courseExam == Data.CourseExam.ReadCQ && str == "201") {
                        CoreEngine.Get.ConfirmDialog("当前年级选中的题型正在补充中", () => {
                            // The confirm handler hides the shared confirm dialog object.
                            CoreEngine.Get.confirmDialog.SetActive(false);
                        }, () => {
                        }, false);
                    }
                    // The panel is hidden on every fetch failure, whether or not the dialog
                    // appears.
                    gameObject.SetActive(false);
                }
            }, null));
        }
        else {
            // A record fetch passes timeText to select the attempt and opens the paper for answer
            // review.
            if (isRecord) {
                // Fetches the recorded cloze attempt.
                StartCoroutine(WebTools.GetClozeRecordTitle(titleid, timeText, (string str, bool b) => {
                    if (b) {
                        // A parse failure is only logged.
                        if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                            // Keeps the recorded cloze paper.
                            examinationData = ExaminationManager.Get.GetExamNormalData();
                            DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                                // Stops remaining coroutines before entering review mode.
                                StopAllCoroutines();
                                Director.inGame = true;
                                // Sets the form flag together with inGame.
                                Director.inColozForm = true;

                                // Marks the paper as a cloze test.
                                ExaminationManagerBase.Instance.isClozeTest = true;
                                // isLookAnswer is set only on the record branch, so answers are
                                // shown instead of taken.
                                ExaminationManagerBase.Instance.isLookAnswer = true;
                                //进入试卷界面
                                SceneManager.LoadScene("ExaminationScene");
                            }, null);
                        }
                        else {
                            // Parse failure is only logged.
                            Debug.Log("请重试");
                        }
                    }
                    else {
                        // Logs the failure and hides the panel with no dialog.
                        Debug.Log("获取试卷失败: " + str);
                        // The record branch hides the panel without a dialog.
                        gameObject.SetActive(false);
                    }
                }));
            }
            else {
                // Fetches a specific cloze title by id for a new attempt.
                StartCoroutine(WebTools.GetClozeTitle(titleid, (string str, bool b) => {
                    if (b) {
                        // A parse failure is only logged.
                        if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                            // Keeps the cloze paper.
                            examinationData = ExaminationManager.Get.GetExamNormalData();
                            DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                                // Stops remaining coroutines before entering cloze mode.
                                StopAllCoroutines();
                                Director.inGame = true;
                                // Uses the same form flag as the record branch.
                                Director.inColozForm = true;

                                // Marks the paper as a cloze test without setting isLookAnswer.
                                ExaminationManagerBase.Instance.isClozeTest = true;
                                //进入试卷界面
                                SceneManager.LoadScene("ExaminationScene");
                            }, null);
                        }
                        else {
                            // Parse failure is only logged.
                            Debug.Log("请重试");
                        }
                    }
                    else {
                        // Logs the fetch failure text.
                        Debug.Log("获取试卷失败: " + str);
                        // Same ReadCQ and "201" dialog rule as the first branch.
                        if (Data.courseExam == Data.CourseExam.ReadCQ && str == "201") {
                            CoreEngine.Get.ConfirmDialog("当前年级选中的题型正在补充中", () => {
                                // Closes the shared confirm dialog.
                                CoreEngine.Get.confirmDialog.SetActive(false);
                            }, () => {
                            }, false);
                        }
                        // Hides the panel after any fetch failure on this branch.
                        gameObject.SetActive(false);
                    }
                }));
            }
        }
    }


    /// <summary>
    /// Fetches a cloze paper for a book. Unlike LoadClozeTitleExam, both parse and fetch failures
    /// hide the panel and invoke errorAction.
    /// </summary>
    public void LoadClozeTitleExamInBookid(string bookid, Action errorAction) {
        // bookid is passed as the last argument of GetClozeTitle.
        StartCoroutine(WebTools.GetClozeTitle((string str, bool b) => {
            if (b) {
                // Parses the cloze paper.
                if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                    // Keeps the cloze paper.
                    examinationData = ExaminationManager.Get.GetExamNormalData();
                    DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                        // Stops remaining coroutines before entering cloze mode.
                        StopAllCoroutines();
                        Director.inGame = true;
                        // Sets the same flags as the default cloze path.
                        Director.inColoz = true;

                        // Marks the paper as a cloze test.
                        ExaminationManagerBase.Instance.isClozeTest = true;
                        //进入试卷界面
                        SceneManager.LoadScene("ExaminationScene");
                    }, null);
                }
                else {
                    // Logs that the fetched text did not parse.
                    Debug.Log("请重试");
                    // On this branch str is the text that failed to parse. The ReadCQ and "201"
                    // dialog check is applied to it here.
                    if (Data.courseExam == Data.CourseExam.ReadCQ && str == "201") {
                        CoreEngine.Get.ConfirmDialog("当前年级选中的题型正在补充中", () => {
                            // Hides the shared confirm dialog.
                            CoreEngine.Get.confirmDialog.SetActive(false);
                        }, () => {
                        }, false);
                    }
                    // Hides the panel before handing control to the caller.
                    this.gameObject.SetActive(false);
                    // Lets the caller react to the parse failure.
                    errorAction?.Invoke();
                }
            }
            else {
                // Logs the fetch failure text.
                Debug.Log("获取试卷失败: " + str);
                // Hides the panel on fetch failure.
                this.gameObject.SetActive(false);
                // Lets the caller react to the fetch failure.
                errorAction?.Invoke();
            }
        }, bookid));
    }

    /// <summary>
    /// Fetches textbook emphasis material for pWord. The callback also receives a
    /// BasicBookEmphasisData object alongside the paper text.
    /// </summary>
    public void LoadBasicBookEmphasis(string pWord) {
        // The extra data is kept in the closure until the audio preload ends.
        StartCoroutine(WebTools.GetBasicBookEmphasisData(pWord, (BasicBookEmphasisData data, string str, bool b) => {
            if (b) {
                // A parse failure is only logged.
                if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                    // Keeps the parsed paper.
                    examinationData = ExaminationManager.Get.GetExamNormalData();
                    DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                        // Stops remaining coroutines before entering textbook mode.
                        StopAllCoroutines();
                        Director.inGame = true;
                        // Sets the same textbook flags as LoadBasicBookExam.
                        Director.inBasicBook = true;

                        // Marks the paper as a textbook paper.
                        ExaminationManagerBase.Instance.isBasicBook = true;
                        // The emphasis data is handed to ExaminationManager only after the audio
                        // is ready, just before the scene loads.
                        ExaminationManager.Get.basicBookEmphasisData = data;
                        //进入试卷界面
                        SceneManager.LoadScene("ExaminationScene");
                    }, null);
                }
                else {
                    // Parse failure is only logged.
                    Debug.Log("请重试");
                }

            }
            else {
                // Logs the fetch failure text.
                Debug.Log("获取试卷失败: " + str);
                // Hides the panel on fetch failure.
                this.gameObject.SetActive(false);
            }
        }));
    }

    /// <summary>
    /// rid is used only when isRecord is true. A new subject exam is fetched without an id.
    /// </summary>
    public void LoadSubjectExamination(int rid, bool isRecord, Action action = null, Action errAction = null) {
        if (!isRecord) {
            // Fetches a new subject exam.
            StartCoroutine(WebTools.GetSubjectExaminationData((string str, bool b) => {
                if (b) {

                    // A parse failure is only logged.
                    if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                        // Keeps the parsed paper.
                        examinationData = ExaminationManager.Get.GetExamNormalData();
                        DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                            // Stops remaining coroutines before setting the subject flags.
                            StopAllCoroutines();
                            // Sets the exam flags before the scene loads.
                            Director.inExamination = true;
                            Director.inGame = true;
                            // Data.isSubjectExamination tells the scene this is a subject exam.
                            Data.isSubjectExamination = true;
                            //进入试卷界面
                            SceneManager.LoadScene("ExaminationScene");
                        }, null);
                    }
                    else {
                        // Parse failure is only logged.
                        Debug.Log("请重试");
                    }
                }
                else {
                    // Logs the fetch failure text.
                    Debug.Log("获取试卷失败: " + str);
                    // Hides the panel and invokes errAction on fetch failure.
                    gameObject.SetActive(false);
                    // Lets the caller react to the failure.
                    errAction?.Invoke();
                }
            }));
        }
        else {
            // Uses the score endpoint with rid to load a recorded attempt.
            StartCoroutine(WebTools.GetExaminationScoreData(rid, (string str, bool b) => {
                if (b) {
                    // A parse failure is only logged.
                    if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                        // Keeps the recorded paper.
                        examinationData = ExaminationManager.Get.GetExamNormalData();
                        DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                            // Stops remaining coroutines before entering review mode.
                            StopAllCoroutines();
                            Director.inExamination = true;
                            // Sets the exam flags before the scene loads.
                            Director.inGame = true;
                            // Always opens the recorded paper in answer-review mode.
                            ExaminationManagerBase.Instance.isLookAnswer = true;
                            // The subject score flag is set only when Director.isSubject is true.
                            if (Director.isSubject)
                                Data.isSubjectExaminationScore = true;
                            //进入试卷界面
                            SceneManager.LoadScene("ExaminationScene");
                        }, null);
                    }
                    else {
                        // Parse failure is only logged.
                        Debug.Log("请重试");
                    }

                }
                else {
                    // Logs the fetch failure text.
                    Debug.Log("获取试卷失败: " + str);
                    // Hides the panel and invokes errAction on fetch failure.
                    gameObject.SetActive(false);
                    // Lets the caller react to the failure.
                    errAction?.Invoke();
                }
            }));
        }
    }

    /// <summary>
    /// 加载试卷
    /// </summary>
    /// <param name="examConstanData"></param>
    public void LoadAssets(ExamConstanData examConstanData) {
        // The argument only decides the next scene. The audio preload below reads the paper from
        // ExamNormalManager, so the manager must already hold the same paper.
        constanData = examConstanData;
        // Chooses the next scene by searching for a listening or spoken topic.
        foreach (TopicsDate topics in constanData.topics) {
            // Uses the same type test as LoadPaper.
            if (topics.title_type.ToLower() == "listening" || topics.title_type == "听力" || topics.title_type.ToLower() == "spoken" || topics.title_type == "口语") {
                //预加载音频文件
                slider.gameObject.SetActive(true);
                // Preloads the audio for a paper that has a listening or spoken topic.
                DownLoadAudios(ExamNormalManager.Get.GetExamNormalData(), () => {
                    // Stops remaining coroutines before the scene change.
                    StopAllCoroutines();
                    // In answer-review mode the ExamReady step is skipped and ExamScene opens
                    // directly.
                    if (ExamManagerBase.Instance.isLookAnswer)
                        SceneManager.LoadScene("ExamScene");
                    else
                        //进入试卷界面
                        SceneManager.LoadScene("ExamReady");
                }, null);
                // Returns so the second preload below does not also run.
                return;
            }
        }
        // Papers without listening or spoken topics always go straight to ExamScene after their
        // preload.
        DownLoadAudios(ExamNormalManager.Get.GetExamNormalData(), () => {
            // Stops remaining coroutines before the scene change.
            StopAllCoroutines();
            // Opens ExamScene when the preload completes.
            SceneManager.LoadScene("ExamScene");
        }, null);
    }

    /// <summary>
    /// Essay papers are parsed by EssayEvaluteManager and open EssayEvalute with no audio preload
    /// and no progress slider.
    /// </summary>
    public void LoadEssayTitleExam(string id = null,string titleid = null) {
        // Both ids may be null. They are passed to GetEssayTitle unchanged.
        StartCoroutine(WebTools.GetEssayTitle(id, titleid,(string str, bool b) => {
            if (b) {
                // Parses the essay paper synchronously.
                if (EssayEvaluteManager.Get.LoadNormalExamPaper(str)) {
                    // Stops any coroutines on this component before the scene change.
                    StopAllCoroutines();
                    Director.inGame = true;
                    // Giving either id selects the form mode. Giving neither selects inColoz.
                    if (id != null || titleid != null)
                        Director.inEssayForm = true;
                    else
                        Director.inColoz = true;
                    // Answer review depends only on id. Giving just titleid opens the essay for
                    // answering.
                    EssayEvaluteManager.Get.isLookAnswer = id != null;
                    // Opens the essay scene.
                    SceneManager.LoadScene("EssayEvalute");
                }
                else {
                    // Logs the parse failure.
                    Debug.Log("请重试");
                    // Unlike most other loaders, this one also hides the panel when parsing fails.
                    gameObject.SetActive(false);
                }
            }
            else {
                // Logs the fetch failure text.
                Debug.Log("获取试卷失败: " + str);
                // This dialog rule depends only on the "201" text, with no course check.
                if (str == "201") {
                    CoreEngine.Get.ConfirmDialog("当前年级选中的题型正在补充中", () => {
                        // Closes the shared confirm dialog.
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, () => {
                    }, false);
                }
                // Hides the panel on every fetch failure.
                gameObject.SetActive(false);
            }
        }));
    }

    /// <summary>
    /// 预下载音频文件
    /// </summary>
    /// <param name="examConstanData"></param>
    public void DownLoadAudios(ExamConstanData examConstanData, Action sucAction = null,Action failAction = null) {
        // itemDic marks each audio item as done, and audioLists maps the same keys to their source
        // URLs. A key is an index path: "t" for topic t, "t_p" for title p of that topic, and
        // "t_p_q" for problem q. For example, topic 2, title 0, problem 3 gives "2_0_3".
        Dictionary<string, bool> itemDic = new Dictionary<string, bool>();
        Dictionary<string, string> audioLists = new Dictionary<string, string>();
        // With null data or null topics, neither sucAction nor failAction runs.
        if(examConstanData!=null && examConstanData.topics!=null) {
            foreach (TopicsDate topics in examConstanData.topics) {
                if (topics.audio != null && topics.audio.Trim() != "") {
                    // IndexOf returns the first equal element. If the same object occurs twice in
                    // a list, the key repeats and Dictionary.Add throws ArgumentException.
                    itemDic.Add(examConstanData.topics.IndexOf(topics).ToString(), false);
                    audioLists.Add(examConstanData.topics.IndexOf(topics).ToString(), topics.audio);
                }

                // Looks at title-level and problem-level audio only when the lists are not null.
                if (topics.title_list != null) {
                    foreach (ProblemType problemType in topics.title_list) {
                        if (problemType.audio != null && problemType.audio.Trim() != "") {
                            // Title-level audio uses a two-part key.
                            itemDic.Add(examConstanData.topics.IndexOf(topics) + "_" + topics.title_list.IndexOf(problemType), false);
                            audioLists.Add(examConstanData.topics.IndexOf(topics) + "_" + topics.title_list.IndexOf(problemType), problemType.audio);
                        }
                        // Problem-level audio uses a three-part key.
                        if (problemType.problem_list != null) {
                            foreach (ChoiseProblem choiseProblem in problemType.problem_list) {
                                if (choiseProblem.audio != null && choiseProblem.audio.Trim() != "") {
                                    // Problem-level audio is registered under its three-part key.
                                    itemDic.Add(examConstanData.topics.IndexOf(topics) + "_" + topics.title_list.IndexOf(problemType) + "_" + problemType.problem_list.IndexOf(choiseProblem), false);
                                    audioLists.Add(examConstanData.topics.IndexOf(topics) + "_" + topics.title_list.IndexOf(problemType) + "_" + problemType.problem_list.IndexOf(choiseProblem), choiseProblem.audio);
                                }
                            }
                        }
                    }
                }
            }
            //尝试下载或加载音频文件
            if (audioLists.Count != 0) {
                // Shows the progress panel that holds the slider.
                slider.transform.parent.gameObject.SetActive(true);
                slider.minValue = 0;
                // Sets the total. With five clips the range is 0 to 5, and each finished clip adds
                // 1.
                slider.maxValue = audioLists.Count;
                // Must be true before SetTipText starts, or its loop would end at once and show
                // the retry text.
                sucDownLoad = true;
                // Shows the starting count over the total.
                scheduleText.text = "(" + slider.value + "/" + slider.maxValue + ")";
                // Starts the dot animation that runs for the length of the batch.
                StartCoroutine(SetTipText());
                // All items start at once as parallel coroutines, so they can finish in any order.
                foreach (KeyValuePair<string, string> item in audioLists) {
                    // The cache file is StreamingAssets/Listening/<paper_id>/<key>.wav. Its
                    // presence decides between downloading and loading.
                    string path = Application.streamingAssetsPath + "/Listening/" + examConstanData.paper_id + "/" + item.Key + ".wav";
                    Debug.Log(path);
                    if (!File.Exists(path)) {
                        // DownLoadAudioClip receives the URL and the key. The key is how the clip
                        // is identified later.
                        StartCoroutine(ExamNormalManager.Get.DownLoadAudioClip(item.Value, item.Key, () => {
                            Debug.Log("下载成功-->" + item.Key);
                            // Marks this key done before the count and the completion check.
                            itemDic[item.Key] = true;
                            // Raising the value fires onValueChanged, which refreshes the
                            // percentage text.
                            slider.value++;
                            scheduleText.text = "(" + slider.value + "/" + slider.maxValue + ")";
                            // Completion is checked after every item. Only the callback that flips
                            // the last false entry finds all entries true and calls sucAction.
                            if (IsDownLoadOver(itemDic)) {
                                Debug.Log("下载完成");
                                sucAction?.Invoke();
                            }
                        }, () => {
                            Debug.Log("下载失败-->" + item.Key + ": " + item.Value);
                            // Any failure ends the tip animation with the retry message. The
                            // failed key stays false, so sucAction never runs for this batch.
                            sucDownLoad = false;
                            // Every caller in this file passes null for failAction.
                            failAction?.Invoke();
                        }));
                    }
                    else {
                        // A cached file is loaded by key only, so ExamNormalManager must resolve
                        // the key to the same path.
                        StartCoroutine(ExamNormalManager.Get.LoadAudio (item.Key, () => {
                            Debug.Log("加载成功-->" + item.Key);
                            // Marks the cached item done, the same as a download.
                            itemDic[item.Key] = true;
                            slider.value++;
                            scheduleText.text = "(" + slider.value + "/" + slider.maxValue + ")";
                            // Uses the same completion rule as the download branch.
                            if (IsDownLoadOver(itemDic)) {
                                Debug.Log("下载完成");
                                sucAction?.Invoke();
                            }
                        }, () => {
                            Debug.Log("下载失败-->" + item.Key);
                            // Ends the animation on a load failure, the same as a failed download.
                            sucDownLoad = false;
                            failAction?.Invoke();
                        }));
                    }

                }
            }
            else {
                // A paper with no audio calls sucAction at once, inside the caller's web callback.
                sucAction?.Invoke();
            }
        }
    }

    /// <summary>
    /// Overload for ExaminationData. Keys are "p_t" for paper section p and topic t, and "p_t_q"
    /// for complex question q. Each listeningAudio field is overwritten in place from its URL to
    /// its key, so the scene later finds clips by key.
    /// </summary>
    public void DownLoadAudios(ExaminationData examinationData, Action sucAction = null, Action failAction = null) {
        Dictionary<string, bool> itemDic = new Dictionary<string, bool>();
        Dictionary<string, string> audioLists = new Dictionary<string, string>();
        // With null data or null tp, neither callback runs.
        if (examinationData != null && examinationData.tp != null) {
            foreach (ExaminationPaperDate examinationPaperDate in examinationData.tp) {
                if (examinationPaperDate.topic != null) {
                    foreach (ExaminationTopicDate examinationTopicDate in examinationPaperDate.topic) {
                        if (examinationTopicDate.single != null) {
                            // listenWrite topics take the first title entry as a word and register
                            // its clip from Tools.LoadWordAudio right away. They are not
                            // downloaded or counted.
                            if(examinationTopicDate.typeid == "listenWrite") {
                                examinationTopicDate.single.listeningAudio = examinationTopicDate.single.title[0];
                                ExaminationManager.Get.AddAudioClipByID(examinationTopicDate.single.listeningAudio, Tools.LoadWordAudio(examinationTopicDate.single.listeningAudio));
                            }
                            else if (examinationTopicDate.single.listeningAudio != null && examinationTopicDate.single.listeningAudio.Trim() != "") {
                                // If a topic has listening audio on both single and complex, both
                                // produce the same "p_t" key, and the second Add throws.
                                itemDic.Add(examinationData.tp.IndexOf(examinationPaperDate) + "_" + examinationPaperDate.topic.IndexOf(examinationTopicDate), false);
                                audioLists.Add(examinationData.tp.IndexOf(examinationPaperDate) + "_" + examinationPaperDate.topic.IndexOf(examinationTopicDate), examinationTopicDate.single.listeningAudio);
                                // Replaces the URL with the key only after the URL has been copied
                                // into audioLists.
                                examinationTopicDate.single.listeningAudio = examinationData.tp.IndexOf(examinationPaperDate) + "_" + examinationPaperDate.topic.IndexOf(examinationTopicDate);
                            }
                        }
                        if (examinationTopicDate.complex != null) {
                            if (examinationTopicDate.complex.listeningAudio != null && examinationTopicDate.complex.listeningAudio.Trim() != "") {
                                itemDic.Add(examinationData.tp.IndexOf(examinationPaperDate) + "_" + examinationPaperDate.topic.IndexOf(examinationTopicDate), false);
                                audioLists.Add(examinationData.tp.IndexOf(examinationPaperDate) + "_" + examinationPaperDate.topic.IndexOf(examinationTopicDate), examinationTopicDate.complex.listeningAudio);
                                // Replaces the complex topic's URL with its key after saving the
                                // URL.
                                examinationTopicDate.complex.listeningAudio = examinationData.tp.IndexOf(examinationPaperDate) + "_" + examinationPaperDate.topic.IndexOf(examinationTopicDate);
                            }
                            if (examinationTopicDate.complex.questions != null) {
                                foreach (ExaminationQuestionDate examinationQuestionDate in examinationTopicDate.complex.questions) {
                                    if (examinationQuestionDate.listeningAudio != null && examinationQuestionDate.listeningAudio.Trim() != "") {
                                        // Each complex question with audio becomes its own
                                        // three-part key.
                                        itemDic.Add(examinationData.tp.IndexOf(examinationPaperDate) + "_" + examinationPaperDate.topic.IndexOf(examinationTopicDate) + "_" + examinationTopicDate.complex.questions.IndexOf(examinationQuestionDate), false);
                                        audioLists.Add(examinationData.tp.IndexOf(examinationPaperDate) + "_" + examinationPaperDate.topic.IndexOf(examinationTopicDate) + "_" + examinationTopicDate.complex.questions.IndexOf(examinationQuestionDate), examinationQuestionDate.listeningAudio);
                                        // Replaces the question's URL with its key after saving
                                        // the URL.
                                        examinationQuestionDate.listeningAudio = examinationData.tp.IndexOf(examinationPaperDate) + "_" + examinationPaperDate.topic.IndexOf(examinationTopicDate) + "_" + examinationTopicDate.complex.questions.IndexOf(examinationQuestionDate);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //尝试下载或加载音频文件
            if (audioLists.Count != 0) {
                // Shows the progress panel.
                slider.transform.parent.gameObject.SetActive(true);
                slider.minValue = 0;
                // The total is the number of distinct keys collected above.
                slider.maxValue = audioLists.Count;
                // Must be set before SetTipText starts so the animation runs.
                sucDownLoad = true;
                scheduleText.text = "(" + slider.value + "/" + slider.maxValue + ")";
                // Starts the dot animation for this batch.
                StartCoroutine(SetTipText());
                foreach (KeyValuePair<string, string> item in audioLists) {
                    string path = "";
                    // The extension is taken from the source URL. If it contains neither ".mp3"
                    // nor ".wav", path stays empty, File.Exists returns false, and the clip is
                    // downloaded.
                    if (audioLists[item.Key].Contains(".mp3")) {
                        // The cache lives under
                        // persistentDataPath/ExamListening/<paperID>/<key>.<ext>.
                        path = Application.persistentDataPath + "/ExamListening/" + examinationData.paperID + "/" + item.Key + ".mp3";
                    }
                    else if (audioLists[item.Key].Contains(".wav")) {
                        path = Application.persistentDataPath + "/ExamListening/" + examinationData.paperID + "/" + item.Key + ".wav";
                    }
                    Debug.Log(path);
                    if (!File.Exists(path)) {
                        // Downloads through ExaminationManager using the URL and the key.
                        StartCoroutine(ExaminationManager.Get.DownLoadAudioClip(item.Value, item.Key, () => {
                            Debug.Log("下载成功-->" + item.Key);
                            // Marks this key done before the count and the completion check.
                            itemDic[item.Key] = true;
                            slider.value++;
                            scheduleText.text = "(" + slider.value + "/" + slider.maxValue + ")";
                            // Only the callback that completes the last key finds all entries true
                            // and calls sucAction.
                            if (IsDownLoadOver(itemDic)) {
                                Debug.Log("下载完成");
                                sucAction?.Invoke();
                            }
                        }, () => {
                            Debug.Log("下载失败-->" + item.Key);
                            // A failure stops the animation loop, and the failed key keeps
                            // sucAction from ever running.
                            sucDownLoad = false;
                            failAction?.Invoke();
                        }));
                    }
                    else {
                        // A cached clip is loaded by key only, so ExaminationManager must resolve
                        // it to the same path.
                        StartCoroutine(ExaminationManager.Get.LoadAudio(item.Key, () => {
                            Debug.Log("加载成功-->" + item.Key);
                            // Marks the cached item done.
                            itemDic[item.Key] = true;
                            slider.value++;
                            scheduleText.text = "(" + slider.value + "/" + slider.maxValue + ")";
                            // Uses the same completion rule as the download branch.
                            if (IsDownLoadOver(itemDic)) {
                                Debug.Log("下载完成");
                                sucAction?.Invoke();
                            }
                        }, () => {
                            Debug.Log("下载失败-->" + item.Key);
                            // Ends the animation on a load failure.
                            sucDownLoad = false;
                            failAction?.Invoke();
                        }));
                    }

                }
            }
            else {
                // With no audio to fetch, the success steps run at once.
                sucAction?.Invoke();
            }
        }
    }

    /// <summary>
    /// Returns true only when every entry is true. An empty dictionary also returns true, but both
    /// callers call sucAction directly in that case.
    /// </summary>
    bool IsDownLoadOver(Dictionary<string, bool> dic) {
        foreach (KeyValuePair<string, bool> item in dic) {
            if (!item.Value)
                return false;
        }
        return true;
    }

    /// <summary>
    /// With isRecord false, fetches a new-task paper for the given course, grade and unit.
    /// </summary>
    public void LoadNewTaskExamInationPaper(string courseId, string gradeId, string unitName, bool isRecord, Action action = null, Action errAction = null) {
        if (!isRecord) {
            StartCoroutine(WebTools.GetNewTaskExaminationData(courseId, gradeId, unitName, (string str, bool b) => {
                if (b) {
                    // A parse failure is only logged.
                    if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                        // Keeps the parsed paper.
                        examinationData = ExaminationManager.Get.GetExamNormalData();
                        DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                            // Stops remaining coroutines before setting the task flags.
                            StopAllCoroutines();
                            Director.inExamination = true;
                            Director.inGame = true;
                            // New-task mode sets both isTask and isNewTask, in addition to the
                            // exam flags.
                            Director.isTask = true;
                            Director.isNewTask = true;
                            //进入试卷界面
                            SceneManager.LoadScene("ExaminationScene");
                        }, null);
                    }
                    else {
                        // Parse failure is only logged.
                        Debug.Log("请重试");
                    }
                }
                else {
                    // Logs the fetch failure text.
                    Debug.Log("获取试卷失败: " + str);
                    // Hides the panel and invokes errAction on fetch failure.
                    gameObject.SetActive(false);
                    // Lets the caller react to the failure.
                    errAction?.Invoke();
                }
            }));
        }
    }

    /// <summary>
    /// Same flow as LoadNewTaskExamInationPaper, but the endpoint needs no parameters.
    /// </summary>
    public void LoadNewTaskUnitExamInationPaper(Action action = null, Action errAction = null) {
        StartCoroutine(WebTools.GetNewTaskUnitExaminationData((string str, bool b) => {
            if (b) {
                // A parse failure is only logged.
                if (ExaminationManager.Get.LoadNormalExamPaper(str)) {
                    // Keeps the parsed paper.
                    examinationData = ExaminationManager.Get.GetExamNormalData();
                    DownLoadAudios(ExaminationManager.Get.GetExamNormalData(), () => {
                        // Stops remaining coroutines before setting the task flags.
                        StopAllCoroutines();
                        Director.inExamination = true;
                        Director.inGame = true;
                        // Sets the same task flags as the course version.
                        Director.isTask = true;
                        Director.isNewTask = true;
                        //进入试卷界面
                        SceneManager.LoadScene("ExaminationScene");
                    }, null);
                }
                else {
                    // Parse failure is only logged.
                    Debug.Log("请重试");
                }
            }
            else {
                // Logs the fetch failure text.
                Debug.Log("获取试卷失败: " + str);
                // Hides the panel and invokes errAction on fetch failure.
                gameObject.SetActive(false);
                // Lets the caller react to the failure.
                errAction?.Invoke();
            }
        }));
    }

    /// <summary>
    /// Each cycle lasts four seconds: the base text, then one dot added per second. The flag is
    /// tested only between cycles, so a failure can appear up to four seconds later. After success
    /// this coroutine is stopped by StopAllCoroutines and never reaches the retry message.
    /// </summary>
    IEnumerator SetTipText() {
        while (sucDownLoad) {
            tipText.text = "下载资源中";
            // Adds four dots, one per second, before the flag is tested again.
            for (int i = 0; i < 4; i++) {
                yield return new WaitForSeconds(1f);
                tipText.text += ".";
            }
        }
        // Reached only after sucDownLoad turns false. The retry text stays for three seconds, and
        // then the progress panel is hidden.
        if (!sucDownLoad) {
            tipText.text = "网络不佳，请重试。";
            yield return new WaitForSeconds(3f);
            // Hides the progress panel after the retry message has been shown.
            slider.transform.parent.gameObject.SetActive(false);
        }

    }
}
