/*
 * Drives a tabbed mistakes panel. Each button in buttons selects one of three panes, and gmPane
 * serves two tabs with different moldId values. A shared Calendar overlay temporarily replaces the
 * current pane while a date range is picked. OnEnable picks the starting tab from
 * ExplainManager.moldId and ExaminationManager.Get.wordList. The exam and all-mistakes actions go
 * to whichever pane is active. The date-filter flag isTime is static on
 * ExaminationMistakesPanel_Pane, so every pane shares it.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;
using TMPro;

using DG.Tweening;

/// <summary>
/// 错题重做面板
/// </summary>
public class ExaminationMistakesPanel : MonoBehaviour
{
    public ExaminationMistakesPanel_ExamPane examPane;              //错题重做
    public ExaminationMistakesPanel_WordPane wordPane;              //生词斩
    public ExaminationMistakesPanel_GmPane gmPane;                  //语法刷题

    public List<GameObject> buttons;
    public GameObject Calendar;

    private GameObject onButton;
    private GameObject onPane;

    private void OnEnable()
    {
        Calendar.SetActive(false);
        // A moldId of zero or less means no jump request. A non-null wordList then selects tab 1
        // and is cleared, so that jump happens only once.
        if (ExplainManager.moldId <= 0)
        {
            //点击行为分析练习跳转
            if (ExaminationManager.Get.wordList == null)
            {
                onButtonClicked(buttons[0]);
            }
            else
            {
                ExaminationManager.Get.wordList = null;
                onButtonClicked(buttons[1]);
            }
        }
        else
        {
            //跳转语法刷题练习
            if (ExplainManager.moldId == 1)
            {
                onButtonClicked(buttons[2]);
            }
            else
            {
                //跳转生词斩页面
                onButtonClicked(buttons[1]);
            }
            // Resetting moldId makes the jump one-shot; the next enable takes the moldId <= 0
            // path.
            ExplainManager.moldId = 0;
        }
    }

    /// <summary>
    /// 点击按钮
    /// </summary>
    public void onButtonClicked(GameObject pObj)
    {
        // Clicking the button that is already selected does nothing, so its pane is not hidden and
        // shown again.
        if (onButton)
        {
            if (pObj == onButton)
            {
                return;
            }
            else
            {
                // The previous button goes back to dark grey text with its onImage hidden, and the
                // new one gets white text and a visible onImage.
                onButton.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(51, 51, 51, 255);
                onButton.transform.Find("onImage").gameObject.SetActive(false);
            }
        }
        onButton = pObj;
        onButton.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(255, 255, 255, 255);
        onButton.transform.Find("onImage").gameObject.SetActive(true);
        if (onPane)
        {
            onPane.SetActive(false);
        }
        // The tab is the button's position in buttons: 0 is examPane, 1 is wordPane, and 2 is
        // gmPane with moldId 1. Any other index, including -1 for a button not in the list, opens
        // gmPane with moldId 2.
        int number = buttons.IndexOf(pObj);

        if (number == 0)
        {
            onPane = examPane.gameObject;
        }
        else if (number == 1)
        {
            onPane = wordPane.gameObject;
        }
        else if (number == 2)
        {
            gmPane.moldId = 1;
            onPane = gmPane.gameObject;
        }
        else
        {
            gmPane.moldId = 2;
            onPane = gmPane.gameObject;
        }
        onPane.SetActive(true);
    }

    /// <summary>
    /// 考试按钮
    /// </summary>
    public void onExamButtonClicked()
    {
        // Only the first active pane, checked in the order exam, word, grammar, gets the call; if
        // none is active nothing happens.
        if (examPane.gameObject.activeSelf)
        {
            examPane.onExamButtonClicked();
        }
        else if (wordPane.gameObject.activeSelf)
        {
            wordPane.onExamButtonClicked();
        }
        else if (gmPane.gameObject.activeSelf)
        {
            gmPane.onExamButtonClicked();
        }
    }

    /// <summary>
    /// 全部错题
    /// </summary>
    public void onOkButtonCikcked()
    {
        if (examPane.gameObject.activeSelf)
        {
            examPane.onOkButtonCikcked();
        }
        else if (wordPane.gameObject.activeSelf)
        {
            wordPane.onOkButtonCikcked();
        }
        else if (gmPane.gameObject.activeSelf)
        {
            gmPane.onOkButtonCikcked();
        }
    }

    public void onTimeButtonClicked()
    {
        onPane.SetActive(false);
        ExaminationMistakesPanel_Pane examinationMistakesPanel_Pane = onPane.GetComponent<ExaminationMistakesPanel_Pane>();
        // Until a range has been chosen, the calendar opens as a single day on today. After that
        // it reopens with the current pane's isOneDay, beginTime and endTime.
        if (!ExaminationMistakesPanel_Pane.isTime)
        {
            Calendar.GetComponent<MyCalendar>().Set(true, System.DateTime.Today, System.DateTime.Today);
        }
        else
        {
            Calendar.GetComponent<MyCalendar>().Set(examinationMistakesPanel_Pane.isOneDay, examinationMistakesPanel_Pane.beginTime, examinationMistakesPanel_Pane.endTime);
        }
        ExaminationMistakesPanel_Pane.isTime = true;
        Calendar.SetActive(true);
    }

    public void onBackButtonClicked()
    {
        // Back first closes an open calendar and restores the pane; only when no calendar is shown
        // does it go to the page manager.
        if (Calendar.activeSelf)
        {
            Calendar.SetActive(false);
            onPane.SetActive(true);
            return;
        }


        PageManager.Get.onBackButtonClicked();
    }

    public void onClearTimeButtonClicked()
    {
        // Turning the pane off and on again with isTime cleared reruns its Unity disable and
        // enable callbacks without the date filter.
        if (ExaminationMistakesPanel_Pane.isTime)
        {
            onPane.SetActive(false);
            ExaminationMistakesPanel_Pane.isTime = false;
            onPane.SetActive(true);
        }
    }
}
