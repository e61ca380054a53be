/*
 * Shows homework score statistics for the calendar's date range, either for one subject or for
 * all. Show compares the calendar selection with the stored range and sets IsGetData on a change,
 * and RefreshData stores a subject id. GetData blanks the labels and rows, converts the range
 * through Tools and calls WebTools, passing subjectID when isSubject is set and -1 otherwise.
 * CallBack then fills the three summary labels and builds one row per entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HomeworkPane_ScoreStatistics : MyBase
{
    public Transform prefab;

    private bool isOneDay;
    private DateTime beginTime;
    /// <summary>
    /// Only used in range mode; in single-day mode the request end comes from beginTime.
    /// </summary>
    private DateTime endTime;

    public MyCalendar calendar;
    public TextMeshProUGUI dateText;

    public TextMeshProUGUI correctText;
    public TextMeshProUGUI totalText;
    public TextMeshProUGUI rateText;

    /// <summary>
    /// Stays -1 until RefreshData supplies an id. -1 is also the value sent whenever isSubject is
    /// false.
    /// </summary>
    private int subjectID = -1;
    /// <summary>
    /// When false, the request always uses -1, whatever RefreshData stored.
    /// </summary>
    public bool isSubject;

    private HomeworkTypeData knowledgeData;
    private List<GameObject> subKnowledgeObjs;

    protected override void GetData()
    {
        base.GetData();

        InitList();

        // The local string endTime shadows the DateTime field, so the field appears as
        // this.endTime.
        string starTime = Tools.ConvertDateTimeInt(beginTime).ToString(), endTime;
        if (isOneDay) endTime = Tools.ConvertDateLastTimeInt(beginTime).ToString();
        else endTime = Tools.ConvertDateLastTimeInt(this.endTime).ToString();

        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + this.endTime.ToLongDateString());

        // Both branches share CallBack, so the response is handled the same way whichever id is
        // sent.
        if (isSubject)
        {
            StartCoroutine(WebTools.GetExercisesHomeworkScore(subjectID, starTime, endTime, CallBack));
        }
        else
        {
            StartCoroutine(WebTools.GetExercisesHomeworkScore(-1, starTime, endTime, CallBack));
        }

    }

    /// <summary>
    /// On failure only noDataEvent fires, and the blank labels and empty rows left by InitList
    /// remain.
    /// </summary>
    private void CallBack(bool result,HomeworkTypeData info) {
        if (result)
        {
            hasDataEvent?.Invoke();
            knowledgeData = info;
            SetData(info);
        }
        else
        {
            Debug.Log("<color=red>获取作业得分统计失败</color>");
            noDataEvent?.Invoke();
        }
    }

    private void SetData(HomeworkTypeData info)
    {
        // A null response leaves everything blank. A response with no list entries still fills the
        // summary labels.
        if (info != null)
        {
            correctText.text = info.correct_num.ToString();
            totalText.text = info.total_num.ToString();
            rateText.text = info.rate + "%";
            if (info.list != null && info.list.Count > 0)
            {
                foreach (var item in info.list)
                {
                    InitProgress(item);
                }
            }
        }
    }

    private void InitProgress(HomeworkTypeStruct knowledge)
    {
        // Each clone goes under the template's parent and is activated. Children 0 to 3 take the
        // type, correct count, total count and rate with a % suffix.
        Transform obj = Instantiate(prefab, prefab.parent);
        obj.gameObject.SetActive(true);
        obj.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.type;
        obj.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.correct_num.ToString();
        obj.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.total_num.ToString();
        obj.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text =knowledge.rate + "%" ;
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
        // Clearing the summary labels with the rows keeps a failed fetch from showing the previous
        // totals.
        correctText.text = "";
        totalText.text = "";
        rateText.text = "";
    }

    public override void Show()
    {
        // The out locals shadow the fields. In the same mode, only differing bounds are copied,
        // and the end is ignored in single-day mode. A mode change replaces all three fields, and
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
            // An end later than the current moment is labelled as today; the stored endTime is
            // unchanged.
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
    //初始化
    public override void RefreshData<T>(params T[] values)
    {
        base.RefreshData(values);
        if (values.Length >= 1)
        {
            // values[0] is converted to an int through the int TypeConverter. An equal id returns
            // early, an empty array changes nothing, and this method does not set IsGetData
            // itself.
            int temp = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertTo(values[0], typeof(int));
            if (temp == subjectID) return;
            subjectID = temp;
        }
    }
    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空作业得分统计数据");
        knowledgeData = null;
        // The response and the rows are dropped; the range fields and subjectID stay.
        InitList();
    }
}
