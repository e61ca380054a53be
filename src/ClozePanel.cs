/*
 * Hosts the cloze or reading-comprehension results screen. It has a record tab listing one
 * ClozeRexordItem per answered exam and a data tab that enables ClozeDataPane. Each enable without
 * cached data fetches the records, builds the rows and applies an initial sort through sortObj,
 * and OnDisable drops that cache so the next enable reloads. isGet and a visible noImage both lock
 * the tab buttons. Sort reorders rows by sibling index only, taking the column from the clicked
 * button's name and flipping direction on repeated clicks of the same button.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using static UIEvent;
using UnityEngine.SceneManagement;

/// <summary>
/// 完形填空界面
/// </summary>
public class ClozePanel : MonoBehaviour
{
    public TextMeshProUGUI titText;

    public Button[] titButtons;

    public GameObject scoreScroll;

    public GameObject dataPane;

    public Sprite upImage;
    public Sprite downImage;

    public GameObject noImage;

    public ClozeRexordItem clozeRexordItem;

    public GameObject sortObj;

    /// <summary>
    /// 完形填空界面列表
    /// </summary>
    private List<ClozeRexordItem> clozeRexordItemList;

    /// <summary>
    /// 数据
    /// </summary>
    private ListData<ClozeRecordData> clozeRecordData;

    /// <summary>
    /// Read-only access to the fetched records. It is null until a fetch succeeds and becomes null
    /// again after OnDisable.
    /// </summary>
    public ListData<ClozeRecordData> ClozeRecordData => clozeRecordData;

    /// <summary>
    /// 是否正在获取服务器数据
    /// </summary>
    private bool isGet;

    /// <summary>
    /// 是否排序
    /// </summary>
    private bool isOrder;

    /// <summary>
    /// 当前排序按钮
    /// </summary>
    private GameObject currSortButton;

    /// <summary>
    /// 关闭事件
    /// </summary>
    public SimpleEvent closeEvent;

    private void Awake()
    {
        clozeRexordItem.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        noImage.gameObject.SetActive(false);
        // This is called before isGet is set, so the reset to the record tab is not blocked by the
        // fetch.
        onTitButtonClicked(0);
        if (clozeRecordData == null)
        {
            isGet = true;
            //销毁列表，获取列表信息
            DestroyClozeRexordItemList();
            StartCoroutine(WebTools.GetClozeRecord((b, data) =>
            {
                isGet = false;
                if (b)
                {
                    clozeRecordData = data;
                    //初始化列表
                    InitClozeRexordItemList();
                    currSortButton = null;
                    // Resetting currSortButton and isOrder makes the initial Sort(sortObj) descend
                    // by sortObj's column, whatever the earlier clicks were.
                    isOrder = false;
                    Sort(sortObj);
                }
                else
                {
                    noImage.SetActive(true);
                }
            }));
        }

        // The title depends only on Data.courseExam and is set on every enable, whether or not a
        // fetch runs. Other values leave the previous text in place.
        switch (Data.courseExam)
        {
            case Data.CourseExam.Cloze:
                titText.text = "完形填空";
                break;
            case Data.CourseExam.ReadCQ:
                titText.text = "阅读理解";
                break;
        }
    }

    private void OnDisable()
    {
        // Deactivates the data tab itself, so re-enabling this panel starts with it hidden instead
        // of reactivating it along with the hierarchy.
        if (dataPane.activeSelf)
        {
            dataPane.SetActive(false);
        }
        closeEvent?.Invoke();
        // Dropping the cache here is what makes OnEnable fetch fresh records every time the panel
        // reopens.
        clozeRecordData = null;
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
        if (isGet)
            return;

        if (titButtons[pNum].GetComponentInChildren<Mask>().showMaskGraphic)
            return;

        // After a failed fetch the tabs stay frozen on whatever is showing.
        if (noImage.activeSelf)
            return;

        for (int i = 0; i < titButtons.Length; i++)
        {
            if (i == pNum)
            {
                titButtons[i].GetComponentInChildren<Mask>().showMaskGraphic = true;
                // The selected tab gets dark gray text (0.2 per channel) and a visible mask
                // graphic, while every other tab gets grey text and a hidden one.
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
                scoreScroll.SetActive(true);
                dataPane.SetActive(false);
                break;
            case 1:
                //Form
                scoreScroll.SetActive(false);
                dataPane.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 销毁 完形填空列表
    /// </summary>
    private void DestroyClozeRexordItemList()
    {
        if (clozeRexordItemList == null)
            clozeRexordItemList = new List<ClozeRexordItem>();
        for (int i = 0; i < clozeRexordItemList.Count; i++)
            Destroy(clozeRexordItemList[i].gameObject);
        clozeRexordItemList.Clear();
    }

    /// <summary>
    ///  初始化完形填空列表
    /// </summary>
    private void InitClozeRexordItemList()
    {
        foreach (var i in clozeRecordData.data)
        {
            var _record = Instantiate(clozeRexordItem, clozeRexordItem.transform.parent);
            _record.gameObject.SetActive(true);
            _record.Init(i);
            clozeRexordItemList.Add(_record);
        }
        StartCoroutine(Tools.UpdateLayout(clozeRexordItem.transform.parent.GetComponent<RectTransform>()));
    }

    public void Sort(GameObject pObj)
    {
        // The clicked button's name must be an integer: 0 is name, 1 answer date, 2 time spent, 3
        // score. int.Parse throws on a non-numeric name, and numbers outside 0–3 leave the rows in
        // creation order.
        var _num = int.Parse(pObj.name);
        if (currSortButton != null)
        {
            currSortButton.transform.Find("Image").gameObject.SetActive(false);
            // Only a repeat click on the same button flips direction, and switching to another
            // column keeps the current direction. For example, with isOrder false, clicking button
            // 2 twice in a row gives descending and then ascending time spent.
            if (currSortButton == pObj)
            {
                isOrder = !isOrder;
            }
        }
        currSortButton = pObj;
        // OrderBy builds a new list, so clozeRexordItemList itself keeps creation order and every
        // sort starts from it.
        List<ClozeRexordItem> strings = clozeRexordItemList;
        if (_num == 0)
        {
            //名称排序
            Debug.Log("id排序");
            if (isOrder)
                strings = strings.OrderBy(a => a.Record.tpName).ToList();
            else
                strings = strings.OrderByDescending(a => a.Record.tpName).ToList();
        }
        else if (_num == 1)
        {
            //答题时间排序
            Debug.Log("答题时间排序");
            if (isOrder)
                strings = strings.OrderBy(a => a.Record.date).ToList();
            else
                strings = strings.OrderByDescending(a => a.Record.date).ToList();
        }
        else if (_num == 2)
        {
            //花费时间排序
            Debug.Log("花费时间排序");
            if (isOrder)
                strings = strings.OrderBy(a => a.Record.spendTime).ToList();
            else
                strings = strings.OrderByDescending(a => a.Record.spendTime).ToList();
        }
        else if (_num == 3)
        {
            //得分率排序
            Debug.Log("得分率排序");
            if (isOrder)
                strings = strings.OrderBy(a => a.Record.score).ToList();
            else
                strings = strings.OrderByDescending(a => a.Record.score).ToList();
        }
        SetSort(strings);

        currSortButton.transform.Find("Image").gameObject.SetActive(true);

        // isOrder true means ascending and shows upImage, while false means descending and shows
        // downImage.
        if (isOrder)
            currSortButton.transform.Find("Image").GetComponent<Image>().sprite = upImage;
        else
            currSortButton.transform.Find("Image").GetComponent<Image>().sprite = downImage;
    }

    /// <summary>
    /// 设置排序
    /// </summary>
    /// <param name="records">已排序records</param>
    private void SetSort(List<ClozeRexordItem> records)
    {
        if (records.Count > 0)
        {
            for (int i = 0; i < records.Count; i++)
            {
                // Moving each row to the end in turn leaves the rows' sibling order equal to the
                // sorted list.
                records[i].transform.SetAsLastSibling();
            }
        }
    }
}
