/*
 * Connects a ZCalendar's events so that day cells get flags from monthly records fetched from a
 * server, and so that selected dates are tracked. When the calendar finishes loading, or the
 * component is re-enabled, InitMonthlyRecords takes the shown month from a static cache or
 * requests it by account, year and month. InitZCalendarDayItem then sets each matching day's
 * IsHaveWrong, IsHaveExam and IsHaveHomeword flags. All of this is skipped unless
 * Director.isSubject is set. The handlers subscribed in Awake are removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using ZTools;

public class ZCalendarDemo : MonoBehaviour {
    public ZCalendar zCalendar;

    public DateTime beginTime = DateTime.Today;
    public DateTime endTime;
    int yearNow;
    int monthNow;
    bool isInit;
    /// <summary>
    /// Because it is static, cached months outlive this instance and scene loads; each key is Year,
    /// an underscore, then Month.
    /// </summary>
    static Dictionary<string, List<MonthlyRecordsData>> monthlyRecordsDic = new Dictionary<string, List<MonthlyRecordsData>>();
    private void Awake() {
        DateTime dateTime = DateTime.Now;
        yearNow = dateTime.Year;
        monthNow = dateTime.Month;
        zCalendar.UpdateDateEvent += ZCalendar_UpdateDateEvent;
        zCalendar.ChoiceDayEvent += ZCalendar_ChoiceDayEvent;
        zCalendar.RangeTimeEvent += ZCalendar_RangeTimeEvent;
        zCalendar.CompleteEvent += ZCalendar_CompleteEvent;
    }

    private void Start() {
        isInit = true;
    }

    /// <summary>
    /// On first activation OnEnable runs before Start, so isInit skips that first call and only
    /// later re-enables load records.
    /// </summary>
    void OnEnable() {
        if (isInit) {
            if (!Director.isSubject)
                return;
            InitMonthlyRecords();
        }
    }

    public void ZCalendar_CompleteEvent() {
        if (!Director.isSubject)
            return;
        // Stops any fetch still running for a month shown earlier. Its callback reads the
        // calendar's current Year and Month, so otherwise it would cache and apply old data under
        // the newly shown month.
        StopAllCoroutines();
        Debug.Log("ZCalendar加载结束");
        InitMonthlyRecords();
    }

    void InitMonthlyRecords() {
        if (monthlyRecordsDic.ContainsKey(zCalendar.ZCalendarController.Year + "_" + zCalendar.ZCalendarController.Month)) {
            InitZCalendarDayItem(monthlyRecordsDic[zCalendar.ZCalendarController.Year + "_" + zCalendar.ZCalendarController.Month]);
        } else {
            StartCoroutine(GetMonthlyRecords(zCalendar.ZCalendarController.Year, zCalendar.ZCalendarController.Month, (bool b, ListData<MonthlyRecordsData> data) => {
                if (b) {
                    // The current month is never cached, so its records are requested again each
                    // time; other months are requested once and then served from the dictionary.
                    if (zCalendar.ZCalendarController.Year != yearNow || zCalendar.ZCalendarController.Month != monthNow) {
                        monthlyRecordsDic.Add(zCalendar.ZCalendarController.Year + "_" + zCalendar.ZCalendarController.Month, new List<MonthlyRecordsData>());
                        monthlyRecordsDic[zCalendar.ZCalendarController.Year + "_" + zCalendar.ZCalendarController.Month].AddRange(data.data);
                    }
                    InitZCalendarDayItem(data.data);
                }
            }));
        }
    }

    void InitZCalendarDayItem(List<MonthlyRecordsData> monthlyRecordsDataList) {
        if (!Director.isSubject)
            return;
        foreach (var item in zCalendar.ZCalendarController.GetAllItem()) {
            if (item.Month == zCalendar.ZCalendarController.Month) {
                // Days with no record keep their existing flags. A day that matches more than one
                // record makes SingleOrDefault throw.
                var singleData = monthlyRecordsDataList.Where(obj => obj.day == item.Day).SingleOrDefault();
                if (singleData != null) {
                    item.IsHaveWrong = singleData.topic == 1;
                    item.IsHaveExam = singleData.autoTp == 1;
                    item.IsHaveHomeword = singleData.tp == 1;
                }
            }
        }
    }

    public IEnumerator GetMonthlyRecords(int year, int month, Action<bool, ListData<MonthlyRecordsData>> action) {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("year", year);
        form.AddField("month", month);
        WWW postData = new WWW(Constants.GetMonthlyRecordsUrl, form);

        // form.data is the encoded body, logged after the URL to show the request as one string;
        // the request itself is still sent as a POST.
        byte[] formData = form.data;
        string result = Encoding.UTF8.GetString(formData, 0, formData.Length);

        Debug.Log(postData.url + "?" + result);

        yield return postData;

        if (!string.IsNullOrEmpty(postData.error)) {
            Debug.Log("获取月做题记录失败：" + postData.error);
            action?.Invoke(false, null);
        } else {
            Debug.Log("月做题记录: " + postData.text);
            // Success needs the response's code field to equal 1; any other code reports false
            // with null data, the same as a network error.
            int code = int.Parse(LitJson.JsonMapper.ToObject(postData.text)["code"].ToJson());
            if (code == 1) {
                action?.Invoke(true, JsonUtility.FromJson<ListData<MonthlyRecordsData>>(postData.text));
            } else {
                action?.Invoke(false, null);
            }
        }
    }

    void ZCalendar_RangeTimeEvent(ZCalendarDayItem arg1, ZCalendarDayItem arg2) {
        Debug.Log(string.Format("选择的时间区间：{0}到{1}", arg1.Day, arg2.Day));
        // A range sets both ends, while a single-day choice below moves only beginTime and leaves
        // endTime as it was.
        beginTime = arg1.dateTime;
        endTime = arg2.dateTime;
    }

    void ZCalendar_ChoiceDayEvent(ZCalendarDayItem obj) {

        Debug.Log(string.Format("选择的日期：{0}", obj.Day));
        Debug.Log(Tools.ConvertDateTimeInt(obj.dateTime) + "   " + Tools.ConvertDateLastTimeInt(obj.dateTime));

        beginTime = obj.dateTime;
    }

    void ZCalendar_UpdateDateEvent(ZCalendarDayItem obj) {
    }

    private void OnDestroy() {
        zCalendar.UpdateDateEvent -= ZCalendar_UpdateDateEvent;
        zCalendar.ChoiceDayEvent -= ZCalendar_ChoiceDayEvent;
        zCalendar.RangeTimeEvent -= ZCalendar_RangeTimeEvent;
        zCalendar.CompleteEvent -= ZCalendar_CompleteEvent;
    }

}
