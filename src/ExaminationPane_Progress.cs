/*
 * Lists subject examination records for the date range picked in a calendar, and opens a record
 * when its row is clicked. Show reads the calendar, compares the range with the stored fields and
 * sets IsGetData on any change. GetData clears the old rows, turns the range into two strings
 * through Tools and starts a WebTools coroutine; its callback builds one cloned button per record.
 * A click saves the range into the ExercisesManager singleton, and for subject 2 it can set
 * Data.isSubjectExaminationScore, which the next Show consumes to put that range back into the
 * calendar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System.ComponentModel;

public class ExaminationPane_Progress : MyBase
{
    public Button prefab;

    private bool isOneDay;
    private DateTime beginTime;
    /// <summary>
    /// Only used while isOneDay is false. In single-day mode Show leaves it as it was, and GetData
    /// takes the end bound from beginTime.
    /// </summary>
    private DateTime endTime;

    public MyCalendar calendar;
    public TextMeshProUGUI dateText;

    /// <summary>
    /// Stays -1 until RefreshData supplies an id. Clicks act only for 2 or 3, so with any other
    /// value the rows do nothing.
    /// </summary>
    private int subjectID = -1;

    private ListData<SubjectExaminationRecordData> knowledgeData;
    /// <summary>
    /// Holds the rows cloned by InitProgress. InitList destroys them before each fetch and on
    /// ClearData, so results from different ranges never stack.
    /// </summary>
    private List<GameObject> subKnowledgeObjs;

    protected override void GetData()
    {
        base.GetData();

        InitList();

        // The local string endTime shadows the DateTime field, so the field is reached as
        // this.endTime below. In single-day mode both bounds come from beginTime, so a stale end
        // date cannot widen the query.
        string starTime = Tools.ConvertDateTimeInt(beginTime).ToString(), endTime;
        if (isOneDay) endTime = Tools.ConvertDateLastTimeInt(beginTime).ToString();
        else endTime = Tools.ConvertDateLastTimeInt(this.endTime).ToString();

        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + this.endTime.ToLongDateString());

        // The callback runs when the coroutine completes. On success hasDataEvent fires before the
        // rows are built; on failure only noDataEvent fires, and the list stays empty as InitList
        // left it.
        StartCoroutine(WebTools.GetSubjectExaminationScore(subjectID, starTime, endTime, (result, info) => {
            if (result)
            {
                hasDataEvent?.Invoke();
                knowledgeData = info;
                SetData(info);
            }
            else
            {
                Debug.Log("<color=red>获取测试试卷列表失败</color>");
                noDataEvent?.Invoke();
            }
        }));
    }

    private void SetData(ListData<SubjectExaminationRecordData> info)
    {
        // A null response, a null list or zero records builds no rows.
        if (info != null && info.data != null && info.data.Count > 0)
        {
            foreach (var item in info.data)
            {
                InitProgress(item);
            }
        }
    }


    private void InitProgress(SubjectExaminationRecordData knowledge)
    {
        // Cloning under the template's own parent puts the rows in the same layout. Activating the
        // clone keeps it visible even when the template is inactive.
        Button obj = Instantiate(prefab, prefab.transform.parent);
        obj.gameObject.SetActive(true);
        // Children 0 to 3 of the row take the name, date, spent time and rate, each in the first
        // text component under that child. The rate gets a % suffix.
        obj.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.name;
        obj.transform.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.date;
        obj.transform.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.spendTime;
        obj.transform.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text =knowledge.rate + "%" ;

        // The closure keeps this row's record but reads isOneDay, beginTime and endTime at click
        // time, so the range it saves is the one current when clicked.
        obj.onClick.AddListener(() =>
        {
            if (subjectID == 3)
            {
                //下载试卷
                ExaminationRecordData data = new ExaminationRecordData();
                data.tpName = knowledge.name;
                ExaminationManager.Get.examinationPaperData = null;
                ExaminationManager.Get.examinationRecordData = data;
                Singleton<ExercisesManager>.Instance.IsOneDay = isOneDay;
                Singleton<ExercisesManager>.Instance.BeginTime = beginTime;
                Singleton<ExercisesManager>.Instance.EndTime = endTime;
                // GameObject.Find returns only active objects, while Transform.Find also finds
                // inactive children, so the download panel can stay hidden until now. InitSlider
                // runs before the panel is activated and the load starts.
                Exam_DownLoadAssetsCtrl exam_DownLoad = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
                exam_DownLoad.InitSlider();
                exam_DownLoad.gameObject.SetActive(true);
                exam_DownLoad.LoadSubjectExamination(knowledge.rid, true);
            }
            else if (subjectID == 2)
            {
                //加载试卷
                Singleton<ExercisesManager>.Instance.Mold = 5;
                Singleton<ExercisesManager>.Instance.Rid = knowledge.rid.ToString();
                Singleton<ExercisesManager>.Instance.IsOneDay = isOneDay;
                Singleton<ExercisesManager>.Instance.BeginTime = beginTime;
                Singleton<ExercisesManager>.Instance.EndTime = endTime;
                // These flags are set before the scene switch. When Director.isSubject holds, the
                // score flag makes the next Show of this pane restore the saved range.
                Director.inExamination = true;
                Director.inGame = true;
                if (Director.isSubject)
                {
                    Data.isSubjectExaminationScore = true;
                }
                SceneManager.LoadScene("ExercisesScene");
            }

        });
        subKnowledgeObjs.Add(obj.gameObject);
    }

    private void InitList()
    {
        if (subKnowledgeObjs == null)
        {
            subKnowledgeObjs = new List<GameObject>();
        }
        for (int i = 0; i < subKnowledgeObjs.Count; i++)
        {
            Destroy(subKnowledgeObjs[i]);
        }
        subKnowledgeObjs.Clear();
    }

    public override void Show()
    {
        // The flag is consumed once: it is cleared, and calendar.Set runs before calendar.IsOneDay
        // below so that the restored range is what gets read.
        if (Data.isSubjectExaminationScore==true)
        {
            Data.isSubjectExaminationScore = false;
            calendar.Set(Singleton<ExercisesManager>.Instance.IsOneDay, Singleton<ExercisesManager>.Instance.BeginTime, Singleton<ExercisesManager>.Instance.EndTime);
        }
        // The out locals shadow the fields. In the same mode, each bound is copied only if it
        // differs, and the end is ignored in single-day mode. A mode change replaces all three
        // fields and flags a fetch.
        bool result = calendar.IsOneDay(out DateTime beginTime, out DateTime endTime);
        if (result == isOneDay)
        {
            if (beginTime != this.beginTime)
            {
                IsGetData = true;
                this.beginTime = beginTime;
            }
            if (!isOneDay && endTime != this.endTime)
            {
                IsGetData = true;
                this.endTime = endTime;
            }
        }
        else
        {
            IsGetData = true;
            this.isOneDay = result;
            this.beginTime = beginTime;
            this.endTime = endTime;
        }
        dateText.text = "";
        if (isOneDay)
        {
            dateText.text = beginTime.ToShortDateString();
        }
        else
        {
            string dateStr = "";
            // An end later than the current moment is shown as today's date, so a range reaching
            // into the future reads as ending today. The stored endTime is not changed.
            if (endTime > DateTime.Now)
            {
                dateStr = DateTime.Today.ToShortDateString();
            }
            else
            {
                dateStr = endTime.ToShortDateString();
            }
            dateText.text = beginTime.ToShortDateString() + "~" + dateStr;
        }



        base.Show();
    }

    public override void RefreshData<T>(params T[] values)
    {
        base.RefreshData(values);
        if (values.Length >= 1)
        {
            // values[0], of any T, is turned into an int through the int TypeConverter. An equal
            // id returns early, and an empty values array leaves subjectID as it is. This method
            // does not set IsGetData itself.
            int temp = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertTo(values[0], typeof(int));
            if (temp == subjectID) return;
            subjectID = temp;
        }
    }

    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空获取作业试卷列表数据");
        knowledgeData = null;
        // The cached response and the rows go, but the range fields are kept.
        InitList();
    }
}
