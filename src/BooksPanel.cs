/*
 * Shows the books of the current grade type, grouped by book name, and lets the user download,
 * update or delete each book's .ab file under Data.filePath. InitBook reads the book list and
 * groups it into bookDic. InitVersion builds one selectable row per name. Init runs the
 * InitBookGrasp coroutine, which recreates one BookItem per book and wires its buttons according
 * to the current mode. The shared fields bookVersion and bookType carry the row selection and the
 * mode between the click handlers and each rebuild. The download and delete buttons enter a
 * selection mode, and onYesButtonClicked submits the books of the ticked rows.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine.Events;
using System.Collections;
using DG.Tweening;

public class BooksPanel : MonoBehaviour
{
    public Transform content;           //存储BookItem的唯一父物体
    public BookItem bookItem;           //一个BookItem实例，用于实例化课本对象
    public List<int> gradeList;         //存储所有年级
    public List<BookItem> gameObjects;  //存储所有BookItem
    public GameObject gradeTypeObj;
    public GameObject button;
    public List<BookObj> bookObjs;

    public DownloadImage downloadImage;
    public GameObject downButton;
    public GameObject deletlButton;
    public GameObject yesButton;
    public GameObject noButton;
    /// <summary>
    /// NULL means normal browsing, and DOWN and DELETE are the selection modes. The mode decides
    /// which buttons InitBookGrasp wires on each item, which files onYesButtonClicked collects, and
    /// how ChangeToggle tints the row toggles.
    /// </summary>
    private BookType bookType;

    private List<string> bookList;                      //存储所有课本
    /// <summary>
    /// Keyed by book name, each list holds the distinct versions found under that name. The same
    /// keys, in the same order, become the rows that InitVersion builds.
    /// </summary>
    private Dictionary<string, List<string>> bookDic;   //存储所有课本版本
    private Dictionary<string, bool> bookisNewDic;      //存储课本是否是新更新

    public GameObject versionObj;
    /// <summary>
    /// Holds the selected row's book name, which is a bookDic key and not a version string. An
    /// empty or null value means no filter.
    /// </summary>
    private string bookVersion;                 //存储课程版本
    private List<GameObject> versionObjs;
    private GameObject onVersionObj;            //存储当前激活的课程版本对象

    public GameObject[] GradeTypeButtons;

    //bookItem实现逻辑写在BookItem脚本中，BooksPanel作为一个课本界面的管理对象

    private Coroutine coroutine;    //用于管理课本滚动界面加载协程对象
    /// <summary>
    /// Dotween reads indexes 0 to 7, so this array needs at least eight entries. Entries 0 and 1
    /// slide sideways and the rest scale up from zero.
    /// </summary>
    public Transform[] dotweenList;     //动画列表
    protected Sequence seq;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    //初始化onEnable方法，通过读取数据来动态生成书本
    public void OnEnable()
    {
        CircleMamager.Get.ChangeCircle(CircleType.BOOK);
        // The selection and the mode are cleared before InitBook because InitVersion and
        // InitBookGrasp read them. Each re-enable therefore starts in normal mode with no row
        // selected.
        bookVersion = "";
        bookType = BookType.NULL;
        InitGradeTypeButtons();
        InitBook();
        ButtonChange(true);
        InitDotween();
        Dotween();
    }

    /// <summary>
    /// Tints every grade type highlight purple when Data.isCyclopedia is set and green otherwise,
    /// and hides them all. It then shows only the highlight of the current grade type, and the
    /// header label and colour follow the same flag.
    /// </summary>
    private void InitGradeTypeButtons()
    {
        for (int i = 0; i < GradeTypeButtons.Length; i++)
        {
            var image = GradeTypeButtons[i].GetComponentInChildren<Image>();
            image.enabled = false;

            if (Data.isCyclopedia)
            {
                image.color = new Color(159.0f / 255.0f, 81.0f / 255.0f, 236.0f / 255.0f, 1.0f);
            }
            else
            {
                image.color = new Color(18.0f / 255.0f, 206.0f / 255.0f, 55.0f / 255.0f, 1.0f);
            }
        }

        if (Data.isCyclopedia)
        {
            gradeTypeObj.GetComponentInChildren<TextMeshProUGUI>().text = "Encyclopedia";
            gradeTypeObj.GetComponentInChildren<Image>().color = new Color(159.0f / 255.0f, 81.0f / 255.0f, 236.0f / 255.0f, 1.0f);
        }
        else
        {
            gradeTypeObj.GetComponentInChildren<TextMeshProUGUI>().text = "Book";
            gradeTypeObj.GetComponentInChildren<Image>().color = new Color(18.0f / 255.0f, 206.0f / 255.0f, 55.0f / 255.0f, 1.0f);
        }
        // The grade type cast to int is used as an index, so each grade type value needs a button
        // at that position in GradeTypeButtons.
        GradeTypeButtons[(int)Data.gradeType].GetComponentInChildren<Image>().enabled = true;
    }

    /// <summary>
    /// Rebuilds bookDic, bookisNewDic and bookList from the current grade type's books, then
    /// rebuilds the rows and starts the item coroutine. Data.gradeType must already hold the wanted
    /// value when this runs.
    /// </summary>
    private void InitBook()
    {
        bookObjs = Data.GetShelfBookObjs(((int)Data.gradeType).ToString());
        bookDic = new Dictionary<string, List<string>>();
        bookisNewDic = new Dictionary<string, bool>();
        bookList = new List<string>();

        foreach (var bookObj in bookObjs)
        {
            try
            {
                // The time text is split on '-' into three integers, such as "2020-5-1" giving
                // 2020, 5 and 1. A Tools.GetDays result from 0 to 30 inclusive marks the book as
                // new. A missing part or a non-number throws, is logged, and leaves isNew
                // unchanged, so one bad date does not stop the loop.
                if (!string.IsNullOrEmpty(bookObj.time))
                {
                    var tTime = bookObj.time.Split('-');
                    var days = Tools.GetDays(int.Parse(tTime[0]), int.Parse(tTime[1]), int.Parse(tTime[2]));

                    if (days >= 0 && days <= 30)
                    {
                        bookObj.isNew = true;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }

            // The first book seen under a name creates its entry in all three collections, so
            // bookList keeps names in first-seen order without duplicates. Later books under that
            // name only add their version if it is not already listed.
            if (bookDic.Keys.Contains(bookObj.name))
            {
                if (!bookDic[bookObj.name].Contains(bookObj.version))
                {
                    bookDic[bookObj.name].Add(bookObj.version);
                }

                // Once any book under a name is new, the name stays flagged. A later book that is
                // not new never clears the flag.
                if (bookObj.isNew)
                {
                    bookisNewDic[bookObj.name] = bookObj.isNew;
                }
            }
            else
            {
                bookDic.Add(bookObj.name, new List<string>() { bookObj.version });
                bookisNewDic.Add(bookObj.name, bookObj.isNew);
                bookList.Add(bookObj.name);
            }
        }
        // Init only starts a coroutine, so the book items are still being created over later
        // frames when Data.currentUnit is reset to 0.
        InitVersion();
        Init();
        Data.currentUnit = 0;
    }

    /// <summary>
    /// 初始化版本选项界面
    /// </summary>
    private void InitVersion()
    {
        // Rows from an earlier call are destroyed first, so repeated calls from OnEnable or a
        // grade type change never stack duplicate rows.
        if (versionObjs == null)
        {
            versionObjs = new List<GameObject>();
        }
        for (int i = 0; i < versionObjs.Count; i++)
        {
            Destroy(versionObjs[i].gameObject);
        }
        versionObjs.Clear();

        foreach (var tBook in bookDic.Keys)
        {
            // Each row is a clone placed beside the hidden template row. The row's name and label
            // are the book name, and its NewUpdateImage shows when bookisNewDic flags that name.
            GameObject obj = Instantiate(versionObj, versionObj.transform.parent);
            obj.name = tBook;
            versionObjs.Add(obj);
            obj.SetActive(true);
            obj.GetComponentInChildren<TextMeshProUGUI>().text = tBook;

            if (bookisNewDic[tBook])
            {
                obj.transform.Find("NewUpdateImage").gameObject.SetActive(true);
            }

            // Clicking an unselected row selects it and gives it the highlighted look, after
            // dimming the previous row to grey. Clicking the selected row again clears the filter.
            // Either way Init rebuilds the items for the new filter.
            obj.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                if (bookVersion != tBook)
                {
                    bookVersion = tBook;
                    if (onVersionObj)
                    {
                        onVersionObj.GetComponentInChildren<Image>().enabled = false;
                        onVersionObj.GetComponentInChildren<TextMeshProUGUI>().color = new Color(51.0f / 255.0f, 51.0f / 255.0f, 51.0f / 255.0f);
                    }
                    // The row is found by tBook's position in bookList, which relies on bookList
                    // and versionObjs sharing one order.
                    onVersionObj = versionObjs[bookList.IndexOf(tBook)];
                    onVersionObj.GetComponentInChildren<Image>().enabled = true;
                    onVersionObj.GetComponentInChildren<TextMeshProUGUI>().color = new Color(18.0f / 255.0f, 206.0f / 255.0f, 55.0f / 255.0f);
                }
                else
                {
                    bookVersion = "";
                    var tObj = versionObjs[bookList.IndexOf(tBook)];
                    tObj.GetComponentInChildren<Image>().enabled = false;
                    tObj.GetComponentInChildren<TextMeshProUGUI>().color = new Color(51.0f / 255.0f, 51.0f / 255.0f, 51.0f / 255.0f);
                    onVersionObj = null;
                }
                Init();
            });
        }
        // Rows built while a download or delete mode is active show their toggles at once, and
        // rows built in normal mode hide them.
        if (bookType != BookType.NULL)
        {
            ChangeToggle(true);
        }
        else
        {
            ChangeToggle(false);
        }
    }

    private void Init()
    {
        // Any previous build is stopped first, so two coroutines never add items to gameObjects at
        // the same time.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(InitBookGrasp());
    }

    /// <summary>
    /// 逐一加载生成课本
    /// </summary>
    /// <returns></returns>
    public IEnumerator InitBookGrasp()
    {
        // Destroys every item from the last build, then creates one item per book that passes the
        // row filter, pausing 0.02 s after each. For example, 40 books take at least 0.8 s to
        // appear.
        if (gameObjects == null)
        {
            gameObjects = new List<BookItem>();
        }

        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i].gameObject);
        }
        gameObjects.Clear();

        foreach (var tBookObj in bookObjs)
        {
            int tGrade = int.Parse(tBookObj.grades);
            // With a row selected, a book is kept when its version appears in that row's version
            // list. The book's own name is not compared, so a book from another name that shares a
            // version also stays.
            if (bookVersion != "" && bookVersion != null)
            {
                if (!bookDic[bookVersion].Contains(tBookObj.version))
                {
                    continue;
                }
            }

            var item = Instantiate(bookItem, content);
            gameObjects.Add(item);
            // For courseid "C1", version "A" and grade 3, the text "C1_A_3" goes through
            // Tools.ToLower. The result names both the item and its .ab file, and the later steps
            // look the item up by that name.
            var bookName = Tools.ToLower(Data.courseObj.courseid + "_" + tBookObj.version + "_" + tGrade);

            //初始化Button组件事件
            item.gameObject.name = bookName;
            item.nameText.text = Tools.GetBookName(tBookObj.version, tGrade, true);
            item.bookImage.sprite = Tools.GetBookSprite(tBookObj.version, tGrade.ToString());
            item.grade = tGrade;
            item.version = tBookObj.version;
            // IsBasicBook receives the grade type, version and grade, and a true result shows the
            // item's newImage.
            item.isBasicBook = Data.IsBasicBook((int)Data.gradeType, tBookObj.version, tGrade);
            if (tBookObj.isNew)
            {
                item.newUpdateImage.SetActive(true);
            }
            FileInfo file = new FileInfo(Data.filePath + "/" + bookName + ".ab");
            Debug.Log(file.Name);

            if (item.isBasicBook)
            {
                item.newImage.SetActive(true);
            }

            // If the file is missing, the item is shaded, and in DOWN mode it gets a download
            // button. If the file is present in normal mode, the shade is removed and an update
            // button appears when the local and server version records differ. If the file is
            // present in any other mode, the item stays shaded, and DELETE mode adds a delete
            // button.
            if (!file.Exists)
            {
                item.shadeImage.gameObject.SetActive(true);
                switch (bookType)
                {
                    case BookType.DOWN:
                        item.downButton.onClick.AddListener(delegate ()
                        {
                            downloadImage.DownAb(Tools.ToLower(bookName));
                        });
                        item.ShowButton(item.downButton);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (bookType == BookType.NULL)
                {
                    item.shadeImage.gameObject.SetActive(false);
                    //进行简单的文件比对
                    if (Data.FindVersion(bookName).version != Data.serverVersionData.Findversion(bookName).version)
                    {
                        item.updateButton.onClick.AddListener(delegate ()
                        {
                            downloadImage.DownAb(Tools.ToLower(bookName));
                        });
                        item.ShowButton(item.updateButton);
                    }
                    else
                    {
                        item.updateButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    item.shadeImage.gameObject.SetActive(true);
                }

                if (bookType == BookType.DELETE)
                {
                    item.deleteButton.onClick.AddListener(delegate ()
                    {
                        // Once DeleteAb finishes, the callback calls ShowButton with no argument
                        // on the same item.
                        StartCoroutine(downloadImage.DeleteAb(Tools.ToLower(bookName), delegate () {
                            item.ShowButton(); }));
                    });
                    item.ShowButton(item.deleteButton);
                }
            }

            item.gameObject.SetActive(true);
            // Each item is activated before the pause, so books appear one by one in the scroll
            // view.
            yield return new WaitForSeconds(0.02f);
        }


        //给已下载的课本初始化学习进度
        foreach (var tBookItem in gameObjects)
        {
            // A second pass runs only after every item exists. It calls InitBookPlan only where
            // the .ab file is present, again 0.02 s apart.
            var file = new FileInfo(Data.filePath + "/" + tBookItem.gameObject.name + ".ab");
            //防止因为课本不存在而报错
            if (file.Exists)
            {
                tBookItem.InitBookPlan();
                yield return new WaitForSeconds(0.02f);
            }
        }
    }

    public void onButtonClick()
    {
        // Director.unitType is set to -1 before the Unit page opens.
        Director.unitType = -1;
        PageManager.Get.ChangePage(Constants.AppPage.Unit, false, false);
    }

    /// <summary>
    /// 调整按钮显示状态
    /// </summary>
    /// <param name="ison">当前为正常模式</param>
    private void ButtonChange(bool ison)
    {
        // True shows the download and delete buttons and hides yes and no, and false does the
        // reverse for selection mode.
        downButton.SetActive(ison);
        deletlButton.SetActive(ison);
        yesButton.SetActive(!ison);
        noButton.SetActive(!ison);
    }

    /// <summary>
    /// 直接退出界面
    /// </summary>
    public void onOKButtonCilcked()
    {
        // The download overlay is hidden, then whichever of this panel or the course panel is
        // active is switched off and on again. That reruns its OnEnable and rebuilds everything
        // from the files now on disk.
        downloadImage.gameObject.SetActive(false);
        if (this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
            this.gameObject.SetActive(true);
        }
        else if (PageManager.Get.coursePanel.activeSelf)
        {
            PageManager.Get.coursePanel.SetActive(false);
            PageManager.Get.coursePanel.SetActive(true);
        }
    }

    //下载按钮
    public void onDownButtonClicked()
    {
        // The mode is set before Init and ChangeToggle because both read bookType to decide item
        // buttons and toggle colours. The confirm button is relabelled "下载" and tinted green.
        bookType = BookType.DOWN;
        yesButton.GetComponentInChildren<TextMeshProUGUI>(true).text = "下载";
        yesButton.GetComponent<Image>().color = new Color(18.0f / 255.0f, 206.0f / 255.0f, 55.0f / 255.0f);
        ButtonChange(false);
        Init();
        ChangeToggle(true);
    }

    //删除按钮
    public void onDeleteButtonClicked()
    {
        // Same flow as downloading, but the confirm button is labelled "删除" and tinted orange-red
        // before entering DELETE mode.
        yesButton.GetComponentInChildren<TextMeshProUGUI>(true).text = "删除";
        yesButton.GetComponent<Image>().color = new Color(255.0f / 255.0f, 84.0f / 255.0f, 30.0f / 255.0f);
        bookType = BookType.DELETE;
        ButtonChange(false);
        Init();
        ChangeToggle(true);
    }

    public void onYesButtonClicked()
    {
        // Looks at every row whose Toggle is ticked and gathers the file names of the books whose
        // version is in that row's version list. DOWN mode keeps only files not yet on disk, and
        // DELETE mode keeps only files already on disk. UPDATE mode and other modes collect
        // nothing.
        var tNameList = new List<string>();
        foreach (var tVersionObj in versionObjs)
        {
            if (tVersionObj.transform.Find("Toggle").GetComponent<Toggle>().isOn)
            {
                foreach (var bookObj in bookObjs)
                {
                    int tGrade = int.Parse(bookObj.grades);
                    if (bookDic[tVersionObj.name].Contains(bookObj.version))
                    {
                        var tBookName = Tools.ToLower(Data.courseObj.courseid + "_" + bookObj.version + "_" + tGrade);
                        switch (bookType)
                        {
                            case BookType.UPDATE:
                                break;

                            case BookType.DOWN:
                                {
                                    var file = new FileInfo(Data.filePath + "/" + tBookName + ".ab");
                                    if (file.Exists)
                                    {
                                        break;
                                    }
                                    tNameList.Add(tBookName);
                                }

                                break;

                            case BookType.DELETE:
                                var file2 = new FileInfo(Data.filePath + "/" + tBookName + ".ab");
                                if (file2.Exists)
                                {
                                    tNameList.Add(tBookName);
                                }
                                break;

                            default:
                                break;
                        };
                    }
                }
            }
        }
        // An empty list opens a one-button dialog asking the user to pick books first, and the
        // mode is kept so the user can tick rows and try again.
        if (tNameList.Count <= 0)
        {
            if (bookType == BookType.DELETE)
            {
                CoreEngine.Get.ConfirmDialog("请先选择需要删除的课本", delegate ()
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, delegate ()
                {
                },false);
            }
            else if (bookType == BookType.DOWN)
            {
                CoreEngine.Get.ConfirmDialog("请先选择需要下载的课本", delegate ()
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, delegate ()
                {
                },false);
            }
        }
        else
        {
            // The overlay is shown before the batch starts. Deletion runs as a coroutine, while
            // downloading is a plain call.
            downloadImage.gameObject.SetActive(true);
            if (bookType == BookType.DELETE)
            {
                StartCoroutine(downloadImage.DeleteAb(tNameList));
            }
            else if (bookType == BookType.DOWN)
            {
                downloadImage.DownAb(tNameList);
            }
            // The mode returns to NULL once a batch is submitted.
            bookType = BookType.NULL;
        }
    }

    public void onnoButtonClicked()
    {
        // Cancelling leaves selection mode, restores the normal buttons, rebuilds the items
        // without mode buttons and hides the row toggles.
        bookType = BookType.NULL;
        ButtonChange(true);
        Init();
        ChangeToggle(false);
    }

    /// <summary>
    /// Shows or hides the Toggle child of every row. When shown, each toggle starts unticked, and
    /// its images are tinted orange-red in DELETE mode and green otherwise.
    /// </summary>
    private void ChangeToggle(bool isActive)
    {
        foreach (var versionObj in versionObjs)
        {
            var obj = versionObj.transform.Find("Toggle").gameObject;
            obj.SetActive(isActive);
            if (isActive)
            {
                obj.GetComponent<Toggle>().isOn = false;
            }
            foreach (var tImage in obj.GetComponentsInChildren<Image>())
            {
                if (bookType == BookType.DELETE)
                {
                    tImage.color = new Color(255.0f / 255.0f, 84.0f / 255.0f, 30.0f / 255.0f);
                }
                else
                {
                    tImage.color = new Color(18.0f / 255.0f, 206.0f / 255.0f, 55.0f / 255.0f);
                }
            }
        }
    }

    public void onGradeTypeButtonClicked(int num)
    {
        // Clicking the grade type already shown does nothing. Otherwise the row selection is
        // cleared before InitBook, so a book name from the old grade type never filters the new
        // list.
        if (num == (int)Data.gradeType)
        {
            return;
        }
        GradeTypeButtons[(int)Data.gradeType].GetComponentInChildren<Image>().enabled = false;
        onVersionObj = null;
        bookVersion = "";
        Data.gradeType = (Constants.GradeType)num;
        InitBook();
        GradeTypeButtons[(int)Data.gradeType].GetComponentInChildren<Image>().enabled = true;
    }

    /// <summary>
    /// Every tween here has duration 0, so the elements jump at once to their start state. Element
    /// 0 moves off the left edge by half the screen width minus its own width, element 1 moves to x
    /// = 1600, and the rest shrink to scale 0.
    /// </summary>
    private void InitDotween()
    {
        for (int i = 0; i < dotweenList.Length; i++)
        {
            if (i == 0)
            {
                dotweenList[i].DOLocalMoveX(-(Screen.width / 2 - dotweenList[i].GetComponent<RectTransform>().sizeDelta.x), 0);
            }
            else if (i == 1)
            {
                dotweenList[i].DOLocalMoveX(1600, 0);
            }
            else
            {
                dotweenList[i].DOScale(0, 0);
            }
        }
    }

    private void Dotween()
    {
        // After a 0.2 s delay, elements 2, 3, 4 and 7 grow together, then 5 and 6, then element 0
        // slides to x = -676.5, then element 1 to x = 183.7. Each step lasts 0.8 s, so the full
        // sequence takes 3.4 s.
        seq = DOTween.Sequence();
        seq.AppendInterval(0.2f);
        seq.Append(dotweenList[2].DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.8f));
        seq.Join(dotweenList[3].DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.8f));
        seq.Join(dotweenList[4].DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.8f));
        seq.Join(dotweenList[7].DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.8f));

        seq.Append(dotweenList[5].DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.8f));
        seq.Join(dotweenList[6].DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.8f));
        seq.Append(dotweenList[0].DOLocalMoveX(-676.5f, 0.8f, true));
        seq.Append(dotweenList[1].DOLocalMoveX(183.7f, 0.8f, true));
        seq.Play();
    }

    public void OnBookshelfButtonClicked()
    {
        PageManager.Get.ChangePage(Constants.AppPage.Bookshelf, false, false);
    }
}
