/*
 * Holds two date pickers, one for a single day and one for a range, with a toggle for each that
 * decides which picker is visible. IsOneDay reads the chosen dates back from the picker's
 * ZCalendarDemo component. Set writes dates into a picker and makes it visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MyCalendar : MyBase
{
    public ZTools.ZCalendar zCalendar_day;
    public ZTools.ZCalendar zCalendar_days;
    public Toggle dayToggle;
    public Toggle daysToggle;

    private void Start()
    {
        // Existing listeners are removed first so each handler is attached once.
        daysToggle.onValueChanged.RemoveAllListeners();
        dayToggle.onValueChanged.RemoveAllListeners();
        daysToggle.onValueChanged.AddListener(DaysToggleEvent);
        dayToggle.onValueChanged.AddListener(DayToggleEvent);
    }

    public override void Show()
    {
        // Show does not call the base, so GetData never runs here. It only hides the no-data
        // overlay and activates the object.
        UnityUISingleton<MyInfo>.Instance.CloseNoData();
        gameObject.SetActive(true);
    }

    void DaysToggleEvent(bool value)
    {
        // The bool is ignored, so any value change on this toggle shows the range picker.
        zCalendar_days.gameObject.SetActive(true);
        zCalendar_day.gameObject.SetActive(false);
    }
    void DayToggleEvent(bool value)
    {
        zCalendar_days.gameObject.SetActive(false);
        zCalendar_day.gameObject.SetActive(true);
    }

    /// <summary>
    /// 获取当前日期信息
    /// </summary>
    /// <param name="beginDate"></param>
    /// <param name="endDate"></param>
    /// <returns>True:单日，False:区间</returns>
    public bool IsOneDay(out DateTime beginDate, out DateTime endDate)
    {
        beginDate = DateTime.Today;
        // In single-day mode endDate stays today, because only the range picker supplies an end
        // date.
        endDate = DateTime.Today;
        if (dayToggle.isOn)
            beginDate = zCalendar_day.GetComponent<ZCalendarDemo>().beginTime;
        else
        {
            beginDate = zCalendar_days.GetComponent<ZCalendarDemo>().beginTime;
            endDate = zCalendar_days.GetComponent<ZCalendarDemo>().endTime;
        }
        return dayToggle.isOn;
    }

    /// <summary>
    /// 设置当前日期
    /// </summary>
    public void Set(bool value, DateTime beginDate, DateTime endDate)
    {
        // Setting isOn can fire the toggle listeners, and the active states are then set
        // explicitly for the chosen mode.
        dayToggle.isOn = value;
        if (value)
        {
            zCalendar_day.GetComponent<ZCalendarDemo>().beginTime = beginDate;
            zCalendar_days.gameObject.SetActive(false);
            zCalendar_day.gameObject.SetActive(true);
        }
        else
        {
            zCalendar_days.GetComponent<ZCalendarDemo>().beginTime = beginDate;
            zCalendar_days.GetComponent<ZCalendarDemo>().endTime = endDate;
            zCalendar_days.gameObject.SetActive(true);
            zCalendar_day.gameObject.SetActive(false);
        }
    }
}
