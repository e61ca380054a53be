/*
 * Drives the exam menu: it initialises the paper selector, shows the exercise button only when the
 * server grants the account the EXAM permission, and starts papers. The exercise path looks for an
 * unfinished exercise of the selected paper's type and, through the tip panel, lets the user
 * continue it or start fresh. The assessment path starts the selected paper directly. Starting a
 * paper saves the selection to Custom/1.json, which ExamPanelSelectPaperCtrl reads back to restore
 * it, and hands the paper id and pattern to the download controller.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ExampanelCtrl : MonoBehaviour
{
    //习题按钮
    public Button exerciseButton;
    //技能考核按钮
    public Button examButton;
    //模拟试卷报告按钮
    public Button scoreReportButton;

    public ExamPanelSelectPaperCtrl selectPaperCtrl; //技能考核试卷选择

    public ExamPanelTipCtrl tipCtrl;//提示UI

    private bool isExistsExercisePaper = false; //是否存在习题数据

    public ExamConstanData lastExerciesePaper; //最后做的习题模板

    public GameObject gradeRecordPanelObj;

    public Exam_DownLoadAssetsCtrl exam_DownLoadAssetsCtrl;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        selectPaperCtrl.Init();

        //根据账号获取权限
        isExistsExercisePaper = false; //是否存在习题
        StartCoroutine(WebTools.GetSpecialAccount("EXAM", Data.loginData.data.account, (b) =>
        {
            exerciseButton.gameObject.SetActive(b);
        }));
    }

    /// <summary>
    /// 获取最后的习题
    /// </summary>
    private void GetLastExercisePaper()
    {
        // Looks for Paper/ExerciseData/1.json under the account; the overload below adds a
        // type-code prefix to the file name.
        if (Tools.LoadJson(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/", "1.json", out lastExerciesePaper))
        {
            isExistsExercisePaper = true;
        }
        else
        {
            isExistsExercisePaper = false;
        }
    }

    private void GetLastExercisePaper(string type)
    {
        // For example, type code sw reads sw_1.json; isExistsExercisePaper reports whether loading
        // succeeded.
        if (Tools.LoadJson(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/", type + "_1.json", out lastExerciesePaper))
        {
            isExistsExercisePaper = true;
        }
        else
        {
            isExistsExercisePaper = false;
        }
    }

    /// <summary>
    /// 习题按钮点击回调
    /// </summary>
    public void OnExerciseButtonClicked()
    {
        ExamManagerBase.Instance.isExerciseModel = true;
        ExamManagerBase.Instance.isLookAnswer = false;
        ExamManagerBase.Instance.isTrueExerciseModel = true;

        // Cleared first so that a paper left over from an earlier click can't pass the check
        // below.
        lastExerciesePaper = null;
        var data = selectPaperCtrl.GetPaperData();
        if (data == null)
        {
            return;
        }
        // The type code is the part after the last dash of paper_id, so A-B-SW gives sw; an id
        // with no dash is used whole.
        string[] strs = data.paper_id.Split('-');
        string typeCode = strs[strs.Length - 1].ToLower(); //试卷类型代码 sw,ls,ks
        GetLastExercisePaper(typeCode);
        if (isExistsExercisePaper && lastExerciesePaper != null)
        {
            var data1 = selectPaperCtrl.GetPaperData(lastExerciesePaper.paper_id);
            string des = "";
            if (data1 != null)
            {
                des = "未完成试卷：" + data1.paper_name;
            }
            // Continue loads the saved exercise and enters the ExamReady scene only if loading
            // succeeds; new builds the currently selected paper with pattern 0.
            tipCtrl.SetContent("温馨提示", "系统检测到您的账号存在上次没有做完的试卷。是否继续上次试卷进行答题。", "如果开始新的试卷，未完成试卷的记录将消失！", des + "\n新的试卷：" + selectPaperCtrl.GetPaperData().paper_name, () =>
            {
                Debug.Log("继续上次模拟试卷");
                ExamNormalManager.Get.paperName = data1 != null ? data1.paper_name : "";
                if (ExamNormalManager.Get.LoadNormalExamPaper(lastExerciesePaper))
                {
                    SceneManager.LoadScene("ExamReady");
                }
                else
                {
                    Debug.Log("请重试");
                }
            }, () =>
            {
                Debug.Log("重新生成一张试卷");
                //生成新试卷
                GetNormalPaper(0);
            });
        }
        else
        {
            Debug.Log("直接生成试卷");
            GetNormalPaper(0);
        }
    }

    /// <summary>
    /// 技能考核点击回调
    /// </summary>
    public void OnExamButtonClicked()
    {
        ExamManagerBase.Instance.isExerciseModel = false;
        ExamManagerBase.Instance.isLookAnswer = false;
        ExamManagerBase.Instance.pattern = 1;
        if (!Director.isTask)
        {//在此处初始化任务反馈的成绩数据
            Data.InitTaskExamScoreData();
        }
        GetNormalPaper(1);
    }

    /// <summary>
    /// 点击生成试卷
    /// </summary>
    private void GetNormalPaper(int pattren)
    {
        //根据试卷选择组件获取试卷

        GetPaperSimilarityData.PaperSimilarityData.PaperData data = selectPaperCtrl.GetPaperData();
        //加载试卷
        if (data != null)
        {
            // Nothing is started when the selector has no paper.
            ExamNormalManager.Get.paperName = data.paper_name;
            Debug.Log("<color=white>试卷：</color>" + data.paper_name);
            //保存自定义试卷信息
            Tools.SaveData(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Custom/", "1.json", data);

            // The progress slider is reset, then shown, before LoadPaper starts with the chosen
            // pattern.
            exam_DownLoadAssetsCtrl.InitSlider();
            exam_DownLoadAssetsCtrl.gameObject.SetActive(true);

            exam_DownLoadAssetsCtrl.LoadPaper(data.paper_id, pattren, null);
        }
    }

    /// <summary>
    /// 学习报告点击回调
    /// </summary>
    public void OnScoreReportButtonClicked()
    {
        // Sets the record panel's mode to 1, then swaps this panel for that one.
        GradeRecordPanelCtrl.modelCode = 1;
        gradeRecordPanelObj.SetActive(true);
        gameObject.SetActive(false);
    }
}
