/*
 * Shows homework question-type statistics for the calendar's date range: overall correct, total
 * and rate labels, plus one row per type. Show compares the calendar selection with the stored
 * range and sets IsGetData on a change. GetData blanks the labels and rows, converts the range
 * through Tools and requests the data through a WebTools coroutine; its callback fills the labels
 * and builds the rows. No subject id is involved, and the rows have no click action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HomeworkPane_Knowledge : MyBase
{
    public Transform prefab;

    private bool isOneDay;
    private DateTime beginTime;
    /// <summary>
    /// Only used in range mode; in single-day mode GetData derives the end bound from beginTime.
    /// </summary>
    private DateTime endTime;

    public MyCalendar calendar;
    public TextMeshProUGUI dateText;

    public TextMeshProUGUI correctText;
    public TextMeshProUGUI totalText;
    public TextMeshProUGUI rateText;

    /// <summary>
    /// Last successful response, kept until ClearData.
    /// </summary>
    private HomeworkTypeData knowledgeData;
    private List<GameObject> subKnowledgeObjs;

    protected override void GetData()
    {
        base.GetData();

        InitList();

        // The local string endTime shadows the DateTime field, hence this.endTime below. In
        // single-day mode both request bounds come from beginTime.
        string starTime = Tools.ConvertDateTimeInt(beginTime).ToString(), endTime;
        if (isOneDay) endTime = Tools.ConvertDateLastTimeInt(beginTime).ToString();
        else endTime = Tools.ConvertDateLastTimeInt(this.endTime).ToString();

        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + this.endTime.ToLongDateString());

        // On failure only noDataEvent fires, and the labels and rows stay blank as InitList left
        // them.
        StartCoroutine(WebTools.GetExercisesHomeworkType(starTime, endTime, (result, info) => {
            if (result)
            {
                hasDataEvent?.Invoke();
                knowledgeData = info;
                SetData(info);
            }
            else
            {
                Debug.Log("<color=red>获取作业题型分布失败</color>");
                noDataEvent?.Invoke();
            }
        }));
    }

    private void SetData(HomeworkTypeData info)
    {
        // A null response leaves everything blank. A non-null one with an empty list still fills
        // the three summary labels.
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
        // Each clone goes under the template's parent and is activated. Children 0 to 3 receive
        // the type, correct count, total count and rate with a % suffix.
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
        // Previous rows are destroyed and the list is cleared, so the next response never adds to
        // old rows.
        for (int i = 0; i < subKnowledgeObjs.Count; i++)
        {
            Destroy(subKnowledgeObjs[i]);
        }
        subKnowledgeObjs.Clear();
        // Blanking the summary labels here means a failed or empty fetch never shows the previous
        // range's totals.
        correctText.text = "";
        totalText.text = "";
        rateText.text = "";
    }

    public override void Show()
    {
        // In the same mode, only bounds that differ are copied, and the end is ignored in
        // single-day mode. A mode change replaces all three fields. Either kind of change sets
        // IsGetData.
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
            // A range ending after the current moment is labelled as ending today; the stored
            // field keeps the real end.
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
        Debug.Log("清空作业题型分布数据");
        knowledgeData = null;
        // The response is dropped and the rows and labels are blanked; the range fields are kept.
        InitList();
    }
}
