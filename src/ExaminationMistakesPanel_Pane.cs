/*
 * Base for the mistake panes, holding the shared dropdown, panels and optional date filter. When
 * the static isTime flag is set, OnEnable and SetTime read a range from the calendar. GetDataDic
 * then adds that range as b_ts and e_ts to each request dictionary the subclasses build.
 * Subclasses override the two button handlers and reuse the no-records dialog.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ExaminationMistakesPanel_Pane : MonoBehaviour
{
    /// <summary>
    /// Static, so the date filter setting is shared by every pane.
    /// </summary>
    public static bool isTime;

    public TextMeshProUGUI timeText;
    public TMP_Dropdown dropdown;
    public GameObject examPanel;
    public GameObject loodObj;
    public MyCalendar calendar;
    public TextMeshProUGUI dateText;

    public DateTime beginTime;
    public DateTime endTime;
    public bool isOneDay;

    /// <summary>
    /// Total mistakes counted by a subclass. onExamButtonClicked uses it to build the count
    /// options.
    /// </summary>
    protected int mistakeCount;

    protected virtual void OnEnable()
    {
        if (isTime)
        {
            var result = calendar.IsOneDay(out DateTime b, out DateTime e);
            isOneDay = result;
            beginTime = b;
            endTime = e;

            dateText.text = "";
            if (isOneDay)
            {
                dateText.text = beginTime.ToShortDateString();
            }
            else
            {
                var ext = "";
                // A range that ends in the future is shown only up to today.
                if (endTime > DateTime.Now)
                {
                    ext = DateTime.Today.ToShortDateString();
                }
                else
                {
                    ext = endTime.ToShortDateString();
                }
                dateText.text = beginTime.ToShortDateString() + "~" + ext;
            }
        }
        else
        {
            dateText.text = "-";
        }
    }

    /// <summary>
    /// Refreshes the range fields without updating dateText.
    /// </summary>
    public void SetTime()
    {
        if (isTime)
        {
            var result = calendar.IsOneDay(out DateTime b, out DateTime e);
            isOneDay = result;
            beginTime = b;
            endTime = e;
        }
    }

    public virtual void onExamButtonClicked()
    {

    }

    public virtual void onOkButtonCikcked()
    {

    }

    protected void ConfirmDialog()
    {
        CoreEngine.Get.ConfirmDialog("没有错题记录",
           () => { CoreEngine.Get.confirmDialog.gameObject.SetActive(false); },
        () => { });
    }

    protected Dictionary<string, string> GetDataDic(Dictionary<string, string> dataDic)
    {
        if (isTime)
        {
            var b = Tools.ConvertDateTimeInt(beginTime).ToString();
            // For a single day, the end timestamp is taken from beginTime, so both bounds use the
            // same date. Dictionary.Add throws on a key that already exists, so each call needs a
            // fresh dictionary, and every caller builds one.
            var e = Tools.ConvertDateLastTimeInt(isOneDay ? beginTime : endTime).ToString();
            Debug.Log("开始时间：" + beginTime.ToLongDateString());
            Debug.Log("截至时间：" + endTime.ToLongDateString());
            dataDic.Add("b_ts", b);
            dataDic.Add("e_ts", e);
        }
        return dataDic;
    }
}
