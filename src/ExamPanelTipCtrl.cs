/*
 * Shows a reusable prompt panel with a title and text and binds the caller's actions to its
 * buttons. One SetContent overload fills three text lines and wires the continue and new buttons;
 * the other fills one line and wires the ok and cancel buttons. Each call activates the panel and
 * replaces earlier listeners, so only the latest call's actions run, and nothing here hides the
 * panel again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ExamPanelTipCtrl : MonoBehaviour
{
    public Button newButton;
    public Button cancleButton;
    public Button continueButton;
    public Button okButton;
    public Text titleText;
    public Text contentText;
    public Text contentText1;
    public Text contentText2;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// 设置提示内容
    /// </summary>
    /// <param name="title"></param>
    /// <param name="content"></param>
    public void SetContent(string title, string content, string content1, string content2, Action continueAction = null, Action newAction = null)
    {
        gameObject.SetActive(true);
        titleText.text = title;
        contentText.text = content;
        contentText1.text = content1;
        contentText2.text = content2;

        // A button left unassigned is skipped, and a null action leaves its button doing nothing.
        if (continueButton != null)
        {
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(() =>
            {
                continueAction?.Invoke();
            });
        }
        if (newButton != null)
        {
            newButton.onClick.RemoveAllListeners();
            newButton.onClick.AddListener(() =>
            {
                newAction?.Invoke();
            });
        }
    }

    public void SetContent(string title, string content, Action okAction = null, Action cancleAction = null)
    {
        gameObject.SetActive(true);
        titleText.text = title;
        contentText.text = content;

        // Only the text and buttons this overload uses are touched; contentText1 and contentText2
        // keep whatever the other overload last wrote.
        if (cancleButton != null)
        {
            cancleButton.onClick.RemoveAllListeners();
            cancleButton.onClick.AddListener(() =>
            {
                cancleAction?.Invoke();
            });
        }
        if (okButton != null)
        {
            okButton.onClick.RemoveAllListeners();
            okButton.onClick.AddListener(() =>
            {
                okAction?.Invoke();
            });
        }
    }
}
