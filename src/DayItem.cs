/*
 * Builds one day's card of study tasks from a TaskObj. Init clones the taskItem template once for
 * each plan and record entry and fills in the progress bar through InitPlan. It then sorts the
 * clones into three groups with InitTagImage. InitTagPane and InitTaskPane switch between the
 * grouped tag view and the flat list. onTagButton then moves the highlight between tag buttons and
 * tells taskTagPane which group to show. Init must run before the other calls, because they read
 * taskObj, taskItems and the three group lists it fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DayItem : MonoBehaviour
{

    public TextMeshProUGUI numText;

    public TextMeshProUGUI planText;

    public Image planImage;


    /// <summary>
    /// Hidden template: every task row is a clone of it, placed under the same parent.
    /// </summary>
    public TaskItem taskItem;
    public List<TaskItem> taskItems;

    public TaskTagPane taskTagPane;

    public GameObject taskPane;

    public TaskObj taskObj;

    public bool isTadoy;

    /// <summary>
    /// The three unit-type lists share no values, so each item matches at most one of them; items
    /// of other types join no group.
    /// </summary>
    private List<UnitType> taskType1 = new List<UnitType> { UnitType.WORDLISTENING, UnitType.WORDREADING, UnitType.WORDSPEAKING, UnitType.PASSAGESPEAKING, UnitType.DIALOGUESPEAKING, UnitType.NANISCALEGRAMMAR, UnitType.PASSAGELISTENING, UnitType.PASSAGEREADING, UnitType.DIALOGUELISTENING, UnitType.DIALOGUEREADING, UnitType.IPA, UnitType.LETTERS };
    private List<UnitType> taskType2 = new List<UnitType> { UnitType.EXAM, UnitType.UNITTESTING ,UnitType.KEYPOTINT,UnitType.CLOZE };
    private List<UnitType> taskType3 = new List<UnitType> { UnitType.WITREAD };

    public Button activeButton;
    public Button[] buttonList;

    public Sprite sprite;
    public Sprite onSprite;

    /// <summary>
    /// Tag button drawn with onSprite; null until InitTagImage sets it to buttonList[0].
    /// </summary>
    private Button onButton;

    private List<TaskItem> taskItems1;
    private List<TaskItem> taskItems2;
    private List<TaskItem> taskItems3;

    void Start()
    {
        
    }

  
    void Update()
    {
        
    }

    /// <summary>
    /// Re-entrant: clones from an earlier call are destroyed first, so a reused card never shows
    /// the rows of an earlier day.
    /// </summary>
    internal void Init(TaskObj pTaskObj,int pIdx)
    {
        taskTagPane.gameObject.SetActive(false);
        activeButton.gameObject.SetActive(false);
        buttonList[0].transform.parent.gameObject.SetActive(false);

        if (taskItems == null)
        {
            taskItems = new List<TaskItem>();
        }
        else
        {
            for (int i = 0; i < taskItems.Count; i++)
            {
                Destroy(taskItems[i].gameObject);
            }
            taskItems.Clear();
        }

        this.taskObj = pTaskObj;

        Tools.GetDateTime(taskObj.date.ToString());
        numText.text = "任务 " + pIdx;

        // A negative pIdx hides the task number entirely.
        if (pIdx < 0)
            numText.gameObject.SetActive(false);

        isTadoy = isTime(taskObj.date, int.Parse(Tools.GetTimeStamp(true)));
        // True when no plan entry has code 0, and also when plan is null; this value decides both
        // the skip rule below and the denominator in InitPlan.
        isTadoy = isTime();

        if (taskObj.list.plan !=null)
        {
            foreach (TaskStructObj item in taskObj.list.plan)
            {
                // Entries tagged "智能复习" are left out only on a day whose plan is all non-zero
                // codes, unless Data.isTaskExam is set.
                if (isTadoy && !Data.isTaskExam && item.tag == "智能复习")
                {
                    continue;
                }

               TaskItem obj =  GameObject.Instantiate(taskItem, taskItem.transform.parent);
                taskItems.Add(obj);
                obj.gameObject.SetActive(true);
                // A clone whose Init throws is hidden but stays in taskItems, so it is still
                // grouped and reparented later.
                try
                {
                    obj.Init(item, this, isTadoy, false);
                }
                catch (Exception e)
                {
                    Debug.Log("Error:" + e);
                    obj.gameObject.SetActive(false);
                }
                StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
            }
            // Record entries are read only when plan is non-null, and they are passed true as the
            // last Init argument.
            if (taskObj.list.record != null)
            {
                foreach (TaskStructObj item in taskObj.list.record)
                {
                    TaskItem obj = GameObject.Instantiate(taskItem, taskItem.transform.parent);
                    taskItems.Add(obj);
                    obj.gameObject.SetActive(true);
                    try
                    {
                        obj.Init(item, this, isTadoy, true);
                    }
                    catch (Exception e)
                    {
                        Debug.Log("Error:" + e);
                        obj.gameObject.SetActive(false);
                    }
                    StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
                }
            }
        }

        InitPlan();
        InitTagImage();
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    internal void InitTagImage()
    {
        taskItems1 = new List<TaskItem>();
        taskItems2 = new List<TaskItem>();
        taskItems3 = new List<TaskItem>();
        foreach (var item in taskItems)
        {
            if (taskType1.Contains(item.unitType))
            {
                // A type-1 item whose book_id contains "BBC", "CSE" or "NCE" goes to group 3
                // instead of group 1.
                if (item.taskStructObj.book_id.Contains("BBC")|| item.taskStructObj.book_id.Contains("CSE") || item.taskStructObj.book_id.Contains("NCE"))
                {
                    taskItems3.Add(item);
                }
                else
                {
                    taskItems1.Add(item);
                }
            }
            if (taskType2.Contains(item.unitType))
                taskItems2.Add(item);
            if (taskType3.Contains(item.unitType))
                taskItems3.Add(item);
        }

        // Tag buttons 1 to 3 show only when their group is non-empty; button 0 is left active and
        // is always the one selected afterwards.
        if (taskItems1.Count > 0)
        {
            buttonList[1].gameObject.SetActive(true);
        }
        else
        {
            buttonList[1].gameObject.SetActive(false);
        }
            

        if (taskItems2.Count > 0)
        {
            buttonList[2].gameObject.SetActive(true);
        }
        else
        {
            buttonList[2].gameObject.SetActive(false);
        }

        if (taskItems3.Count > 0)
        {
            buttonList[3].gameObject.SetActive(true);
        }
        else
        {
            buttonList[3].gameObject.SetActive(false);
        }

        onButton = buttonList[0];
        onButton.GetComponent<Image>().sprite = onSprite;
        onButton.GetComponentInChildren<TextMeshProUGUI>(true).color = Color.white;
    }

    /// <summary>
    /// Hands the three groups from InitTagImage to taskTagPane, then hides the flat list; the
    /// optional action is passed to the layout coroutine.
    /// </summary>
    public void InitTagPane(Action action = null)
    {
        taskTagPane.gameObject.SetActive(true);
        taskTagPane.Init(taskItems1,taskItems2,taskItems3);
        taskPane.SetActive(false);

        //初始化贴纸
        buttonList[0].transform.parent.gameObject.SetActive(true);

        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>(), action));
    }

    public void InitTaskPane(Action action = null)
    {
        // Moves every row back under the template's parent, whatever parent it has now, before the
        // flat list is shown again.
        for (int i = 0; i < taskItems.Count; i++)
        {
            taskItems[i].transform.SetParent(taskItem.transform.parent);
        }

        taskTagPane.gameObject.SetActive(false);
        taskPane.SetActive(true);
        activeButton.gameObject.SetActive(false);

        //初始化贴纸
        buttonList[0].transform.parent.gameObject.SetActive(false);
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>(), action));
    }

    /// <summary>
    /// Only testTime is read: the result is true when that timestamp falls on the current local
    /// calendar date.
    /// </summary>
    public bool isTime(int testTime, int testTime2)
    {
        System.DateTime testTimeStamp = Tools.GetDateTime(testTime.ToString());
        System.DateTime nowTimeStamp = System.DateTime.Now;
        if (testTimeStamp.Date == nowTimeStamp.Date)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Progress is the share of non-"智能复习" entries with code 1. Example: 5 plan entries, 1 tagged
    /// "智能复习", 3 others with code 1 gives all=3 and sum=1. Then isTadoy gives 3/(5-1) = 75%, while
    /// otherwise with num=8 it gives 3/7, shown as 42%.
    /// </summary>
    private void InitPlan()
    {
        int all = 0;
        int sum = 0;
        float per = 0;
        int planCount = taskObj.list.plan != null ? taskObj.list.plan.Count : 0;
        // taskObj.list.plan is read here with the same null check used in Init, so a null plan
        // counts as empty.
        if (taskObj.list.plan != null)
        foreach (var item in taskObj.list.plan)
        {
            if (item.tag != "智能复习")
            {
                if (item.code == 1)
                    all++;
            }
            else
            {
                sum++;
            }
        }

        // Each denominator is checked for being positive, so per stays 0 instead of dividing by
        // zero.
        if (isTadoy)
        {
            if(planCount - sum > 0)
                per = (all*1.0f) / (planCount-sum);
        }
        else
        {
            if(taskObj.num - sum > 0)
                per = (all * 1.0f) / (taskObj.num - sum);
        }
        Debug.Log(all*1.0f + " " + planCount * 1.0f + " " + taskObj.num * 1.0f + "  " + sum * 1.0f);
        planImage.fillAmount = per;
        // The cast truncates, so 0.428 shows as 42% and not 43%.
        planText.text = ((int)(per * 100)).ToString()  + "%";
    }

    private bool isTime()
    {
        bool isTime = true;
        if (taskObj.list.plan != null)
        {
            foreach (TaskStructObj item in taskObj.list.plan)
            {
                if (item.code == 0)
                {
                    isTime = false;
                    break;
                }
            }
        }
        return isTime;
    }

    /// <summary>
    /// pNum indexes buttonList directly. Pressing the button that is already selected does nothing;
    /// otherwise the old button goes back to sprite with black text.
    /// </summary>
    public void onTagButton(int pNum)
    {
        if (onButton)
        {
            if (onButton == buttonList[pNum])
                return;
            onButton.GetComponent<Image>().sprite = sprite; ;
            onButton.GetComponentInChildren<TextMeshProUGUI>().color = Color.black;
        }

        onButton = buttonList[pNum];
        onButton.GetComponent<Image>().sprite = onSprite;
        onButton.GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
        taskTagPane.InitTag(pNum);
        
    }
}
