using UnityEngine;

/// <summary>
/// 回调
/// </summary>
public class DelegateManager : MonoBehaviour
{

    #region 简单回调
    /// <summary>
    /// 简单回调
    /// </summary>
    public delegate void SimpleDelegate();

    /// <summary>
    /// 整型+简单回调
    /// </summary>
    public delegate void SimpleDelegateInt(int value);

    /// <summary>
    /// 泛型回调
    /// </summary>
    public delegate void SimpleDelegateObject<T>(T t);

    /// <summary>
    /// 浮点+回调
    /// </summary>
    public delegate void SimpleDelegateFloat(float value);

    /// <summary>
    /// 布尔型+回调
    /// </summary>
    public delegate void SimpleDelegateBool(bool value);

    /// <summary>
    /// 字符串+回调
    /// </summary>
    public delegate void SimpleDelegateString(string value);
    #endregion
}

/// <summary>
/// UI事件
/// </summary>
public class UIEvent
{
    /// <summary>
    /// 简单UI事件
    /// </summary>
    [System.Serializable]
    public class SimpleEvent : UnityEngine.Events.UnityEvent { }
}
