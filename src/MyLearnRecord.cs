/*
 * Builds the learning-record view on top of MyBase. Each data fetch refills the subject dropdown
 * from the subjects the user's data holds, selects English when it is present, and hides the
 * shared loading and no-data indicators. A TagButton picks the active panel, and both a subject
 * change and a tag click refresh that panel with the selected subject's integer value and show it.
 * Assigning a different Tag closes the previous panel first, so one tag's panel is open at a time.
 * showEvent fires after a fetch only while no tag is selected.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static UIEvent;

public class MyLearnRecord : MyBase
{
    /// <summary>
    /// 课程选择下拉框
    /// </summary>
    public TMP_Dropdown subjectDp;

    /// <summary>
    /// 课程提示按钮
    /// </summary>
    private TagButton _tag;
    public TagButton Tag
    {
        set
        {
            // Assigning the tag already held does nothing, so its panel is not closed.
            if (_tag != value)
            {
                if (_tag != null)
                {
                    //关闭旧的面板
                    _tag.panel.Close();
                }
                _tag = value;
            }
        }
        get { return _tag; }
    }

    /// <summary>
    /// 在顶部栏显示的科目下拉框值
    /// </summary>
    private int subjectDpValue = 1;

    /// <summary>
    /// 显示的委托
    /// </summary>
    public SimpleEvent showEvent;
    /// <summary>
    /// 清空数据
    /// </summary>
    public SimpleEvent clearEvent;

    /// <summary>
    /// 获取数据
    /// </summary>
    protected override void GetData()
    {
        base.GetData();
        SetSubjectDp();
        UnityUISingleton<MyInfo>.Instance.CloseLoading();
        UnityUISingleton<MyInfo>.Instance.CloseNoData();
        if (Tag == null)
        {
            showEvent?.Invoke();
        }
    }

    #region 科课程

    /// <summary>
    /// 课程dp的数据集
    /// </summary>
    private List<Constants.Subject> subjects;

    /// <summary>
    /// 设置课程下拉框
    /// </summary>
    private void SetSubjectDp()
    {
        //清空Dropdown控件的List
        subjectDp.ClearOptions();
        //给Dropdown控件的List添加数据
        InitDic();
        // A dictionary's Keys and Values enumerate in the same order, so dropdown option i always
        // belongs to subjects[i].
        List<string> tempStrings = new List<string>(SubjectDicZh.Values);
        subjects = new List<Constants.Subject>(SubjectDicZh.Keys);
        subjectDp.AddOptions(tempStrings);
        if (subjects.Contains(Constants.Subject.ENGILISH))
        {
            // If English is the third available subject, index 2 is selected; without English the
            // first option is used.
            subjectDpValue = subjects.IndexOf(Constants.Subject.ENGILISH);
        }
        else
        {
            subjectDpValue = 0;
        }

        subjectDp.value = subjectDpValue;

        //添加事件
        subjectDp.onValueChanged.RemoveAllListeners();
        subjectDp.onValueChanged.AddListener(delegate (int value)
        {
            subjectDpValue = value;
            Tag.panel.RefreshData((int)subjects[value]);
            Tag.panel.Show();
        });
    }

    /// <summary>
    /// 实例化课程字典数据
    /// </summary>
    private void InitDic()
    {
        SubjectDicZh = new Dictionary<Constants.Subject, string>();
        foreach (var temp in Constants.SubjectDicZh.Keys)
        {
            // English is listed whenever a card object exists, even if IsExitsSubject does not
            // report it; every other subject needs IsExitsSubject to return true.
            if (temp == Constants.Subject.ENGILISH)
            {
                if (Data.cardObj != null)
                {
                    SubjectDicZh.Add(temp, Constants.SubjectDicZh[temp]);
                }
                else
                {
                    if (Data.IsExitsSubject(temp))
                    {
                        SubjectDicZh.Add(temp, Constants.SubjectDicZh[temp]);
                    }
                }
            }
            else
            {
                if (Data.IsExitsSubject(temp))
                {
                    SubjectDicZh.Add(temp, Constants.SubjectDicZh[temp]);
                }
            }
        }
    }

    /// <summary>
    /// 课程dp的数据及
    /// </summary>
    private Dictionary<Constants.Subject, string> SubjectDicZh;

    #endregion
    /// <summary>
    /// 展示
    /// </summary>
    public override void Show()
    {
        // The loading indicator is closed again in GetData once data has been read.
        if (IsGetData)
        {
            UnityUISingleton<MyInfo>.Instance.ShowLoading();
        }
        base.Show();
    }

    /// <summary>
    /// 情况数据
    /// </summary>
    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空学习报告数据");
        clearEvent?.Invoke();
    }

    /// <summary>
    /// 点击课程选择按钮
    /// </summary>
    public void OnButtonClicked(TagButton target)
    {
        // The old tag is deselected here; the Tag setter then closes its panel.
        Tag?.CancleSelectTag();

        Tag = target;

        Tag.SelectTag();

        // The new panel opens on the subject already chosen in the dropdown.
        Tag.panel.RefreshData((int)subjects[subjectDp.value]);

        Tag.panel.Show();
    }
}
