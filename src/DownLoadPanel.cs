/*
 * Lists the books of the selected grade category as items, each with a download button or, when
 * its lowercased .ab bundle already exists under Data.filePath, a delete button, and lets the user
 * narrow the list by book name. onButtonClicked highlights a tab, stores the grade type in Data,
 * clears the name filter, then calls Init, which reloads bookDic and booklist through InitBook and
 * rebuilds the items, and InitVersion, which rebuilds the name buttons from that bookDic. A
 * download runs as a WWW coroutine whose progress Update copies to the overlay, and isDownload
 * allows one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class DownloadPanel : MonoBehaviour
{
    /// <summary>
    /// 0小学 1初中 2高中 3精选课包 4同步课包
    /// </summary>
    public Button[] buttons;

    /// <summary>
    /// Template cloned into content by Init; it must have children named "Button" (with an Image),
    /// "DeleteButton" and "DownloadButton", plus a TextMeshProUGUI somewhere below it.
    /// </summary>
    public GameObject bookItem;
    public Transform content;
    public GameObject downImage;
    public UnityEngine.UI.Image image;
    /// <summary>
    /// Hidden while a download runs and shown again when it completes.
    /// </summary>
    public GameObject button;
    public UnityEngine.UI.Text text;
    private List<int> gradeList;
    /// <summary>
    /// Items created by the last Init, destroyed at the start of the next one.
    /// </summary>
    private List<GameObject> gameObjects;
    private bool isDownload;
    private WWW downloadOperation;
    public List<BookObj> bookObjs;
    private List<string> booklist;
    /// <summary>
    /// Maps each book name to its distinct versions; booklist keeps the names in first-seen order.
    /// </summary>
    private Dictionary<string, List<string>> bookDic;
    public GameObject versionObj;
    /// <summary>
    /// Selected book name used as a filter; null or empty shows every book.
    /// </summary>
    private string bookVersion;
    private List<GameObject> versionObjs;
    /// <summary>
    /// Name button currently highlighted, or null when no filter is active.
    /// </summary>
    private GameObject onVersionObj;
    
    private void OnEnable()
    {
        downImage.SetActive(false);
        // A grade type with no case of its own falls back to the first tab.
        switch (Data.gradeType)
        {
            case Constants.GradeType.Primary:
                onButtonClicked(0);
                break;
            case Constants.GradeType.JuniorHigh:
                onButtonClicked(1);
                break;
            case Constants.GradeType.SeniorHigh:
                onButtonClicked(2);
                break;
            case Constants.GradeType.Choiceness:
                onButtonClicked(3);
                break;
            case Constants.GradeType.Course:
                onButtonClicked(4);
                break;
            default:
                onButtonClicked(0);
                break;
        }
    }

    private void Update()
    {
        // Only the WWW path feeds this; for example progress 0.456 gives fillAmount 0.456 and text
        // "45%" because the cast truncates.
        if (downloadOperation != null)
        {
            if (!downloadOperation.isDone)
            {
                image.fillAmount = downloadOperation.progress;
                text.text = (int) (downloadOperation.progress * 100) + "%";
            }
        }
    }

    /// <summary>
    /// 初始化书籍信息
    /// </summary>
    private void InitBook()
    {
        // The grade type's numeric value is passed as text. Example: books (A,v1), (A,v2), (A,v1),
        // (B,v1) give bookDic A:[v1,v2], B:[v1] and booklist [A,B], since duplicate versions are
        // skipped.
        bookObjs = Data.GetBookObjs(((int) Data.gradeType).ToString());
        bookDic = new Dictionary<string, List<string>>();
        booklist = new List<string>();
        foreach (var tBookObj in bookObjs)
        {
            if (bookDic.Keys.Contains(tBookObj.name))
            {
                if (!bookDic[tBookObj.name].Contains(tBookObj.version))
                {
                    bookDic[tBookObj.name].Add(tBookObj.version);
                }
            }
            else
            {
                bookDic.Add(tBookObj.name, new List<string> {tBookObj.version});
                booklist.Add(tBookObj.name);
            }
        }
    }

    /// <summary>
    /// 每次点击按钮初始化
    /// </summary>
    private void Init()
    {
        // Destroy takes effect at the end of the frame, so old items are cleared from the list now
        // and new ones are added after them.
        if (gameObjects == null)
        {
            gameObjects = new List<GameObject>();
        }

        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i].gameObject);
        }

        gameObjects.Clear();
        InitBook();
        foreach (var tBookObj in bookObjs)
        {
            // int.Parse throws a FormatException when grades is not integer text, which stops the
            // rebuild at that book.
            var tGrade = int.Parse(tBookObj.grades);
            // bookVersion holds a book name, so a book is shown only when its version appears
            // among that name's versions; with filter A:[v1,v2], a (B,v1) book is still shown.
            if (bookVersion != "" && bookVersion != null && !bookDic[bookVersion].Contains(tBookObj.version))
            {
                continue;
            }

            var tObj = Instantiate(bookItem, content);
            gameObjects.Add(tObj);
            tObj.GetComponentInChildren<TextMeshProUGUI>().text =
                Tools.GetBookName(tBookObj.version, tGrade);
            // The existence check uses the lowercased name, as delete and download do.
            var fileInfo = new FileInfo(Data.filePath + "/" + Tools.ToLower(Data.courseObj.courseid + "_" + tBookObj.version + "_" +
                                        tGrade) + ".ab");

            // The item's name doubles as the bundle key: lowercased it gives the file name, and
            // unchanged it is compared with AssetbundleManager.BookName.
            tObj.name = Data.courseObj.courseid + "_" + tBookObj.version + "_" + tGrade;

            tObj.transform.Find("Button").GetComponent<Image>().sprite = Tools.GetBookSprite(tBookObj.version,
                tGrade.ToString());

            UnityEngine.Debug.Log(Data.filePath + "/" + Data.courseObj.courseid + "_" + tBookObj.version + "_" +
                             tGrade + ".ab");
            if (fileInfo.Exists)
            {
                var deleteButton = tObj.transform.Find("DeleteButton").gameObject;
                deleteButton.SetActive(true);
                deleteButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The path is rebuilt from tObj.name at click time; after deleting, Init
                    // rebuilds so the item returns with a download button and is moved to the end.
                    var t_fileInfo = new FileInfo(Data.filePath + "/" + Tools.ToLower(tObj.name) + ".ab");
                    if (t_fileInfo.Exists)
                    {
                        t_fileInfo.Delete();
                    }

                    Init();
                });
            }
            else
            {
                // A grey tint marks a book that is not on disk yet.
                tObj.transform.Find("Button").GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f);
                var downButton = tObj.transform.Find("DownloadButton").gameObject;
                downButton.SetActive(true);
                downButton.SetActive(true);
                downButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Every download button shares this flag, so clicks during a download are
                    // ignored.
                    if (isDownload) return;
                    isDownload = true;
                    text.text = "0%";
                    image.fillAmount = 0;
                    downImage.SetActive(true);
                    button.SetActive(false);
                    StartCoroutine(DownLoadAssetsWithDependencies2Local(
                        Constants.DownloadURL, Tools.ToLower(tObj.name) + ".ab",
                        Data.filePath,
                        delegate
                        {
                            text.text = "100%";
                            image.fillAmount = 1;
                            // The local version record for this bundle takes the server's version
                            // and is saved, so both match after a successful download.
                            Data.FindVersion(Tools.ToLower(tObj.name)).version = Data
                                .serverVersionData.Findversion(Tools.ToLower(tObj.name)).version;
                            Data.SaveVersionData();
                            isDownload = false;
                            button.SetActive(true);

                            //如果当前正在下载的是这本书则清空变量
                            if (AssetbundleManager.BookName != null && AssetbundleManager.BookName != "" &&
                                AssetbundleManager.BookName.Equals(tObj.name))
                            {
                                AssetbundleManager.BookName = "";
                            }
                        }
                    ));
                });
            }

            tObj.SetActive(true);
        }

        // Moving each missing book to the end keeps relative order: items A (missing), B
        // (present), C (missing) end up as B, A, C.
        for (int i = 0; i < gameObjects.Count; i++)
        {
            var fileInfo = new FileInfo(Data.filePath + "/" + Tools.ToLower(gameObjects[i].name) + ".ab");

            UnityEngine.Debug.Log(Data.filePath + "/" + gameObjects[i].name + ".ab");
            if (!fileInfo.Exists)
            {
                //未下载的排在后面
                gameObjects[i].transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// 初始化版本
    /// </summary>
    private void InitVersion()
    {
        // Rebuilds one toggle button per book name, cloned next to the versionObj template.
        if (versionObjs == null)
        {
            versionObjs = new List<GameObject>();
        }

        for (int i = 0; i < versionObjs.Count; i++)
        {
            Destroy(versionObjs[i].gameObject);
        }

        versionObjs.Clear();
        foreach (string tBook in bookDic.Keys)
        {
            var tVersionObj = Instantiate(versionObj, versionObj.transform.parent);
            versionObjs.Add(tVersionObj);
            tVersionObj.SetActive(true);
            tVersionObj.GetComponentInChildren<TextMeshProUGUI>().text = tBook;
            tVersionObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                //点击版本
                if (bookVersion != tBook)
                {
                    // Selecting a new name un-highlights the previous button and highlights this
                    // one, found by the name's index in booklist.
                    bookVersion = tBook;
                    if (onVersionObj)
                    {
                        onVersionObj.GetComponent<Image>().color = Color.white;
                    }

                    onVersionObj = versionObjs[booklist.IndexOf(tBook)];
                    onVersionObj.GetComponent<Image>().color = new Color(248 / 255f, 205 / 255f, 74 / 255f);
                }
                else
                {
                    // Clicking the selected name again clears the filter.
                    bookVersion = "";
                    versionObjs[booklist.IndexOf(tBook)].GetComponent<Image>().color = Color.white;
                    onVersionObj = null;
                }

                // Init rebuilds the book items with the new filter applied.
                Init();
            });
        }
    }

    /// <summary>
    /// 点击全部小学初中按钮
    /// </summary>
    /// <param name="num"></param>
    public void onButtonClicked(int num)
    {
        // The selected tab gets the highlight fill with white text; every other tab gets white
        // fill with black text.
        for (int i = 0; i < buttons.Length; i++)
        {
            if (i == num)
            {
                buttons[i].GetComponent<Image>().color = new Color(248 / 255f, 205 / 255f, 74 / 255f);
                buttons[i].GetComponentInChildren<TextMeshProUGUI>().color = new Color(255 / 255f, 255 / 255f,
                    255 / 255f);
            }
            else
            {
                buttons[i].GetComponent<Image>().color = new Color(255 / 255f, 255 / 255f, 255 / 255f);
                buttons[i].GetComponentInChildren<TextMeshProUGUI>().color = new Color(0 / 255f, 0 / 255f,
                    0 / 255f);
            }
        }

        // Cleared before Init because Init indexes bookDic by it, and a name from the previous
        // grade may not be a key in the new one; the old highlighted button is destroyed by
        // InitVersion.
        bookVersion = "";
        onVersionObj = null;
        // A num outside 0 to 4 leaves Data.gradeType as it was.
        switch (num)
        {
            //小学
            case 0:
                Data.gradeType = Constants.GradeType.Primary;
                break;
            //初中
            case 1:
                Data.gradeType = Constants.GradeType.JuniorHigh;
                break;
            //高中
            case 2:
                Data.gradeType = Constants.GradeType.SeniorHigh;
                break;
            //精选课包
            case 3:
                Data.gradeType = Constants.GradeType.Choiceness;
                break;
            //同步课本
            case 4:
                Data.gradeType = Constants.GradeType.Course;
                break;
        }

        // Init must run first: InitVersion builds its buttons from the bookDic that Init reloads.
        Init();
        InitVersion();
    }

    /// <summary>
    /// 点击返回按钮
    /// </summary>
    public void onBackButtonClicked()
    {
        // Turning each active panel off and on makes Unity call its OnDisable and OnEnable
        // handlers again.
        if (PageManager.Get.booksPanel.active)
        {
            PageManager.Get.booksPanel.SetActive(false);
            PageManager.Get.booksPanel.SetActive(true);
        }

        if (PageManager.Get.taskPanel.active)
        {
            PageManager.Get.taskPanel.SetActive(false);
            PageManager.Get.taskPanel.SetActive(true);
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// 点击安装
    /// </summary>
    public void onDownloadButtonClicked()
    {
        // Hides the overlay and rebuilds the list so the finished book shows its delete button.
        downImage.SetActive(false);
        Init();
    }
    
    /// <summary>
    /// 编辑器下载AB包
    /// </summary>
    /// <param name="AssetsHost"></param>
    /// <param name="AssetName"></param>
    /// <param name="saveLocalPath"></param>
    /// <param name="stopCallBake"></param>
    /// <returns></returns>
    public IEnumerator DownLoadAssetsWithDependencies2Local(string AssetsHost, string AssetName,
        string saveLocalPath, Action stopCallBake)
    {
        //获取服务器AB包的路径
        var uri = AssetsHost + "/" + AssetName;
        Debug.Log(uri);
        //加载服务器AB包的依赖
        downloadOperation = new WWW(uri);
        // The WWW is stored in the field so Update can show its progress while this coroutine
        // waits.
        yield return downloadOperation;
        // A failed download saves nothing and records no version; the book keeps its download button.
        if (downloadOperation.error != null)
        {
            Debug.Log(downloadOperation.error);
            isDownload = false;
            downImage.SetActive(false);
            yield break;
        }
        // The folder is created if missing and any older copy is deleted before the whole
        // downloaded body is written in one call.
        var fileInfo = new FileInfo(saveLocalPath + "/" + AssetName);
        if (!Directory.Exists(saveLocalPath))
        {
            Directory.CreateDirectory(saveLocalPath);
        }

        Debug.Log("下载完成");
        //先将数据转存到内存 然后 再存储到 SD卡上面;
        if (fileInfo.Exists)
        {
            fileInfo.Delete();
        }

        {
            Stream fileStream = fileInfo.Create();
            fileStream.Write(downloadOperation.bytes, 0, downloadOperation.bytes.Length);
            fileStream.Flush();
            fileStream.Close();
            fileStream.Dispose();
        }

        Debug.Log("成功保存到本地~");
        // Reached only after a successful write.
        stopCallBake();
    }
}

/// <summary>
/// Plain book record from Data.GetBookObjs; name groups books in the filter, version and grades
/// build the bundle name; isNew starts false.
/// </summary>
public class BookObj
{
    public string version;
    public string grades;
    public string name;
    public string time;
    public bool isNew;

    public BookObj(string version, string grades, string name, string time)
    {
        this.version = version;
        this.grades = grades;
        this.name = name;
        this.time = time;
        isNew = false;
    }
}
