/*
 * Defines the show, close, clear and refresh contract used by the record panels. Its base Show
 * activates the object and runs GetData only while IsGetData is true.
 */
using UnityEngine;
using UnityEngine.Events;

public interface IMyBase
{
    void Show();
    void Close();
    void ClearData();
    void RefreshData<T>(params T[] values);
}

public class MyBase : MonoBehaviour, IMyBase
{
    protected bool IsGetData = true;
    /// <summary>
    /// When set in the Inspector, ClearData returns before resetting IsGetData.
    /// </summary>
    [SerializeField] private bool IsLoopGetData = false;

    /// <summary>
    /// null=没有数据
    /// </summary>
    public UIEvent.SimpleEvent noDataEvent;
    /// <summary>
    /// 不为null=该点有数据
    /// </summary>
    public UIEvent.SimpleEvent hasDataEvent;

    protected virtual void GetData()
    {
    }

    /// <summary>
    /// 开启
    /// </summary>
    public virtual void Show()
    {
        gameObject.SetActive(true);
        if (IsGetData)
        {
            Debug.Log("Show " + transform.name);
            GetData();
        }
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public virtual void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 清理数据
    /// </summary>
    public virtual void ClearData()
    {
        if (IsLoopGetData)
            return;
        IsGetData = true;
    }

    /// <summary>
    /// 刷新数据
    /// </summary>
    public virtual void RefreshData<T>(params T[] values) { }
}
