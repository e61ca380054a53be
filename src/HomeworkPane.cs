/*
 * Lists exam papers sent to the student. InitList(list) hands over the papers; Init then destroys
 * earlier rows, shows a placeholder when there are none, clones one row per paper and sorts them.
 * Clicking a row stores its paper in ExaminationManager and starts the download pane on that paper
 * id. Sort orders rows by the key tied to the pressed button's numeric name and flips direction
 * when the same button is pressed again. It then reorders the hierarchy to match and marks the
 * button with an up or down arrow.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class HomeworkPane : MonoBehaviour
{
    /// <summary>
    /// Hidden template that is cloned for every paper; it stays a sibling of its clones.
    /// </summary>
    public ExaminationRecordItem exercisesExamItem;
    public Sprite upImage;
    public Sprite downImage;
    /// <summary>
    /// true sorts ascending and shows upImage; false sorts descending and shows downImage.
    /// </summary>
    public bool isOrder;
    /// <summary>
    /// The sort button applied by Init; its name must parse as an integer key.
    /// </summary>
    public GameObject sortObj;
    public GameObject noImage;
    /// <summary>
    /// 当前排序按钮
    /// </summary>
    private GameObject currSortButton;
    private List<ExaminationPaperData> examinationList;
    
    //创建列表
    private List<ExaminationRecordItem> examItemList;
    private void Start()
    {
        exercisesExamItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the list last passed to InitList(list). A null list shows the placeholder and skips the
    /// sort, leaving currSortButton and isOrder as they were.
    /// </summary>
    public void Init()
    {
        InitList();
        if (examinationList == null)
        {
            noImage.SetActive(true);
            noImage.GetComponentInChildren<TextMeshProUGUI>().text = "系统还没收到老师发送的试卷";
            return;
        }

        noImage.SetActive(false);
        // An empty list also shows the placeholder, but the sort still runs over zero rows.
        InitExam();
        // Clearing currSortButton before Sort stops it from flipping isOrder, so each Init sorts
        // descending by sortObj's key.
        this.currSortButton = null;
        this.isOrder = false;
        Sort(sortObj);
    }

    public void InitList(List<ExaminationPaperData> pExaminationList)
    {
        this.examinationList = pExaminationList;
    }

    public int GetExaminationListCount()
    {
        if (examinationList == null)
        {
            return 0;
        }

        return examinationList.Count;
    }

    private void InitExam()
    {
        if (examinationList.Count <= 0)
        {
            noImage.SetActive(true);
            noImage.GetComponentInChildren<TextMeshProUGUI>().text = "系统还没收到老师发送的试卷";
        }
        foreach (var item in examinationList)
        {
            //创建试题
            ExaminationRecordItem obj = Instantiate(exercisesExamItem, exercisesExamItem.transform.parent);
            examItemList.Add(obj);
            obj.Init(item);//初始化item数据
            // Texts are taken in hierarchy order, inactive ones included. The row needs at least
            // five of them, in the order name, estimated time, date, author, total score.
            TextMeshProUGUI[] texts = obj.GetComponentsInChildren<TextMeshProUGUI>(true);
            texts[0].text = item.tpName;
            texts[1].text = item.estimatedTime;
            texts[2].text = item.date;
            texts[3].text = item.author;
            texts[4].text = item.totalScore.ToString();

            // The lambda captures this row's paper. Record data is cleared before the download
            // pane loads the paper by its paperID.
            obj.GetComponent<Button>().onClick.AddListener(() =>
            {
                ExaminationManager.Get.examinationPaperData = item;
                ExaminationManager.Get.examinationRecordData = null;
                var transform = GameObject.Find("Canvas").transform.Find("DownLoadImage");
                var loadImagePane = transform.GetComponent<Exam_DownLoadAssetsCtrl>();
                loadImagePane.InitSlider();
                loadImagePane.gameObject.SetActive(true);
                loadImagePane.LoadExamInationPaper(item.paperID, false, null, null);
            });
            obj.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// 排序按钮按下
    /// </summary>
    /// <param name="pObj"></param>
    public void Sort(GameObject pObj)
    {
        // Button names 0 to 5 pick the key; a non-numeric name makes int.Parse throw.
        int num = int.Parse(pObj.name);
        if (currSortButton != null)
        {
            currSortButton.transform.Find("Image").gameObject.SetActive(false);
            // Pressing the current button again flips the direction; pressing a different button
            // keeps it. After Init with sortObj, pressing sortObj gives ascending, and pressing it
            // again gives descending.
            if (currSortButton == pObj)
            {
                this.isOrder = !this.isOrder;
            }
        }

        this.currSortButton = pObj;

        //根据单签点击的索引对试卷进行排序
        if (num == 0)//按试卷名称排序
        {
            Debug.Log("id排序");
            if (this.isOrder)
            {
                examItemList = examItemList.OrderBy(a => a.GetPaperData().tpName).ToList();
            }
            else
            {
                examItemList = examItemList.OrderByDescending(a => a.GetPaperData().tpName).ToList();
            }
        }
        else if (num == 1)//按试卷类型排序
        {
            // Key 1 only logs, so the rows keep their order but are still laid out again below.
            Debug.Log("类型排序");
        }
        else if (num == 2)//按预计时间排序
        {
            Debug.Log("预计时间排序");
            if (this.isOrder)
            {
                examItemList = examItemList.OrderBy(a => a.GetPaperData().estimatedTime).ToList();
            }
            else
            {
                examItemList = examItemList.OrderByDescending(a => a.GetPaperData().estimatedTime).ToList();
            }
        }
        else if (num == 3)//按发送时间排序
        {
            Debug.Log("发放时间排序");
            if (this.isOrder)
            {
                examItemList = examItemList.OrderBy(a => a.GetPaperData().date).ToList();
            }
            else
            {
                examItemList = examItemList.OrderByDescending(a => a.GetPaperData().date).ToList();
            }
        }
        else if (num == 4)//按发送人排序
        {
            Debug.Log("发放人排序");
            if (this.isOrder)
            {
                examItemList = examItemList.OrderBy(a => a.GetPaperData().author).ToList();
            }
            else
            {
                examItemList = examItemList.OrderByDescending(a => a.GetPaperData().author).ToList();
            }
        }
        else if (num == 5)//按试卷总分排序
        {
            Debug.Log("试卷得分排序");
            if (this.isOrder)
            {
                examItemList = examItemList.OrderBy(a => a.GetPaperData().totalScore).ToList();
            }
            else
            {
                examItemList = examItemList.OrderByDescending(a => a.GetPaperData().totalScore).ToList();
            }
        }

        // Moving the rows in list order makes the display order match the sorted list.
        SetSort(examItemList);

        // The arrow is a child named Image on the button; the previous button's arrow was hidden
        // above.
        currSortButton.transform.Find("Image").gameObject.SetActive(true);
        if (this.isOrder)
        {
            currSortButton.transform.Find("Image").GetComponent<Image>().sprite = this.upImage;
        }
        else
        {
            currSortButton.transform.Find("Image").GetComponent<Image>().sprite = this.downImage;
        }
    }

    private void SetSort(List<ExaminationRecordItem> records)
    {
        if (records.Count > 0)
        {
            for (int i = 0; i < records.Count; i++)
            {
                // Each row is moved to the end in turn. After the loop the siblings follow the
                // list order, with the template left before them.
                records[i].transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// 回收
    /// </summary>
    private void InitList()
    {
        // The list is created on first use. Every clone from the last Init is destroyed and the
        // list cleared, so rows are rebuilt from scratch.
        if (examItemList == null)
        {
            examItemList = new List<ExaminationRecordItem>();
        }
        for (int i = 0; i < examItemList.Count; i++)
        {
            Destroy(examItemList[i].gameObject);
        }
        examItemList.Clear();
    }

    private void OnDisable()
    {
        // Stops any coroutines started on this component when the pane is disabled.
        StopAllCoroutines();
    }
}
