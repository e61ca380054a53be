/*
 * Drives one task card in a task list. Init fills the card from a NewTaskStruct: its title, tag,
 * background, score, time and whether it is open today. For textbook-mastery tasks it also checks
 * the local ".ab" bundle for the book against the server version and wires a download or update
 * button. Those buttons run DownloadPatchSupportResume and report the result through a callback.
 * When the card is tapped, onButtonClicked checks the gates in a fixed order, and the
 * onButtonClick coroutine then loads the book into the shared Data/Director state and starts the
 * activity chosen by unitType.
 */
using System.Collections;
using System.IO;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Card component; Init must run before any button on it is used, because every later method reads
/// the fields Init sets.
/// </summary>
public class NewTaskItem : MonoBehaviour
{
    public TextMeshProUGUI nameText;

    public TextMeshProUGUI scoreText;

    public TextMeshProUGUI timeText;

    public TextMeshProUGUI rateText;

    public TextMeshProUGUI tagText;

    public Image tagImage;

    public Image bgImage;

    public Image timeImage;

    public Image rateImage;

    public Sprite timeSprite;

    public Sprite timeOkSprite;

    public Button DownloadButton;

    public Button UpdateButton;

    public GameObject todayImage;

    public GameObject noTodayImage;

    /// <summary>
    /// Task data passed to Init; the card's text, time, gating and launch parameters all come from
    /// it.
    /// </summary>
    public NewTaskStruct taskStructObj;

    /// <summary>
    /// Derived from taskStructObj.moduleId in SetUnitType; selects the background sprite and the
    /// branch taken in onButtonClick.
    /// </summary>
    public NewTaskUnitType unitType;

    /// <summary>
    /// Seconds shown on the card: the real duration once the task is done, otherwise the estimate.
    /// </summary>
    public int time;

    public Slider planImage;

    public GameObject endButton;

    public TextMeshProUGUI planText;

    public TextMeshProUGUI hintText;

    private WWW downloadOperation;

    public GameObject downImage;

    /// <summary>
    /// True while a download coroutine started from this card is running; both button handlers
    /// check it so a second tap cannot start a second download.
    /// </summary>
    private bool isDownload;

    /// <summary>
    /// Underscore-separated book key from Init's pCourseId; SetAB uses it, lowercased, as the
    /// bundle file name, and ChangBook splits it into course, version and grade.
    /// </summary>
    private string bookName;

    private string gradeName;

    private string unitName;

    private string wordCourseName;

    /// <summary>
    /// Callback from the owner, run through upDateAB after a download or update succeeds.
    /// </summary>
    private System.Action updateAction;

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Copies the progress of downloadOperation to the slider and label while it is running;
        // for example, progress 0.374 shows "37%", because the cast truncates.
        if (downloadOperation != null && !downloadOperation.isDone)
        {
            planImage.value = downloadOperation.progress;
            planText.text = (int)(downloadOperation.progress * 100f) + "%";
        }
    }

    /// <summary>
    /// Stores the arguments, then builds the card; SetUnitType must run before InitSprite, because
    /// the sprite path is built from unitType.
    /// </summary>
    internal void Init(NewTaskStruct pTaskStructObj, string pCourseId, string pGradeName, string pUnitName, string pWordCourseName, System.Action action)
    {
        taskStructObj = pTaskStructObj;
        bookName = pCourseId;
        gradeName = pGradeName;
        unitName = pUnitName;
        updateAction = action;
        wordCourseName = pWordCourseName;
        SetUnitType();
        InitSprite();
        // A finished task shows its score and real duration; an unfinished one hides the score
        // block and shows the estimated time.
        if (taskStructObj.makeStatus)
        {
            scoreText.text = taskStructObj.score.ToString();
            // The score's parent image is tinted by Tools.GetScoreColor, and its grandparent
            // object is the block that is shown or hidden.
            scoreText.transform.parent.GetComponent<Image>().color = Tools.GetScoreColor(taskStructObj.score);
            scoreText.transform.parent.parent.gameObject.SetActive(true);
            timeImage.sprite = timeOkSprite;
            // Seconds are turned into minutes with one decimal; a duration of 150 gives "2.5min".
            timeText.text = ((double)taskStructObj.duration / 60.0).ToString("f1") + "min";
            time = taskStructObj.duration;
        }
        else
        {
            scoreText.transform.parent.parent.gameObject.SetActive(false);
            timeImage.sprite = timeSprite;
            time = taskStructObj.esTime;
            timeText.text = ((double)taskStructObj.esTime / 60.0).ToString("f1") + "min";
        }
        // Only textbook-mastery tasks check the book bundle and wire the download and update
        // buttons.
        if (taskStructObj.tagName == "教材掌握")
        {
            SetAB(bookName);
        }
    }

    /// <summary>
    /// Maps moduleId to a NewTaskUnitType and sets the tag and name texts; a null or empty moduleId
    /// means startExam.
    /// </summary>
    private void SetUnitType()
    {
        if (taskStructObj.moduleId == null || taskStructObj.moduleId == "")
        {
            unitType = NewTaskUnitType.startExam;
        }
        else
        {
            string newUnitTypeId = taskStructObj.moduleId;
            // Every "26" is removed before parsing, so "2605" becomes "05", which Enum.Parse reads
            // as the member with value 5; a string that is neither a member name nor a number
            // throws.
            if (newUnitTypeId.Contains("26"))
            {
                newUnitTypeId = taskStructObj.moduleId.Replace("26", "");
            }
            unitType = (NewTaskUnitType)System.Enum.Parse(typeof(NewTaskUnitType), newUnitTypeId);
        }
        tagText.text = taskStructObj.moduleName;
        // Textbook-mastery and word-coach cards show grade plus unit as the name; word-coach also
        // puts its tag before the module name. Every other tag gets an empty name.
        if (taskStructObj.tagName == "教材掌握")
        {
            nameText.text = gradeName + unitName;
        }
        else if (taskStructObj.tagName == "单词教练")
        {
            tagText.text = taskStructObj.tagName + " " + taskStructObj.moduleName;
            nameText.text = gradeName + unitName;
        }
        else
        {
            nameText.text = "";
        }
    }

    /// <summary>
    /// Chooses which button to show. If the lowercased "&lt;book&gt;.ab" is missing from
    /// Data.filePath, the download button is shown. If it exists but the local version differs from
    /// the server version, the update button is shown. Otherwise neither is shown.
    /// </summary>
    private void SetAB(string tBookName)
    {
        string fileBookName = Tools.ToLower(tBookName);
        if (!new FileInfo(Data.filePath + "/" + fileBookName + ".ab").Exists)
        {
            string bookName = Tools.ToLower(fileBookName);
            VersionDataObj bookSersion = Data.FindVersion(bookName);
            // Removing existing listeners first keeps repeated Init or SetAB calls from stacking
            // several download handlers on the same button.
            DownloadButton.onClick.RemoveAllListeners();
            DownloadButton.onClick.AddListener(delegate
            {
                // isDownload prevents a second coroutine from starting while one is running. On
                // failure the flag is reset, so a later tap starts the download again.
                if (!isDownload)
                {
                    isDownload = true;
                    hintText.text = "正在下载...";
                    planText.text = "0%";
                    planImage.value = 0f;
                    downImage.SetActive(true);
                    endButton.SetActive(false);
                    downImage.SetActive(true);
                    // The callback's bool is true on failure; see DownloadPatchSupportResume.
                    StartCoroutine(DownloadPatchSupportResume(Constants.DownloadURL, Tools.ToLower(bookName) + ".ab", Data.filePath, delegate(bool b)
                    {
                        // Failure clears the busy flag and shows a retry dialog; the download
                        // button stays visible for another try.
                        if (b)
                        {
                            isDownload = false;
                            CoreEngine.Get.ConfirmDialog("下载出错，请重试", delegate
                            {
                                CoreEngine.Get.confirmDialog.SetActive(false);
                            }, delegate
                            {
                            }, cancelEnabled: true);
                        }
                        else
                        {
                            // On success, the local version record takes the server version and is
                            // saved, so the next SetAB finds the versions equal and shows no
                            // update button.
                            bookSersion.version = Data.serverVersionData.Findversion(bookName).version;
                            Data.SaveVersionData();
                            planText.text = "100%";
                            planImage.value = 1f;
                            isDownload = false;
                            hintText.text = "已下载";
                            endButton.SetActive(true);
                            DownloadButton.gameObject.SetActive(false);
                            upDateAB();
                            // If AssetbundleManager.BookName names this book, case-insensitively,
                            // it is cleared after the new bundle is written.
                            if (AssetbundleManager.BookName != null && AssetbundleManager.BookName != "" && Tools.ToLower(AssetbundleManager.BookName).Equals(bookName))
                            {
                                AssetbundleManager.BookName = "";
                            }
                        }
                    }));
                }
            });
            // Shown only after the listener is attached; the update button is hidden below at the
            // end of the method.
            DownloadButton.gameObject.SetActive(true);
        }
        else
        {
            DownloadButton.gameObject.SetActive(false);
            string bookName = Tools.ToLower(fileBookName);
            VersionDataObj bookSersion = Data.FindVersion(bookName);
            // A version mismatch with the file present means an update is needed; equal versions
            // fall through to hide the update button.
            if (bookSersion.version != Data.serverVersionData.Findversion(bookName).version)
            {
                UpdateButton.onClick.RemoveAllListeners();
                UpdateButton.onClick.AddListener(delegate
                {
                    if (!isDownload)
                    {
                        isDownload = true;
                        planText.text = "0%";
                        hintText.text = "正在下载...";
                        planImage.value = 0f;
                        downImage.SetActive(true);
                        endButton.SetActive(false);
                        downImage.SetActive(true);
                        // Same download as the missing-file case; the start of the download
                        // deletes the old file first.
                        StartCoroutine(DownloadPatchSupportResume(Constants.DownloadURL, Tools.ToLower(bookName) + ".ab", Data.filePath, delegate(bool b)
                        {
                            if (b)
                            {
                                isDownload = false;
                                // After a failed update the file has been deleted, so calling
                                // SetAB again takes the missing-file branch, which shows the
                                // download button and hides the update button.
                                SetAB(bookName);
                                CoreEngine.Get.ConfirmDialog("下载出错，请重试", delegate
                                {
                                    CoreEngine.Get.confirmDialog.SetActive(false);
                                }, delegate
                                {
                                }, cancelEnabled: true);
                            }
                            else
                            {
                                bookSersion.version = Data.serverVersionData.Findversion(bookName).version;
                                Data.SaveVersionData();
                                planText.text = "100%";
                                hintText.text = "已下载";
                                planImage.value = 1f;
                                isDownload = false;
                                endButton.SetActive(true);
                                UpdateButton.gameObject.SetActive(false);
                                upDateAB();
                                if (AssetbundleManager.BookName != null && AssetbundleManager.BookName != "" && Tools.ToLower(AssetbundleManager.BookName).Equals(bookName))
                                {
                                    AssetbundleManager.BookName = "";
                                }
                            }
                        }));
                    }
                });
                UpdateButton.gameObject.SetActive(true);
                // Returns early so that the update button just shown is not hidden by the final
                // line.
                return;
            }
        }
        UpdateButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs the owner's callback, if one was given, after a successful download or update.
    /// </summary>
    private void upDateAB()
    {
        updateAction?.Invoke();
    }

    /// <summary>
    /// Loads "Task/&lt;unitType name&gt;" from Resources as the background and clears it if no such
    /// sprite exists. The openStatus flag chooses between the today and not-today markers.
    /// </summary>
    private void InitSprite()
    {
        Sprite sprite = Resources.Load<Sprite>("Task/" + unitType.ToString());
        if (sprite != null)
        {
            bgImage.sprite = sprite;
        }
        else
        {
            bgImage.sprite = null;
        }
        tagImage.gameObject.SetActive(value: true);
        todayImage.SetActive(taskStructObj.openStatus);
        noTodayImage.SetActive(!taskStructObj.openStatus);
    }

    /// <summary>
    /// Downloads "&lt;AssetsHost&gt;/&lt;AssetName&gt;" to
    /// "&lt;saveLocalPath&gt;/&lt;AssetName&gt;" and calls stopCallBake(isError) exactly once, when
    /// the request ends.
    /// </summary>
    public IEnumerator DownloadPatchSupportResume(string AssetsHost, string AssetName, string saveLocalPath, System.Action<bool> stopCallBake)
    {
        string url = AssetsHost + "/" + AssetName;
        Debug.Log(url);
        string filePath = saveLocalPath + "/" + AssetName;
        FileInfo file = new FileInfo(filePath);
        // The target directory is created if needed, and any existing file is deleted, so every
        // download starts from an empty file.
        if (!Directory.Exists(saveLocalPath))
        {
            Directory.CreateDirectory(saveLocalPath);
        }
        if (file.Exists)
        {
            file.Delete();
        }
        bool isError = false;
        string savePath = Path.Combine(saveLocalPath, AssetName);
        using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get(url))
        {
            DownloadHandlerFileRange downloadHandler = new DownloadHandlerFileRange(savePath, request);
            request.downloadHandler = downloadHandler;
            // Progress is the bytes received divided by the handler's FileSize; for example, 512
            // of 2048 bytes gives 0.25, shown as "25%".
            downloadHandler.DownloadedSizeUpdateEvent += delegate(ulong data)
            {
                float num = (float)data / (float)downloadHandler.FileSize;
                Debug.Log(string.Concat(data, " ", downloadHandler.FileSize, "   ", num));
                planText.text = string.Format("{0}%", (int)(num * 100f));
                planImage.value = num;
            };
            Debug.Log("[Download] SendWebRequest start");
            yield return request.SendWebRequest();
            Debug.Log(string.Format("[Download] SendWebRequest done {0} {1}", request.isDone, request.error));
            // An HTTP error status counts as failure, except 416 (Range Not Satisfiable), which is
            // let through as success.
            if (request.isHttpError)
            {
                Debug.Log(string.Format("[Download] isHttpError true: {0}", request.responseCode));
                if (request.responseCode != 416)
                {
                    isError = true;
                }
            }
            else if (!string.IsNullOrEmpty(request.error))
            {
                Debug.Log("[Download] isNetworkError true: " + request.error);
                isError = true;
            }
            // The download handler is disposed before the file is checked or deleted, and before
            // the callback runs.
            downloadHandler.ManualDispose();
            // On failure the partial file is deleted, so SetAB afterwards sees the bundle as
            // missing.
            if (isError)
            {
                Debug.Log("下载报错");
                file = new FileInfo(filePath);
                if (file.Exists)
                {
                    Debug.Log("删除错误文件");
                    file.Delete();
                }
            }
            // Called inside the using block, so the request is still alive while the callback runs
            // and is disposed after it returns.
            stopCallBake(isError);
        }
    }

    /// <summary>
    /// Tap handler for the card; each gate either returns silently or shows a dialog and returns,
    /// so only a card that passes every gate starts loading.
    /// </summary>
    public void onButtonClicked()
    {
        // startExam cards do nothing when tapped.
        if (unitType == NewTaskUnitType.startExam)
        {
            return;
        }

        // Closed tasks show "finish the tasks above first".
        if (!taskStructObj.openStatus)
        {
            CoreEngine.Get.ConfirmDialog("请先完成上面的任务", delegate
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, delegate
            {
            }, cancelEnabled: true);
            return;
        }

        // A failed course check shows "course not opened or course card expired".
        if (!ClassOK())
        {
            CoreEngine.Get.ConfirmDialog("此课程未开通，或课程卡已过期", delegate
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, delegate
            {
            }, cancelEnabled: true);
            return;
        }

        // A visible download button means the book bundle is not on disk, so the user is told to
        // download it first.
        if (DownloadButton.gameObject.activeSelf)
        {
            CoreEngine.Get.ConfirmDialog("当前课本未下载，请前往点击下载按钮下载", delegate
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, delegate
            {
            }, cancelEnabled: true);
            return;
        }

        // The loading panel shown here is hidden later by the branches that change page; the word,
        // article and dialogue branches leave it to Director.StartRun.
        PageManager.Get.loadBookPanel.SetActive(value: true);
        StartCoroutine(onButtonClick());
    }

    /// <summary>
    /// Launch coroutine. It loads the word bundle, waits half a second, records a fresh
    /// NewTaskScoreObj and sets Director.isTask. It then starts the activity that matches unitType.
    /// </summary>
    private IEnumerator onButtonClick()
    {
        AssetbundleManager.LoadWordBundle();
        yield return new WaitForSeconds(0.5f);
        InitTaskScoreData();
        Director.isTask = true;
        switch (unitType)
        {
            // Each book-based case calls ChangBook, then loads the bundle keyed
            // "<courseid>_<version>_<grade>" and waits 0.05 s. It then sets Data.currentUnit from
            // the unit whose name is unitName.
            case NewTaskUnitType.audioBook:
                {
                    ChangBook();
                    AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                    yield return new WaitForSeconds(0.05f);
                    Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(unitName));
                    PageManager.Get.loadBookPanel.SetActive(value: false);
                    Director.gameType = GameType.Total;
                    // Setting prc_date to -1 overwrites the timestamp that InitTaskScoreData just
                    // set, for the audio-book page only.
                    Data.newTaskScoreObj.prc_date = -1;
                    PageManager.Get.ChangePage(Constants.AppPage.Cyclopedia);
                    break;
                }
            case NewTaskUnitType.wordSpeaking:
                {
                    ChangBook();
                    AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                    yield return new WaitForSeconds(0.05f);
                    Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(unitName));
                    Director.gameType = GameType.Speaking;
                    InitPlanData(Director.gameType, ElementType.Word);
                    // Word tasks pass true as the first flag of StartRun, article tasks the
                    // second, and dialogue tasks the third.
                    Director.StartRun(Data.currentUnit, true, false, false, false, "");
                    break;
                }
            case NewTaskUnitType.wordReading:
                {
                    ChangBook();
                    AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                    yield return new WaitForSeconds(0.05f);
                    Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(unitName));
                    Director.gameType = GameType.Reading;
                    InitPlanData(Director.gameType, ElementType.Word);
                    Director.StartRun(Data.currentUnit, true, false, false, false, "");
                    break;
                }
            case NewTaskUnitType.wordListening:
                {
                    ChangBook();
                    AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                    yield return new WaitForSeconds(0.05f);
                    Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(unitName));
                    Director.gameType = GameType.Listening;
                    InitPlanData(Director.gameType, ElementType.Word);
                    Director.StartRun(Data.currentUnit, true, false, false, false, "");
                    break;
                }
            case NewTaskUnitType.articleReading:
                {
                    ChangBook();
                    AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                    yield return new WaitForSeconds(0.05f);
                    Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(unitName));
                    Director.gameType = GameType.Reading;
                    string ParagraphId = "";
                    // The task index is 1-based; 0 leaves the id empty, which runs the whole unit.
                    // Index 2, for example, selects paragraphids[1].
                    if (taskStructObj.index > 0)
                    {
                        ParagraphId = Data.bookWordData.units[Data.currentUnit].paragraphids[taskStructObj.index - 1];
                    }
                    InitPlanData(Director.gameType, ElementType.Paragraph, ParagraphId);
                    Director.StartRun(Data.currentUnit, false, true, false, false, ParagraphId);
                    break;
                }
            case NewTaskUnitType.articleSpeaking:
                {
                    ChangBook();
                    AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                    yield return new WaitForSeconds(0.05f);
                    Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(unitName));
                    Director.gameType = GameType.Speaking;
                    string paragraphId = "";
                    if (taskStructObj.index > 0)
                    {
                        paragraphId = Data.bookWordData.units[Data.currentUnit].paragraphids[taskStructObj.index - 1];
                    }
                    InitPlanData(Director.gameType, ElementType.Paragraph, paragraphId);
                    Debug.Log(Data.currentUnit + " " + paragraphId);
                    Director.StartRun(Data.currentUnit, false, true, false, false, paragraphId);
                    break;
                }
            case NewTaskUnitType.articleListening:
                {
                    ChangBook();
                    AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                    yield return new WaitForSeconds(0.05f);
                    Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(unitName));
                    Director.gameType = GameType.Listening;
                    string paragraphId = "";
                    if (taskStructObj.index > 0)
                    {
                        paragraphId = Data.bookWordData.units[Data.currentUnit].paragraphids[taskStructObj.index - 1];
                    }
                    InitPlanData(Director.gameType, ElementType.Paragraph, paragraphId);
                    Director.StartRun(Data.currentUnit, false, true, false, false, paragraphId);
                    break;
                }
            case NewTaskUnitType.dialogueReading:
                {
                    ChangBook();
                    AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                    yield return new WaitForSeconds(0.05f);
                    Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(unitName));
                    Director.gameType = GameType.Reading;
                    string dialogueId = "";
                    if (taskStructObj.index > 0)
                    {
                        // As with articles, index n picks dialogueids[n - 1], and 0 means no
                        // specific dialogue.
                        dialogueId = Data.bookWordData.units[Data.currentUnit].dialogueids[taskStructObj.index - 1];
                    }
                    InitPlanData(Director.gameType, ElementType.Dialogue, dialogueId);
                    Director.StartRun(Data.currentUnit, false, false, true, false, dialogueId);
                    break;
                }
            case NewTaskUnitType.dialogueListening:
                {
                    ChangBook();
                    AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                    yield return new WaitForSeconds(0.05f);
                    Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(unitName));
                    Director.gameType = GameType.Listening;
                    string dialogueId = "";
                    if (taskStructObj.index > 0)
                    {
                        dialogueId = Data.bookWordData.units[Data.currentUnit].dialogueids[taskStructObj.index - 1];
                    }
                    InitPlanData(Director.gameType, ElementType.Dialogue, dialogueId);
                    Director.StartRun(Data.currentUnit, false, false, true, false, dialogueId);
                    break;
                }
            case NewTaskUnitType.dialogueSpeaking:
                {
                    ChangBook();
                    AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                    yield return new WaitForSeconds(0.05f);
                    Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(unitName));
                    Director.gameType = GameType.Speaking;
                    string dialogueId = "";
                    if (taskStructObj.index > 0)
                    {
                        dialogueId = Data.bookWordData.units[Data.currentUnit].dialogueids[taskStructObj.index - 1];
                    }
                    InitPlanData(Director.gameType, ElementType.Dialogue, dialogueId);
                    Director.StartRun(Data.currentUnit, false, false, true, false, dialogueId);
                    break;
                }
            case NewTaskUnitType.wordRecognition:
                // These four word-exercise types all load the same scene, with no book loading and
                // no Data set-up done here.
                SceneManager.LoadScene("TelraDexScene");
                break;
            case NewTaskUnitType.wordSelection:
                SceneManager.LoadScene("TelraDexScene");
                break;
            case NewTaskUnitType.wordDictation:
                SceneManager.LoadScene("TelraDexScene");
                break;
            case NewTaskUnitType.wordTranslation:
                SceneManager.LoadScene("TelraDexScene");
                break;
            case NewTaskUnitType.unitExercises:
                {
                    // Finds the download control under "Canvas/DownLoadImage"; the paper to load
                    // is identified only by the task id placed in examinationPaperData.did.
                    Exam_DownLoadAssetsCtrl exam_DownLoadAssetsCtrl = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
                    exam_DownLoadAssetsCtrl.InitSlider();
                    exam_DownLoadAssetsCtrl.gameObject.SetActive(value: true);
                    ExaminationPaperData examinationPaperData = new ExaminationPaperData();
                    examinationPaperData.did = taskStructObj.taskId;
                    examinationPaperData.tpName = "";
                    ExaminationManager.Get.examinationPaperData = examinationPaperData;
                    // The second argument runs when the paper cannot be loaded: it hides the
                    // panel, clears Director.isNewTask and shows "paper does not exist".
                    exam_DownLoadAssetsCtrl.LoadNewTaskUnitExamInationPaper(null, delegate
                    {
                        PageManager.Get.loadBookPanel.SetActive(value: false);
                        Director.isNewTask = false;
                        CoreEngine.Get.ConfirmDialog("试卷不存在", delegate
                        {
                            CoreEngine.Get.confirmDialog.SetActive(false);
                        }, delegate
                        {
                        }, cancelEnabled: true);
                    });
                    break;
                }
            case NewTaskUnitType.IPA:
                PageManager.Get.loadBookPanel.SetActive(value: false);
                Director.isIpaVideo = false;
                PageManager.Get.ChangePage(Constants.AppPage.IPA);
                break;
            case NewTaskUnitType.EnglishLetters:
                // Loads the "SCHOOL"/"ABC" book data and opens unit 0; the loading panel is not
                // hidden in this branch.
                Data.LoadAIMSBookData("SCHOOL", "ABC", 0);
                Director.OpenUnit(0);
                break;
            case NewTaskUnitType.startExam:
                break;
        }
    }

    /// <summary>
    /// Without a card object, textbook-mastery tasks need the CardDic entry for CardList[1] to be
    /// true. Every other tag, and any user with a card object, passes.
    /// </summary>
    private bool ClassOK()
    {
        bool ret = false;
        if (Data.cardObj == null)
        {
            if (taskStructObj.tagName == "教材掌握")
            {
                ret = Data.CardDic[Constants.CardList[1]];
            }
            else
            {
                ret = true;
            }
        }
        else
        {
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Splits bookName into course, version and grade, so a key such as "c1_v2_3" loads course
    /// "c1", version "v2" and grade 3. It then loads the book data and plan for the chosen course,
    /// version and grade. The key needs at least three parts and a numeric third part, or indexing
    /// or int.Parse throws.
    /// </summary>
    private void ChangBook()
    {
        string[] bookIds = bookName.Split('_');
        Data.LoadCourse(bookIds[0]);
        Tools.ChangeVersion(bookIds[1]);
        // The version must be switched and refreshed before the grade is changed, because the
        // grade is stored per version and read back through Versions(chosenversion).
        Data.RefreshVersion();
        Tools.ChangeGrade(int.Parse(bookIds[2]));
        Data.gradeType = (Constants.GradeType)Data.GetBookGradeType(bookIds[1], bookIds[2]);
        Data.LoadBookData(Data.courseObj.courseid, Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
        Data.FindBookPlan(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
    }

    /// <summary>
    /// Replaces Data.newTaskScoreObj with a record of this task, timestamped by parsing
    /// Tools.GetTimeStamp(true) as an int. It also clears Data.taskScoreObj so no earlier result
    /// carries over.
    /// </summary>
    private void InitTaskScoreData()
    {
        Data.newTaskScoreObj = new NewTaskScoreObj
        {
            bookName = bookName,
            prc_date = int.Parse(Tools.GetTimeStamp(true)),
            gradeName = gradeName,
            unitName = unitName,
            wordCourseName = wordCourseName,
            tagName = taskStructObj.tagName,
            moduleId = taskStructObj.moduleId,
            moduleName = taskStructObj.moduleName,
            taskModuleName = taskStructObj.taskModuleName,
            index = taskStructObj.index,
            taskId = taskStructObj.taskId,
            esTime = taskStructObj.esTime
        };
        Data.taskScoreObj = null;
    }

    /// <summary>
    /// Looks up the unit plan, using the element-specific overload only when an id is given. Any
    /// exception from the lookup makes Data.NewBookPlan run instead of stopping the launch.
    /// </summary>
    private void InitPlanData(GameType gameType, ElementType elementType, string diaId = "")
    {
        try
        {
            if (diaId == null || diaId == "")
            {
                Data.FindUnitPlan(gameType, elementType);
            }
            else
            {
                Data.FindUnitPlan(gameType, elementType, diaId);
            }
        }
        catch (System.Exception)
        {
            Data.NewBookPlan();
        }
    }
}
