/*
 * Shows a single prompt panel with a text line and optional OK and Cancel buttons, reached through
 * the static Get set in Awake. SetHint fills it, wires each given action to its button and hides
 * any button whose action is null.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PKHint : MonoBehaviour
{
    private static PKHint _instance;
    public static PKHint Get { get { return _instance; } }
    TextMeshProUGUI _hint;
    /// <summary>
    /// 确认按钮
    /// </summary>
    Button btn_ok;
    /// <summary>
    /// 取消按钮
    /// </summary>
    Button btn_cancel;
    private PKHint()
    {
    }
    /// <summary>
    /// 创建提示提示栏
    /// </summary>
    private void Awake()
    {
        _instance = this;
        // The panel hides itself right after registering, so it stays hidden until SetHint turns
        // it on.
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Moving to the last sibling draws it above its siblings each time it opens.
        transform.SetAsLastSibling();
    }
    /// <summary>
    /// 设置提示栏
    /// </summary>
    /// <param name="hint">提示语</param>
    /// <param name="Ac_ok">确定 Action</param>
    /// <param name="Ac_cancel">取消 Action</param>
    /// <param name="Ac_nul">空 调用方法</param>
    /// <param name="time">提示间隔时间</param>
    public void SetHint(string hint, Action Ac_ok, Action Ac_cancel, Action Ac_nul, float time = 0)
    {
        if (_hint == null)
        {
            // Children are found by position: the text at 0/0, OK at 1/0 and Cancel at 1/1.
            _hint = transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
        }
        if (btn_ok == null)
        {
            btn_ok = transform.GetChild(1).GetChild(0).GetComponent<Button>();
        }
        if (btn_cancel == null)
        {
            btn_cancel = transform.GetChild(1).GetChild(1).GetComponent<Button>();
        }
        _hint.text = hint;
        if (Ac_ok != null)
        {
            // Clearing listeners keeps the action from an earlier SetHint call from also running;
            // the panel is hidden before the action runs, so the action may open a new prompt.
            btn_ok.onClick.RemoveAllListeners();
            btn_ok.onClick.AddListener(() => {
                gameObject.SetActive(false);
                Ac_ok();
            });
            btn_ok.gameObject.SetActive(true);
        }
        else
        {
            btn_ok.gameObject.SetActive(false);
        }
        if (Ac_cancel != null)
        {
            btn_cancel.onClick.RemoveAllListeners();
            btn_cancel.onClick.AddListener(() => {
                gameObject.SetActive(false);
                Ac_cancel();
            });
            btn_cancel.gameObject.SetActive(true);
        }
        else
        {
            btn_cancel.gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
        if (Ac_nul != null)
        {
            // Ac_nul runs at once, after the panel is shown, with no button involved.
            Ac_nul();
        }
    }
    /// <summary>
    /// 关闭提示栏
    /// </summary>
    public void CloseBar()
    {
        gameObject.SetActive(false);
    }
    public void OnPKButtonCliekd()
    {
        SceneManager.LoadScene("PKHall");
    }
}
