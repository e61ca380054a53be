/*
 * Shows one day's answer statistics for a subject. Show activates the panel, sets the heading and
 * timestamp, then GetData clears earlier rows, shows the loading object and starts a web request
 * coroutine. On success the callback fills the summary texts and clones the prefab row once per
 * list entry; on failure it fires noDataEvent. RefreshData sets the subject used by the next
 * request.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ScoreStatistics_OneDay : MonoBehaviour
{
    public UIEvent.SimpleEvent noDataEvent;
    public UIEvent.SimpleEvent hasDataEvent;
    public GameObject loadingObj;
    private TodayTopicsData dayTopicsData;//数据;
    public TextMeshProUGUI accuracyText;//正确率;
    public TextMeshProUGUI totalText; //完成;
    public TextMeshProUGUI correct_numText;  //正确;
    public TextMeshProUGUI dateTimeText;//高光时刻;
    public Transform prefab;

    private List<GameObject> objs;
    /// <summary>
    /// Both start at 0 and are sent with the request; subjectID must be set through RefreshData
    /// before Show to query a given subject.
    /// </summary>
    int subjectID=0;
    int timestamp=0;

    private void Start()
    {

    }
    private void Update()
    {
    }
    public void RefreshData(int value)
    {
        subjectID=value;
    }
    public void Show(int _timestamp,string timeString)
    {
        gameObject.SetActive(true);
        dateTimeText.text=timeString+"的成绩";
        timestamp=_timestamp;
        GetData();
    }

    private void GetData()
    {
        // Old rows are destroyed before the request, so the previous day's rows are gone whether
        // or not the reply succeeds.
        DeleteObjs();
        loadingObj.SetActive(true);
        StartCoroutine(WebTools.GetTodaytopics(timestamp, subjectID
            , (s, data) =>
              {
                    loadingObj.SetActive(false);
                    // Loading is hidden for both outcomes; on success the summary is filled before
                    // the rows are built.
                    if (s)
                    {
                        hasDataEvent?.Invoke();
                        dayTopicsData = data;
                        SetDayData(); //设置数据;
                        SetDetailData();
                    }
                    else
                    {
                        noDataEvent?.Invoke();
                    }
                }
        ));
    }
    void SetDayData() //设置顶部的数据;
    {
        if (dayTopicsData != null)
        {
            accuracyText.text=dayTopicsData.accuracy.ToString()+"%";
            totalText.text=dayTopicsData.total.ToString();
            correct_numText.text=dayTopicsData.correct_num.ToString();
        }
    }

    void SetDetailData()
    {
        if (dayTopicsData != null && dayTopicsData.list.Count > 0)
        {
            for (int i = 0; i < dayTopicsData.list.Count; i++)
            {
                TodayTopicsStruct tempData = dayTopicsData.list[i];
                CreateDetail(tempData);
            }
        }
    }

    void CreateDetail(TodayTopicsStruct topic)
    {
        // Clones are placed beside the prefab under its parent, and the prefab itself never enters
        // objs, so DeleteObjs leaves it in place. Children 0 to 3 must hold difficulty, accuracy,
        // total and correct count in that order.
        Transform transform = Instantiate(prefab, prefab.parent);
        transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text=topic.diff.ToString();
        transform.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text=topic.accuracy.ToString()+"%";
        transform.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text=topic.total.ToString();
        transform.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text=topic.correct_num.ToString();
        if (objs==null)
        {
            objs=new List<GameObject>();
        }
        objs.Add(transform.gameObject);
    }

    void DeleteObjs()
    {
        // Summary texts return to 0, without a percent sign, until new data arrives.
        accuracyText.text="0";
        totalText.text="0";
        correct_numText.text="0";
        if (objs!=null&&objs.Count > 0)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                Destroy(objs[i]);
            }
            objs.Clear();
        }
    }
    public void Close()
    {
        gameObject.SetActive(false);
        hasDataEvent?.Invoke();
        loadingObj.SetActive(false);
    }
    public void ClearData()
    {
        dayTopicsData = null;
    }
}
