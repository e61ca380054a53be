/*
 * Displays one month's totals and, on click, toggles a list of per-day rows. Day rows are created
 * lazily on the first expand from the dayItem template, and afterwards they are only shown or
 * hidden. openImage and closeImage track whether the month is collapsed or expanded.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// 完形填空数据月
/// </summary>
public class ClozeMonthItem : MonoBehaviour
{
    public TextMeshProUGUI dateText;

    public TextMeshProUGUI rateText;

    public TextMeshProUGUI countText;

    public Button onButton;

    public GameObject openImage;

    public GameObject closeImage;

    public GameObject dayItem;

    private List<GameObject> dayItemList;

    private ClozeFormMonthData monthData;

    public void Init(ClozeFormMonthData clozeFormMonthData)
    {
        ///设置数据
        monthData = clozeFormMonthData;
        dateText.text = monthData.date;
        rateText.text = monthData.rate + "%";
        countText.text = monthData.count.ToString();
        // Removing listeners first keeps a repeated Init from stacking several toggle handlers on
        // the button.
        onButton.onClick.RemoveAllListeners();
        onButton.onClick.AddListener(() =>
        {
            // A visible openImage means the month is collapsed, so this branch expands it.
            if (openImage.activeSelf)
            {
                if (dayItemList != null)
                    SetDayItemListActive(true);
                else
                    InitDayItemList();
                SetButton(false);
            }
            else
            {
                SetDayItemListActive(false);
                SetButton(true);
            }
            // Refreshes the layout of the parent list, because the number of visible day rows has
            // just changed.
            StartCoroutine(Tools.UpdateLayout(transform.parent.GetComponent<RectTransform>()));
        });
    }

    private void SetButton(bool Active)
    {
        openImage.SetActive(Active);
        closeImage.SetActive(!Active);
    }

    private void InitDayItemList()
    {
        //初始化Record
        dayItemList = new List<GameObject>();
        foreach (var i in monthData.list)
        {
            var _record = Instantiate(dayItem, dayItem.transform.parent);
            _record.gameObject.SetActive(true);
            // Texts are taken by child order: first the date, second the count, third the rate
            // with a percent sign.
            var _texts = _record.GetComponentsInChildren<TextMeshProUGUI>();
            _texts[0].text = i.date;
            _texts[1].text = i.count.ToString();
            _texts[2].text = i.rate + "%";
            dayItemList.Add(_record);
        }
    }

    private void SetDayItemListActive(bool Active)
    {
        if (dayItemList != null)
        {
            for (int i = 0; i < dayItemList.Count; i++)
            {
                dayItemList[i].SetActive(Active);
            }
        }
    }
}
