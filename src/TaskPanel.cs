/*
 * Builds the day-by-day study plan list each time the panel is enabled. InitWeb first fetches the
 * exam word data and sets or saves the shared exam flag, then fetches the plan. On success Init
 * clones the hidden DayItem template once per plan entry; otherwise the old clones are removed and
 * a not-found message is shown. The change button switches every day between its tag view and its
 * task view, tracked in the shared Director.isTaskTag flag, and the layout is rebuilt after each
 * change.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static LoginData;

public class TaskPanel : MonoBehaviour
{
    public TMPro.TextMeshProUGUI timeText;
    public GameObject titPanel;
    public DayItem dayItem;
    public Scrollbar scrollbar;
    public List<DayItem> dayItems;
    public GameObject loadImage;

    private void OnEnable()
    {
        StartCoroutine(InitWeb());
    }

    private void Start()
    {
        
    }

    IEnumerator InitWeb()
    {
        // The plan request starts only after this one yields back, so exam state is settled before
        // the days are built.
        yield return WebTools.GetTaskExamData((b) =>
        {
            if (b)
            {
                if (Data.taskExamData != null)
                {
                    // Only a successful fetch with 30 or more words marks the exam as on. Every
                    // other path (failed fetch, null data, fewer than 30 words) rebuilds review
                    // data and saves it only if the exam flag is then set.
                    if (Data.taskExamData.wordList.Count >= 30)
                    {
                        Data.isTaskExam = true;
                    }
                    else
                    {
                        Data.InitReview();
                        if (Data.isTaskExam)
                        {
                            StartCoroutine(WebTools.SaveTaskExamData(Data.taskExamData, null));
                        }
                    }
                }
                else
                {
                    Data.InitReview();
                    if (Data.isTaskExam)
                    {
                        StartCoroutine(WebTools.SaveTaskExamData(Data.taskExamData, null));
                    }
                }
            }
            else
            {
                Data.InitReview();
                if (Data.isTaskExam)
                {
                    StartCoroutine(WebTools.SaveTaskExamData(Data.taskExamData, null));
                }
            }
        });

        yield return WebTools.GetTaskData((b) =>
        {
            if (b)
            {
                timeText.text = "";
                Init();
            }
            else
            {
                timeText.text = "未查询到学习计划";
                // On failure the clones from any earlier load are destroyed, so no days from a
                // previous plan stay on screen.
                if (dayItems == null)
                {
                    dayItems = new List<DayItem>();
                }
                for (int i = 0; i < dayItems.Count; i++)
                {
                    Destroy(dayItems[i].gameObject);
                }
                dayItems.Clear();
            }
            if (Director.isTask)
            {
                Director.isTask = false;
            }
            // The loading image is hidden after either outcome.
            loadImage.SetActive(false);
        });
    }

    private void Init()
    {
        if (dayItems == null)
        {
            dayItems = new List<DayItem>();
        }
        for (int i = 0; i < dayItems.Count; i++)
        {
            Destroy(dayItems[i].gameObject);
        }
        dayItems.Clear();

        int day = 1;
        // With a single plan entry the day passed to DayItem.Init is -1; otherwise days run 1, 2,
        // 3 in plan order.
        if (Data.taskData.plan.Count == 1)
        {
            day = -1;
        }
        foreach (var item in Data.taskData.plan)
        {
            // Each clone shares the template's parent, and the template itself stays in place.
            DayItem dayIt = Instantiate(dayItem, dayItem.transform.parent);
            dayItems.Add(dayIt);
            dayIt.gameObject.SetActive(true);
            dayIt.Init(item, day);
            day++;
        }

        DayItem tadayItem = null;
        
        // Finds the first day whose isTadoy flag is false. Every day up to and including it is
        // then flagged true and the rest false, with each of its task items told the same. E.g.
        // flags true, true, false, false give index 2, so days 0 to 2 become true and day 3 false.
        // If no day is false, the flags are left unchanged.
        foreach (var item in dayItems)
        {
            if (!item.isTadoy)
            {
                tadayItem = item;
                break;
            }
        }
        if (tadayItem)
        {
            int index = dayItems.IndexOf(tadayItem);
            for (int i = 0; i < dayItems.Count; i++)
            {
                if (i <= index)
                {
                    dayItems[i].isTadoy = true;
                    foreach (var item in dayItems[i].taskItems)
                    {
                        item.InitisToday(true);
                    }
                }
                else
                {
                    dayItems[i].isTadoy = false;
                    foreach (var item in dayItems[i].taskItems)
                    {
                        item.InitisToday(false);
                    }
                }
            }

        }

        StartCoroutine(Tools.UpdateLayout(dayItem.transform.parent.GetComponent<RectTransform>(), () =>
        {
        }));

        // Restores the tag view when it was the view in use before the rebuild.
        if (Director.isTaskTag)
        {
            foreach (var item in dayItems)
            {
                item.InitTagPane(() =>
                {
                    StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>()));
                });
            }
        }
    }

    /// <summary>
    /// Each day is switched to the view opposite to the current flag, and the flag is flipped after
    /// the loop, so it then names the view now shown.
    /// </summary>
    public void onChangeButtonClicked()
    {
        foreach (var item in dayItems)
        {
            if (!Director.isTaskTag)
            {
                item.InitTagPane(() =>
                {
                    StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>()));
                });
            }
            else
            {
                item.InitTaskPane(() =>
                {
                    StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>()));
                });
            }
        }
        Director.isTaskTag = !Director.isTaskTag;
    }

    public void onYesButtonClicked()
    {
        titPanel.SetActive(false);
        // Returns to the main menu and hides the task panel; titPanel is closed first in both
        // answers.
        PageManager.Get.ChangePage(Constants.AppPage.MainMenu, false, false);
        PageManager.Get.taskPanel.SetActive(false);
    }

    public void onNoButtonClicked()
    {
        titPanel.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the layout of the day list's container; child panes call this after resizing so the
    /// outer list follows.
    /// </summary>
    public void UpdateLayout(System.Action action = null)
    {
        StartCoroutine(Tools.UpdateLayout(dayItem.transform.parent.GetComponent<RectTransform>(), action));
    }
}
