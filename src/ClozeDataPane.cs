/*
 * Shows the month-by-month statistics tab of the cloze panel, as expandable month rows and a bar
 * chart switched by two title buttons. When enabled with no cached ClozeFormData, it clears the
 * old rows and fetches the form from WebTools. On success it builds one ClozeMonthItem per month,
 * fills the total count and rate, and feeds the chart. The data stays cached across enables until
 * DeleteData clears it, and isGet blocks tab switching while the request is pending.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using XCharts;

/// <summary>
/// 完形填空数据面板
/// </summary>
public class ClozeDataPane : MonoBehaviour
{
    public ClozePanel clozePanel;

    public Button[] titButtons;

    public GameObject formImage;

    public GameObject chartImage;

    public ClozeMonthItem clozeMonthItem;

    public TextMeshProUGUI rateText;

    public TextMeshProUGUI countText;

    public BarChart chart;

    private List<ClozeMonthItem> clozeMonthItemList;

    private ClozeFormData clozeFormData;

    private bool isGet;

    private void Awake()
    {
        // Hides the row template so only the clones made in InitCozeMonthItemList appear.
        clozeMonthItem.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        clozePanel.noImage.gameObject.SetActive(false);
        // This runs before isGet is set below, so the reset to the list tab is not blocked by the
        // request this call starts. It returns early if tab 0 is already selected.
        onTitButtonClicked(0);
        if (clozeFormData == null)
        {
            DestroyCozeMonthItemList();
            isGet = true;
            // Blanks both totals while loading so stale numbers are not shown.
            SetAllText("", "");
            StartCoroutine(WebTools.GetClozeRecordForm((b, data) =>
            {
                isGet = false;
                if (b)
                {
                    clozeFormData = data;
                    InitCozeMonthItemList();
                    SetAllText(clozeFormData.count.ToString(), clozeFormData.rate + "%");
                    //刷新Form数据
                    SetData(clozeFormData);
                }
                else
                {
                    // This noImage belongs to ClozePanel, and while it is showing,
                    // ClozePanel.onTitButtonClicked refuses every tab change.
                    clozePanel.noImage.gameObject.SetActive(true);
                }
            }));
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onTitButtonClicked(int pNum)
    {
        // The mask's showMaskGraphic doubles as the selected flag, so clicking the current tab
        // does nothing.
        if (titButtons[pNum].GetComponentInChildren<Mask>().showMaskGraphic)
            return;
        if (isGet)
            return;

        for (int i = 0; i < titButtons.Length; i++)
        {
            if (i == pNum)
            {
                titButtons[i].GetComponentInChildren<Mask>().showMaskGraphic = true;
                titButtons[i].GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.2F, 0.2F, 0.2F);
            }
            else
            {
                titButtons[i].GetComponentInChildren<Mask>().showMaskGraphic = false;
                titButtons[i].GetComponentInChildren<TextMeshProUGUI>().color = Color.grey;
            }
        }

        switch (pNum)
        {
            case 0:
                //Record
                formImage.SetActive(true);
                chartImage.SetActive(false);
                break;
            case 1:
                // Form
                formImage.SetActive(false);
                chartImage.SetActive(true);
                break;
            default:
                break;
        }
    }

    private void DestroyCozeMonthItemList()
    {
        if (clozeMonthItemList == null)
            clozeMonthItemList = new List<ClozeMonthItem>();
        for (int i = 0; i < clozeMonthItemList.Count; i++)
            Destroy(clozeMonthItemList[i].gameObject);
        // Clearing after Destroy keeps the list from holding destroyed rows when the next fetch
        // refills it.
        clozeMonthItemList.Clear();
    }

    private void InitCozeMonthItemList()
    {
        foreach (var i in clozeFormData.list)
        {
            var _record = Instantiate(clozeMonthItem, clozeMonthItem.transform.parent);
            _record.gameObject.SetActive(true);
            _record.Init(i);
            clozeMonthItemList.Add(_record);
        }
        // Hands the row container's RectTransform to Tools.UpdateLayout as a coroutine once all
        // rows are added.
        StartCoroutine(Tools.UpdateLayout(clozeMonthItem.transform.parent.GetComponent<RectTransform>()));
    }

    /// <summary>
    /// 重新初始化界面时，销毁数据
    /// </summary>
    public void DeleteData()
    {
        clozeFormData = null;
    }

    private void SetAllText(string count, string rate)
    {
        rateText.text = rate;
        countText.text = count;
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    private void SetData(ClozeFormData info)
    {
        chart.ClearData();
        if (info != null && info.list != null && info.list.Count > 0)
        {
            // Sorts the list in place by date, ascending, which also reorders the cached
            // clozeFormData.list. The month rows were built before this and keep the received
            // order.
            info.list.Sort((_data1, _data2) =>
            {
                return _data1.date.CompareTo(_data2.date);
            });
            foreach (var i in info.list)
            {
                // Each month adds one x-axis label plus one value to series 0 (count) and one to
                // series 1 (rate), so the three stay index-aligned.
                chart.AddXAxisData(i.date);
                chart.AddData(0, i.count);
                chart.AddData(1, i.rate);
            }
        }
    }
}
