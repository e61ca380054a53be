/*
 * Hosts tabbed exam panels with a subject dropdown limited to the ENGILISH and MATH entries. Show
 * displays the loading overlay, and GetData closes it after filling the dropdown. Clicking a tab
 * or changing the subject passes the selected subject ID to the current tab's panel through
 * RefreshData and then shows that panel.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MyExamination : MyBase
{
    private TagButton _tag;
    public TMP_Dropdown subjectDp;

    public TagButton Tag
    {
        get { return _tag; }
        set
        {
            // Switching to a different tag closes the previous tag's panel. Deselecting it is left
            // to OnButtonClicked.
            if (_tag != value)
            {
                if (_tag != null)
                {
                    _tag.panel.Close();
                }
                _tag = value;
            }
        }
    }

    public UIEvent.SimpleEvent showEvent;
    public UIEvent.SimpleEvent clearEvent;

    private List<Constants.Subject> subjects;
    private Dictionary<Constants.Subject, string> SubjectDicZh;

    protected override void GetData()
    {
        base.GetData();
        SetSubjectDp();
        UnityUISingleton<MyInfo>.Instance.CloseLoading();
        UnityUISingleton<MyInfo>.Instance.CloseNoData();
        showEvent?.Invoke();
    }

    private void SetSubjectDp()
    {
        subjectDp.ClearOptions();

        InitDic();
        // Values and Keys of the same dictionary enumerate in matching order, so dropdown index i
        // maps to subjects[i].
        List<string> strsZh = new List<string>(SubjectDicZh.Values);

        subjects = new List<Constants.Subject>(SubjectDicZh.Keys);

        subjectDp.AddOptions(strsZh);
        // The last chosen index is restored from the exercise manager, so the dropdown keeps its
        // subject across visits.
        subjectDp.value = Singleton<ExercisesManager>.Instance.SubjectDpValue;

        // The listener is replaced rather than added to, so calling GetData again does not stack
        // handlers.
        subjectDp.onValueChanged.RemoveAllListeners();
        subjectDp.onValueChanged.AddListener((int value) =>
        {
            Singleton<ExercisesManager>.Instance.SubjectDpValue = value;
            Tag.panel.RefreshData((int)subjects[value]);
            Tag.panel.Show();
        });
    }

    //考试成绩单里的科目
    private void InitDic()
    {
        SubjectDicZh = new Dictionary<Constants.Subject, string>();

        foreach (var item in Constants.SubjectDicZh.Keys)
        {
            if (item == Constants.Subject.ENGILISH || item == Constants.Subject.MATH)
            {
                // When a cardObj exists, both subjects are listed. Otherwise only the subjects
                // that Data.IsExitsSubject reports are listed.
                if (Data.cardObj != null)
                {
                    SubjectDicZh.Add(item, Constants.SubjectDicZh[item]);
                }
                else
                {
                    if (Data.IsExitsSubject(item))
                        SubjectDicZh.Add(item, Constants.SubjectDicZh[item]);
                }
            }
        }
    }

    public override void Show()
    {
        if (IsGetData)
            UnityUISingleton<MyInfo>.Instance.ShowLoading();
        base.Show();
    }

    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空学习报告数据");
        clearEvent?.Invoke();
    }

    public void OnButtonClicked(TagButton target)
    {
        Tag?.CancleSelectTag();
        Tag = target;
        Tag.SelectTag();
        Tag.panel.RefreshData((int)subjects[subjectDp.value]);
        Tag.panel.Show();
    }
}
