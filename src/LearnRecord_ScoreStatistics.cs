/*
 * Switches a score panel between a one-day view and an all-days view and tracks the chosen day as
 * a long-date string plus an int timestamp. GetData registers a callback on the all-days view, so
 * a picked date becomes the current day and the one-day view opens for it. A subject change clears
 * both views and passes them the new subject ID.
 */
using System.ComponentModel;
using TMPro;
using UnityEngine;

public class LearnRecord_ScoreStatistics : MyBase
{
    private string timeString = System.DateTime.Today.ToString("D");
    /// <summary>
    /// Stays -1 until a date is picked through TimeString, and the one-day view receives it as it
    /// is.
    /// </summary>
    private int timestamp = -1;
    public ScoreStatistics_All scoreStatistics_All;
    public ScoreStatistics_OneDay scoreStatistics_OneDay;
    public GameObject moreBtnObj;
    public GameObject backBtnObj;
    public TextMeshProUGUI datetimeText;
    private int subjectID;

    private string TimeString
    {
        set
        {
            // The value is parsed twice: once for the shown long-date text and once for the
            // timestamp. A string that cannot be parsed throws before any field changes.
            timeString = System.DateTime.Parse(value).ToString("D");
            datetimeText.text = timeString;
            timestamp = Tools.ConvertDateTimeInt(System.DateTime.Parse(value));
            OnBackBtnEvent();
        }
    }

    protected override void GetData()
    {
        base.GetData();
        hasDataEvent?.Invoke();
        scoreStatistics_All.SetEvent((_time) => { TimeString = _time; });
        OnBackBtnEvent();
    }

    public override void RefreshData<T>(params T[] values)
    {
        base.RefreshData(values);
        if (values.Length >= 1)
        {
            int _subjectid = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertTo(values[0], typeof(int));
            if (_subjectid == subjectID)
                return;
            ClearData();
            scoreStatistics_OneDay.RefreshData(_subjectid);
            scoreStatistics_All.RefreshData(_subjectid);
            subjectID = _subjectid;
        }
    }

    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空得分统计数据");

        scoreStatistics_OneDay.ClearData();
        scoreStatistics_All.ClearData();
        // Set after the base call, so GetData runs on the next Show even when IsLoopGetData makes
        // the base return early.
        IsGetData = true;
    }

    #region BTN
    public void OnMoreBtnEvent()
    {
        scoreStatistics_OneDay.Close();
        scoreStatistics_All.Show();
        backBtnObj.SetActive(true);
        moreBtnObj.SetActive(false);
        datetimeText.gameObject.SetActive(false);
    }

    public void OnBackBtnEvent()
    {
        scoreStatistics_All.Close();
        scoreStatistics_OneDay.Show(timestamp, timeString);
        backBtnObj.SetActive(false);
        moreBtnObj.SetActive(true);
        datetimeText.gameObject.SetActive(true);
    }
    #endregion
}
