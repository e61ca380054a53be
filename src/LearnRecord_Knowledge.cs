/*
 * Lists weak knowledge points for the current subject as rows cloned from a template. Each
 * subject's data is fetched once, and two caches keyed by subject ID hold the server reply and the
 * row objects built from it. RefreshData only switches the subject and hides the old subject's
 * rows. The next Show runs GetData, which reactivates cached rows, builds rows from cached data,
 * or starts a web request. Clicking a row's name sends its tree IDs to the exercise manager and
 * loads the exercise scene, and ClearData empties both caches and destroys every row.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LearnRecord_Knowledge : MyBase
{
    /// <summary>
    /// Starts at -1, so the first RefreshData with a real ID counts as a subject change.
    /// </summary>
    private int subjectID = -1;
    public Transform prefab;
    public bool isKnowlege = false;

    /// <summary>
    /// Only non-empty replies are stored here. An empty reply is not cached, so the next GetData
    /// for that subject asks the server again.
    /// </summary>
    private Dictionary<int, ListData<WeakKnowledgeData>> knowledgeDataDic;
    /// <summary>
    /// Rows are filed under the subject that was current when they were built, so RefreshData can
    /// hide them and GetData can show them again without rebuilding.
    /// </summary>
    private Dictionary<int, List<GameObject>> subKnowledgeObjsDic;

    protected override void GetData()
    {
        base.GetData();

        if (knowledgeDataDic == null || !knowledgeDataDic.ContainsKey(subjectID))
        {
            // Local callback keeps the subject the request was made for; a reply that arrives after a
            // subject switch, or for a subject already cached, is dropped.
            int requestSubjectID = subjectID;
            void CallBack(bool result, ListData<WeakKnowledgeData> info)
            {
                // requestSubjectID is captured when the request starts and compared with the
                // current subjectID when the reply arrives.
                if (requestSubjectID != subjectID || (knowledgeDataDic != null && knowledgeDataDic.ContainsKey(requestSubjectID)))
                    return;
                if (result)
                {
                    if (knowledgeDataDic == null)
                        knowledgeDataDic = new Dictionary<int, ListData<WeakKnowledgeData>>();

                    if (info == null || info.data == null || info.data.Count <= 0)
                    {
                        noDataEvent?.Invoke();
                        return;
                    }
                    else
                        hasDataEvent?.Invoke();

                    knowledgeDataDic.Add(requestSubjectID, info);
                    SetData(info);
                }
                else
                {
                    noDataEvent?.Invoke();
                    Debug.Log("<color=red>获取薄弱知识点失败</color>");
                }
            }

            // When isKnowlege is false, only subject 3 is requested. Every other subject reports
            // no data and sends no request.
            if (!isKnowlege && subjectID != 3)
            {
                noDataEvent?.Invoke();
                return;
            }

            StartCoroutine(WebTools.GetWeakKnowledge(subjectID, isKnowlege, CallBack));
        }
        else
        {
            hasDataEvent?.Invoke();
            // Rows are built only when none exist for the subject, so showing a subject twice
            // never duplicates its rows.
            if (subKnowledgeObjsDic == null || !subKnowledgeObjsDic.ContainsKey(subjectID))
                SetData(knowledgeDataDic[subjectID]);
            else
                SetSubjectObjsState(subjectID, true);
        }
    }

    private void SetSubjectObjsState(int _subjectid, bool _switch)
    {
        foreach (var item in subKnowledgeObjsDic[_subjectid])
        {
            item.gameObject.SetActive(_switch);
        }
    }

    private void SetData(ListData<WeakKnowledgeData> info)
    {
        // Numbering restarts at 1 whenever the version plus grade2 label differs from the previous
        // row's, so rows must arrive grouped by that label. For labels A, A, B, A the numbers are
        // 1, 2, 1, 1.
        int index = 1;
        string keyInfo = "";
        if (info != null && info.data != null && info.data.Count > 0)
        {
            foreach (WeakKnowledgeData data in info.data)
            {
                if (!keyInfo.Equals(data.version + " " + data.grade2))
                {
                    index = 1;
                    keyInfo = data.version + " " + data.grade2;
                }
                InitProgress(data, index);
                index++;
            }
        }
    }

    private void InitProgress(WeakKnowledgeData knowledge, int index)
    {
        Transform obj = Instantiate(prefab, prefab.parent);
        obj.gameObject.SetActive(true);
        #region zh
        obj.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = index.ToString();
        obj.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.grade1;
        obj.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.version + " " + knowledge.grade2;
        obj.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.name;
        // A Button is added to the name cell at runtime, and its click passes this row's tree IDs
        // to onProgressCliked.
        obj.GetChild(3).gameObject.AddComponent<Button>();
        obj.GetChild(3).GetComponentInChildren<Button>().onClick.AddListener(() => { onProgressCliked(knowledge.tree_id); });
        obj.GetChild(4).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.total.ToString();
        obj.GetChild(5).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.rate.ToString() + "%";
        #endregion

        #region 记录
        if (subKnowledgeObjsDic == null)
            subKnowledgeObjsDic = new Dictionary<int, List<GameObject>>();

        // Rows go under the current subjectID. The callback calls SetData only for a reply about
        // the current subject, so this key matches the data.
        if (!subKnowledgeObjsDic.ContainsKey(subjectID))
            subKnowledgeObjsDic.Add(subjectID, new List<GameObject>());

        subKnowledgeObjsDic[subjectID].Add(obj.gameObject);
        #endregion
    }

    void onProgressCliked(List<int> tree_id)
    {
        // IsMistakes stays true until MyInfo.OnShow reads it, clears it and opens the
        // learning-record tab.
        Singleton<ExercisesManager>.Instance.Mold = 2;
        Singleton<ExercisesManager>.Instance.IsMistakes = true;
        Singleton<ExercisesManager>.Instance.InitTree_id_mistakes(tree_id);
        UnityEngine.SceneManagement.SceneManager.LoadScene("ExercisesScene");
    }

    public override void RefreshData<T>(params T[] values)
    {
        base.RefreshData(values);
        if (values.Length >= 1)
        {
            // The first value is converted to int with the int type converter. Only that first
            // value is used.
            int _subjectid = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertTo(values[0], typeof(int));
            if (_subjectid == subjectID)
                return;
            // The old subject's rows are hidden, not destroyed, so switching back reuses them.
            if (subKnowledgeObjsDic != null)
                if (subKnowledgeObjsDic.ContainsKey(subjectID))
                    SetSubjectObjsState(subjectID, false);
            subjectID = _subjectid;
        }
    }

    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空薄弱知识点分析数据");
        // Once both caches are cleared, the next GetData requests each subject again and rebuilds
        // its rows.
        knowledgeDataDic?.Clear();
        if (subKnowledgeObjsDic != null)
        {
            foreach (KeyValuePair<int, List<GameObject>> item in subKnowledgeObjsDic)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    Destroy(item.Value[i]);
                }
                item.Value.Clear();
            }
            subKnowledgeObjsDic.Clear();
        }
    }
}
