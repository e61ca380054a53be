/*
 * Lets the user pick a course, grade and unit from Data.taskCourseList through three cascading
 * dropdowns, then starts a new-task exam. Each dropdown has a placeholder at option 0, so each
 * stored index is the dropdown value minus 1, and -1 means nothing is chosen. Choosing a course
 * refills the grade list and hides the unit list, and choosing a grade refills the unit list.
 * onButtonClicked checks all three choices and asks for confirmation. onYesButtonClicked then runs
 * SetPlanConfig, SetBookShelf and SetBook in that order, where each step may wait for a web call
 * first. The static isclick flag blocks a second start while one is running.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TaskCoursePane : MonoBehaviour
{
    public GameObject Bar_Hint;

    public TMP_Dropdown courseDrop;
    public TMP_Dropdown gradeDrop;
    public TMP_Dropdown unitDrop;

    private int courseIdx = 0;
    private int gradeIdx = 0;
    private int unitIdx = 0;

    private TaskCourseData courseData;
    private TaskGradeData gradeData;

    private bool Show_hint = false;

    /// <summary>
    /// Static, so it is shared by every instance of this pane.
    /// </summary>
    private static bool isclick = false;
    private Exam_DownLoadAssetsCtrl exam_DownLoadAssetsCtrl;

    private void OnEnable()
    {
        InitDropdown();
        isclick = false;
    }

    private void InitDropdown()
    {
        gradeDrop.gameObject.SetActive(false);
        unitDrop.gameObject.SetActive(false);

        courseDrop.options.Clear();
        TMP_Dropdown.OptionData emp = new TMP_Dropdown.OptionData();
        emp.text = "空";
        courseDrop.options.Add(emp);

        for (int i = 0; i < Data.taskCourseList.Count; i++)
        {
            emp = new TMP_Dropdown.OptionData();
            emp.text = Data.taskCourseList[i].courseName;
            courseDrop.options.Add(emp);
        }

        // The caption text is written after the value is set so that the caption reads as a prompt
        // rather than the placeholder option.
        courseDrop.value = 0;
        courseDrop.captionText.text = "课本";
        courseIdx = -1;

        courseDrop.onValueChanged.AddListener(courseDropListenValueChanged);
    }

    public void courseDropListenValueChanged(int index)
    {
        if (!gradeDrop.gameObject.activeSelf)
        {
            gradeDrop.gameObject.SetActive(true);
        }

        if (unitDrop.gameObject.activeSelf)
        {
            unitDrop.gameObject.SetActive(false);
        }

        gradeDrop.options.Clear();
        // Removing listeners before adding one keeps exactly one grade handler after each course
        // change.
        gradeDrop.onValueChanged.RemoveAllListeners();

        // For example, dropdown value 2 gives courseIdx 1, which is the second course. Value 0
        // gives -1 and hides both lower lists.
        courseIdx = index - 1;
        if (courseIdx >= 0)
        {
            courseData = Data.taskCourseList[courseIdx];
            TMP_Dropdown.OptionData emp = new TMP_Dropdown.OptionData();
            emp.text = "空";
            gradeDrop.options.Add(emp);

            for (int i = 0; i < courseData.grade.Count; i++)
            {
                emp = new TMP_Dropdown.OptionData();
                emp.text = courseData.grade[i].gradeName;
                gradeDrop.options.Add(emp);
            }

            gradeDrop.captionText.text = "年级";
            gradeDrop.value = 0;
            gradeIdx = -1;

            gradeDrop.onValueChanged.AddListener(gradeDropListenValueChanged);
        }
        else
        {
            gradeDrop.gameObject.SetActive(false);
            unitDrop.gameObject.SetActive(false);
        }
    }

    public void gradeDropListenValueChanged(int index)
    {
        if (!unitDrop.gameObject.activeSelf)
        {
            unitDrop.gameObject.SetActive(true);
        }
        unitDrop.options.Clear();
        unitDrop.onValueChanged.RemoveAllListeners();

        // Uses the same offset as the course list. The unit list is filled from the units of the
        // chosen grade.
        gradeIdx = index - 1;
        if (gradeIdx >= 0)
        {
            gradeData = courseData.grade[gradeIdx];
            TMP_Dropdown.OptionData emp = new TMP_Dropdown.OptionData();
            emp.text = "空";
            unitDrop.options.Add(emp);

            for (int i = 0; i < gradeData.units.Count; i++)
            {
                emp = new TMP_Dropdown.OptionData();
                emp.text = gradeData.units[i];
                unitDrop.options.Add(emp);
            }

            unitDrop.captionText.text = "单元";
            unitDrop.value = 0;
            unitIdx = -1;
            unitDrop.onValueChanged.AddListener(unitListenValueChanged);
        }
        else
        {
            unitDrop.gameObject.SetActive(false);
        }
    }

    public void unitListenValueChanged(int index)
    {
        unitIdx = index - 1;
        if (unitIdx >= 0)
        {
            UnityEngine.Debug.Log(gradeData.units[unitIdx]);
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// If a hint is already showing, the flag is only cleared. The pending CloseHint then sees
    /// false and keeps the hint up for another 5 seconds.
    /// </summary>
    public void SetHint(string str)
    {
        Bar_Hint.GetComponent<TextMeshProUGUI>().text = str;
        if (Show_hint)
        {
            Show_hint = false;
        }
        else
        {
            Bar_Hint.SetActive(true);
            Show_hint = true;
            Invoke("CloseHint", 5f);
        }
    }

    /// <summary>
    /// Example: SetHint at 0 s schedules a close at 5 s. A second SetHint at 2 s clears the flag.
    /// At 5 s the close re-arms itself for 10 s, and the hint hides at 10 s.
    /// </summary>
    private void CloseHint()
    {
        if (Show_hint)
        {
            Show_hint = false;
            Bar_Hint.SetActive(false);
        }
        else
        {
            Show_hint = true;
            Invoke("CloseHint", 5f);
        }
    }

    public void onButtonClicked()
    {
        if(isclick)
        {
            return;
        }
        // The checks run in order, so only the first missing choice is reported.
        if(courseIdx < 0)
        {
            SetHint("请选择课本");
            return;
        }
        if(gradeIdx < 0)
        {
            SetHint("请选择年级");
            return;
        }
        if(unitIdx < 0)
        {
            SetHint("请选择单元");
            return;
        }

        CoreEngine.Get.ConfirmDialog("请确定选择信息是否正确，如果信息有误检测会有误差，请确定是否正确",
            delegate
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
                StartCoroutine(onYesButtonClicked());
            },
            delegate
            {
                // Only the cancel path clears isclick here. The confirm path leaves it set until
                // SetBook fails or OnEnable runs again.
                isclick = false;
                CoreEngine.Get.confirmDialog.SetActive(false);
            },
             true
            );
    }

    private IEnumerator onYesButtonClicked()
    {
        isclick = true;
        // Looks up the download view by its path under "Canvas". If any part is missing, a null
        // reference exception is thrown.
        exam_DownLoadAssetsCtrl = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
        exam_DownLoadAssetsCtrl.InitSlider();
        exam_DownLoadAssetsCtrl.gameObject.SetActive(true);

        // Each yield returns control to Unity, so the activated download view can be drawn before
        // LoadWordBundle runs.
        yield return new WaitForSeconds(0.02f);

        AssetbundleManager.LoadWordBundle();

        yield return new WaitForSeconds(0.1f);

        // Replaces the current paper with one whose did is "-1" and whose name is empty.
        ExaminationPaperData paperData = new ExaminationPaperData();
        paperData.did = "-1";
        paperData.tpName = "";
        ExaminationManager.Get.examinationPaperData = paperData;
        // Any pending task's score object is dropped so the start test is not kept as that task's unit exam.
        Data.newTaskScoreObj = null;
        SetPlanConfig();
    }

    private void SetPlanConfig()
    {
        // The config is stored locally before the request. The server is called only when the
        // value is not already 1.
        if (Data.taskConfig != 1)
        {
            Data.taskConfig = 1;
            StartCoroutine(WebTools.SetPlanConfig(1, () =>
            {
                SetBookShelf();
            }));
        }
        else
        {
            SetBookShelf();
        }
    }

    private void SetBookShelf()
    {
        // A shelf entry is added only when the book is found and not yet on the shelf. In every
        // case the chain ends in SetBook.
        if (Data.FindBookNameAndType(gradeData.courseId, out string bookName, out string bookType))
        {
            if (Data.FindBookShelf(bookName, int.Parse(bookType)) == null)
            {
                // int.Parse throws on a non-numeric bookType. Round-tripping through it normalises
                // the text, for example "07" becomes "7".
                Data.bookShelfList.Add(new TaskBookShelfData(int.Parse(bookType).ToString(), bookName));
                StartCoroutine(WebTools.SetBookShelf((_bool) =>
                {
                    // SetBook runs whatever result the shelf request reports.
                    SetBook();
                }));
            }
            else
            {
                SetBook();
            }
        }
        else
        {
            SetBook();
        }
    }

    private void SetBook()
    {
        // The last callback runs when loading fails. It closes the book panel, clears
        // Director.isNewTask and isclick, and shows a dialog.
        exam_DownLoadAssetsCtrl.LoadNewTaskExamInationPaper(gradeData.courseId, gradeData.gradeId.ToString(), gradeData.units[unitIdx], false, null, () =>
        {
            PageManager.Get.loadBookPanel.SetActive(false);
            Director.isNewTask = false;
            isclick = false;
            CoreEngine.Get.ConfirmDialog("试卷不存在", new UnityAction(() =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }), new UnityAction(() =>
            {
            }), false);
        });
    }
}
