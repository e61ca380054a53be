using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shared system tip: a title, a message, a confirm and a cancel button. Instance is the panel
/// that woke last; it is null while no panel is in the scene.
/// </summary>
public class TipPanelInstance : MonoBehaviour
{
    public static TipPanelInstance Instance { get; private set; }

    public GameObject tipPanel;
    public Text titleText;
    public Text contentText;
    public Button okButton;
    public Button cancelButton;

    void Awake()
    {
        Instance = this;
        if (tipPanel == null)
            tipPanel = gameObject;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Shows the tip with the buttons asked for; each button runs its action, which is expected to
    /// hide the tip.
    /// </summary>
    public void SetContent(string title, string content, Action onOk, Action onCancel = null, bool showOk = true, bool showCancel = true)
    {
        titleText.text = title;
        contentText.text = content;
        SetButton(okButton, showOk, onOk);
        SetButton(cancelButton, showCancel && onCancel != null, onCancel);
        tipPanel.SetActive(true);
        tipPanel.transform.SetAsLastSibling();
    }

    static void SetButton(Button button, bool show, Action action)
    {
        if (button == null)
            return;
        button.gameObject.SetActive(show);
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => action?.Invoke());
    }

    public void HideTipPanel()
    {
        tipPanel.SetActive(false);
    }
}
