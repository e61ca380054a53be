/*
 * Lists homework papers for the calendar's date range as buttons that start a paper download. Show
 * restores the calendar once from the ExercisesManager singleton when Data.isExaminationScore is
 * set, then reads the calendar and sets IsGetData when the range changes. GetData clears the old
 * buttons, converts the range through Tools and calls WebTools; its callback builds one button per
 * record. A click stores the current range into ExercisesManager before loading, and that restore
 * reads it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class HomeworkPane_Progress : MyBase
{
    public Button prefab;

    private bool isOneDay;
    private DateTime beginTime;
    /// <summary>
    /// Only used in range mode; single-day requests take both bounds from beginTime.
    /// </summary>
    private DateTime endTime;

    public MyCalendar calendar;
    public TextMeshProUGUI dateText;

    private ListData<HomeworkRecordData> knowledgeData;
    /// <summary>
    /// Buttons cloned by InitProgress, destroyed by InitList before each fetch and on ClearData.
    /// </summary>
    private List<GameObject> subKnowledgeObjs;

    protected override void GetData()
    {
        base.GetData();

        InitList();

        // The local string endTime shadows the DateTime field, which is why the field is written
        // as this.endTime.
        string starTime = Tools.ConvertDateTimeInt(beginTime).ToString(), endTime;
        if (isOneDay) endTime = Tools.ConvertDateLastTimeInt(beginTime).ToString();
        else endTime = Tools.ConvertDateLastTimeInt(this.endTime).ToString();

        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + this.endTime.ToLongDateString());

        // On success the rows are built after hasDataEvent fires. On failure only noDataEvent
        // fires, and the list stays empty.
        StartCoroutine(WebTools.GetExercisesHomeworkRecordList(starTime, endTime, (result, info) => {
            if (result)
            {
                hasDataEvent?.Invoke();
                knowledgeData = info;
                SetData(info);
            }
            else
            {
                Debug.Log("<color=red>获取作业试卷列表失败</color>");
                noDataEvent?.Invoke();
            }
        }));
    }

    private void SetData(ListData<HomeworkRecordData> info)
    {
        // A null response, a null list or an empty list builds no buttons.
        if (info != null && info.data != null && info.data.Count > 0)
        {
            foreach (var item in info.data)
            {
                InitProgress(item);
            }
        }
    }

    private void InitProgress(HomeworkRecordData knowledge)
    {
        // The clone goes under the template's parent and is activated. Only the first text
        // component in the whole button receives the paper name.
        Button obj = Instantiate(prefab, prefab.transform.parent);
        obj.gameObject.SetActive(true);
        obj.GetComponentInChildren<TextMeshProUGUI>().text = knowledge.name;

        // The closure keeps this record and reads the range fields at click time. The paper data
        // is nulled and a record carrying only the name is set before loading.
        obj.onClick.AddListener(() => {
            ExaminationRecordData data = new ExaminationRecordData();
            data.tpName = knowledge.name;
            ExaminationManager.Get.examinationPaperData = null;
            ExaminationManager.Get.examinationRecordData = data;
            Singleton<ExercisesManager>.Instance.IsOneDay = isOneDay;
            Singleton<ExercisesManager>.Instance.BeginTime = beginTime;
            Singleton<ExercisesManager>.Instance.EndTime = endTime;
            // Transform.Find also reaches inactive children, unlike GameObject.Find, so the
            // download panel can stay hidden until a click. The slider is reset before the panel
            // shows, and the load gets the record id as a string.
            Exam_DownLoadAssetsCtrl exam_DownLoad = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
            exam_DownLoad.InitSlider();
            exam_DownLoad.gameObject.SetActive(true);
            exam_DownLoad.LoadExamInationPaper(knowledge.id.ToString(), true);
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
        // The flag is cleared so the restore happens once. calendar.Set must run before
        // calendar.IsOneDay below so that the restored range is the one read.
        if (Data.isExaminationScore == true)
        {
            Data.isExaminationScore = false;
            calendar.Set(Singleton<ExercisesManager>.Instance.IsOneDay, Singleton<ExercisesManager>.Instance.BeginTime, Singleton<ExercisesManager>.Instance.EndTime);
        }
        // The out locals shadow the fields. In the same mode, only bounds that differ are copied,
        // with the end ignored in single-day mode. A mode change replaces all three fields, and
        // either change sets IsGetData.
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
            // An end later than the current moment is shown as today's date; endTime itself is
            // kept.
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

    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空获取作业试卷列表数据");
        knowledgeData = null;
        // The cached response and the buttons go, while the range fields remain.
        InitList();
    }
}
