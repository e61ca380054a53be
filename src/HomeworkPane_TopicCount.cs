/*
 * Shows per-knowledge-point homework statistics for the calendar's date range, for one subject or
 * for all, with a popup that can follow the mouse. Show compares the calendar range with the
 * stored one and sets IsGetData on a change. GetData blanks the rows and labels, converts the
 * range through Tools and calls WebTools with subjectID or -1, depending on isSubject. CallBack
 * fills the summary labels and builds one row per entry. In subject mode, a row's first child that
 * carries TopicCountEvent_ExaminationPane is initialised with the entry's type, and Update keeps
 * winObj under the pointer while it is active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HomeworkPane_TopicCount : MyBase
{
    public Transform prefab;

    private bool isOneDay;
    private DateTime beginTime;
    private DateTime endTime;

    public MyCalendar calendar;
    public TextMeshProUGUI dateText;

    public TextMeshProUGUI correctText;
    public TextMeshProUGUI totalText;
    public TextMeshProUGUI rateText;

    /// <summary>
    /// Stays -1 until RefreshData supplies an id, and -1 is what the request sends when isSubject
    /// is false.
    /// </summary>
    private int subjectID = -1;

    /// <summary>
    /// Its rect and camera are what Update uses to turn the pointer position into a world point.
    /// </summary>
    public Canvas canvas;
    /// <summary>
    /// Hidden on enable; in subject mode it is moved to the pointer every frame while active.
    /// </summary>
    public GameObject winObj;

    /// <summary>
    /// Hidden on enable. The local obj in InitProgress shadows this field.
    /// </summary>
    public GameObject obj;

    /// <summary>
    /// Chooses subjectID or -1 for the request, and turns on both the per-row event setup and the
    /// pointer following in Update.
    /// </summary>
    public bool isSubject;
    private HomeworkTypeData knowledgeData;
    private List<GameObject> subKnowledgeObjs;
    protected override void GetData()
    {
        base.GetData();
        InitList();

        // The local string endTime shadows the DateTime field, hence this.endTime. In single-day
        // mode both bounds come from beginTime.
        string starTime = Tools.ConvertDateTimeInt(beginTime).ToString(), endTime;
        if (isOneDay) endTime = Tools.ConvertDateLastTimeInt(beginTime).ToString();
        else endTime = Tools.ConvertDateLastTimeInt(this.endTime).ToString();

        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + this.endTime.ToLongDateString());

        if (isSubject)
        {
            StartCoroutine(WebTools.GetExercisesHomeworkKnowledge(subjectID, starTime, endTime, CallBack));
        }
        else
        {
            StartCoroutine(WebTools.GetExercisesHomeworkKnowledge(-1, starTime, endTime, CallBack));
        }
    }

    /// <summary>
    /// Each time the pane is enabled, both popup objects start hidden, whatever state they were
    /// left in.
    /// </summary>
    private void OnEnable()
    {
        winObj?.SetActive(false);
        obj?.SetActive(false);
    }

    /// <summary>
    /// On success the summary and rows are filled after hasDataEvent fires. On failure only
    /// noDataEvent fires, and the blanks from InitList remain.
    /// </summary>
    private void CallBack(bool result,HomeworkTypeData info)
    {
        if (result)
        {
            hasDataEvent?.Invoke();
            knowledgeData = info;
            SetData(info);
        }
        else
        {
            Debug.Log("<color=red>获取薄弱知识点失败</color>");
            noDataEvent?.Invoke();
        }
    }

    private void SetData(HomeworkTypeData info)
    {
        // A null response leaves everything blank. A non-null response with an empty list still
        // fills the three labels.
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
        // The clone goes under the template's parent and is activated. Children 0 to 3 take the
        // type, correct count, total count and rate with a % suffix.
        Transform obj = Instantiate(prefab, prefab.parent);
        obj.gameObject.SetActive(true);
        obj.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.type;
        // The event component gets the type name only in subject mode, and only when the first
        // child carries it; otherwise the row is plain text.
        if (isSubject)
        {
            var type = obj.GetChild(0).GetComponent<TopicCountEvent_ExaminationPane>();
            if(type) type.Init(knowledge.type);
        }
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
        // Blanking the summary labels with the rows keeps a failed fetch from showing the previous
        // totals.
        correctText.text = "";
        totalText.text = "";
        rateText.text = "";
    }

    public override void Show()
    {
        // The out locals shadow the fields. In the same mode, only bounds that differ are copied,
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
            // An end later than the current moment is labelled as today's date; the stored endTime
            // keeps the real end.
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
            // early, and an empty array leaves subjectID unchanged.
            int temp = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertTo(values[0], typeof(int));
            if (temp == subjectID) return;
            subjectID = temp;
        }
    }
    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空薄弱知识点分析数据");
        knowledgeData = null;
        // The response and the rows are cleared; the range fields and subjectID are kept.
        InitList();
    }

    private void Update()
    {
        // isSubject is tested first, so winObj is only read in subject mode, and the popup is only
        // moved while it is active. The Vector3.one starting value is always overwritten by the
        // out argument.
        if (isSubject&&winObj.activeSelf)
        {
            Vector3 worldPoint = Vector3.one;
            // Converts the mouse position into a world point on the canvas rect's plane using the
            // canvas camera.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, canvas.worldCamera, out worldPoint);
            // The world point is assigned as the popup's world position.
            winObj.transform.position = worldPoint;
        }
    }
}
