/*
 * Shows one toggle per unit of the exercise book for the current subject, book version and grade,
 * plus an all toggle kept in step both ways. Switching all sets every toggle. A single toggle
 * turns all on when every unit is on, and off when any one goes off. The exam button joins the ids
 * of checked units with underscores into ExercisesManager.ExamUnits. Subject 3 then opens the
 * download pane to build a custom paper, and subject 2 loads the exercises scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class ExercisesUnitPanel : MonoBehaviour
{ 
    /// <summary>
    /// 全选按钮
    /// </summary>
    public Toggle allToggle;
    /// <summary>
    /// 复制选择按钮
    /// </summary>
    public Toggle toggle;
    /// <summary>
    /// 选择列表
    /// </summary>
    private List<Toggle> toggleList;
    /// <summary>
    /// Compared against the subject_bookVersion_grade key in Init; when the two are equal, Init
    /// returns before rebuilding.
    /// </summary>
    private string initStr;
    private ExercisesBook exercisesBook;

    private void Start()
    {
        allToggle.onValueChanged.RemoveAllListeners();
        allToggle.onValueChanged.AddListener(onAllToggleChangeed);
    }

    /// <summary>
    /// Runs Init each time the panel is shown.
    /// </summary>
    private void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        string str = Singleton<ExercisesManager>.Instance.SubjectID + "_" + Singleton<ExercisesManager>.Instance.GradeData.bookVerId + "_" + Singleton<ExercisesManager>.Instance.GradeData.gradeId;
        // The book is fetched before the key check, so exercisesBook is refreshed even when the
        // toggle list is left as it is.
        exercisesBook = Singleton<OtherInfoManager>.Instance.GetExercisesBook(Singleton<ExercisesManager>.Instance.GradeData.baseId);

        if (str.Equals(initStr))
        {
            return;
        }

        if (toggleList == null)
        {
            toggleList = new List<Toggle>();
        }

        // Order matters here: all toggles are hidden and switched off before the loop reactivates
        // only as many as the book has units.
        InitList();
        SetList();
        allToggle.isOn = false;
        // Toggles are reused by index, and new ones are cloned only past the end. With 3 toggles
        // and 5 units, two are created; with 5 toggles and 3 units, the last two stay hidden.
        for (int i = 0; i < exercisesBook.data.Count; i++)
        {
            //创建toggle
            if (toggleList.Count <= i)
            {
                Toggle objTemp = Instantiate<Toggle>(toggle, toggle.transform.parent);
                toggleList.Add(objTemp);
                objTemp.onValueChanged.AddListener(onToggleChangeed);
                objTemp.gameObject.SetActive(true);
            }
            else
            {
                toggleList[i].gameObject.SetActive(true);
                toggleList[i].isOn = false;
            }
            toggleList[i].GetComponentInChildren<TextMeshProUGUI>().text = exercisesBook.data[i].name;
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// 重置toggle列表状态
    /// </summary>
    private void InitList()
    {
        for (int i = 0; i < toggleList.Count; i++)
        {
            toggleList[i].gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// 重置toggle列表
    /// </summary>
    /// <param name="b"></param>
    private void SetList(bool b = false)
    {
        for (int i = 0; i < toggleList.Count; i++)
        {
            toggleList[i].isOn = b;
        }
    }

    /// <summary>
    /// 全部按钮改变
    /// </summary>
    /// <param name="b"></param>
    private void onAllToggleChangeed(bool b)
    {
        // Each toggle set here fires onToggleChangeed. That handler only sets the all toggle to
        // the value it already has, so it never fires again.
        SetList(b);
    }

    /// <summary>
    /// toggle状态改变
    /// </summary>
    /// <param name="b"></param>
    public void onToggleChangeed(bool b)
    {
        if (b)//false变成true
        {
            // Only the first data.Count toggles are checked, so hidden extras are ignored. Any
            // unchecked one leaves the all toggle as it is.
            for (int i = 0; i < exercisesBook.data.Count; i++)
            {
                if (!toggleList[i].isOn)
                {
                    return;
                }
            }
            // Script-added listeners are removed while isOn is set, so the change does not run
            // SetList and re-set every toggle. The handler is then added back.
            allToggle.onValueChanged.RemoveAllListeners();
            allToggle.isOn = true;
            allToggle.onValueChanged.AddListener(onAllToggleChangeed);
        }
        else//true变成false
        {
            if (allToggle.isOn)
            {
                // Same detach pattern: clearing the all toggle here must not switch off the
                // toggles the user left on.
                allToggle.onValueChanged.RemoveAllListeners();
                allToggle.isOn = false;
                allToggle.onValueChanged.AddListener(onAllToggleChangeed);
            }
        }
    }
    
    /// <summary>
    /// 考试按钮按下
    /// </summary>
    public void onExamButtonClicked()
    {
        string str = string.Empty;
        // Example: units with ids 12 and 15 checked give "12_15". With none checked, ExamUnits
        // becomes an empty string.
        for (int i = 0; i < exercisesBook.data.Count; i++)
        {
            if (toggleList[i].isOn)
            {
                //construct selected unit id chain into a string
                ExercisesKnowledge examUnit = exercisesBook.data[i];
                str += examUnit.id;
                str += "_";
            }
        }
        Singleton<ExercisesManager>.Instance.ExamUnits = str.TrimEnd('_');
        Debug.Log(Singleton<ExercisesManager>.Instance.ExamUnits);
        if (Singleton<ExercisesManager>.Instance.SubjectID == 3)
        {
            // Expects a GameObject named Canvas with a DownLoadImage child that carries
            // Exam_DownLoadAssetsCtrl.
            var transform = GameObject.Find("Canvas").transform.Find("DownLoadImage");
            var loadImagePane = transform.GetComponent<Exam_DownLoadAssetsCtrl>();
            loadImagePane.InitSlider();
            loadImagePane.gameObject.SetActive(true);
            ExaminationManager.Get.examinationPaperData = new ExaminationPaperData();
            // The paper title is the course, book and grade names joined with a fixed suffix.
            // Record data is cleared before loading with id -1.
            ExaminationManager.Get.examinationPaperData.tpName = Singleton<ExercisesManager>.Instance.SubjectData.courseName
                + Singleton<ExercisesManager>.Instance.PharseData.bookName
                + Singleton<ExercisesManager>.Instance.GradeData.gradeName
                + " 自选单元";
            ExaminationManager.Get.examinationRecordData = null;
            loadImagePane.LoadSubjectExamination(-1, false, null, null);
        }
        else if (Singleton<ExercisesManager>.Instance.SubjectID == 2)
        {
            // Mold is set before the scene change. Subject ids other than 2 and 3 only store
            // ExamUnits.
            Singleton<ExercisesManager>.Instance.Mold = 5;
            SceneManager.LoadScene("ExercisesScene");
        }
    }
}
