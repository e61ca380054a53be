/*
 * Drives a three-tab exam screen: tab 0 lists assigned papers, tab 1 public paper groups, tab 2
 * past score records. A tab is selected in onTitButtonClicked, which highlights its button, clears
 * that tab's items and starts a WebTools request. The matching Init method then clones a template
 * item per entry from ExaminationManager.Get. For tabs 0 and 2 it finishes with a default
 * descending sort on the column named by sortObj or sortRecordObj. Clicking a paper or record
 * stores it on ExaminationManager.Get, clearing the other kind, and opens the download panel. The
 * Data flags remember the last tab so OnEnable can reopen it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class ExaminationPanel : MonoBehaviour {

    /// <summary>
    /// Tab buttons, indexed 0–2 to match the switch in onTitButtonClicked. Each button's child Mask
    /// doubles as the selected flag.
    /// </summary>
    public Button[] titButtons;
    /// <summary>
    /// Template for tab 0 rows. Rows are cloned next to it, and it is never destroyed.
    /// </summary>
    public ExaminationRecordItem examItem;
    public ExaminationRecordItem examScoreItem;
    public ExaminationItem pulicExamItem;
    public GameObject examScroll;
    public GameObject examScoreScroll;
    public GameObject pulicExamScroll;
    private List<ExaminationRecordItem> examItemList;
    private List<ExaminationItem> pulicExamItemList;
    private List<ExaminationRecordItem> examScoreItemList;

    public Sprite upImage;
    public Sprite downImage;
    public GameObject sortObj;
    public GameObject sortRecordObj;
    public GameObject noImage;
    public GameObject examButton;
    /// <summary>
    /// Sort direction for tab 0: true is ascending with the up arrow, false descending with the
    /// down arrow.
    /// </summary>
    public bool isOrder = false;
    public bool isRecordOrder = false;
    /// <summary>
    /// The column header last sorted on. A second click on the same header flips isOrder.
    /// </summary>
    private GameObject currSortButton;
    private GameObject currRecordSortButton;

    private List<ExaminationPaperData> examinationPaperDatas;

    private void OnEnable()
    {
        // The score flag is tested first, so when both flags are set the score tab wins.
        if(Data.isExaminationScore)
        {
            onTitButtonClicked(2);
        }
        else if(Data.isExaminationPulic)
        {
            onTitButtonClicked(1);
        }else
        {
            onTitButtonClicked(0);
        }

       // Switched on whenever the panel is enabled, regardless of the tab chosen.
       examButton.SetActive(true);
    }

    private void InitPublicList() {
        if (pulicExamItemList == null) {
            pulicExamItemList = new List<ExaminationItem>();
        }
        for (int i = 0; i < pulicExamItemList.Count; i++) {
            Destroy(pulicExamItemList[i].gameObject);
        }
        pulicExamItemList.Clear();
    }
    /// <summary>
    /// Returns the list because a new one may be created here and the parameter is a copy of the
    /// caller's reference. Callers must assign the result back to their field.
    /// </summary>
    private List<ExaminationRecordItem> InitList(List<ExaminationRecordItem> ts){ 
        if (ts== null) {
            ts = new List<ExaminationRecordItem>();
        }
        for (int i = 0; i < ts.Count; i++) {
            Destroy(ts[i].gameObject);
        }
        ts.Clear();
        return ts;
    }
   

    private void InitExam() {
        if (Data.isExaminationPulic) {
            examinationPaperDatas = ExaminationManager.Get.examinationPublicList;
        }
        else
        {
            examinationPaperDatas = ExaminationManager.Get.examinationList;
        }
        // An empty list shows the placeholder, and the loop below then adds nothing.
        if (examinationPaperDatas.Count <= 0) { 
            noImage.SetActive(true);
            noImage.GetComponentInChildren<TextMeshProUGUI>().text = "系统还没收到老师发送的试卷";
        }
        foreach (ExaminationPaperData examinationPaperData in examinationPaperDatas)
        {
            ExaminationRecordItem obj= Instantiate(examItem, examItem.transform.parent);
            examItemList.Add(obj);
            obj.Init(examinationPaperData);
            // The five labels are taken in hierarchy order: 0 name, 1 estimated time, 2 date, 3
            // author, 4 status. The template's child order must match.
            TextMeshProUGUI[] texts = obj.GetComponentsInChildren<TextMeshProUGUI>();
            texts[0].text = examinationPaperData.tpName;
            texts[1].text = examinationPaperData.estimatedTime;
            texts[2].text = examinationPaperData.date;
            texts[3].text = examinationPaperData.author;
            // Status text is only recoloured for these two values. Any other status leaves label 4
            // as it is in the template.
            if (examinationPaperData.status.Equals("未完成"))
            {
                texts[4].text = "<#FF3A3A>未完成</color>";
                }else if(examinationPaperData.status.Equals("已完成"))
            {
                texts[4].text = "<#12CE37>已完成</color>";
            }
            obj.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                // Only one of paper or record data is set, so whatever opens next can tell which
                // kind was chosen. Here the record is cleared and false is passed.
                ExaminationManager.Get.examinationPaperData = examinationPaperData;
                ExaminationManager.Get.examinationRecordData = null;
                onExamButtonClicked(examinationPaperData.paperID, false);
            });
            
            obj.gameObject.SetActive(true);
        }
    }

   private void InitPublicExam()
    {
        if (ExaminationManager.Get.examinatioGroupDataList.Count <= 0)
        {
            noImage.SetActive(true);
            noImage.GetComponentInChildren<TextMeshProUGUI>().text = "系统还没收到老师发送的试卷";
        }
       
        // Group items fill themselves through Init, with no label setup or sort as in the other
        // tabs.
        foreach ( ExaminatioGroupData examinatioGroupData in ExaminationManager.Get.examinatioGroupDataList) {
            ExaminationItem obj = Instantiate(pulicExamItem, pulicExamItem.transform.parent);
            pulicExamItemList.Add(obj);
            obj.Init(examinatioGroupData);
            obj.gameObject.SetActive(true);
        }
    }

    private void InitExamScore()
    {
        if (ExaminationManager.Get.examinationRecordDataList.Count <= 0)
        {
            noImage.SetActive(true);
            noImage.GetComponentInChildren<TextMeshProUGUI>().text="暂无数据";
        }
        // Same pattern as InitExam, but the five labels are name, date, time spent, score and mark
        // status, and a click passes the record id with true.
        foreach (ExaminationRecordData examinationRecordData in ExaminationManager.Get.examinationRecordDataList)
        {
            ExaminationRecordItem obj = Instantiate(examScoreItem, examScoreItem.transform.parent);
            examScoreItemList.Add(obj);
            obj.Init(examinationRecordData);
            TextMeshProUGUI[] texts = obj.GetComponentsInChildren<TextMeshProUGUI>();
            texts[0].text = examinationRecordData.tpName;
            texts[1].text = examinationRecordData.date;
            texts[2].text = examinationRecordData.spendTime;
            texts[3].text = examinationRecordData.score.ToString();
            texts[4].text = examinationRecordData.markStatus;
            obj.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                ExaminationManager.Get.examinationPaperData = null;
                ExaminationManager.Get.examinationRecordData = examinationRecordData;
                onExamButtonClicked(examinationRecordData.recordID,true);
            });
            obj.gameObject.SetActive(true);
        }
    }

    private void onExamButtonClicked(string pPaperID,bool isRecord)
    {
        // The download panel is looked up by name each click under the object named Canvas. It is
        // reset and shown before the paper load is started, and both trailing arguments are null.
        Exam_DownLoadAssetsCtrl downLoadAssetsCtrl = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
        downLoadAssetsCtrl.InitSlider();
        downLoadAssetsCtrl.gameObject.SetActive(true);
        downLoadAssetsCtrl.LoadExamInationPaper(pPaperID,isRecord,null,null);
    }

    public void onTitButtonClicked(int pNum)
    {
        // The selected tab's Mask is already showing, so clicking it again does nothing. OnDisable
        // clears the masks so that OnEnable's call is never swallowed.
        if (titButtons[pNum].GetComponentInChildren<Mask>().showMaskGraphic)
        {
            return;
        }
        noImage.gameObject.SetActive(false);
        for (int i = 0; i < titButtons.Length; i++)
        {
            if (i == pNum)
            {
                titButtons[i].GetComponentInChildren<Mask>().showMaskGraphic = true;
                // The active tab gets dark grey text, and all others plain grey.
                titButtons[i].GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.2f, 0.2f, 0.2f);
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
                Data.isExaminationScore = false;
                Data.isExaminationPulic = false;
            examScroll.SetActive(true);
            examScoreScroll.SetActive(false);
            pulicExamScroll.SetActive(false);
                // The old rows are destroyed right away, before the request returns, so a failed
                // request leaves the tab empty.
                examItemList = InitList(examItemList);
                StartCoroutine(WebTools.GetExaminationList((b) =>
                {
                    if (b)
                    {
                        InitExam();
                        // Clearing the current header and setting descending before Sort means the
                        // first sort stays descending instead of toggling.
                        currSortButton = null;
                        isOrder = false;
                        // Default sort on the column named by sortObj, e.g. a header named "3"
                        // sorts by date, newest string first.
                        Sort(sortObj);
                    }
                }));
                break;
            case 1:
                Data.isExaminationScore = false;
                Data.isExaminationPulic = true;
                examScroll.SetActive(false);
                examScoreScroll.SetActive(false);
                pulicExamScroll.SetActive(true);
                InitPublicList();
                StartCoroutine(WebTools.GetExaminationGroupList((b) =>
                {
                    if (b)
                    {
                        InitPublicExam();
                    }
                }));
                break;
            // Only the score flag is set here. isExaminationPulic keeps its previous value.
            case 2:
                Data.isExaminationScore = true;
                examScroll.SetActive(false);
                examScoreScroll.SetActive(true);
                pulicExamScroll.SetActive(false);
                examScoreItemList = InitList(examScoreItemList);
                StartCoroutine(WebTools.GetExaminationScoreList((b) =>
                {
                    if(b)
                    {
                        InitExamScore();
                        currRecordSortButton = null;
                        isRecordOrder = false;
                        SortRecord(sortRecordObj);
                    }
                }));
                break;
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < titButtons.Length; i++)
        {
            // Clears every highlight so that the next OnEnable's onTitButtonClicked passes the
            // already-selected check.
            titButtons[i].GetComponentInChildren<Mask>().showMaskGraphic = false;
        }
    }
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// 普通考试排序按钮点击
    /// </summary>
    /// <param name="pObj"></param>
    public void Sort(GameObject pObj)
    {
        // The header object's name must be the column index 0–5. int.Parse throws if it is not a
        // number.
        int n = int.Parse(pObj.name);
        if (currSortButton != null)
        {
            currSortButton.transform.Find("Image").gameObject.SetActive(false);
            // Only a second click on the same header flips the direction. Moving to another header
            // keeps the current direction.
            if (currSortButton == pObj)
            {
                isOrder = !isOrder;
            }
        }
        currSortButton = pObj;
        // OrderBy builds a new list, so examItemList keeps creation order and every sort starts
        // from it. Items with equal keys stay in creation order.
        var orderList = examItemList;
        if(n==0)
        {
            Debug.Log("id排序");
            if (isOrder)
            {
                // Keys are strings compared as text, so an estimated time of "10" sorts before "9"
                // in ascending order.
                orderList = orderList.OrderBy(a => a.GetPaperData().tpName).ToList();
            }
            else
            {
                orderList = orderList.OrderByDescending(a => a.GetPaperData().tpName).ToList();
            }
        }else if(n==1)
        {
            // Column 1 applies no ordering, so rows go back to creation order.
            Debug.Log("类型排序");
        }
        else if (n == 2)
        {
            Debug.Log("预计时间排序");
            if (isOrder)
            {
                orderList = orderList.OrderBy(a => a.GetPaperData().estimatedTime).ToList();
            }
            else
            {
                orderList = orderList.OrderByDescending(a => a.GetPaperData().estimatedTime).ToList();
            }
        }
        else if (n == 3)
        {
            Debug.Log("发放时间排序");
            if (isOrder)
            {
                orderList = orderList.OrderBy(a => a.GetPaperData().date).ToList();
            }
            else
            {
                orderList = orderList.OrderByDescending(a => a.GetPaperData().date).ToList();
            }
        }
        else if (n == 4)
        {
            Debug.Log("发放人排序");
            if (isOrder)
            {
                orderList = orderList.OrderBy(a => a.GetPaperData().author).ToList();
            }
            else
            {
                orderList = orderList.OrderByDescending(a => a.GetPaperData().author).ToList();
            }
        }
        else if (n == 5)
        {
            Debug.Log("试卷状态排序");
            if (isOrder)
            {
                orderList = orderList.OrderBy(a => a.GetPaperData().status).ToList();
            }
            else
            {
                orderList = orderList.OrderByDescending(a => a.GetPaperData().status).ToList();
            }
        }
        // Reorders the visible rows, then shows the arrow on this header only.
        SetSort(orderList);
        currSortButton.transform.Find("Image").gameObject.SetActive(true);
        if (isOrder)
        {
            currSortButton.transform.Find("Image").GetComponent<Image>().sprite = upImage;
        }
        else
        {
            currSortButton.transform.Find("Image").GetComponent<Image>().sprite = downImage;
        }
    }

    /// <summary>
    /// 成绩单排序按钮点击
    /// </summary>
    /// <param name="pObj"></param>
    public void SortRecord(GameObject pObj)
    {
        // Same logic as Sort, applied to the score tab's rows, its own header and its own
        // direction flag.
        int n = int.Parse(pObj.name);
        if (currRecordSortButton!= null)
        {
            currRecordSortButton.transform.Find("Image").gameObject.SetActive(false);
            if (currRecordSortButton == pObj)
            {
                isRecordOrder = !isRecordOrder;
            }
        }
        currRecordSortButton = pObj;
        var orderList = examScoreItemList ;
        if (n == 0)
        {
            Debug.Log("id排序");
            if (isRecordOrder)
            {
                orderList = orderList.OrderBy(a => a.GetRecordData().tpName).ToList();
            }
            else
            {
                orderList = orderList.OrderByDescending(a => a.GetRecordData().tpName).ToList();
            }
        }
        else if (n == 1)
        {
            Debug.Log("类型排序");
        }
        else if (n == 2)
        {
            Debug.Log("考试时间排序");
            if (isRecordOrder)
            {
                orderList = orderList.OrderBy(a => a.GetRecordData().date).ToList();
            }
            else
            {
                orderList = orderList.OrderByDescending(a => a.GetRecordData().date).ToList();
            }
        }
        else if (n == 3)
        {
            Debug.Log("花费时间排序");
            if (isRecordOrder)
            {
                orderList = orderList.OrderBy(a => a.GetRecordData().spendTime).ToList();
            }
            else
            {
                orderList = orderList.OrderByDescending(a => a.GetRecordData().spendTime).ToList();
            }
        }
        else if (n == 4)
        {
            Debug.Log("成绩");
            if (isRecordOrder)
            {
                // Score is compared with its own type's ordering rather than as the text shown in
                // the label.
                orderList = orderList.OrderBy(a => a.GetRecordData().score).ToList();
            }
            else
            {
                orderList = orderList.OrderByDescending(a => a.GetRecordData().score).ToList();
            }
        }
        else if (n == 5)
        {
            Debug.Log("批改状态");
            if (isRecordOrder)
            {
                orderList = orderList.OrderBy(a => a.GetRecordData().markStatus).ToList();
            }
            else
            {
                orderList = orderList.OrderByDescending(a => a.GetRecordData().markStatus).ToList();
            }
        }
        SetSort(orderList);
        currRecordSortButton.transform.Find("Image").gameObject.SetActive(true);
        if (isRecordOrder)
        {
            currRecordSortButton.transform.Find("Image").GetComponent<Image>().sprite = upImage;
        }
        else
        {
            currRecordSortButton.transform.Find("Image").GetComponent<Image>().sprite = downImage; ;
        }

    }
    /// <summary>
    /// Moves each item to the end of its parent in list order, so the final sibling order matches
    /// the list and the templates stay ahead of them. An empty list does nothing.
    /// </summary>
    private void SetSort(List<ExaminationRecordItem> records)
    {
        if (records.Count > 0)
        {
            for (int i = 0; i < records.Count; i++)
            {
                records[i].transform.SetAsLastSibling();
            }
        }

    }

}
