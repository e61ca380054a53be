/*
 * Draws per-date problem counts for a subject as a two-series bar chart, with each day's total in
 * series 0 and its rate in series 1. Replies are cached by subject ID, and GetData redraws from
 * the cache or sends a request. A reply for a subject that is no longer current is dropped without
 * being cached. RefreshData clears the chart when the subject changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using XCharts;

public class LearnRecord_TopicCount : MyBase
{
    private int subjectID = -1;
    private Dictionary<int, ListData<TopicCountData>> topicCountDataDic;
    public BarChart chart;

    private void Awake()
    {
        if (chart)
        {
            // Sets the first two palette colors, one for each of the two series.
            chart.theme.colorPalette[0] = new Color32(98, 155, 230, 255);
            chart.theme.colorPalette[1] = new Color32(255, 170, 42, 255);
        }
    }

    protected override void GetData()
    {
        base.GetData();
        if (topicCountDataDic == null || !topicCountDataDic.ContainsKey(subjectID))
        {
            int requestID = subjectID;
            void CallBack(bool result, ListData<TopicCountData> info)
            {
                if (result)
                {
                    if (topicCountDataDic == null)
                        topicCountDataDic = new Dictionary<int, ListData<TopicCountData>>();

                    // Dropped before caching, so a late reply for another subject is requested
                    // again when that subject is shown.
                    if (requestID != subjectID)
                        return;

                    if (info == null || info.data == null || info.data.Count <= 0)
                    {
                        noDataEvent?.Invoke();
                        return;
                    }
                    else
                        hasDataEvent?.Invoke();

                    topicCountDataDic[requestID] = info;
                    SetData(info);
                }
                else
                {
                    Debug.Log("<color=red>获取做题统计失败</color>");
                }
            }

            StartCoroutine(WebTools.GetTopicCount(subjectID, CallBack));
        }
        else
        {
            hasDataEvent?.Invoke();
            SetData(topicCountDataDic[subjectID]);
        }

    }

    private void SetData(ListData<TopicCountData> info)
    {
        //Chart
        chart.ClearData();
        if (info != null && info.data != null && info.data.Count > 0)
        {
            //对list进行排序
            info.data.Sort((TopicCountData _data1, TopicCountData _data2) =>
            {
                return _data1.date.CompareTo(_data2.date);
            });
            //导入数据到chart
            foreach (TopicCountData data in info.data)
            {
                // Each record adds one x-axis label and one value to each series, so all three
                // lists keep the same length.
                chart.AddXAxisData(data.date);
                chart.AddData(0, data.total);
                chart.AddData(1, data.rate);
            }
        }
    }

    public override void RefreshData<T>(params T[] values)
    {
        base.RefreshData(values);
        if (values.Length >= 1)
        {
            int _subjectid = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertTo(values[0], typeof(int));
            if (_subjectid == subjectID)
                return;

            chart.ClearData();
            subjectID = _subjectid;
        }
    }

    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空薄弱知识点分析数据");
        // Only the data cache is cleared. The chart keeps its bars until the next SetData or
        // subject change.
        topicCountDataDic?.Clear();
    }
}
