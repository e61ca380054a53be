/*
 * Lists per-day study statistics for one subject as rows cloned from a template. Show activates
 * the object and, when nothing is cached, fetches calendar data for the subject id set by
 * RefreshData. On success the rows are sorted by date and created, and each row's click passes its
 * date to clickEvent; on failure or an empty list noDataEvent fires. The fetched list stays cached
 * until ClearData, so later Show calls only re-raise noDataEvent for an empty cache.
 */
using System.Collections.Generic;
using static DelegateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static UIEvent;

public class ScoreStatistics_All : MonoBehaviour
{


    public SimpleDelegateString clickEvent;

    /// <summary>
    /// 没有数据
    /// </summary>
    public SimpleEvent noDataEvent;

    /// <summary>
    /// 有数据
    /// </summary>
    public SimpleEvent hasDataEvent;

    public GameObject loadingObj;

    public Transform prefab;

    private List<GameObject> objs;

    /// <summary>
    /// 数据
    /// </summary>
    private ListData<StudyCalendarData> listData;


    private void Start()
    {


    }

    private void Update()
    {

    }


    /// <summary>
    /// 显示
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        GetData();
    }

    private int subjectID;
    private void GetData()
    {
        // Cached data is not rebuilt, so a subject set later by RefreshData shows only after
        // ClearData empties the cache.
        if (listData == null)
        {
            loadingObj.SetActive(true);
            // Rows from an earlier fetch are destroyed first so a refetch does not duplicate them.
            DeleteObjs();
            StartCoroutine(WebTools.GetStudyCalendar(subjectID, (result, data) =>
            {
                loadingObj.SetActive(false);
                if (result)
                {
                    // hasDataEvent fires on any successful reply; an empty list then makes
                    // CreateDetails fire noDataEvent.
                    hasDataEvent?.Invoke();
                    listData = data;
                    CreateDetails();
                }
                else
                {
                    noDataEvent?.Invoke();
                }
            }));
        }
        else
        {
            if (listData.data.Count <= 0)
            {
                noDataEvent?.Invoke();
            }
        }
    }

    /// <summary>
    /// 创建详情
    /// </summary>
    private void CreateDetails()
    {
        if (listData != null)
        {
            if (listData.data.Count > 0)
            {
                // Rows are ordered by comparing the date text, and sorting in place keeps that
                // order in the cached list.
                listData.data.Sort((_data1, _data2) => _data1.date.CompareTo(_data2.date));
                foreach (var temp in listData.data)
                {
                    CreateDetail(temp);
                }
            }
            else
            {
                noDataEvent?.Invoke();
            }
        }
    }

    private void CreateDetail(StudyCalendarData data)
    {
        // Each row goes just before the last child of the template's parent, so after the sorted
        // loop rows read in ascending order above it.
        Transform obj = Instantiate(prefab, prefab.parent);

        obj.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = data.date;
        obj.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = data.accuracy.ToString() + "%";
        obj.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text = data.total.ToString();
        obj.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text = data.correct_num.ToString();
        //放到合计后面
        obj.SetSiblingIndex(obj.parent.childCount-2);
        //注册按钮事件
        obj.GetComponent<Button>().onClick.AddListener(() =>
        {
            Debug.Log("查看" + data.date + "的数据");
            clickEvent?.Invoke(data.date);
        });
        obj.gameObject.SetActive(true);
        if (objs == null)
        {
            objs = new List<GameObject>();
        }
        objs.Add(obj.gameObject);
    }

    /// <summary>
    /// 设置时间选择事件
    /// </summary>
    /// <param name="_event"></param>
    public void SetEvent(SimpleDelegateString _event)
    {
        clickEvent = _event;
    }

    /// <summary>
    /// 删除所有对象
    /// </summary>
    private void DeleteObjs()
    {
        if (objs != null && objs.Count > 0)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                Destroy(objs[i]);
            }
            objs.Clear();
        }
    }

    /// <summary>
    /// 更新科目数据
    /// </summary>
    /// <param name="value"></param>
    public void RefreshData(int value)
    {
        // Only stores the id; GetData uses it on its next request.
        subjectID = value;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        //无数据图片关闭
        hasDataEvent?.Invoke();
        loadingObj.SetActive(false);
    }

    /// <summary>
    /// 清空数据
    /// </summary>
    public void ClearData()
    {
        // Emptying the cache makes the next Show fetch again and rebuild the rows.
        listData = null;
    }
}
