/*
 * Runs a tabbed homework panel. Show displays the loading overlay, and GetData closes it and
 * raises showEvent. Clicking a tab closes the old tab's panel and shows the new one without
 * passing any subject.
 */
using UnityEngine;

public class MyHomework : MyBase
{
    private TagButton _tag;

    public TagButton Tag
    {
        get { return _tag; }
        set
        {
            // Selecting the current tag again leaves its panel open.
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

    protected override void GetData()
    {
        base.GetData();
        UnityUISingleton<MyInfo>.Instance.CloseLoading();
        UnityUISingleton<MyInfo>.Instance.CloseNoData();
        showEvent?.Invoke();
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
        Tag.panel.Show();
    }
}
