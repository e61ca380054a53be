/*
 * Builds a table of exam question counts per textbook version and unit for one subject over the
 * date range picked in the calendar. Show reads the calendar and sets IsGetData whenever the
 * day-or-range mode, the start or (in range mode) the end has changed, then fills the date label.
 * GetData clears the old rows, converts the range to the integer form WebTools expects and
 * requests the data. On success, each unit of each version gets one row cloned from the prefab
 * template. RefreshData switches the subject, and ClearData drops the rows and the cached result.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using System;
using TMPro;
public class ExaminationPane_Knowledge : MyBase
{
    /// <summary>
    /// Hidden template row. Clones are placed under its parent, and the layout rebuild targets that
    /// parent's parent.
    /// </summary>
    public Transform prefab;
    int subjectID = -1;

    private bool isOneDay;
    private DateTime beginTime;
    private DateTime endTime;
    public MyCalendar calendar;
    public TextMeshProUGUI dateText;

    ListData<SubjectExaminationTitltData> knowledgeData;

    /// <summary>
    /// Every row cloned by InitProgress, tracked so that InitList can destroy them before the next
    /// fill.
    /// </summary>
    private List<GameObject> subKnowledgeObjs;
    #region Basic
    protected override void GetData()
    {
        base.GetData();
        InitList();
        string beginTimeStr = Tools.ConvertDateTimeInt(beginTime).ToString();
        // In one-day mode endTime is ignored and the end of beginTime's day is sent, so the
        // request covers exactly that day.
        string endTimeStr = Tools.ConvertDateLastTimeInt(isOneDay ? beginTime : endTime).ToString();
        Debug.Log("开始时间："+beginTime.ToLongDateString());
        Debug.Log("截至时间："+endTime.ToLongDateString());
        StartCoroutine(WebTools.GetSubjectExaminationTitle(subjectID, beginTimeStr, endTimeStr, (result, info) =>
        {
            if (result)
            {
                // The data event fires before the rows are built and before knowledgeData is
                // stored.
                hasDataEvent?.Invoke();
                knowledgeData = info;
                SetData(info);
               
            }
            else
            {
                Debug.Log("<color=red>获取作业题源分布失败</color>");
                noDataEvent?.Invoke();
            }
        }));
    }

    private void SetData(ListData<SubjectExaminationTitltData> info)
    {
        // A failed parse or an empty result builds no rows and skips the layout rebuild.
        if (info != null && info.data != null && info.data.Count > 0)
        {
            foreach (var item in info.data)
            {
                foreach (var knowledge in item.units)
                {
                    // Each unit row repeats its version name, so a version with three units yields
                    // three rows with the same first cell.
                    InitProgress(item.verName, knowledge);
                }
            }
            // Rebuilt once after all rows exist rather than once per row.
            StartCoroutine(Tools.UpdateLayout(prefab.parent.parent.GetComponent<RectTransform>(), null));
        }
    }

    /// <summary>
    /// The template's children are read by position: 0 version name, 1 unit name, 2 total, 3 right
    /// count. Reordering the template's children changes which value lands in which cell.
    /// </summary>
    private void InitProgress(string name,SubjectExaminationTitltStruct knowledge)
    {
        var prog = Instantiate(prefab, prefab.parent);
        prog.gameObject.SetActive(true);
   
        prog.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = name;
        prog.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.unit;
        prog.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text =knowledge.total.ToString();
        prog.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.right.ToString();
        subKnowledgeObjs.Add(prog.gameObject);
    }

    private void InitList()
    {
        // Created on first use, so ClearData or GetData can run before any row exists.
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
        bool isDay = calendar.IsOneDay(out DateTime begin, out DateTime end);
        // Mode unchanged: only changed bounds trigger a refetch, and in one-day mode a different
        // end date alone does not.
        if (isDay == isOneDay)
        {
            if (begin != beginTime)
            {
                IsGetData = true;
                beginTime = begin;
            }
            if (!isOneDay && end != endTime)
            {
                IsGetData = true;
                endTime = end;
            }
        }
        else
        {
            // Switching between a single day and a range always refetches and takes both bounds
            // from the calendar.
            IsGetData = true;
            isOneDay = isDay;
            beginTime = begin;
            endTime = end;
        }
        dateText.text = "";
        if (isOneDay)
        {
            dateText.text = beginTime.ToShortDateString();
        }
        else
        {
            string nowStr = "";
            // The label caps the end at today. A range ending next month shows start~today's date,
            // while a past end shows as is.
            if (endTime > DateTime.Now)
            {
                nowStr = DateTime.Today.ToShortDateString();
            }
            else
            {
                nowStr = endTime.ToShortDateString();
            }
            dateText.text = beginTime.ToShortDateString() + "~" + nowStr;
        }
        // Runs after IsGetData is set, so the base class sees this call's result.
        base.Show();
    }


    public override void RefreshData<T>(params T[] values)
    {
        base.RefreshData(values);
        if (values.Length >= 1)
        {
            // values[0] is converted to int through the type converter, so any value it can
            // convert to an int is accepted as the subject id.
            int id = ((int)TypeDescriptor.GetConverter(typeof(int))
           .ConvertTo(values[0], typeof(int)));

            // Same subject: the id is left alone. base.RefreshData has already run by this point.
            if (id == subjectID)
                return;
            subjectID = id;
        }
    }
    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空作业题型分布数据");
        knowledgeData = null;
        InitList();
    }
    #endregion

}
