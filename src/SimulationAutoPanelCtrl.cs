/*
 * Runs the automatic paper-selection mock exam screen. Start sets up the selector, reads any
 * unfinished exercise paper saved for the account, and loads the exam history into recordCtrl. The
 * start button stays disabled until recordCtrl reports a toggled record. Exercise mode either
 * resumes the saved paper or builds a new one from the selector. Starting an exam loads the
 * selected record's paper JSON, either cached or from the server. Each successful load resets and
 * shows exam_DownLoadAssetsCtrl before handing it the paper data.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// 自动选卷模拟考面板控制
/// </summary>
public class SimulationAutoPanelCtrl : MonoBehaviour
{
    /// <summary>
    /// GetLastExercisePaper fills these once in Start, and they decide whether exercise mode offers
    /// to resume.
    /// </summary>
    private bool isExistsExercisePaper = false;
    private ExamConstanData lastExerciesePaper = null;

    public ExamPanelTipCtrl tipCtrl;
    public SimulationPanelSelectorCtrl selectorCtrl;
    public ExamRecordCtrl recordCtrl;
    public Button exerciseButton;
    public Button examButton;
    public Button scoreButton;
    public Button startButton;
    public ExamRecordsData recordsData;
    public GameObject gradeRecordPanelObj;
    public GameObject simulationPanelObj;
    public Slider slider;
    public Text sliderText;
    public Text tipText;
    public Text scheduleText;
    private bool sucDownLoad;
    public Exam_DownLoadAssetsCtrl exam_DownLoadAssetsCtrl;

    // Start is called before the first frame update
    void Start()
    {
        selectorCtrl.Init();
        GetLastExercisePaper();

        // The Image overlay marks the disabled state; the callback below mirrors the toggle,
        // enabling the button and hiding the overlay when it is on.
        startButton.interactable = false;
        startButton.transform.Find("Image").gameObject.SetActive(true);
        recordCtrl.toggleCallBack = ((b) =>
        {
            if (b)
            {
                startButton.interactable = true;
                startButton.transform.Find("Image").gameObject.SetActive(false);
            }
            else
            {
                startButton.interactable = false;
                startButton.transform.Find("Image").gameObject.SetActive(true);
            }
        });

        // If the history request fails, recordCtrl.Init is not called.
        StartCoroutine(
            WebTools.GetHistoryExamRecord(0, (str, b) =>
            {
                Debug.Log("获取历史记录: " + str);
                if (b)
                {
                    recordsData = JsonUtility.FromJson<ExamRecordsData>(str);
                    recordCtrl.Init(recordsData, 0);
                }
            }));
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void GetLastExercisePaper()
    {
        // The saved paper is read from streamingAssetsPath/<account>/Paper/ExerciseData/0.json,
        // and isExistsExercisePaper records whether that load succeeded.
        string exerciseDataPath = "/" + Data.loginData.data.account + "/Paper/ExerciseData/";
        if (Tools.LoadJson(Application.streamingAssetsPath + exerciseDataPath, "0.json", out lastExerciesePaper))
        {
            isExistsExercisePaper = true;
        }
        else
        {
            isExistsExercisePaper = false;
        }
    }

    public void OnExerciseModelButton()
    {
        // These flags are set on the shared ExamManagerBase instance before any paper loads:
        // exercise mode is on, answer viewing and true exercise mode are off.
        ExamManagerBase.Instance.isExerciseModel = true;
        ExamManagerBase.Instance.isLookAnswer = false;
        ExamManagerBase.Instance.isTrueExerciseModel = false;
        if (isExistsExercisePaper && lastExerciesePaper != null)
        {
            //弹出是否继续上次练习试卷的提示窗
            GetPaperSimilarityData.PaperSimilarityData.PaperData pd = selectorCtrl.GetPaperData(lastExerciesePaper.paper_id);

            // The first callback resumes the saved paper and the second calls GetNormalPaper(0).
            // The return below stops the direct generation path from also running.
            tipCtrl.SetContent("温馨提示", "系统检测到您的账号存在上次没有做完的试卷。是否继续上次试卷进行答题。", "如果开始新的试卷，未完成试卷的记录将消失！", "未完成试卷：\n新的试卷：" + selectorCtrl.GetPaperData().paper_name, () =>
            {
                //false 继续上一次的练习卷生成
                Debug.Log("继续上次模拟试卷");
                ExamNormalManager.Get.paperName = pd != null ? pd.paper_name : "";
                // On a failed load, only a log line is written.
                if (ExamNormalManager.Get.LoadNormalExamPaper(lastExerciesePaper))
                {
                    exam_DownLoadAssetsCtrl.InitSlider();
                    exam_DownLoadAssetsCtrl.gameObject.SetActive(true);
                    exam_DownLoadAssetsCtrl.LoadAssets(ExamNormalManager.Get.GetExamNormalData());
                }
                else
                {
                    Debug.Log("请重试");
                }
            },//继续上一次的练习卷生成
            () =>
            {
                //true  重新生成随机试卷
                Debug.Log("重新生成一张试卷");

                GetNormalPaper(0);
            });//新的生成一张新的练习卷
            return;
        }

        Debug.Log("直接生成试卷");
        GetNormalPaper(0);
    }
    //考试模式按钮
    public void OnExamButtonClicked()
    {
        ExamManagerBase.Instance.isExerciseModel = false;
    }

    // 获取考试对应各科的基础数据
    private void GetNormalPaper(int pattren)
    {
        // Nothing happens when the selector has no selected paper.
        GetPaperSimilarityData.PaperSimilarityData.PaperData pd = selectorCtrl.GetPaperData();
        if (pd != null)
        {
            ExamNormalManager.Get.paperName = pd.paper_name;
            // The save that follows writes the selection to <account>/Custom/0.json, which
            // SimulationPanelSelectorCtrl.SetDropDown reads back to preselect it.
            Debug.Log("1");
            //保存自定义内容
            Tools.SaveData(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Custom/", "0.json", pd);

            //获取学段 年级 地区
            PaperElementData e = new PaperElementData();
            e.paper_level = pd.test_level;//学段
            e.district = pd.paper_area;//地区
            e.year = pd.paper_year;//年份
            // e.type is the last dash-separated part of paper_id; for example, "a-b-c" gives "c",
            // and an id with no dash gives the whole id.
            string[] ss = pd.paper_id.Split('-');
            e.type = ss[ss.Length - 1];//试卷状态

            exam_DownLoadAssetsCtrl.InitSlider();
            exam_DownLoadAssetsCtrl.gameObject.SetActive(true);
            exam_DownLoadAssetsCtrl.LoadPaper(pd.paper_id, pattren);
        }
    }

    //获得真实的考试数据
    public void CreateExamPaper()
    {
        // Requests a paper for the selected id with argument 1. On success, a record with is_test
        // 0 and the raw JSON is added to recordCtrl; on failure, the returned text becomes the tip
        // message.
        StartCoroutine(WebTools.GetSimulationExamPaper(selectorCtrl.GetPaperData().paper_id, 1, (paperStr, b) =>
        {
            if (b)
            {
                ExamRecordsData recordsData = JsonUtility.FromJson<ExamRecordsData>(paperStr);
                recordCtrl.AddNewRecord(new ExamRecordsData.RecordData()
                {
                    paper_name = selectorCtrl.GetPaperData().paper_name,
                    paper_type = selectorCtrl.GetPaperData().paper_type,
                    is_test = 0
                }, paperStr, 0);
            }
            else
            {
                tipCtrl.SetContent("温馨提示", paperStr, () =>
                {
                    tipCtrl.gameObject.SetActive(false);
                });
            }
        }));
    }

    public void OnStartExamButtonClicked()
    {
        ExamManagerBase.Instance.isLookAnswer = false;
        //开始考试
        if (recordCtrl.GetSelectedItem() != null)
        {

            ExamNormalManager.Get.paperName = recordCtrl.GetSelectedItem().GetRecordData().paper_name;

            // A record that already holds paper JSON is loaded directly. Otherwise the paper is
            // fetched by the record's paper_id and loaded the same way.
            if (recordCtrl.GetSelectedItem().GetPaperJson() != null)
            {
                if (ExamNormalManager.Get.LoadNormalExamPaper(recordCtrl.GetSelectedItem().GetPaperJson()))
                {
                    exam_DownLoadAssetsCtrl.InitSlider();
                    exam_DownLoadAssetsCtrl.gameObject.SetActive(true);
                    exam_DownLoadAssetsCtrl.LoadAssets(ExamNormalManager.Get.GetExamNormalData());
                }
                else
                {
                    Debug.Log("请重试");

                    // On a load failure a system tip is shown whose confirm action hides it; the
                    // ?. skips the tip when no instance exists.
                    TipPanelInstance.Instance?.SetContent("系统提示", "初始化试卷失败，请重试。", () =>
                    {
                        TipPanelInstance.Instance.HideTipPanel();
                    }, () =>
                    {

                    }, true, false);
                }
            }
            else
            {
                StartCoroutine(WebTools.GetHistorySimulationPaper(recordCtrl.GetSelectedItem().GetRecordData().paper_id, (str, b) =>
                {
                    if (b)
                    {
                        if (ExamNormalManager.Get.LoadNormalExamPaper(str))
                        {
                            exam_DownLoadAssetsCtrl.InitSlider();
                            exam_DownLoadAssetsCtrl.gameObject.SetActive(true);
                            exam_DownLoadAssetsCtrl.LoadAssets(ExamNormalManager.Get.GetExamNormalData());
                        }
                        else
                        {
                            Debug.Log("请重试");

                            TipPanelInstance.Instance?.SetContent("系统提示", "初始化试卷失败，请重试。", () =>
                            {
                                TipPanelInstance.Instance.HideTipPanel();
                            }, () =>
                            {

                            }, true, false);
                        }
                    }
                    else
                    {
                        Debug.Log("请重试");

                        TipPanelInstance.Instance?.SetContent("系统提示", "获取试卷信息失败，请重试。", () =>
                        {
                            TipPanelInstance.Instance.HideTipPanel();
                        }, () =>
                        {

                        }, true, false);
                    }

                }));
            }

        }
    }

    public void OnRecordButtonClicked()
    {
        // modelCode is set to 0 before the record panel is activated, and then this panel is
        // hidden.
        GradeRecordPanelCtrl.modelCode = 0;
        gradeRecordPanelObj.SetActive(true);
        simulationPanelObj.SetActive(false);
    }
}
