/*
 * Shows learning progress rows for the current subject, one per record, and adds the records'
 * counts into one LearnProgressData. That total is passed to the knowledge and grammar summary
 * widgets. Replies and built rows are cached by subject ID: RefreshData hides the old subject's
 * rows and switches subject. The next Show's GetData then reuses rows, builds them from cached
 * data or sends a request. ClearData destroys every row, drops the cached replies and resets both
 * summary widgets with null, while Update makes the winObj popup follow the mouse.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LearnRecord_Progress : MyBase
{
    private int subjectID = -1;
    public Transform prefab;
    public Canvas canvas;
    public GameObject winObj;
    public GameObject obj;
    public PorgressEvent knowledge;
    public PorgressEvent grammar;

    private Dictionary<int, ListData<LearnProgressData>> progressDataDic;
    private Dictionary<int, List<GameObject>> subjectProgressObjDic;
    /// <summary>
    /// Holds the running totals for the current subject. SetData and the cached-row path of GetData
    /// both rebuild it from zero.
    /// </summary>
    private LearnProgressData progressData;

    void OnEnable()
    {
        // Runs on every enable, so neither the popup nor the other panel stays open from a
        // previous visit.
        winObj?.SetActive(false);
        obj?.SetActive(false);
    }

    protected override void GetData()
    {
        base.GetData();

        if (progressDataDic == null || !progressDataDic.ContainsKey(subjectID))
        {
            // Files the reply under the subject it was requested for; rows are built only when
            // that subject is still the current one.
            int requestID = subjectID;
            void CallBack(bool result, ListData<LearnProgressData> info)
            {
                if (result)
                {
                    if (progressDataDic == null)
                        progressDataDic = new Dictionary<int, ListData<LearnProgressData>>();

                    if (info == null || info.data == null || info.data.Count <= 0)
                    {
                        // Events fire only for the subject still on screen, so a late reply cannot
                        // change the current view's state.
                        if (requestID == subjectID)
                            noDataEvent?.Invoke();
                        return;
                    }
                    else if (requestID == subjectID)
                        hasDataEvent?.Invoke();

                    // The reply is stored even after a subject switch, so returning to that
                    // subject uses the cache instead of a new request.
                    progressDataDic[requestID] = info;
                    if (requestID == subjectID && (subjectProgressObjDic == null || !subjectProgressObjDic.ContainsKey(requestID)))
                        SetData(info);
                }
                else
                {
                    // A failed request only logs. Unlike an empty reply, it fires neither data
                    // event.
                    Debug.Log("<color=red>获取学习进度失败</color>");
                }
            }

            StartCoroutine(WebTools.GetLearnProgress(subjectID, CallBack));
        }
        else
        {
            hasDataEvent?.Invoke();
            if (subjectProgressObjDic == null || !subjectProgressObjDic.ContainsKey(subjectID))
                SetData(progressDataDic[subjectID]);
            else
            {
                SetSubjectObjsState(subjectID, true);
                // Rows already exist, so the totals are recomputed from the cached records.
                // Otherwise progressData would still hold the totals of whichever subject last
                // built rows.
                progressData = new LearnProgressData();
                foreach (LearnProgressData d in progressDataDic[subjectID].data)
                {
                    progressData.total1 += d.total1;
                    progressData.already1 += d.already1;
                    progressData.total2 += d.total2;
                    progressData.already2 += d.already2;
                }
                knowledge.Init(progressData);
                grammar.Init(progressData);
            }
        }
    }

    void SetSubjectObjsState(int _subjectid, bool _switch)
    {
        // The log casts the ID to Constants.Subject so the subject's name appears next to its
        // number.
        Debug.Log($"科目 【{(Constants.Subject)_subjectid}_{_subjectid}】 状态：{_switch}");
        foreach (var item in subjectProgressObjDic[_subjectid])
        {
            item.gameObject.SetActive(_switch);
        }
    }

    void SetData(ListData<LearnProgressData> info)
    {
        if (info != null && info.data != null && info.data.Count > 0)
        {
            // Reset before the loop because each InitProgress call adds its record's counts to it.
            progressData = new LearnProgressData();
            foreach (LearnProgressData leardata in info.data)
            {
                InitProgress(leardata);
            }
            // Runs only when rows were built; the cached-row path recomputes the totals itself.
            knowledge.Init(progressData);
            grammar.Init(progressData);
        }
    }

    void InitProgress(LearnProgressData progress)
    {
        Transform obj = Instantiate(prefab, prefab.parent);
        obj.gameObject.SetActive(true);
        #region zh
        obj.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = progress.date;
        obj.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = progress.grade1;
        obj.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text = progress.version + " " + progress.grade2;
        obj.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text = progress.master1.ToString();
        // Each count cell also gets the whole record through its PorgressEvent component.
        obj.GetChild(3).GetComponent<PorgressEvent>().Init(progress);
        obj.GetChild(4).GetComponentInChildren<TextMeshProUGUI>().text = (progress.total2 == 0) ? "/" : progress.master2.ToString();
        obj.GetChild(4).GetComponent<PorgressEvent>().Init(progress);
        // usetime is split into hours, minutes and seconds. For 3725 that gives 1, 2 and 5, shown
        // as 01 : 02 : 05, and hours above 99 print with more digits.
        int hft = progress.usetime / 3600;
        int mit = (progress.usetime - hft * 3600) / 60;
        int sec = progress.usetime % 60;
        obj.GetChild(5).GetComponentInChildren<TextMeshProUGUI>().text = hft.ToString("00") + " : " + mit.ToString("00") + " : " + sec.ToString("00");
        #endregion

        #region 记录
        if (subjectProgressObjDic == null)
            subjectProgressObjDic = new Dictionary<int, List<GameObject>>();

        if (!subjectProgressObjDic.ContainsKey(subjectID))
            subjectProgressObjDic.Add(subjectID, new List<GameObject>());

        // Rows are filed under the current subjectID, which matches the reply because SetData is
        // only called for the current subject.
        subjectProgressObjDic[subjectID].Add(obj.gameObject);

        // Adds this record to the subject totals that go to the summary widgets after the loop.
        progressData.total1 += progress.total1;
        progressData.already1 += progress.already1;
        progressData.total2 += progress.total2;
        progressData.already2 += progress.already2;
        #endregion
    }

    public override void RefreshData<T>(params T[] values)
    {
        base.RefreshData(values);
        if (values.Length >= 1)
        {
            int _subjectid = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertTo(values[0], typeof(int));
            if (_subjectid == subjectID)
                return;
            // The previous subject's rows are hidden, not destroyed, so switching back reuses
            // them.
            if (subjectProgressObjDic != null)
                if (subjectProgressObjDic.ContainsKey(subjectID))
                    SetSubjectObjsState(subjectID, false);
            subjectID = _subjectid;
        }
    }

    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空学习进度数据");
        progressDataDic?.Clear();
        if (subjectProgressObjDic != null)
        {
            foreach (KeyValuePair<int, List<GameObject>> item in subjectProgressObjDic)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    Destroy(item.Value[i]);
                }
                item.Value.Clear();
            }
            subjectProgressObjDic.Clear();
        }
        // Both summary widgets are reset with null once the rows and caches are gone.
        knowledge.Init(null);
        grammar.Init(null);
    }

    /// <summary>
    /// While the popup is open it follows the mouse, at the mouse's world point on the canvas plane.
    /// </summary>
    void Update()
    {
        if (winObj.activeSelf)
        {
            Vector3 worldPos = Vector3.one;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, canvas.worldCamera, out worldPos);
            winObj.transform.position = worldPos;
        }
    }

}
