/*
 * Base class for UI panels where one component of type T is reached through a static Instance.
 * Show and Close switch the GameObject on and off and raise showEvent and closeEvent. Unity's
 * OnEnable and OnDisable also raise these same events.
 */
using UnityEngine;

/// <summary>
/// Unity UI单例模式基类
/// </summary>
/// <typeparam name="T">Panel代码类类型</typeparam>
public class UnityUISingleton<T> : MonoBehaviour
{
    public UIEvent.SimpleEvent showEvent, closeEvent;
    private static T instance;

    private bool isShow = false;
    public bool IsShow
    {
        get {
            return isShow;
        }

        set {
            isShow = value;
        }
    }

    public static T Instance
    {
        get
        {
            return instance;
        }
    }

    protected virtual void Awake()
    {
        // Instance stays null until some object's Awake runs; if there are several objects, the
        // last one to wake replaces it.
        instance = GetComponent<T>();
    }

    /// <summary>
    /// 面板显示方法
    /// </summary>
    public virtual void Show()
    {
        gameObject.SetActive(true);
        isShow = true;
        if (showEvent != null)
            showEvent.Invoke();
    }

    /// <summary>
    /// 面板关闭方法
    /// </summary>
    public virtual void Close()
    {
        IsShow = false;
        gameObject.SetActive(false);
        if (closeEvent != null)
            closeEvent.Invoke();
    }
    protected virtual void OnEnable()
    {
        if (showEvent != null)
            showEvent.Invoke();
    }

    protected virtual void OnDisable()
    {
        if (closeEvent != null)
            closeEvent.Invoke();
    }
}
