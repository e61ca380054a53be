/*
 * Lists exam records as toggle rows cloned from a template, tracks the one selected row and sorts
 * the rows by a chosen column. Init clears old rows, adds written, then listen, then spoken
 * records and sorts by id ascending. AddNewRecord wires each row's toggle so that selectedItem and
 * toggleCallBack follow the user's choice. Sort reorders the records list, mirrors that order into
 * the rows' sibling order and moves an arrow to the sort column. isOrder flips on every call, so
 * the direction alternates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ExamRecordCtrl : MonoBehaviour
{
    public Button idButton;
    public Button typeButton;
    public Button firstBeginTimeButton;
    public Button firstUseTimeButton;
    public Button firstScoreButton;
    public Button nowBeginTimeButton;
    public Button nowUseTimeButton;
    public Button nowScoreButton;

    public Sprite upImage;
    public Sprite downImage;

    public Transform itemPrefab;
    /// <summary>
    /// Rows in their current display order; Sort replaces the list and SetSort makes the sibling
    /// order follow it.
    /// </summary>
    public List<ExamRecordItemCtrl> records = new List<ExamRecordItemCtrl>();

    private ExamRecordItemCtrl selectedItem; //选择的一项记录

    /// <summary>
    /// Invoked with true when a row is turned on, and with false when the selected row is turned
    /// off.
    /// </summary>
    public Action<bool> toggleCallBack;

    /// <summary>
    /// true means the next Sort call sorts ascending; every Sort call flips it, whichever column is
    /// chosen.
    /// </summary>
    private bool isOrder = false;
    private Button currSortButton = null;

    public ScrollRect scrollRect;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 初始化记录UI
    /// </summary>
    /// <param name="recordData"></param>
    public void Init(ExamRecordsData recordData, int model)
    {
        // Every column's arrow is hidden first; Sort shows only the one it uses.
        idButton.transform.Find("Image").gameObject.SetActive(false);
        typeButton.transform.Find("Image").gameObject.SetActive(false);
        firstBeginTimeButton.transform.Find("Image").gameObject.SetActive(false);
        firstUseTimeButton.transform.Find("Image").gameObject.SetActive(false);
        firstScoreButton.transform.Find("Image").gameObject.SetActive(false);
        nowBeginTimeButton.transform.Find("Image").gameObject.SetActive(false);
        nowUseTimeButton.transform.Find("Image").gameObject.SetActive(false);
        nowScoreButton.transform.Find("Image").gameObject.SetActive(false);

        if (records.Count > 0)
        {
            for (int i = 0; i < records.Count; i++)
            {
                Destroy(records[i].gameObject);
            }
            records = new List<ExamRecordItemCtrl>();
        }
        selectedItem = null;

        // Set to true so the closing Sort(0) orders by id ascending and leaves the next click
        // descending.
        isOrder = true;
        // The template itself stays hidden; only its clones are shown.
        itemPrefab.gameObject.SetActive(false);
        if (recordData != null)
        {
            if (recordData.written != null)
            {
                foreach (var item in recordData.written)
                {
                    AddNewRecord(item, null, model);
                }
            }

            if (recordData.listen != null)
            {
                foreach (var item in recordData.listen)
                {
                    AddNewRecord(item, null, model);
                }
            }

            if (recordData.spoken != null)
            {
                foreach (var item in recordData.spoken)
                {
                    AddNewRecord(item, null, model);
                }
            }
            // When recordData is null no sort runs, so no arrow is shown and isOrder stays true.
            Sort(0);
        }
    }

    public void AddNewRecord(ExamRecordsData.RecordData record, string paperJson, int model)
    {
        if (record != null)
        {
            // Each clone shares the template's parent, so the rows sit in the container that
            // SetSort reorders.
            var tf = Instantiate(itemPrefab, itemPrefab.parent);
            tf.GetComponent<ExamRecordItemCtrl>().Init(record, paperJson, model);
            tf.gameObject.SetActive(true);
            tf.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
            tf.GetComponent<Toggle>().onValueChanged.AddListener(b =>
            {
                if (b)
                {
                    selectedItem = tf.GetComponent<ExamRecordItemCtrl>();
                    Debug.Log("选择了：" + selectedItem.GetRecordData().paper_id);
                    toggleCallBack?.Invoke(true);
                }
                else
                {
                    // A false event from a row other than the selected one leaves the selection
                    // untouched, so only turning off the selected row clears it.
                    if (selectedItem != null)
                    {
                        if (selectedItem == tf.GetComponent<ExamRecordItemCtrl>())
                        {
                            selectedItem = null;
                            toggleCallBack?.Invoke(false);
                        }
                    }
                }
            });

            // Every added row resets the scroll view to the normalized position (0, 0).
            scrollRect.normalizedPosition = new Vector2(0, 0);
            Debug.Log("scrollrect.normalizedposition: " + scrollRect.normalizedPosition);

            // A row added with paper JSON is switched on, which runs the listener above and makes
            // it the selection; Init passes null, so its rows start unselected.
            if (paperJson != null)
            {
                tf.GetComponent<Toggle>().isOn = true;
            }

            records.Add(tf.GetComponent<ExamRecordItemCtrl>());
        }
    }

    public ExamRecordItemCtrl GetSelectedItem()
    {
        return selectedItem;
    }

    /// <param name="num">排序依据 0 id,1 类型， 2 前测开始时间， 3 前测用时， 4 前测分数， 5 最后一次开始时间， 6 最后一次用时 ， 7 最后一次得分</param>
    public void Sort(int num)
    {
        // Example: after Init, isOrder is false, so a click on the first-score column sorts
        // descending by begin.test_score, shows downImage and makes the next click ascending.
        if (currSortButton != null)
        {
            currSortButton.transform.Find("Image").gameObject.SetActive(false);
        }
        if (num == 0)
        {
            Debug.Log("id排序");
            currSortButton = idButton;
            if (isOrder)
            {
                records = records.OrderBy(a => a.GetRecordData().paper_id).ToList();
            }
            else
            {
                records = records.OrderByDescending(a => a.GetRecordData().paper_id).ToList();
            }
            SetSort();
        }
        else if (num == 1)
        {
            Debug.Log("类型排序");
            currSortButton = typeButton;
            if (isOrder)
            {
                records = records.OrderBy(a => a.GetRecordData().paper_type).ToList();
            }
            else
            {
                records = records.OrderByDescending(a => a.GetRecordData().paper_type).ToList();
            }
            SetSort();
        }
        else if (num == 2)
        {
            Debug.Log("前测开始时间排序");
            currSortButton = firstBeginTimeButton;
            if (isOrder)
            {
                records = records.OrderBy(a => a.GetRecordData().begin.test_date).ToList();
            }
            else
            {
                records = records.OrderByDescending(a => a.GetRecordData().begin.test_date).ToList();
            }
            SetSort();
        }
        else if (num == 3)
        {
            Debug.Log("前测用时排序");
            currSortButton = firstUseTimeButton;
            if (isOrder)
            {
                records = records.OrderBy(a => a.GetRecordData().begin.use_time).ToList();
            }
            else
            {
                records = records.OrderByDescending(a => a.GetRecordData().begin.use_time).ToList();
            }
            SetSort();
        }
        else if (num == 4)
        {
            Debug.Log("前测分数排序");
            currSortButton = firstScoreButton;
            if (isOrder)
            {
                records = records.OrderBy(a => a.GetRecordData().begin.test_score).ToList();
            }
            else
            {
                records = records.OrderByDescending(a => a.GetRecordData().begin.test_score).ToList();
            }
            SetSort();
        }
        else if (num == 5)
        {
            Debug.Log("最后一次开始时间排序");
            currSortButton = nowBeginTimeButton;
            if (isOrder)
            {
                records = records.OrderBy(a => a.GetRecordData().end.test_date).ToList();
            }
            else
            {
                records = records.OrderByDescending(a => a.GetRecordData().end.test_date).ToList();
            }
            SetSort();
        }
        else if (num == 6)
        {
            Debug.Log("最后一次用时排序");
            currSortButton = nowUseTimeButton;
            if (isOrder)
            {
                records = records.OrderBy(a => a.GetRecordData().end.use_time).ToList();
            }
            else
            {
                records = records.OrderByDescending(a => a.GetRecordData().end.use_time).ToList();
            }
            SetSort();
        }
        else if (num == 7)
        {
            Debug.Log("最后一次分数排序");
            currSortButton = nowScoreButton;
            if (isOrder)
            {
                records = records.OrderBy(a => a.GetRecordData().end.test_score).ToList();
            }
            else
            {
                records = records.OrderByDescending(a => a.GetRecordData().end.test_score).ToList();
            }
            SetSort();
        }
        // For num outside 0 to 7 no branch runs: the order is kept, the previous column's arrow is
        // shown again and isOrder still flips.
        currSortButton.transform.Find("Image").gameObject.SetActive(true);
        if (isOrder)
        {
            currSortButton.transform.Find("Image").GetComponent<Image>().sprite = upImage;
        }
        else
        {
            currSortButton.transform.Find("Image").GetComponent<Image>().sprite = downImage;
        }
        isOrder = !isOrder;
    }

    private void SetSort()
    {
        // Giving each row the sibling index of its list position makes the layout match the
        // records order.
        if (records.Count > 0)
        {
            for (int i = 0; i < records.Count; i++)
            {
                records[i].transform.SetSiblingIndex(i);
            }
        }
    }
}
