/*
 * Shows a wrong-question collection for a date range in an embedded browser page, filtered by a
 * chain of dropdowns: subject, version, grade, unit, then knowledge points to any depth. Show
 * reads the range from the calendar and flags a refetch when it changed; GetData then fetches the
 * subjects and SetSubjectDp starts the chain. Each level's listener hides or destroys the
 * dropdowns below it, resets the deeper selection fields and builds the next level. SetTopic turns
 * the deepest selection into a subject id plus comma-separated knowledge ids and loads the
 * resulting page, while version lists are cached per subject until the next fetch.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using ZenFulcrum.EmbeddedBrowser;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 错题集
/// </summary>
public class MyWrongTopics : MyBase
{
    /// <summary>
    /// 错题科目集合
    /// </summary>
    private ListData<WrongSubjectData> wrongSubjectList;

    /// <summary>
    /// 错题集词集合集合
    /// </summary>
    private Dictionary<int, ListData<WrongPharseData>> wrongPharseDataDic;

    /// <summary>
    /// 选择课程
    /// </summary>
    public TMP_Dropdown subjectDp;

    /// <summary>
    /// 选择版本
    /// </summary>
    public TMP_Dropdown versionDp;
    /// <summary>
    /// 选择年级
    /// </summary>
    public TMP_Dropdown gradeDp;

    /// <summary>
    /// 选择单元
    /// </summary>
    public TMP_Dropdown unitDp;
    /// <summary>
    /// 选择知识点
    /// </summary>
    public TMP_Dropdown knowledgeDp;
    /// <summary>
    /// 遮罩
    /// </summary>
    public GameObject maskObj;
    /// <summary>
    /// 没有科目提示
    /// </summary>
    public GameObject noKnowledgeObj;
    /// <summary>
    /// 选择的科目
    /// </summary>
    private WrongSubjectData subjectData;

    /// <summary>
    /// 选择的版本
    /// </summary>
    private WrongPharseData pharseData;

    /// <summary>
    /// 选择的年级
    /// </summary>
    private WrongGradeData gradeData;

    /// <summary>
    /// 选择的单元
    /// </summary>
    private WrongUnitsData unitsData;
    /// <summary>
    /// 选择的知识点
    /// </summary>
    private WrongUnitsData knowledgeData;


    /// <summary>
    /// 是否是单选的一天数据
    /// </summary>
    private bool isOneDay;
    /// <summary>
    /// 区域的开始时间
    /// </summary>
    private System.DateTime beginTime;
    /// <summary>
    /// 区域的结束时间
    /// </summary>
    private System.DateTime endTime;

    /// <summary>
    /// 日期选择
    /// </summary>
    public MyCalendar calendar;
    /// <summary>
    /// 日期文本
    /// </summary>
    public TextMeshProUGUI dateText;

    /// <summary>
    /// 浏览器地图
    /// </summary>
    public RectTransform browserImage;

    /// <summary>
    /// 动态生成知识点表的网页内容区域
    /// </summary>
    public Transform content;

    /// <summary>
    /// URL文本
    /// </summary>
    public TextMeshProUGUI urlText;

    /// <summary>
    /// 调用的浏览器
    /// </summary>
    private Browser browser;

    /// <summary>
    /// Runs once before any Show, so the browser reference exists before SetTopic or CloseWebView
    /// use it.
    /// </summary>
    private void Awake()
    {
        InitWebView();
    }

    /// <summary>
    /// 初始化WebView
    /// </summary>
    private void InitWebView()
    {
        // 添加射线事件
        browserImage.GetComponentInChildren<RawImage>().gameObject.AddComponent<PointerUIGUI>();
        // The browser is cached here and reused for every page load and stop.
        browser = browserImage.GetComponentInChildren<Browser>();
        browser.LoadURL("https://app.example/static/game/loading.html", true);
    }

    /// <summary>
    /// 获取数据
    /// </summary>
    protected override void GetData()
    {
        Debug.Log("获取错题数据");
        base.GetData();
        //关闭所有的下拉列表
        versionDp.gameObject.SetActive(false);
        // Together with versionDp above, every lower dropdown is hidden so choices from the
        // previous range are not shown while new subjects load.
        gradeDp.gameObject.SetActive(false);
        unitDp.gameObject.SetActive(false);
        knowledgeDp.gameObject.SetActive(false);
        var beginTimeStamp = Tools.ConvertDateTimeInt(beginTime).ToString();
        // In single-day mode the end stamp comes from beginTime's date and endTime is ignored;
        // GetWrongTopic and SetTopic build their stamps the same way.
        var endTimeStamp = (isOneDay ? Tools.ConvertDateLastTimeInt(beginTime).ToString() : Tools.ConvertDateLastTimeInt(endTime).ToString());
        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + endTime.ToLongDateString());
        StartCoroutine(WebTools.GetWrongSubject(beginTimeStamp, endTimeStamp, (result, info) =>
        {
            //获取数据后显示
            UnityUISingleton<MyInfo>.Instance.CloseLoading();
            // The version cache is dropped on every reply, success or not, because its lists
            // belong to the previous date range.
            wrongPharseDataDic?.Clear();
            if (result)
            {
                // IsGetData is cleared only on success, so a failed fetch is retried on the next
                // Show, while a loaded range lets Show skip straight to SetTopic.
                IsGetData = false;
                wrongSubjectList = info;
                SetSubjectDp();
            }
        }));
    }

    #region dp动态生成

    /// <summary>
    /// 科目
    /// 设置课程下拉框
    /// </summary>
    private void SetSubjectDp()
    {
        // A missing or empty subject list shows the shared no-data indicator and leaves the
        // dropdowns unchanged.
        if (wrongSubjectList == null || wrongSubjectList.data == null || wrongSubjectList.data.Count <= 0)
        {
            UnityUISingleton<MyInfo>.Instance.ShowNoData();
            return;
        }

        UnityUISingleton<MyInfo>.Instance.CloseNoData();
        //清空Dropdown控件的List
        List<string> tempStrings = new List<string>(wrongSubjectList.data.Select(d => d.value)); //提取出string类型的数据组成集合
        subjectDp.ClearOptions();
        subjectDp.AddOptions(tempStrings);
        // Earlier listeners are removed first, so each successful fetch leaves exactly one
        // handler on subjectDp.
        subjectDp.onValueChanged.RemoveAllListeners();
        // The index is reset between removing the old listeners and adding the new one, so no
        // handler runs here; the first subject is applied explicitly below.
        subjectDp.value = 0;
        subjectDp.onValueChanged.AddListener(delegate (int value)
        {
            //关闭之前的
            CloseDropdown(1);
            // CloseDropdown(1) has hidden content children from index 1 up to, but not including,
            // the last one; the deeper selections are reset so SetTopic does not use a previous
            // subject's choices.
            subjectData = wrongSubjectList.data[value];
            pharseData = null;
            gradeData = null;
            unitsData = null;
            knowledgeData = null;
            GetWrongTopic(subjectData.id);
        });
        subjectData = wrongSubjectList.data[subjectDp.value];
        pharseData = null;
        gradeData = null;
        unitsData = null;
        knowledgeData = null;
        GetWrongTopic(subjectData.id);
        // The page for the whole subject loads at once; SetVersionDp calls SetTopic again when the
        // version list arrives or is found in the cache.
        SetTopic();
    }

    /// <summary>
    /// 版本
    /// </summary>
    /// <returns></returns>
    private void GetWrongTopic(int value)
    {
        // The mask stays up while a version request is pending and is lowered on a cache hit or
        // when the reply arrives.
        maskObj.SetActive(true);
        // The cache is keyed by subject id, so returning to a subject within the same range needs
        // no request.
        if (wrongPharseDataDic != null && wrongPharseDataDic.ContainsKey(value))
        {
            maskObj.SetActive(false);
            SetVersionDp(wrongPharseDataDic[value]);
            return;
        }
        var beginTimeStamp = Tools.ConvertDateTimeInt(beginTime).ToString();
        var endTimeStamp = isOneDay ?  Tools.ConvertDateLastTimeInt(beginTime).ToString() : Tools.ConvertDateLastTimeInt(endTime).ToString();
        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + endTime.ToLongDateString());
        StartCoroutine(WebTools.GetWrongTopic(value,beginTimeStamp, endTimeStamp, (result, info) =>
        {
            maskObj.SetActive(false);
            // The cache is created lazily because ClearData sets it to null.
            if (wrongPharseDataDic == null)
            {
                wrongPharseDataDic = new Dictionary<int, ListData<WrongPharseData>>();
            }
            // The reply is cached whatever its result, and the key check keeps a second reply for
            // the same subject from making Add throw.
            if (!wrongPharseDataDic.ContainsKey(value))
            {
                wrongPharseDataDic.Add(value, info);
            }
            SetVersionDp(info);
        }));
    }

    /// <summary>
    /// Fills the version dropdown with an extra first option for all versions, so option i above 0
    /// maps to listData.data[i - 1]; with no versions noKnowledgeObj is shown and the page closes.
    /// </summary>
    private void SetVersionDp(ListData<WrongPharseData> listData)
    {
        if (listData != null && listData.data != null && listData.data.Count > 0)
        {
            noKnowledgeObj.SetActive(false);
            versionDp.gameObject.SetActive(true);
            versionDp.ClearOptions();
            
            //更新下拉框布局排列
            StartCoroutine(Tools.UpdateLayout(content.GetComponent<RectTransform>()));
            List<int> valueIdx = new List<int>(listData.data.Select(d => d.id));
            List<string> tempStrings = new List<string>(listData.data.Select(d => d.level + " " + d.bookName));
            valueIdx.Insert(0, -1);
            tempStrings.Insert(0, "全部");
            versionDp.AddOptions(tempStrings);
            versionDp.value = 0;
            versionDp.onValueChanged.RemoveAllListeners();
            versionDp.onValueChanged.AddListener(delegate (int value)
            {
                //关闭之前的
                CloseDropdown(2);
                pharseData = null;
                gradeData = null;
                unitsData = null;
                knowledgeData = null;
                // Option 0 leaves pharseData and everything below it null, so SetTopic sends the
                // whole subject.
                if (value == 0)
                {
                    SetTopic();
                }
                else
                {
                    // With options [all, A, B], choosing index 2 sets pharseData to data[1], which
                    // is B, and builds its grade dropdown.
                    pharseData = listData.data[value - 1];
                    SetGradeDp(pharseData);
                }
            });
            // Each level shows its all-selection page as soon as its dropdown is built.
            SetTopic();
        }
        else
        {
            // Without versions the page is closed rather than left showing the previous subject's
            // questions.
            noKnowledgeObj.SetActive(true);
            CloseWebView();
        }
    }

    /// <summary>
    /// 年纪
    /// </summary>
    private void SetGradeDp(WrongPharseData wrongPharseData)
    {
        // Same pattern one level down: grade option i above 0 maps to children[i - 1], and the
        // listener's CloseDropdown(3) keeps content children below index 3 visible.
        if (wrongPharseData != null && wrongPharseData.children != null && wrongPharseData.children.Count > 0)
        {
            noKnowledgeObj.SetActive(false);
            //生成课程对应的数据
            gradeDp.gameObject.SetActive(true);
            //更新下拉框布局排列
            StartCoroutine(Tools.UpdateLayout(content.GetComponent<RectTransform>()));
            List<string> tempStrings = new List<string>(wrongPharseData.children.Select(d => d.gradeName));
            tempStrings.Insert(0, "全部");
            gradeDp.ClearOptions();
            gradeDp.AddOptions(tempStrings);
            gradeDp.value = 0;
            gradeDp.onValueChanged.RemoveAllListeners();
            gradeDp.onValueChanged.AddListener(delegate (int value)
            {
                gradeData = null;
                unitsData = null;
                knowledgeData = null;
                //关闭之前的
                CloseDropdown(3);
                if (value == 0)
                {
                    SetTopic();
                }
                else
                {
                    gradeData = wrongPharseData.children[value - 1];
                    SetUnits(gradeData);
                }
            });
            SetTopic();
        }
        else
        {
            noKnowledgeObj.SetActive(true);
            CloseWebView();
            Debug.Log("<color=red>没有年级数据</color>");
        }
    }

    /// <summary>
    /// 单元
    /// </summary>
    private void SetUnits(WrongGradeData wrongGradeData)
    {
        // Unit option i above 0 maps to tree[i - 1]; CloseDropdown(4) in its listener hides
        // content child 4 and destroys every clone after it.
        if (wrongGradeData != null && wrongGradeData.tree != null && wrongGradeData.tree.Count > 0)
        {
            noKnowledgeObj.SetActive(false);
            unitDp.gameObject.SetActive(true);
            //更新下拉框布局排列
            StartCoroutine(Tools.UpdateLayout(content.GetComponent<RectTransform>()));
            List<string> tempStrings = new List<string>(wrongGradeData.tree.Select(u => u.name));
            tempStrings.Insert(0, "全部");
            unitDp.ClearOptions();
            unitDp.AddOptions(tempStrings);
            unitDp.value = 0;
            unitDp.onValueChanged.RemoveAllListeners();
            unitDp.onValueChanged.AddListener(delegate (int value)
            {
                //关闭之前的
                unitsData = null;
                knowledgeData = null;
                CloseDropdown(4);
                if (value == 0)
                {
                    SetTopic();
                }
                else
                {
                    unitsData = wrongGradeData.tree[value - 1];
                    // 6 becomes the first knowledge clone's name and hence the start index its own
                    // listener passes to CloseDropdown.
                    SetKnowledge(unitsData,6);
                }
            });
            SetTopic();
        }
        else
        {
            noKnowledgeObj.SetActive(true);
            CloseWebView();
            Debug.Log("<color=red>没有单元数据</color>");
        }
    }

    /// <summary>
    /// 知识点
    /// </summary>
    private void SetKnowledge(WrongUnitsData wrongUnitsData,int pIdx=0)
    {
        // Each call clones the hidden knowledgeDp template for one level, and choosing a point
        // with children clones another level below it, so the chain grows as deep as the data.
        if (wrongUnitsData != null && wrongUnitsData.children != null && wrongUnitsData.children.Count > 0)
        {
            Debug.Log(pIdx);
            noKnowledgeObj.SetActive(false);
            var pKnowledgeDp = Instantiate(knowledgeDp, content);
            // With five fixed children and one trailing child, as ClearDropdown's indices assume,
            // the first clone lands at index 5 and is named 6; each nested clone lands one index
            // later and is named its index plus one, so CloseDropdown(name) removes only deeper
            // clones.
            pKnowledgeDp.transform.SetSiblingIndex(content.childCount - 2);
            pKnowledgeDp.gameObject.SetActive(true);
            pKnowledgeDp.gameObject.name = pIdx.ToString();
            //更新下拉框布局排列
            StartCoroutine(Tools.UpdateLayout(content.GetComponent<RectTransform>()));
            List<string> tempStrings = new List<string>(wrongUnitsData.children.Select(know => know.name));
            tempStrings.Insert(0, "全部");
            pKnowledgeDp.ClearOptions();
            pKnowledgeDp.AddOptions(tempStrings);
            pKnowledgeDp.value = 0;
            pKnowledgeDp.onValueChanged.RemoveAllListeners();
            pKnowledgeDp.onValueChanged.AddListener(delegate (int value)
            {
                //关闭之前的
                knowledgeData = null;
                // The start index is read back from the clone's own name, keeping this clone and
                // removing every deeper one.
                CloseDropdown(int.Parse(pKnowledgeDp.gameObject.name));
                // Option 0 leaves knowledgeData null, so SetTopic falls back to every knowledge id
                // of the selected unit.
                if (value != 0)
                {
                    knowledgeData = wrongUnitsData.children[value-1];
                    // A leaf point only reloads the page; a point with children also adds the next
                    // dropdown level.
                    if (knowledgeData.children != null && knowledgeData.children.Count>0)
                    {
                        SetKnowledge(knowledgeData,int.Parse(pKnowledgeDp.gameObject.name)+1);
                    }
                }
                SetTopic();
            });
            SetTopic();
        }
        else
        {
            noKnowledgeObj.SetActive(true);
            CloseWebView();
            Debug.Log("<color=red>没有知识点数据</color>");
        }
    }

    #endregion

    /// <summary>
    /// 生成题目
    /// </summary>
    private async void SetTopic()
    {
        // noKnowledgeObj stays visible when this returns early without a subject and is hidden
        // once the ids are built.
        noKnowledgeObj.SetActive(true);
        if (subjectData == null)
        {
            Debug.Log("subjectData is null");
            return;
        }
        // knowledge_ids	string	是	知识点ID, 多个用逗号隔开
        var subject_ids = subjectData == null ? "" : subjectData.id.ToString();
        bool isAll = false;
        var knowledge_ids = "";
        // The deepest non-null selection decides the ids: a knowledge point sends its own id,
        // otherwise the child ids of the chosen unit, of all units in the grade, or of all units
        // in every grade of the version are joined.
        if (knowledgeData == null)
        {
            if (unitsData != null)
            {
                foreach (var temp in unitsData.children)
                {
                    knowledge_ids += temp.id + ",";
                }

                // Unit children with ids 11 and 12 give "11,12,", which TrimEnd turns into
                // "11,12".
                knowledge_ids = knowledge_ids.TrimEnd(',');
            }
            else if (gradeData != null)
            {
                foreach (var temp0 in gradeData.tree)
                {
                    foreach (var temp in temp0.children)
                    {
                        knowledge_ids += temp.id + ",";
                    }
                }

                knowledge_ids = knowledge_ids.TrimEnd(',');
            }
            else if (pharseData != null)
            {
                foreach (var temp2 in pharseData.children)
                {
                    foreach (var temp0 in temp2.tree)
                    {
                        foreach (var temp in temp0.children)
                        {
                            knowledge_ids += temp.id + ",";
                        }
                    }
                }

                knowledge_ids = knowledge_ids.TrimEnd(',');
            }
            else
            {
                // Nothing below the subject is chosen, so knowledge_ids stays empty and isAll is
                // passed as true.
                isAll = true;
            }
        }
        else
        {
            knowledge_ids = knowledgeData.id.ToString();
        }
        noKnowledgeObj.SetActive(false);
        Debug.Log("显示错题: " + subjectData.value + "  -  " + (pharseData == null ? "pharseData is null" : pharseData.bookName) + "  -  " + (gradeData == null ? "gradeData is null" : gradeData.gradeName) + "  -  " + (unitsData == null ? "unitsData is null" : unitsData.name) + "  -  " + (knowledgeData == null ? "knowledgeData is null" : knowledgeData.name)+"    -    "+isAll);

        var beginTimeStamp = Tools.ConvertDateTimeInt(beginTime).ToString();
        var endTimeStamp = isOneDay ?  Tools.ConvertDateLastTimeInt(beginTime).ToString() : Tools.ConvertDateLastTimeInt(endTime).ToString();
        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + endTime.ToLongDateString());
        // The URL carries the ids and the same range stamps used by the data requests.
        string url = WebTools.GetWrongHtml(subject_ids, knowledge_ids,beginTimeStamp,endTimeStamp,isAll);
        browserImage.gameObject.SetActive(true);
        browser.LoadURL(url, true);
        Debug.Log("已加载网页：" + browser.Url);
        // The URL text is shown only when Constants.isBastUrl is set.
        if (Constants.isBastUrl)
        {
            urlText.text = url;
        }
    }

    /// <summary>
    /// Compares the calendar's range with the stored one and sets IsGetData only when it differs;
    /// otherwise nothing is refetched and SetTopic reloads the page from the current dropdown
    /// choices.
    /// </summary>
    public override void Show()
    {
        //获取开始结束数据，判断是否是单选一天数据
        var tempIsOneDay = calendar.IsOneDay(out var tempBeginTime, out var tempEndTime);
        //是否是单一一天数据
        if (tempIsOneDay == isOneDay)
        {
            //开始时间不相同
            if (tempBeginTime != beginTime)
            {
                IsGetData = true;
                beginTime = tempBeginTime;
            }
            //结束时间不相同
            if (!isOneDay && tempEndTime != endTime)
            {
                // In single-day mode endTime is neither compared nor updated, since only beginTime
                // feeds the stamps.
                IsGetData = true;
                endTime = tempEndTime;
            }
        }
        else
        {
            // Switching between single-day and range mode always refetches and takes both bounds.
            IsGetData = true;
            isOneDay = tempIsOneDay;
            beginTime = tempBeginTime;
            endTime = tempEndTime;
        }
        //生成文本
        dateText.text = "";
        if (isOneDay)
        {
            dateText.text = beginTime.ToShortDateString();
        }
        else
        {
            string endTimeStr = "";
            //筛选截至时间为明天的情况
            if (endTime>System.DateTime.Now)
            {
                // Only the label is capped at today; endTime itself still feeds the end stamp.
                endTimeStr = System.DateTime.Today.ToShortDateString();
            }
            else
            {
                endTimeStr = endTime.ToShortDateString();
            }
            dateText.text = beginTime.ToShortDateString()+"~"+endTimeStr;
        }
        //获取数据
        if (IsGetData)
        {
            // The loading indicator is closed again by GetData's reply callback.
            UnityUISingleton<MyInfo>.Instance.ShowLoading();
        }
        else
        {
            //设置题目
            SetTopic();
        }

        base.Show();
    }

    /// <summary>
    /// Setting IsGetData makes the next Show refetch even when the range is unchanged.
    /// </summary>
    public override void Close()
    {
        base.Close();
        CloseWebView();
        IsGetData = true;
    }

    /// <summary>
    /// 关闭之前的下拉框列表
    /// </summary>
    /// <param name="Idx">开始索引</param>
    private void CloseDropdown(int Idx)
    {
        Debug.Log("close:"+Idx);
        // The last child is never touched; indices below 5 are fixed dropdowns that are only
        // hidden, while higher ones are clones and are destroyed. Destroy takes effect at the end
        // of the frame, so childCount does not shrink during the loop.
        for (int i = Idx; i < content.childCount-1; i++)
        {
            if (i<5)
            {
                content.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                Destroy(content.GetChild(i).gameObject);
            }
        }
    }
    /// <summary>
    /// 清除所有动态生成的下拉框列表
    /// </summary>
    private void ClearDropdown()
    {
        // More than six children means at least one knowledge clone sits between the five fixed
        // children and the trailing one.
        if (content.childCount>6)
        {
            for (int i = 5; i < content.childCount-1; i++)
            {
                Destroy(content.GetChild(i).gameObject);
            }
        }
    }
    /// <summary>
    /// 关闭网页
    /// </summary>
    private void CloseWebView()
    {
        browser?.Stop();
        browserImage?.gameObject.SetActive(false);
    }

    /// <summary>
    /// 清空数据
    /// </summary>
    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空错题集数据");
        // Every selection and cache is reset, knowledge clones are removed and IsGetData is set
        // again, so nothing from the previous data survives.
        wrongSubjectList = null;
        wrongPharseDataDic = null;
        subjectData = null;
        pharseData = null;
        gradeData = null;
        unitsData = null;
        knowledgeData = null;
        IsGetData = true;
        CloseWebView();
        ClearDropdown();
    }
}
